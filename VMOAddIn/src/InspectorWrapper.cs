using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using System.Security;
using System.Security.Cryptography.X509Certificates;
using System.Security.Cryptography;
using System.Threading;
using System.Diagnostics;
using System.Globalization;
using Outlook = Microsoft.Office.Interop.Outlook;
using Office = Microsoft.Office.Core;
using AddinExpress.MSO;
using AddinExpress.OL;
using VMOLibrary.ItemTracker;
using VMOLibrary.CnxRestSvc;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using System.Timers;
using Timer = System.Timers.Timer;
using VMOLibrary.Audio;
using VMOLibrary;
using VMOLibrary.Asynch;
using VMOLibrary.TaskPanes;
using VMOLibrary.Logger;


namespace VMOAddIn
{
    /// <summary>
    /// Helper for doing things with the inspector without knowning if it is an explorer or an inspector it is wrapping.
    /// </summary>
    class InspectorWrapper : MailItemEventHandler
    {
        // All this inheriting just to add an ID to indicate which editor updated the UI.
        public class InvalidateEventArgs : EventArgs
        {
            /// <summary>
            /// The ID tells which editor caused the UI refresh.
            /// </summary>
            private string m_ControlID;
            public InvalidateEventArgs(string controlID)
            {
                m_ControlID = controlID;
            }

            public string ControlID
            {
                get { return m_ControlID; }
            }
        }

        

        #region static
        private static VMOLibrary.Logger.NLoggerEndPoint logger = VMOLibrary.Logger.NLogger.GetLoggerModule("VMOAddIn.InspectorWrapper");

        /// <summary>
        /// Shared across all inspectors. It is set on Activate and cleared on Deactivate.
        /// </summary>
        public static InspectorWrapper ActiveInspector = null;
        #endregion

        #region private variables
        // The set of controls that we have given.
        private Control m_control = null;
        private Outlook.Inspector m_Window = null;
        MessageCapability m_Capabilities = new MessageCapability(); 
        // Event wrapper for all the MailItem events.  Since all the email viewers need the same
        // information we can listen in on all the viewers and figure out if it is us handling it,
        // and which inspector it is handled for.
        ItemEventWrapper m_ItemEventWrapper = null;
        AddinModule m_Module = null;
        private ADXOlFormsCollectionItem formsCollectionItem;
        private BaseServer m_Server = null;
        private Timer m_StartDisplayTimer = null;
        private Timer m_OL2003withWordInspectorClose = null;
        private bool b_CancelMessage = false;

        private bool m_IsVoiceMessage = false;
        private bool m_IsVoiceMessageSecure = false;
        private bool m_IsForwardToVoiceMessage = false;
        private bool m_IsReplyToVoiceMessage = false;
        private bool m_SetSendingAccountForOutlook2003=false;

        private bool m_UsingOL2003withWordAsEditor = false;
        /// <summary>
        /// Written on the UI thread and read by the secure-send worker.
        /// </summary>
        volatile private bool b_CancelRequested = false;
        private string m_TRaPMessageID = "";

        string m_ForwardSecureOrigMsgId = null;
        int m_TimerTicksLeft = 0;

        //Task Panes
        AudioPane m_AudioPane = null;
        TranscriptionPane m_TranscritptionPane = null;
        AudioControl m_AudioControl = null;
        private ProcessingWindow pleaseWait;
        private MessageAction m_MsgAction = MessageAction.DoNothing;
        private ServerError m_ServerError;
        /// <summary>
        /// Built by PrepareSecureMessageSend and used by the worker thread.
        /// </summary>
        private Dictionary<FormData, Object> m_SecureMsgFormDataDic;
        bool b_ForwardSecure = false;
        #endregion
             

        private VisualLogic visualLogic;

        /// <summary>
        /// Wraps the window of a mail item: follows the window's activation and the item's events,
        /// and shows the voice message UI once the window's panes exist.
        /// </summary>
        public InspectorWrapper(AddinModule module, Outlook.Inspector inspector, ADXOlFormsCollectionItem formsItem)
        {
            using (logger.LogMethod())
            {
                m_Module = module;
                m_Window = inspector;
                formsCollectionItem = formsItem;

                Outlook.MailItem msg = this.Message;
                try
                {
                    // A received or saved voice message opens as one; the display timer then sets
                    // its server and UI.
                    m_IsVoiceMessage = (msg != null) && Servers.Instance.IsAVoiceMail(msg);

                    // A reply or forward the server prepared (see ItemTracking) is marked on the
                    // draft; the send checks read these flags.
                    if (msg != null)
                    {
                        MessagePropertyUtils.OriginType origin = MessagePropertyUtils.GetOriginType(msg);
                        m_IsForwardToVoiceMessage = (origin == MessagePropertyUtils.OriginType.Forward);
                        m_IsReplyToVoiceMessage = (origin == MessagePropertyUtils.OriginType.Reply) || (origin == MessagePropertyUtils.OriginType.ReplyAll);
                    }

                    m_ItemEventWrapper = new ItemEventWrapper(this, module);
                    m_ItemEventWrapper.ConnectTo(msg, true);
                }
                finally
                {
                    if (msg != null)
                    {
                        ComUtil.ReleaseComObject(msg);
                    }
                }

                // Polls every 250 ms, for at most 10 s, until the panes of this window exist.
                m_TimerTicksLeft = 40;
                m_StartDisplayTimer = new Timer(250);
                m_StartDisplayTimer.AutoReset = false;
                m_StartDisplayTimer.Elapsed += DisplayTimerElapsed;

                m_OL2003withWordInspectorClose = new Timer(100);
                m_OL2003withWordInspectorClose.AutoReset = false;
                m_OL2003withWordInspectorClose.Elapsed += OL2003withWordInspectorClose_Elapsed;

                ((Outlook.InspectorEvents_10_Event)inspector).Activate += InspectorWrapper_Activate;
                ((Outlook.InspectorEvents_10_Event)inspector).Deactivate += InspectorWrapper_Deactivate;
                Servers.Instance.ServerHasChanged += HandleServerHasChanged;
            }
        }

        void InspectorWrapper_Deactivate()
        {
            logger.Info("The currently active inspector is changing.");
            InspectorWrapper.ActiveInspector = null;
        }


        public void AsynchNotifyOnError(object sender, AsynchArgs e)
        {
           
        }

        public void AsynchNotifyWhenDone(object sender, AsynchArgs e)
        {
           
        }

        void AudioControl_StateHasChanged(object sender, EventArgs e)
        {
            //If one is playing or recording disable changing recordpb controls so that
            // the device won't get changed out from under what is operating
            if (m_AudioControl != null)
            {
                // The same condition applies to every device picker. A device cannot change while
                // audio is playing or recording through it.
                this.m_Module.adxComposePlaybackDevices.Enabled = (!m_AudioControl.IsPlaying && !m_AudioControl.IsRecording);
                this.m_Module.adxComposeRecordDevices.Enabled = (!m_AudioControl.IsPlaying && !m_AudioControl.IsRecording);
                this.m_Module.adxReadPlaybackDevice.Enabled = (!m_AudioControl.IsPlaying && !m_AudioControl.IsRecording);
                this.m_Module.adxReadPlaybackDeviceNoTrap.Enabled = (!m_AudioControl.IsPlaying && !m_AudioControl.IsRecording);
            }
        }



        private void OL2003withWordInspectorClose_Elapsed(object sender, ElapsedEventArgs e)
        {
            // Runs on a timer thread. The message is deleted first and then the inspector window
            // is discarded, so Outlook does not send or save it.
            Outlook.MailItem msg = this.Message;
            msg.Delete();
            if (m_Window != null)
            {
                m_Window.Close(Outlook.OlInspectorClose.olDiscard);
            }
        }

        private void DisplayTimerElapsed(object sender, ElapsedEventArgs e)
        {
            // The timer ticks on a pool thread; the panes and ribbons it sets up are the UI thread's.
            if (!AsynchBase.IsUIThread())
            {
                AsynchBase.ExecuteOnUIThread(delegate { DisplayTimerElapsed(sender, e); }, new object[] { null });
                return;
            }
            using (logger.LogMethod())
            {
                // The countdown limits how many times the timer is re-armed while waiting for the
                // panes. At zero it stops and the ribbons are never initialized from this timer.
                m_TimerTicksLeft--;

                bool bReadyToStart = false;
                if (m_AudioControl != null)
                {
                    bReadyToStart = true;
                }
                if (bReadyToStart)
                {
                    try
                    {
                        // A sent message shows a transcription, so it is not ready until the
                        // transcription pane has also been assigned. A COM failure here leaves the
                        // message treated as ready.
                        if (null != this.Message)
                        {
                            if (this.Message.Sent)
                            {
                                if (m_TranscritptionPane == null)
                                {
                                    bReadyToStart = false;
                                }
                            }
                        }
                    }
                    catch (COMException comex)
                    {
                        logger.Info("Comexception : " + comex);
                    }
                }
               

                if (!bReadyToStart)
                {
                    //We havent figured out which UI is active yet
                    if (m_TimerTicksLeft > 0)
                    {
                        // Re-enabling starts one more wait. The handler itself decides each time
                        // whether to keep polling.
                        m_StartDisplayTimer.Enabled = true; //start again
                    }
                }
                else
                {
                    //We know which UI to re-display so ready to start ribbons

                    //Stop listening to the timer
                    m_StartDisplayTimer.Elapsed -= DisplayTimerElapsed;

                    this.Enable_VoiceMessage(this.IsVoiceMessage);

                    // All four device drop-downs are filled from the devices the audio control is
                    // currently using.
                    m_Module.InitializeAudioRibbonFromAudioManager(this, m_Module.adxReadPlaybackDeviceNoTrap, m_AudioControl.PlaybackDevice);
                    m_Module.InitializeAudioRibbonFromAudioManager(this, m_Module.adxReadPlaybackDevice, m_AudioControl.PlaybackDevice);
                    m_Module.InitializeAudioRibbonFromAudioManager(this, m_Module.adxComposePlaybackDevices, m_AudioControl.PlaybackDevice);
                    m_Module.InitializeAudioRibbonFromAudioManager(this, m_Module.adxComposeRecordDevices, m_AudioControl.RecordDevice);

                    //For Outlook 2003 : choose the server as the sending email account
                    if (m_SetSendingAccountForOutlook2003 && (VMOLibrary.Constants.OutlookInfo.Version == VMOLibrary.Constants.OutlookVersion.OK2003))
                    {
                        SetOutlook2003SendingAccount(this.m_Server);
                        m_SetSendingAccountForOutlook2003 = false;
                    }
                }
            }
        }

        private void InspectorWrapper_Activate()
        {
            using (logger.LogMethod())
            {
                // Only one viewer is active at a time. Activating this inspector clears the active
                // explorer.
                if (ExplorerWrapperBase.ActiveExplorer != null)
                {
                    ExplorerWrapperBase.ActiveExplorer = null;
                }
                InspectorWrapper.ActiveInspector = this;

                Outlook.MailItem msg = Message;

                try
                {
                    if (msg != null)
                    {
                        // Only voice messages are added to item tracking when the window is
                        // activated.
                        if (this.m_IsVoiceMessage)
                        {
                            ItemTracking.ActivateMailItem(msg, this);
                        }

                        this.ReconfigureUI();
                    }
                }
                finally
                {
                    if (msg != null)
                    {
                        ComUtil.ReleaseComObject(msg);
                    }
                }

            }

        }

        public bool IsActiveTracker()
        {
            // True only while this wrapper is the static ActiveInspector.
            // InspectorWrapper_Deactivate clears it.
            return (this == InspectorWrapper.ActiveInspector);
        }

        
        public bool IsOpen()
        {
            // The wrapper counts as open only while the module still lists it.
            return (this.m_Module != null) && (this.m_Module.m_InspectorWrappers.Contains(this));
        }


        public bool CancelMessage
        {
            get { return this.b_CancelMessage; }
            set { this.b_CancelMessage = value; }
        }

        #region public interface

        #region ribbon actions

        /// <summary>
        /// Mark Voice Message E-mail and selected recipients.
        /// </summary>
        /// <param name="bEnable">Enable disable flag</param>
        internal void Enable_VoiceMessage(bool bEnable)
        {
             using (logger.LogMethod())
            {
                Outlook.MailItem msg = this.Message;
                try
                {
                    if (msg != null)
                    {
                        if (bEnable) // Enable Voice Mail Message
                        {
                            try
                            {
                                // The original account name is saved to a hidden header before the
                                // sending account is switched to the server's account. Disabling
                                // the voice message reads it back to restore the original account.
                                if (false == msg.Sent)
                                {
                                    //Save the current account name in a hidden X- header
                                    // the first time
                                    MessagePropertyUtils.SaveSendingEmailAccountNameToHeader(msg);
                                }
                            }
                            catch (COMException comex)
                            {
                                logger.Info("Comexception : " + comex);
                            }
                            this.Server = Servers.Instance.GetServerBySendingAccount(msg);

                            try
                            {
                                // An unsent message whose account has no recording-capable server
                                // falls back to the default server. A sent message keeps the
                                // server matched from its account, so it can still be read.
                                if ((this.Server == null) || (!this.Server.SupportsRecording() && !msg.Sent))
                                {
                                    // server is null or server does not support voicemessage assume it is
                                    // on default server
                                    this.Server = Servers.Instance.Default();
                                }
                            }
                            catch (COMException comex)
                            {
                                logger.Info("Comexception : " + comex);
                            }

                            if (this.Server != null)
                            {
                                try
                                {
                                    // For unsent messages, a known bad connection turns the voice
                                    // message off. The message is then handled as ordinary mail.
                                    if ((!msg.Sent) && this.Server.CheckForBadConnectionState(true))
                                    {
                                        // User knows there is a problem.  Disable voice message and just treat
                                        // as regular e-mail.
                                        this.Server = null;
                                    }
                                    else
                                    {
                                        //get server voice message secure capability and initialize UI accordingly
                                        m_Capabilities = this.m_Server.GetMessageCapabilities(msg);
                                        // Forced secure is stored on the message and also
                                        // pre-selected in the UI. Unsupported clears it. Allowed
                                        // leaves the user's current choice.
                                        if (m_Capabilities.Secure == Capability.ForceOn)
                                        {
                                            MessagePropertyUtils.SetForceSecure(msg, true);
                                            //pre-check the message as a secure message
                                            this.MarkSecure_VoiceMessage(true);

                                        }
                                        else if (m_Capabilities.Secure == Capability.ForceOff)
                                        {
                                            //pre-uncheck the message as a secure message
                                            this.MarkSecure_VoiceMessage(false);
                                        }
                                    }
                                }
                                catch (COMException comex)
                                {
                                    logger.Info("Comexception : " + comex);
                                }
                                

                            }
                        }
                        else // Disable Voice Mail Message
                        {
                            // Remove the voice message from the message so that it doesn't still get sent.
                            if (this.Server != null)
                            {
                                // The recording attachment is removed before the server is
                                // cleared. Without a server there is nothing to remove it with.
                                this.Server.DeleteVoiceMessageAttahment(msg);
                            }

                            // This restores the account saved in the header by the enable branch.
                            // If the header is empty, or no longer names a known account, the
                            // current account is left as it is.
                            string accountDisplayName = MessagePropertyUtils.GetSavedSendingEmailAccountNameFromHeader(msg);
                            if (!String.IsNullOrEmpty(accountDisplayName))
                            {
                                AccountInfo restoreAccount = AccountUtil.GetOutlookAccountByDisplayName(accountDisplayName);

                                if (null != restoreAccount)
                                {
                                    //Reset the sending account back to original account
                                    MessagePropertyUtils.SetSendUsingAccount(msg, restoreAccount.AccountObject);
                                }
                            }
                            

                            this.Server = null; // no server no voice message.

                        }


                        //used to set voice message sent by

                        bool newVoiceMessage = bEnable && (this.Server != null);
                        this.m_IsVoiceMessage = newVoiceMessage;

                        string newServerAccountName = "";

                        if (this.Server != null)
                        {

                           newServerAccountName = m_Server.AccountName;
                                                        
                            //For all voice message : change the sending account for the voice message to comply with the server account
                            try
                            {
                                if (!msg.Sent)
                                {
                                    // Only unsent messages can have their sending account changed.
                                    // It is switched to the server's account so the voice message
                                    // goes out through that server.
                                    this.Server.SetSendUsingAccount(msg);
                                }
                            }
                            catch (COMException comex)
                            {
                                logger.Info("Comexception : " + comex);
                            }
                        }
                        try
                        {
                            // The pending marker is written only for unsent voice messages that
                            // have a server account name.
                            if (!msg.Sent && !String.IsNullOrEmpty(newServerAccountName) && this.Server != null)
                            {
                                //Version 12.0 SU1 : Save a pending voice message property 'PR_PENDING_VOICEMESSAGE_ACCOUNT-GUID'
                                //to remind all voice message servers to remove X Header when sending email.
                                
                                Servers.Instance.SetPendingVoiceMessage(msg, newServerAccountName);
                            }
                        }
                        catch (COMException comex)
                        {
                            logger.Info("Comexception : " + comex);
                        }



                        // Update the enabled state of controls based on the state of the message.
                        m_Module.UpdateAudioRibbonFromServer(this.Server);

                        if (this.m_Server != null)
                        {
                           // The read ribbon appears only when the server supports TRaP. With no
                           // server, it simply follows bEnable.
                           m_Module.adxRibbonRead.Visible = (bEnable & m_Server.SupportsTRaP());
                        }
                        else
                        {
                            m_Module.adxRibbonRead.Visible = bEnable;
                        }
                        // The no-TRaP read ribbon is shown exactly when the read ribbon is hidden
                        // and the message is a voice message.
                        m_Module.adxRibbonReadNoTrap.Visible = ((m_Module.adxRibbonRead.Visible == false) && (m_IsVoiceMessage == true));

                        if (this.AudioPane != null)
                        {
                            this.AudioPane.InitializeAudioPane(this, m_Server, msg, newVoiceMessage);
                            //For a new voice message Reset the AttachRecording button
                            if (!newVoiceMessage)
                            {
                                // Clears the recorded flag when the message stops being a voice
                                // message, so the send checks no longer see a recording.
                                AudioControl.HasRecorded = false;
                            }
                        }

                        if (this.TranscriptionPane != null)
                        {
                            this.TranscriptionPane.InitializeTranscriptionPane(m_Server, msg);
                        }

                        this.ReconfigureUI();

                    }
                }
                finally
                {
                    if (msg != null)
                    {
                        ComUtil.ReleaseComObject(msg);
                    }
                }



            }

        }

       

        private void SetOutlook2003SendingAccount(BaseServer server)
        {
            if (server != null)
            {
                // The command bar collection is released in the finally block below, after the
                // nested controls have been released.
                Office.CommandBars cmdbars = m_Window.CommandBars;
                try
                {
                    // Finds the command bar control by its ID. The first entry in its submenu
                    // whose caption contains the server's account name, ignoring case, is
                    // executed.
                    Office.CommandBarControl findControl = cmdbars.FindControl(
                        System.Reflection.Missing.Value,
                        31224,
                        System.Reflection.Missing.Value,
                        System.Reflection.Missing.Value);

                    try
                    {
                        Office.CommandBarPopup popup = findControl as Office.CommandBarPopup;
                        if (popup != null)
                        {
                            Office.CommandBarControls subControls = popup.Controls;
                            try
                            {
                                // CommandBarControls is a COM collection indexed from 1 to Count.
                                for (int i = 1; i <= subControls.Count; i++)
                                {
                                   Office.CommandBarControl innerControl = subControls[i];
                                   try
                                    {
                                       if (innerControl.Caption.ToUpperInvariant().Contains(server.AccountData.AccountName.ToUpperInvariant()))
                                        {
                                            //Execute the command button
                                            innerControl.Execute();
                                            // Stops at the first match. The finally block still
                                            // releases the matched control.
                                            break;
                                         
                                        }
                                    }
                                    finally
                                    {
                                        if (innerControl != null)
                                        {
                                            ComUtil.ReleaseComObject(innerControl);
                                        }

                                    }
                                }
                             


                            }
                            finally
                            {
                                if (subControls != null)
                                {
                                    ComUtil.ReleaseComObject(subControls);
                                }
                            }



                        }

                    }
                    finally
                    {
                        if (findControl != null)
                        {
                            ComUtil.ReleaseComObject(findControl);
                        }
                    }

                }
                finally
                {
                    ComUtil.ReleaseComObject(cmdbars);
                }


            }
        }

        /// <summary>
        /// Mark Secure Voice Message E-mail and selected recipients.
        /// </summary>
        /// <param name="bMark">Enable disable flag</param>
        internal void MarkSecure_VoiceMessage(bool bMark)
        {
            using (logger.LogMethod())
            {
                Outlook.MailItem msg = this.Message;
                try
                {
                    try
                    {
                        if ((msg != null) && (this.m_Server != null))
                        {
                            //Keep track of whether the voice message is secure or not
                            if (!msg.Sent)
                            {
                                // The secure flag is tracked only for unsent messages. Sent
                                // messages are checked through the server instead.
                                m_IsVoiceMessageSecure = bMark;

                                //Mark the voice message secure in UI and voice message attachment WAV object
                                AudioManager audioMgr = null;
                                if (m_AudioControl != null)
                                {
                                    audioMgr = m_AudioControl.AudioManager;
                                }
                                // The secure mark is written both to the message and to the audio
                                // manager's recording.
                                this.m_Server.MarkVoiceMessageSecure(msg, bMark, audioMgr);

                                //If the message is marked as Secure, and there is a recording from the audio manager 
                                // Set the control to say that there was a recording
                                if ((bMark == true) && (audioMgr != null) && (audioMgr.AvailableRecording != null))
                                {
                                    if (m_AudioControl.HasRecorded == false)
                                    {
                                        m_AudioControl.HasRecorded = true;
                                    }
                                }

                                this.ReconfigureUI();
                            }
                        }
                    }
                    catch (COMException comex)
                    {
                        logger.Info("Comexception : " + comex);
                    }
                }
                finally
                {
                    if (msg != null)
                    {
                        ComUtil.ReleaseComObject(msg);
                    }
                }

            }

        }


        /// <summary>
        /// Mark Private Voice Message E-mail and selected recipients.
        /// </summary>
        /// <param name="bMark">Enable disable flag</param>
        internal void MarkPrivate_VoiceMessage(bool bMark)
        {
            using (logger.LogMethod())
            {
                Outlook.MailItem msg = this.Message;
                try
                {
                    try
                    {
                        if ((msg != null) && (this.m_Server != null))
                        {

                            if (!msg.Sent)
                            {
                                if (bMark)
                                {
                                    msg.Sensitivity = Outlook.OlSensitivity.olPrivate;
                                }
                                else
                                {
                                    msg.Sensitivity = Outlook.OlSensitivity.olNormal;
                                }

                                // When the server requires every message to be secure and secure
                                // is optional, the secure flag follows the private flag. A change
                                // to private therefore updates secure as well.
                                if ((this.m_Server.RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.ALWAYS ) && 
                                    (m_IsVoiceMessageSecure != (msg.Sensitivity == Outlook.OlSensitivity.olPrivate)) && 
                                    (m_Capabilities.Secure == Capability.Allowed ))
                                {
                                    MarkSecure_VoiceMessage(msg.Sensitivity == Outlook.OlSensitivity.olPrivate);
                                }


                                this.ReconfigureUI();
                            }
                        }
                    }
                    catch (COMException comex)
                    {
                        logger.Info("Comexception : " + comex);
                    }
                }
                finally
                {
                    if (msg != null)
                    {
                        ComUtil.ReleaseComObject(msg);
                    }
                }


            }

        }



        #endregion

        #region properties

        /// <summary>
        /// Ribbons need to be added and removed according to whether we are displaying
        /// or hiding the voice mail button.
        /// </summary>
        public void ReconfigureUI()
        {
            logger.Debug("isVoiceMessage: " + this.m_IsVoiceMessage);

            // Configure the ribbon UI to reflect the WMO/Toolbar button state
            bool messageSendingAllowed = false;
            // Whether sending is allowed comes from the default server, not from the server
            // matched to this message.
            BaseServer server = Servers.SafeInstance.Default();
            if (server != null )
            {
                messageSendingAllowed = server.SupportsRecording();
            }
            
            Outlook.MailItem msg = this.Message;

            try
            {
                // Ribbon versions use ribbons. Older Outlook versions use the command-bar branch
                // below.
                if (VMOLibrary.Constants.OutlookInfo.GreaterThanOrEqual(VMOLibrary.Constants.OutlookVersion.OK2007))
                {
                    if (this.m_Server != null)
                    {
                        m_Module.adxRibbonRead.Visible = (m_IsVoiceMessage & m_Server.SupportsTRaP());
                    }
                    else
                    {
                        m_Module.adxRibbonRead.Visible = m_IsVoiceMessage;
                    }
                    m_Module.adxRibbonReadNoTrap.Visible = ((m_Module.adxRibbonRead.Visible == false) && (m_IsVoiceMessage == true));

                    m_Module.adxRibbonComposeDevices.Visible = m_IsVoiceMessage;

                    //Has message already been sent?
                    bool bSentMsg = msg.Sent;
                    // Sent messages never show the compose voice message group.
                    m_Module.adxRibbonComposeVoiceMessageGroup.Visible = bSentMsg ? false : messageSendingAllowed;

                    if (this.m_Server == null || m_IsVoiceMessage == false)
                    {
                        // Reset the state of the Available Devices|Voice Message button
                        m_Module.adxButtonVoiceMail.Pressed = false;
                        m_Module.adxButtonVoiceMail.Visible = true;
                    }
                    else
                    {
                        //Configure compose tab with server voice message Call capabilities
                        m_Module.adxRibbonComposeVoiceMessageGroup.Visible = (this.m_Capabilities.VoiceMessage == Capability.Allowed);
                        
                        //Set Voice message button
                        m_Module.adxButtonVoiceMail.Pressed = m_IsVoiceMessage;
                        m_Module.adxButtonVoiceMail.Visible = (this.m_Capabilities.VoiceMessage == Capability.Allowed);

                        //Configure compose tab with with server Mark Private capabilities
                        m_Module.adxMarkPrivateButton.Visible = (this.m_Capabilities.Private == Capability.Allowed);

                        //Mark private button indicates mark private state of the current message
                        m_Module.adxMarkPrivateButton.Pressed = (msg.Sensitivity == Outlook.OlSensitivity.olPrivate);

                        //Configure compose tab with server Mark Secure capabilities
                        m_Module.adxMarkSecure.Visible = (m_Capabilities.Secure == Capability.Allowed);

                        //Mark Secure reflect the state of the last user action
                        m_Module.adxMarkSecure.Pressed = m_IsVoiceMessageSecure;

                        //Always override the Mark secure button visibility with server RequireSecureMessage property
                        // Voice messages sent to a secure-only server must always be secure. 
                        if ((m_Server.RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.ALWAYS) &&
                            (m_Capabilities.Secure == Capability.Allowed) &&
                            (m_Capabilities.Private==Capability.Allowed))
                        {
                            m_Module.adxMarkSecure.Visible = false;
                        }
                      
                    }
                    m_Module.adxRibbonMessageOptions.Visible = (m_Module.adxMarkPrivateButton.Visible || m_Module.adxMarkSecure.Visible);
                }
                else
                {
                    // The code below is only for OL2003, which uses command bars instead of ribbons.
                    if (m_IsVoiceMessage == false || (m_IsVoiceMessage == true && msg.Sent))
                    {
                        this.m_Module.adxOL2003InspectorToolbar.Visible = false;
                        this.m_Module.adxOL2003InspectorViewMailMenu.Visible = false;
                    }
                    else if (m_IsVoiceMessage == true && msg.Sent == false)
                    {

                        // Reset the state of the UI
                        //Outlook 2003/XP Inspector toolbar                       
                        this.m_Module.adxOL2003InspectorToolbar.Visible = true;
                        this.m_Module.adxOL2003InspectorToolbar.Enabled = true;
                        this.m_Module.adxOL2003InspectorViewMailMenu.Visible = true;
                        this.m_Module.adxOL2003InspectorViewMailMenu.Enabled = true;

                        //Reconfigure Mark Private button with server capabilities(allow / unseupported)
                        //adxMarkPrivateOL2003Toolbar and adxMarkPrivateOL2003ViewMenu
                        this.m_Module.adxMarkPrivateOL2003Toolbar.Visible = (this.m_Capabilities.Private == Capability.Allowed);
                        this.m_Module.adxMarkPrivateOL2003ViewMailMenu.Visible = (this.m_Capabilities.Private == Capability.Allowed);
                        if (msg.Sensitivity == Outlook.OlSensitivity.olPrivate)
                        {
                            this.m_Module.adxMarkPrivateOL2003Toolbar.State = AddinExpress.MSO.ADXMsoButtonState.msoButtonDown;
                            this.m_Module.adxMarkPrivateOL2003ViewMailMenu.State = AddinExpress.MSO.ADXMsoButtonState.msoButtonDown;
                        }
                        else
                        {
                            this.m_Module.adxMarkPrivateOL2003Toolbar.State = AddinExpress.MSO.ADXMsoButtonState.msoButtonUp;
                            this.m_Module.adxMarkPrivateOL2003ViewMailMenu.State = AddinExpress.MSO.ADXMsoButtonState.msoButtonUp;
                        }

                        //Reconfigure Mark Secure button with server capabilities(allow / unseupported)
                        //adxMarkSecureOL2003Toolbar and adxMarkSecureOL2003ViewMenu
                        this.m_Module.adxMarkSecureOL2003Toolbar.Visible = (this.m_Capabilities.Secure == Capability.Allowed);
                        this.m_Module.adxMarkSecureOL2003ViewMailMenu.Visible = (this.m_Capabilities.Secure == Capability.Allowed);
                        if (m_IsVoiceMessageSecure == true)
                        {
                            this.m_Module.adxMarkSecureOL2003Toolbar.State = AddinExpress.MSO.ADXMsoButtonState.msoButtonDown;
                            this.m_Module.adxMarkSecureOL2003ViewMailMenu.State = AddinExpress.MSO.ADXMsoButtonState.msoButtonDown;
                        }
                        else
                        {
                            this.m_Module.adxMarkSecureOL2003Toolbar.State = AddinExpress.MSO.ADXMsoButtonState.msoButtonUp;
                            this.m_Module.adxMarkSecureOL2003ViewMailMenu.State = AddinExpress.MSO.ADXMsoButtonState.msoButtonUp;
                        }

                        //Always override the Mark secure button visibility with server RequireSecureMessage property
                        // Voice messages sent to a secure-only server must always be secure. 
                        if ((m_Server.RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.ALWAYS) &&
                            (m_Capabilities.Secure == Capability.Allowed) &&
                            (m_Capabilities.Private == Capability.Allowed))
                        {
                            m_Module.adxMarkSecureOL2003Toolbar.Visible = false;
                            m_Module.adxMarkSecureOL2003ViewMailMenu.Visible = false;
                        }
                    }
                }

                if ((this.AudioPane != null) && (this.m_Server != null))
                {
                    // The pane title depends on the server and on the message's voice message
                    // source type.
                    this.AudioPane.SetAudioPaneTitle(this.m_Server, msg, this.m_Server.m_voicemsgsourcetype);
                }


            }
            catch (COMException comex)
            {
                logger.Info("Comexception : " + comex);
            }
            finally
            {
                if (msg != null)
                {
                    ComUtil.ReleaseComObject(msg);
                }
            }



        }
               
        /// <summary>
        /// Get the email associated with this viewer.  May return null.
        /// </summary>
        public Outlook.MailItem Message
        {
            get
            {
                // The explorer or inspector might not be set (most likely it is the <see cref="ExplorerReadingPane"/>
                // that has not be initialized yet.  Return null in this case.
                if (m_Window == null) return null;

                
                // Each read of Message returns a COM reference, and the caller must release it.
                // That is why every caller in this class releases msg in a finally block. Items
                // that are not mail are released here and come back as null.
                object currentItem = m_Window.CurrentItem;
                if (currentItem != null)
                {
                    // Only emails are being returned.
                    Outlook.MailItem email = currentItem as Outlook.MailItem;
                    if (email != null) return email;

                    ComUtil.ReleaseComObject(currentItem);
                    return null;
                }
                else
                {
                    return null;
                }
            }
        }

        /// <summary>
        /// Before a message is sent using Outlook 2003 with Word as an editor, do not send the message,
        /// close the MailItem and is open corresponding WordMailInspector window. 
        /// Signal to the WordMailInspector to grab its underlying WordDocument object and send the message instead.
        /// </summary>
        public bool IsOutlook2003withWordMail
        {
            get { return m_UsingOL2003withWordAsEditor; }
        }

        /// <summary>
        /// Get if the currently displayed message is a voice message or not.
        /// </summary>
        public bool IsVoiceMessage
        {
            get { return this.m_IsVoiceMessage; }
        }

        public BaseServer Server
        {
            get { return this.m_Server; }

            set
            {
                // Item tracking changes only when the server really changes. Setting the same
                // server again just reassigns the field. A null server drops every tracked item
                // for this wrapper.
                if (value != this.m_Server)
                {
                    if (value == null)
                    {
                        ItemTracking.RemoveAllMailItems(this);
                    }
                    else
                    {
                        Outlook.MailItem msg = this.Message;
                        if (msg != null)
                        {
                            ItemTracking.ActivateMailItem(msg, this);
                            ComUtil.ReleaseComObject(msg);
                        }
                    }
                }

                this.m_Server = value;
            }
        }

        public bool SetSendingAccountForOutlook2003
        {
            get { return this.m_SetSendingAccountForOutlook2003; }
            set { this.m_SetSendingAccountForOutlook2003 = value; }
        }


        #region Panes

        public AudioPane AudioPane
        {
            get
            {
                return this.m_AudioPane;
            }

            set
            {
                using (logger.LogMethod())
                {
                    // The first non-null pane hooks the audio control and starts the display
                    // timer. Later assignments only re-initialize the pane in read mode, passing
                    // false for a new voice message.
                    AudioPane oldAudioPane = m_AudioPane;
                    this.m_AudioPane = value;

                    if (oldAudioPane == null && this.m_AudioPane != null)
                    {
                        this.m_AudioControl = this.AudioPane.GetAudioControl();
                        // Keeps the device drop-downs locked while audio is playing or recording
                        // (see AudioControl_StateHasChanged).
                        m_AudioControl.StateHasChanged += new EventHandler<EventArgs>(AudioControl_StateHasChanged);

                        //Attempt to display the Audio UI
                        m_StartDisplayTimer.Enabled = true;
                    }
                    else if (this.m_AudioPane != null)
                    {
                        //Message reading mode : initialize the audio UI according to the message check secure property
                        Outlook.MailItem msg = this.Message;
                        this.m_AudioPane.InitializeAudioPane(this, m_Server, msg, false);
                        if (msg != null)
                        {
                            ComUtil.ReleaseComObject(msg);
                        }
                    }
                }
            }
        }

        //Transcription
        public TranscriptionPane TranscriptionPane
        {
            get
            {
                return this.m_TranscritptionPane;
            }

            set
            {
                using (logger.LogMethod())
                {
                    TranscriptionPane oldTranscriptionPane = m_TranscritptionPane;
                    this.m_TranscritptionPane = value;

                    // As with the audio pane, only the first non-null pane starts the display
                    // timer. Later assignments just show or hide the pane to match the voice
                    // message state.
                    if (oldTranscriptionPane == null && this.m_TranscritptionPane != null)
                    {
                        //Attempt to display the Transcription UI                       
                        m_StartDisplayTimer.Enabled = true;
                    }
                    else if ((this.m_TranscritptionPane != null) && (!this.m_TranscritptionPane.IsDisposed))
                    {

                        if (m_IsVoiceMessage)
                        {
                            this.m_TranscritptionPane.Show();
                        }
                        else
                        {
                            this.m_TranscritptionPane.Hide();
                        }
                    }
                }
            }
        }

        public AudioControl AudioControl
        {
            get
            {
                return this.m_AudioControl;
            }
        }

        #endregion

        #endregion

        #endregion

        #region MailItem events

        /// <summary>
        /// A close event from an email.
        /// </summary>
        internal void MailItem_Close(ref bool cancel)
        {
            using (logger.LogMethod())
            {
                
                Outlook.MailItem msg = this.Message;

                try
                {
                    try
                    {
                        if ((msg != null) && (m_Server != null))
                        {

                            // The warning is shown only for unsent secure messages, and not when
                            // the close comes after a send through the API. Cancel keeps the
                            // window open.
                            if (m_IsVoiceMessageSecure || m_Server.isSecureMessage(msg))
                            {
                                //Ask confirmation if unsent message
                                if (!msg.Sent)
                                {
                                    DialogResult mbResult;
                                    bool closeSentFromAPI = m_Server.IsMessageSentByApi(msg);
                                    if (!closeSentFromAPI)
                                    {
                                        
                                        mbResult = LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("CloseWindowWillLoseSecureMessage"), LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook"),
                                            MessageBoxButtons.OKCancel, MessageBoxIcon.Warning);
                                        if (mbResult.Equals(DialogResult.Cancel))
                                        {
                                            cancel = true;
                                        }
                                    }
                                }
                            }

                        }
                    }
                    catch (COMException comex)
                    {
                        logger.Info("Comexception : " + comex);
                    }
                }
                finally
                {
                    if (msg != null)
                    {
                        ComUtil.ReleaseComObject(msg);
                    }
                }

            }
        }


        internal void MailItem_Send(ref bool cancel)
        {
            using (logger.LogMethod())
            {
                Outlook.MailItem msg = this.Message;

              
                
                try
                {
                    // Every send from this window starts clean: a secure send that the user
                    // cancelled can still finish later and leave its result and CancelMessage behind.
                    m_MsgAction = MessageAction.DoNothing;
                    b_CancelRequested = false;
                    b_CancelMessage = false;

                    if ((msg != null) && (m_Server != null))
                    {
                        // A recording counts whether it is held in the audio control or already
                        // attached to the message.
                        bool bHasAudioAttached = ((AudioControl != null) && (AudioControl.HasRecorded))
                                                  || m_Server.HasAudioAttached(msg);

                        if (bHasAudioAttached == false)
                        {
                            // Without audio, a message that is not a voice mail is sent as
                            // ordinary mail with no further checks.
                            if (m_Server.IsAVoiceMail(msg) == false)
                            {
                                // Regular message.  Work as normal.
                                return;
                            }

                            //If Voice message is Secure,  "Reply with text" flag will be ignored
                            // Check the Voice Message Secure/ Nor Secure instead
                            bool isSecureMsg = m_Server.isSecureMessage(msg);

                            // Replying with text is allowed only when the voice message is not
                            // secure. For a secure message the user is warned and the send is
                            // cancelled.
                            if (m_IsReplyToVoiceMessage && m_Server.m_ReplyWithText && !isSecureMsg)
                            {
                                return;
                            }

                            if (m_IsReplyToVoiceMessage && m_Server.m_ReplyWithText)
                            {
                                if (isSecureMsg)
                                {
                                    LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("ReplyWithTextNotAllowedForSecureMessage"), LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook"),
                                           MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                    cancel = true;
                                    return;
                                }
                            }


                            

                            // A forward of a voice message can be sent without a new recording.
                            // Any other voice message with no audio is refused.
                            if (m_IsForwardToVoiceMessage == false)
                            {
                                LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("VoiceMessageHasNoRecording"), LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook"),
                                    MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                cancel = true;
                                return;
                            }
                        }

                        //Use server capabilities and user selection to check the mark private and mark secure

                        
                        //check/uncheck secure button per server voice message secure capabilities
                        MessageCapability capabilities = m_Server.GetMessageCapabilities(msg);
                        if (capabilities.Private == Capability.ForceOn)
                        {
                            msg.Sensitivity = Outlook.OlSensitivity.olPrivate;
                        }
                        else if (capabilities.Private == Capability.ForceOff)
                        {
                            msg.Sensitivity = Outlook.OlSensitivity.olNormal;
                        }
                        

                        if ((capabilities.Secure == Capability.ForceOn) && (m_IsVoiceMessageSecure == false ))
                        {
                            //Silently force the secure property
                             this.MarkSecure_VoiceMessage(true);
                        }
                        else if ((capabilities.Secure == Capability.ForceOff) && (m_IsVoiceMessageSecure == true))
                        {
                            //Silently force the non-secure property
                             this.MarkSecure_VoiceMessage(false);
                        }


                        //Check we have a recording
                        if (!m_IsVoiceMessageSecure && !m_IsForwardToVoiceMessage && !m_Server.HasAudioAttached(msg))
                        {
                            AudioControl.ResetUI();
                            LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("VoiceMessageHasNoRecording"), LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook"),
                                   MessageBoxButtons.OK, MessageBoxIcon.Warning);

                            cancel = true;
                            return;
                        }

                        
                        //Per server requirement, always mark private and/or secure the outgoing message
                        // - always mark secure voice message 
                        // - always mark both voice message and e-mail body text as private message
                        //Claim : Voice messages sent to a secure-only server must always be secure. 

                        if (m_Server.RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.ALWAYS)
                        {

                            // When the server requires all messages to be secure, a message that
                            // is already secure or already private is made both secure and
                            // private. A message that is neither is left alone.
                            bool bMsgIsSecure = m_Server.isSecureMessage(msg);
                            bool bMsgIsPrivate = (msg.Sensitivity == Outlook.OlSensitivity.olPrivate);
                            if (bMsgIsSecure || bMsgIsPrivate)
                            {
                                if (!bMsgIsSecure)
                                {
                                    //silently mark WAV attachment as secure
                                    m_Server.MarkVoiceMessageSecure(msg, true, m_AudioControl.AudioManager);
                                    m_IsVoiceMessageSecure = true;
                                }

                                if (!bMsgIsPrivate)
                                {
                                    //silently mark email body as private
                                    msg.Sensitivity = Outlook.OlSensitivity.olPrivate;
                                }
                            }
                            
                        }

                        

                        //Check reply to private message
                        string originalSenderAddress = null;
                        string allowedRecipients = null;

                        // A reply to a private message may go only to the original sender. That
                        // means exactly one recipient whose address equals the sender's, compared
                        // without regard to case.
                        if (m_Server.isReplyPrivateMsg(msg, ref originalSenderAddress))
                        {
                            if (msg.Recipients.Count != 1)
                            {
                                LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("MessageIsReplyToPrivateMessageOnlyOriginalSenderCanListedAsRecipient"),
                                          LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook"),
                                          MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                cancel = true;
                            }
                            else
                            {
                                Outlook.Recipient recipient = msg.Recipients.Item(1);
                                try
                                {
                                    if (originalSenderAddress != null)
                                    {
                                        Outlook.AddressEntry aeRecipient = recipient.AddressEntry;
                                        try
                                        {
                                            string recipientAddress = aeRecipient.Address;
                                            if (!recipientAddress.Equals(originalSenderAddress, StringComparison.OrdinalIgnoreCase))
                                            {
                                                LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("MessageIsReplyToPrivateMessageOnlyOriginalSenderCanListedAsRecipient"),
                                                          LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook"),
                                                          MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                                cancel = true;
                                            }
                                        }
                                        finally
                                        {
                                            ComUtil.ReleaseComObject(aeRecipient);
                                        }
                                    }
                                }
                                finally
                                {
                                    ComUtil.ReleaseComObject(recipient);
                                }
                            }

                        }
                        else if (m_Server.isReplyAllPrivateMsg(msg, ref allowedRecipients))
                        {
                            Outlook.Recipients recipients = msg.Recipients;
                            try
                            {
                                for (int i = 1; i <= recipients.Count; ++i)
                                {

                                    Outlook.Recipient recipient = recipients.Item(i);
                                    try
                                    {
                                        // allowedRecipients is searched as one string. Any
                                        // recipient address that appears inside it passes.
                                        if (!allowedRecipients.Contains(recipient.Address))
                                        {
                                            LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("MessageIsReplyAllToPrivateMessageOnlyOriginalSenderAndRecipientsCanBeListed"),
                                                      LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook"),
                                                      MessageBoxButtons.OK, MessageBoxIcon.Warning);

                                            cancel = true;
                                            break;
                                        }
                                    }
                                    finally
                                    {
                                        ComUtil.ReleaseComObject(recipient);
                                    }
                                }
                            }
                            finally
                            {
                                ComUtil.ReleaseComObject(recipients);
                            }

                        }

                        // A send during recording is refused even after all the checks above.
                        if ((AudioControl != null) && AudioControl.IsRecording)
                        {
                            LanguageUtils.ShowLocalized("MessageIsStillRecordedOrDownloaded");
                            cancel = true;
                        }


                        // Sending happens only if no check above cancelled. Several checks can
                        // each set cancel without returning.
                        if (cancel == false)
                        {
                            MessageAction whatToDo = MessageAction.DoNothing;

                            ServerError serverError = ServerError.None;

                            if (!m_Server.isSecureMessage(msg))
                            {
                                m_Server.MessageSend(msg, m_AudioControl.AudioManager, ref serverError, ref whatToDo);
                            }
                            else //Send Secure Message
                            {
                                //Added due to Outlook does not know attachment content-id.User has to save and close the message
                                //before each secure message is sent
                                if (PrepareSecureMessageSend(msg))
                                {
                                    //Send secure message asynchronously and show a modal progress dialog.
                                    // User can cancel message sending at this time
                                    
                                    AsynchMailItem.CreateAndStart(m_Server, this,
                                              new AsynchOnWork(HandleAsynch_SendSecure),
                                              new AsynchOnDone(HandleAsynch_SendSecureDone),
                                              null);


                                    pleaseWait = new ProcessingWindow();
                                    pleaseWait.SetTextToDisplay(LanguageUtils.GetSafeLocalizedString("SendingSecureMessageInProcess"));
                                    pleaseWait.SetButtonText(LanguageUtils.GetSafeLocalizedString("Cancel"));

                                    // The dialog is owned by this message's inspector window, so
                                    // it stays modal to that window.
                                    OutlookWin32Window win32Wnd = new OutlookWin32Window(msg.GetInspector);

                                    DialogResult dr = pleaseWait.ShowDialog(win32Wnd);
                                    // A Cancel result counts as a user abort only while
                                    // m_MsgAction is still DoNothing. If the worker has already
                                    // stored a result (send done or failed), that result is kept
                                    // and acted on below.
                                    if (dr.Equals(DialogResult.Cancel))
                                    {
                                        // 1. User hits cancel button to stop the message sending, the original message will remain unsent.
                                        // 2. User hits Cancel button when sending is done, the original message will be deleted
                                        if (m_MsgAction == MessageAction.DoNothing)
                                        {
                                            // The worker thread reads this flag before it calls
                                            // the server. It is volatile so the worker sees the
                                            // change.
                                            b_CancelRequested = true;
                                            m_MsgAction = MessageAction.DontSend;
                                        }
                                    }
                                }
                                              
                            }

                            // whatToDo holds the result of the plain send. m_MsgAction holds the
                            // result of the secure send from the worker or from
                            // PrepareSecureMessageSend. Both are checked, and the first matching
                            // branch wins.
                            if (MessageAction.OL2003withWord == whatToDo)
                            {
                                m_UsingOL2003withWordAsEditor = true;
                                cancel = true;
                            }
                            else if ((whatToDo == MessageAction.CancelSend) || (m_MsgAction == MessageAction.CancelSend))
                            {
                                // Thirdly where the message has already been sent ensure that the sent copy that was
                                // kept in the sent items folder is removed.
                                msg.Delete();
                                // Set to null so the finally block does not release an item that
                                // has been deleted.
                                msg = null; // don't use again in the code below.
                                cancel = true;
                            }
                            else if (MessageAction.CloseWindow == whatToDo)
                            {
                                // Seconldy where we want to close the window after a message has been sent,
                                // close it without saving.
                                m_Window.Close(Outlook.OlInspectorClose.olDiscard);
                                cancel = true;
                                // Set to null so the finally block skips the release.
                                msg = null; // make sure we don't use it again as it is being released with the closed window.
                            }
                            else if ((MessageAction.DontSend == whatToDo) || (MessageAction.DontSend == m_MsgAction))
                            {
                                // Senarios
                                // 1. When server answers a send failure message (WSMessageStatus == MessageAction.DontSend)
                                cancel = true;
                                
                                //Show mailbox size limit exceeded message bos to notify the end user
                                if (serverError == ServerError.MailboxSendQuotaExceeded)
                                {
                                    LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("MailboxSendQuotaExceeded"));
                                }
                                
                            }
                            else if (MessageAction.SendMessage == whatToDo)
                            {
                                //The email send API successfully uploaded the message to the redirector
                                // and may or may not returns a WSMessageStatus. Either way, just let the
                                // default handling happen, when the underly OL expects to send the message in outbox
                                msg = null;
                            }
                        }
                    }
                }
                finally
                {
                    if (msg != null)
                    {
                        ComUtil.ReleaseComObject(msg);
                    }
                }
            }
        }

        

        private bool PrepareSecureMessageSend(Outlook.MailItem msg)
        {
            using (NLoggerEndPoint methodLogger = logger.LogMethod())
            {


                // Set X-CalranexUnity-VMO-To-Be-Sent-By-Api : to true
                VMOLibrary.MAPIHelper.MAPIHelper.SetMAPINamedProp(msg, "X-CalranexUnity-VMO-To-Be-Sent-By-Api", "true");

                msg.Save();

                //Secure messages can not carry e-mail attachments: ask the user whether to go on
                if (m_Server.HasEmailAttachments(msg))
                {
                    DialogResult dr = LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("SecureMessageNotAllowAttachment"), LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook"),
                                                  MessageBoxButtons.YesNo, MessageBoxIcon.Warning);
                    if (dr == DialogResult.No)
                    {
                        m_MsgAction = MessageAction.DontSend;
                        return false;
                    }
                }

                // The form data is built on the UI thread and stored in a field for the worker.
                // The accessor is disposed as soon as the data has been built.
                using (CxnMessageAccessor messageAccessor = new CxnMessageAccessor(m_Server))
                {
                    m_SecureMsgFormDataDic = messageAccessor.BuildConnectionMsgInMultiForm(msg, m_AudioControl.AudioManager);
                }



                //Forward secure or unsecure forward both need to set Original message ID
                // to the forwarded message body
                if (MessagePropertyUtils.OriginType.Forward.Equals(MessagePropertyUtils.GetOriginType(msg)))
                {
                    // A forwarded secure message needs the original message ID. Without it the
                    // send is cancelled before any server call.
                    b_ForwardSecure = true;
                    m_ForwardSecureOrigMsgId = VMOLibrary.MAPIHelper.MAPIHelper.GetMAPINamedProp(msg, "X-CalranexUnity-Secure-Forward-OrigMsgId");

                    if ((m_ForwardSecureOrigMsgId == null) || (m_ForwardSecureOrigMsgId.Length == 0))
                    {
                        methodLogger.Error("can not forward a secure message. Failed to retrieve the message ID of the original message. The server might not be available or too slow. Please retry later.");
                        LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("FailedToForwardSecureMessage"), MessageBoxButtons.OK, MessageBoxIcon.Error);
                        m_MsgAction = MessageAction.DontSend;
                        return false;
                    }                    
                }

                return true;
            }
        }

        #region AsynchSendSecureMessage

        /// <summary>
        /// Runs on the worker thread. Its results are written to m_ServerError and m_MsgAction,
        /// which the UI thread reads after ShowDialog returns.
        /// </summary>
        void HandleAsynch_SendSecure(AsynchBase asynch)
        {
            AsynchMailItem asynchMailItem = asynch as AsynchMailItem;

            if (asynchMailItem.IsValidServer)
            {
                // If the user cancelled before the worker ran, nothing is sent and m_MsgAction
                // keeps the UI thread's value.
                if (!b_CancelRequested)
                {
                    asynchMailItem.Server.MessageSendSecure(m_SecureMsgFormDataDic, b_ForwardSecure, m_ForwardSecureOrigMsgId, ref m_ServerError, ref m_MsgAction);
                }
            }           
        }

        void HandleAsynch_SendSecureDone(AsynchBase asynch, System.Exception e)
        {
            //Cancel message including user already click on Cancel button or server response with error
            if (m_MsgAction == MessageAction.CancelSend || m_MsgAction == MessageAction.DontSend)
            {
                this.CancelMessage = true;
            }

            if (!m_ServerError.Equals(ServerError.None))
            {
                // If the error arrives with no dialog, a new one is created. Show is modeless here
                // and the button reads OK.
                if (pleaseWait == null)
                {
                    pleaseWait = new ProcessingWindow();
                }
                string errorText = string.Format(CultureInfo.InvariantCulture, LanguageUtils.GetSafeLocalizedString("FailedToSendSecureMessage"),
                    this.Server.HostName, ServerErrorUtils.GetLocalizedServerErrorString(m_ServerError));
                pleaseWait.SetTextToDisplay(errorText);
                pleaseWait.SetButtonText(LanguageUtils.GetSafeLocalizedString("OK"));
                pleaseWait.HideProgressBar(true);
                pleaseWait.Show();
            }
            else
            {
                //Add a 'sent by API' property to Undelivered Message
                Outlook.MailItem msg = this.Message;
                VMOLibrary.MAPIHelper.MAPIHelper.SetMAPINamedProp(msg, "X-CalranexUnity-VMO-Sent-By-Api", "true");
                ComUtil.ReleaseComObject(msg);

                if (pleaseWait != null)
                {
                    pleaseWait.SetButtonText(LanguageUtils.GetSafeLocalizedString("OK"));
                    pleaseWait.HideProgressBar(true);
                    pleaseWait.Close();
                }
            }
        }
        #endregion



        #endregion

        /// <summary>
        /// The user selected an account in the dropdown - find the VM server for that account.
        /// </summary>
        /// <param name="sender">The selected account dropdown control</param>
        /// <param name="e">Args</param>
        void HandleServerHasChanged(object sender, EventArgs e)
        {
            using (logger.LogMethod())
            {

                Outlook.MailItem msg = this.Message;

                try
                {
                    // When the account change moves to a different server, the recording attached
                    // by the old server is removed first.
                    BaseServer prevServer = this.Server;
                    this.Server = Servers.Instance.GetServerByMsg(msg);
                    if (prevServer != null && this.Server != prevServer)
                    {
                        prevServer.DeleteVoiceMessageAttahment(msg);
                    }

                    // Re-running the enable logic applies the new server's capabilities, or turns
                    // the voice message off when no server matches.
                    this.Enable_VoiceMessage(!(this.Server == null));
                }
                finally
                {
                    if (msg != null)
                    {
                        ComUtil.ReleaseComObject(msg);
                    }
                }
            }
        }

        /// <summary>
        /// Allow module controls to get to the ADXMailItem class.
        /// </summary>
        /// <param name="msg">the email</param>
        /// <param name="server">the server</param>
        public void GetOriginalItemAndServer(out Outlook.MailItem msg, out BaseServer server)
        {
            // The caller owns the returned message reference and must release it.
            msg = this.Message;
            server = this.m_Server;
        }

        public void SetAudioDevice(VMOAudioDevice device, AudioDeviceRole role)
        {
            if (device != null)
            {
                AudioControl audioControl = this.AudioControl;

                // A device is applied only to the role it declares. A device with neither role is
                // logged and ignored.
                if (role == AudioDeviceRole.Playback)
                {
                    audioControl.PlaybackDevice = device;
                }
                else if (role == AudioDeviceRole.Compose)
                {
                    audioControl.RecordDevice = device;
                }
                else
                {
                    string message = string.Format("An attempt to set audio device with name {0} was made. However, that device does not indicate if it is a Playback or Record device.", device.Name);
                    logger.Error(message);
                }
            }
        }

        public void StartUISynchTimer()
        {
            if (m_StartDisplayTimer != null)
            {
                m_StartDisplayTimer.Enabled = true;
            }

        }

        /// <summary>
        /// Listens to the events of the mail item shown in the inspector and passes close and send on to the wrapper.
        /// </summary>
        private class ItemEventWrapper : ADXOutlookItemEvents
        {
            private InspectorWrapper m_inspectorWrapper;

            /// <summary>
            /// Forwards only Close and Send to the wrapper. Every other item event is ignored.
            /// </summary>
            public ItemEventWrapper(InspectorWrapper inspectorWrapper, ADXAddinModule module)
                : base(module)
            {
                m_inspectorWrapper = inspectorWrapper;
            }

            public override void ProcessAttachmentAdd(object attachment)
            {
            }

            public override void ProcessAttachmentRead(object attachment)
            {
            }

            public override void ProcessAttachmentRemove(object attachment)
            {
            }

            public override void ProcessBeforeAttachmentAdd(object attachment, ADXCancelEventArgs e)
            {
            }

            public override void ProcessBeforeAttachmentPreview(object attachment, ADXCancelEventArgs e)
            {
            }

            public override void ProcessBeforeAttachmentRead(object attachment, ADXCancelEventArgs e)
            {
            }

            public override void ProcessBeforeAttachmentSave(object attachment, ADXCancelEventArgs e)
            {
            }

            public override void ProcessBeforeAttachmentWriteToTempFile(object attachment, ADXCancelEventArgs e)
            {
            }

            public override void ProcessBeforeAutoSave(ADXCancelEventArgs e)
            {
            }

            public override void ProcessBeforeCheckNames(ADXCancelEventArgs e)
            {
            }

            public override void ProcessBeforeDelete(object item, ADXCancelEventArgs e)
            {
            }

            public override void ProcessClose(ADXCancelEventArgs e)
            {
                using (InspectorWrapper.logger.LogMethod())
                {
                    Outlook.MailItem msg = m_inspectorWrapper.Message;
                    try
                    {
                        if (msg != null)
                        {
                            try
                            {
                                // Reading EntryID is only a probe. If the COM object behind the
                                // message has already been released, this throws, and the close is
                                // then allowed without running the secure-message prompt.
                                string entryId = msg.EntryID;
                            }
                            catch (COMException comex)
                            {
                                InspectorWrapper.logger.Debug("Couldn't get the entry ID - the underlying COM object must have been released.  Caught COMException: {0}", comex.Message);
                                e.Cancel = false;
                                return;
                            }

                            bool cancel = false;
                            // The cancel result from the wrapper decides whether the window stays
                            // open.
                            m_inspectorWrapper.MailItem_Close(ref cancel);
                            e.Cancel = cancel;
                        }
                    }
                    finally
                    {
                        if (msg != null)
                        {
                            ComUtil.ReleaseComObject(msg);
                        }
                    }
                }
            }

            public override void ProcessCustomAction(object action, object response, ADXCancelEventArgs e)
            {
            }

            public override void ProcessCustomPropertyChange(string name)
            {
            }

            public override void ProcessForward(object forward, ADXCancelEventArgs e)
            {
            }

            public override void ProcessOpen(ADXCancelEventArgs e)
            {
            }

            public override void ProcessPropertyChange(string name)
            {
            }

            public override void ProcessRead()
            {
            }

            public override void ProcessReply(object response, ADXCancelEventArgs e)
            {
            }

            public override void ProcessReplyAll(object response, ADXCancelEventArgs e)
            {
            }

            public override void ProcessSend(ADXCancelEventArgs e)
            {
                using (InspectorWrapper.logger.LogMethod())
                {
                    Outlook.MailItem msg = m_inspectorWrapper.Message;
                    try
                    {
                        if (msg != null)
                        {
                            bool cancel = false;
                            m_inspectorWrapper.MailItem_Send(ref cancel);
                            // The send is cancelled if MailItem_Send asked for it, or if the
                            // background secure send has already set CancelMessage (user cancel,
                            // server error or delete).
                            e.Cancel = cancel || m_inspectorWrapper.CancelMessage;

                            if (m_inspectorWrapper.IsOutlook2003withWordMail)
                            {
                                // Let the Word mail inspector send the message instead.
                                e.Cancel = true;
                                // Outlook's own send is always blocked in this mode. The timer
                                // later deletes the item and closes the window with olDiscard, so
                                // the Word mail inspector is the only one that sends.
                                m_inspectorWrapper.m_OL2003withWordInspectorClose.Start();
                            }
                        }
                    }
                    finally
                    {
                        if (msg != null)
                        {
                            ComUtil.ReleaseComObject(msg);
                        }
                    }
                }
            }

            public override void ProcessUnload()
            {
            }

            public override void ProcessWrite(ADXCancelEventArgs e)
            {
            }
        }

    }
}
