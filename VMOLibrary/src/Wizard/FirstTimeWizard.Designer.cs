namespace VMOLibrary.Wizard
{
    partial class FirstTimeWizard
    {
        private System.ComponentModel.IContainer components = null;

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(FirstTimeWizard));
            this.errorServer = new System.Windows.Forms.ErrorProvider(this.components);
            this.timerKick = new System.Windows.Forms.Timer(this.components);
            this.wizard = new Gui.Wizard.Wizard();
            this.pageUser = new Gui.Wizard.WizardPage();
            this.layoutUser = new System.Windows.Forms.TableLayoutPanel();
            this.btnWizTestSettings = new System.Windows.Forms.Button();
            this.labelUserRequired = new System.Windows.Forms.Label();
            this.labelUserName = new System.Windows.Forms.Label();
            this.textUserName = new System.Windows.Forms.TextBox();
            this.labelUserPassword = new System.Windows.Forms.Label();
            this.textUserPassword = new System.Windows.Forms.TextBox();
            this.labelUserPhone = new System.Windows.Forms.Label();
            this.textUserPhone = new System.Windows.Forms.TextBox();
            this.headerUser = new Gui.Wizard.Header();
            this.pageSelectServer = new Gui.Wizard.WizardPage();
            this.layoutServer = new System.Windows.Forms.TableLayoutPanel();
            this.labelServerName = new System.Windows.Forms.Label();
            this.textServerName = new System.Windows.Forms.TextBox();
            this.labelServerType = new System.Windows.Forms.Label();
            this.comboServerType = new System.Windows.Forms.ComboBox();
            this.labelDescriptionText = new System.Windows.Forms.Label();
            this.labelRequiredField = new System.Windows.Forms.Label();
            this.labelEmailAccount = new System.Windows.Forms.Label();
            this.comboEmailAccount = new System.Windows.Forms.ComboBox();
            this.headerPageSelect = new Gui.Wizard.Header();
            this.pageWelcome = new Gui.Wizard.WizardPage();
            this.pageUserControlStart = new VMOLibrary.Wizard.WizardUI.PageUserControl();
            this.pageDone = new Gui.Wizard.WizardPage();
            this.pageUserControlDone = new VMOLibrary.Wizard.WizardUI.PageUserControl();
            ((System.ComponentModel.ISupportInitialize)(this.errorServer)).BeginInit();
            this.wizard.SuspendLayout();
            this.pageUser.SuspendLayout();
            this.layoutUser.SuspendLayout();
            this.pageSelectServer.SuspendLayout();
            this.layoutServer.SuspendLayout();
            this.pageWelcome.SuspendLayout();
            this.pageDone.SuspendLayout();
            this.SuspendLayout();
            // 
            // errorServer
            // 
            this.errorServer.BlinkStyle = System.Windows.Forms.ErrorBlinkStyle.NeverBlink;
            this.errorServer.ContainerControl = this;
            // 
            // timerKick
            // 
            this.timerKick.Tick += new System.EventHandler(this.timerKick_Tick);
            // 
            // wizard
            // 
            this.wizard.Controls.Add(this.pageUser);
            this.wizard.Controls.Add(this.pageSelectServer);
            this.wizard.Controls.Add(this.pageWelcome);
            this.wizard.Controls.Add(this.pageDone);
            this.wizard.Dock = System.Windows.Forms.DockStyle.Fill;
            this.wizard.Font = new System.Drawing.Font("Tahoma", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.wizard.Location = new System.Drawing.Point(0, 0);
            this.wizard.Name = "wizard";
            this.wizard.Pages.AddRange(new Gui.Wizard.WizardPage[] {
            this.pageWelcome,
            this.pageSelectServer,
            this.pageUser,
            this.pageDone});
            this.wizard.Size = new System.Drawing.Size(508, 355);
            this.wizard.TabIndex = 0;
            this.wizard.Load += new System.EventHandler(this.wizard_Load);
            // 
            // pageUser
            // 
            this.pageUser.Controls.Add(this.layoutUser);
            this.pageUser.Controls.Add(this.headerUser);
            this.pageUser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageUser.IsFinishPage = false;
            this.pageUser.Location = new System.Drawing.Point(0, 0);
            this.pageUser.Name = "pageUser";
            this.pageUser.Size = new System.Drawing.Size(508, 307);
            this.pageUser.TabIndex = 3;
            this.pageUser.CloseFromNext += new Gui.Wizard.PageEventHandler(this.pageUser_CloseFromNext);
            this.pageUser.ShowFromNext += new System.EventHandler(this.pageUser_ShowFromNext);
            // 
            // layoutUser
            // 
            this.layoutUser.ColumnCount = 2;
            this.layoutUser.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.layoutUser.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutUser.Controls.Add(this.btnWizTestSettings, 1, 5);
            this.layoutUser.Controls.Add(this.labelUserRequired, 0, 4);
            this.layoutUser.Controls.Add(this.labelUserName, 0, 1);
            this.layoutUser.Controls.Add(this.textUserName, 1, 1);
            this.layoutUser.Controls.Add(this.labelUserPassword, 0, 2);
            this.layoutUser.Controls.Add(this.textUserPassword, 1, 2);
            this.layoutUser.Controls.Add(this.labelUserPhone, 0, 3);
            this.layoutUser.Controls.Add(this.textUserPhone, 1, 3);
            this.layoutUser.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutUser.Location = new System.Drawing.Point(0, 64);
            this.layoutUser.Name = "layoutUser";
            this.layoutUser.Padding = new System.Windows.Forms.Padding(10, 0, 20, 0);
            this.layoutUser.RowCount = 6;
            this.layoutUser.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutUser.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutUser.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutUser.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutUser.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutUser.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.layoutUser.Size = new System.Drawing.Size(508, 243);
            this.layoutUser.TabIndex = 1;
            // 
            // btnWizTestSettings
            // 
            this.btnWizTestSettings.AutoSize = true;
            this.btnWizTestSettings.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.btnWizTestSettings.Location = new System.Drawing.Point(131, 103);
            this.btnWizTestSettings.Name = "btnWizTestSettings";
            this.btnWizTestSettings.Size = new System.Drawing.Size(87, 23);
            this.btnWizTestSettings.TabIndex = 3;
            this.btnWizTestSettings.Text = "Verify Settings";
            this.btnWizTestSettings.UseVisualStyleBackColor = true;
            this.btnWizTestSettings.Click += new System.EventHandler(this.btnWizTestSettings_Click);
            // 
            // labelUserRequired
            // 
            this.labelUserRequired.AutoSize = true;
            this.layoutUser.SetColumnSpan(this.labelUserRequired, 2);
            this.labelUserRequired.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelUserRequired.Location = new System.Drawing.Point(13, 81);
            this.labelUserRequired.Name = "labelUserRequired";
            this.labelUserRequired.Padding = new System.Windows.Forms.Padding(3);
            this.labelUserRequired.Size = new System.Drawing.Size(472, 19);
            this.labelUserRequired.TabIndex = 10;
            this.labelUserRequired.Text = "* Required Field";
            // 
            // labelUserName
            // 
            this.labelUserName.AutoSize = true;
            this.labelUserName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelUserName.Location = new System.Drawing.Point(13, 0);
            this.labelUserName.Name = "labelUserName";
            this.labelUserName.Size = new System.Drawing.Size(112, 27);
            this.labelUserName.TabIndex = 1;
            this.labelUserName.Text = "Username*:";
            this.labelUserName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textUserName
            // 
            this.textUserName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textUserName.Location = new System.Drawing.Point(131, 3);
            this.textUserName.Name = "textUserName";
            this.textUserName.Size = new System.Drawing.Size(354, 21);
            this.textUserName.TabIndex = 0;
            this.textUserName.Validating += new System.ComponentModel.CancelEventHandler(this.textUserName_Validating);
            // 
            // labelUserPassword
            // 
            this.labelUserPassword.AutoSize = true;
            this.labelUserPassword.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelUserPassword.Location = new System.Drawing.Point(13, 27);
            this.labelUserPassword.Name = "labelUserPassword";
            this.labelUserPassword.Size = new System.Drawing.Size(112, 27);
            this.labelUserPassword.TabIndex = 3;
            this.labelUserPassword.Text = "Password*:";
            this.labelUserPassword.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textUserPassword
            // 
            this.textUserPassword.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textUserPassword.Location = new System.Drawing.Point(131, 30);
            this.textUserPassword.Name = "textUserPassword";
            this.textUserPassword.PasswordChar = '*';
            this.textUserPassword.Size = new System.Drawing.Size(354, 21);
            this.textUserPassword.TabIndex = 1;
            this.textUserPassword.Validating += new System.ComponentModel.CancelEventHandler(this.textUserPassword_Validating);
            // 
            // labelUserPhone
            // 
            this.labelUserPhone.AutoSize = true;
            this.labelUserPhone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelUserPhone.Location = new System.Drawing.Point(13, 54);
            this.labelUserPhone.Name = "labelUserPhone";
            this.labelUserPhone.Size = new System.Drawing.Size(112, 27);
            this.labelUserPhone.TabIndex = 5;
            this.labelUserPhone.Text = "Phone Number \\ URI :";
            this.labelUserPhone.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textUserPhone
            // 
            this.textUserPhone.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textUserPhone.Location = new System.Drawing.Point(131, 57);
            this.textUserPhone.Name = "textUserPhone";
            this.textUserPhone.Size = new System.Drawing.Size(354, 21);
            this.textUserPhone.TabIndex = 2;
            this.textUserPhone.Validating += new System.ComponentModel.CancelEventHandler(this.textUserPhone_Validating);
            // 
            // headerUser
            // 
            this.headerUser.BackColor = System.Drawing.SystemColors.Control;
            this.headerUser.CausesValidation = false;
            this.headerUser.Description = "";
            this.headerUser.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerUser.Image = global::VMOLibrary.Properties.Resources.Calranex_Logo_RGB_2color_92x52;
            this.headerUser.Location = new System.Drawing.Point(0, 0);
            this.headerUser.Name = "headerUser";
            this.headerUser.Size = new System.Drawing.Size(508, 64);
            this.headerUser.TabIndex = 0;
            this.headerUser.Title = "Enter User Information";
            // 
            // pageSelectServer
            // 
            this.pageSelectServer.Controls.Add(this.layoutServer);
            this.pageSelectServer.Controls.Add(this.headerPageSelect);
            this.pageSelectServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageSelectServer.IsFinishPage = false;
            this.pageSelectServer.Location = new System.Drawing.Point(0, 0);
            this.pageSelectServer.Name = "pageSelectServer";
            this.pageSelectServer.Size = new System.Drawing.Size(508, 307);
            this.pageSelectServer.TabIndex = 2;
            this.pageSelectServer.CloseFromNext += new Gui.Wizard.PageEventHandler(this.pageSelectServer_CloseFromNext);
            this.pageSelectServer.ShowFromNext += new System.EventHandler(this.pageSelectServer_ShowFromNext);
            // 
            // layoutServer
            // 
            this.layoutServer.ColumnCount = 2;
            this.layoutServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.layoutServer.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.layoutServer.Controls.Add(this.labelServerName, 0, 1);
            this.layoutServer.Controls.Add(this.textServerName, 1, 1);
            this.layoutServer.Controls.Add(this.labelServerType, 0, 2);
            this.layoutServer.Controls.Add(this.comboServerType, 1, 2);
            this.layoutServer.Controls.Add(this.labelDescriptionText, 1, 4);
            this.layoutServer.Controls.Add(this.labelRequiredField, 0, 3);
            this.layoutServer.Controls.Add(this.labelEmailAccount, 0, 0);
            this.layoutServer.Controls.Add(this.comboEmailAccount, 1, 0);
            this.layoutServer.Dock = System.Windows.Forms.DockStyle.Fill;
            this.layoutServer.Location = new System.Drawing.Point(0, 64);
            this.layoutServer.Name = "layoutServer";
            this.layoutServer.Padding = new System.Windows.Forms.Padding(0, 0, 20, 0);
            this.layoutServer.RowCount = 5;
            this.layoutServer.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutServer.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutServer.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutServer.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutServer.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.layoutServer.Size = new System.Drawing.Size(508, 243);
            this.layoutServer.TabIndex = 2;
            this.layoutServer.Paint += new System.Windows.Forms.PaintEventHandler(this.layoutServer_Paint);
            // 
            // labelServerName
            // 
            this.labelServerName.AutoSize = true;
            this.labelServerName.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelServerName.Location = new System.Drawing.Point(3, 27);
            this.labelServerName.Name = "labelServerName";
            this.labelServerName.Size = new System.Drawing.Size(161, 27);
            this.labelServerName.TabIndex = 3;
            this.labelServerName.Text = "Server Hostame or IP address*:";
            this.labelServerName.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // textServerName
            // 
            this.textServerName.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.textServerName.Location = new System.Drawing.Point(170, 30);
            this.textServerName.Name = "textServerName";
            this.textServerName.Size = new System.Drawing.Size(315, 21);
            this.textServerName.TabIndex = 1;
            this.textServerName.Validating += new System.ComponentModel.CancelEventHandler(this.textServerName_Validating);
            // 
            // labelServerType
            // 
            this.labelServerType.AutoSize = true;
            this.labelServerType.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelServerType.Location = new System.Drawing.Point(3, 54);
            this.labelServerType.Name = "labelServerType";
            this.labelServerType.Size = new System.Drawing.Size(161, 27);
            this.labelServerType.TabIndex = 5;
            this.labelServerType.Text = "Server Type*:";
            this.labelServerType.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboServerType
            // 
            this.comboServerType.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboServerType.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboServerType.FormattingEnabled = true;
            this.comboServerType.Location = new System.Drawing.Point(170, 57);
            this.comboServerType.Name = "comboServerType";
            this.comboServerType.Size = new System.Drawing.Size(315, 21);
            this.comboServerType.TabIndex = 2;
            this.comboServerType.Validating += new System.ComponentModel.CancelEventHandler(this.comboServerType_Validating);
            this.comboServerType.SelectedIndexChanged += new System.EventHandler(this.comboServerType_SelectedIndexChanged);
            // 
            // labelDescriptionText
            // 
            this.labelDescriptionText.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Right)));
            this.labelDescriptionText.AutoSize = true;
            this.labelDescriptionText.Location = new System.Drawing.Point(475, 94);
            this.labelDescriptionText.MinimumSize = new System.Drawing.Size(10, 10);
            this.labelDescriptionText.Name = "labelDescriptionText";
            this.labelDescriptionText.Size = new System.Drawing.Size(10, 13);
            this.labelDescriptionText.TabIndex = 8;
            // 
            // labelRequiredField
            // 
            this.labelRequiredField.AutoSize = true;
            this.labelRequiredField.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelRequiredField.Location = new System.Drawing.Point(3, 81);
            this.labelRequiredField.Name = "labelRequiredField";
            this.labelRequiredField.Size = new System.Drawing.Size(161, 13);
            this.labelRequiredField.TabIndex = 9;
            this.labelRequiredField.Text = "* Required Field";
            // 
            // labelEmailAccount
            // 
            this.labelEmailAccount.AutoSize = true;
            this.labelEmailAccount.Dock = System.Windows.Forms.DockStyle.Fill;
            this.labelEmailAccount.Location = new System.Drawing.Point(3, 0);
            this.labelEmailAccount.Name = "labelEmailAccount";
            this.labelEmailAccount.Size = new System.Drawing.Size(161, 27);
            this.labelEmailAccount.TabIndex = 10;
            this.labelEmailAccount.Text = "Email Account*:";
            this.labelEmailAccount.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
            // 
            // comboEmailAccount
            // 
            this.comboEmailAccount.Anchor = ((System.Windows.Forms.AnchorStyles)(((System.Windows.Forms.AnchorStyles.Top | System.Windows.Forms.AnchorStyles.Left) 
            | System.Windows.Forms.AnchorStyles.Right)));
            this.comboEmailAccount.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.comboEmailAccount.FormattingEnabled = true;
            this.comboEmailAccount.Location = new System.Drawing.Point(170, 3);
            this.comboEmailAccount.Name = "comboEmailAccount";
            this.comboEmailAccount.Size = new System.Drawing.Size(315, 21);
            this.comboEmailAccount.TabIndex = 0;
            this.comboEmailAccount.SelectedIndexChanged += new System.EventHandler(this.comboEmailAccount_SelectedIndexChanged);
            // 
            // headerPageSelect
            // 
            this.headerPageSelect.BackColor = System.Drawing.SystemColors.Control;
            this.headerPageSelect.CausesValidation = false;
            this.headerPageSelect.Description = "";
            this.headerPageSelect.Dock = System.Windows.Forms.DockStyle.Top;
            this.headerPageSelect.Image = global::VMOLibrary.Properties.Resources.Calranex_Logo_RGB_2color_92x52;
            this.headerPageSelect.Location = new System.Drawing.Point(0, 0);
            this.headerPageSelect.Name = "headerPageSelect";
            this.headerPageSelect.Size = new System.Drawing.Size(508, 64);
            this.headerPageSelect.TabIndex = 0;
            this.headerPageSelect.Title = "Enter Voicemail Server Information";
            // 
            // pageWelcome
            // 
            this.pageWelcome.Controls.Add(this.pageUserControlStart);
            this.pageWelcome.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageWelcome.IsFinishPage = false;
            this.pageWelcome.Location = new System.Drawing.Point(0, 0);
            this.pageWelcome.Name = "pageWelcome";
            this.pageWelcome.Size = new System.Drawing.Size(508, 307);
            this.pageWelcome.TabIndex = 1;
            this.pageWelcome.Paint += new System.Windows.Forms.PaintEventHandler(this.pageWelcome_Paint);
            // 
            // pageUserControlStart
            // 
            this.pageUserControlStart.AccessibleRole = System.Windows.Forms.AccessibleRole.None;
            this.pageUserControlStart.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pageUserControlStart.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageUserControlStart.Image = global::VMOLibrary.Properties.Resources.CalranexDialog;
            this.pageUserControlStart.Location = new System.Drawing.Point(0, 0);
            this.pageUserControlStart.Name = "pageUserControlStart";
            this.pageUserControlStart.PageText = "The Initialization wizard prompts you for information required for your ViewMail settings. Select Next to continue or Cancel to exit the Initialization wizard.";
            this.pageUserControlStart.PageTitle = "Welcome to the / Completing the <Title> Wizard";
            this.pageUserControlStart.Size = new System.Drawing.Size(508, 307);
            this.pageUserControlStart.TabIndex = 0;
            // 
            // pageDone
            // 
            this.pageDone.Controls.Add(this.pageUserControlDone);
            this.pageDone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageDone.IsFinishPage = false;
            this.pageDone.Location = new System.Drawing.Point(0, 0);
            this.pageDone.Name = "pageDone";
            this.pageDone.Size = new System.Drawing.Size(508, 307);
            this.pageDone.TabIndex = 4;
            this.pageDone.ShowFromNext += new System.EventHandler(this.pageDone_ShowFromNext);
            // 
            // pageUserControlDone
            // 
            this.pageUserControlDone.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.pageUserControlDone.BackColor = System.Drawing.SystemColors.ControlLightLight;
            this.pageUserControlDone.Dock = System.Windows.Forms.DockStyle.Fill;
            this.pageUserControlDone.Image = global::VMOLibrary.Properties.Resources.CalranexDialog;
            this.pageUserControlDone.Location = new System.Drawing.Point(0, 0);
            this.pageUserControlDone.Name = "pageUserControlDone";
            this.pageUserControlDone.PageText = "The Initialization wizard prompts you for information required for your ViewMail settings. Select Next to continue or Cancel to exit the Initialization wizard.";
            this.pageUserControlDone.PageTitle = "Test / <Here Something Something Something Something >";
            this.pageUserControlDone.Size = new System.Drawing.Size(508, 307);
            this.pageUserControlDone.TabIndex = 0;
            // 
            // FirstTimeWizard
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoValidate = System.Windows.Forms.AutoValidate.EnableAllowFocusChange;
            this.ClientSize = new System.Drawing.Size(508, 355);
            this.Controls.Add(this.wizard);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.Name = "FirstTimeWizard";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Calranex ViewMail for Outlook Initialization";
            this.Load += new System.EventHandler(this.FirstTimeWizard_Load);
            ((System.ComponentModel.ISupportInitialize)(this.errorServer)).EndInit();
            this.wizard.ResumeLayout(false);
            this.pageUser.ResumeLayout(false);
            this.layoutUser.ResumeLayout(false);
            this.layoutUser.PerformLayout();
            this.pageSelectServer.ResumeLayout(false);
            this.layoutServer.ResumeLayout(false);
            this.layoutServer.PerformLayout();
            this.pageWelcome.ResumeLayout(false);
            this.pageDone.ResumeLayout(false);
            this.ResumeLayout(false);

        }

        private Gui.Wizard.Wizard wizard;
        private Gui.Wizard.WizardPage pageWelcome;
        private Gui.Wizard.WizardPage pageSelectServer;
        private Gui.Wizard.Header headerPageSelect;
        private System.Windows.Forms.TableLayoutPanel layoutServer;
        private System.Windows.Forms.Label labelServerName;
        private System.Windows.Forms.TextBox textServerName;
        private System.Windows.Forms.Label labelServerType;
        private System.Windows.Forms.ComboBox comboServerType;
        private System.Windows.Forms.Label labelDescriptionText;
        private System.Windows.Forms.ErrorProvider errorServer;
        private System.Windows.Forms.Label labelRequiredField;
        private Gui.Wizard.WizardPage pageUser;
        private Gui.Wizard.Header headerUser;
        private System.Windows.Forms.TableLayoutPanel layoutUser;
        private System.Windows.Forms.Label labelUserName;
        private System.Windows.Forms.TextBox textUserName;
        private System.Windows.Forms.Label labelUserPassword;
        private System.Windows.Forms.TextBox textUserPassword;
        private System.Windows.Forms.Label labelUserPhone;
        private System.Windows.Forms.TextBox textUserPhone;
        private System.Windows.Forms.Label labelUserRequired;
        private Gui.Wizard.WizardPage pageDone;
        private System.Windows.Forms.Timer timerKick;
        private System.Windows.Forms.Label labelEmailAccount;
        private System.Windows.Forms.ComboBox comboEmailAccount;
        private System.Windows.Forms.Button btnWizTestSettings;
        private VMOLibrary.Wizard.WizardUI.PageUserControl pageUserControlStart;
        private VMOLibrary.Wizard.WizardUI.PageUserControl pageUserControlDone;
    }
}
