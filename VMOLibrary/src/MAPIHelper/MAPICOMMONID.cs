using System;

namespace VMOLibrary.MAPIHelper
{
    /// <summary>
    /// This has the same first two fields as MAPINAMEID, with a 64-bit id in place of the name
    /// pointer.
    /// </summary>
    public struct MAPICOMMONID
    {
        public IntPtr lpguid;
        public uint ulKind;
        public Int64 lId;
    }
}
