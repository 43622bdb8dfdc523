/*
 * Drives the first-time wizard in the host example step by step, as a person would, through text
 * commands sent by HostSetup against the voicemail server shared by the class fixture. Each test
 * starts the host with an extra unlinked IMAP account appended to accounts.txt, and may prepare
 * the mailbox further first. It then checks the host's replies, the settings read back through
 * ServerSetup.Saved, and what the Servers instance holds. The admin-config tests write
 * AdminConfig.xml only for the length of the body and delete it afterwards, so no later test picks
 * it up.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using VMOLibrary.Servers;
using VMOLibrary.TaskPanes;
using VMOLibrary.Utils;
using Xunit;

namespace VMO.Tests
{
    /// <summary>
    /// The first-time wizard, opened by the Initialization Wizard button of the host example, links
    /// an Outlook account to the stand-in voicemail server (bob, password hunter2, phone 1002),
    /// driven through its pages as a person would.
    /// </summary>
    public class WizardTests : IClassFixture<VoicemailServerFixture>
    {
        private const string Bob = "Bob Voicemail";
        private readonly VoicemailServerFixture m_Server;
        /// <summary>
        /// The command is built from the localized wizard name, so it matches the button label
        /// whatever language the strings come from.
        /// </summary>
        private readonly string m_Wizard = "click " + LanguageUtils.GetSafeLocalizedString("WizardName");

        public WizardTests(VoicemailServerFixture server)
        {
            // xUnit builds this class anew for each test, so this call runs before every one of
            // them.
            TestEnvironment.Ensure();
            m_Server = server;
        }

        /// <summary>The host started with Bob's unlinked IMAP account beside Alice's accounts (first changed by prepare).</summary>
        private void Run(Action<OutlookHost.Host> job, Action<string> prepare = null)
        {
            HostSetup.Run(m_Server.Host, job, mailbox =>
            {
                // The leading newline keeps the appended account on its own line even if the file
                // lacks a final newline. The account points at the fixture's host.
                File.AppendAllText(Path.Combine(mailbox, "accounts.txt"), "\n" + Bob + "|IMAP|" + m_Server.Host + "|bob|bob@example.com\n");
                if (prepare != null)
                    prepare(mailbox);
            });
        }

        /// <summary>The wizard opened, Bob's account picked and the user page reached.</summary>
        private List<string> OnUserPage(OutlookHost.Host host, params object[] steps)
        {
            // Next, then choosing the account in the combo box, then Next again reaches the user
            // page, and the caller's steps follow from there.
            var all = new List<object> { m_Wizard, "press Next >", "set comboEmailAccount " + Bob, "press Next >" };
            all.AddRange(steps);
            // Act returns the host's replies, which the tests search for shown messages and field
            // values.
            return HostSetup.Act(host, all.ToArray());
        }

        /// <summary>
        /// These attributes are placed into the User element that WithAdminConfig writes.
        /// </summary>
        private const string BobConfig = "username=\"bob\" password=\"hunter2\" phone=\"1002\"";

        [Fact]
        public void TypedSettingsAreTestedSavedUnderTheAccountAndMadeTheDefault()
        {
            Run(host =>
            {
                // Next tests the typed settings against the server before the wizard moves on, and
                // Finish saves them.
                OnUserPage(host, "set textUserPassword hunter2", "set textUserPhone 1002", "press Next >", "press Finish");

                Assert.Equal(m_Server.Host, ServerSetup.Saved("Host", Bob));
                Assert.Equal("bob", ServerSetup.Saved("UserName", Bob));
                Assert.Equal("1002", ServerSetup.Saved("Phone", Bob));
                // No step chooses a server kind, so this is the kind the wizard gives a typed
                // account.
                Assert.Equal(Servers.SERVER_TYPE_CONNECTION_8_5_INT, ServerSetup.Saved("Type", Bob));
                Assert.Equal(Bob, ServerSetup.Saved("DefaultServer"));
                // The add-in's next start loads the same server, its password decrypted.
                Assert.Equal("hunter2", Servers.CreateInstance(host.Application, AccountUtil.ProfileName).Default().Password);
            });
        }

        [Fact]
        public void VerifySettingsShowsTheServersRefusalOfAWrongPassword()
        {
            Run(host =>
            {
                string refusal = ServerErrorUtils.GetLocalizedServerErrorString(ServerError.Unauthorized);
                // Until waits for the refusal to be shown before OK dismisses it. The later show
                // reports the fields, proving the typed password was kept.
                List<string> said = OnUserPage(host, "set textUserPassword wrong", "press Test Settings",
                    HostSetup.Until(() => host.Execute("show").Contains(refusal)), "press OK", "show", "press Cancel");

                Assert.Contains(said, s => s.Contains("textUserPassword: wrong"));
                // A refused test followed by Cancel leaves nothing saved under the account.
                Assert.Null(ServerSetup.Saved("Host", Bob));
            });
        }

        [Fact]
        public void NextWithABadPhoneOrARefusedPasswordStaysOnTheUserPageAndSavesNothing()
        {
            Run(host =>
            {
                // There are two rounds on the same page: a phone that is not a number brings the
                // invalid-extension message, then a wrong password brings the refusal. Each is
                // dismissed with OK. The final show still listing the phone field proves the page
                // never advanced.
                List<string> said = OnUserPage(host, "set textUserPassword hunter2", "set textUserPhone not a phone", "press Next >", "show", "press OK",
                    "set textUserPassword wrong", "set textUserPhone 1002", "press Next >", "show", "press OK", "show", "press Cancel");

                Assert.Contains("text: " + LanguageUtils.GetSafeLocalizedString("InvalidExtension"), said);
                Assert.Contains("text: " + ServerErrorUtils.GetLocalizedServerErrorString(ServerError.Unauthorized), said);
                Assert.Contains(said, s => s.Contains("textUserPhone: 1002"));
                Assert.Null(ServerSetup.Saved("Type", Bob));
                Assert.Null(Servers.Instance.GetServerByAccount(Bob));
            });
        }

        [Fact]
        public void NextAfterACancelledTestOfTheSettingsTestsAndRemovesItsOwnServer()
        {
            string users = Path.Combine(m_Server.Mailbox, "server", "users.txt");
            // The sample content is kept so that users.txt can be rewritten once the pipe is no
            // longer needed.
            string sample = File.ReadAllText(users);
            Run(host =>
            {
                // The test of the settings waits at the server for users.txt, a pipe here, until
                // the refusal of the next page's own test is shown.
                Func<FileStream> pipe = null;
                ProcessingWindow wait = null;
                // This replaces users.txt with a pipe. Pipe returns a function that is never null,
                // so this step holds at once.
                Func<bool> slowServer = () => (pipe = VoicemailServerFixture.Pipe(users)) != null;
                // This removes the pipe and rewrites the sample file, so the user page's own test
                // after Next gets a normal answer rather than waiting at the server.
                Func<bool> restored = () =>
                {
                    File.Delete(users);
                    File.WriteAllText(users, sample);
                    return true;
                };
                Func<bool> answered = () =>
                {
                    // An earlier step waited for pipe() to be non-null, so the stream exists.
                    // Writing into it releases the cancelled test's request still waiting at the
                    // server.
                    using (var writer = new StreamWriter(pipe()))
                        writer.Write(sample);
                    return true;
                };
                string refusal = ServerErrorUtils.GetLocalizedServerErrorString(ServerError.Unauthorized);
                string valid = LanguageUtils.GetSafeLocalizedString("AccountSettingAreValid");
                List<string> said;
                try
                {
                    // The cancelled test stays pending at the server while Next runs its own test
                    // with a wrong password and shows the refusal. Only then is the pending
                    // request answered. The processing window captured earlier must then show the
                    // valid-settings text, and the run ends with OK and Cancel.
                    said = OnUserPage(host, "set textUserPassword hunter2", "set textUserPhone 1002", HostSetup.Until(slowServer), "press Test Settings",
                        HostSetup.Until(() => pipe() != null && (wait = Application.OpenForms.OfType<ProcessingWindow>().FirstOrDefault()) != null), "press Cancel",
                        HostSetup.Until(restored), "set textUserPassword wrong", "press Next >", HostSetup.Until(() => host.Execute("show").Contains(refusal)),
                        HostSetup.Until(answered), HostSetup.Until(() => wait.Controls.Cast<Control>().Any(c => c.Text == valid)), "press OK", "press Cancel");
                }
                finally
                {
                    // This also runs if a step throws, so later tests sharing the fixture's
                    // mailbox find a regular users.txt.
                    restored();
                }

                Assert.DoesNotContain(said, s => s.StartsWith("failed"));
                Assert.Null(ServerSetup.Saved("Type", Bob));
                Assert.Null(Servers.Instance.GetServerByAccount(Bob));
            });
        }

        [Fact]
        public void AdminConfigInTheDataFolderConfiguresTheAccountWithoutTyping()
        {
            Run(host => WithAdminConfig(Servers.SERVER_TYPE_CONNECTION_8_5_INT, BobConfig, () =>
            {
                // Opening the wizard alone is enough, since the admin config fills in every
                // setting.
                HostSetup.Act(host, m_Wizard);

                Assert.Equal(m_Server.Host, ServerSetup.Saved("Host", Bob));
                Assert.Equal("1002", ServerSetup.Saved("Phone", Bob));
                Assert.Equal(Bob, ServerSetup.Saved("DefaultServer"));
            }));
        }

        [Fact]
        public void SingleSignOnAdminConfigTakesTheRestFromTheProfile()
        {
            // The Exchange profile holds the single-inbox server, the user's token and phone.
            Run(host => WithAdminConfig(Servers.SERVER_TYPE_CONNECTION_8_5_SIB, "", () =>
            {
                HostSetup.Act(host, m_Wizard);

                Assert.Equal(Servers.SERVER_TYPE_CONNECTION_8_5_SIB, ServerSetup.Saved("Type", "Alice Exchange"));
                Assert.Equal("1001", ServerSetup.Saved("Phone", "Alice Exchange"));
                Assert.Equal("Alice Exchange", ServerSetup.Saved("DefaultServer"));
            }), mailbox => File.WriteAllText(Path.Combine(mailbox, "profile.txt"),
                "Outlook\nSIBServer=" + m_Server.Host + "\nSIBToken=alice-token\nTRaPCallbackNumber=1001\n"));
        }

        [Fact]
        public void AdminConfigOfAnUnknownTypeLeavesTheWizardToThePerson()
        {
            // Unity4 is not a known kind, so nothing is saved on its own. The user page still
            // shows the configured password taken from the config's user entry.
            Run(host => WithAdminConfig("Unity4", BobConfig, () =>
            {
                List<string> said = OnUserPage(host, "show", "press Cancel");

                Assert.Contains(said, s => s.Contains("textUserPassword: hunter2"));
                Assert.Null(ServerSetup.Saved("Type", Bob));
            }));
        }

        private void WithAdminConfig(string type, string user, Action run)
        {
            // The file sits in the roaming application-data folder, under the add-in's own
            // folders.
            string config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calranex Systems", "ViewMail for Outlook", "AdminConfig.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            // The config holds one Configuration with the given kind and the fixture's host, and
            // one User matched by the current user name. An empty user string leaves that entry
            // with only its id.
            File.WriteAllText(config, "<AdminConfig><Configurations><Configuration type=\"" + type + "\" server=\"" + m_Server.Host + "\"/></Configurations>" +
                "<Users><User id=\"" + Environment.UserName + "\" " + user + "/></Users></AdminConfig>");
            try
            {
                run();
            }
            finally
            {
                // Deleting the file in finally keeps it from configuring any later test, even when
                // the body fails.
                File.Delete(config);
            }
        }
    }
}
