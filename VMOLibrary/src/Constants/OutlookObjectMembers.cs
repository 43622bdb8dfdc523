/*
 * Gathers the names of Outlook object-model members and properties as string constants, grouped by
 * the object they belong to, so late-bound code can pass a member name by constant instead of by
 * literal; the class holds no state and no behavior.
 */
namespace VMOLibrary.Constants
{
    public class OutlookObjectMembers
    {
        // Session
        public const string SESSION_ACCOUNTS = "Accounts";
        public const string SESSION_CURRENT_PROFILE_NAME = "CurrentProfileName";
        public const string SESSION_NAME = "Name";

        // Accounts
        public const string ACCOUNTS_COUNT = "Count";
        public const string ACCOUNTS_ITEM = "Item";

        // Account
        public const string ACCOUNT_DISPLAY_NAME = "DisplayName";
        public const string ACCOUNT_TYPE = "AccountType";

        // MailItem
        public const string MAILITEM_SENDER_EMAIL_ADDRESS = "SenderEmailAddress";
        public const string MAILITEM_SEND_USING_ACCT = "SendUsingAccount";

        // Explorer
        public const string EXPLORER_CURRENT_FOLDER_STORE = "Store";

        // Odd COM members
        public const string CATEGORIES = "Categories";
        public const string FOLDER_PATH = "FolderPath";
        /// <summary>
        /// Has the same value as ACCOUNTS_ITEM; both name the Item member that Outlook collections
        /// expose.
        /// </summary>
        public const string ITEM = "Item";

        // New members.
        public const string VIEW_MAIL = "ViewMail";
        public const string ADVANCED_SEARCH = "AdvancedSearch";
        public const string SAVE = "Save";

        // Outlook Properties.
        public const string ENTRY_ID = "EntryID";
        public const string STORE_ID = "StoreID";
    }
}
