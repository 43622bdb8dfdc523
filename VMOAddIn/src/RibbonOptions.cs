using System;
using System.Drawing;
using System.Windows.Forms;
using AddinExpress.MSO;
using VMOLibrary.Logger;
using VMOLibrary.Utils;

namespace VMOAddIn
{
    /// <summary>
    /// The Settings dialog of the ribbon: the options control with the accounts linked to voice
    /// servers, and OK / Cancel. OK saves the settings the Outlook Options page saves on Apply.
    /// </summary>
    public class RibbonOptions : Form
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("RibbonOptions");
        private OptionsControl m_OptionsControl;

        public RibbonOptions()
        {
            Text = LanguageUtils.GetSafeLocalizedString("Settings");
            StartPosition = FormStartPosition.CenterScreen;
            ClientSize = new Size(480, 520);

            m_OptionsControl = new OptionsControl();
            m_OptionsControl.Dock = DockStyle.Fill;

            FlowLayoutPanel buttons = new FlowLayoutPanel();
            buttons.Dock = DockStyle.Bottom;
            buttons.FlowDirection = FlowDirection.RightToLeft;
            buttons.AutoSize = true;
            Button cancel = new Button();
            cancel.Text = LanguageUtils.GetSafeLocalizedString("Cancel");
            cancel.DialogResult = DialogResult.Cancel;
            Button ok = new Button();
            ok.Text = LanguageUtils.GetSafeLocalizedString("OK");
            ok.DialogResult = DialogResult.OK;
            ok.Click += (sender, e) => m_OptionsControl.SaveOptions();
            buttons.Controls.AddRange(new Control[] { cancel, ok });
            AcceptButton = ok;
            CancelButton = cancel;

            Controls.Add(m_OptionsControl);
            Controls.Add(buttons);
            Load += RibbonOptions_Load;
        }

        private void RibbonOptions_Load(object sender, EventArgs e)
        {
            using (logger.LogMethod())
            {
                m_OptionsControl.Module = ADXAddinModule.CurrentInstance as AddinModule;
                m_OptionsControl.LoadDebugOptions();
                m_OptionsControl.LoadLanguageOptions();
                m_OptionsControl.InitializeUI();
            }
        }
    }
}
