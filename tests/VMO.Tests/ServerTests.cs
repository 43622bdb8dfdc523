/*
 * Exercises the server object of an integrated voicemail account against the server the fixture
 * runs. It covers the credential check, connection setup from the server's config file, refused
 * secure sends and single-inbox failover, plus a second account type over https. xUnit builds a
 * new class instance for each test, so the constructor restarts the library on the fixture mailbox
 * and saves a freshly configured server before every test. ServerFile points into the mailbox's
 * "server" folder, whose config, user list and audio files the tests read or change. SecureMessage
 * builds the form data for a secure send, and SendSecure wraps the call's ref and out parameters.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VMOLibrary.Audio;
using VMOLibrary.CnxRestSvc;
using VMOLibrary.Servers;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMO.Tests
{
    /// <summary>
    /// The server layer of a Connection 8.5 IMAP account (CxnIntegrated: REST and TRaP over http)
    /// against the stand-in voicemail server.
    /// </summary>
    public class ServerTests : IClassFixture<VoicemailServerFixture>
    {
        private readonly VoicemailServerFixture m_Fixture;
        private readonly Outlook.Application m_App;
        private readonly BaseServer m_Server;

        public ServerTests(VoicemailServerFixture fixture)
        {
            m_Fixture = fixture;
            // The order matters: StartLibrary clears the profile's saved servers and creates
            // Servers.Instance, and Configure then needs that instance to create and save the
            // server.
            m_App = ServerSetup.StartLibrary(fixture.Mailbox);
            m_Server = ServerSetup.Configure(fixture.Host);
        }

        private string ServerFile(params string[] path)
        {
            // For example, ServerFile("config.txt") gives <mailbox>/server/config.txt.
            return Path.Combine(new[] { m_Fixture.Mailbox, "server" }.Concat(path).ToArray());
        }

        private Outlook.MailItem InboxItem(string entryId)
        {
            // First throws if no Inbox item has that entry ID, which fails the test.
            return m_App.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Items
                .Cast<Outlook.MailItem>().First(m => m.EntryID == entryId);
        }

        /// <summary>The form data of a secure message to Bob recorded from record.wav, as the add-in builds it.</summary>
        private Dictionary<FormData, object> SecureMessage()
        {
            var item = (Outlook.MailItem)m_App.CreateItem(Outlook.OlItemType.olMailItem);
            item.Subject = "Secure test";
            item.Recipients.Add("bob@example.com");
            var audio = new AudioManager(m_Server, false, new Control(), null, 0);
            // The recording comes from the bytes of record.wav, wrapped in a stream.
            audio.AddStream(new MemoryStream(File.ReadAllBytes(ServerFile("record.wav"))));
            // The accessor is disposed once the form data is built; only the returned dictionary
            // is used after that.
            using (var accessor = new CxnMessageAccessor(m_Server))
                return accessor.BuildConnectionMsgInMultiForm(item, audio);
        }

        private ServerError SendSecure(Dictionary<FormData, object> message, string forwardOf, out MessageAction action)
        {
            // These defaults mean that a call which sets neither value reads as success with
            // nothing to do. A non-null forwardOf also switches on the forward flag.
            ServerError error = ServerError.None;
            action = MessageAction.DoNothing;
            m_Server.MessageSendSecure(message, forwardOf != null, forwardOf, ref error, ref action);
            return error;
        }

        [Fact]
        public void TestAccountSettingsAcceptsOnlyTheRightPassword()
        {
            m_Server.Password = "wrong";
            // A wrong password must leave the server NotAuthenticated. The same object then
            // becomes Connected once the right password is tested.
            Assert.Equal(ServerError.Unauthorized, m_Server.TestAccountSettings());
            Assert.Equal(ServerState.NotAuthenticated, m_Server.State);

            m_Server.Password = "secret";
            Assert.Equal(ServerError.None, m_Server.TestAccountSettings());
            Assert.Equal(ServerState.Connected, m_Server.State);
        }

        [Fact]
        public void EstablishingTheConnectionReadsCodecClassOfServiceTranscriptionAndVersion()
        {
            string config = File.ReadAllText(ServerFile("config.txt"));
            // The shipped config is swapped for one naming a version and FormatTag 49. The finally
            // block restores it, so the other tests see the original even if connecting throws.
            File.WriteAllText(ServerFile("config.txt"), "Version=12.5.1.10000-1\nFormatTag=49\n");
            // The flag is cleared first, so the check at the end proves that EstablishConnection
            // set it.
            BaseServer.m_seticon = false;
            try
            {
                Assert.Equal(ServerState.Connected, m_Server.EstablishConnection());
            }
            finally
            {
                File.WriteAllText(ServerFile("config.txt"), config);
            }

            // The codec value 49 comes from FormatTag, and it is both held on the server and saved
            // under the account's registry key.
            Assert.Equal(49, m_Server.RecordingCodec);
            Assert.Equal(49, ServerSetup.Saved("RecordingCodec", ServerSetup.Account));
            Assert.Equal(CxnRestSvcConstants.RequireSecureMessage.ASK, m_Server.RequireSecureMessage);
            Assert.True(m_Server.ShowTranscription(InboxItem("secure-2345678")));
            Assert.True(BaseServer.m_seticon);
        }

        [Fact]
        public void RefusedSecureSendsAreReportedAsErrors()
        {
            MessageAction action;
            m_Server.UserName = "bob";
            m_Server.Password = "hunter2";
            // The result is ignored; this call only logs the server on as the second user before
            // the sends.
            m_Server.TestAccountSettings();

            // Bob's mailbox is over its send quota.
            Assert.Equal(ServerError.MailboxSendQuotaExceeded, SendSecure(SecureMessage(), null, out action));
            Assert.Equal(MessageAction.DontSend, action);
            // The server has no message to forward.
            Assert.Equal(ServerError.ServiceNotAvailable, SendSecure(SecureMessage(), "0:999", out action));
            Assert.Equal(MessageAction.DontSend, action);
        }

        [Fact]
        public void SingleInboxFailoverWritesTheNewHostToItsOwnAccount()
        {
            // Alice's mailbox names the single-inbox server now serving her.
            var store = new OutlookStandIn.PropertyStore();
            // The profile's store names the host that now serves the mailbox, and registering it
            // lets the library read it.
            store.Set(OutlookStandIn.PropertyStore.StringPrefix + "{00020329-0000-0000-C000-000000000046}/SIBServer", "failover.example.com");
            OutlookMapi.MapiStandIn.RegisterProfileStore(VMOLibrary.Utils.AccountUtil.ProfileName, store);
            try
            {
                // The single-inbox server starts on an old host on the Exchange account. The
                // integrated account is configured as well, so the test can check that failover
                // does not touch it.
                BaseServer sib = ServerSetup.Configure("old.example.com", Servers.SERVER_TYPE_CONNECTION_8_5_SIB, "Alice Exchange");
                ServerSetup.Configure(m_Fixture.Host);

                // Not connected yet, so the server fails over to the mailbox's server.
                Assert.False(sib.CheckForBadConnectionState(true));
                // After failover, only the single-inbox account's saved Host changes; the
                // integrated account still names the fixture's host.
                Assert.Equal("failover.example.com", ServerSetup.Saved("Host", "Alice Exchange"));
                Assert.Equal(m_Fixture.Host, ServerSetup.Saved("Host", ServerSetup.Account));
            }
            finally
            {
                // Unregistering the store keeps later tests from seeing the failover host.
                OutlookMapi.MapiStandIn.RegisterProfileStore(VMOLibrary.Utils.AccountUtil.ProfileName, null);
            }
        }
    }

    /// <summary>A Connection7 account: TRaP over https with a valid certificate.</summary>
    public class Connection7Tests : IClassFixture<HttpsServerFixture>
    {
        private readonly HttpsServerFixture m_Fixture;

        public Connection7Tests(HttpsServerFixture fixture)
        {
            m_Fixture = fixture;
        }

        [Fact]
        public void TestAccountSettingsLogsOnThroughTrapOverHttps()
        {
            // This class has no constructor setup, so the library is started here, on the https
            // fixture's mailbox.
            ServerSetup.StartLibrary(m_Fixture.Mailbox);
            BaseServer server = ServerSetup.Configure(m_Fixture.Host, Servers.SERVER_TYPE_CONNECTION_7);

            Assert.Equal(ServerError.None, server.TestAccountSettings());

            server.Password = "wrong";
            Assert.Equal(ServerError.Unauthorized, server.TestAccountSettings());

            // The credentials go as a form, so a user name with a form's own characters logs on too.
            File.AppendAllText(Path.Combine(m_Fixture.Mailbox, "server", "users.txt"), "r&d|a&b=c|1003|0|false|0|rd@example.com|R and D|false|\n");
            server.UserName = "r&d";
            server.Password = "a&b=c";
            Assert.Equal(ServerError.None, server.TestAccountSettings());
        }
    }
}
