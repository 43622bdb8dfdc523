using System;
using System.Runtime.InteropServices;

namespace VMOLibrary.MAPIHelper
{
    /// <summary>
    /// The mapi32 calls MAPIHelper makes directly: memory that MAPI hands back (property tag
    /// arrays, property values) is released with MAPIFreeBuffer.
    /// </summary>
    public static class MAPI
    {
        public enum MapiStatusCode : int
        {
            MAPI_E_SUCCESS = 0,
            MAPI_E_BUFFER_TOO_SMALL = unchecked((int)0x8007007A)
        }

        [DllImport("mapi32", SetLastError = true)]
        public static extern uint MAPIFreeBuffer(IntPtr lpBuffer);
    }

    public enum MapiStatusCode : int
    {
        MAPI_E_SUCCESS = 0
    }

    /// <summary>
    /// MAPINAMEID.ulKind: the name is a numeric id or a string.
    /// </summary>
    public enum NameIDKind : uint
    {
        MNID_ID = 0
    }

    /// <summary>
    /// GetIDsFromNames flag: create the id when the name has none yet.
    /// </summary>
    public enum CreateMapiPropEnum : uint
    {
        MAPI_CREATE = 2
    }

    public enum MapiPropertyTypeEnum : uint
    {
        PT_ERROR = 0x000A
    }

    public enum MAPIPropertyType : uint
    {
        PT_LONG = 0x0003,
        PT_STRING8 = 0x001E
    }
}
