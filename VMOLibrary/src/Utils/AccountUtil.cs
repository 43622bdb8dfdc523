using System;
using System.Collections.Generic;
using System.Linq;
using AlexPilotti.OutlookAccountManager;
using VMOLibrary.Constants;
using VMOLibrary.Logger;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMOLibrary.Utils
{
    /// <summary>
    /// What the profile's account manager tells of an account: its name, kind, and the server and
    /// login name it reads mail with.
    /// </summary>
    public class AccountDataWrapper
    {
        public AccountDataWrapper(string accountName, OlAccountType accountType, string incomingServer, string incomingLoginName)
        {
            AccountName = accountName;
            AccountType = accountType;
            IncomingServer = incomingServer;
            IncomingLoginName = incomingLoginName;
        }

        public string AccountName { get; private set; }
        public OlAccountType AccountType { get; private set; }
        public string IncomingServer { get; private set; }
        public string IncomingLoginName { get; private set; }
    }

    /// <summary>
    /// An Outlook account of the current profile: the Outlook account object and its account data.
    /// </summary>
    public class AccountInfo
    {
        public AccountInfo(object accountObject, AccountDataWrapper accountData)
        {
            AccountObject = accountObject;
            AccountData = accountData;
        }

        public object AccountObject { get; private set; }
        public AccountDataWrapper AccountData { get; private set; }

        public string DisplayName
        {
            get { return AccountData.AccountName; }
        }

        public OlAccountType AccountType
        {
            get { return AccountData.AccountType; }
        }

        /// <summary>
        /// The Exchange mailbox the account logs on to; empty for other kinds.
        /// </summary>
        public string MailboxDN()
        {
            return AccountType == OlAccountType.Exchange ? AccountData.IncomingLoginName : String.Empty;
        }

        /// <summary>
        /// Account lists show the display name.
        /// </summary>
        public override string ToString()
        {
            return DisplayName;
        }
    }

    /// <summary>
    /// The accounts of the Outlook profile the add-in runs in, by display name (the name of each
    /// account's registry key).
    /// </summary>
    public static class AccountUtil
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("AccountUtil");
        private static Outlook.Application m_Application;
        private static Dictionary<string, AccountInfo> m_AccountInfoMap;

        public static void Initialize(Outlook.Application app)
        {
            m_Application = app;
            m_AccountInfoMap = null;
        }

        public static string ProfileName
        {
            get { return m_Application.Session.CurrentProfileName; }
        }

        /// <summary>
        /// Filled on first use from the profile's account manager, joined with Outlook's account
        /// objects by display name.
        /// </summary>
        public static Dictionary<string, AccountInfo> AccountInfoMap
        {
            get
            {
                if (m_AccountInfoMap == null)
                {
                    m_AccountInfoMap = LoadAccounts();
                }
                return m_AccountInfoMap;
            }
        }

        private static Dictionary<string, AccountInfo> LoadAccounts()
        {
            using (logger.LogMethod())
            {
                Dictionary<string, AccountInfo> map = new Dictionary<string, AccountInfo>();
                Dictionary<string, Outlook.Account> outlookAccounts = new Dictionary<string, Outlook.Account>();
                foreach (Outlook.Account account in m_Application.Session.Accounts)
                {
                    outlookAccounts[account.DisplayName] = account;
                }

                using (AccountManager manager = new AccountManager(ProfileName))
                {
                    foreach (AccountData data in manager.GetAccounts())
                    {
                        OlAccountType type = OlAccountType.None;
                        if (data.AccountType == AccountData.ExchangeType)
                            type = OlAccountType.Exchange;
                        else if (data.AccountType == AccountData.ImapType)
                            type = OlAccountType.IMAP;

                        Outlook.Account account;
                        outlookAccounts.TryGetValue(data.AccountName, out account);
                        map[data.AccountName] = new AccountInfo(account,
                            new AccountDataWrapper(data.AccountName, type, data.IncomingServer, data.IncomingLoginName));
                        logger.Debug("Account {0}: {1} {2}", data.AccountName, type, data.IncomingServer);
                    }
                }
                return map;
            }
        }

        /// <summary>
        /// The accounts that no voice server is linked to yet, of a kind that some server type
        /// serves (not POP).
        /// </summary>
        public static List<AccountInfo> GetNonVoiceServerAccounts()
        {
            VMOLibrary.Servers.Servers servers = VMOLibrary.Servers.Servers.SafeInstance;
            return AccountInfoMap.Values.Where(x => servers == null || (servers.GetServerByAccount(x.DisplayName) == null &&
                servers.ServerInfoMap.Any(s => s.OutlookAccountType == x.AccountType))).ToList();
        }

        /// <summary>
        /// The account Outlook sends with by default: the first account of the profile.
        /// </summary>
        public static AccountInfo GetDefaultOutlookAccount()
        {
            return AccountInfoMap.Values.FirstOrDefault();
        }

        public static AccountInfo GetOutlookAccountByDisplayName(string displayName)
        {
            AccountInfo info;
            return AccountInfoMap.TryGetValue(displayName, out info) ? info : null;
        }
    }
}
