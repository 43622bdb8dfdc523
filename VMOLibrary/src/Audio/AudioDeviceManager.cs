/*
 * Builds a single in-memory list of audio devices once, then answers lookups against it. The
 * static constructor enumerates DirectSound playback devices, then capture devices, then appends
 * one telephone device, so list order is playback entries, capture entries, telephone. Lookup
 * methods filter that list by name, display name, ID, type or capability. GetValidSystemDefault
 * picks a device for a role and swaps a local device for a telephone device when the role's system
 * default flag is false.
 */
using System;
using System.Collections.Generic;
using Microsoft.DirectX.DirectSound;
using System.Linq;
using NLog;
using VMOLibrary.Logger;

namespace VMOLibrary.Audio
{
    public static class AudioDeviceManager
    {
        private static NLog.Logger logger = NLogger.GetLogger("AudioDeviceManager");
        /// <summary>
        /// Filled only by the static constructor through AddDevice, and never cleared, so its
        /// contents are fixed after type initialization.
        /// </summary>
        private static List<VMOAudioDevice> m_Devices = new List<VMOAudioDevice>();
        /// <summary>
        /// Both flags are set only in the static constructor and read through
        /// SystemDefaultAvailable.
        /// </summary>
        private static bool m_SystemDefaultPlaybackAvailable = false;
        private static bool m_SystemDefaultRecordAvailable = false;

        /// <summary>
        /// Runs once, before first use of the class. A device whose VMOAudioDevice constructor
        /// throws is logged and skipped, so one bad driver does not stop enumeration of the rest.
        /// </summary>
        static AudioDeviceManager()
        {
            DevicesCollection DeviceCol = new DevicesCollection();
            CaptureDevicesCollection RecordDeviceCol = new CaptureDevicesCollection();

            if (DeviceCol.Count > 0)
            {
                foreach (DeviceInformation DeviceInfo in DeviceCol)
                {
                    VMOAudioDevice audioDevice = null;
                    try
                    {
                        audioDevice = new VMOAudioDevice(DeviceInfo);
                    }
                    catch (Exception exc)
                    {
                        var msg = string.Format("Exception caught creating VMOAudioDevice for driver {0} with GUID {1}. Exception message: {2}.",
                            DeviceInfo.DriverGuid.ToString(), DeviceInfo.Description, exc.Message);
                        logger.Error(msg, exc.StackTrace);
                    }

                    if (audioDevice != null)
                    {
                        // Every entry from the playback enumeration is tagged Playback, whatever
                        // SupportsPlayback later reports.
                        audioDevice.AudioRole = AudioDeviceRole.Playback;
                        AddDevice(audioDevice);
                        logger.Info("Added audio device: Name={0}, DeviceType={1}, PlaybackDevice={2}, RecordDevice={3}", audioDevice.Name, audioDevice.DeviceType, audioDevice.SupportsPlayback, audioDevice.SupportsRecording);
                        audioDevice = null;
                    }
                }
            }
            else
            {
                logger.Warn("No playback devices found.");
            }

            // A device present in both enumerations gets two entries that share a name, one tagged
            // Playback and one Compose. The ByName lookups therefore filter by capability.
            if (RecordDeviceCol.Count > 0)
            {
                foreach (DeviceInformation DeviceInfo in RecordDeviceCol)
                {
                    VMOAudioDevice audioDevice = null;
                    try
                    {
                        audioDevice = new VMOAudioDevice(DeviceInfo);
                    }
                    catch (Exception exc)
                    {
                        var msg = string.Format("Exception caught creating VMOAudioDevice for driver {0} with GUID {1}. Exception message: {2}.",
                            DeviceInfo.DriverGuid.ToString(), DeviceInfo.Description, exc.Message);
                        logger.Error(msg, exc.StackTrace);
                    }
                    if (audioDevice != null)
                    {
                        audioDevice.AudioRole = AudioDeviceRole.Compose;
                        AddDevice(audioDevice);
                        logger.Info("Added audio device: Name={0}, DeviceType={1}, PlaybackDevice={2}, RecordDevice={3}", audioDevice.Name, audioDevice.DeviceType, audioDevice.SupportsPlayback, audioDevice.SupportsRecording);
                        audioDevice = null;
                    }
                }
            }
            else
            {
                logger.Warn("No recording devices found.");
            }

            // A flag is true only when the enumeration returned at least two entries. With exactly
            // one playback entry it stays false, and GetValidSystemDefault then replaces local
            // playback devices with the telephone device.
            if (DeviceCol.Count > 1)
            {
                m_SystemDefaultPlaybackAvailable = true;
            }

            if (RecordDeviceCol.Count > 1)
            {
                m_SystemDefaultRecordAvailable = true;
            }

            DeviceCol = null;
            RecordDeviceCol = null;

            // Added last and unconditionally, so it exists even when both enumerations found
            // nothing.
            VMOAudioDevice vmoAudioDevice = VMOAudioDevice.CreateTelephoneDevice();
            vmoAudioDevice.AudioRole = AudioDeviceRole.All;
            AddDevice(vmoAudioDevice);
            logger.Info("Added audio device: Name={0}, DeviceType={1}, PlaybackDevice={2}, RecordDevice={3}", vmoAudioDevice.Name, vmoAudioDevice.DeviceType, vmoAudioDevice.SupportsPlayback, vmoAudioDevice.SupportsRecording);

            logger.Info("Exiting AudioDeviceManager");
        }

        private static void AddDevice(VMOAudioDevice Device)
        {
            m_Devices.Add(Device);
        }

        /// <summary>
        /// Returns the internal list itself rather than a copy, so any change a caller makes
        /// affects every later lookup here.
        /// </summary>
        public static List<VMOAudioDevice> AllDevices
        {
            get
            {
                return m_Devices;
            }
        }

        /// <summary>
        /// Any role other than Compose searches playback devices. GetValidSystemDefault then throws
        /// for roles other than Playback and Compose, so All fails after the lookup.
        /// </summary>
        public static VMOAudioDevice CurrentlyValidDeviceByName(string Name, AudioDeviceRole Role)
        {
            VMOAudioDevice audioDevice = (Role == AudioDeviceRole.Compose) ? RecordingDeviceByName(Name) : PlaybackDeviceByName(Name);
            return GetValidSystemDefault(audioDevice, Role);
        }

        public static VMOAudioDevice CurrentlyValidDeviceByDisplayName(string DisplayName, AudioDeviceRole Role)
        {
            VMOAudioDevice audioDevice = DeviceByDisplayName(DisplayName, Role);
            return GetValidSystemDefault(audioDevice, Role);
        }

        /// <summary>
        /// Ignores capability. Because playback entries come first, a name found in both
        /// enumerations resolves to its Playback-tagged entry.
        /// </summary>
        public static VMOAudioDevice DeviceByName(string Name)
        {
			return m_Devices.FirstOrDefault(x => x.Name == Name);
		}

        public static VMOAudioDevice PlaybackDeviceByName(string Name)
        {
            List<VMOAudioDevice> audioDevices = m_Devices.Where(x => x.Name == Name).ToList();
			return audioDevices.FirstOrDefault(x => x.SupportsPlayback);
		}

        public static VMOAudioDevice RecordingDeviceByName(string Name)
        {
            List<VMOAudioDevice> audioDevices = m_Devices.Where(x => x.Name == Name).ToList();
			return audioDevices.FirstOrDefault(x => x.SupportsRecording);
		}

        /// <summary>
        /// Returns null for any role other than Playback or Compose, including All, even when the
        /// display name matches.
        /// </summary>
        public static VMOAudioDevice DeviceByDisplayName(string DisplayName, AudioDeviceRole Role)
        {
            List<VMOAudioDevice> audioDevices = m_Devices.Where(x => x.DisplayName == DisplayName).ToList();
            switch (Role)
            {
                case AudioDeviceRole.Playback:
                    return audioDevices.FirstOrDefault(x => x.SupportsPlayback);
                case AudioDeviceRole.Compose:
                    return audioDevices.FirstOrDefault(x => x.SupportsRecording);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Each of these returns a new list, so callers can modify the result without touching the
        /// manager's list.
        /// </summary>
        public static List<VMOAudioDevice> LocalDevices()
        {
            return m_Devices.Where(x => x.DeviceType == AudioDeviceType.LocalDevice).ToList();
        }

        public static List<VMOAudioDevice> PlaybackDevices()
        {
            return m_Devices.Where(x => x.SupportsPlayback).ToList();
        }

        public static List<VMOAudioDevice> RecordDevices()
        {
            return m_Devices.Where(x => x.SupportsRecording).ToList();
        }

        public static List<VMOAudioDevice> TelephoneDevices()
        {
            return m_Devices.Where(x => x.DeviceType == AudioDeviceType.Telephone).ToList();
        }

        public static VMOAudioDevice DeviceByID(Guid ID)
        {
            return m_Devices.FirstOrDefault(x => x.DeviceID == ID);
        }

        public static VMOAudioDevice GetDefaultPlaybackDevice()
        {
            return GetValidSystemDefault(null, AudioDeviceRole.Playback);
        }

        public static VMOAudioDevice GetDefaultRecordingDevice()
        {
            return GetValidSystemDefault(null, AudioDeviceRole.Compose);
        }

        /// <summary>
        /// Resolves a device in two steps. A null device becomes the first list entry with the
        /// role's capability. Then a LocalDevice is replaced when the role's system default is
        /// unavailable. For example, with one playback entry the playback flag is false, so
        /// GetDefaultPlaybackDevice returns the first telephone device. Devices of other types pass
        /// through unchanged, and the result can still be null if nothing has the capability.
        /// </summary>
        public static VMOAudioDevice GetValidSystemDefault(VMOAudioDevice device, AudioDeviceRole role)
        {
            logger.Info("Entering VMOAudioDevice");
            VMOAudioDevice audioDevice = device;
            switch (role)
            {
                case AudioDeviceRole.Compose:
                    if (audioDevice == null)
                    {
                        audioDevice = m_Devices.FirstOrDefault(x => x.SupportsRecording);
                    }
                    if (audioDevice != null && audioDevice.DeviceType == AudioDeviceType.LocalDevice)
                    {
                        if (!SystemDefaultAvailable(role))
                        {
                            // First throws InvalidOperationException if no entry has DeviceType
                            // Telephone, so this depends on the constructor's telephone device
                            // reporting that type.
                            audioDevice = TelephoneDevices().First();
                        }
                    }
                    break;
                case AudioDeviceRole.Playback:
                    if (audioDevice == null)
                    {
                        audioDevice = m_Devices.FirstOrDefault(x => x.SupportsPlayback);
                    }
                    if (audioDevice != null && audioDevice.DeviceType == AudioDeviceType.LocalDevice)
                    {
                        if (!SystemDefaultAvailable(role))
                        {
                            audioDevice = TelephoneDevices().First();
                        }
                    }
                    break;
                default:
                    // All and any other role end here, so callers must pass Playback or Compose.
                    throw new Exception(string.Format("Unknown role type in GetValidSystemDefault: {0}", role.ToString()));
            }

            logger.Info("Exiting VMOAudioDevice");
            return audioDevice;
        }

        /// <summary>
        /// Returns false for any role other than Playback or Compose, such as All.
        /// </summary>
        public static Boolean SystemDefaultAvailable(AudioDeviceRole type)
        {
            Boolean returnValue = false;
            if (type == AudioDeviceRole.Playback)
            {
                returnValue = m_SystemDefaultPlaybackAvailable;
            }
            else if (type == AudioDeviceRole.Compose)
            {
                returnValue = m_SystemDefaultRecordAvailable;
            }
            return returnValue;
        }
    }
}
