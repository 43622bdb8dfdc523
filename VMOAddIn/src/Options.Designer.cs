namespace VMOAddIn
{
    partial class Options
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
            this.CancelOptions = new System.Windows.Forms.Button();
            this.CloseOptions = new System.Windows.Forms.Button();
            this.lblRecordDevice = new System.Windows.Forms.Label();
            this.lblPlaybackDevice = new System.Windows.Forms.Label();
            this.RecordDeviceComboBox = new System.Windows.Forms.ComboBox();
            this.PlaybackDeviceComboBox = new System.Windows.Forms.ComboBox();
            this.ServerNameTxtBox = new System.Windows.Forms.TextBox();
            this.PhoneNumberTxtBox = new System.Windows.Forms.TextBox();
            this.PasswordTxtBox = new System.Windows.Forms.TextBox();
            this.UserNameTxtBox = new System.Windows.Forms.TextBox();
            this.VoiceMailTypeComboBox = new System.Windows.Forms.ComboBox();
            this.lblPhoneNumber = new System.Windows.Forms.Label();
            this.lblPassword = new System.Windows.Forms.Label();
            this.lblUserName = new System.Windows.Forms.Label();
            this.lblVoiceMailType = new System.Windows.Forms.Label();
            this.lblAccountName = new System.Windows.Forms.Label();
            this.lblServerName = new System.Windows.Forms.Label();
            this.lblRequiredField = new System.Windows.Forms.Label();
            this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
            this.tableLayoutPanel2 = new System.Windows.Forms.TableLayoutPanel();
            this.btnVerify = new System.Windows.Forms.Button();
            this.btnCalranexPCA = new System.Windows.Forms.Button();
            this.textEmailAccountName = new System.Windows.Forms.TextBox();
            this.lblServerStatus = new System.Windows.Forms.Label();
            this.lblServerStatusText = new System.Windows.Forms.Label();
            this.tableLayoutPanel1.SuspendLayout();
            this.tableLayoutPanel2.SuspendLayout();
            this.SuspendLayout();
            // 
            // CancelOptions
            // 
            this.CancelOptions.AccessibleDescription = "Cancel Button";
            this.CancelOptions.AccessibleName = "Cancel";
            this.CancelOptions.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.CancelOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.CancelOptions.AutoSize = true;
            this.CancelOptions.Location = new System.Drawing.Point(109, 32);
            this.CancelOptions.Name = "CancelOptions";
            this.CancelOptions.Size = new System.Drawing.Size(100, 23);
            this.CancelOptions.TabIndex = 3;
            this.CancelOptions.Text = "Cancel";
            this.CancelOptions.UseVisualStyleBackColor = true;
            this.CancelOptions.Click += new System.EventHandler(this.CancelOptions_Click);
            // 
            // CloseOptions
            // 
            this.CloseOptions.AccessibleDescription = "OK Button";
            this.CloseOptions.AccessibleName = "OK";
            this.CloseOptions.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.CloseOptions.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.CloseOptions.AutoSize = true;
            this.CloseOptions.Location = new System.Drawing.Point(3, 32);
            this.CloseOptions.Name = "CloseOptions";
            this.CloseOptions.Size = new System.Drawing.Size(100, 23);
            this.CloseOptions.TabIndex = 2;
            this.CloseOptions.Text = "OK";
            this.CloseOptions.UseVisualStyleBackColor = true;
            this.CloseOptions.Click += new System.EventHandler(this.CloseOptions_Click);
            // 
            // lblRecordDevice
            // 
            this.lblRecordDevice.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblRecordDevice.AutoSize = true;
            this.lblRecordDevice.Location = new System.Drawing.Point(3, 183);
            this.lblRecordDevice.Name = "lblRecordDevice";
            this.lblRecordDevice.Size = new System.Drawing.Size(93, 13);
            this.lblRecordDevice.TabIndex = 12;
            this.lblRecordDevice.Text = "Recording Device";
            // 
            // lblPlaybackDevice
            // 
            this.lblPlaybackDevice.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPlaybackDevice.AutoSize = true;
            this.lblPlaybackDevice.Location = new System.Drawing.Point(3, 210);
            this.lblPlaybackDevice.Name = "lblPlaybackDevice";
            this.lblPlaybackDevice.Size = new System.Drawing.Size(88, 13);
            this.lblPlaybackDevice.TabIndex = 10;
            this.lblPlaybackDevice.Text = "Playback Device";
            // 
            // RecordDeviceComboBox
            // 
            this.RecordDeviceComboBox.AccessibleDescription = "Recording Device";
            this.RecordDeviceComboBox.AccessibleName = "Recording Device";
            this.RecordDeviceComboBox.AccessibleRole = System.Windows.Forms.AccessibleRole.DropList;
            this.RecordDeviceComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.RecordDeviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.RecordDeviceComboBox.FormattingEnabled = true;
            this.RecordDeviceComboBox.Location = new System.Drawing.Point(139, 179);
            this.RecordDeviceComboBox.MaxDropDownItems = 16;
            this.RecordDeviceComboBox.Name = "RecordDeviceComboBox";
            this.RecordDeviceComboBox.Size = new System.Drawing.Size(212, 21);
            this.RecordDeviceComboBox.Sorted = true;
            this.RecordDeviceComboBox.TabIndex = 5;
            this.RecordDeviceComboBox.SelectedIndexChanged += new System.EventHandler(this.RecordDeviceComboBox_SelectedIndexChanged);
            // 
            // PlaybackDeviceComboBox
            // 
            this.PlaybackDeviceComboBox.AccessibleDescription = "Playback Device";
            this.PlaybackDeviceComboBox.AccessibleName = "Playback Device";
            this.PlaybackDeviceComboBox.AccessibleRole = System.Windows.Forms.AccessibleRole.DropList;
            this.PlaybackDeviceComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.PlaybackDeviceComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.PlaybackDeviceComboBox.FormattingEnabled = true;
            this.PlaybackDeviceComboBox.Location = new System.Drawing.Point(139, 206);
            this.PlaybackDeviceComboBox.MaxDropDownItems = 16;
            this.PlaybackDeviceComboBox.Name = "PlaybackDeviceComboBox";
            this.PlaybackDeviceComboBox.Size = new System.Drawing.Size(212, 21);
            this.PlaybackDeviceComboBox.Sorted = true;
            this.PlaybackDeviceComboBox.TabIndex = 6;
            this.PlaybackDeviceComboBox.SelectedIndexChanged += new System.EventHandler(this.PlaybackDeviceComboBox_SelectedIndexChanged);
            // 
            // ServerNameTxtBox
            // 
            this.ServerNameTxtBox.AccessibleDescription = "Voicemail Server Name";
            this.ServerNameTxtBox.AccessibleName = "Voicemail Server Name";
            this.ServerNameTxtBox.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            this.ServerNameTxtBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.ServerNameTxtBox.Location = new System.Drawing.Point(139, 55);
            this.ServerNameTxtBox.Name = "ServerNameTxtBox";
            this.ServerNameTxtBox.Size = new System.Drawing.Size(212, 20);
            this.ServerNameTxtBox.TabIndex = 1;
            this.ServerNameTxtBox.TextChanged += new System.EventHandler(this.ServerNameTxtBox_TextChanged);
            // 
            // PhoneNumberTxtBox
            // 
            this.PhoneNumberTxtBox.AccessibleDescription = "Phone Number";
            this.PhoneNumberTxtBox.AccessibleName = "Phone Number";
            this.PhoneNumberTxtBox.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            this.PhoneNumberTxtBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.PhoneNumberTxtBox.Location = new System.Drawing.Point(139, 153);
            this.PhoneNumberTxtBox.MaxLength = 40;
            this.PhoneNumberTxtBox.Name = "PhoneNumberTxtBox";
            this.PhoneNumberTxtBox.Size = new System.Drawing.Size(212, 20);
            this.PhoneNumberTxtBox.TabIndex = 4;
            // 
            // PasswordTxtBox
            // 
            this.PasswordTxtBox.AccessibleDescription = "Password";
            this.PasswordTxtBox.AccessibleName = "Password";
            this.PasswordTxtBox.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            this.PasswordTxtBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.PasswordTxtBox.Location = new System.Drawing.Point(139, 127);
            this.PasswordTxtBox.Name = "PasswordTxtBox";
            this.PasswordTxtBox.PasswordChar = '*';
            this.PasswordTxtBox.Size = new System.Drawing.Size(212, 20);
            this.PasswordTxtBox.TabIndex = 3;
            // 
            // UserNameTxtBox
            // 
            this.UserNameTxtBox.AccessibleDescription = "Username";
            this.UserNameTxtBox.AccessibleName = "Username";
            this.UserNameTxtBox.AccessibleRole = System.Windows.Forms.AccessibleRole.Text;
            this.UserNameTxtBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.UserNameTxtBox.Location = new System.Drawing.Point(139, 101);
            this.UserNameTxtBox.Name = "UserNameTxtBox";
            this.UserNameTxtBox.Size = new System.Drawing.Size(212, 20);
            this.UserNameTxtBox.TabIndex = 2;
            // 
            // VoiceMailTypeComboBox
            // 
            this.VoiceMailTypeComboBox.AccessibleDescription = "Voicemail Server Type";
            this.VoiceMailTypeComboBox.AccessibleName = "Voicemail Server Type";
            this.VoiceMailTypeComboBox.AccessibleRole = System.Windows.Forms.AccessibleRole.DropList;
            this.VoiceMailTypeComboBox.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.VoiceMailTypeComboBox.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
            this.VoiceMailTypeComboBox.FormattingEnabled = true;
            this.VoiceMailTypeComboBox.Location = new System.Drawing.Point(139, 28);
            this.VoiceMailTypeComboBox.Name = "VoiceMailTypeComboBox";
            this.VoiceMailTypeComboBox.Size = new System.Drawing.Size(212, 21);
            this.VoiceMailTypeComboBox.Sorted = true;
            this.VoiceMailTypeComboBox.TabIndex = 0;
            this.VoiceMailTypeComboBox.SelectedIndexChanged += new System.EventHandler(this.VoiceMailTypeComboBox_SelectedIndexChanged);
            // 
            // lblPhoneNumber
            // 
            this.lblPhoneNumber.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPhoneNumber.AutoSize = true;
            this.lblPhoneNumber.Location = new System.Drawing.Point(3, 156);
            this.lblPhoneNumber.Name = "lblPhoneNumber";
            this.lblPhoneNumber.Size = new System.Drawing.Size(111, 13);
            this.lblPhoneNumber.TabIndex = 6;
            this.lblPhoneNumber.Text = "Phone Number \\ URI ";
            // 
            // lblPassword
            // 
            this.lblPassword.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblPassword.AutoSize = true;
            this.lblPassword.Location = new System.Drawing.Point(3, 130);
            this.lblPassword.Name = "lblPassword";
            this.lblPassword.Size = new System.Drawing.Size(57, 13);
            this.lblPassword.TabIndex = 4;
            this.lblPassword.Text = "Password*";
            // 
            // lblUserName
            // 
            this.lblUserName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblUserName.AutoSize = true;
            this.lblUserName.Location = new System.Drawing.Point(3, 104);
            this.lblUserName.Name = "lblUserName";
            this.lblUserName.Size = new System.Drawing.Size(59, 13);
            this.lblUserName.TabIndex = 2;
            this.lblUserName.Text = "Username*";
            // 
            // lblVoiceMailType
            // 
            this.lblVoiceMailType.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblVoiceMailType.AutoSize = true;
            this.lblVoiceMailType.Location = new System.Drawing.Point(3, 32);
            this.lblVoiceMailType.Name = "lblVoiceMailType";
            this.lblVoiceMailType.Size = new System.Drawing.Size(117, 13);
            this.lblVoiceMailType.TabIndex = 0;
            this.lblVoiceMailType.Text = "Voicemail Server Type*";
            this.lblVoiceMailType.Click += new System.EventHandler(this.lblVoiceMailType_Click);
            // 
            // lblAccountName
            // 
            this.lblAccountName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblAccountName.AutoSize = true;
            this.lblAccountName.Location = new System.Drawing.Point(3, 6);
            this.lblAccountName.Name = "lblAccountName";
            this.lblAccountName.Size = new System.Drawing.Size(130, 13);
            this.lblAccountName.TabIndex = 10;
            this.lblAccountName.Text = "Associated Email Account";
            // 
            // lblServerName
            // 
            this.lblServerName.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblServerName.AutoSize = true;
            this.lblServerName.Location = new System.Drawing.Point(3, 58);
            this.lblServerName.Name = "lblServerName";
            this.lblServerName.Size = new System.Drawing.Size(121, 13);
            this.lblServerName.TabIndex = 8;
            this.lblServerName.Text = "Voicemail Server Name*";
            // 
            // lblRequiredField
            // 
            this.lblRequiredField.AutoSize = true;
            this.lblRequiredField.Location = new System.Drawing.Point(3, 240);
            this.lblRequiredField.Name = "lblRequiredField";
            this.lblRequiredField.Size = new System.Drawing.Size(79, 13);
            this.lblRequiredField.TabIndex = 16;
            this.lblRequiredField.Text = "* Required field";
            // 
            // tableLayoutPanel1
            // 
            this.tableLayoutPanel1.AutoSize = true;
            this.tableLayoutPanel1.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel1.ColumnCount = 2;
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel1.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel1.Controls.Add(this.lblAccountName, 0, 0);
            this.tableLayoutPanel1.Controls.Add(this.tableLayoutPanel2, 1, 10);
            this.tableLayoutPanel1.Controls.Add(this.lblPlaybackDevice, 0, 8);
            this.tableLayoutPanel1.Controls.Add(this.PlaybackDeviceComboBox, 1, 8);
            this.tableLayoutPanel1.Controls.Add(this.lblRecordDevice, 0, 7);
            this.tableLayoutPanel1.Controls.Add(this.RecordDeviceComboBox, 1, 7);
            this.tableLayoutPanel1.Controls.Add(this.lblPhoneNumber, 0, 6);
            this.tableLayoutPanel1.Controls.Add(this.PhoneNumberTxtBox, 1, 6);
            this.tableLayoutPanel1.Controls.Add(this.lblPassword, 0, 5);
            this.tableLayoutPanel1.Controls.Add(this.lblUserName, 0, 4);
            this.tableLayoutPanel1.Controls.Add(this.PasswordTxtBox, 1, 5);
            this.tableLayoutPanel1.Controls.Add(this.UserNameTxtBox, 1, 4);
            this.tableLayoutPanel1.Controls.Add(this.textEmailAccountName, 1, 0);
            this.tableLayoutPanel1.Controls.Add(this.VoiceMailTypeComboBox, 1, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblVoiceMailType, 0, 1);
            this.tableLayoutPanel1.Controls.Add(this.lblServerStatus, 0, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblServerName, 0, 2);
            this.tableLayoutPanel1.Controls.Add(this.ServerNameTxtBox, 1, 2);
            this.tableLayoutPanel1.Controls.Add(this.lblServerStatusText, 1, 3);
            this.tableLayoutPanel1.Controls.Add(this.lblRequiredField, 0, 10);
            this.tableLayoutPanel1.Location = new System.Drawing.Point(3, 5);
            this.tableLayoutPanel1.Name = "tableLayoutPanel1";
            this.tableLayoutPanel1.RowCount = 11;
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 25F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 20F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 10F));
            this.tableLayoutPanel1.RowStyles.Add(new System.Windows.Forms.RowStyle(System.Windows.Forms.SizeType.Absolute, 90F));
            this.tableLayoutPanel1.Size = new System.Drawing.Size(354, 330);
            this.tableLayoutPanel1.TabIndex = 0;
            // 
            // tableLayoutPanel2
            // 
            this.tableLayoutPanel2.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right)));
            this.tableLayoutPanel2.AutoSize = true;
            this.tableLayoutPanel2.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.tableLayoutPanel2.ColumnCount = 2;
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle());
            this.tableLayoutPanel2.ColumnStyles.Add(new System.Windows.Forms.ColumnStyle(System.Windows.Forms.SizeType.Percent, 100F));
            this.tableLayoutPanel2.Controls.Add(this.btnVerify, 1, 0);
            this.tableLayoutPanel2.Controls.Add(this.btnCalranexPCA, 0, 0);
            this.tableLayoutPanel2.Controls.Add(this.CloseOptions, 0, 1);
            this.tableLayoutPanel2.Controls.Add(this.CancelOptions, 1, 1);
            this.tableLayoutPanel2.Location = new System.Drawing.Point(139, 269);
            this.tableLayoutPanel2.Name = "tableLayoutPanel2";
            this.tableLayoutPanel2.RowCount = 2;
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.RowStyles.Add(new System.Windows.Forms.RowStyle());
            this.tableLayoutPanel2.Size = new System.Drawing.Size(212, 58);
            this.tableLayoutPanel2.TabIndex = 18;
            // 
            // btnVerify
            // 
            this.btnVerify.AccessibleDescription = "Verify settings in form.";
            this.btnVerify.AccessibleName = "Verify";
            this.btnVerify.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnVerify.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnVerify.AutoSize = true;
            this.btnVerify.Location = new System.Drawing.Point(109, 3);
            this.btnVerify.Name = "btnVerify";
            this.btnVerify.Size = new System.Drawing.Size(100, 23);
            this.btnVerify.TabIndex = 1;
            this.btnVerify.Text = "Verify";
            this.btnVerify.UseVisualStyleBackColor = true;
            this.btnVerify.Click += new System.EventHandler(this.btnVerify_Click);
            // 
            // btnCalranexPCA
            // 
            this.btnCalranexPCA.AccessibleDescription = "Open Calranex PCA web page.";
            this.btnCalranexPCA.AccessibleName = "Calranex PCA";
            this.btnCalranexPCA.AccessibleRole = System.Windows.Forms.AccessibleRole.PushButton;
            this.btnCalranexPCA.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.btnCalranexPCA.AutoSize = true;
            this.btnCalranexPCA.Location = new System.Drawing.Point(3, 3);
            this.btnCalranexPCA.Name = "btnCalranexPCA";
            this.btnCalranexPCA.Size = new System.Drawing.Size(100, 23);
            this.btnCalranexPCA.TabIndex = 0;
            this.btnCalranexPCA.Text = "Calranex PCA";
            this.btnCalranexPCA.UseVisualStyleBackColor = true;
            this.btnCalranexPCA.Click += new System.EventHandler(this.btnCalranexPCA_Click);
            // 
            // textEmailAccountName
            // 
            this.textEmailAccountName.Anchor = ((System.Windows.Forms.AnchorStyles)((System.Windows.Forms.AnchorStyles.Left | System.Windows.Forms.AnchorStyles.Right)));
            this.textEmailAccountName.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.textEmailAccountName.Cursor = System.Windows.Forms.Cursors.Default;
            this.textEmailAccountName.Location = new System.Drawing.Point(139, 6);
            this.textEmailAccountName.Name = "textEmailAccountName";
            this.textEmailAccountName.ReadOnly = true;
            this.textEmailAccountName.Size = new System.Drawing.Size(212, 13);
            this.textEmailAccountName.TabIndex = 15;
            this.textEmailAccountName.TabStop = false;
            this.textEmailAccountName.WordWrap = false;
            // 
            // lblServerStatus
            // 
            this.lblServerStatus.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblServerStatus.AutoSize = true;
            this.lblServerStatus.Location = new System.Drawing.Point(3, 81);
            this.lblServerStatus.Name = "lblServerStatus";
            this.lblServerStatus.Size = new System.Drawing.Size(71, 13);
            this.lblServerStatus.TabIndex = 13;
            this.lblServerStatus.Text = "Server Status";
            // 
            // lblServerStatusText
            // 
            this.lblServerStatusText.Anchor = System.Windows.Forms.AnchorStyles.Left;
            this.lblServerStatusText.AutoSize = true;
            this.lblServerStatusText.Location = new System.Drawing.Point(139, 81);
            this.lblServerStatusText.Name = "lblServerStatusText";
            this.lblServerStatusText.Size = new System.Drawing.Size(53, 13);
            this.lblServerStatusText.TabIndex = 14;
            this.lblServerStatusText.Text = "Unknown";
            // 
            // Options
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.AutoSize = true;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(373, 351);
            this.Controls.Add(this.tableLayoutPanel1);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "Options";
            this.ShowIcon = false;
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterParent;
            this.Text = "Voice Server Options";
            this.Load += new System.EventHandler(this.Options_Load);
            this.tableLayoutPanel1.ResumeLayout(false);
            this.tableLayoutPanel1.PerformLayout();
            this.tableLayoutPanel2.ResumeLayout(false);
            this.tableLayoutPanel2.PerformLayout();
            this.ResumeLayout(false);
            this.PerformLayout();
        }

        private System.Windows.Forms.Button CancelOptions;
        private System.Windows.Forms.Button CloseOptions;
        private System.Windows.Forms.Label lblVoiceMailType;
        private System.Windows.Forms.Label lblUserName;
        private System.Windows.Forms.Label lblPassword;
        private System.Windows.Forms.Label lblPhoneNumber;
        private System.Windows.Forms.ComboBox VoiceMailTypeComboBox;
        private System.Windows.Forms.TextBox PhoneNumberTxtBox;
        private System.Windows.Forms.TextBox PasswordTxtBox;
        private System.Windows.Forms.TextBox UserNameTxtBox;
        private System.Windows.Forms.TextBox ServerNameTxtBox;
        private System.Windows.Forms.ComboBox RecordDeviceComboBox;
        private System.Windows.Forms.ComboBox PlaybackDeviceComboBox;
        private System.Windows.Forms.Label lblRecordDevice;
        private System.Windows.Forms.Label lblPlaybackDevice;
        private System.Windows.Forms.Label lblAccountName;
        private System.Windows.Forms.Label lblServerName;
        private System.Windows.Forms.Label lblRequiredField;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
        private System.Windows.Forms.TableLayoutPanel tableLayoutPanel2;
        private System.Windows.Forms.Button btnVerify;
        private System.Windows.Forms.Label lblServerStatus;
        private System.Windows.Forms.Label lblServerStatusText;
        private System.Windows.Forms.Button btnCalranexPCA;
        private System.Windows.Forms.TextBox textEmailAccountName;
    }
}
