/*
 * Edits the voicemail server settings tied to one Outlook account. Setting Account fills the type
 * list and fields from the account's stored server, or picks a type when none is stored; changing
 * the type refills both audio device lists and resets them to the computer default. GetServerBy is
 * the hub: it reuses the account's server when the type matches, builds a test-only server
 * otherwise, and when saving replaces and stores it. Test Settings copies the fields into a
 * server, runs TestAccountSettings on a background task behind a modal ProcessingWindow, then puts
 * the server's earlier values back. OK checks required fields, saves through saveOptions and then
 * announces that servers changed.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using System.Windows.Forms;
using VMOLibrary.MAPIHelper;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using VMOLibrary.Audio;
using VMOLibrary.Constants;
using VMOLibrary.Logger;
using VMOLibrary.Asynch;
using VMOLibrary.TaskPanes;

namespace VMOAddIn
{
    public partial class Options : Form
    {
        /// <summary>
        /// The account being edited; it stays null until Account is set, and most handlers
        /// dereference it, so Account must be set before the dialog is shown.
        /// </summary>
        AccountInfo m_accountInfo = null;
        /// <summary>
        /// Display name of the last accepted playback choice, used to undo a rejected pick and as
        /// the partner device in the record/playback phone check.
        /// </summary>
        string m_selectedPlaybackDevice;
        /// <summary>
        /// Display name of the last accepted recording choice; it plays the same two roles as the
        /// playback field above.
        /// </summary>
        string m_selectedRecordingDevice;
        /// <summary>
        /// Set only inside btnVerify_Click's using block; ValidateDone changes its text and button
        /// while it is shown.
        /// </summary>
        ProcessingWindow pleaseWait;

        /// <summary>
        /// Result of the last Test Settings run: reset to Other before each test, written by
        /// ValidateExecute on the worker, read by ValidateDone and by saveOptions.
        /// </summary>
        ServerError serverError = ServerError.Other;
        /// <summary>
        /// Set by the background settings fetch when the server reports Unauthorized, and read by
        /// that fetch's completion callback.
        /// </summary>
        bool bShowError = false;
        /// <summary>
        /// Host, user and password of the last test that came back Unauthorized; saveOptions
        /// compares them with the server's current values.
        /// </summary>
        string m_failedPassword = null;
        string m_failedUserName = null;
        string m_failedHost = null;
        /// <summary>
        /// The combo item text for the computer default device; selections are made by string, so
        /// this must match an item's text exactly.
        /// </summary>
        readonly string m_ComputerDefaultString = LanguageUtils.GetSafeLocalizedString("ComputerDefault");
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("Options");

        /// <summary>
        /// Both device names start empty; InitializeComponent must run before LocalizeUI because
        /// LocalizeUI writes to the controls it creates.
        /// </summary>
        public Options()
        {
            m_selectedPlaybackDevice = string.Empty;
            m_selectedRecordingDevice = string.Empty;
            InitializeComponent();
            LocalizeUI();
        }

        /// <summary>
        /// Setting this loads the account into the form at once; assigning null only stores it,
        /// since loadAccountInfo returns early and the fields keep their text.
        /// </summary>
        public AccountInfo Account
        {
            set
            {
                m_accountInfo = value;
                loadAccountInfo();
            }
            get
            {
                return m_accountInfo;
            }
        }

        /// <summary>
        /// Fills fields from the account itself: IMAP accounts supply incoming server and login
        /// name. It needs a type already selected in the combo (so call it after Account), because
        /// the selected item is cast and its Type read. GetServerBy runs without saving, so a
        /// different type yields a test-only server.
        /// </summary>
        public void PrePopulateAccount(AccountInfo info)
        {
            if (info.AccountType == VMOLibrary.Constants.OlAccountType.IMAP)
            {
                ServerNameTxtBox.Text = info.AccountData.IncomingServer;
                UserNameTxtBox.Text = info.AccountData.IncomingLoginName;
            }

            BaseServer server = GetServerBy(((ServerInfo)VoiceMailTypeComboBox.SelectedItem).Type);
            SetUsernameAndPasswordRequirements(server.RequiresUsernameAndPassword());

            // For the SIB type the server name and phone number are read from the mailbox's named
            // properties, overwriting the IMAP values set above.
            if (server.Type == Servers.SERVER_TYPE_CONNECTION_8_5_SIB)
            {
                ServerNameTxtBox.Text = MAPIHelper.GetUCxNDataNamedProp(info.MailboxDN(), "SIBServer");
                PhoneNumberTxtBox.Text = MAPIHelper.GetUCxNDataNamedProp(info.MailboxDN(), "TRaPCallbackNumber");
            }
        }

        /// <summary>
        /// Returns false when nothing was saved, so the dialog stays open for a correction.
        /// </summary>
        private bool saveOptions()
        {
            // The type from the combo decides the server; with bSave true a changed type replaces
            // and stores the account's server here, before the phone number is checked below.
            string serverType = ((ServerInfo)VoiceMailTypeComboBox.SelectedItem).Type;
            BaseServer server = GetServerBy(serverType, true);
            if (server == null)
            {
                logger.Error("Server for account {0} is null", m_accountInfo.DisplayName);
                return false;
            }

            // Only a phone number that passes the pattern check leads to anything being written;
            // otherwise the user sees the localized error and false keeps the dialog open.
            if (MAPIHelper.PhoneNumberPatternMatching(PhoneNumberTxtBox.Text))
            {
                SetAccountSettingsInServer(server);

                // The background fetch is skipped only when the type needs a server, the last test
                // returned Unauthorized, and host, user name and password all equal the ones that
                // failed. For example, after a rejected test with user "a", pressing OK unchanged
                // skips it; changing the user to "b" runs it again.
                if (!server.ServerInfo.NeedServer || serverError != ServerError.Unauthorized || m_failedHost != server.HostName || m_failedUserName != server.UserName || m_failedPassword != server.Password)
                {
                    // Runs asynch_GetSettingsFromMailServer on a worker and
                    // asynch_GetSettingsFromMailServerDone when it ends; this method does not wait
                    // for either.
                    AsynchServerBased.CreateAndStart(server, asynch_GetSettingsFromMailServer,
                    asynch_GetSettingsFromMailServerDone, null);
                }

                // When the registry entry is missing it is rebuilt instead of saved; when it
                // exists, Save writes the new values.
                bool bServerExists = server.DoesServerRegistryEntryExist();
                if (bServerExists == false)
                {
                    bServerExists = server.RebuildServerRegistryEntry();

                    if (bServerExists == false)
                    {
                        // The key is built only for the log message, from the profile name and
                        // account name; when rebuilding fails the settings live in memory only.
                        string errorKey = string.Format("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Profiles\\{0}\\{1}",
                            Servers.Instance.ProfileName, server.AccountName);
                        string errorMessage =
                            "VMO was unable to write to or create registry entry {0}. " +
                            "The current account settings will not persist the next time Outlook is started.";
                        logger.Error(errorMessage, errorKey);
                    }
                }
                else
                {
                    // Commit the new settings to HKCU
                    server.Save();
                }
                // New Settings may need to reload all audio controls.

                AddinModule module = AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule;
                // The add-in module refreshes every audio control so they use this server's chosen
                // devices.
                module.UpdateAudioDeviceOnAllAudioControls(server);
            }
            else
            {
                logger.Error(MAPIHelper.InvalidExtensionMessage);
                LanguageUtils.ShowLocalized("InvalidExtension", MessageBoxButtons.OK);
                return false;
            }
            return true;
        }

        /// <summary>
        /// Runs on the worker: Unauthorized sets bShowError, NotApplicable skips the fetch, and any
        /// other result, errors included, fetches settings from the mail server. bShowError is
        /// cleared first so a stale flag from an earlier run is never shown.
        /// </summary>
        void asynch_GetSettingsFromMailServer(AsynchBase asynch)
        {
            AsynchServerBased asynchBase = asynch as AsynchServerBased;
            bShowError = false;
            if (asynchBase != null)
            {
                ServerError testError = asynchBase.Server.TestAccountSettings();
                if (testError == ServerError.Unauthorized)
                {
                    bShowError = true;
                }
                else
                {
                    if (testError != ServerError.NotApplicable)
                    {
                        asynchBase.Server.GetSettingsFromMailServer();
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the fetch ends; it shows a message only when the worker flagged Unauthorized.
        /// The account name goes after a blank line when the server is known, and a generic text is
        /// used otherwise.
        /// </summary>
        void asynch_GetSettingsFromMailServerDone(AsynchBase asynch, Exception exception)
        {
            if (bShowError)
            {
                AsynchServerBased asynchBase = asynch as AsynchServerBased;
                if (asynchBase != null)
                {
                    StringBuilder errorMessage = new StringBuilder(LanguageUtils.GetSafeLocalizedString("InvalidUserNameOrPasswordForAccount"));
                    errorMessage.AppendLine().AppendLine();
                    errorMessage.Append(asynchBase.Server.AccountName);

                    LanguageUtils.Show(errorMessage.ToString());
                }
                else
                {
                    LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("InvalidUserNameOrPasswordForAccountERROR"));
                }
            }
        }

        /// <summary>
        /// Copies the dialog fields into a server. For types that need no server only the host name
        /// is kept and user, password and phone are blanked. A device is set only when the type
        /// offers that kind of device, and then a combo item must be selected because its text is
        /// looked up by display name.
        /// </summary>
        private void SetAccountSettingsInServer(BaseServer server)
        {
            // Set Server Settings
            if (!server.ServerInfo.NeedServer)
            {
                server.HostName = ServerNameTxtBox.Text;
                server.UserName = String.Empty;
                server.Password = String.Empty;
                server.PhoneNumber = String.Empty;
            }
            else
            {
                server.UserName = UserNameTxtBox.Text;
                server.Password = PasswordTxtBox.Text;
                server.PhoneNumber = PhoneNumberTxtBox.Text;
                server.HostName = ServerNameTxtBox.Text;
            }

            // The display name is mapped back to the device's internal Name, which is what the
            // server stores.
            if (server.ServerInfo.RecordingDevices.Count > 0)
            {
                var audioDevice = AudioDeviceManager.DeviceByDisplayName(RecordDeviceComboBox.SelectedItem.ToString(), AudioDeviceRole.Compose);
                server.AudioDeviceRecord = audioDevice.Name;
            }
            if (server.ServerInfo.PlaybackDevices.Count > 0)
            {
                var audioDevice = AudioDeviceManager.DeviceByDisplayName(PlaybackDeviceComboBox.SelectedItem.ToString(), AudioDeviceRole.Playback);
                server.AudioDevicePlayback = audioDevice.Name;
            }
        }

        /// <summary>
        /// Reuses the account's server when its type matches. Otherwise it builds one of the
        /// requested type from the dialog fields: on save it replaces the account's server and
        /// saves it; before that (type change, Test Settings) it is a test-only server, so a
        /// cancelled dialog leaves the account as it was.
        /// Returns null when the account's display name is not in AccountInfoMap.
        /// </summary>
        private BaseServer GetServerBy(string serverType, bool bSave = false)
        {
            // Lookup is by the account's display name; null means no server is stored for it yet.
            BaseServer server = Servers.Instance.GetServerByAccount(m_accountInfo.DisplayName);
            // A server of the matching type is returned untouched, so the caller's changes go into
            // the account's live server.
            if (server == null || serverType != server.Type)
            {
                // Captured before any removal so the replacement can inherit default status. When
                // both the stored server and the default are null this is also true.
                bool wasDefault = (Servers.Instance.Default() == server);

                if (server != null && bSave)
                {
                    // Only a save removes the old server; test and preview calls leave it
                    // registered.
                    Servers.Instance.RemoveServer(server);
                }
                server = null;

                // Linear scan for the entry whose key equals the display name; if none matches,
                // server stays null and null is returned.
                foreach (KeyValuePair<string, AccountInfo> keyVal in AccountUtil.AccountInfoMap)
                {
                    if (keyVal.Key == m_accountInfo.DisplayName)
                    {

                        // The last argument marks the server as test-only whenever this is not a
                        // save.
                        server = Servers.Instance.CreateServer(keyVal.Value.AccountObject, keyVal.Value.AccountData, serverType, !bSave);
                        // The new server starts with the dialog's current fields and device
                        // choices.
                        SetAccountSettingsInServer(server);
                        break;
                    }
                }

                // A saved server becomes default when no default exists or when the one it
                // replaces was default, then it is written to the registry.
                if (server != null && bSave)
                {
                    // Mark as Default Server if non is selected
                    if (Servers.Instance.Default() == null || wasDefault)
                    {
                        Servers.Instance.SetDefaultServer(server, Servers.SetDefaultServerType.ForceDefault);
                    }

                    // Save server to registry
                    server.Save();
                }
            }
            return server;
        }

        /// <summary>
        /// Checks required fields only for types that need a server; a missing field, or
        /// saveOptions returning false, leaves the dialog open with nothing closed.
        /// </summary>
        private void CloseOptions_Click(object sender, EventArgs e)
        {
            ServerInfo serverInfo = (ServerInfo)VoiceMailTypeComboBox.SelectedItem;

            if (serverInfo.NeedServer)
            {
                // Validate Username and Password against Server
                if (RequiresUsernameAndPassword())
                {
                    if (string.IsNullOrEmpty(UserNameTxtBox.Text) || string.IsNullOrEmpty(PasswordTxtBox.Text))
                    {
                        RequiredFieldsMissingDialog();
                        return;
                    }
                }
                // Validate HostName against Server
                if (string.IsNullOrEmpty(ServerNameTxtBox.Text))
                {
                    RequiredFieldsMissingDialog();
                    return;
                }
            }

            if (!saveOptions())
            {
                return;
            }
            DialogResult = DialogResult.OK;
            Close();
            // Listeners are told only after the dialog has closed with OK.
            Servers.Instance.TriggerServersHaveChanged();
        }

        private void CancelOptions_Click(object sender, EventArgs e)
        {
            // This handler writes nothing; servers built for a changed type were test-only.
            DialogResult = DialogResult.Cancel;
            Close();
        }

        /// <summary>
        /// Checks a new recording pick. It warns when the computer default is chosen but no system
        /// default exists, and for Restricted or FullMixAndMatch modes asks ServerInfo whether the
        /// telephone/non-telephone pairing with the current playback device is allowed.
        /// </summary>
        private void RecordDeviceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ServerInfo serverInfo = (ServerInfo)VoiceMailTypeComboBox.SelectedItem;

            if (serverInfo.AudioMode == AudioMode.PlayBackOnly)
            {
                // In PlayBackOnly mode the recording list is not checked or remembered here.
                return; //nothing to do if recording device is disabled
            }

            string userSetting = (string)((ComboBox)sender).SelectedItem;

            var newRecordingDevice = AudioDeviceManager.DeviceByDisplayName(userSetting, AudioDeviceRole.Compose);
            if (newRecordingDevice.IsDefaultDevice && !AudioDeviceManager.SystemDefaultAvailable(AudioDeviceRole.Compose))
            {
                LanguageUtils.ShowLocalized("NoLocalRecordingDevice");
            }

            // VMSQA-1090 Phone device checking.
            if ((serverInfo.AudioMode == AudioMode.Restricted) || (serverInfo.AudioMode == AudioMode.FullMixAndMatch))
            {
                string audioDevicePlayback = AudioDeviceManager.DeviceByDisplayName(m_selectedPlaybackDevice, AudioDeviceRole.Playback).Name;
                if (!serverInfo.CheckRecordPlaybackCombination(newRecordingDevice.Name == VMOMessageProperties.TELEPHONE, audioDevicePlayback == VMOMessageProperties.TELEPHONE))
                {
                    LanguageUtils.ShowLocalized("IfPlaybackDeviceIsPhoneRecordDeviceMustBePhone");

                    // Go back to the way the usr left things.
                    RecordDeviceComboBox.SelectedItem = m_selectedRecordingDevice;
                }
            }

            // Stores the accepted value; after an undo this is the previous device again.
            m_selectedRecordingDevice = RecordDeviceComboBox.SelectedItem as string;
        }

        /// <summary>
        /// Same checks as the recording handler, with the roles swapped: the new playback device is
        /// paired with the remembered recording device.
        /// </summary>
        private void PlaybackDeviceComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ServerInfo serverInfo = (ServerInfo)VoiceMailTypeComboBox.SelectedItem;

            if (serverInfo.AudioMode == AudioMode.RecordOnly)
            {
                // In RecordOnly mode the playback list is not checked or remembered here.
                return; //nothing to do if playback device is muted
            }

            string userSetting = (string)((ComboBox)sender).SelectedItem;

            var newPlaybackDevice = AudioDeviceManager.DeviceByDisplayName(userSetting, AudioDeviceRole.Playback);
            if (newPlaybackDevice.IsDefaultDevice && !AudioDeviceManager.SystemDefaultAvailable(AudioDeviceRole.Playback))
            {
                LanguageUtils.ShowLocalized("NoLocalPlaybackDevice");
            }

            // VMSQA-1090 Phone device checking.
            if ((serverInfo.AudioMode == AudioMode.Restricted) || (serverInfo.AudioMode == AudioMode.FullMixAndMatch))
            {
                string audioDeviceRecord = AudioDeviceManager.DeviceByDisplayName(m_selectedRecordingDevice, AudioDeviceRole.Compose).Name;
                if (!serverInfo.CheckRecordPlaybackCombination(audioDeviceRecord == VMOMessageProperties.TELEPHONE, newPlaybackDevice.Name == VMOMessageProperties.TELEPHONE))
                {
                    LanguageUtils.ShowLocalized("PlaybackDeviceCannotBeSetToPhoneUnlessRecordDeviceIsPhone");

                    // Go back to the way the usr left things.
                    PlaybackDeviceComboBox.SelectedItem = m_selectedPlaybackDevice;
                }
            }

            // Stores the accepted value; after an undo this is the previous device again.
            m_selectedPlaybackDevice = PlaybackDeviceComboBox.SelectedItem as string;
        }

        /// <summary>
        /// Rebuilds the form for a new type: device lists first, since selecting the computer
        /// default by string needs the items present, then label texts, list enabling by device
        /// count, and credential visibility. Setting the device selections raises both device
        /// handlers.
        /// </summary>
        private void VoiceMailTypeComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            ServerInfo serverInfo = (ServerInfo)((ComboBox)sender).SelectedItem;
            PopulateAudioDeviceComboBoxes(serverInfo);
            SetDeviceSelectionToComputerDefault();

            if (serverInfo.NeedServer == false)
            {
                SetServerNotRequiredText();
            }
            else
            {
                SetServerRequiredText();
            }
            // A type with no devices of a kind leaves that list empty and disabled.
            RecordDeviceComboBox.Enabled = (serverInfo.RecordingDevices.Count > 0);
            PlaybackDeviceComboBox.Enabled = (serverInfo.PlaybackDevices.Count > 0);

            // Switching types here gives a test-only server of the new type; OK replaces the
            // account's server.
            BaseServer server = GetServerBy(serverInfo.Type);
            SetUsernameAndPasswordRequirements(server.RequiresUsernameAndPassword());

            // For the SIB type server name and phone number come from the mailbox's named
            // properties.
            if (server.Type == Servers.SERVER_TYPE_CONNECTION_8_5_SIB)
            {
                ServerNameTxtBox.Text = MAPIHelper.GetUCxNDataNamedProp(m_accountInfo.MailboxDN(), "SIBServer");
                PhoneNumberTxtBox.Text = MAPIHelper.GetUCxNDataNamedProp(m_accountInfo.MailboxDN(), "TRaPCallbackNumber");
            }

        }
        /// <summary>
        /// Labels switch to their not-required texts; the test button and the credential and phone
        /// fields are disabled, while the server name box stays enabled.
        /// </summary>
        private void SetServerNotRequiredText()
        {
            lblPassword.Text = LanguageUtils.GetSafeLocalizedString("PasswordNotRequired");
            lblUserName.Text = LanguageUtils.GetSafeLocalizedString("UsernameNotRequired");
            lblServerName.Text = LanguageUtils.GetSafeLocalizedString("VoicemailServerNameNotRequired");

            btnVerify.Enabled = false;
            UserNameTxtBox.Enabled = false;
            PasswordTxtBox.Enabled = false;
            PhoneNumberTxtBox.Enabled = false;
        }

        /// <summary>
        /// Restores the required-field labels and re-enables the test button and the credential and
        /// phone fields.
        /// </summary>
        private void SetServerRequiredText()
        {
            lblPassword.Text = LanguageUtils.GetSafeLocalizedString("Password");
            lblUserName.Text = LanguageUtils.GetSafeLocalizedString("Username");
            lblServerName.Text = LanguageUtils.GetSafeLocalizedString("VoicemailServerName");

            btnVerify.Enabled = true;
            UserNameTxtBox.Enabled = true;
            PasswordTxtBox.Enabled = true;
            PhoneNumberTxtBox.Enabled = true;
        }

        /// <summary>
        /// Detaches the three combo handlers and this handler itself, so later item changes on
        /// these controls run no checks.
        /// </summary>
        private void Options_FormClosing(object sender, FormClosingEventArgs e)
        {
            PlaybackDeviceComboBox.SelectedIndexChanged -= PlaybackDeviceComboBox_SelectedIndexChanged;
            RecordDeviceComboBox.SelectedIndexChanged -= RecordDeviceComboBox_SelectedIndexChanged;
            VoiceMailTypeComboBox.SelectedIndexChanged -= VoiceMailTypeComboBox_SelectedIndexChanged;
            this.FormClosing -= Options_FormClosing;
        }

        /// <summary>
        /// Loads an account into the form; a null account leaves the form as it is.
        /// </summary>
        private void loadAccountInfo()
        {
            if (m_accountInfo == null)
            {
                return;
            }

            textEmailAccountName.Text = m_accountInfo.DisplayName;
            // Fill Settings Types based on Account Type

            VoiceMailTypeComboBox.Items.Clear();
            // Only server types whose Outlook account type matches this account are listed.
            ServerInfo[] voiceMailTypes = Servers.Instance.ServerInfoMap.Where(x => x.OutlookAccountType == m_accountInfo.AccountType).ToArray();
            VoiceMailTypeComboBox.Items.AddRange(voiceMailTypes);

            // Try and find existing registry info
            BaseServer foundServer = Servers.Instance.GetServerByAccount(m_accountInfo.DisplayName);
            if (foundServer != null)
            {
                // Selecting the type raises the type handler, which refills and resets the device
                // lists and may set SIB fields; the stored values below are applied after it and
                // overwrite them.
                VoiceMailTypeComboBox.SelectedItem = Servers.Instance.ServerInfoByType(foundServer.Type);
                UserNameTxtBox.Text = foundServer.UserName;
                PasswordTxtBox.Text = foundServer.Password;
                PhoneNumberTxtBox.Text = foundServer.PhoneNumber;
                // With SSO the host comes from the SIB server and the name box is locked; the host
                // is also written back to the server object.
                if (foundServer.IsSSOEnable())
                {
                    foundServer.HostName = foundServer.SIBServer;
                    ServerNameTxtBox.Text = foundServer.HostName;
                    ServerNameTxtBox.Enabled = false;

                }
                else
                {
                    ServerNameTxtBox.Text = foundServer.HostName;
                    ServerNameTxtBox.Enabled = true;
                }
                // Shows the stored server's current state before any test is run.
                SetServerStatusText(foundServer);

                SetUsernameAndPasswordRequirements(foundServer.RequiresUsernameAndPassword());

                // A stored device name that no longer exists falls back to the computer default
                // entry.
                VMOAudioDevice recordingDevice = VMOLibrary.Audio.AudioDeviceManager.RecordingDeviceByName(foundServer.AudioDeviceRecord);
                if (recordingDevice == null)
                {
                    recordingDevice = VMOLibrary.Audio.AudioDeviceManager.DeviceByDisplayName(m_ComputerDefaultString, AudioDeviceRole.Compose);
                }

                VMOAudioDevice playbackDevice = VMOLibrary.Audio.AudioDeviceManager.PlaybackDeviceByName(foundServer.AudioDevicePlayback);
                if (playbackDevice == null)
                {
                    playbackDevice = VMOLibrary.Audio.AudioDeviceManager.DeviceByDisplayName(m_ComputerDefaultString, AudioDeviceRole.Playback);
                }

                m_selectedRecordingDevice = recordingDevice.DisplayName;
                m_selectedPlaybackDevice = playbackDevice.DisplayName;
                // These assignments raise the device handlers, which may warn and may undo a
                // combination they reject.
                RecordDeviceComboBox.SelectedItem = m_selectedRecordingDevice;
                PlaybackDeviceComboBox.SelectedItem = m_selectedPlaybackDevice;
            }
            else // No account for this email found
            {
                // No stored server exists, so the last entry of the sorted list is chosen. Its
                // change handler builds a test-only server of that type; OK saves it.
                VoiceMailTypeComboBox.SelectedIndex = VoiceMailTypeComboBox.Items.Count - 1;
            }
            // The PCA button needs a server name; ServerNameTxtBox_TextChanged re-enables it once
            // text is entered.
            if (String.IsNullOrEmpty(ServerNameTxtBox.Text))
            {
                btnCalranexPCA.Enabled = false;
            }
        }

        /// <summary>
        /// A null ServerInfo leaves both lists as they were; otherwise both are cleared and
        /// refilled with display names. The combos are sorted, so items appear alphabetically, not
        /// in list order.
        /// </summary>
        private void PopulateAudioDeviceComboBoxes(ServerInfo svrInfo)
        {
            if (svrInfo != null)
            {
                // Clear Playback Combo box
                List<VMOAudioDevice> playDevices = svrInfo.PlaybackDevices;
                List<VMOAudioDevice> recordDevices = svrInfo.RecordingDevices;

                PlaybackDeviceComboBox.Items.Clear();
                RecordDeviceComboBox.Items.Clear();
                if (playDevices != null && playDevices.Count > 0)
                {
                    foreach (VMOAudioDevice audioDevice in playDevices)
                    {
                        PlaybackDeviceComboBox.Items.Add(audioDevice.DisplayName);
                    }
                }

                if (recordDevices != null && recordDevices.Count > 0)
                {
                    foreach (VMOAudioDevice audioDevice in recordDevices)
                    {
                        RecordDeviceComboBox.Items.Add(audioDevice.DisplayName);
                    }
                }

                playDevices = null;
                recordDevices = null;
            }
        }

        /// <summary>
        /// Both remembered names and both selections go to the computer default, so the phone
        /// checks compare defaults until the user picks again.
        /// </summary>
        private void SetDeviceSelectionToComputerDefault()
        {
            m_selectedPlaybackDevice = m_ComputerDefaultString;
            m_selectedRecordingDevice = m_ComputerDefaultString;
            PlaybackDeviceComboBox.SelectedItem = m_ComputerDefaultString;
            RecordDeviceComboBox.SelectedItem = m_ComputerDefaultString;
        }

        /// <summary>
        /// Empties every field and list and shows the unknown server status.
        /// </summary>
        private void clearAccountInfo()
        {
            VoiceMailTypeComboBox.Items.Clear();
            UserNameTxtBox.Clear();
            PasswordTxtBox.Clear();
            PhoneNumberTxtBox.Clear();
            ServerNameTxtBox.Clear();
            PlaybackDeviceComboBox.Items.Clear();
            RecordDeviceComboBox.Items.Clear();
            SetServerStatusText(null);
        }

        // All UI via LocalizeUI gets dealt with here.
        private void LocalizeUI()
        {
            // Every visible text is replaced with a localized string, overriding the designer
            // texts.
            this.Text = LanguageUtils.GetSafeLocalizedString("AccountSettings");
            lblAccountName.Text = LanguageUtils.GetSafeLocalizedString("AssociatedEmailAccount");
            lblVoiceMailType.Text = LanguageUtils.GetSafeLocalizedString("VoiceMailServerType");
            lblUserName.Text = LanguageUtils.GetSafeLocalizedString("Username");
            lblPassword.Text = LanguageUtils.GetSafeLocalizedString("Password");
            lblPhoneNumber.Text = LanguageUtils.GetSafeLocalizedString("PhoneNumber");
            lblServerName.Text = LanguageUtils.GetSafeLocalizedString("VoicemailServerName");
            lblServerStatus.Text = LanguageUtils.GetSafeLocalizedString("ServerStatus");
            lblServerStatusText.Text = LanguageUtils.GetSafeLocalizedString("ServerStatus_Unknown");
            lblRecordDevice.Text = LanguageUtils.GetSafeLocalizedString("RecordDevice");
            lblPlaybackDevice.Text = LanguageUtils.GetSafeLocalizedString("PlaybackDevice");
            CloseOptions.Text = LanguageUtils.GetSafeLocalizedString("OK");
            CancelOptions.Text = LanguageUtils.GetSafeLocalizedString("Cancel");
            lblRequiredField.Text = LanguageUtils.GetSafeLocalizedString("RequiredField");
            btnVerify.Text = LanguageUtils.GetSafeLocalizedString("TestSettings");
            btnCalranexPCA.Text = LanguageUtils.GetSafeLocalizedString("CalranexPCA");

            this.AccessibleName = LanguageUtils.GetSafeLocalizedString("AccountSettings");
            this.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("AccountSettings");
            VoiceMailTypeComboBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("VoiceMailServerType");
            VoiceMailTypeComboBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("VoiceMailServerType");
            UserNameTxtBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("Username");
            UserNameTxtBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("Username");
            PasswordTxtBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("Password");
            PasswordTxtBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("Password");
            ServerNameTxtBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("VoicemailServerName");
            ServerNameTxtBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("VoicemailServerName");
            PhoneNumberTxtBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("PhoneNumber");
            PhoneNumberTxtBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("PhoneNumber");
            RecordDeviceComboBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("RecordDevice");
            RecordDeviceComboBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("RecordDevice");
            PlaybackDeviceComboBox.AccessibleName = LanguageUtils.GetSafeLocalizedString("PlaybackDevice");
            PlaybackDeviceComboBox.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("PlaybackDevice");
            CloseOptions.AccessibleName = LanguageUtils.GetSafeLocalizedString("OK");
            CloseOptions.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("OK");
            CancelOptions.AccessibleName = LanguageUtils.GetSafeLocalizedString("Cancel");
            CancelOptions.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("Cancel");
            btnVerify.AccessibleName = LanguageUtils.GetSafeLocalizedString("Verify");
            btnVerify.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("Verify");
            btnCalranexPCA.AccessibleName = LanguageUtils.GetSafeLocalizedString("CalranexPCA");
            btnCalranexPCA.AccessibleDescription = LanguageUtils.GetSafeLocalizedString("CalranexPCA");

            // Right-to-left languages mirror the form, and the button panel is set to
            // right-to-left as well.
            if (LanguageUtils.IsCurrentLanguageRightToLeft())
            {
                this.RightToLeft = System.Windows.Forms.RightToLeft.Yes;
                this.RightToLeftLayout = true;
                tableLayoutPanel2.RightToLeft = RightToLeft.Yes;
            }
        }

        /// <summary>
        /// Tests the current fields without keeping them: checks run in order (phone pattern, need
        /// for a server, credentials, SSO name, host), then the fields are copied into the server,
        /// tested on a worker while a modal wait window shows, and the server's previous values are
        /// restored.
        /// </summary>
        private void btnVerify_Click(object sender, EventArgs e)
        {
            ServerInfo serverInfo = (ServerInfo)VoiceMailTypeComboBox.SelectedItem;

            // Called before the checks, so for a changed type a test-only server is built even
            // when a check then stops the test.
            BaseServer server = GetServerBy(serverInfo.Type);
            if (MAPIHelper.PhoneNumberPatternMatching(PhoneNumberTxtBox.Text))
            {
                if (serverInfo.NeedServer == false)
                {
                    return;
                }

                // Validate Username and Password against Server
                if (RequiresUsernameAndPassword())
                {
                    if (string.IsNullOrEmpty(UserNameTxtBox.Text) || string.IsNullOrEmpty(PasswordTxtBox.Text))
                    {
                        RequiredFieldsMissingDialog();
                        return;
                    }
                }

                // With SSO an empty name gets its own error text instead of the generic
                // missing-fields one.
                if (string.IsNullOrEmpty(ServerNameTxtBox.Text) && server.IsSSOEnable())
                {
                    LanguageUtils.ShowLocalized("RequiredVoicemailServerNameMissing", MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Validate HostName against Server
                if (string.IsNullOrEmpty(ServerNameTxtBox.Text))
                {
                    RequiredFieldsMissingDialog();
                    return;
                }

                if (server == null)
                {
                    logger.Error("Server for account {0} is null", m_accountInfo.DisplayName);
                    return;
                }
            
                // With SSO the host is taken from the SIB server and shown in the name box.
                if (server.IsSSOEnable())
                {
                    server.HostName = server.SIBServer;
                    ServerNameTxtBox.Text = server.HostName;
                }
                // Save the server's current info 
                string saveUserName = server.UserName;
                string savePassword = server.Password;
                string savePhoneNumber = server.PhoneNumber;
                string saveHostName = server.HostName;
                string saveAudioDevicePlayback = server.AudioDevicePlayback;
                string saveAudioDeviceRecord = server.AudioDeviceRecord;

                // Put the Dialog's current info into the server
                SetAccountSettingsInServer(server);
                // Reset first so a stale None from an earlier test cannot pass as success.
                serverError = ServerError.Other;

                // Starts the test on a worker; ValidateExecute fills serverError and ValidateDone
                // updates the wait window.
                AsynchServerBased.CreateAndStart(server, ValidateExecute, ValidateDone, null);

                // ShowDialog blocks until the user closes the wait window, whose button reads
                // Cancel and then OK.
                using (pleaseWait = new ProcessingWindow())
                {
                    pleaseWait.SetTextToDisplay(LanguageUtils.GetSafeLocalizedString("TestingAccountSettingsInProcess"));
                    pleaseWait.SetButtonText(LanguageUtils.GetSafeLocalizedString("Cancel"));
                    pleaseWait.ShowDialog(this);
                }
                // The status label shows the server's State after the test.
                SetServerStatusText(server);

                // Restores the snapshot so a test leaves the server with its previous values; when
                // the type matched this is the account's live server.
                server.UserName = saveUserName;
                server.Password = savePassword;
                server.PhoneNumber = savePhoneNumber;
                server.HostName = saveHostName;
                server.AudioDevicePlayback = saveAudioDevicePlayback;
                server.AudioDeviceRecord = saveAudioDeviceRecord;
            }
            else
            {
                logger.Debug(MAPIHelper.InvalidExtensionMessage);
                LanguageUtils.ShowLocalized("InvalidExtension", MessageBoxButtons.OK);
            }
        }

        /// <summary>
        /// Runs on the worker and only stores the result for ValidateDone.
        /// </summary>
        void ValidateExecute(AsynchBase asynch)
        {
            AsynchServerBased asynchBase = asynch as AsynchServerBased;
            if (asynchBase != null)
            {
                serverError = asynchBase.Server.TestAccountSettings();
            }
        }

        /// <summary>
        /// On Unauthorized the failed host, user and password are kept for saveOptions. A type that
        /// needs no username and password gets the SSO token message and returns early after
        /// turning the button to OK. Other errors show their localized text; success changes the
        /// wait text. In every case the button becomes OK and the progress bar is hidden.
        /// </summary>
        void ValidateDone(AsynchBase asynch, Exception exception)
        {
            if (serverError != ServerError.None)
            {
                if (serverError == ServerError.Unauthorized)
                {
                    AsynchServerBased asynchBase = asynch as AsynchServerBased;
                    BaseServer server = asynchBase.Server;
                    m_failedHost = server.HostName;
                    m_failedUserName = server.UserName;
                    m_failedPassword = server.Password;
                    if (!server.RequiresUsernameAndPassword())
                    {
                        LanguageUtils.ShowLocalized("InvalidSSOToken", MessageBoxButtons.OK);
                        pleaseWait.SetButtonText(LanguageUtils.GetSafeLocalizedString("OK"));
                        pleaseWait.HideProgressBar(true);
                        return;

                    }
                }
                LanguageUtils.Show(ServerErrorUtils.GetLocalizedServerErrorString(serverError), MessageBoxButtons.OK);
            }
            else
            {
                pleaseWait.SetTextToDisplay(LanguageUtils.GetSafeLocalizedString("AccountSettingAreValid"));
            }

            pleaseWait.SetButtonText(LanguageUtils.GetSafeLocalizedString("OK"));
            pleaseWait.HideProgressBar(true);
        }

        /// <summary>
        /// A null server shows unknown; a state not in the switch leaves the label empty.
        /// </summary>
        private void SetServerStatusText(BaseServer server)
        {
            string state = "";

            if (server == null)
            {
                state = LanguageUtils.GetSafeLocalizedString("ServerStatus_Unknown");
            }
            else
            {
                switch (server.State)
                {
                    case ServerState.Connected:
                        state = LanguageUtils.GetSafeLocalizedString("ServerStatus_Connected");
                        break;

                    case ServerState.NotConnected:
                        state = LanguageUtils.GetSafeLocalizedString("ServerStatus_NotConnected");
                        break;

                    case ServerState.NotAuthenticated:
                        state = LanguageUtils.GetSafeLocalizedString("ServerStatus_NotAuthenticated");
                        break;

                    case ServerState.NotApplicable:
                        state = LanguageUtils.GetSafeLocalizedString("ServerStatus_NotApplicable");
                        break;
                }
            }
            lblServerStatusText.Text = state;
        }

        /// <summary>
        /// Builds the PCA address by putting the server name into the localized format, then makes
        /// sure an IPv6 literal is in brackets: text with '[' but no ']' gets the closing bracket
        /// inserted before the character in front of "ciscopca", and text with ':' but no '[' gets
        /// an opening one after "//" and, when no ']' is present either, a closing one too. The
        /// address is opened with Process.Start, and failures are only logged.
        /// </summary>
        private void btnCalranexPCA_Click(object sender, EventArgs e)
        {
            string CPCA = string.Format(CultureInfo.InvariantCulture, LanguageUtils.GetSafeLocalizedString("CalranexPCAURL"), this.ServerNameTxtBox.Text);
            string CPCAIpv6 = null;
            // Positions of "//" and of "ciscopca" within the formatted address mark the text that
            // is checked for brackets and colons.
            int protocolPosition = CPCA.IndexOf("//");
            int position = CPCA.IndexOf("ciscopca");
            string serverString = CPCA.Substring(protocolPosition + 2, position - 8);
            logger.Debug("The substring is::::" + serverString);
            if (serverString.IndexOf("[") != -1)
            {
                if (serverString.IndexOf("]") != -1)
                {
                    CPCAIpv6 = CPCA;
                    logger.Debug("The URL is::::" + CPCAIpv6);
                }
                else
                {
                    CPCAIpv6 = CPCA.Insert(position - 1, "]");
                }
            }
            else
            {
                if (serverString.IndexOf(":") != -1)
                {

                    // i is the first slash, so i + 2 is just past "//" in an address with a
                    // scheme.
                    int i = CPCA.IndexOf("/");
                    if (serverString.IndexOf("]") != -1)
                    {
                        CPCAIpv6 = CPCA.Insert(i + 2, "[");
                    }
                    else
                    {
                        CPCA = CPCA.Insert(i + 2, "[");
                        // Found again because inserting '[' moved "ciscopca" one character to the
                        // right.
                        position = CPCA.IndexOf("ciscopca");
                        CPCAIpv6 = CPCA.Insert(position - 1, "]");
                    }
                    logger.Debug("The URL is::::" + CPCAIpv6);
                }
                else
                {
                    CPCAIpv6 = CPCA;
                    logger.Debug("The URL is::::" + CPCAIpv6);
                }
            }
            try
            {
                System.Diagnostics.Process.Start(CPCAIpv6);
            }
            catch (Exception ex)
            {
                logger.WarnException("An exception was raised while starting the CPCA", ex);
            }
        }

        /// <summary>
        /// Keeps the PCA button enabled only while a server name is present.
        /// </summary>
        private void ServerNameTxtBox_TextChanged(object sender, EventArgs e)
        {

            if (String.IsNullOrEmpty(ServerNameTxtBox.Text))
            {
                btnCalranexPCA.Enabled = false;
            }
            else
            {
                btnCalranexPCA.Enabled = true;
            }

        }

        private void lblVoiceMailType_Click(object sender, EventArgs e)
        {

        }

        /// <summary>
        /// The borderless read-only name box takes the form's background so it reads as a label.
        /// </summary>
        private void Options_Load(object sender, EventArgs e)
        {
            textEmailAccountName.BackColor = this.BackColor;
        }

        private void RequiredFieldsMissingDialog()
        {
            LanguageUtils.ShowLocalized("RequiredFieldsMissing", MessageBoxButtons.OK, MessageBoxIcon.Error);
        }

        /// <summary>
        /// Goes through GetServerBy, which gives a test-only server when the selected type differs.
        /// </summary>
        void SetUsernameAndPasswordRequirements()
        {
            // Reads the requirement from a server of the selected type, then shows or hides the
            // credential fields to match.
            ServerInfo serverInfo = (ServerInfo)VoiceMailTypeComboBox.SelectedItem;
            BaseServer server = GetServerBy(serverInfo.Type);
            SetUsernameAndPasswordRequirements(server.RequiresUsernameAndPassword());
        }

        /// <summary>
        /// Hides or shows both credential boxes, their labels and the required-field note together.
        /// </summary>
        void SetUsernameAndPasswordRequirements(bool bRequired)
        {
            UserNameTxtBox.Visible = bRequired;
            PasswordTxtBox.Visible = bRequired;

            lblPassword.Visible = bRequired;
            lblUserName.Visible = bRequired;
            lblRequiredField.Visible = bRequired;
        }

        /// <summary>
        /// Same as above: a test-only server answers when the selected type differs.
        /// </summary>
        bool RequiresUsernameAndPassword()
        {
            // A type with nothing selected fails at the cast's Type access, so a type must be
            // chosen first.
            ServerInfo serverInfo = (ServerInfo)VoiceMailTypeComboBox.SelectedItem;
            BaseServer server = GetServerBy(serverInfo.Type);

            return server.RequiresUsernameAndPassword();
        }
    }
}
