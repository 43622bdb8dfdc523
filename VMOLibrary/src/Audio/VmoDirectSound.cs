/*
 * Lists DirectSound playback and capture devices by calling the ANSI enumeration functions of
 * dsound.dll with a managed callback. Each public listing method puts a new list in the static
 * devices field, then starts enumeration with EnumCallback. The enumeration calls EnumCallback
 * once per device, and it turns the native GUID pointer and two ANSI strings into a
 * DirectSoundDeviceInfo appended to that list. Both methods share the same field and return the
 * list they created.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VMOLibrary.Audio
{
    internal class DirectSoundInterop
    {
        private delegate bool DSEnumCallback(IntPtr lpGuid, IntPtr lpcstrDescription, IntPtr lpcstrModule, IntPtr lpContext);

        [DllImport("dsound.dll", ExactSpelling = true, CharSet = CharSet.Unicode, SetLastError = true, CallingConvention = CallingConvention.StdCall)]
        private static extern void DirectSoundEnumerateA(DSEnumCallback lpDSEnumCallback, IntPtr lpContext);

        [System.Runtime.InteropServices.DllImport("dsound.dll", EntryPoint = "DirectSoundCaptureEnumerateA", ExactSpelling = true, CharSet = System.Runtime.InteropServices.CharSet.Unicode, SetLastError = true, CallingConvention = System.Runtime.InteropServices.CallingConvention.StdCall)]
        private static extern void DirectSoundCaptureEnumerateA(DSEnumCallback lpDSEnumCallback, System.IntPtr lpContext);

        /// <summary>
        /// Shared by both listing methods; EnumCallback appends to whatever list it holds when
        /// enumeration runs.
        /// </summary>
        private static System.Collections.Generic.List<VMOLibrary.Audio.DirectSoundDeviceInfo> devices;

        /// <summary>
        /// A null GUID pointer becomes Guid.Empty; otherwise its 16 bytes are copied out of native
        /// memory and turned into a Guid.
        /// </summary>
        public static bool EnumCallback(IntPtr lpGuid, IntPtr lpcstrDescription, IntPtr lpcstrModule, IntPtr lpContext)
        {
            DirectSoundDeviceInfo info = new DirectSoundDeviceInfo();
            if (lpGuid == IntPtr.Zero)
            {
                info.Guid = Guid.Empty;
            }
            else
            {
                byte[] guidBytes = new byte[16];
                Marshal.Copy(lpGuid, guidBytes, 0, 16);
                info.Guid = new Guid(guidBytes);
            }
            info.Description = Marshal.PtrToStringAnsi(lpcstrDescription);
            info.ModuleName = Marshal.PtrToStringAnsi(lpcstrModule);
            devices.Add(info);
            // Returning true tells the enumeration to go on to the next device instead of
            // stopping.
            return true;
        }

        public static List<DirectSoundDeviceInfo> DevicesCollection()
        {
            // The list is replaced before enumerating, so results from an earlier call are not
            // carried into this one.
            devices = new List<DirectSoundDeviceInfo>();
            DirectSoundEnumerateA(new DSEnumCallback(EnumCallback), IntPtr.Zero);
            return devices;
        }

        public static List<DirectSoundDeviceInfo> CaptureDevicesCollection()
        {
            devices = new List<DirectSoundDeviceInfo>();
            DirectSoundCaptureEnumerateA(new DSEnumCallback(EnumCallback), IntPtr.Zero);
            return devices;
        }

    }

    //Class to save the Directcound device ID and corresponding description
    public class DirectSoundDeviceInfo
    {
        /// <summary>
        /// Guid.Empty when the enumeration gave no GUID pointer for the device.
        /// </summary>
        public Guid Guid { get; set; }
        public string Description { get; set; }
        public string ModuleName { get; set; }
    }
}
