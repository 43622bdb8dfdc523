/*
 * Drives the add-in's settings UI through host commands and checks the results in the registry and
 * in Servers.Instance. HostSetup.Act takes a mixed sequence: strings are host commands, and
 * Func<bool> steps (from Until or OptionsReady) wait until they return true. Act returns the
 * host's replies, which the tests search for localized message text. OptionsReady is the wait step
 * shared by every test that opens the per-account Options dialog, because that dialog can raise a
 * warning as it sets itself up. Tests that change the add-in's manifest, a language folder,
 * registry keys or the log level restore them in finally.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using VMOLibrary.Logger;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using VMOLibrary.Wizard;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMO.Tests
{
    /// <summary>
    /// The settings jobs from the host example: the Settings dialog with its accounts, the
    /// per-account Options dialog, the Outlook Options page, Email Log Files, About and Initialize.
    /// </summary>
    public class SettingsJobTests : IClassFixture<VoicemailServerFixture>
    {
        /// <summary>
        /// The per-user registry root that the assertions read. It is also the prefix of the
        /// Logging key that TestEnvironment seeds.
        /// </summary>
        private const string Root = @"SOFTWARE\Calranex Systems\ViewMail for Outlook\";
        private readonly VoicemailServerFixture m_Server;

        public SettingsJobTests(VoicemailServerFixture server)
        {
            TestEnvironment.Ensure();
            m_Server = server;
        }

        [Fact]
        public void SettingsAddsAnAccountSetsItDefaultAndRemovesAnother()
        {
            // Captured inside an Until step right after Set as Default, so it records the default
            // server and the saved DefaultServer value before the other account is removed.
            string defaultSet = null;
            // The prepare step appends a second IMAP account to the mailbox's accounts.txt, so the
            // Add dialog can offer it.
            HostSetup.Run(m_Server.Host, host =>
            {
                // The sequence adds the second account, fills in its options, makes it the
                // default, then removes the original account and closes Settings with Cancel.
                HostSetup.Act(host, "click Settings", "press Add...", "set comboEmailAccount Bob Voicemail", "press OK", OptionsReady(host),
                    "set PasswordTxtBox hunter2", "set PhoneNumberTxtBox 1002", "press OK",
                    "set listView Bob Voicemail", "press Set as Default",
                    HostSetup.Until(() => { defaultSet = Servers.Instance.Default().AccountName + "/" + ServerSetup.Saved("DefaultServer"); return true; }),
                    "set listView " + ServerSetup.Account, "press Remove", "press Cancel");

                Assert.Equal("Bob Voicemail/Bob Voicemail", defaultSet);
                BaseServer bob = Servers.Instance.ServerList.Single();
                Assert.Equal("Bob Voicemail", bob.AccountName);
                Assert.Equal(m_Server.Host, ServerSetup.Saved("Host", "Bob Voicemail"));
                Assert.Equal("bob", ServerSetup.Saved("UserName", "Bob Voicemail"));
                Assert.Equal("1002", ServerSetup.Saved("Phone", "Bob Voicemail"));
                // The removed account's Type value being gone shows that its saved server key was
                // deleted.
                Assert.Null(ServerSetup.Saved("Type", ServerSetup.Account));
            }, mailbox => File.AppendAllText(Path.Combine(mailbox, "accounts.txt"), "\nBob Voicemail|IMAP|" + m_Server.Host + "|bob|bob@example.com\n"));
        }

        [Fact]
        public void OptionsDialogTestsTheSettingsAndSavesThem()
        {
            HostSetup.Run(m_Server.Host, host =>
            {
                // The expected text is looked up through the localizer, so the check holds in
                // whatever language the UI uses.
                string valid = LanguageUtils.GetSafeLocalizedString("AccountSettingAreValid");

                // The Until step repeats "show" until the valid-settings message appears. Its OK
                // closes that message, and the later "show" captures the dialog's status label.
                List<string> said = HostSetup.Act(host, "click Settings", "set listView " + ServerSetup.Account, "press Edit", OptionsReady(host),
                    "set PhoneNumberTxtBox 1002", "press Test Settings", HostSetup.Until(() => host.Execute("show").Contains(valid)), "press OK",
                    "show", "press OK", "press Cancel");

                // Exactly one reply contains the status label, and it must read Connected.
                Assert.Contains("lblServerStatusText: " + LanguageUtils.GetSafeLocalizedString("ServerStatus_Connected"), said.Single(s => s.Contains("lblServerStatusText")));
                Assert.Equal("1002", ServerSetup.Saved("Phone", ServerSetup.Account));
                Assert.Equal("1002", Servers.Instance.Default().PhoneNumber);
            });
        }

        [Fact]
        public void OptionsDialogCancelledKeepsTheServerKind()
        {
            HostSetup.Run(m_Server.Host, host =>
            {
                // Captured before editing, so Assert.Same can show that cancelling kept this very
                // object rather than replacing it.
                BaseServer server = Servers.Instance.Default();

                // Choosing another server type rebuilds the dialog, so OptionsReady waits a second
                // time before Cancel.
                HostSetup.Act(host, "click Settings", "set listView " + ServerSetup.Account, "press Edit", OptionsReady(host),
                    "set VoiceMailTypeComboBox " + Servers.Instance.ServerInfoByType(Servers.SERVER_TYPE_CONNECTION_7).DisplayName,
                    OptionsReady(host), "press Cancel", "press Cancel");

                Assert.Same(server, Servers.Instance.ServerList.Single());
                Assert.Equal(Servers.SERVER_TYPE_CONNECTION_8_5_INT, ServerSetup.Saved("Type", ServerSetup.Account));
            });
        }

        [Fact]
        public void OptionsDialogRefusesAnInvalidPhoneNumber()
        {
            HostSetup.Run(m_Server.Host, host =>
            {
                // The line as "show" prints a message box holding the invalid-extension text.
                string invalid = "text: " + LanguageUtils.GetSafeLocalizedString("InvalidExtension");

                // Refused by Test Settings, then by OK, which keeps the dialog open for a correction.
                List<string> said = HostSetup.Act(host, "click Settings", "set listView " + ServerSetup.Account, "press Edit", OptionsReady(host),
                    "set PhoneNumberTxtBox 12a", "press Test Settings", "show", "press OK", "press OK", "show", "press OK",
                    "set PhoneNumberTxtBox 1002", "press OK", "press Cancel");

                Assert.Equal(2, said.Count(s => s == invalid));
                Assert.Equal("1002", ServerSetup.Saved("Phone", ServerSetup.Account));
                Assert.Equal("1002", Servers.Instance.Default().PhoneNumber);
            });
        }

        [Fact]
        public void EditIsRefusedWhileAMessageIsPaused()
        {
            HostSetup.Run(m_Server.Host, host =>
            {
                // Play is pressed repeatedly until the host answers "pressed Play". Pause then
                // leaves a paused message, which makes Edit refuse.
                List<string> said = HostSetup.Act(host, "select 3", HostSetup.Until(() => host.Execute("press Play") == "pressed Play"), "press Pause",
                    "click Settings", "set listView " + ServerSetup.Account, "press Edit", "show", "press OK", "press Cancel");

                Assert.Contains("text: " + LanguageUtils.GetSafeLocalizedString("OptionsEditAccountError"), said);
            });
        }

        [Fact]
        public void OptionsPageAppliesDebugLoggingLanguageAndHotKey()
        {
            // The manifest that the logging option rewrites lives beside the library's assembly.
            string libraryDir = Path.GetDirectoryName(typeof(NLogger).Assembly.Location);
            string manifest = Path.Combine(libraryDir, "adxloader.dll.manifest");
            // A language pack installs its folder beside the add-in.
            string french = Path.Combine(libraryDir, "fr-FR");
            Directory.CreateDirectory(french);
            string shipped = File.ReadAllText(manifest);
            // Logging is switched off in the manifest first, so the later check shows that
            // enabling debugging wrote generateLogFile back as true.
            File.WriteAllText(manifest, shipped.Replace("generateLogFile=\"true\"", "generateLogFile=\"false\""));
            try
            {
                HostSetup.Run(m_Server.Host, host =>
                {
                    // Debugging, a hot key and the French language are set. Apply raises the
                    // restart notice that "show" captures.
                    List<string> said = HostSetup.Act(host, "options", "press EnableDebugger", "type txtHotKey Ctrl+Alt+A",
                        "set languagesComboBox " + new CultureInfo("fr-FR").NativeName, "press Apply", "show", "press OK", "press OK");

                    Assert.Contains("text: " + LanguageUtils.GetSafeLocalizedString("RequiresRestart"), said);
                    Assert.Equal(NLog.LogLevel.Debug, NLogger.CurrentLogLevel);
                    Assert.Equal("Debug", Registry.CurrentUser.OpenSubKey(Root + "Logging").GetValue("LogLevel"));
                    Assert.Contains("generateLogFile=\"true\"", File.ReadAllText(manifest));
                    Assert.Equal("Ctrl+Alt+A", Registry.CurrentUser.OpenSubKey(Root + "VoiceMailHotKey").GetValue("VoiceMailHotKey"));
                    Assert.Equal("fr-FR", LanguageUtils.GetSelectedLanguageFromRegistry());
                });
            }
            finally
            {
                // The cleanup restores the shipped manifest, removes the language folder and key,
                // and returns logging to the Info level that TestEnvironment seeded.
                File.WriteAllText(manifest, shipped);
                Directory.Delete(french);
                Registry.CurrentUser.DeleteSubKeyTree(Root + "Language", false);
                NLogger.ChangeLogLevel(NLog.LogLevel.Info);
            }
        }

        [Fact]
        public void OptionsPageKeepsTheHotKeyOfABoxTabbedInto()
        {
            HostSetup.Run(m_Server.Host, host =>
            {
                // The Tab that moves into the hot key box is released there.
                List<string> said = HostSetup.Act(host, "options", HostSetup.Until(() =>
                {
                    // Searches every open form's controls recursively, since the box is nested
                    // inside the Options page.
                    Control box = Application.OpenForms.Cast<Form>().SelectMany(f => f.Controls.Find("txtHotKey", true)).FirstOrDefault();
                    if (box != null)
                        typeof(Control).GetMethod("OnKeyUp", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(box, new object[] { new KeyEventArgs(Keys.Tab) });
                    return box != null;
                }), "press OK", "show", "press OK");

                Assert.DoesNotContain("text: " + LanguageUtils.GetSafeLocalizedString("RequiresRestart"), said);
                // The value is unchanged and no restart notice appeared, showing that the Tab
                // release was not taken as a new hot key.
                Assert.Equal("Ctrl+Shift+M", Registry.CurrentUser.OpenSubKey(Root + "VoiceMailHotKey").GetValue("VoiceMailHotKey"));
            });
        }

        [Fact]
        public void EmailLogFilesOpensAMailWithTheZippedLogs()
        {
            HostSetup.Run(m_Server.Host, host =>
            {
                HostSetup.Act(host, "click Email Log Files");

                // Email Log Files opens a mail in an inspector; its current item is that new mail.
                Outlook.MailItem mail = (Outlook.MailItem)host.Application.ActiveInspector().CurrentItem;
                Assert.Equal(LanguageUtils.GetSafeLocalizedString("ViewMailLogFiles"), mail.Subject);
                // The first attachment is saved to a fresh temporary folder and opened as a zip,
                // which must hold a log.txt entry.
                string zip = Path.Combine(TestPaths.NewTempDir(), "LogFiles.zip");
                mail.Attachments[1].SaveAsFile(zip);
                using (var archive = Ionic.Zip.ZipFile.Read(zip))
                    Assert.Contains(archive.Entries, e => e.FileName.EndsWith("log.txt"));
            });
        }

        [Fact]
        public void AboutOpensTheAboutDialog()
        {
            HostSetup.Run(m_Server.Host, host =>
            {
                List<string> said = HostSetup.Act(host, "click " + LanguageUtils.GetSafeLocalizedString("AboutCalranexViewMail"), "forms", "press OK");

                // said[1] is the reply to "forms", which starts with the name of the open dialog's
                // type.
                Assert.StartsWith(typeof(VMOLibrary.HelpAboutDialog.VmoHelpAbout).Name + ":", said[1]);
            });
        }

        [Fact]
        public void InitializeRunsTheWizardUntilEveryAccountIsLinked()
        {
            HostSetup.Run(m_Server.Host, host =>
            {
                string initialize = "click " + LanguageUtils.GetSafeLocalizedString("WizardName");

                // Alice's Exchange account is not linked yet: the wizard offers to link it.
                HostSetup.Act(host, initialize, HostSetup.Until(() =>
                {
                    // The wizard is closed as soon as it appears, which ends this first run.
                    Form wizard = Application.OpenForms.OfType<FirstTimeWizard>().FirstOrDefault();
                    if (wizard != null)
                        wizard.Close();
                    return wizard != null;
                }));

                AccountInfo exchange = AccountUtil.GetOutlookAccountByDisplayName("Alice Exchange");
                // Creating a server on the Exchange account links it, so the second run finds
                // every account associated.
                Servers.Instance.CreateServer(exchange.AccountObject, exchange.AccountData, Servers.SERVER_TYPE_UNITY_7, false);
                List<string> said = HostSetup.Act(host, initialize, "show", "press OK");

                Assert.Contains("text: " + LanguageUtils.GetSafeLocalizedString("AllEmailAccountsAssociated"), said);
            });
        }

        /// <summary>
        /// Waits for the per-account Options dialog with no warning over it: a warning it gives as it
        /// sets itself up (e.g. a device it cannot find) is answered.
        /// </summary>
        private static Func<bool> OptionsReady(OutlookHost.Host host)
        {
            return () =>
            {
                // A reply without "text: " means no message box is showing, so the step is done
                // once a visible Options form exists.
                if (!host.Execute("show").StartsWith("text: "))
                    return Application.OpenForms.OfType<VMOAddIn.Options>().Any(f => f.Visible);
                // A warning is showing: OK answers it, and returning false keeps the wait going.
                host.Execute("press OK");
                return false;
            };
        }
    }
}
