using Microsoft.Win32;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMO.Tests
{
    /// <summary>
    /// The library started the way the add-in starts it, over a mailbox folder, and the voicemail
    /// server of the sample mailbox's IMAP account "Alice Voicemail" (user alice, password secret,
    /// phone 1001 on the stand-in voicemail server) configured and saved the way the wizard does.
    /// </summary>
    internal static class ServerSetup
    {
        public const string Account = "Alice Voicemail";

        /// <summary>
        /// Loads the Outlook stand-in from the mailbox folder and initializes the library on it,
        /// with no voicemail server saved for its profile yet.
        /// </summary>
        public static Outlook.Application StartLibrary(string mailbox)
        {
            TestEnvironment.Ensure();
            OutlookMapi.MapiStandIn.Install();
            Outlook.Application app = OutlookStandIn.Mailbox.Load(mailbox);
            VMOLibrary.Constants.OutlookInfo.Initialize(app);
            AccountUtil.Initialize(app);
            AlexPilotti.OutlookAccountManager.AccountManager.AddProfile(app);
            WebAPIHelper.Initialize();
            // A server saved by an earlier test would be loaded and connected in the background.
            Registry.CurrentUser.DeleteSubKeyTree(ProfileKey, false);
            Servers.CreateInstance(app, AccountUtil.ProfileName);
            return app;
        }

        /// <summary>
        /// Creates Alice's server of the given kind (a Servers.SERVER_TYPE_* name) for host (e.g.
        /// VoicemailServerFixture.Host) on one of her accounts and saves it in the registry; a later
        /// Servers.CreateInstance loads it from there, as at the add-in's start.
        /// </summary>
        public static BaseServer Configure(string host, string type = Servers.SERVER_TYPE_CONNECTION_8_5_INT, string accountName = Account)
        {
            AccountInfo account = AccountUtil.GetOutlookAccountByDisplayName(accountName);
            BaseServer server = Servers.Instance.CreateServer(account.AccountObject, account.AccountData, type, false);
            server.HostName = host;
            server.UserName = "alice";
            server.Password = "secret";
            server.PhoneNumber = "1001";
            server.Save();
            return server;
        }

        private static string ProfileKey
        {
            get { return @"SOFTWARE\Calranex Systems\ViewMail for Outlook\Profiles\" + AccountUtil.ProfileName; }
        }

        /// <summary>A value of the profile's Servers key, or of an account's server under it.</summary>
        public static object Saved(string name, string account = null)
        {
            using (RegistryKey servers = Registry.CurrentUser.OpenSubKey(ProfileKey + @"\Servers" + (account == null ? "" : @"\" + account)))
                return servers == null ? null : servers.GetValue(name);
        }
    }
}
