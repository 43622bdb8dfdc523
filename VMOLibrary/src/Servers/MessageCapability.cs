namespace VMOLibrary.Servers
{
    /// <summary>
    /// What a message may be made into, as its server decides: a voice message (forward), private,
    /// secure. Each is forced on or off, allowed (the user chooses) or not allowed.
    /// </summary>
    public class MessageCapability
    {
        /// <summary>
        /// Nothing allowed, until a server says otherwise.
        /// </summary>
        public MessageCapability()
            : this(Capability.NotAllowed, Capability.NotAllowed, Capability.NotAllowed)
        {
        }

        public MessageCapability(Capability voiceMessage, Capability priv, Capability secure)
        {
            VoiceMessage = voiceMessage;
            Private = priv;
            Secure = secure;
        }

        public Capability VoiceMessage { get; private set; }

        public Capability Private { get; private set; }

        public Capability Secure { get; private set; }
    }
}
