/*
 * Shows and edits the add-in's options: voice-server accounts in a list with add, edit, remove and
 * set-as-default buttons, a debug logging switch, a language picked from the installed cultures,
 * and a hot key captured from key presses. The constructor restores the saved hot key from the
 * per-user registry and builds the key rule lists. InitializeUI fills the list and languages when
 * the server collection exists, and the Load methods copy current settings into the controls. Each
 * user change raises OnModifiedEvent. SaveOptions then writes debug, language and hot key settings
 * and warns once when a restart is needed. The key handlers and Redraw share _hotkey and
 * _modifiers, and LoadLanguageOptions passes m_OriginalLanguage to SaveLanguageOptions.
 */
using System;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Drawing;
using System.Data;
using System.Windows.Forms;

using System.Collections;
using System.Threading;

using VMOLibrary.Servers;
using VMOLibrary.Logger;
using VMOLibrary.Constants;
using VMOLibrary.Utils;

using System.Globalization;
using System.Collections.Generic;
using Microsoft.Win32;


namespace VMOAddIn
{
    /// <summary>
    /// Summary description for OptionsControl.
    /// </summary>
    public class OptionsControl : System.Windows.Forms.UserControl
    {
        #region Constants

        /// <summary>
        /// Fallback combo entry used when no culture passes the installed check. It is display
        /// text, not a culture name, so SaveLanguageOptions stores something only if some culture's
        /// NativeName equals it exactly.
        /// </summary>
        private const string DEFAULT_LANGUAGE = "English (United States)";

        #endregion Constants

        #region Private Members

        /// <summary>
        /// InitializeUI and InitializeListView wrap their work in LogMethod scopes on this logger,
        /// and each account added to the list is logged at Info level.
        /// </summary>
        private NLoggerEndPoint logger = NLogger.GetLoggerModule("OptionsControl");
        #endregion Private Members

        #region UI elements
        /// <summary> 
        /// Required designer variable.
        /// </summary>
        private System.ComponentModel.IContainer components;
        private System.Windows.Forms.Label lblLanguage;
        private System.Windows.Forms.ComboBox languagesComboBox;

        private System.Windows.Forms.TableLayoutPanel tblDebuggerLayout;
        private System.Windows.Forms.Button CloseOptions;
        private System.Windows.Forms.Button CancelOptions;
        private System.Windows.Forms.TableLayoutPanel tableButtons;
        private System.Windows.Forms.Button btnAdd;
        private System.Windows.Forms.TableLayoutPanel tableLanguage;
        private System.Windows.Forms.TableLayoutPanel tableButtonSetAsDefault;
        private System.Windows.Forms.Button btnRemove;
        private System.Windows.Forms.TableLayoutPanel tableOptionsLayout;
        private System.Windows.Forms.Panel panelList;
        private TableLayoutPanel tableLayoutHotKey;
        private Label lblVoiceMailHotKey;
        /// <summary>
        /// Typed characters never reach this box. Its text is written only by Redraw, ResetHotkey
        /// and the constructor, and SaveVoiceMailHotKeyOptions stores it verbatim after trimming.
        /// </summary>
        private TextBox txtHotKey;
        private FlowLayoutPanel flowButtons;

        #endregion UI elements

        #region AddinModule

        /// <summary>
        /// Assigned through Module, which ignores null. While it is null, the play/record check
        /// before editing an account is skipped.
        /// </summary>
        private AddinModule m_module;

        #endregion AddinModule

        #region OnModifiedEvent
        /// <summary>
        /// Raised by ModifiedFormNotification with the original sender and arguments whenever the
        /// user changes a setting, so the containing dialog can react.
        /// </summary>
        public event EventHandler<EventArgs> OnModifiedEvent;
        #endregion OnModifiedEvent

        #region UI Controls
        private System.Windows.Forms.ListView listView;
        private System.Windows.Forms.ColumnHeader columnHeader1;
        private System.Windows.Forms.ColumnHeader columnHeader2;
        private System.Windows.Forms.Button btnEditAccount;
        /// <summary>
        /// The checked state maps to two log levels: checked means Debug, unchecked means Error
        /// (see SaveDebugOptions and LoadDebugOptions).
        /// </summary>
        private System.Windows.Forms.CheckBox EnableDebugger;
        private System.Windows.Forms.GroupBox grpDiagnostics;
        private System.Windows.Forms.Button btnSetAsDefault;

        #endregion

        #region private fields - some showing UI components

        /// <summary>
        /// The ContextMenu override returns this empty menu and also hands it to the base setter.
        /// The control therefore always carries this menu, and no caller can replace it.
        /// </summary>
        private ContextMenu dummy = new ContextMenu();
        /// <summary>
        /// Culture name stored in the registry when the options were loaded. An empty value means
        /// no earlier choice, and a first choice then never asks for a restart.
        /// </summary>
        private string m_OriginalLanguage = string.Empty;

        /// <summary>
        /// Key code part of the hot key being edited; Keys.None means no key.
        /// </summary>
        private Keys _hotkey;
        /// <summary>
        /// Modifier bits (Shift, Control, Alt) that go with _hotkey. Redraw may replace them when a
        /// key needs a stronger modifier.
        /// </summary>
        private Keys _modifiers;

        #endregion private fields

        #region private fields - some non UI

        /// <summary>
        /// Key codes, boxed as int, that may not be hot keys with no modifier or with Shift alone.
        /// Redraw gives a bare press Control+Alt and refuses these keys with plain Shift.
        /// </summary>
        private ArrayList needNonShiftModifier;
        /// <summary>
        /// Digits D0 to D9, for which Control+Alt is refused. A bare press of one of them gets
        /// Shift+Alt instead.
        /// </summary>
        private ArrayList needNonAltGrModifier;
        /// <summary>
        /// Set by the language and hot key save methods when a stored value changed. SaveOptions
        /// reads it and clears it as it shows the restart warning.
        /// </summary>
        public bool bOutlookRestart = false;

        #endregion private fields - some non UI

        #region OptionsControl

        /// <summary>
        /// Builds the designer controls and restores the saved hot key. It then creates and fills
        /// the two key rule lists, which Redraw reads on later key presses.
        /// </summary>
        public OptionsControl()
        {
            InitializeComponent();

            listView.BringToFront();

            // The constructor, SaveVoiceMailHotKeyOptions and GetHotKeyFromRegistry share the same
            // key path and value name, so a change to one must be made in all three.
            RegistryKey rKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\VoiceMailHotKey");
            // The display text and the _hotkey and _modifiers behind it are restored, so a key
            // released in the box (the Tab that moved there) does not blank it. CreateSubKey
            // creates the key if it is missing, so a first run shows an empty box.
            txtHotKey.Text = (string)rKey.GetValue("VoiceMailHotKey", "");
            rKey.Close();
            // With no stored text, _hotkey and _modifiers stay Keys.None.
            if (txtHotKey.Text.Length > 0)
            {
                // KeysConverter parses the invariant text form. For example, "Ctrl+Alt+A" gives
                // Control|Alt|A, and the two masks split that into Control|Alt and A.
                Keys restored = (Keys)new KeysConverter().ConvertFromInvariantString(txtHotKey.Text);
                _modifiers = restored & Keys.Modifiers;
                _hotkey = restored & Keys.KeyCode;
            }
          
          
           
            needNonShiftModifier = new ArrayList();
            needNonAltGrModifier = new ArrayList();

            // Must run after both lists are created, because it only adds to them.
            PopulateModifierLists();
        }
        #endregion OptionsControl

        #region InitializeUIElementsOptionsControl

        /// <summary>
        /// Called before the page is shown. If the server collection singleton does not exist yet,
        /// the list and language combo stay empty. The steps run in order: fill the list, fill the
        /// languages, apply localized text, then set the button states.
        /// </summary>
        internal void InitializeUI()
        {
            using (logger.LogMethod())
            {

                if (null != Servers.SafeInstance)
                {
                    //initialize server list view
                    InitializeListView(true);

                    //initialize languages
                    InitializeInstalledLanguages();

                    LocalizeUI();

                    UpdateButtons();
                }

                    
            }
        }
        #endregion InitializeUIElementsOptionsControl

        #region UpdateButtons
        /// <summary>
        /// Recomputes the enabled state of the account buttons from the current selection. Edit and
        /// Remove need only a selection. Set As Default also needs the selected server to be other
        /// than the default and able to record, unless no server can record. For example, with two
        /// accounts and neither able to record, the recording list is empty, so the non-default
        /// account can still be made default.
        /// </summary>
        private void UpdateButtons()
        {
            bool anyEmailAccountSelected = listView.SelectedIndices.Count != 0;
            bool isDefaultServer = false;
            bool selectedServerRecorderCapable = false;
            
            if (anyEmailAccountSelected)
            {
                // Tag holds the BaseServer stored by InitializeListView. A missing or different
                // tag leaves both flags false, which keeps Set As Default disabled.
                VMOLibrary.Servers.BaseServer selServer = listView.SelectedItems[0].Tag as VMOLibrary.Servers.BaseServer;
                if (selServer != null)
                {
                    // Compares the selection by reference with the default server of the singleton
                    // collection.
                    isDefaultServer = (VMOLibrary.Servers.Servers.Instance.Default() == selServer);
                    selectedServerRecorderCapable = selServer.SupportsRecording();
                }
            }

            if (!selectedServerRecorderCapable)
            {
                IList<VMOLibrary.Servers.BaseServer> recServerList = VMOLibrary.Servers.Servers.Instance.ServerListThatSupportsRecording();
                if (recServerList.Count == 0)
                {
                    selectedServerRecorderCapable = true;
                }
            }
            btnSetAsDefault.Enabled = (anyEmailAccountSelected && !isDefaultServer && selectedServerRecorderCapable);
            btnEditAccount.Enabled = (anyEmailAccountSelected);
            btnRemove.Enabled = anyEmailAccountSelected;
            // Invalidating forces a repaint after the Enabled changes. Add is repainted even
            // though its state is not changed here.
            btnAdd.Invalidate();
            btnRemove.Invalidate();
            btnEditAccount.Invalidate();
            btnSetAsDefault.Invalidate();
        }
        #endregion UpdateButtons

        #region Module

        /// <summary>
        /// Gets or sets the module.
        /// </summary>
        /// <value>The module.</value>
        public AddinModule Module
        {
            get { return m_module; }
            // Once a module is set it cannot be cleared, because null values are dropped.
            set { if (value != null) { m_module = value; } }
        }

        #endregion Module

        #region IsAudioPlayingOrRecording

        /// <summary>
        /// Determines whether [is audio playing or recording].
        /// </summary>
        /// <returns>
        ///   <c>true</c> if [is audio playing or recording]; otherwise, <c>false</c>.
        /// </returns>
        private bool IsAudioPlayingOrRecording()
        {
            // Without a module this reports false, so editing is never blocked.
            bool isPlayingOrRecording = false;
            if (null != m_module)
            {
                isPlayingOrRecording = m_module.FindMessagesPlayingOrRecording();
            }
            return isPlayingOrRecording;
        }

        #endregion IsAudioPlayingOrRecording

        #region Saving Options

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            // Only the designer's component container is disposed here. The logger and the context
            // menu field are left alone.
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }

        #region Designer Generated Code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnSetAsDefault = new System.Windows.Forms.Button();
            this.grpDiagnostics = new System.Windows.Forms.GroupBox();
            this.tblDebuggerLayout = new System.Windows.Forms.TableLayoutPanel();
            this.EnableDebugger = new System.Windows.Forms.CheckBox();
            this.btnEditAccount = new System.Windows.Forms.Button();
            this.columnHeader2 = new System.Windows.Forms.ColumnHeader();
            this.columnHeader1 = new System.Windows.Forms.ColumnHeader();
            this.lblLanguage = new System.Windows.Forms.Label();
            this.languagesComboBox = new System.Windows.Forms.ComboBox();
            this.tableButtons = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutHotKey = new System.Windows.Forms.TableLayoutPanel();
            this.lblVoiceMailHotKey = new System.Windows.Forms.Label();
            this.txtHotKey = new System.Windows.Forms.TextBox();
            this.tableLanguage = new System.Windows.Forms.TableLayoutPanel();
            this.flowButtons = new System.Windows.Forms.FlowLayoutPanel();
            this.btnAdd = new System.Windows.Forms.Button();
            this.btnRemove = new System.Windows.Forms.Button();
            this.CloseOptions = new System.Windows.Forms.Button();
            this.CancelOptions = new System.Windows.Forms.Button();
            this.tableButtonSetAsDefault = new System.Windows.Forms.TableLayoutPanel();
            this.tableOptionsLayout = new System.Windows.Forms.TableLayoutPanel();
            this.panelList = new System.Windows.Forms.Panel();
            this.listView = new System.Windows.Forms.ListView();
            this.grpDiagnostics.SuspendLayout();
            this.tblDebuggerLayout.SuspendLayout();
            this.tableButtons.SuspendLayout();
            this.tableLayoutHotKey.SuspendLayout();
            this.tableLanguage.SuspendLayout();
            this.flowButtons.SuspendLayout();
            this.tableOptionsLayout.SuspendLayout();
            this.panelList.SuspendLayout();
            this.SuspendLayout();
            // 
            // btnSetAsDefault
            // 
            this.btnSetAsDefault.AccessibleDescription = "Set Accout As Default";
            this.btnSetAsDefault.AccessibleName = "Set As Default";
            this.btnSetAsDefault.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnSetAsDefault.AutoSize = true;
            this.btnSetAsDefault.Location = new System.Drawing.Point(201, 3);
            this.btnSetAsDefault.Name = "btnSetAsDefault";
            this.btnSetAsDefault.Size = new System.Drawing.Size(85, 23);
            this.btnSetAsDefault.TabIndex = 2;
            this.btnSetAsDefault.Text = "Set As Default";
            this.btnSetAsDefault.UseVisualStyleBackColor = true;
            this.btnSetAsDefault.Click += new System.EventHandler(this.btnSetAsDefault_Click);
            // 
            // grpDiagnostics
            // 
            this.grpDiagnostics.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.grpDiagnostics.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.grpDiagnostics.Controls.Add(this.tblDebuggerLayout);
            this.grpDiagnostics.Location = new System.Drawing.Point(0, 35);
            this.grpDiagnostics.Margin = new System.Windows.Forms.Padding(0);
            this.grpDiagnostics.Name = "grpDiagnostics";
            this.grpDiagnostics.Size = new System.Drawing.Size(329, 45);
            this.grpDiagnostics.TabIndex = 2;
            this.grpDiagnostics.TabStop = false;
            this.grpDiagnostics.Text = "Diagnostics";
            // 
            // tblDebuggerLayout
            // 
            this.tblDebuggerLayout.AutoSize = true;
            this.tblDebuggerLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tblDebuggerLayout.ColumnCount = 1;
            this.tblDebuggerLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblDebuggerLayout.Controls.Add(this.EnableDebugger, 0, 0);
            this.tblDebuggerLayout.Location = new System.Drawing.Point(6, 17);
            this.tblDebuggerLayout.Margin = new System.Windows.Forms.Padding(0);
            this.tblDebuggerLayout.Name = "tblDebuggerLayout";
            this.tblDebuggerLayout.RowCount = 1;
            this.tblDebuggerLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 50F));
            this.tblDebuggerLayout.Size = new System.Drawing.Size(115, 23);
            this.tblDebuggerLayout.TabIndex = 0;
            // 
            // EnableDebugger
            // 
            this.EnableDebugger.AccessibleDescription = "Enable Debugging";
            this.EnableDebugger.AccessibleName = "Enable Debugging";
            this.EnableDebugger.AccessibleRole = System.Windows.Forms.AccessibleRole.CheckButton;
            this.EnableDebugger.AutoSize = true;
            this.EnableDebugger.Dock = System.Windows.Forms.DockStyle.Fill;
            this.EnableDebugger.ImageAlign = System.Drawing.ContentAlignment.TopCenter;
            this.EnableDebugger.Location = new System.Drawing.Point(3, 3);
            this.EnableDebugger.Name = "EnableDebugger";
            this.EnableDebugger.Size = new System.Drawing.Size(109, 17);
            this.EnableDebugger.TabIndex = 0;
            this.EnableDebugger.Text = "Enable Debugger";
            this.EnableDebugger.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
            this.EnableDebugger.UseVisualStyleBackColor = true;
            this.EnableDebugger.CheckedChanged += new System.EventHandler(this.EnableDebugger_CheckedChanged);
            // 
            // btnEditAccount
            // 
            this.btnEditAccount.AccessibleDescription = "Edit Account Settings";
            this.btnEditAccount.AccessibleName = "Edit";
            this.btnEditAccount.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnEditAccount.AutoSize = true;
            this.btnEditAccount.Location = new System.Drawing.Point(69, 3);
            this.btnEditAccount.Name = "btnEditAccount";
            this.btnEditAccount.Size = new System.Drawing.Size(60, 23);
            this.btnEditAccount.TabIndex = 1;
            this.btnEditAccount.Text = "Edit";
            this.btnEditAccount.UseVisualStyleBackColor = true;
            this.btnEditAccount.Click += new System.EventHandler(this.btnEditAccount_Click);
            // 
            // columnHeader2
            // 
            this.columnHeader2.Text = "Server Type";
            this.columnHeader2.Width = 165;
            // 
            // columnHeader1
            // 
            this.columnHeader1.Text = "Account";
            this.columnHeader1.Width = 154;
            // 
            // lblLanguage
            // 
            this.lblLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblLanguage.AutoSize = true;
            this.lblLanguage.Location = new System.Drawing.Point(8, 9);
            this.lblLanguage.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
            this.lblLanguage.Name = "lblLanguage";
            this.lblLanguage.Size = new System.Drawing.Size(55, 13);
            this.lblLanguage.TabIndex = 12;
            this.lblLanguage.Text = "Language";
            this.lblLanguage.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // languagesComboBox
            // 
            this.languagesComboBox.AccessibleDescription = "Select Installed Language";
            this.languagesComboBox.AccessibleName = "Language";
            this.languagesComboBox.AccessibleRole = System.Windows.Forms.AccessibleRole.DropList;
            this.languagesComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.languagesComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.languagesComboBox.Location = new System.Drawing.Point(66, 5);
            this.languagesComboBox.Margin = new System.Windows.Forms.Padding(0);
            this.languagesComboBox.MaxDropDownItems = 20;
            this.languagesComboBox.Name = "languagesComboBox";
            this.languagesComboBox.Size = new System.Drawing.Size(257, 21);
            this.languagesComboBox.TabIndex = 0;
            this.languagesComboBox.SelectedIndexChanged += new System.EventHandler(this.languagesComboBox_SelectedIndexChanged);
            // 
            // tableButtons
            // 
            this.tableButtons.AutoSize = true;
            this.tableButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableButtons.ColumnCount = 1;
            this.tableButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableButtons.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableButtons.Controls.Add(this.tableLayoutHotKey, 0, 4);
            this.tableButtons.Controls.Add(this.tableLanguage, 0, 5);
            this.tableButtons.Controls.Add(this.grpDiagnostics, 0, 3);
            this.tableButtons.Controls.Add(this.flowButtons, 0, 0);
            this.tableButtons.Dock = System.Windows.Forms.DockStyle.Top;
            this.tableButtons.Location = new System.Drawing.Point(3, 202);
            this.tableButtons.Name = "tableButtons";
            this.tableButtons.RowCount = 6;
            this.tableButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableButtons.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableButtons.Size = new System.Drawing.Size(323, 154);
            this.tableButtons.TabIndex = 1;
            // 
            // tableLayoutHotKey
            // 
            this.tableLayoutHotKey.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutHotKey.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutHotKey.ColumnCount = 2;
            this.tableLayoutHotKey.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutHotKey.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutHotKey.Controls.Add(this.lblVoiceMailHotKey, 0, 0);
            this.tableLayoutHotKey.Controls.Add(this.txtHotKey, 1, 0);
            this.tableLayoutHotKey.Location = new System.Drawing.Point(3, 83);
            this.tableLayoutHotKey.Name = "tableLayoutHotKey";
            this.tableLayoutHotKey.RowCount = 1;
            this.tableLayoutHotKey.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutHotKey.Size = new System.Drawing.Size(323, 31);
            this.tableLayoutHotKey.TabIndex = 14;
            // 
            // lblVoiceMailHotKey
            // 
            this.lblVoiceMailHotKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.lblVoiceMailHotKey.AutoSize = true;
            this.lblVoiceMailHotKey.Location = new System.Drawing.Point(8, 9);
            this.lblVoiceMailHotKey.Margin = new System.Windows.Forms.Padding(8, 3, 3, 3);
            this.lblVoiceMailHotKey.Name = "lblVoiceMailHotKey";
            this.lblVoiceMailHotKey.Size = new System.Drawing.Size(97, 13);
            this.lblVoiceMailHotKey.TabIndex = 12;
            this.lblVoiceMailHotKey.Text = "Voice Mail Hot Key";
            this.lblVoiceMailHotKey.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
            // 
            // txtHotKey
            // 
            this.txtHotKey.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.txtHotKey.Location = new System.Drawing.Point(108, 5);
            this.txtHotKey.Margin = new System.Windows.Forms.Padding(0);
            this.txtHotKey.Name = "txtHotKey";
            this.txtHotKey.Size = new System.Drawing.Size(215, 20);
            this.txtHotKey.TabIndex = 13;
            this.txtHotKey.KeyDown += new System.Windows.Forms.KeyEventHandler(this.txtHotKey_KeyDown);
            this.txtHotKey.KeyUp += new System.Windows.Forms.KeyEventHandler(this.txtHotKey_KeyUp);
            this.txtHotKey.KeyPress += new System.Windows.Forms.KeyPressEventHandler(this.txtHotKey_KeyPress);
            // 
            // tableLanguage
            // 
            this.tableLanguage.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left)
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLanguage.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLanguage.ColumnCount = 2;
            this.tableLanguage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLanguage.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLanguage.Controls.Add(this.languagesComboBox, 1, 0);
            this.tableLanguage.Controls.Add(this.lblLanguage, 0, 0);
            this.tableLanguage.Location = new System.Drawing.Point(3, 120);
            this.tableLanguage.Name = "tableLanguage";
            this.tableLanguage.RowCount = 1;
            this.tableLanguage.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLanguage.Size = new System.Drawing.Size(323, 31);
            this.tableLanguage.TabIndex = 3;
            // 
            // flowButtons
            // 
            this.flowButtons.AutoSize = true;
            this.flowButtons.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.flowButtons.Controls.Add(this.btnAdd);
            this.flowButtons.Controls.Add(this.btnEditAccount);
            this.flowButtons.Controls.Add(this.btnRemove);
            this.flowButtons.Controls.Add(this.btnSetAsDefault);
            this.flowButtons.Location = new System.Drawing.Point(3, 3);
            this.flowButtons.Name = "flowButtons";
            this.flowButtons.Size = new System.Drawing.Size(289, 29);
            this.flowButtons.TabIndex = 15;
            // 
            // btnAdd
            // 
            this.btnAdd.AutoSize = true;
            this.btnAdd.Location = new System.Drawing.Point(3, 3);
            this.btnAdd.Name = "btnAdd";
            this.btnAdd.Size = new System.Drawing.Size(60, 23);
            this.btnAdd.TabIndex = 0;
            this.btnAdd.Text = "Add";
            this.btnAdd.UseVisualStyleBackColor = true;
            this.btnAdd.Click += new System.EventHandler(this.btnAdd_Click);
            // 
            // btnRemove
            // 
            this.btnRemove.AutoSize = true;
            this.btnRemove.Location = new System.Drawing.Point(135, 3);
            this.btnRemove.Name = "btnRemove";
            this.btnRemove.Size = new System.Drawing.Size(60, 23);
            this.btnRemove.TabIndex = 3;
            this.btnRemove.Text = "Remove";
            this.btnRemove.UseVisualStyleBackColor = true;
            this.btnRemove.Click += new System.EventHandler(this.btnRemove_Click);
            // 
            // CloseOptions
            // 
            this.CloseOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseOptions.AutoSize = true;
            this.CloseOptions.Location = new System.Drawing.Point(3, 38);
            this.CloseOptions.Name = "CloseOptions";
            this.CloseOptions.Size = new System.Drawing.Size(94, 23);
            this.CloseOptions.TabIndex = 7;
            this.CloseOptions.Text = "OK";
            this.CloseOptions.UseVisualStyleBackColor = true;
            // 
            // CancelOptions
            // 
            this.CancelOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelOptions.AutoSize = true;
            this.CancelOptions.Location = new System.Drawing.Point(103, 4);
            this.CancelOptions.Name = "CancelOptions";
            this.CancelOptions.Size = new System.Drawing.Size(94, 23);
            this.CancelOptions.TabIndex = 8;
            this.CancelOptions.Text = "Cancel";
            this.CancelOptions.UseVisualStyleBackColor = true;
            // 
            // tableButtonSetAsDefault
            // 
            this.tableButtonSetAsDefault.Anchor = System.Windows.Forms.AnchorStyles.None;
            this.tableButtonSetAsDefault.AutoSize = true;
            this.tableButtonSetAsDefault.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableButtonSetAsDefault.ColumnCount = 1;
            this.tableButtonSetAsDefault.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableButtonSetAsDefault.Location = new System.Drawing.Point(-203, 246);
            this.tableButtonSetAsDefault.Name = "tableButtonSetAsDefault";
            this.tableButtonSetAsDefault.RowCount = 1;
            this.tableButtonSetAsDefault.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableButtonSetAsDefault.Size = new System.Drawing.Size(0, 0);
            this.tableButtonSetAsDefault.TabIndex = 14;
            // 
            // tableOptionsLayout
            // 
            this.tableOptionsLayout.Anchor = ((System.Windows.Forms.AnchorStyles)((((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Bottom) 
            | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.tableOptionsLayout.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableOptionsLayout.ColumnCount = 1;
            this.tableOptionsLayout.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableOptionsLayout.Controls.Add(this.tableButtons, 0, 1);
            this.tableOptionsLayout.Controls.Add(this.panelList, 0, 0);
            this.tableOptionsLayout.Location = new System.Drawing.Point(0, 3);
            this.tableOptionsLayout.Name = "tableOptionsLayout";
            this.tableOptionsLayout.RowCount = 2;
            this.tableOptionsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableOptionsLayout.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableOptionsLayout.Size = new System.Drawing.Size(329, 462);
            this.tableOptionsLayout.TabIndex = 16;
            // 
            // panelList
            // 
            this.panelList.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.panelList.Controls.Add(this.listView);
            this.panelList.Dock = System.Windows.Forms.DockStyle.Fill;
            this.panelList.Location = new System.Drawing.Point(3, 3);
            this.panelList.Name = "panelList";
            this.panelList.Size = new System.Drawing.Size(323, 193);
            this.panelList.TabIndex = 2;
            // 
            // listView
            // 
            this.listView.AccessibleDescription = "Accounts List";
            this.listView.AccessibleName = "Accounts List";
            this.listView.AccessibleRole = System.Windows.Forms.AccessibleRole.ListItem;
            this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
            this.columnHeader1,
            this.columnHeader2});
            this.listView.Dock = System.Windows.Forms.DockStyle.Fill;
            this.listView.FullRowSelect = true;
            this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.Nonclickable;
            this.listView.HideSelection = false;
            this.listView.Location = new System.Drawing.Point(0, 0);
            this.listView.MultiSelect = false;
            this.listView.Name = "listView";
            this.listView.Size = new System.Drawing.Size(323, 193);
            this.listView.TabIndex = 0;
            this.listView.UseCompatibleStateImageBehavior = false;
            this.listView.View = System.Windows.Forms.View.Details;
            this.listView.SelectedIndexChanged += new System.EventHandler(this.listView_SelectedIndexChanged);
            this.listView.DoubleClick += new System.EventHandler(this.btnEditAccount_Click);
            // 
            // OptionsControl
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.Controls.Add(this.tableOptionsLayout);
            this.Controls.Add(this.tableButtonSetAsDefault);
            this.Name = "OptionsControl";
            this.RightToLeft = System.Windows.Forms.RightToLeft.No;
            this.Size = new System.Drawing.Size(329, 465);
            this.VisibleChanged += new System.EventHandler(this.OptionsControl_VisibleChanged);
            this.grpDiagnostics.ResumeLayout(false);
            this.grpDiagnostics.PerformLayout();
            this.tblDebuggerLayout.ResumeLayout(false);
            this.tblDebuggerLayout.PerformLayout();
            this.tableButtons.ResumeLayout(false);
            this.tableButtons.PerformLayout();
            this.tableLayoutHotKey.ResumeLayout(false);
            this.tableLayoutHotKey.PerformLayout();
            this.tableLanguage.ResumeLayout(false);
            this.tableLanguage.PerformLayout();
            this.flowButtons.ResumeLayout(false);
            this.flowButtons.PerformLayout();
            this.tableOptionsLayout.ResumeLayout(false);
            this.tableOptionsLayout.PerformLayout();
            this.panelList.ResumeLayout(false);
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #region SaveDebugOptions

        /// <summary>
        /// Saves the debug, language and hot key settings, and says when Outlook must restart.
        /// </summary>
        public void SaveOptions()
        {
            // The three saves run in this order, and the restart flag is checked only after all of
            // them. The language and hot key saves can each set it.
            SaveDebugOptions();
            SaveLanguageOptions();
            SaveVoiceMailHotKeyOptions();

            // The flag is cleared before the warning, so a later save repeats the warning only if
            // the control sets the flag again.
            if (bOutlookRestart)
            {
                bOutlookRestart = false;
                LanguageUtils.ShowLocalized("RequiresRestart",
                                        MessageBoxButtons.OK,
                                        MessageBoxIcon.Warning);
            }
        }

        /// <summary>
        /// Saves the debug options set by user
        /// </summary>
        public void SaveDebugOptions()
        {
            // Both the loader logging and the NLog level follow the checkbox, so LoadDebugOptions
            // can read the level back later.
            if (EnableDebugger.Checked)
            {                
                AdxLoaderLogger.ChangeAdxLoadLogging(true);
                VMOLibrary.Logger.NLogger.ChangeLogLevel(NLog.LogLevel.Debug);
            }
            else
            {
                AdxLoaderLogger.ChangeAdxLoadLogging(false);
                VMOLibrary.Logger.NLogger.ChangeLogLevel(NLog.LogLevel.Error);
            }

            // Every save writes host and Windows versions to the log at Info level, after the new
            // level has been applied.
            OperatingSystem osVer = Environment.OSVersion;
            logger.Info("Outlook version: {0} {1}, Windows Version: {2}", OutlookInfo.FullVersion, OutlookInfo.Version.ToString(), osVer.VersionString);
        }
        #endregion SaveDebugOptions

        #region SaveLanguageOptions

        /// <summary>
        /// Saves the language options set by user
        /// </summary>
        public void SaveLanguageOptions()
        {
            // The combo holds native names, so the chosen text is mapped back by scanning all
            // cultures for an equal NativeName. The first match's Name, such as "de-DE" for
            // "Deutsch (Deutschland)", is written to the registry. A null selection or no match
            // writes nothing and leaves the restart flag unchanged.
            CultureInfo[] allCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);

            string userSelection = languagesComboBox.SelectedItem as string;
            foreach (CultureInfo culture in allCultures)
            {
                if (userSelection == culture.NativeName)
                {
                    LanguageUtils.SetSelectedLanguageInRegistry(culture.Name);
                    // A restart is asked for only when an earlier language existed and differs
                    // from the new one, so a first choice never triggers a restart.
                    if ((culture.Name != m_OriginalLanguage) && (m_OriginalLanguage.Trim() != string.Empty))
                    {
                        bOutlookRestart = true;
                    }
                    break;
                }
            }
            return;
        }
        #endregion SaveLanguageOptions

        #endregion Saving Options

        #region Loading Options

        #region LoadDebugOptions

        /// <summary>
        /// Loads the debug options
        /// </summary>
        public void LoadDebugOptions()
        {
            // Log levels other than Error and Debug leave the checkbox as it was.
            if (NLog.LogLevel.Error == NLogger.CurrentLogLevel)
            {
                EnableDebugger.Checked = false;
            }
            else if (NLog.LogLevel.Debug == NLogger.CurrentLogLevel)
            {
                EnableDebugger.Checked = true;
            }
        }
        #endregion LoadDebugOptions

        #region LoadLanguageOptions

        /// <summary>
        /// Loads the language options
        /// </summary>
        public void LoadLanguageOptions()
        {
            // The stored value is kept for SaveLanguageOptions. Each SelectedItem assignment below
            // that changes the selection raises SelectedIndexChanged, which reports a modification
            // to the host.
            m_OriginalLanguage = VMOLibrary.Utils.LanguageUtils.GetSelectedLanguageFromRegistry();

            if (string.IsNullOrEmpty(m_OriginalLanguage))
            {
                languagesComboBox.SelectedItem = Thread.CurrentThread.CurrentUICulture.NativeName;
            }
            else
            {
                // Show native names in the languages combo box, but when asking Windows for setup info, the
                // native name is no good, we need to provide the text name.
                CultureInfo[] allCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);
                foreach (CultureInfo culture in allCultures)
                {
                    // The registry holds a culture Name, for example "fr-FR", and the combo is set
                    // to that culture's native name. If no culture has that name, the selection
                    // made by InitializeInstalledLanguages stays.
                    if (m_OriginalLanguage == culture.Name)
                    {
                        // Set the languages combo box to initially show this language's native name
                        languagesComboBox.SelectedItem = culture.NativeName;
                        break;
                    }
                }
            }
            return;
        }
        #endregion LoadLanguageOptions

        #endregion Loading Options

        #region Initialize List Views

        #region InitializeListView

        /// <summary>
        /// Rebuilds the list from the server collection. With true, it only marks the current
        /// default. With false, it marks the first server that supports recording and forces it as
        /// default. If none can record, it marks the current default, or the first item when there
        /// is no default, and forces that. For example, with A (no recording) and B (recording),
        /// false makes B the default. The old selection is then restored and the items are sorted.
        /// </summary>
        private void InitializeListView(bool bUseCurrentDefaultServer)
        {
            using (logger.LogMethod())
            {
                Dictionary<string, VMOLibrary.Utils.AccountInfo> acctMap = VMOLibrary.Utils.AccountUtil.AccountInfoMap; //have to do this to make sure dictionary is populated
                VMOLibrary.Servers.BaseServer defServer = VMOLibrary.Servers.Servers.Instance.Default(); //get the default server

                // save currently selected list item
                VMOLibrary.Servers.BaseServer possibleDefaultServer = null;
                // The selection is remembered by its AccountData reference, because Items.Clear
                // discards the old ListViewItem objects.
                VMOLibrary.Utils.AccountDataWrapper selectedData = null;

                if (listView.SelectedItems.Count > 0)
                {
                    VMOLibrary.Servers.BaseServer curSelectedServer = listView.SelectedItems[0].Tag as VMOLibrary.Servers.BaseServer;
                    if (curSelectedServer != null)
                    {
                        selectedData = curSelectedServer.AccountData;
                        curSelectedServer = null;
                    }
                }
                listView.Items.Clear();

                foreach (VMOLibrary.Servers.BaseServer s in VMOLibrary.Servers.Servers.Instance.ServerList)
                {
                    ListViewItem serverLVI = new ListViewItem(s.AccountData.AccountName);
                    serverLVI.SubItems.Add(VMOLibrary.Servers.Servers.Instance.ServerInfoByType(s.Type).DisplayName);
                    // Name keeps the plain account name before a " (Default)" suffix is added to
                    // Text. The edit and set-as-default handlers look accounts up by Name.
                    serverLVI.Name = serverLVI.Text;

                    //save it while we loop through
                    serverLVI.Tag = s;

                    // mark the default account
                    if (bUseCurrentDefaultServer && s == defServer)
                    {
                        serverLVI.Text = serverLVI.Text + " (" + LanguageUtils.GetSafeLocalizedString("Default") + ")";
                    }
                    else if (!bUseCurrentDefaultServer && s.SupportsRecording() && possibleDefaultServer == null)
                    {
                        serverLVI.Text = serverLVI.Text + " (" + LanguageUtils.GetSafeLocalizedString("Default") + ")";
                        possibleDefaultServer = s;
                        VMOLibrary.Servers.Servers.Instance.SetDefaultServer(possibleDefaultServer, VMOLibrary.Servers.Servers.SetDefaultServerType.ForceDefault);
                    }

                    logger.Info("Adding {0} to the list of servers", serverLVI.Text);
                    listView.Items.Add(serverLVI);
                }

                if (!bUseCurrentDefaultServer && possibleDefaultServer == null) //default not set: use the current default or the first account, and mark it
                {
                    ListViewItem defLVI;
                    // FindItemWithText returns the first item whose text begins with the given
                    // account name. The items are still in server order here, because sorting
                    // happens later.
                    if (defServer == null) defLVI = listView.Items[0];
                    else defLVI = listView.FindItemWithText(defServer.AccountName);

                    defLVI.Text = defLVI.Text + " (" + LanguageUtils.GetSafeLocalizedString("Default") + ")";

                    possibleDefaultServer = defLVI.Tag as VMOLibrary.Servers.BaseServer;
                    VMOLibrary.Servers.Servers.Instance.SetDefaultServer(possibleDefaultServer, VMOLibrary.Servers.Servers.SetDefaultServerType.ForceDefault);
                }

                //if same account as before, make sure it's still selected in list view
                if (selectedData != null)
                {
                    // Matching uses the same AccountData reference, so an account that was removed
                    // simply ends up unselected.
                    foreach (ListViewItem lvi in listView.Items)
                    {
                        VMOLibrary.Servers.BaseServer s = lvi.Tag as VMOLibrary.Servers.BaseServer;
                        if (s != null && s.AccountData == selectedData)
                        {
                            lvi.Selected = true;
                            lvi.Focused = true;
                            break;
                        }
                    }
                }

                if (listView.Items.Count == 0 || listView.SelectedItems.Count == 0)
                {
                    btnRemove.Enabled = false;
                }
                else
                {
                    btnRemove.Enabled = true;
                }

                //sorts by account name alphabetical
                listView.Sorting = SortOrder.Ascending;
                // Sorting runs after the selection is restored. The selection stays with the item,
                // and the " (Default)" suffix does not change the account name order.
                listView.Sort();
            }
            // Runs after the logging scope closes, so the button states match the rebuilt list and
            // selection.
            UpdateButtons();
        }
        #endregion InitializeListView

        #region EditAccountButtonClickedEventHandler

        /// <summary>
        /// Also handles double clicks on the list. Editing is refused with a message while the
        /// module reports playback or recording. A modification is reported before the dialog
        /// opens, so even a cancelled edit counts as a change. After OK, the list is rebuilt with
        /// false, which may pick a new default.
        /// </summary>
        private void btnEditAccount_Click(object sender, System.EventArgs e)
        {

            //editting accounts invokes display name calls
            //which would cause an exception otherwise
            if (null != m_module)
            {
                if (IsAudioPlayingOrRecording())
                {
                    LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("OptionsEditAccountError"));
                    return;
                }
            }

            this.ModifiedFormNotification(sender, e);

            Options optionsForm = new Options();
            if (listView.SelectedItems.Count == 1)
            {
                foreach (ListViewItem lvi in listView.SelectedItems)
                {
                    // The account is looked up by the item's Name, which holds the plain account
                    // name. MultiSelect is off, so this loop runs at most once.
                    optionsForm.Account = AccountUtil.AccountInfoMap[lvi.Name];
                }

                DialogResult res = optionsForm.ShowDialog();
                if (res == DialogResult.OK)
                {
                    this.UpdateListView(false);
                }
            }
        }
        #endregion EditAccountButtonClickedEventHandler

        #region btnSetAsDefaultClicked

        /// <summary>
        /// Looks up the server by the item's plain account name, forces it as default, and rebuilds
        /// the list with true so that server gets the marker. A modification is reported before the
        /// lookup and again after a successful change.
        /// </summary>
        private void btnSetAsDefault_Click(object sender, System.EventArgs e)
        {
            this.ModifiedFormNotification(sender, e);

            if (listView.SelectedItems.Count == 1)
            {
                foreach (ListViewItem lvi in listView.SelectedItems)
                {
                    VMOLibrary.Servers.BaseServer newDS = VMOLibrary.Servers.Servers.Instance.GetServerByAccount(lvi.Name);
                    if (newDS != null)
                    {
                        VMOLibrary.Servers.Servers.Instance.SetDefaultServer(newDS, VMOLibrary.Servers.Servers.SetDefaultServerType.ForceDefault);

                        this.UpdateListView(true);
                        this.ModifiedFormNotification(sender, e);
                    }
                }
            }
        }

        #endregion btnSetAsDefaultClicked

        #region ModifiedFormNotification

        /// <summary>
        /// modified? notify the parent (Options dialog)
        /// </summary>
        /// <param name="sender">sender</param>
        /// <param name="e">event</param>
        private void EnableDebugger_CheckedChanged(object sender, System.EventArgs e)
        {
            this.ModifiedFormNotification(sender, e);
        }

        /// <summary>
        /// notify form that we've changed something in the UI
        /// </summary>
        /// <param name="sender">sender object</param>
        /// <param name="e">EventArgs</param>
        private void ModifiedFormNotification(System.Object sender, EventArgs e)
        {
            // Copies the delegate first, so a handler removed between the null check and the call
            // cannot cause a call through null.
            EventHandler<EventArgs> onOptionChanged = OnModifiedEvent;
            if (onOptionChanged != null)
            {
                onOptionChanged(sender, e);
            }
        }

        #endregion ModifiedFormNotification

        #region UpdateListView

        /// <summary>
        /// Updates the list view.
        /// </summary>
        /// <param name="bUseCurrentDefaultServer">if set to <c>true</c> [b use current default server].</param>
        private void UpdateListView(bool bUseCurrentDefaultServer)
        {
            // Passing false lets InitializeListView choose and force a default, and passing true
            // keeps the current one.
            this.InitializeListView(bUseCurrentDefaultServer);
        }
        #endregion UpdateListView

        #region InitializeInstalledLanguages

        /// <summary>
        /// Initialize the languages the UI can be displayed in
        /// </summary>
        private void InitializeInstalledLanguages()
        {
            // Adds the native name of each culture that LanguageUtils reports as installed, in the
            // order GetCultures returns them. It then selects the current UI culture's name, which
            // LoadLanguageOptions may later replace with the stored choice.
            CultureInfo[] allCultures = CultureInfo.GetCultures(CultureTypes.AllCultures);

            languagesComboBox.Items.Clear();
            foreach (CultureInfo culture in allCultures)
            {
                string cultureName = culture.Name;
                if (VMOLibrary.Utils.LanguageUtils.IsInstalled(cultureName))
                {
                    languagesComboBox.Items.Add(culture.NativeName);
                }
            }

            //This can ocurr if ViewMail is installed by itself without the learn language modules - we need to establish a default
            if (languagesComboBox.Items.Count == 0)
            {
                // With no installed cultures, the fixed English entry is both the only item and
                // the selection.
                languagesComboBox.Items.Add(OptionsControl.DEFAULT_LANGUAGE);
                languagesComboBox.SelectedItem = OptionsControl.DEFAULT_LANGUAGE;
            }
            else
            {
                languagesComboBox.SelectedItem = Thread.CurrentThread.CurrentUICulture.NativeName;
            }
        }

        #endregion InitializeInstalledLanguages

        #region languagesComboBox_SelectedIndexChanged

        /// <summary>
        /// Handles the SelectedIndexChanged event of the languagesComboBox control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
        private void languagesComboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Programmatic selection changes made while loading also come through here and count
            // as modifications.
            this.ModifiedFormNotification(sender, e);
        }
        #endregion languagesComboBox_SelectedIndexChanged

        #endregion Initialize List Views

        #region Localization

        /// <summary>
        /// Applies the localized texts and the reading direction to the controls.
        /// </summary>
        private void LocalizeUI()
        {
            // Every visible and accessible text is replaced by a localized string looked up by
            // key, overwriting the designer defaults.
            columnHeader1.Text = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("AssociatedEmailAccount");
            columnHeader2.Text = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("ServerType");
            lblLanguage.Text = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("Language");
            btnEditAccount.Text = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("Edit");
            grpDiagnostics.Text = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("Diagnostics");
            EnableDebugger.Text = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("EnableDebugger");
            btnSetAsDefault.Text = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("SetAsDefault");
            btnAdd.Text = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("OptionsAdd");
            btnRemove.Text = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("OptionsRemove");

            // Accessibility fields
            listView.AccessibleName = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("AccontsList");
            listView.AccessibleDescription = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("AccontsList");
            btnEditAccount.AccessibleName = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("Edit");
            btnEditAccount.AccessibleDescription = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("EditAccountSettings");
            btnSetAsDefault.AccessibleName = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("SetAsDefault");
            btnSetAsDefault.AccessibleDescription = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("SetAccountAsDefault");
            EnableDebugger.AccessibleName = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("EnableDebugging");
            EnableDebugger.AccessibleDescription = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("EnableDebuggingInViewMailForOutlookPlugin");
            languagesComboBox.AccessibleName = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("Language");
            languagesComboBox.AccessibleDescription = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("SelectInstalledLanguage");
            lblVoiceMailHotKey.Text = VMOLibrary.Utils.LanguageUtils.GetSafeLocalizedString("NewVoiceMailHotKeyAssigned");

            // Right-to-left layout is switched on only for a right-to-left language. Nothing here
            // sets RightToLeft back to No.
            if (VMOLibrary.Utils.LanguageUtils.IsCurrentLanguageRightToLeft())
            {
                grpDiagnostics.RightToLeft = RightToLeft.Yes;
                // Docking the debugger table on the right keeps the checkbox at the reading start
                // of a right-to-left page.
                tblDebuggerLayout.Dock = DockStyle.Right;
                tblDebuggerLayout.RightToLeft = RightToLeft.Yes;
                tableButtons.RightToLeft = RightToLeft.Yes;
                flowButtons.RightToLeft = RightToLeft.Yes;
                tableLanguage.RightToLeft = RightToLeft.Yes;
                listView.RightToLeft = RightToLeft.Yes;
                tableButtonSetAsDefault.RightToLeft = RightToLeft.Yes;
                tableOptionsLayout.RightToLeft = RightToLeft.Yes;
                tableLayoutHotKey.RightToLeft = RightToLeft.Yes;
                
            }
        }

        #endregion Localization

        #region OptionsControl_VisibleChanged

        /// <summary>
        /// Shows the library's warning each time the control becomes visible while the server
        /// collection exists and the library's check reports that condition. Hiding the control
        /// never shows it.
        /// </summary>
        private void OptionsControl_VisibleChanged(object sender, EventArgs e)
        {
            if (Visible && (null != VMOLibrary.Servers.Servers.SafeInstance) && VMOLibrary.Servers.Servers.IsThisTheBadOutlook2003EmailAccountSituation())
            {
                VMOLibrary.Servers.Servers.WarnAboutBadOutlook2003EmailAccountSituation();
            }
        }
        #endregion OptionsControl_VisibleChanged

        #region listView_SelectedIndexChanged

        /// <summary>
        /// Every selection change, including a selection cleared by rebuilding the list, recomputes
        /// the button states.
        /// </summary>
        private void listView_SelectedIndexChanged(object sender, EventArgs e)
        {
            UpdateButtons();
        }
        #endregion listView_SelectedIndexChanged

        #region btnAdd_Click

        /// <summary>
        /// Stops with a message when every email account already has a voice server. Otherwise the
        /// user picks an account in a dialog owned by the parent form and fills an options form
        /// pre-filled for it. Only after OK is the list rebuilt with false and listeners told that
        /// the servers changed. A modification is reported once after the account is picked and
        /// once after the save.
        /// </summary>
        private void btnAdd_Click(object sender, EventArgs e)
        {
            if (AccountUtil.GetNonVoiceServerAccounts().Count == 0)
            {
                VMOLibrary.Utils.LanguageUtils.ShowLocalized("AllEmailAccountsAssociated");
                return;
            }

            SelectEmailAccount selEmailAccountDlg = new SelectEmailAccount();
            if (selEmailAccountDlg.ShowDialog(this.ParentForm) == DialogResult.OK)
            {
                this.ModifiedFormNotification(sender, e);

                Options optionsForm = new Options();
                optionsForm.Account = selEmailAccountDlg.SelectedAccount;
                optionsForm.PrePopulateAccount(selEmailAccountDlg.SelectedAccount);

                DialogResult res = optionsForm.ShowDialog();
                if (res == DialogResult.OK)
                {
                    UpdateListView(false);
                    VMOLibrary.Servers.Servers.Instance.TriggerServersHaveChanged();
                    this.ModifiedFormNotification(sender, e);
                }
            }
        }
        #endregion btnAdd_Click

        #region btnRemove_Click

        /// <summary>
        /// Returns at once on an empty list and otherwise works on the first selected item. The
        /// default account's name is captured before removal, so a new default is picked only when
        /// the removed account was the default. The list is then rebuilt keeping that default, and
        /// the modification and server change are announced.
        /// </summary>
        private void btnRemove_Click(object sender, EventArgs e)
        {
            if (listView.Items.Count == 0)
            {
                return;
            }

            VMOLibrary.Servers.BaseServer selectedSvr = listView.SelectedItems[0].Tag as VMOLibrary.Servers.BaseServer;
  

            string strCurDefault = VMOLibrary.Servers.Servers.Instance.Default().AccountName;
            string strSelAccout = selectedSvr.AccountName;

            VMOLibrary.Servers.Servers.Instance.RemoveServerByAccount(selectedSvr.AccountData.AccountName);

            if (strCurDefault == strSelAccout)
            {
                VMOLibrary.Servers.Servers.Instance.PickNewDefaultServer();
            }

            this.UpdateListView(true);
            this.ModifiedFormNotification(sender, e);
            VMOLibrary.Servers.Servers.Instance.TriggerServersHaveChanged();
        }
        #endregion btnRemove_Click

        #region txtHotKey_KeyPress

        /// <summary>
        /// Marking every KeyPress handled keeps typed characters out of the box, so its text comes
        /// only from Redraw.
        /// </summary>
        private void txtHotKey_KeyPress(object sender, KeyPressEventArgs e)
        {
            e.Handled = true;
        }
        #endregion txtHotKey_KeyPress

        #region txtHotKey_KeyUp

        /// <summary>
        /// For example, Ctrl pressed alone leaves _hotkey at None in Redraw, so releasing Ctrl with
        /// no modifier held blanks the box. When a real key was captured, the release only reports
        /// a modification.
        /// </summary>
        private void txtHotKey_KeyUp(object sender, KeyEventArgs e)
        {
            // ok so you released a key
            if (_hotkey == Keys.None && Control.ModifierKeys == Keys.None)
            {
                ResetHotkey();

                this.ModifiedFormNotification(sender, e);
                return;
            }

            this.ModifiedFormNotification(sender, e);
        }
        #endregion txtHotKey_KeyUp

        #region txtHotKey_KeyDown

        /// <summary>
        /// Backspace and Delete clear the hot key. Any other press records its key code and
        /// modifiers and lets Redraw validate and show them.
        /// </summary>
        private void txtHotKey_KeyDown(object sender, KeyEventArgs e)
        {
            // ok so you pressed a key
            if (e.KeyCode == Keys.Back || e.KeyCode == Keys.Delete)
            {
                ResetHotkey();
                this.ModifiedFormNotification(sender, e);
                return;
            }

            _modifiers = e.Modifiers;
            _hotkey = e.KeyCode;

            Redraw();
        }
        #endregion txtHotKey_KeyDown

        #region ResetHotkey

        /// <summary>
        /// Key presses always take the rule-checking path.
        /// </summary>
        private void Redraw()
        {
            this.Redraw(false);
        }

        /// <summary>
        /// Clears both parts of the hot key, and Redraw then empties the box. ProcessCmdKey also
        /// calls this.
        /// </summary>
        public void ResetHotkey()
        {
            _hotkey = Keys.None;
            _modifiers = Keys.None;
            Redraw();
        }

        /// <summary>
        /// Checks the captured key against the rules and writes its text. True skips the modifier
        /// rules. A missing key or a Windows key blanks the box. For example, bare A becomes
        /// Ctrl+Alt+A, bare D5 becomes Shift+Alt+D5, Shift+A and Ctrl+Alt+D5 are refused, and bare
        /// F5 is shown as "F5".
        /// </summary>
        private void Redraw(bool bCalledProgramatically)
        {
            // blank text
            if (_hotkey == Keys.None)
            {
                txtHotKey.Text = "";
                return;
            }

            if (_hotkey == Keys.LWin || _hotkey == Keys.RWin)
            {
                txtHotKey.Text = "";
                return;
            }


            if (!bCalledProgramatically)
            {
                // Only bare presses and plain Shift are checked against the first list. Other
                // combinations pass straight to the Control+Alt check.
                if ((_modifiers == Keys.Shift) || (_modifiers == Keys.None))
                {
                    if (needNonShiftModifier.Contains((int)_hotkey) == true)
                    {
                        if (_modifiers == Keys.None)
                        {
                            // Keys in the first list but not the digit list get Control+Alt.
                            // Digits, which are in both lists, get Shift+Alt.
                            if (needNonAltGrModifier.Contains((int)_hotkey) == false)
                            {
                                _modifiers = Keys.Control | Keys.Alt;
                            }
                            else
                            {
                                _modifiers = Keys.Shift | Keys.Alt;
                            }
                        }
                        //They've tried to set something with no modifier or plain shift
                        else
                        {
                            // Plain Shift with a listed key is refused: the key is cleared and the
                            // box blanked, but _modifiers stays Shift.
                            _hotkey = Keys.None;
                            txtHotKey.Text = "";
                            return;
                        }
                    }
                }

                if (_modifiers == (Keys.Control | Keys.Alt))
                {
                    // Digits with Control+Alt are refused, whether the user typed that combination
                    // or it was just assigned above.
                    if (needNonAltGrModifier.Contains((int)_hotkey) == true)
                    {
                        _hotkey = Keys.None;
                        txtHotKey.Text = "";
                        return;
                    }
                }
            }


            // print modifier if no hot key
            if (_modifiers == Keys.None)
            {
                // A key outside the first list pressed with no modifier, such as F5, is shown
                // alone by its Keys name.
                if (_hotkey == Keys.None)
                {
                    txtHotKey.Text = "";
                    return;
                }
                else
                {
                    txtHotKey.Text = _hotkey.ToString();
                    return;
                }
            }

            // blank text
            if (_hotkey == Keys.Menu || _hotkey == Keys.ShiftKey || _hotkey == Keys.ControlKey)
            {
                // A modifier key pressed alone (Alt is Keys.Menu) clears _hotkey but leaves the
                // earlier text. A KeyUp with no modifier held then blanks the box.
                _hotkey = Keys.None;
                return;
            }

            // Draw text
            // Keys flags print in ascending value, so Control|Alt gives "Control, Alt", then
            // "Ctrl+Alt". With A the box reads "Ctrl+Alt+A", the shortcut format, and that
            // exact text is what gets stored.
            string modifiers = _modifiers.ToString().Replace(", ", "+");
            modifiers = modifiers.Replace("Control", "Ctrl");


            // The key part uses the Keys enum name, so digit 5 appears as "D5" in both the box and
            // the registry.
            txtHotKey.Text = modifiers + "+" + _hotkey.ToString();
        }
        #endregion ResetHotkey

        #region PreventContextMenu

        /// <summary>
        /// getter
        /// </summary>
        public override ContextMenu ContextMenu
        {
            get
            {
                return dummy;
            }
            set
            {
                // Any assigned menu is ignored, and the base always receives the empty dummy menu.
                base.ContextMenu = dummy;
            }
        }
        #endregion PreventContextMenu

        #region ProcessCmdKey

        /// <summary>
        /// Runs for keys pressed while any child of this control has focus, not only the hot key
        /// box. Delete anywhere on the page therefore clears the hot key. Shift+Insert is the
        /// standard TextBox paste shortcut, so swallowing it keeps pasted text out of the box.
        /// </summary>
        protected override bool ProcessCmdKey(ref Message msg, Keys keyData)
        {
            // Delete and Ctrl+Delete both clear the hotkey and are consumed here, so no other
            // handler sees them.
            if (keyData == (Keys.Delete) || (keyData == (Keys.Delete | Keys.Control)))
            {
                ResetHotkey();
                return true;
            }
            else if (keyData == (Keys.Insert | Keys.Shift))
            {
                // Shift+Insert is consumed with no other effect.
                return true;
            }

            // supply windows default processing
            return base.ProcessCmdKey(ref msg, keyData);
        }
        #endregion ProcessCmdKey

        #region PopulateModifierLists
        /// <summary>
        /// Fills both lists from ranges of Keys values. Incrementing steps through every value
        /// between the two ends, including values with no named member. Space to Home covers Space,
        /// PageUp, PageDown, End and Home. The digits D0 to D9 end up in both lists, which Redraw
        /// relies on to give them Shift+Alt.
        /// </summary>
        private void PopulateModifierLists()
        {
            for (Keys i = Keys.D0; i <= Keys.Z; ++i)
            {
                needNonShiftModifier.Add((int)i);
            }
            for (Keys i = Keys.NumPad0; i <= Keys.NumPad9; ++i)
            {
                needNonShiftModifier.Add((int)i);
            }

            for (Keys i = Keys.OemSemicolon; i <= Keys.OemBackslash; ++i)
            {
                needNonShiftModifier.Add((int)i);
            }

            for (Keys i = Keys.Space; i <= Keys.Home; ++i)
            {
                needNonShiftModifier.Add((int)i);
            }

            needNonShiftModifier.Add((int)Keys.Insert);
            needNonShiftModifier.Add((int)Keys.Help);
            needNonShiftModifier.Add((int)Keys.Multiply);
            needNonShiftModifier.Add((int)Keys.Add);
            needNonShiftModifier.Add((int)Keys.Subtract);
            needNonShiftModifier.Add((int)Keys.Divide);
            needNonShiftModifier.Add((int)Keys.Decimal);
            needNonShiftModifier.Add((int)Keys.Enter);
            needNonShiftModifier.Add((int)Keys.Escape);
            needNonShiftModifier.Add((int)Keys.NumLock);
            needNonShiftModifier.Add((int)Keys.Scroll);
            needNonShiftModifier.Add((int)Keys.Pause);


            for (Keys i = Keys.D0; i <= Keys.D9; ++i)
            {
                needNonAltGrModifier.Add((int)i);
            }
        }
        #endregion PopulateModifierLists

        #region Voicemail HotKey
        /// <summary>
        /// Saves the voice mail native speed dial hot key
        /// </summary>
        public void SaveVoiceMailHotKeyOptions()
        {
            // The previous value is read before it is overwritten. Any difference, including
            // clearing the hot key, sets the restart flag. An empty box stores an empty string.
            string strPrevKey = GetHotKeyFromRegistry();

            RegistryKey rKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\VoiceMailHotKey");
            rKey.SetValue("VoiceMailHotKey", txtHotKey.Text.Trim());
            rKey.Close();

            if (strPrevKey != txtHotKey.Text.Trim())
            {
                bOutlookRestart = true;
            }
        }

        /// <summary>
        /// Opens the same key with CreateSubKey, so the key exists afterwards, and returns "" when
        /// the value is missing.
        /// </summary>
        private string GetHotKeyFromRegistry()
        {
            RegistryKey rKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\VoiceMailHotKey");
            string strPrevKey = (string)rKey.GetValue("VoiceMailHotKey", "");
            rKey.Close();
            return strPrevKey;
        }
        #endregion Voicemail HotKey
    }
}
