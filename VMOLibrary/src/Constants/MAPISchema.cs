/*
 * Outlook property names and flag values in MAPI form. The strings are schema URIs of the kind
 * Outlook's PropertyAccessor takes. The numeric constants are property IDs, tags, icon indexes and
 * flag bits that are compared or set directly.
 */
namespace VMOLibrary.Constants
{
    public static class MAPISchema
    {
        public const string TRANSPORT_HEADER = @"http://schemas.microsoft.com/mapi/proptag/0x007D001E";
        /// <summary>
        /// This ends with a slash so that a property name can be appended to form a named-property
        /// URI. Its GUID is the same as MAPI_NAMED_PROPERTY_GUID.
        /// </summary>
        public const string MAPI_STRING_NAMEDPROP = @"http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/";
        public const string SEND_RICH_INFO = @"http://schemas.microsoft.com/mapi/proptag/0x3A40000B";
        public const string MAPI_NAMED_PROPERTY_GUID = @"{00020386-0000-0000-C000-000000000046}";
        public const string MAPI_PSETID_COMMON_GUID = @"{00062008-0000-0000-C000-000000000046}";
        public const long MAPI_MSG_INETACCOUNT_NAME = 0x00008580;
        public const long MAPI_MSG_INETACCOUNT_ID = 0x00008581;
        public const uint PR_ICON_INDEX = 0x10800003;
        public const int MAPI_ICON_READ = 0x00000100;
        public const int MAPI_ICON_PHONE_TO_EMAIL = 0x00000107;
        public const ulong MSGFLAG_READ = 0x0000001;
    }
}
