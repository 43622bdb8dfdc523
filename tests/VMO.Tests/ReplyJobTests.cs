/*
 * Tests that replying to, replying to all and forwarding a received voice message each open a new
 * voice message prepared through the voicemail server. Each test drives the host with text
 * commands such as select, open, reply, to and send. Respond runs the command, waits for the new
 * window's audio pane, and checks that a different item became current. The class fixture supplies
 * the server host and its mailbox folder. The private-message test also passes a prepare step that
 * adds an extra message folder to that mailbox before the host starts.
 */
using System;
using System.IO;
using System.Linq;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMO.Tests
{
    /// <summary>
    /// Replying to and forwarding a received voice message in the host example (stubs/OutlookHost):
    /// the voice server prepares the new message.
    /// </summary>
    public class ReplyJobTests : IClassFixture<VoicemailServerFixture>
    {
        /// <summary>
        /// Relative to the mailbox folder, this is where the prepare step of
        /// ReplyToAPrivateMessageGoesOnlyToItsSender writes its private copy.
        /// </summary>
        private const string PrivateMessage = @"Inbox/voice-7777777";
        private readonly VoicemailServerFixture m_Server;

        public ReplyJobTests(VoicemailServerFixture server)
        {
            m_Server = server;
            // Ensure has an empty body, but calling it runs TestEnvironment's static constructor.
            // That constructor resets the registry and environment once, before the library first
            // reads them.
            TestEnvironment.Ensure();
        }

        private void Run(Action<OutlookHost.Host> job, Action<string> prepare = null)
        {
            // prepare may be null; when it is given, it receives the mailbox folder, as the
            // private-message test's lambda shows.
            HostSetup.Run(m_Server.Host, job, prepare);
        }

        /// <summary>The new message the command opens, once its window is set up as a voice message.</summary>
        private static Outlook.MailItem Respond(OutlookHost.Host host, string command)
        {
            // Taken before the command runs, so the NotSame check below proves that a new item
            // opened rather than the original being reused.
            Outlook.MailItem original = host.CurrentItem;
            host.Execute(command);
            ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
            // Fails if the command left the original message current, for example when no compose
            // window opened.
            Assert.NotSame(original, host.CurrentItem);
            return host.CurrentItem;
        }

        [Fact]
        public void ReplyIsAVoiceMessageToTheSender()
        {
            Run(host =>
            {
                host.Execute("select 3");
                Outlook.MailItem reply = Respond(host, "reply");

                // A reply must be marked as a plain reply, be addressed to the original sender, go
                // out from the voicemail account and count as a voice message.
                Assert.Equal(MessagePropertyUtils.OriginType.Reply, MessagePropertyUtils.GetOriginType(reply));
                Assert.Equal("bob@example.com", reply.Recipients.Item(1).Address);
                Assert.Equal(ServerSetup.Account, reply.SendUsingAccount.DisplayName);
                Assert.True(Servers.Instance.IsAVoiceMail(reply));
            });
        }

        [Fact]
        public void ReplyAllFromTheOpenMessageIsAVoiceMessage()
        {
            Run(host =>
            {
                host.Execute("open 3");
                // The open message's own pane is awaited first, so the reply-all command comes
                // from that window and not from the list selection.
                ComposeSetup.Pane<VMOAddIn.AudioPane>(host);
                Outlook.MailItem reply = Respond(host, "replyall");

                Assert.Equal(MessagePropertyUtils.OriginType.ReplyAll, MessagePropertyUtils.GetOriginType(reply));
                Assert.True(Servers.Instance.IsAVoiceMail(reply));
            });
        }

        [Fact]
        public void ForwardCarriesTheOriginalAudioWithoutANewRecording()
        {
            Run(host =>
            {
                host.Execute("select 3");
                // These bytes are read before forwarding and are compared with what the sent
                // forward carries.
                byte[] audio = File.ReadAllBytes(Path.Combine(m_Server.Mailbox, "Inbox", "voice-1234567", "VoiceMessage.wav"));
                Respond(host, "forward");
                host.Execute("to carol@example.com");

                // The "sent" answer and the copy in Sent Items show that this forward went out as
                // ordinary mail, unlike the secure forward below, which leaves Sent Items empty.
                Assert.Equal("sent", host.Execute("send"));

                Outlook.MailItem sent = (Outlook.MailItem)host.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items[1];
                Assert.Equal("carol@example.com", sent.To);
                // The forward embeds the original as its single attachment, and that message's
                // single attachment holds the audio bytes.
                OutlookStandIn.PropertyStore original = sent.PropertyStore.Attachments.Single().EmbeddedMessage;
                Assert.Equal(audio, original.Attachments.Single().Get("http://schemas.microsoft.com/mapi/proptag/0x37010102"));
            });
        }

        [Fact]
        public void SecureForwardGoesThroughTheServerWithTheOriginalMessage()
        {
            string inbox = Path.Combine(m_Server.Mailbox, "Inbox");
            // A snapshot of the Inbox folders, so that NewFolders afterwards finds only the
            // message the server delivered for this forward.
            string[] before = Directory.GetDirectories(inbox);
            Run(host =>
            {
                host.Execute("select 2");
                Respond(host, "forward");
                host.Execute("to bob@example.com");

                host.Execute("send");

                // The stand-in server appends the original's audio to a forward.
                string message = ComposeSetup.NewFolders(inbox, before).Single();
                Assert.Equal(AudioSetup.Samples(Path.Combine(m_Server.Mailbox, "server", "audio", "2345678.wav")), ComposeSetup.ServerAudio(m_Server.Mailbox, message));
                // An empty Sent Items folder shows the message went through the server rather than
                // being sent by the client.
                Assert.Equal(0, host.Application.Session.GetDefaultFolder(Outlook.OlDefaultFolders.olFolderSentMail).Items.Count);
            });
        }

        [Fact]
        public void ReplyToAPrivateMessageGoesOnlyToItsSender()
        {
            Run(host =>
            {
                host.Execute("select 4");
                Outlook.MailItem reply = Respond(host, "reply");
                // Adding a second recipient breaks the rule that a reply to a private message goes
                // only to its sender.
                host.Execute("to carol@example.com");
                ComposeSetup.Record(host, 1000);

                // Send is refused with the localized warning, the dialog is answered OK, and the
                // reply stays unsent.
                Assert.Equal(ComposeSetup.Text("MessageIsReplyToPrivateMessageOnlyOriginalSenderCanListedAsRecipient"),
                    ComposeSetup.Answer(host, "OK", () => host.Execute("send")));
                Assert.False(reply.Sent);
            }, mailbox =>
            {
                // A private copy of the sample voice message.
                string voice = Path.Combine(mailbox, "Inbox", "voice-1234567");
                // The copy keeps the sample's audio, and its message.txt gains a leading
                // "Sensitivity: Private" line ahead of the sample's own headers.
                Directory.CreateDirectory(Path.Combine(mailbox, PrivateMessage));
                File.Copy(Path.Combine(voice, "VoiceMessage.wav"), Path.Combine(mailbox, PrivateMessage, "VoiceMessage.wav"));
                File.WriteAllText(Path.Combine(mailbox, PrivateMessage, "message.txt"), "Sensitivity: Private\n" + File.ReadAllText(Path.Combine(voice, "message.txt")));
            });
        }
    }
}
