using System;
using Microsoft.DirectX.DirectSound;
using VMOLibrary.Constants;
using VMOLibrary.Logger;
using VMOLibrary.Utils;

namespace VMOLibrary.Audio
{
    /// <summary>
    /// One audio device the user can choose: a DirectSound playback or capture device of this
    /// computer, or the telephone. Name is what the server settings store; DisplayName is what the
    /// device lists show.
    /// </summary>
    public class VMOAudioDevice
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("VMOAudioDevice");

        private string m_Name;
        private string m_DisplayName;
        private AudioDeviceType m_DeviceType;
        private AudioDeviceRole m_AudioRole;
        private Guid m_DeviceID;
        private Guid m_DeviceHandle;
        private bool m_IsDefaultDevice;

        /// <summary>
        /// A local device from a DirectSound enumeration, named by its description. The entry
        /// with no driver GUID is the system default device: Name "Computer Default", shown as the
        /// localized "ComputerDefault".
        /// </summary>
        public VMOAudioDevice(DeviceInformation deviceInfo)
        {
            using (logger.LogMethod())
            {
                m_DeviceType = AudioDeviceType.LocalDevice;
                m_DeviceID = deviceInfo.DriverGuid;
                m_DeviceHandle = deviceInfo.DriverGuid;
                m_IsDefaultDevice = (deviceInfo.DriverGuid == Guid.Empty);
                if (m_IsDefaultDevice)
                {
                    m_Name = VMOMessageProperties.COMPUTER_DEFAULT;
                    m_DisplayName = LanguageUtils.GetSafeLocalizedString("ComputerDefault");
                }
                else
                {
                    m_Name = deviceInfo.Description;
                    m_DisplayName = deviceInfo.Description;
                }
            }
        }

        private VMOAudioDevice(string name, string displayName, AudioDeviceType deviceType)
        {
            m_Name = name;
            m_DisplayName = displayName;
            m_DeviceType = deviceType;
            m_DeviceID = Guid.NewGuid();
            m_DeviceHandle = Guid.Empty;
            m_IsDefaultDevice = false;
        }

        /// <summary>
        /// The telephone: Name "Telephone", shown as the localized "Phone"; no DirectSound device.
        /// </summary>
        public static VMOAudioDevice CreateTelephoneDevice()
        {
            return new VMOAudioDevice(VMOMessageProperties.TELEPHONE,
                LanguageUtils.GetSafeLocalizedString("Phone"), AudioDeviceType.Telephone);
        }

        public string Name
        {
            get { return m_Name; }
        }

        public string DisplayName
        {
            get { return m_DisplayName; }
        }

        public AudioDeviceType DeviceType
        {
            get { return m_DeviceType; }
        }

        /// <summary>
        /// Set by AudioDeviceManager from the collection the device came from; decides
        /// SupportsPlayback and SupportsRecording.
        /// </summary>
        public AudioDeviceRole AudioRole
        {
            get { return m_AudioRole; }
            set { m_AudioRole = value; }
        }

        public bool SupportsPlayback
        {
            get { return m_AudioRole == AudioDeviceRole.Playback || m_AudioRole == AudioDeviceRole.All; }
        }

        public bool SupportsRecording
        {
            get { return m_AudioRole == AudioDeviceRole.Compose || m_AudioRole == AudioDeviceRole.All; }
        }

        /// <summary>
        /// Identifies the device: the DirectSound driver GUID for a local device.
        /// </summary>
        public Guid DeviceID
        {
            get { return m_DeviceID; }
        }

        /// <summary>
        /// The DirectSound driver GUID the sound device is opened with; Guid.Empty opens the
        /// system default (and is unused for the telephone).
        /// </summary>
        public Guid DeviceHandle
        {
            get { return m_DeviceHandle; }
        }

        /// <summary>
        /// True for the system default entry (empty driver GUID) of a DirectSound enumeration.
        /// </summary>
        public bool IsDefaultDevice
        {
            get { return m_IsDefaultDevice; }
        }
    }
}
