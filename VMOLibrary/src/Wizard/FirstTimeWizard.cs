/*
 * A first-run wizard that collects an Outlook email account, a voicemail server type and address,
 * and the user's credentials, tests them against the server and saves the result as the default
 * server. On Load it fills the form from saved MAPI profile properties and from the first admin
 * config XML file it can read; if that file names a matching account, DoingAutoConfig is set and a
 * one-shot timer plus each page's ShowFromNext handler call wizard.Next so the pages advance
 * without input. Each page's CloseFromNext runs ValidatePage over the ErrorProvider messages
 * written by the Validating handlers and keeps the wizard on that page when any message is set.
 * targetAccount and targetServerType are captured when the server page closes and must be set
 * before SetUsernameAndPasswordRequirements, TestSettings or TestAndSave run.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Text;
using System.Windows.Forms;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using System.Collections.Concurrent;
using System.IO;

using VMOLibrary;
using VMOLibrary.Logger;
using VMOLibrary.Utils;
using VMOLibrary.Wizard;
using VMOLibrary.MAPIHelper;
using VMOLibrary.Servers;
using VMOLibrary.TaskPanes;
using VMOLibrary.Constants;
using VMOLibrary.Asynch;
using VMOLibrary.CnxRestSvc;
using Gui.Wizard;
using System.Diagnostics;

namespace VMOLibrary.Wizard
{
        public partial class FirstTimeWizard : Form
    {
        public static int Version = 1;
        private VMOLibrary.Logger.NLoggerEndPoint logger = VMOLibrary.Logger.NLogger.GetLoggerModule("FirstTimeWizard");
        /// <summary>
        /// Set in Load only when the admin config matched an account, and cleared by a failed
        /// validation or a failed save. While it is true the ShowFromNext handlers and the timer
        /// call Next, and comboEmailAccount_SelectedIndexChanged leaves the server and user names
        /// alone.
        /// </summary>
        bool DoingAutoConfig = false;
        /// <summary>
        /// Set in Load from the admin config and again from the account combo when the server page
        /// closes; TestSettings and SetUsernameAndPasswordRequirements read it.
        /// </summary>
        Utils.AccountInfo targetAccount;
        /// <summary>
        /// Set only in pageSelectServer_CloseFromNext, so the user page and the test code depend on
        /// that page having closed first.
        /// </summary>
        ServerInfo targetServerType;
        /// <summary>
        /// Result of the last save-path test. Only the synchronous path writes it; it is reset to
        /// Other at the start of each TestSettings.
        /// </summary>
        ServerError serverError = VMOLibrary.Servers.ServerError.Other;
        /// <summary>
        /// Starts true so that the ValidateChildren call at the end of Load flags an empty user
        /// name or password; SetUsernameAndPasswordRequirements later sets it from the chosen
        /// server.
        /// </summary>
        bool bRequiresUsernameAndPassword = true;
        /// <summary>
        /// Server built by the last TestSettings call, or null when the phone check failed, which
        /// TestAndSave uses to tell that nothing was tested.
        /// </summary>
        BaseServer m_server;

        public FirstTimeWizard()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns the attribute's value, or DefaultVale only when the attribute is absent. An
        /// attribute that is present but empty returns "", not the default: on &lt;User
        /// phone=""/&gt; with default "123" the result is "".
        /// </summary>
        static string SafeAttribute(XElement Element, string Attribute, string DefaultVale)
        {
            XAttribute a = Element.Attributes(Attribute).FirstOrDefault();
            if (a == null)
                return DefaultVale;

            return a.Value;
        }

        /// <summary>
        /// Replaces XML and returns true only when the file exists and loads. A missing file
        /// returns false with just a log line; a parse error logs, shows a localized warning and
        /// returns false, so Load goes on to the next directory.
        /// </summary>
        bool TestForFile(ref XDocument XML, string filename)
        {
            logger.Info("Testing for admin config file: {0}", filename);
            if (File.Exists(filename))
            {
                logger.Info("Found admin config file: {0}", filename);
                try
                {
                    // DTDs are skipped and the null XmlResolver keeps the reader from loading any
                    // external resource the file refers to.
                    var settings = new XmlReaderSettings
                    {
                        DtdProcessing = DtdProcessing.Ignore,
                        XmlResolver = null,
                        IgnoreWhitespace = true
                    };
                    using (var reader = XmlReader.Create(filename, settings))
                    {
                        XML = XDocument.Load(reader);
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Error while parsing the XML file: {0}", filename, ex);
                    LanguageUtils.ShowLocalized("ErrorWithAdminConfig", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
                return true;
            }
            return false;
        }

        /// <summary>
        /// Collects the ErrorProvider text of each given control; GetError gives "" for a control
        /// without an error, so those entries are removed. Returns true only when none is left.
        /// Otherwise it sets e.Page back to originPage so the wizard stays on the page, and either
        /// ends auto config quietly or shows every message, one per line, under a localized
        /// heading.
        /// </summary>
        bool ValidatePage(ref Gui.Wizard.PageEventArgs e, Gui.Wizard.WizardPage originPage, Control[] controls)
        {
            var errors = new List<string>();

            foreach (Control control in controls)
                errors.Add(errorServer.GetError(control));

            errors.RemoveAll(x => x.Length == 0);
            if (errors.Count > 0)
            {
                // During auto config no message box is shown; clearing the flag stops the chained
                // Next calls, so the user is left on the failing page to correct it.
                if (DoingAutoConfig)
                {
                    DoingAutoConfig = false;
                }
                else
                {
                    string errorText = "";
                    foreach (var s in errors)
                        errorText += s + "\n";

                    var sb = new StringBuilder(LanguageUtils.GetSafeLocalizedString("ErrorsEncountered"));
                    sb.AppendLine().AppendLine();
                    sb.Append(errorText);

                    LanguageUtils.Show(sb.ToString());
                }
                e.Page = originPage;
                return false;
            }
            return true;
        }

        /// <summary>
        /// Replaces the designer's text with localized strings. Load calls it first, before any
        /// validation writes localized error messages. Right-to-left is applied only to the two
        /// layouts and the start and done page controls.
        /// </summary>
        void LocalizeUIComponent()
        {

            pageUserControlStart.PageTitle = LanguageUtils.GetSafeLocalizedString("WizardWelcomePageTitle");
            pageUserControlStart.PageText = LanguageUtils.GetSafeLocalizedString("WizardDescriptionLabelText");

            pageUserControlDone.PageTitle = LanguageUtils.GetSafeLocalizedString("WizardCompleted");
            pageUserControlDone.PageText = LanguageUtils.GetSafeLocalizedString("WizardFinishInstruct");

            labelUserRequired.Text = LanguageUtils.GetSafeLocalizedString("WizardRequired");
            labelUserName.Text = LanguageUtils.GetSafeLocalizedString("WizardUsername");
            labelUserPassword.Text = LanguageUtils.GetSafeLocalizedString("WizardPassword");
            labelUserPhone.Text = LanguageUtils.GetSafeLocalizedString("WizardPhoneNumber");
            headerUser.Title = LanguageUtils.GetSafeLocalizedString("WizardHeaderUser");

            labelEmailAccount.Text = LanguageUtils.GetSafeLocalizedString("WizardEmailAccount");
            labelServerName.Text = LanguageUtils.GetSafeLocalizedString("WizardServerName");
            labelServerType.Text = LanguageUtils.GetSafeLocalizedString("WizardServerType");
            labelRequiredField.Text = LanguageUtils.GetSafeLocalizedString("WizardRequired");
            headerPageSelect.Title = LanguageUtils.GetSafeLocalizedString("WizardSelectServer");
            btnWizTestSettings.Text = LanguageUtils.GetSafeLocalizedString("TestSettings");
            btnWizTestSettings.AccessibleName = LanguageUtils.GetSafeLocalizedString("TestSettings");
            btnWizTestSettings.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("TestSettings");
            Text = LanguageUtils.GetSafeLocalizedString("WizardName");

            // Support right-to-left languages
            if (LanguageUtils.IsCurrentLanguageRightToLeft())
            {
                layoutUser.RightToLeft = RightToLeft.Yes;
                layoutServer.RightToLeft = RightToLeft.Yes;
                pageUserControlStart.RightToLeft = RightToLeft.Yes;
                pageUserControlDone.RightToLeft = RightToLeft.Yes;
            }
        }

        /// <summary>
        /// Order matters here: the profile values are read first, then the admin config may
        /// override them, and only then are all fields validated and auto config started.
        /// </summary>
        void FirstTimeWizard_Load(object sender, EventArgs e)
        {
            LocalizeUIComponent();

            XDocument doc = null;
            bool bFoundAdminConfig = false;

            // Setting SelectedItem raises comboEmailAccount_SelectedIndexChanged, which fills the
            // server type list for that account before the profile values are read.
            comboEmailAccount.Items.AddRange(AccountUtil.GetNonVoiceServerAccounts().ToArray());
            comboEmailAccount.SelectedItem = comboEmailAccount.Items[0];
            AccountInfo currentAccount = comboEmailAccount.SelectedItem as AccountInfo;



            // The saved server name is read from a named property of the first account's mailbox;
            // an empty value leaves the text box as it is. The callback number below is handled
            // the same way.
            string SIBProfileSetting = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(currentAccount.MailboxDN(), "SIBServer");
            logger.Debug("SIBServer: " + SIBProfileSetting);
            if (SIBProfileSetting.Length > 0)
            {
                this.textServerName.Text = SIBProfileSetting;
            }
            CxnMessageAccessor.Mailboxdn = currentAccount.MailboxDN();
            string SavedUserNumberFromProfile = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(currentAccount.MailboxDN(), "TRaPCallbackNumber");
            logger.Debug("TRaPCallbackNumber: " + SavedUserNumberFromProfile);
            if (SavedUserNumberFromProfile.Length > 0)
            {
                this.textUserPhone.Text = SavedUserNumberFromProfile;
            }

            // Search order is the user directory, then the shared user directory, then the program
            // directory; the first file that exists and parses wins, and later locations are not
            // checked.
            if (bFoundAdminConfig == false)
            {
                bFoundAdminConfig = TestForFile(ref doc, General.UserVMODirectory + "\\" + General.ADMIN_CONFIG_FILE);
            }

            if (bFoundAdminConfig == false)
            {
                bFoundAdminConfig = TestForFile(ref doc, General.SharedUserVMODirectory + "\\" + General.ADMIN_CONFIG_FILE);
            }

            if (bFoundAdminConfig == false)
            {
                bFoundAdminConfig = TestForFile(ref doc, General.VMODirectory + "\\" + General.ADMIN_CONFIG_FILE);
            }

            if (bFoundAdminConfig)
            {
                // Only the first Configurations element and its first Configuration element are
                // read, and its type must equal a ServerInfo.Type exactly, with case.
                var root = doc.Elements("AdminConfig").FirstOrDefault();
                if (root != null)
                {
                    //
                    // server settings will be from the first valid server element in the admin
                    // config file
                    //
                    var servers = root.Elements("Configurations").FirstOrDefault();
                    if (servers != null)
                    {
                        var server = servers.Elements("Configuration").FirstOrDefault();
                        if (server != null)
                        {
                            string ServerType = SafeAttribute(server, "type", "");
                            string ServerName = SafeAttribute(server, "server", "");

                            ServerInfo svrInfo = Servers.Servers.Instance.ServerInfoMap.FirstOrDefault(x => x.Type == ServerType);
                            if (svrInfo != null)
                            {
                                var accounts = AccountUtil.GetNonVoiceServerAccounts();
                                // An Exchange server type takes the first Exchange account. Any
                                // other type takes the first IMAP account whose incoming server
                                // equals the config's server attribute, ignoring case. With no
                                // such account nothing is preselected and auto config stays off.
                                if (svrInfo.OutlookAccountType == Constants.OlAccountType.Exchange)
                                {
                                    accounts.RemoveAll(x => x.AccountType != Constants.OlAccountType.Exchange);
                                    targetAccount = accounts.FirstOrDefault();
                                }
                                else
                                {
                                    accounts.RemoveAll(x => x.AccountType != Constants.OlAccountType.IMAP);
                                    accounts.RemoveAll(x => !x.AccountData.IncomingServer.Equals(ServerName, StringComparison.InvariantCultureIgnoreCase));
                                    targetAccount = accounts.FirstOrDefault();
                                }
                                if (targetAccount != null)
                                {
                                    // Selecting the account raises
                                    // comboEmailAccount_SelectedIndexChanged while DoingAutoConfig
                                    // is still false, so for an IMAP account the account's own
                                    // server and login names are copied in first; the type and
                                    // server name set next then override them.
                                    this.comboEmailAccount.SelectedItem = targetAccount;
                                    this.comboServerType.SelectedItem = svrInfo;
                                    this.textServerName.Text = ServerName;

                                    DoingAutoConfig = true;
                                }
                            }
                        }
                    }

                    //
                    // initialize user information
                    //
                    var users = root.Elements("Users").FirstOrDefault();
                    if (users != null)
                    {
                        XElement user = null;

                        // A User whose id matches the Windows domain name takes priority over one
                        // matching the Windows user name; both compare without case.
                        if (user == null)
                            user = users.Elements("User").FirstOrDefault(x =>
                                SafeAttribute(x, "id", "").Equals(Environment.UserDomainName, StringComparison.InvariantCultureIgnoreCase));

                        if (user == null)
                            user = users.Elements("User").FirstOrDefault(x =>
                                SafeAttribute(x, "id", "").Equals(Environment.UserName, StringComparison.InvariantCultureIgnoreCase));

                        if (user != null)
                        {
                            // A missing username attribute falls back to the Windows user name. A
                            // missing phone attribute keeps any callback number taken from the
                            // profile.
                            this.textUserName.Text = SafeAttribute(user, "username", Environment.UserName);
                            this.textUserPassword.Text = SafeAttribute(user, "password", "");
                            this.textUserPhone.Text = SafeAttribute(user, "phone", this.textUserPhone.Text);
                        }
                    }
                }
            }

            // Runs every Validating handler so the ErrorProvider holds current messages before any
            // page can close; with bRequiresUsernameAndPassword still true, an empty user name or
            // password is flagged here.
            this.ValidateChildren();

            // The first Next comes from the timer tick, after Load has returned; the later pages
            // then advance themselves from their ShowFromNext handlers.
            if (DoingAutoConfig)
            {
                timerKick.Enabled = true;
            }
        }

        /// <summary>
        /// In auto config Next is called straight away, which runs pageSelectServer_CloseFromNext
        /// and its validation.
        /// </summary>
        private void pageSelectServer_ShowFromNext(object sender, EventArgs e)
        {
            textServerName.Focus();

            if (DoingAutoConfig)
            {
                this.wizard.Next();
            }
        }

        /// <summary>
        /// Only the server name and type are checked here. For a type that needs no server,
        /// comboServerType_SelectedIndexChanged routes Next past the user page to pageDone, so the
        /// test and save happen here instead of in pageUser_CloseFromNext.
        /// </summary>
        private void pageSelectServer_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            if (ValidatePage(ref e, this.pageSelectServer, new Control[] {
                textServerName, comboServerType
            }))
            {
                targetAccount = comboEmailAccount.SelectedItem as AccountInfo;
                targetServerType = comboServerType.SelectedItem as ServerInfo;

                if (!targetServerType.NeedServer)
                {
                    TestAndSave(false);
                }
            }
        }

        /// <summary>
        /// Clears any old message first. An empty or whitespace-only name is an error only when a
        /// type is selected and it needs a server; with no type selected nothing is flagged.
        /// e.Cancel is never set, so focus can still move.
        /// </summary>
        private void textServerName_Validating(object sender, CancelEventArgs e)
        {
            this.errorServer.SetError(textServerName, "");
            var svrInfo = comboServerType.SelectedItem as ServerInfo;
            if (svrInfo != null && svrInfo.NeedServer && textServerName.Text.Trim().Length == 0)
            {
                this.errorServer.SetError(textServerName, LanguageUtils.GetSafeLocalizedString("ErrorNoServerAddressOrNameGiven"));
            }
        }

        /// <summary>
        /// Only clears a message, so the type combo never blocks a page.
        /// </summary>
        private void comboServerType_Validating(object sender, CancelEventArgs e)
        {
            this.errorServer.SetError(comboServerType, "");
        }

        /// <summary>
        /// Rebuilds the type list from the server types for the account's Outlook type and
        /// revalidates, since the server name rule depends on the selected type.
        /// </summary>
        private void comboEmailAccount_SelectedIndexChanged(object sender, EventArgs e)
        {
            var acctInfo = comboEmailAccount.SelectedItem as AccountInfo;

            comboServerType.Items.Clear();
            var comboItems = VMOLibrary.Servers.Servers.Instance.ServerInfoMap.Where(
                x => x.OutlookAccountType == acctInfo.AccountType).ToArray();
            comboServerType.Items.AddRange(comboItems);
            // Selects the last matching type: with three matches the index is 2. With no match
            // Count - 1 is -1 and no type is selected. Setting the index raises
            // comboServerType_SelectedIndexChanged.
            comboServerType.SelectedIndex = comboServerType.Items.Count - 1;

            // In auto config the names come from the admin config, so the IMAP account's values
            // are not copied over them.
            if (acctInfo.AccountType == Constants.OlAccountType.IMAP && !DoingAutoConfig)
            {
                this.textServerName.Text = acctInfo.AccountData.IncomingServer;
                this.textUserName.Text = acctInfo.AccountData.IncomingLoginName;
            }

            this.ValidateChildren();
        }

        /// <summary>
        /// Shows the type's description, or nothing when no type is selected. For a type that needs
        /// no server the server label changes and Next from the server page goes directly to
        /// pageDone, with Back from pageDone returning to the server page.
        /// </summary>
        private void comboServerType_SelectedIndexChanged(object sender, EventArgs e)
        {
            var svrInfo = comboServerType.SelectedItem as ServerInfo;
            if (svrInfo == null) labelDescriptionText.Text = "";
            else labelDescriptionText.Text = svrInfo.Description;

            if (svrInfo != null && !svrInfo.NeedServer)
            {
                labelServerName.Text =
                    LanguageUtils.GetSafeLocalizedString("WizardServerNameNotRequired");
                pageSelectServer.NextPageToShow = wizard.PageIndexOf(pageDone);
                pageDone.BackPageToShow = wizard.PageIndexOf(pageSelectServer);
            }
            else
            {
                labelServerName.Text = LanguageUtils.GetSafeLocalizedString("WizardServerName");
                pageSelectServer.ResetPageValues(true, true);
            }

            // The server name may have become required or optional, so all fields are checked
            // again.
            this.ValidateChildren();
        }

        /// <summary>
        /// The username and password rule is set from the chosen server before any auto-config
        /// Next, so pageUser_CloseFromNext validates against the right rule.
        /// </summary>
        private void pageUser_ShowFromNext(object sender, EventArgs e)
        {
            textUserName.Focus();

            SetUsernameAndPasswordRequirements();

            if (DoingAutoConfig)
            {
                this.wizard.Next();
            }
        }

        /// <summary>
        /// After validation passes, the settings are tested and saved on this thread; a failed test
        /// or a phone number that fails the pattern check keeps this page.
        /// </summary>
        private void pageUser_CloseFromNext(object sender, Gui.Wizard.PageEventArgs e)
        {
            if (ValidatePage(ref e, this.pageUser, new Control[] 
            {
                 textUserName, textUserPassword, textUserPhone
            }))
            {
                if (!TestAndSave(false))
                {
                    // The page stays for the user to mend the settings; auto config ends here.
                    DoingAutoConfig = false;
                    e.Page = this.pageUser;
                }
            }
        }

        /// <summary>
        /// A test only: the outcome appears in the wait window and nothing is saved.
        /// </summary>
        void btnWizTestSettings_Click(object sender, EventArgs e)
        {
            TestSettings(true);
        }

        /// <summary>
        /// The phone number must pass the pattern check before the server is made, any field is
        /// copied or the test started. Otherwise only a message is shown and m_server stays null.
        /// With bTestOnly the test runs in the background and a modal wait window blocks until the
        /// user closes it; otherwise it runs on this thread and serverError holds its result.
        /// </summary>
        void TestSettings(bool bTestOnly)
        {
            // Both results are reset first, so a phone number that fails the pattern check leaves
            // m_server null and serverError at Other.
            m_server = null;
            serverError = VMOLibrary.Servers.ServerError.Other;

            // validate extension
            if (MAPIHelper.MAPIHelper.PhoneNumberPatternMatching(textUserPhone.Text))
            {
                // bTestOnly is passed on to CreateServer along with the selected account and
                // server type.
                m_server = Servers.Servers.Instance.CreateServer(
                    targetAccount.AccountObject, targetAccount.AccountData, targetServerType.Type, bTestOnly);
                m_server.HostName = textServerName.Text;
                m_server.UserName = textUserName.Text;
                m_server.Password = textUserPassword.Text;
                m_server.PhoneNumber = textUserPhone.Text;

                // On the save path the test runs synchronously so TestAndSave can read serverError
                // right after this returns.
                if (!bTestOnly)
                {
                    serverError = ValidateExecute(m_server);
                    return;
                }

                // The background test keeps its own server, result and wait window: it may still run
                // after the user closed the window with Cancel, while a save or another test makes
                // and tests another server.
                BaseServer testServer = m_server;
                ServerError testError = VMOLibrary.Servers.ServerError.Other;
                VMOLibrary.TaskPanes.ProcessingWindow pleaseWait = new VMOLibrary.TaskPanes.ProcessingWindow();
                // The worker runs ValidateExecute and writes testError; the completion callback
                // then hands that value and any exception to ValidateDone, which updates the wait
                // window.
                AsynchBase.CreateAndStart(asynch => testError = ValidateExecute(testServer),
                             (asynch, e) => ValidateDone(pleaseWait, testError, e), null);

                pleaseWait.SetTextToDisplay(LanguageUtils.GetSafeLocalizedString("TestingAccountSettingsInProcess"));
                pleaseWait.SetButtonText(LanguageUtils.GetSafeLocalizedString("Cancel"));
                // Blocks until the user closes the window, which may happen before the background
                // test ends.
                pleaseWait.ShowDialog(this);
            }
            else
            {
                // The message is shown and m_server stays null, which makes TestAndSave return
                // false.
                logger.Debug(MAPIHelper.MAPIHelper.InvalidExtensionMessage);
                LanguageUtils.ShowLocalized("InvalidExtension", MessageBoxButtons.OK);
            }

        }

        /// <summary>
        /// The save and the default-server change happen only once the test has passed. A failed
        /// test shows its error and removes the server made for it. Returns false if nothing was
        /// saved.
        /// </summary>
        bool TestAndSave(bool bTestOnly)
        {
            TestSettings(bTestOnly);
            // A test-only run or a failed phone check saves nothing.
            if (bTestOnly || m_server == null)
            {
                return false;
            }
            // A failed test shows its localized error and removes the server made for it.
            if (serverError != VMOLibrary.Servers.ServerError.None)
            {
                LanguageUtils.Show(ServerErrorUtils.GetLocalizedServerErrorString(serverError));
                Servers.Servers.Instance.RemoveServer(m_server);
                return false;
            }

            // The server is saved and made the default before TriggerServersHaveChanged notifies
            // listeners.
            m_server.Save();

            Servers.Servers.Instance.SetDefaultServer(m_server, Servers.Servers.SetDefaultServerType.InitializationWizard);
            Servers.Servers.Instance.TriggerServersHaveChanged();
            return true;
        }

        /// <summary>
        /// Runs on the background worker for a test only, then ValidateDone shows its result;
        /// before a save it runs on the calling thread.
        /// </summary>
        ServerError ValidateExecute(BaseServer server)
        {
            // The mail server settings are fetched only after the account test returns None; any
            // other error is returned as it is.
            ServerError error = server.TestAccountSettings();

            // To retrive all the account information on the Exchange server, once it answers
            if (error == VMOLibrary.Servers.ServerError.None)
            {
                server.GetSettingsFromMailServer();
            }
            return error;
        }

        /// <summary>
        /// Runs when the background test ends. Whatever the result, the button changes to OK and
        /// the progress bar is hidden; the window stays open until the user closes it.
        /// </summary>
        void ValidateDone(VMOLibrary.TaskPanes.ProcessingWindow wait, ServerError testError, Exception e)
        {
            // An exception on the worker fails the test, whatever testError held then.
            if (e != null)
            {
                testError = VMOLibrary.Servers.ServerError.Other;
            }

            if (testError != VMOLibrary.Servers.ServerError.None)
            {
                wait.SetTextToDisplay(ServerErrorUtils.GetLocalizedServerErrorString(testError));
            }
            else
            {
                wait.SetTextToDisplay(LanguageUtils.GetSafeLocalizedString("AccountSettingAreValid"));

            }

            wait.SetButtonText(LanguageUtils.GetSafeLocalizedString("OK"));
            wait.HideProgressBar(true);

        }

        

        /// <summary>
        /// Skipped entirely when the server needs no credentials. The name is trimmed, so spaces
        /// alone count as empty.
        /// </summary>
        private void textUserName_Validating(object sender, CancelEventArgs e)
        {
            this.errorServer.SetError(textUserName, "");

            logger.Debug("RequiresUsernameAndPassword:{0}", bRequiresUsernameAndPassword);

            if (!bRequiresUsernameAndPassword) return;

            if (textUserName.Text.Trim().Length == 0)
            {
                this.errorServer.SetError(textUserName, LanguageUtils.GetSafeLocalizedString("ErrorUserNameMustBeSpecified"));
            }
        }

        /// <summary>
        /// Unlike the user name, the password is not trimmed, so a password of spaces only passes.
        /// </summary>
        private void textUserPassword_Validating(object sender, CancelEventArgs e)
        {
            this.errorServer.SetError(this.textUserPassword, "");

            logger.Debug("RequiresUsernameAndPassword:{0}", bRequiresUsernameAndPassword);

            if (!bRequiresUsernameAndPassword) return;

            if (textUserPassword.Text.Length == 0)
            {
                this.errorServer.SetError(textUserPassword, LanguageUtils.GetSafeLocalizedString("ErrorPasswordMustBeSpecified"));
            }
        }

        /// <summary>
        /// Only clears a message; the phone number is checked against its pattern in TestSettings.
        /// </summary>
        private void textUserPhone_Validating(object sender, CancelEventArgs e)
        {
            this.errorServer.SetError(this.textUserPhone, "");
        }

        /// <summary>
        /// Back is disabled once this page shows; in auto config Next is called once more, as on
        /// the earlier pages.
        /// </summary>
        private void pageDone_ShowFromNext(object sender, EventArgs e)
        {
            wizard.BackEnabled = false;

            if (DoingAutoConfig)
            {
                wizard.Next();
            }
        }

        /// <summary>
        /// Disabled first so it fires only once; the flag is checked again before Next is called.
        /// </summary>
        private void timerKick_Tick(object sender, EventArgs e)
        {
            timerKick.Enabled = false;
            if (DoingAutoConfig)
            {
                wizard.Next();
            }
        }

        /// <summary>
        /// Builds a test-only server from the selected account and type just to ask whether it
        /// needs credentials, then shows or hides the username and password fields and the required
        /// note to match; the phone field stays visible.
        /// </summary>
        void SetUsernameAndPasswordRequirements()
        {
            var server = Servers.Servers.Instance.CreateServer(
                targetAccount.AccountObject, targetAccount.AccountData, targetServerType.Type, true);

            bRequiresUsernameAndPassword = server.RequiresUsernameAndPassword();

            logger.Debug("RequiresUsernameAndPassword:{0}", bRequiresUsernameAndPassword);
            logger.Debug("targetServerType.Type:{0}", targetServerType.Type);

            labelUserName.Visible = bRequiresUsernameAndPassword;
            labelUserPassword.Visible = bRequiresUsernameAndPassword;
            labelUserRequired.Visible = bRequiresUsernameAndPassword;

            textUserName.Visible = bRequiresUsernameAndPassword;
            textUserPassword.Visible = bRequiresUsernameAndPassword;
            // Errors set while the fields were required (e.g. at Load) go once they are not.
            this.ValidateChildren(ValidationConstraints.None);

            server = null;
        }

        private void lblWelcomeText_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired to the wizard's Load event in the designer; the form's own Load handler does all
        /// the setup.
        /// </summary>
        private void wizard_Load(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// Wired to Paint in the designer and does nothing, so the default painting is all that is
        /// drawn.
        /// </summary>
        private void layoutServer_Paint(object sender, PaintEventArgs e)
        {

        }

        private void pageWelcome_Paint(object sender, PaintEventArgs e)
        {

        }


    }
}
