using System;

namespace VMOLibrary.Audio
{
    /// <summary>
    /// An audio action that could not be done, with the reason as an AudioProblemErrorCode.
    /// </summary>
    public abstract class AudioException : Exception
    {
        private readonly AudioProblemErrorCode m_ErrorCode;

        protected AudioException(AudioProblemErrorCode errorCode)
            : base("Audio problem: " + errorCode)
        {
            m_ErrorCode = errorCode;
        }

        public AudioProblemErrorCode ErrorCode
        {
            get { return m_ErrorCode; }
        }

        /// <summary>
        /// The key of the localized text shown for this problem: the code's name, e.g.
        /// "NoLocalRecordingDeviceFound".
        /// </summary>
        public string GetAudioErrorCodeString()
        {
            return m_ErrorCode.ToString();
        }
    }

    /// <summary>
    /// An audio problem the user is told about.
    /// </summary>
    public class AudioExceptionInformUser : AudioException
    {
        public AudioExceptionInformUser(AudioProblemErrorCode errorCode)
            : base(errorCode)
        {
        }
    }

    /// <summary>
    /// An audio problem that is only logged.
    /// </summary>
    public class AudioExceptionNoInformUser : AudioException
    {
        public AudioExceptionNoInformUser(AudioProblemErrorCode errorCode)
            : base(errorCode)
        {
        }
    }
}
