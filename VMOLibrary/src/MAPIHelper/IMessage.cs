/*
 * This is a COM import of the message interface. It extends the property methods with calls for
 * attachments, recipients, submission and the read flag. Each method returns its HRESULT as an
 * int. Pointers to tables, attachments and recipient lists come back as raw IntPtr values for the
 * caller to marshal.
 */
using System;
using System.Runtime.InteropServices;

namespace VMOLibrary.MAPIHelper
{
    /// <summary>
    /// IMessage COM interface. Its slots continue after the inherited IMAPIProp slots, so member
    /// order has to stay fixed. COM interop lays out only an interface's own members, so the
    /// IMAPIProp members are declared again here, in IMAPIProp's order, ahead of IMessage's.
    /// </summary>
    [ComImport()]
    [Guid("00020307-0000-0000-C000-000000000046")]
    [ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMessage : IMAPIProp
    {
        /// <summary>
        /// The new keyword hides the inherited declaration. Calls made through an IMessage
        /// reference therefore bind to this interface's own slots.
        /// </summary>
        [PreserveSig]
        new int GetLastError([In, MarshalAs(UnmanagedType.Error)]int hResult, [In]uint ulFlags, [Out]out IntPtr lppMAPIError);

        [PreserveSig]
        new int SaveChanges([In]uint ulFlags);

        [PreserveSig]
        new int GetProps([In]IntPtr lpPropTagArray, [In]uint ulFlags, [Out] out uint lpcValues, [Out]out IntPtr lppPropArray);

        [PreserveSig]
        new int GetPropList([In]uint ulFlags, [Out]out IntPtr lppPropTagArray);

        [PreserveSig]
        new int OpenProperty([In] uint ulPropTag, [In] ref Guid lpiid, [In]uint ulInterfaceOptions, [In]uint ulFlags, [Out]out IntPtr lppUnk);

        [PreserveSig]
        new int SetProps([In]uint cValues, [In]IntPtr lpPropArray, [Out]out IntPtr lppProblems);

        [PreserveSig]
        new int DeleteProps([In]IntPtr lpPropTagArray, [Out]out IntPtr lppProblems);

        [PreserveSig]
        new int CopyTo([In] uint ciidExclude, [In] ref Guid rgiidExclude, [In] IntPtr lpExcludeProps, [In] uint ulUIParam, [In] IntPtr lpProgress, [In] ref Guid lpInterface, [In] IntPtr lpDestObj, [In] uint ulFlags, [Out] out IntPtr lppProblems);

        [PreserveSig]
        new int CopyProps([In]IntPtr lpIncludeProps, [In] uint ulUIParam, [In] IntPtr lpProgress, [In] ref Guid lpInterface, [In] IntPtr lpDestObj, [In] uint ulFlags, [Out]out IntPtr lppProblems);

        [PreserveSig]
        new int GetNamesFromIDs([Out]out IntPtr lppPropTags, [In] ref Guid lpPropSetGuid, [In] uint ulFlags, [Out]out uint lpcPropNames, [Out]out IntPtr lpppPropNames);

        [PreserveSig]
        new int GetIDsFromNames([In]uint cPropNames, [In]ref IntPtr lppPropNames, [In]uint ulFlags, [Out]out IntPtr lppPropTags);

        /// <summary>
        /// Unlike the other table getters, lppTable is passed by ref, not out, so the caller must
        /// supply an initialized IntPtr.
        /// </summary>
        [PreserveSig]
        int GetAttachmentTable([In]uint ulFlags, [In]ref IntPtr lppTable);

        /// <summary>
        /// ulAttachmentNum is the number that CreateAttach reports for an attachment. The opened
        /// attachment comes back as a raw pointer that the caller can wrap as IAttach.
        /// </summary>
        [PreserveSig]
        int OpenAttach([In]uint ulAttachmentNum, [In]ref Guid lpInterface, [In]uint ulFlags, [Out]out IntPtr lppAttach);

        /// <summary>
        /// lulAttachmentNumb receives the new attachment's number, which OpenAttach and
        /// DeleteAttach later take as their ulAttachmentNum.
        /// </summary>
        [PreserveSig]
        int CreateAttach([In]ref Guid lpInterface, [In] uint ulFlags, out uint lulAttachmentNumb, [Out]out IntPtr lppAttach);

        [PreserveSig]
        int DeleteAttach([In]uint ulAttachmentNum, [In]uint ulUIParam, [In] IntPtr lpProgress, [In]uint ulFlags);

        [PreserveSig]
        int GetRecipientTable([In]uint ulFlags, [Out]out IntPtr lppTable);

        /// <summary>
        /// lpMods is an unmanaged pointer to the recipient changes. It is passed through as is, and
        /// ulFlags selects how those changes are applied.
        /// </summary>
        [PreserveSig]
        int ModifyRecipients([In]uint ulFlags, [In]IntPtr lpMods);

        /// <summary>
        /// This is the last step for a message that was built through this interface. The flags go
        /// to the native call unchanged.
        /// </summary>
        [PreserveSig]
        int SubmitMessage([In]uint ulFlags);

        [PreserveSig]
        int SetReadFlag([In]uint ulFlags);
    }
}
