using System;
using System.Runtime.InteropServices;

namespace VMOLibrary.MAPIHelper
{
    /// <summary>
    /// IMessage COM interface. Its slots continue after the inherited IMAPIProp slots, so member
    /// order has to stay fixed.
    /// </summary>
    [ComImport()]
    [Guid("00020307-0000-0000-C000-000000000046")]
    [ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMessage : IMAPIProp
    {
        /// <summary>
        /// The table pointer is passed by ref, not out, so the caller must initialise it before the
        /// call.
        /// </summary>
        [PreserveSig]
        int GetAttachmentTable([In]uint ulFlags, [In]ref IntPtr lppTable);

        [PreserveSig]
        int OpenAttach([In]uint ulAttachmentNum, [In]ref Guid lpInterface, [In]uint ulFlags, [Out]out IntPtr lppAttach);

        /// <summary>
        /// The new attachment number comes back with the object; it is the same number that
        /// OpenAttach and DeleteAttach accept.
        /// </summary>
        [PreserveSig]
        int CreateAttach([In]ref Guid lpInterface, [In] uint ulFlags, out uint lulAttachmentNumb, [Out]out IntPtr lppAttach);

        [PreserveSig]
        int DeleteAttach([In]uint ulAttachmentNum, [In]uint ulUIParam, [In] IntPtr lpProgress, [In]uint ulFlags);

        [PreserveSig]
        int GetRecipientTable([In]uint ulFlags, [Out]out IntPtr lppTable);

        [PreserveSig]
        int ModifyRecipients([In]uint ulFlags, [In]IntPtr lpMods);

        /// <summary>
        /// Returns an HRESULT without throwing, so a failed submit goes unseen unless the caller
        /// checks the result.
        /// </summary>
        [PreserveSig]
        int SubmitMessage([In]uint ulFlags);

        [PreserveSig]
        int SetReadFlag([In]uint ulFlags);
    }
}
