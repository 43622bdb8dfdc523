namespace VMOLibrary.Servers
{
    /// <summary>
    /// Speech-to-Text service availability.
    /// </summary>
    public enum STTAccess
    {
        /// <summary>
        /// Zero means the service is off, which is also the default value.
        /// </summary>
        NotEnabled = 0,
        EnabledForAllMessages = 1,
        EnabledForNonSecureMessages = 2
    }
}
