/*
 * Hosts an OptionsControl inside an Add-in Express Outlook property page. On page load it
 * subscribes to the control's modified event, loads debug and language options, builds the
 * control's UI, and only then sets a flag. From that point on, modifications report a status
 * change to the host. Apply saves the options through the control, and the control receives the
 * add-in module when its own Load fires.
 */
using System;
using System.Windows.Forms;
using VMOLibrary.Logger;

using AddinExpress.MSO;
using VMOLibrary.Utils;

namespace VMOAddIn
{
	/// <summary>
	/// Summary description for OptionsPage.
	/// </summary>
	[System.Runtime.InteropServices.ProgIdAttribute("VMOAddIn.OptionsPage")]
	[System.Runtime.InteropServices.GuidAttribute("4EE34630-D339-40CE-AC43-1C7DECC86BAE")]
	public class OptionsPage : ADXOlPropertyPage
	{
		private static NLoggerEndPoint logger = NLogger.GetLoggerModule("OptionsPage");

		/// <summary>
		/// Stays false until OptionsPage_Load finishes, so modified events raised while options
		/// load and the UI is built do not call OnStatusChange.
		/// </summary>
		private bool loaded = false;
		private OptionsControl optionsControl;
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.Container components = null;

		public OptionsPage()
		{
			// This call is required by the Windows.Forms Designer.
			InitializeComponent();
		}

		#region Component Designer generated code
		/// <summary>
		/// Required method for Designer support - do not modify
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
			this.optionsControl = new OptionsControl();
			this.SuspendLayout();
			// 
			// optionsControl
			// 
			this.optionsControl.AutoScroll = true;
			this.optionsControl.AutoSize = true;
			this.optionsControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.optionsControl.Dock = System.Windows.Forms.DockStyle.Fill;
			this.optionsControl.Location = new System.Drawing.Point(0, 0);
			this.optionsControl.Module = null;
			this.optionsControl.Name = "optionsControl";
			this.optionsControl.RightToLeft = System.Windows.Forms.RightToLeft.No;
			this.optionsControl.Size = new System.Drawing.Size(464, 467);
			this.optionsControl.TabIndex = 0;
			this.optionsControl.Load += new System.EventHandler(this.optionsControl_Load);
			// 
			// OptionsPage
			// 
			this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
			this.Controls.Add(this.optionsControl);
			this.Name = "OptionsPage";
			this.Size = new System.Drawing.Size(464, 467);
			this.Load += new System.EventHandler(this.OptionsPage_Load);
			this.Apply += new System.EventHandler(this.OptionsPage_Apply);
			this.Dirty += new AddinExpress.MSO.ADXDirty_EventHandler(this.OptionsPage_Dirty);
			this.ResumeLayout(false);
			this.PerformLayout();

		}
		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}
		private void OptionsPage_Apply(object sender, System.EventArgs e)
		{
			optionsControl.SaveOptions();
		}

		private void OptionsPage_Dirty(object sender, AddinExpress.MSO.ADXDirtyEventArgs e)
		{
			// Reports the page as dirty on every query, whatever the control's state.
			e.Dirty = true;
		}

		private void OptionsPage_Load(object sender, System.EventArgs e)
		{
			using (logger.LogMethod())
			{
				optionsControl.OnModifiedEvent += new EventHandler<EventArgs>(OptionsControl_OnModifiedEvent);
				optionsControl.LoadDebugOptions();
				optionsControl.LoadLanguageOptions();
				optionsControl.InitializeUI();
				loaded = true;
			}
		}

		private void OptionsControl_OnModifiedEvent(object sender, EventArgs e)
		{
			if (loaded)
			{
				OnStatusChange();
			}
		}

		private void optionsControl_Load(object sender, System.EventArgs e)
		{
			// The "as" cast yields null if the current instance is not an AddinModule, leaving the
			// control's Module null.
			AddinModule module = ADXAddinModule.CurrentInstance as AddinModule;

			// Now that the options control has been loaded, set the module reference
			optionsControl.Module = module;
		}
	}
}
