/*
 * Declares the platform-invoke entry points into VmoLib.dll that the MAPI helper code relies on
 * for attachment extraction, named and numeric MAPI property access, form removal and named
 * property lookup by store or by profile. Each call takes raw interface pointers as IntPtr, so
 * callers must obtain those pointers before the call and manage them afterwards. Every declaration
 * marshals strings as UTF-16 and sets SetLastError, so Marshal.GetLastWin32Error can be read right
 * after a failing call.
 */
using System;
using System.Runtime.InteropServices;
using System.Text;

namespace VMOLibrary.MAPIHelper
{
    internal class NativeMethods
    {
        /// <summary>
        /// Takes a message pointer and an attachment index and hands back a message pointer and an
        /// attachment pointer through the two out parameters.
        /// </summary>
        [DllImport("VmoLib.dll", EntryPoint = "ExtractIMessageAttachment", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int _ExtractIMessageAttachment(IntPtr pIUnknownBaseMessage, int iAttachmentIndex, out IntPtr pMsg, out IntPtr pAttach);

        /// <summary>
        /// Declared unsafe because callers pass pinned byte buffers, each with its capacity. The
        /// out sizes are reported separately from those capacities.
        /// </summary>
        [DllImport("VmoLib.dll", EntryPoint = "ExtractNonCachedRootFolder", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern unsafe int _ExtractNonCachedRootFolder(IntPtr pIMsgStore, byte* pEntryID, int EntrySize, out int RealEntrySize, byte* pStoreID, int StoreSize, out int RealStoreSize);

        /// <summary>
        /// No length accompanies the data pointer, so the caller must allocate and pin a buffer
        /// that is already large enough before calling.
        /// </summary>
        [DllImport("VmoLib.dll", EntryPoint = "GetAttachmentData", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern unsafe int _GetAttachmentData(IntPtr pIUnknown, byte* data);

        /// <summary>
        /// Each StringBuilder is paired with a capacity going in and a full-size value coming out,
        /// and the attachment size is returned the same way.
        /// </summary>
        [DllImport("VmoLib.dll", EntryPoint = "GetAttachmentInformation", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern Int32 _GetAttachmentInformation(IntPtr pIUnknownAttachment, out Int32 AttachmentSize, StringBuilder strName, Int32 strNameBuffer, out Int32 strNameFulSize, StringBuilder strType, Int32 strTypeBuffer, out Int32 strTypeFullSize);

        [DllImport("VmoLib.dll", EntryPoint = "GetMAPINamedProperty", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int _GetMAPINamedProperty(IntPtr pIMessage, string PropertyName, StringBuilder ValueBuffer, int BufferSize, out int ValueSize);

        /// <summary>
        /// Reads a numeric property by its ID rather than by name, returning it as a 32-bit int
        /// through the out parameter.
        /// </summary>
        [DllImport("VmoLib.dll", EntryPoint = "GetMAPIIDPropertyLong", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int _GetMAPIIDPropertyLong(IntPtr pIMessage, int ID, out int Value);

        [DllImport("VmoLib.dll", EntryPoint = "RemoveMAPINamedProperty", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int _RemoveMAPINamedProperty(IntPtr pIMessage, string PropertyName);

        /// <summary>
        /// Takes the profile name as a char array rather than a string, so the characters are
        /// marshaled exactly as the array holds them.
        /// </summary>
        [DllImport("VmoLib.dll", EntryPoint = "RemoveVMOForm", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int _RemoveVMOForm(char[] profileName);

        [DllImport("VmoLib.dll", EntryPoint = "SetMAPINamedProperty", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int _SetMAPINamedProperty(IntPtr pIMessage, string PropertyName, string Value);

        [DllImport("VmoLib.dll", EntryPoint = "SetMAPIIDPropertyLong", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int _SetMAPIIDPropertyLong(IntPtr pIMessage, int ID, int Value);
        
        [DllImport("VmoLib.dll", EntryPoint = "GetUCxNDataNamedProperty", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int _GetUCxNDataNamedProperty(IntPtr pIMsgStore, string PropertyName, StringBuilder ValueBuffer, int BufferSize, out int ValueSize);

        /// <summary>
        /// Same buffer pattern as the store-based variant above, but keyed by a profile name string
        /// instead of a message store pointer.
        /// </summary>
        [DllImport("VmoLib.dll", EntryPoint = "GetUCxNDataNamedPropertyForSSO", CharSet = CharSet.Unicode, SetLastError = true)]
        internal static extern int _GetUCxNDataNamedPropertyForSSO(string ProfileName, string PropertyName, StringBuilder ValueBuffer, int BufferSize, out int ValueSize);
    }
}
