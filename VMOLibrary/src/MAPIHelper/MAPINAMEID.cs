using System;

namespace VMOLibrary.MAPIHelper
{
    /// <summary>
    /// This pairs a GUID pointer and a kind with a pointer to a wide-character name.
    /// </summary>
    public struct MAPINAMEID
    {
        public IntPtr lpguid;   //GUID*
        public uint ulKind;
        public IntPtr lpwstrName;   //LPWSTR
    }
}
