/*
 * Hosts an audio control for voice messages in an Outlook form region, and shows or hides itself
 * for the message at hand. The constructor captures the active inspector and explorer wrappers.
 * When Add-in Express raises the before-show event, the pane picks the wrapper that owns it and
 * gets the original mail item and server from that wrapper. It then calls InitializeAudioPane,
 * which classifies the message source, sets the window title and shows or hides the pane.
 * CompareInspectors catches a pane attached to an inspector other than the one holding the
 * captured wrapper's message. Every mail item and inspector obtained along the way is released in
 * a finally block.
 */
using System;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using VMOLibrary;
using VMOLibrary.ItemTracker;
using VMOLibrary.Audio;
using VMOLibrary.Constants;
using VMOLibrary.Logger;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using VMOLibrary.TaskPanes;
using AddinExpress.OL;
using System.Runtime.InteropServices;

namespace VMOAddIn
{
    public class AudioPane : ADXOlForm
    {
        #region Fields

        /// <summary>
        /// One static logger is shared by every AudioPane instance.
        /// </summary>
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("AudioPane");

        private System.Windows.Forms.Label label1;
        /// <summary>
        /// Set by InitializeAudioPane and passed on to audioControl.Initialize when audio is
        /// initialized.
        /// </summary>
        private MailItemEventHandler m_MsgEventHandler;
        private AudioControl audioControl;
        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Captured once in the constructor and never refreshed. When a wrapper is present, the
        /// before-show handler tries the inspector wrapper before the explorer wrapper.
        /// </summary>
        private ExplorerWrapperBase activeExplorerWrapper = null;
        /// <summary>
        /// Cleared by the before-show handler when CompareInspectors reports a mismatch. After
        /// that, a later before-show with an attached inspector takes the first branch and hides
        /// the pane.
        /// </summary>
        private InspectorWrapper activeInspectorWrapper = null;

        /// <summary>
        /// Decides whether a message is shown as a UCXn voice message; InitializeAudioPane consults
        /// it before the Unity and arbitrary-file checks.
        /// </summary>
        private VisualLogic visualLogic = new VisualLogic(false);

        #endregion

        #region Constructor

        public AudioPane()
        {
            InitializeComponent();

            // When Servers.SafeInstance is null, both wrappers stay null, so every later
            // before-show event ends in one of the hiding branches.
            if (Servers.SafeInstance != null)
            {
                activeInspectorWrapper = InspectorWrapper.ActiveInspector;

                activeExplorerWrapper = ExplorerWrapperBase.ActiveExplorer;

                if ((activeInspectorWrapper == null) && (activeExplorerWrapper == null))
                {
                    logger.Error("AudioPane is not associated with either an activeExplorerWrapper or activeInspectorWrapper");
                }
            }

            logger.Info("Audio Control created");
        }
        #endregion
        //=====================================================================================
        public AudioControl GetAudioControl()
        {
            return audioControl;
        }
        //======================================================================
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                // The audio manager is cleaned up before the designer components are disposed, and
                // only on an explicit dispose, not during finalization.
                if ((audioControl != null) && (audioControl.AudioManager != null))
                {
                    audioControl.AudioManager.Cleanup();
                }

                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        //======================================================================
        #region Component Designer generated code
        private void InitializeComponent()
        {
            this.label1 = new System.Windows.Forms.Label();
            this.audioControl = new VMOLibrary.TaskPanes.AudioControl();
            this.SuspendLayout();
            // 
            // label1
            // 
            this.label1.AutoSize = true;
            this.label1.Location = new System.Drawing.Point(24, 19);
            this.label1.Name = "label1";
            this.label1.Size = new System.Drawing.Size(0, 13);
            this.label1.TabIndex = 0;
            // 
            // audioControl
            // 
            this.audioControl.AccessibleName = "The Audio Pane";
            this.audioControl.AllowDrop = true;
            this.audioControl.AutoSize = true;
            this.audioControl.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.audioControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.audioControl.HasRecorded = false;
            this.audioControl.Location = new System.Drawing.Point(0, 0);
            this.audioControl.Margin = new System.Windows.Forms.Padding(0);
            this.audioControl.MaximumSize = new System.Drawing.Size(500, 35);
            this.audioControl.MinimumSize = new System.Drawing.Size(200, 35);
            this.audioControl.Name = "audioControl";
            this.audioControl.PlaybackDevice = null;
            this.audioControl.RecordDevice = null;
            this.audioControl.Size = new System.Drawing.Size(500, 35);
            this.audioControl.StatusText = "";
            this.audioControl.TabIndex = 1;
            // 
            // AudioPane
            // 
            this.AutoScaleBaseSize = new System.Drawing.Size(5, 13);
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(606, 39);
            this.ControlBox = false;
            this.Controls.Add(this.audioControl);
            this.Controls.Add(this.label1);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "AudioPane";
            this.ShowIcon = false;
            this.Text = "Voice Message";
            this.ADXBeforeFormShow += new AddinExpress.OL.ADXOlForm.BeforeFormShow_EventHandler(this.AudioPane_ADXBeforeFormShow);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion
        //============================================================================
        private bool CompareInspectors(Outlook.Inspector targetInspector)
        {
            logger.Info("ENTER AudioPane.CompareInspectors");
            // Starts as true; only a null input, a failed lookup, an exception or a differing
            // window turns it false, so the Word-editor branch leaves it true without comparing
            // anything.
            bool retVal = true;

            if (targetInspector == null)
            {
                logger.Info("The Inspector object passed into the method is null.  Can not compare Inspectors.");
                retVal = false;
            }
            else if (activeInspectorWrapper == null)
            {
                logger.Info("The currently active Inspector reference held by the audio pane is null.  Can not compare inspectors.");
                retVal = false;
            }
            else
            {
                Outlook.Inspector existingInspector = null;
                Outlook.MailItem mailItem = null;

                try
                {
                    // The wrapper's message is used only to reach its inspector; it is released in
                    // the finally block.
                    mailItem = activeInspectorWrapper.Message;
                    if (mailItem == null)
                    {
                        logger.Error("Failed to obtain the MailItem in the InspectorWrapper.");
                        retVal = false;
                    }
                    else
                    {
                        existingInspector = mailItem.GetInspector;
                        if (existingInspector == null)
                        {
                            logger.Info("Failed to get the Outlook.Inspector reference from a MailItem.");
                            retVal = false;
                        }
                        else
                        {
                            IOleWindow inspectorObjWindow = targetInspector as IOleWindow;
                            IOleWindow existingInspectorObjWindow = existingInspector as IOleWindow;

                            // With Outlook 2003 or earlier and Word as the editor, no comparison
                            // is made and the inspectors count as identical.
                            if (OutlookInfo.LessThanOrEqual(OutlookVersion.OK2003) && existingInspector.IsWordMail() == true)
                            {
                                logger.Info("Using Outlook 2003 with MS Word as the editor. Can not compare Inspector objects.");
                                retVal = true;
                            }
                            else if (existingInspectorObjWindow == null || inspectorObjWindow == null)
                            {
                                logger.Error("Failed to obtain the IOleWindow for one or both Inspectors. A direct comparison of the Inspectors will be done instead.");

                                // Without IOleWindow on both objects, the fallback is Equals on
                                // the two COM references.
                                if (targetInspector.Equals(existingInspector) == false)
                                {
                                    retVal = false;
                                }
                            }
                            else
                            {
                                // GetWindow returns the native window handle of each inspector;
                                // the same handle means the same inspector window.
                                IntPtr window1Handle, window2Handle;
                                inspectorObjWindow.GetWindow(out window1Handle);
                                existingInspectorObjWindow.GetWindow(out window2Handle);

                                if (window1Handle != window2Handle)
                                {
                                    retVal = false;
                                }
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    // A comparison that throws cannot show the inspectors are the same.
                    logger.ErrorException("Exception caught.", e);
                    retVal = false;
                }
                finally
                {
                    // Both COM references obtained in this method are released here on every path,
                    // including after an exception; the caller's targetInspector is not released.
                    if (mailItem != null)
                    {
                        ComUtil.ReleaseComObject(mailItem);
                        mailItem = null;
                    }

                    if (existingInspector != null)
                    {
                        ComUtil.ReleaseComObject(existingInspector);
                        existingInspector = null;
                    }
                }
            }

            logger.Info(String.Format("The inspectors {0} identical.", (retVal) ? "are" : "are not"));
            logger.Info("EXIT AudioPane.CompareInspectors");
            return retVal;
        }
        //============================================================================
        #region Event Handlers

        private void AudioPane_ADXBeforeFormShow()
        {
            using (logger.LogMethod())
            {
                if (IsDisposed)
                {
                    return;
                }

                Outlook.MailItem msg = null;
                BaseServer server = null;
                
                try
                {
                    // May be null, so each ribbon change below checks it first.
                    AddinModule main = AddinExpress.MSO.ADXAddinModule.CurrentInstance as AddinModule;

                    // InspectorObj is null when the pane is hosted in an explorer, which sends
                    // control to the later branches.
                    Outlook.Inspector inspector = (Outlook.Inspector)InspectorObj;
                    if ((activeInspectorWrapper == null) && (inspector != null))
                    {
                        // Indicates that the message was opened via "mail recipient" or a shortcut that performs mail recipient
                        logger.Info("Setting Audio Pane visibility to: HIDE reason=message opened using send to --> mail recipient.");
                        Hide();
                        
                        // The ribbon groups are hidden only on Outlook 2007 or later.
                        if ((main != null) && OutlookInfo.GreaterThanOrEqual(OutlookVersion.OK2007))
                        {
                            main.adxRibbonComposeVoiceMessageGroup.Visible = false;
                            main.adxRibbonComposeDevices.Visible = false;
                        }
                    }
                    else if ((activeInspectorWrapper != null) && (inspector != null))
                    {                        
                        bool areInspectorsIdentical = this.CompareInspectors(inspector);

                        if (areInspectorsIdentical == false)
                        {
                            // There has been a past instance of this within the addin which results in the Inspector being an older instance
                            // This usually occurs in complicated relative environments
                            logger.Info("Setting Audio Pane visibility to: HIDE reason=new message may have been opened using send to --> mail recipient.");
                            // Dropping the wrapper keeps later before-show events from binding
                            // this pane to the mismatched inspector.
                            activeInspectorWrapper = null;
                            Hide();

                            if ((main != null) && OutlookInfo.GreaterThanOrEqual(OutlookVersion.OK2007))
                            {
                                main.adxRibbonComposeVoiceMessageGroup.Visible = false;
                                main.adxRibbonComposeDevices.Visible = false;
                            }
                        }
                        else
                        {
                            activeInspectorWrapper.AudioPane = this;
                            // The msg returned here is released in the finally block below once
                            // initialization finishes.
                            activeInspectorWrapper.GetOriginalItemAndServer(out msg, out server);
                            // InitializeAudio is false, so only visibility and the title are set
                            // here, and audioControl.Initialize is not called.
                            InitializeAudioPane(activeInspectorWrapper, server, msg, false);
                        }
                    }
                    else if (activeInspectorWrapper != null)
                    {
                        activeInspectorWrapper.AudioPane = this;
                        activeInspectorWrapper.GetOriginalItemAndServer(out msg, out server);
                        InitializeAudioPane(activeInspectorWrapper, server, msg, false);
                    }
                    else if (activeExplorerWrapper != null)
                    {
                        activeExplorerWrapper.AudioPane = this;
                        activeExplorerWrapper.GetOriginalItemAndServer(out msg, out server);
                        InitializeAudioPane(activeExplorerWrapper, server, msg, false);
                    }
                    else
                    {
                        logger.Info("Setting Audio Pane visibility to: HIDE reason=no activeInspectorWrapper or activeExplorerWrapper");
                        Hide();
                    }
                }
                finally
                {
                    // Only the mail item is released; server is left as returned.
                    if (msg != null)
                    {
                        ComUtil.ReleaseComObject(msg);
                    }
                }
            }
        }
        #endregion

        #region TaskPane utilities

        /// <summary>
        /// Stores the handler, then classifies the message. If VisualLogic says it is visible, the
        /// source is UCXn. Otherwise, only when server.m_upload_play is set, the message is checked
        /// as Unity and then as an arbitrary file; anything else is Default and hidden. The chosen
        /// source type is written onto the server object. When msg or server is null, nothing is
        /// classified and the pane is hidden.
        /// </summary>
        public void InitializeAudioPane(MailItemEventHandler handler, BaseServer server, Outlook.MailItem msg, bool InitializeAudio)
        {
            using (logger.LogMethod())
            {
                m_MsgEventHandler = handler;

                bool showAudioControl = false;

                if ((msg != null) && (server != null))
                {
                    if (visualLogic.Visible(server, msg))
                    {
                        showAudioControl = true;
                        server.m_voicemsgsourcetype = VoiceMsgSourceType.UCXn;
                    }
                    else
                    {
                        if (server.m_upload_play == true)
                        {
                            if (visualLogic.IsUnityMsg(msg))
                            {
                                showAudioControl = true;
                                server.m_voicemsgsourcetype = VoiceMsgSourceType.Unity;
                            }
                            else if (visualLogic.IsArbitraryFile(msg))
                            {
                                showAudioControl = true;
                                server.m_voicemsgsourcetype = VoiceMsgSourceType.Arbitrary;
                            }
                            else
                            {
                                showAudioControl = false;
                                server.m_voicemsgsourcetype = VoiceMsgSourceType.Default;
                            }
                        }
                        else
                        {
                            showAudioControl = false;
                            server.m_voicemsgsourcetype = VoiceMsgSourceType.Default;
                        }
                    }
                }

                // Classification above still runs on a disposed pane; only Show, Hide and the
                // control setup are skipped.
                if (!IsDisposed)
                {
                    if (showAudioControl)
                    {
                        // Callers pass true to set up the audio control; the before-show handler
                        // passes false.
                        if (InitializeAudio)
                        {
                            audioControl.Initialize(m_MsgEventHandler, server);
                        }

                        // server is non-null here, because showAudioControl becomes true only
                        // inside the msg-and-server check.
                        SetAudioPaneTitle(server, msg, server.m_voicemsgsourcetype);
                        Show();
                    }
                    else
                    {
                        Hide();
                    }
                }
            }
        }

        /// <summary>
        /// Builds the title as a source prefix followed by a localized header chosen by security
        /// and privacy. For example, a Unity message that is secure but not private gets "Unity : "
        /// followed by the AudioHeaderSecure text. When server or msg is null, the title is left
        /// unchanged.
        /// </summary>
        public void SetAudioPaneTitle(BaseServer server, Outlook.MailItem msg, VoiceMsgSourceType msgsourcetype)
        {
            if ((server != null) && (msg != null))
            {
                // Evaluated for every source type, including Arbitrary, where the result is not
                // used.
                bool isSecure = server.isSecureMessage(msg);
                string mtype = String.Empty;

                switch (msgsourcetype)
                {
                    case VoiceMsgSourceType.UCXn:
                        {
                            mtype = string.Empty;
                            break;
                        }
                    case VoiceMsgSourceType.Unity:
                        {
                            mtype = "Unity : ";
                            break;
                        }
                    case VoiceMsgSourceType.Arbitrary:
                        {
                            mtype = "Wav File ";
                            break;
                        }
                    default:
                        {
                            mtype = string.Empty;
                            break;
                        }
                }

                // For arbitrary files the title is just the prefix, with no security or privacy
                // header.
                if (msgsourcetype == VoiceMsgSourceType.Arbitrary)
                {
                    this.Text = mtype;
                    return;
                }

                // The private-and-secure header is checked first, so a message that is both never
                // falls through to the secure-only header.
                if ((isSecure == true) && (msg.Sensitivity == Outlook.OlSensitivity.olPrivate))
                {
                    this.Text = LanguageUtils.GetSafeLocalizedString("AudioHeaderPrivateSecure");
                }
                else if (isSecure == true)
                {
                    this.Text = LanguageUtils.GetSafeLocalizedString("AudioHeaderSecure");
                }
                else if (msg.Sensitivity == Outlook.OlSensitivity.olPrivate)
                {
                    this.Text = LanguageUtils.GetSafeLocalizedString("AudioHeaderPrivate");
                }
                else
                {
                    this.Text = LanguageUtils.GetSafeLocalizedString("AudioHeaderNormal");
                }

                // The prefix is empty for UCXn and Default sources, so their title is the
                // localized header alone.
                this.Text = mtype + this.Text;
            }
        }

        #endregion
    }
}
