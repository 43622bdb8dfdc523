/*
 * This is a COM import of the IAttach interface, called through IUnknown. PreserveSig keeps each
 * HRESULT as the int return value, so failures come back as codes and are not thrown as
 * exceptions. It declares eleven methods in the same order as IMAPIProp, because slot order
 * decides which native method each call reaches.
 */
using System;
using System.Runtime.InteropServices;

namespace VMOLibrary.MAPIHelper
{
    [ComImport()]
    [Guid("00020308-0000-0000-C000-000000000046")]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IAttach
    {
        [PreserveSig]
        int GetLastError([In, MarshalAs(UnmanagedType.Error)]int hResult, [In]uint ulFlags, [Out]out IntPtr lppMAPIError);

        [PreserveSig]
        int SaveChanges([In]uint ulFlags);

        /// <summary>
        /// lpPropTagArray points to a native tag array. When the call succeeds, lpcValues holds the
        /// count and lppPropArray points to that many native property values.
        /// </summary>
        [PreserveSig]
        int GetProps([In]IntPtr lpPropTagArray, [In]uint ulFlags, [Out] out uint lpcValues, [Out]out IntPtr lppPropArray);

        [PreserveSig]
        int GetPropList([In]uint ulFlags, [Out]out IntPtr lppPropTagArray);

        /// <summary>
        /// lpiid is passed by ref so the native side receives the address of the interface GUID.
        /// </summary>
        [PreserveSig]
        int OpenProperty([In] uint ulPropTag, [In] ref Guid lpiid, [In]uint ulInterfaceOptions, [In]uint ulFlags, [Out]out IntPtr lppUnk);

        [PreserveSig]
        int SetProps([In]uint cValues, [In]IntPtr lpPropArray, [Out]out IntPtr lppProblems);

        [PreserveSig]
        int DeleteProps([In]IntPtr lpPropTagArray, [Out]out IntPtr lppProblems);

        /// <summary>
        /// rgiidExclude passes a single GUID's address, and ciidExclude gives how many GUIDs are
        /// meant to be read from there.
        /// </summary>
        [PreserveSig]
        int CopyTo([In] uint ciidExclude, [In] ref Guid rgiidExclude, [In] IntPtr lpExcludeProps, [In] uint ulUIParam, [In] IntPtr lpProgress, [In] ref Guid lpInterface, [In] IntPtr lpDestObj, [In] uint ulFlags, [Out] out IntPtr lppProblems);

        [PreserveSig]
        int CopyProps([In]IntPtr lpIncludeProps, [In] uint ulUIParam, [In] IntPtr lpProgress, [In] ref Guid lpInterface, [In] IntPtr lpDestObj, [In] uint ulFlags, [Out]out IntPtr lppProblems);

        [PreserveSig]
        int GetNamesFromIDs([Out]out IntPtr lppPropTags, [In] ref Guid lpPropSetGuid, [In] uint ulFlags, [Out]out uint lpcPropNames, [Out]out IntPtr lpppPropNames);

        /// <summary>
        /// lppPropNames is passed by ref, so native code gets a pointer to the IntPtr holding the
        /// name array. cPropNames is that array's length.
        /// </summary>
        [PreserveSig]
        int GetIDsFromNames([In]uint cPropNames, [In]ref IntPtr lppPropNames, [In]uint ulFlags, [Out]out IntPtr lppPropTags);

    }
}
