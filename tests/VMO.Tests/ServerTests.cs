using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using VMOLibrary.Audio;
using VMOLibrary.CnxRestSvc;
using VMOLibrary.Servers;
using VMOLibrary.TaskPanes;
using VMOLibrary.TRaP;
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
            m_App = ServerSetup.StartLibrary(fixture.Mailbox);
            m_Server = ServerSetup.Configure(fixture.Host);
        }

        private string ServerFile(params string[] path)
        {
            return Path.Combine(new[] { m_Fixture.Mailbox, "server" }.Concat(path).ToArray());
        }

        private Outlook.MailItem InboxItem(string entryId)
        {
            return m_App.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderInbox).Items
                .Cast<Outlook.MailItem>().First(m => m.EntryID == entryId);
        }

        private string InboxDir
        {
            get { return Path.Combine(m_Fixture.Mailbox, "Inbox"); }
        }

        /// <summary>Raises start's TRaP work and waits for the wanted event.</summary>
        private static AsyncEventArgs WaitFor(TrapBase trap, TrapEvent wanted, Action start)
        {
            AsyncEventArgs raised = null;
            var done = new ManualResetEventSlim();
            EventHandler<AsyncEventArgs> handler = (s, e) => { if (e.Event == wanted) { raised = e; done.Set(); } };
            trap.TRaPEvents += handler;
            start();
            Assert.True(done.Wait(20000), wanted + " was not raised");
            trap.TRaPEvents -= handler;
            return raised;
        }

        /// <summary>The form data of a secure message to Bob recorded from record.wav, as the add-in builds it.</summary>
        private Dictionary<FormData, object> SecureMessage()
        {
            var item = (Outlook.MailItem)m_App.CreateItem(Outlook.OlItemType.olMailItem);
            item.Subject = "Secure test";
            item.Recipients.Add("bob@example.com");
            var audio = new AudioManager(m_Server, false, new Control(), null, 0);
            audio.AddStream(new MemoryStream(File.ReadAllBytes(ServerFile("record.wav"))));
            using (var accessor = new CxnMessageAccessor(m_Server))
                return accessor.BuildConnectionMsgInMultiForm(item, audio);
        }

        private ServerError SendSecure(Dictionary<FormData, object> message, string forwardOf, out MessageAction action)
        {
            ServerError error = ServerError.None;
            action = MessageAction.DoNothing;
            m_Server.MessageSendSecure(message, forwardOf != null, forwardOf, ref error, ref action);
            return error;
        }

        /// <summary>Sends a secure message and returns the DbMessageId of the message the server delivered.</summary>
        private string SendSecureAndFindDelivery(string forwardOf)
        {
            m_Server.TestAccountSettings();
            string[] before = Directory.GetDirectories(InboxDir);
            MessageAction action;
            Assert.Equal(ServerError.None, SendSecure(SecureMessage(), forwardOf, out action));
            Assert.Equal(MessageAction.CancelSend, action);
            string headers = File.ReadAllText(Path.Combine(Directory.GetDirectories(InboxDir).Except(before).Single(), "message.txt"));
            Assert.Contains("To: Bob Example <bob@example.com>", headers);
            Assert.Contains("X-CalranexUnity-Secure: 1", headers);
            return Regex.Match(headers, "DbMessageId: (\\w+)").Groups[1].Value;
        }

        [Fact]
        public void TestAccountSettingsAcceptsOnlyTheRightPassword()
        {
            m_Server.Password = "wrong";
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
            File.WriteAllText(ServerFile("config.txt"), "Version=12.5.1.10000-1\nFormatTag=49\n");
            BaseServer.m_seticon = false;
            try
            {
                Assert.Equal(ServerState.Connected, m_Server.EstablishConnection());
            }
            finally
            {
                File.WriteAllText(ServerFile("config.txt"), config);
            }

            Assert.Equal(49, m_Server.RecordingCodec);
            Assert.Equal(49, ServerSetup.Saved("RecordingCodec", ServerSetup.Account));
            Assert.Equal(CxnRestSvcConstants.RequireSecureMessage.ASK, m_Server.RequireSecureMessage);
            Assert.True(m_Server.ShowTranscription(InboxItem("secure-2345678")));
            Assert.True(BaseServer.m_seticon);
        }

        [Fact]
        public void TranscriptionOfAVoiceMessageComesFromTheServer()
        {
            ServerError error = ServerError.None;
            string dbId = m_Server.GetMessageDbId(InboxItem("voice-1234567"));

            var texts = new CxnMessageAccessor(m_Server).GetTextAttachmentList(dbId, ref error);

            Assert.Equal(new[] { File.ReadAllText(ServerFile("stt", "1234567.txt")) }, texts);
        }

        [Fact]
        public void SecureMessageIsStoredByTheServer()
        {
            string dbId = SendSecureAndFindDelivery(null);

            Assert.Equal(File.ReadAllBytes(ServerFile("record.wav")), File.ReadAllBytes(ServerFile("audio", dbId + ".wav")));
        }

        [Fact]
        public void SecureForwardCarriesTheOriginalMessagesAudio()
        {
            ServerError error = ServerError.None;
            string original = new CxnMessageAccessor(m_Server).GetMessageId("2345678", ref error);

            string dbId = SendSecureAndFindDelivery(original);

            Assert.Equal(File.ReadAllBytes(ServerFile("record.wav")), File.ReadAllBytes(ServerFile("audio", dbId + ".wav")));
            Assert.Equal(File.ReadAllBytes(ServerFile("audio", "2345678.wav")), File.ReadAllBytes(ServerFile("audio", dbId + "-1.wav")));
        }

        [Fact]
        public void RefusedSecureSendsAreReportedAsErrors()
        {
            MessageAction action;
            m_Server.UserName = "bob";
            m_Server.Password = "hunter2";
            m_Server.TestAccountSettings();

            // Bob's mailbox is over its send quota.
            Assert.Equal(ServerError.MailboxSendQuotaExceeded, SendSecure(SecureMessage(), null, out action));
            Assert.Equal(MessageAction.DontSend, action);
            // The server has no message to forward.
            Assert.Equal(ServerError.ServiceNotAvailable, SendSecure(SecureMessage(), "0:999", out action));
            Assert.Equal(MessageAction.DontSend, action);
        }

        [Fact]
        public void TrapPlaysAVoiceMessageOverThePhone()
        {
            TrapBase trap = m_Server.GetTrap();
            Outlook.MailItem item = InboxItem("voice-1234567");
            string msgId = m_Server.GetTRaPMsgID(item);
            // As AudioControl does when it loads the message: the play request waits that long.
            AudioControl.time_out = m_Server.GetDuration(item) + 60 * 1000;
            Directory.CreateDirectory(m_Fixture.CallsFolder);
            string[] before = Directory.GetFiles(m_Fixture.CallsFolder);

            Assert.True(WaitFor(trap, TrapEvent.PlayingStopped, () => trap.PlayMessageStart(msgId, 0, 100, 100)).Success);

            string call = Directory.GetFiles(m_Fixture.CallsFolder).Except(before).Single();
            Assert.Equal(File.ReadAllBytes(Path.Combine(InboxDir, "voice-1234567", "VoiceMessage.wav")), File.ReadAllBytes(call));
        }

        [Fact]
        public void TrapRecordingDownloadedAfterwardsIsTheRecordedAudio()
        {
            TrapBase trap = m_Server.GetTrap();

            Assert.True(WaitFor(trap, TrapEvent.RecordingStopped, () => trap.RecordStart(0, 1000, 1200000)).Success);
            AsyncEventArgs download = WaitFor(trap, TrapEvent.DownloadComplete, trap.DownloadAudioStart);

            Assert.Equal(File.ReadAllBytes(ServerFile("record.wav")), download.Data.ToArray());
        }

        [Fact]
        public void SecureMessageAudioIsOpenedAndDownloaded()
        {
            string msgId = m_Server.GetTRaPMsgID(InboxItem("secure-2345678"));
            var audio = new AudioManager(m_Server, true, new Control(), msgId, 0);

            Assert.True(audio.GetSecureAudio(msgId));

            Assert.Equal(1, audio.StreamCount);
            Assert.Equal(File.ReadAllBytes(ServerFile("audio", "2345678.wav")), ((MemoryStream)audio.AvailableRecording).ToArray());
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
            ServerSetup.StartLibrary(m_Fixture.Mailbox);
            BaseServer server = ServerSetup.Configure(m_Fixture.Host, Servers.SERVER_TYPE_CONNECTION_7);

            Assert.Equal(ServerError.None, server.TestAccountSettings());

            server.Password = "wrong";
            Assert.Equal(ServerError.Unauthorized, server.TestAccountSettings());
        }
    }
}
