using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VMOLibrary.Servers;
using VMOLibrary.Wizard;
using Xunit;

namespace VMO.Tests
{
    /// <summary>Outlook loads the add-in: the host example starts it on the sample mailbox.</summary>
    public class AddinStartTests : IClassFixture<VoicemailServerFixture>
    {
        /// <summary>
        /// Control id passed to FindControls; the lookup must return exactly one ribbon group,
        /// which is cast and checked for visibility.
        /// </summary>
        private const string NewVoiceMessageGroupId = "adxRibbonGroup_8ad7f8c62c1143b6890c96408505c45c";
        private readonly VoicemailServerFixture m_Server;

        public AddinStartTests(VoicemailServerFixture server)
        {
            m_Server = server;
            // xunit builds a new instance for each test, so the environment check runs before
            // every test while the fixture is shared.
            TestEnvironment.Ensure();
        }

        [Fact]
        public void StartLoadsAndConnectsTheConfiguredServer()
        {
            HostSetup.Run(m_Server.Host, host =>
            {
                // Single throws unless exactly one server is in the list, so a missing or
                // duplicated server also fails here.
                BaseServer server = Servers.Instance.ServerList.Single();
                Assert.Equal(ServerSetup.Account, server.AccountName);
                // The explorer's New Voice Message group shows: the server can record.
                var group = (AddinExpress.MSO.ADXRibbonGroup)host.Module.FindControls(NewVoiceMessageGroupId).Single();
                Assert.True(group.Visible);
            });
        }

        [Fact]
        public void StartWithoutServerOffersTheWizard()
        {
            string mailbox = HostSetup.SampleMailbox();
            // A Forms timer raises Tick only through this thread's message loop, so the wizard can
            // be seen and closed only while the host's start pumps messages.
            UiThread.Run(() =>
            {
                ServerSetup.StartLibrary(mailbox);
                bool offered = false;
                // Polls every 100 ms for an open FirstTimeWizard, notes that it was offered and
                // closes it.
                var timer = new Timer { Interval = 100 };
                timer.Tick += (s, e) =>
                {
                    Form wizard = Application.OpenForms.OfType<FirstTimeWizard>().FirstOrDefault();
                    if (wizard != null)
                    {
                        offered = true;
                        wizard.Close();
                    }
                };
                timer.Start();

                // The timer is already running, because the constructor returns only after start
                // has finished.
                var host = new OutlookHost.Host(mailbox);

                timer.Stop();
                Assert.True(offered);
                // The wizard was closed without being completed, so no server may have been added.
                Assert.Empty(Servers.Instance.ServerList);
                host.Module.Disconnect();
            });
        }

        [Fact]
        public void StartWithOnlyPopAccountsOffersNoWizard()
        {
            string mailbox = HostSetup.SampleMailbox();
            // One POP3 account line in the accounts.txt format of '|'-separated fields, so the
            // mailbox has no IMAP account.
            File.WriteAllText(Path.Combine(mailbox, "accounts.txt"), "Carol POP|POP3|pop.example.com|carol|carol@example.com\n");
            // Mono's X11 driver may warn of the X locale when the process makes its first window:
            // that window is made before the add-in's start is read.
            UiThread.Run(() => new Control().CreateControl());
            // Console.Error is swapped only around the start and restored in finally even if start
            // throws, so later output goes to the real stream.
            TextWriter console = Console.Error;
            var errors = new StringWriter();
            Console.SetError(errors);
            try
            {
                UiThread.Run(() =>
                {
                    ServerSetup.StartLibrary(mailbox);
                    new OutlookHost.Host(mailbox).Module.Disconnect();
                });
            }
            finally
            {
                Console.SetError(console);
            }
            // Any warning or error printed during start fails the test.
            Assert.Equal("", errors.ToString());
        }
    }
}
