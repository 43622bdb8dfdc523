using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using Microsoft.Win32;
using OutlookStandIn;
using VMOLibrary.Asynch;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using VMOLibrary.Wizard;
using Xunit;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMO.Tests
{
    /// <summary>
    /// The first-time wizard links an Outlook account to the stand-in voicemail server (alice,
    /// password secret, phone 1001), driven through its pages as a person would.
    /// </summary>
    public class WizardTests : IClassFixture<VoicemailServerFixture>
    {
        private readonly VoicemailServerFixture m_Server;
        private Outlook.Application m_App;

        public WizardTests(VoicemailServerFixture server)
        {
            TestEnvironment.Ensure();
            m_Server = server;
        }

        /// <summary>Alice's Exchange account first, then her IMAP account on the voicemail server.</summary>
        private void StartLibrary()
        {
            var mailbox = new TestMailbox("Alice Exchange|Exchange|exchange.example.com|alice|alice@corp.example.com\n" +
                ServerSetup.Account + "|IMAP|" + m_Server.Host + "|alice|alice@example.com\n");
            m_App = ServerSetup.StartLibrary(mailbox.Folder);
        }

        private static string Saved(string name, string account = ServerSetup.Account)
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ServersKey + @"\" + account))
                return key == null ? null : (string)key.GetValue(name);
        }

        private static string DefaultServer()
        {
            using (RegistryKey key = Registry.CurrentUser.OpenSubKey(ServersKey))
                return (string)key.GetValue("DefaultServer");
        }

        private static string ServersKey
        {
            get { return @"SOFTWARE\Calranex Systems\ViewMail for Outlook\Profiles\" + AccountUtil.ProfileName + @"\Servers"; }
        }

        /// <summary>Picks Alice's IMAP account and types the host, then moves to the user page.</summary>
        private void ToUserPage(WizardSession wizard)
        {
            wizard.Next();
            wizard.Do(f =>
            {
                f.Select<ComboBox>("comboEmailAccount").SelectedItem = AccountUtil.GetOutlookAccountByDisplayName(ServerSetup.Account);
                f.Type("textServerName", m_Server.Host);
            });
            wizard.Next();
        }

        private static void WithAdminConfig(string xml, Action run)
        {
            string config = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData), "Calranex Systems", "ViewMail for Outlook", "AdminConfig.xml");
            Directory.CreateDirectory(Path.GetDirectoryName(config));
            File.WriteAllText(config, xml);
            try
            {
                run();
            }
            finally
            {
                File.Delete(config);
            }
        }

        private static string AdminConfig(string type, string server, string user)
        {
            return "<AdminConfig><Configurations><Configuration type=\"" + type + "\" server=\"" + server + "\"/></Configurations>" +
                "<Users><User id=\"" + Environment.UserName + "\" " + user + "/></Users></AdminConfig>";
        }

        private const string Alice = "username=\"alice\" password=\"secret\" phone=\"1001\"";

        [Fact]
        public void TypedSettingsAreTestedSavedUnderTheAccountAndMadeTheDefault()
        {
            StartLibrary();
            using (var wizard = new WizardSession())
            {
                ToUserPage(wizard);
                wizard.Do(f =>
                {
                    f.Type("textUserPassword", "secret");
                    f.Type("textUserPhone", "1001");
                });
                wizard.Next();
                Assert.True(wizard.Get(f => f.Select<Control>("pageDone").Visible));
                wizard.Next();
                Assert.Equal(DialogResult.OK, wizard.Result());
            }

            Assert.Equal(m_Server.Host, Saved("Host"));
            Assert.Equal("alice", Saved("UserName"));
            Assert.Equal("1001", Saved("Phone"));
            Assert.Equal(Servers.SERVER_TYPE_CONNECTION_8_5_INT, Saved("Type"));
            Assert.Equal(ServerSetup.Account, DefaultServer());
            // The add-in's next start loads the same server, its password decrypted.
            Assert.Equal("secret", Servers.CreateInstance(m_App, AccountUtil.ProfileName).Default().Password);
        }

        [Fact]
        public void VerifySettingsShowsTheServersRefusalOfAWrongPassword()
        {
            StartLibrary();
            using (var wizard = new WizardSession())
            {
                ToUserPage(wizard);
                wizard.Do(f => f.Type("textUserPassword", "wrong"));
                wizard.Post(f => f.Select<Button>("btnWizTestSettings").PerformClick());

                Form result = wizard.Dialog();
                string refusal = ServerErrorUtils.GetLocalizedServerErrorString(ServerError.Unauthorized);
                Label text = wizard.Get(f => result.Controls.OfType<Label>().Single());
                Assert.True(wizard.Until(() => text.Text == refusal), "the wait window reads: " + wizard.Get(f => text.Text));
                wizard.Do(f => result.Close());
                Assert.True(wizard.Get(f => f.Select<Control>("pageUser").Visible));
            }
            Assert.Null(Saved("Host"));
        }

        [Fact]
        public void NextWithABadPhoneOrARefusedPasswordStaysOnTheUserPageAndSavesNothing()
        {
            StartLibrary();
            using (var wizard = new WizardSession())
            {
                ToUserPage(wizard);
                foreach (string[] typed in new[] { new[] { "secret", "not a phone" }, new[] { "wrong", "1001" } })
                {
                    wizard.Do(f =>
                    {
                        f.Type("textUserPassword", typed[0]);
                        f.Type("textUserPhone", typed[1]);
                    });
                    IAsyncResult next = wizard.Post(f => f.Select<Gui.Wizard.Wizard>("wizard").Next());
                    Form message = wizard.Dialog();
                    wizard.Do(f => message.Close());
                    wizard.Await(next);

                    Assert.True(wizard.Get(f => f.Select<Control>("pageUser").Visible));
                    Assert.Null(Saved("Type"));
                    Assert.Null(Servers.Instance.GetServerByAccount(ServerSetup.Account));
                }
            }
        }

        [Fact]
        public void AdminConfigInTheDataFolderConfiguresTheAccountWithoutTyping()
        {
            StartLibrary();
            WithAdminConfig(AdminConfig(Servers.SERVER_TYPE_CONNECTION_8_5_INT, m_Server.Host, Alice), () =>
            {
                using (var wizard = new WizardSession())
                    Assert.Equal(DialogResult.OK, wizard.Result());
            });

            Assert.Equal(m_Server.Host, Saved("Host"));
            Assert.Equal("1001", Saved("Phone"));
            Assert.Equal(ServerSetup.Account, DefaultServer());
        }

        [Fact]
        public void SingleSignOnAdminConfigTakesTheRestFromTheProfile()
        {
            StartLibrary();
            // The Exchange profile holds the single-inbox server, the user's token and phone.
            var profile = new PropertyStore();
            string publicStrings = PropertyStore.StringPrefix + "{00020329-0000-0000-C000-000000000046}/";
            profile.Set(publicStrings + "SIBServer", m_Server.Host);
            profile.Set(publicStrings + "SIBToken", "alice-token");
            profile.Set(publicStrings + "TRaPCallbackNumber", "1001");
            OutlookMapi.MapiStandIn.RegisterProfileStore(AccountUtil.ProfileName, profile);
            try
            {
                WithAdminConfig(AdminConfig(Servers.SERVER_TYPE_CONNECTION_8_5_SIB, m_Server.Host, ""), () =>
                {
                    using (var wizard = new WizardSession())
                        Assert.Equal(DialogResult.OK, wizard.Result());
                });
            }
            finally
            {
                OutlookMapi.MapiStandIn.RegisterProfileStore(AccountUtil.ProfileName, null);
            }

            Assert.Equal(Servers.SERVER_TYPE_CONNECTION_8_5_SIB, Saved("Type", "Alice Exchange"));
            Assert.Equal("1001", Saved("Phone", "Alice Exchange"));
            Assert.Equal("Alice Exchange", DefaultServer());
        }

        [Fact]
        public void AdminConfigOfAnUnknownTypeLeavesTheWizardToThePerson()
        {
            StartLibrary();
            WithAdminConfig(AdminConfig("Unity4", m_Server.Host, Alice), () =>
            {
                using (var wizard = new WizardSession())
                {
                    Thread.Sleep(500);
                    Assert.True(wizard.Get(f => f.Select<Control>("pageWelcome").Visible));
                    Assert.Equal("secret", wizard.Get(f => f.Select<TextBox>("textUserPassword").Text));
                }
            });
        }
    }

    internal static class WizardControls
    {
        public static T Select<T>(this Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>Types into a field; leaving it runs the form's validation.</summary>
        public static void Type(this Form form, string name, string text)
        {
            form.Select<TextBox>(name).Text = text;
            form.ValidateChildren();
        }
    }

    /// <summary>
    /// The first-time wizard shown modally on a UI thread of its own, as the add-in shows it; the
    /// test acts on it from outside.
    /// </summary>
    internal sealed class WizardSession : IDisposable
    {
        private readonly Thread m_Thread;
        private FirstTimeWizard m_Form;
        private DialogResult m_Result;
        private Exception m_Error;

        public WizardSession()
        {
            var shown = new ManualResetEvent(false);
            m_Thread = new Thread(() =>
            {
                try
                {
                    AsynchBase.Initialize();
                    m_Form = new FirstTimeWizard();
                    m_Form.Shown += (s, e) => shown.Set();
                    m_Result = m_Form.ShowDialog();
                    m_Form.Dispose();
                }
                catch (Exception e)
                {
                    m_Error = e;
                }
            });
            m_Thread.SetApartmentState(ApartmentState.STA);
            m_Thread.IsBackground = true;
            m_Thread.Start();
            while (!shown.WaitOne(100) && m_Thread.IsAlive)
            {
            }
            Assert.Null(m_Error);
        }

        public void Do(Action<Form> action)
        {
            m_Form.Invoke(action, m_Form);
        }

        public T Get<T>(Func<Form, T> value)
        {
            return (T)m_Form.Invoke(value, m_Form);
        }

        /// <summary>Acts without waiting, for an action that shows a modal dialog; Await waits for its end.</summary>
        public IAsyncResult Post(Action<Form> action)
        {
            return m_Form.BeginInvoke(action, m_Form);
        }

        public void Await(IAsyncResult posted)
        {
            Assert.True(posted.AsyncWaitHandle.WaitOne(30000), "the action did not end");
            m_Form.EndInvoke(posted);
        }

        /// <summary>The wizard's Next, as its Next button does.</summary>
        public void Next()
        {
            Do(f => f.Select<Gui.Wizard.Wizard>("wizard").Next());
        }

        public bool Until(Func<bool> condition)
        {
            for (int i = 0; i < 200 && !Get(f => condition()); i++)
                Thread.Sleep(100);
            return Get(f => condition());
        }

        /// <summary>The dialog the wizard shows over itself (message box or wait window).</summary>
        public Form Dialog()
        {
            Form dialog = null;
            Assert.True(Until(() => (dialog = OwnForms().FirstOrDefault(x => x != m_Form && x.Visible)) != null), "no dialog");
            return dialog;
        }

        /// <summary>The open forms of the wizard's thread (called on it).</summary>
        private static Form[] OwnForms()
        {
            return Application.OpenForms.Cast<Form>().Where(x => !x.InvokeRequired).ToArray();
        }

        public DialogResult Result()
        {
            Assert.True(m_Thread.Join(30000), "the wizard did not close");
            Assert.Null(m_Error);
            return m_Result;
        }

        public void Dispose()
        {
            if (m_Thread.IsAlive)
                Post(f => Array.ForEach(OwnForms(), x => x.Close()));
            m_Thread.Join(10000);
        }
    }
}
