/*
 * This is a COM import of the base MAPI property interface. Its eleven methods must keep this
 * exact order, because COM calls bind by slot position. Each method returns its HRESULT unchanged
 * because of PreserveSig. Results come back through out IntPtr parameters that point to unmanaged
 * memory, which the caller reads with marshaling code.
 */
using System;
using System.Runtime.InteropServices;

namespace VMOLibrary.MAPIHelper
{
    [ComImport()]
    [Guid("00020303-0000-0000-C000-000000000046")]
    [ComVisible(false)]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IMAPIProp
    {
        [PreserveSig]
        int GetLastError([In, MarshalAs(UnmanagedType.Error)]int hResult, [In]uint ulFlags, [Out]out IntPtr lppMAPIError);

        /// <summary>
        /// The flags are passed to the native SaveChanges unchanged. Until this call succeeds,
        /// changes made through SetProps or DeleteProps are not committed.
        /// </summary>
        [PreserveSig]
        int SaveChanges([In]uint ulFlags);

        [PreserveSig]
        int GetProps([In]IntPtr lpPropTagArray, [In]uint ulFlags, [Out] out uint lpcValues, [Out]out IntPtr lppPropArray);

        [PreserveSig]
        int GetPropList([In]uint ulFlags, [Out]out IntPtr lppPropTagArray);

        [PreserveSig]
        int OpenProperty([In] uint ulPropTag, [In] ref Guid lpiid, [In]uint ulInterfaceOptions, [In]uint ulFlags, [Out]out IntPtr lppUnk);

        /// <summary>
        /// cValues is the number of entries at lpPropArray. lppProblems receives a native problem
        /// array or nothing, depending on what the provider returns.
        /// </summary>
        [PreserveSig]
        int SetProps([In]uint cValues, [In]IntPtr lpPropArray, [Out]out IntPtr lppProblems);

        [PreserveSig]
        int DeleteProps([In]IntPtr lpPropTagArray, [Out]out IntPtr lppProblems);

        [PreserveSig]
        int CopyTo([In] uint ciidExclude, [In] ref Guid rgiidExclude, [In] IntPtr lpExcludeProps, [In] uint ulUIParam, [In] IntPtr lpProgress, [In] ref Guid lpInterface, [In] IntPtr lpDestObj, [In] uint ulFlags, [Out] out IntPtr lppProblems);

        [PreserveSig]
        int CopyProps([In]IntPtr lpIncludeProps, [In] uint ulUIParam, [In] IntPtr lpProgress, [In] ref Guid lpInterface, [In] IntPtr lpDestObj, [In] uint ulFlags, [Out]out IntPtr lppProblems);

        /// <summary>
        /// lppPropTags is declared out, so the caller cannot pass in a list of tags here. It only
        /// receives what the native side writes.
        /// </summary>
        [PreserveSig]
        int GetNamesFromIDs([Out]out IntPtr lppPropTags, [In] ref Guid lpPropSetGuid, [In] uint ulFlags, [Out]out uint lpcPropNames, [Out]out IntPtr lpppPropNames);

        [PreserveSig]
        int GetIDsFromNames([In]uint cPropNames, [In]ref IntPtr lppPropNames, [In]uint ulFlags, [Out]out IntPtr lppPropTags);
    }
}
