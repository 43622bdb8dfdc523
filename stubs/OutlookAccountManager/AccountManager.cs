// Stand-in for AlexPilotti.OutlookAccountManager's AccountManager: the accounts of a named profile (here: of the Outlook stand-in that holds it) and MAPIUninitialize.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using OutlookStandIn;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace AlexPilotti.OutlookAccountManager
{
    /// <summary>One mail account of a profile, as the profile stores it.</summary>
    public class AccountData
    {
        public const string ExchangeType = "Exchange";
        public const string ImapType = "IMAP";
        public const string Pop3Type = "POP3";

        public string AccountName { get; set; }
        /// <summary>ExchangeType, ImapType or Pop3Type.</summary>
        public string AccountType { get; set; }
        public string IncomingServer { get; set; }
        public string IncomingLoginName { get; set; }
    }

    /// <summary>Opens a profile by name and lists its accounts.</summary>
    public class AccountManager : IDisposable
    {
        private static readonly Dictionary<string, Outlook.Application> profiles = new Dictionary<string, Outlook.Application>(StringComparer.OrdinalIgnoreCase);
        private Outlook.Application application;

        /// <summary>Stand-in only: makes the profile of a loaded Outlook stand-in (its Session.CurrentProfileName) known to AccountManager.</summary>
        public static void AddProfile(Outlook.Application application)
        {
            lock (profiles)
                profiles[application.Session.CurrentProfileName] = application;
        }

        public AccountManager(string profileName)
        {
            lock (profiles)
                if (profileName == null || !profiles.TryGetValue(profileName, out application))
                    throw new COMException("The profile '" + profileName + "' was not found.", unchecked((int)0x8004010F)); // MAPI_E_NOT_FOUND
        }

        /// <summary>The profile's accounts, default account first.</summary>
        public List<AccountData> GetAccounts()
        {
            if (application == null)
                throw new ObjectDisposedException("AccountManager");
            List<AccountData> list = new List<AccountData>();
            foreach (Outlook.Account account in application.Session.Accounts)
            {
                AccountRecord record = Mailbox.RecordOf(account);
                list.Add(new AccountData
                {
                    AccountName = account.DisplayName,
                    AccountType = account.AccountType == Outlook.OlAccountType.olExchange ? AccountData.ExchangeType
                        : account.AccountType == Outlook.OlAccountType.olImap ? AccountData.ImapType : AccountData.Pop3Type,
                    IncomingServer = record == null ? string.Empty : record.IncomingServer,
                    IncomingLoginName = record == null ? account.UserName : record.LoginName,
                });
            }
            return list;
        }

        public void Dispose()
        {
            application = null;
        }

        /// <summary>Releases this process's hold on the MAPI subsystem (mapi32's MAPIUninitialize).</summary>
        public static void MAPIUninitialize()
        {
            NativeMethods.MAPIUninitialize();
        }

        private static class NativeMethods
        {
            [DllImport("mapi32")]
            public static extern void MAPIUninitialize();
        }
    }
}
