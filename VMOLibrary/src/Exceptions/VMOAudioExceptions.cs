using VMOLibrary.Audio;

namespace VMOLibrary.Exceptions
{
    /// <summary>
    /// Getting a message's audio from the server failed; Error says why.
    /// </summary>
    public class VMOAudioError : VMOException
    {
        private readonly AudioManager.AudioError m_Error;

        public VMOAudioError(AudioManager.AudioError error)
            : base("Audio error: " + error)
        {
            m_Error = error;
        }

        public AudioManager.AudioError Error
        {
            get { return m_Error; }
        }
    }

    /// <summary>
    /// The audio control has no message whose audio it could play or record.
    /// </summary>
    public class VMOAudioNotAvailable : VMOException
    {
        public VMOAudioNotAvailable(string message)
            : base(message)
        {
        }
    }
}
