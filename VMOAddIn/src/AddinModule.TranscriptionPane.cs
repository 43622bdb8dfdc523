/*
 * Shows voice-message transcriptions in a read-only text box inside an Outlook form region. The
 * constructor captures the active inspector and explorer wrappers, and the before-show handler
 * uses them to bind the pane and get the message and server, as the audio pane does. When
 * VisualLogic accepts the message, InitializeTranscriptionPane stores its database id, shows a
 * Loading placeholder and starts an asynchronous job. asynch_GetTranscriptions fetches the text
 * attachments into the transcriptions field, and asynch_ShowTranscriptions formats them into the
 * box, last entry first. The messageID and transcriptions fields carry state between the start of
 * the job and its two callbacks.
 */
using System;
using System.Windows.Forms;
using Outlook = Microsoft.Office.Interop.Outlook;
using VMOLibrary;
using VMOLibrary.ItemTracker;
using VMOLibrary.Asynch;
using VMOLibrary.Constants;
using VMOLibrary.CnxRestSvc;
using VMOLibrary.Logger;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using VMOLibrary.TaskPanes;
using AddinExpress.OL;
using System.Text;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VMOAddIn
{
    public class TranscriptionPane : ADXOlForm
    {
        #region Fields

        /// <summary>
        /// One static logger is shared by every TranscriptionPane instance.
        /// </summary>
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("TranscriptionPane");

        private ExplorerWrapperBase activeExplorerWrapper = null;
        /// <summary>
        /// Captured in the constructor; cleared by the before-show handler when CompareInspectors
        /// reports a mismatch.
        /// </summary>
        private InspectorWrapper activeInspectorWrapper = null;

        private System.Windows.Forms.TextBox transcriptionBox;
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// Written by InitializeTranscriptionPane before the asynchronous job starts, and read by
        /// asynch_GetTranscriptions to select the message.
        /// </summary>
        private String messageID = String.Empty;

        /// <summary>
        /// Decides whether the message is one whose transcriptions are shown.
        /// </summary>
        private VisualLogic visualLogic = new VisualLogic(true);

        #endregion

        #region Constructors

        public TranscriptionPane()
        {
            InitializeComponent();
            // Runs after InitializeComponent, so the localized title replaces the designer's
            // default text.
            LocalizeUIComponents();

            // When Servers.SafeInstance is null, both wrappers stay null and every before-show
            // event ends by hiding the pane.
            if (Servers.SafeInstance != null)
            {
                activeInspectorWrapper = InspectorWrapper.ActiveInspector;

                activeExplorerWrapper = ExplorerWrapperBase.ActiveExplorer;

                if ((activeInspectorWrapper == null) && (activeExplorerWrapper == null))
                {
                    logger.Error("TranscriptionPane is not associated with either an activeExplorerWrapper or activeInspectorWrapper");
                }
            }
        }
        #endregion

        //============================================================================
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }
            }
            base.Dispose(disposing);
        }
        //============================================================================
        private void InitializeComponent()
        {
            this.transcriptionBox = new System.Windows.Forms.TextBox();
            this.SuspendLayout();
            // 
            // transcriptionBox
            // 
            this.transcriptionBox.BackColor = System.Drawing.SystemColors.Window;
            this.transcriptionBox.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.transcriptionBox.Dock = System.Windows.Forms.DockStyle.Fill;
            this.transcriptionBox.Font = new System.Drawing.Font("Arial", 9F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(204)));
            this.transcriptionBox.Location = new System.Drawing.Point(0, 0);
            this.transcriptionBox.Margin = new System.Windows.Forms.Padding(5);
            this.transcriptionBox.Multiline = true;
            this.transcriptionBox.Name = "transcriptionBox";
            this.transcriptionBox.ReadOnly = true;
            this.transcriptionBox.ScrollBars = System.Windows.Forms.ScrollBars.Both;
            this.transcriptionBox.ShortcutsEnabled = false;
            this.transcriptionBox.Size = new System.Drawing.Size(606, 67);
            this.transcriptionBox.TabIndex = 1;

            // 
            // TranscriptionPane
            // 
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Inherit;
            this.AutoSizeMode = System.Windows.Forms.AutoSizeMode.GrowAndShrink;
            this.ClientSize = new System.Drawing.Size(606, 67);
            this.Controls.Add(this.transcriptionBox);
            this.Name = "TranscriptionPane";
            this.ShowIcon = false;
            this.Text = "Transcription";
            this.ADXBeforeFormShow += new AddinExpress.OL.ADXOlForm.BeforeFormShow_EventHandler(this.TranscriptionPane_ADXBeforeFormShow);
            this.ResumeLayout(false);
            this.PerformLayout();
        }
        //================================================================
        public void InitializeTranscriptionPane(BaseServer server, Outlook.MailItem msg)
        {
            // Unlike the audio pane, server and msg are passed to VisualLogic without a null check
            // here.
            using (logger.LogMethod())
            {
                if (IsDisposed)
                {
                    return;
                }

                if (visualLogic.Visible(server, msg))
                {
                    // Must be set before the job starts, because the fetch callback reads this
                    // field rather than taking the id as an argument.
                    messageID = server.GetMessageDbId(msg);

                    // Starts the job with asynch_GetTranscriptions as the work and
                    // asynch_ShowTranscriptions as the completion, both sharing this instance's
                    // fields.
                    AsynchServerBased.CreateAndStart(server, asynch_GetTranscriptions, asynch_ShowTranscriptions, null);

                    // The centered Loading text stays until the completion callback replaces it.
                    transcriptionBox.TextAlign = HorizontalAlignment.Center;
                    transcriptionBox.Text = LanguageUtils.GetSafeLocalizedString("Loading");

                    this.Show();
                }
                else
                {
                    this.Hide();
                }
            }
        }
        //=========================================================================
        private bool CompareInspectors(Outlook.Inspector targetInspector)
        {
            logger.Info("ENTER TranscriptionPane.CompareInspectors");
            // Starts as true; only a null input, a failed lookup, an exception or a differing
            // window handle turns it false.
            bool retVal = true;

            if (targetInspector == null)
            {
                logger.Info("The Inspector object passed into the method is null.  Can not compare Inspectors.");
                retVal = false;
            }
            else if (activeInspectorWrapper == null)
            {
                logger.Info("The currently active Inspector reference held by the transcription pane is null.  Can not compare inspectors.");
                retVal = false;
            }
            else
            {
                Outlook.Inspector existingInspector = null;
                Outlook.MailItem mailItem = null;

                try
                {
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

                                if (targetInspector.Equals(existingInspector) == false)
                                {
                                    retVal = false;
                                }
                            }
                            else
                            {
                                IntPtr window1Handle, window2Handle;
                                // The same native window handle from both inspectors is taken to
                                // mean the same inspector.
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
                    // Both COM references obtained in this method are released on every path; the
                    // caller's inspector is not released.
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
            logger.Info("EXIT TranscriptionPane.CompareInspectors");
            return retVal;
        }
        #region Event Handlers

        private void TranscriptionPane_ADXBeforeFormShow()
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
                    // InspectorObj is null when the pane is hosted in an explorer, which sends
                    // control to the later branches.
                    Outlook.Inspector inspector = (Outlook.Inspector)InspectorObj;
                    if ((activeInspectorWrapper == null) && (inspector != null))
                    {
                        // Indicates that the message was opened via "mail recipient" or a shortcut that performs mail recipient
                        logger.Info("Setting Transcription Pane visibility to: HIDE reason=message opened using send to --> mail recipient.");
                        this.Hide();
                    }
                    else if ((activeInspectorWrapper != null) && (inspector != null))
                    {                        
                        bool areInspectorsIdentical = this.CompareInspectors(inspector);

                        if (areInspectorsIdentical == false)
                        {
                            // There has been a past instance of this within the addin which results in the Inspector being an older instance
                            // This usually occurs in complicated relative environments
                            logger.Info("Setting Transcription Pane visibility to: HIDE reason=new message may have been opened using send to --> mail recipient.");
                            // Dropping the wrapper keeps later before-show events from binding
                            // this pane to the mismatched inspector.
                            activeInspectorWrapper = null;
                            this.Hide();
                        }
                        else
                        {
                            activeInspectorWrapper.TranscriptionPane = this;
                            // The returned msg is released in the finally block after
                            // InitializeTranscriptionPane has started the fetch, which uses only
                            // the stored messageID.
                            activeInspectorWrapper.GetOriginalItemAndServer(out msg, out server);
                            InitializeTranscriptionPane(server, msg);
                        }
                    }
                    else if (activeInspectorWrapper != null)
                    {
                        activeInspectorWrapper.TranscriptionPane = this;
                        activeInspectorWrapper.GetOriginalItemAndServer(out msg, out server);
                        InitializeTranscriptionPane(server, msg);
                    }
                    else if (activeExplorerWrapper != null)
                    {
                        activeExplorerWrapper.TranscriptionPane = this;
                        activeExplorerWrapper.GetOriginalItemAndServer(out msg, out server);
                        InitializeTranscriptionPane(server, msg);
                    }
                    else
                    {
                        logger.Info("Setting Transcription Pane visible to: HIDE reason=no active ExplorerWrapper or activeInspectorWrapper");
                        this.Hide();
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
        //============================================================================
        // Methods for AsynchServerBased.CreateAndStart() pattern

        List<string> transcriptions;

        /// <summary>
        /// The fetched list goes into the shared transcriptions field rather than being passed to
        /// the completion callback.
        /// </summary>
        private void asynch_GetTranscriptions(AsynchBase asynch)
        {
            // Cleared first, so a fetch that throws leaves no earlier message's transcriptions.
            transcriptions = null;
            // When the job is not server-based, transcriptions stays null and the completion shows
            // the no-transcription text.
            AsynchServerBased actual_asynch = asynch as AsynchServerBased;

            if (actual_asynch != null)
            {
                using (CxnMessageAccessor cMessageAccessor = new CxnMessageAccessor(actual_asynch.Server))
                {
                    // The error value filled in by the accessor is not inspected; only the
                    // returned list is used.
                    ServerError error = ServerError.None;
                    transcriptions = new List<string>(cMessageAccessor.GetTextAttachmentList(messageID, ref error));
                }
            }
        }

        /// <summary>
        /// The exception argument is not examined. A null or empty list, including one left by a
        /// failed fetch, shows the centered no-transcription text.
        /// </summary>
        private void asynch_ShowTranscriptions(AsynchBase asynch, Exception e)
        {
            if (transcriptions != null && transcriptions.Count > 0)
            {
                StringBuilder sb = new StringBuilder();

                // Walks the list from last to first, so ["a","b","c"] becomes c, a blank line, b,
                // a blank line, a. The separator is added only while i > 0, so nothing trails the
                // final entry.
                for (int i = transcriptions.Count - 1; i > -1; i--)
                {
                    // Carriage returns, line feeds and tabs are removed, not replaced by spaces,
                    // so "one\r\ntwo" becomes "onetwo".
                    string transcript = transcriptions[i].Replace("\r", string.Empty);
                    transcript = transcript.Replace("\n", string.Empty);
                    transcript = transcript.Replace("\t", string.Empty);
                    transcript = transcript.Trim();

                    // An entry that is empty after cleanup is shown as the localized
                    // no-transcription text, so it still takes its own slot.
                    if (string.IsNullOrEmpty(transcript))
                    {
                        transcript = LanguageUtils.GetSafeLocalizedString("NoTranscriptionAvailable");
                    }

                    sb.Append(transcript);
                    if (i > 0)
                    {
                        sb.Append(System.Environment.NewLine);
                        sb.Append(System.Environment.NewLine);
                    }
                }

                // Aligns the text to the reading direction of the current UI language, replacing
                // the centered Loading alignment.
                if (LanguageUtils.IsCurrentLanguageRightToLeft())
                {
                    transcriptionBox.TextAlign = HorizontalAlignment.Right;
                }
                else
                {
                    transcriptionBox.TextAlign = HorizontalAlignment.Left;
                }

                transcriptionBox.Text = sb.ToString();
            }
            else
            {
                transcriptionBox.TextAlign = HorizontalAlignment.Center;
                transcriptionBox.Text = LanguageUtils.GetSafeLocalizedString("NoTranscriptionAvailable");
            }
        }
        //==================================================================

        private void LocalizeUIComponents()
        {
            // Runs from the constructor after InitializeComponent, so the localized title replaces
            // the designer's default text.
            this.Text = LanguageUtils.GetSafeLocalizedString("Transcription");
        }
    }
}
