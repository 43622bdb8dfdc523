using System;
using Outlook = Microsoft.Office.Interop.Outlook;
using VMOLibrary.Logger;
using VMOLibrary.Asynch;
using VMOLibrary.Exceptions;
using VMOLibrary.ItemTracker;
using VMOLibrary.Servers;
using VMOLibrary.Utils;
using VMOLibrary.TaskPanes;
using System.Runtime.InteropServices;
using System.Collections.Generic;
using System.Collections.ObjectModel;

namespace VMOAddIn
{
	/// <summary>
    /// Base class of ExplorerWrapper and InspectorWrapper
	/// </summary>
	public class ExplorerWrapperBase : MailItemEventHandler
	{
		protected NLoggerEndPoint logger = NLogger.GetLoggerModule("ExplorerWrapper");
		internal Outlook.Explorer m_Explorer;
        internal AddinModule m_Module;
        private AudioPane m_AudioPane;
        private TranscriptionPane m_TranscriptionPane;
		private String m_MessageEntryId = string.Empty;
        private bool bForceInitialization = false;
		/// <summary>
        /// The active ExplorerWrapperBase
		/// </summary>
        public static ExplorerWrapperBase ActiveExplorer = null;
        /// <summary>
        /// Assigning a different non-null pane forces a selection refresh so the new pane shows the
        /// current message. Reassigning the same pane, or null, does nothing. Errors are logged
        /// rather than thrown, and the force flag is always reset.
        /// </summary>
        internal AudioPane AudioPane { get { return m_AudioPane; } set { AudioPane oldPane = m_AudioPane; m_AudioPane = value; if (m_AudioPane != null && m_AudioPane != oldPane) { try { bForceInitialization = true; Explorer_SelectionChange(false); } catch (System.Exception ex) { logger.ErrorException("Exception caught and handled. Exception message: {0}", ex.Message, ex); } finally { bForceInitialization = false; } } } }
        internal TranscriptionPane TranscriptionPane { get { return m_TranscriptionPane; } set { TranscriptionPane oldPane = m_TranscriptionPane; m_TranscriptionPane = value; if (m_TranscriptionPane != null && m_TranscriptionPane != oldPane) { try { bForceInitialization = true; Explorer_SelectionChange(false); } catch (Exception ex) { logger.InfoException("Exception caught and handled.", ex); } finally { bForceInitialization = false; } } } }

        /// <summary>
        /// ExplorerWrapper constructor
        /// </summary>
        public ExplorerWrapperBase(AddinModule module, Outlook.Explorer explorer)
		{
			using (logger.LogMethod())
			{
				// Creating a wrapper makes it the active explorer and clears the active inspector.
				ActiveExplorer = this;
                InspectorWrapper.ActiveInspector = null;

				// Save our parent module
				m_Module = module;

                // Save our explorer and do initialization
				try
				{
                    // Attempt to find the m_Explorer from the parameter
                    if (null == explorer)
                    {
                        throw new VMOException("Outlook.Explorer parameter is NULL.");
                    }

                    // Validate the m_Explorer parameter
                    Outlook.Explorers explorers = module.OutlookApp.Explorers;
                    // The passed explorer is matched against the Explorers collection by window
                    // handle, and the collection's own object is the one kept.
                    try
                    {
                        IntPtr hWND_2;
                        ((IOleWindow)explorer).GetWindow(out hWND_2);
                        // Outlook collections are indexed from 1 to Count.
                        for (int i = 1; i <= explorers.Count; i++)
                        {
                            Outlook.Explorer tmpExplorer = explorers.Item(i);
                            try
                            {
                                IntPtr hWND_1;
                                ((IOleWindow)tmpExplorer).GetWindow(out hWND_1);
                                if (hWND_1 == hWND_2)
                                {
                                    m_Explorer = tmpExplorer;
                                    // Nulling the local keeps the finally block from releasing the
                                    // object just stored in m_Explorer. Every other item is
                                    // released.
                                    tmpExplorer = null;
                                }
                            }
                            finally
                            {
                                if (tmpExplorer != null)
                                {
                                    ComUtil.ReleaseComObject(tmpExplorer);
                                }
                            }
                        }
                    }
                    finally
                    {
                        // The collection is released even if a handle lookup throws.
                        ComUtil.ReleaseComObject(explorers);
                    }

                    if (null == m_Explorer)
                    {
                        throw new VMOException("Unable to locate new explorer window");
                    }

					// Register to receive notification when any backend server changes anything about
					// the voicemail capability.
					// Regardless of whether this explorer is currently holding a voicemail message, register these
					// event handlers to cover the case that this explorer eventually is displaying a VM message.
					Servers.Instance.ServerHasChanged += new EventHandler<System.EventArgs>(HandleServerHasChanged);
					((Outlook.ExplorerEvents_10_Event)m_Explorer).Activate += ExplorerWrapperBase_Activate;

					// Compose controls are set up once at creation and again on every server
					// change.
					ReconfigureUI();
				}
				catch (Exception ex)
				{
					// Every failure, including the VMOExceptions thrown above, reaches the caller
					// wrapped in this exception.
					throw new VMOException("Failed to create OutlookExplorer object", ex);
				}
			}
		}

        internal Outlook.Explorer getExplorerWindow
        {
            get
            {
                return m_Explorer;
            }
        }

        public void AsynchNotifyOnError(object sender, AsynchArgs e)
        {
            // We have no UI so nothing to do
        }

        public void AsynchNotifyWhenDone(object sender, AsynchArgs e)
        {
            // We have no UI so nothing to do
        }

        /// <summary>
        /// Cleanup for our associated ExplorerWrapper
        /// </summary>
        public void ExplorerWrapperBase_Close()
        {
            using (logger.LogMethod())
            {
                // Remove Event handlers
                Servers.Instance.ServerHasChanged -= new EventHandler<System.EventArgs>(HandleServerHasChanged);
                // Tracking is removed before the wrapper leaves the module's list, which is what
                // makes IsOpen return false.
                ItemTracking.RemoveAllMailItems( this);

                ComUtil.ReleaseComObject(m_Explorer);
                m_Explorer = null;
                m_Module.m_ExplorerWrappers.Remove(this);
            }
        }

        /// <summary>
        /// Mark the associated window as active
        /// </summary>
        public void ExplorerWrapperBase_Activate()
        {
            using (logger.LogMethod())
            {
                InspectorWrapper.ActiveInspector = null;
                ActiveExplorer = this;

                // With explorerActivated true, the panes are not reinitialized. Only item tracking
                // is rebuilt for the current selection.
                Explorer_SelectionChange(true);
            }
        }

		/// <summary>
		/// Initialization is forced because the selected message may be unchanged while its
		/// server's capability has changed.
		/// </summary>
		private void HandleServerHasChanged(Object sender, System.EventArgs e)
		{
			// Somewhere a server changed its voicemail capability or credentials
			Explorer_SelectionChangeForceInitialization(false);
			// Also update the whole UI to take advantage (or not) of new voicemail capability, which
			// might have gone away and UI needs to know about it.
			ReconfigureUI();
		}

        /// <summary>
        /// Is the associated Explorer the currently active Explorer?
        /// </summary>
        public Boolean IsActiveTracker()
        {
            // Are we active?
            return (this == ActiveExplorer);
        }

        /// <summary>
        /// Is the associated Explorer open to the user?
        /// </summary>
        public Boolean IsOpen()
        {
            return ((this.m_Module != null) &&
                    (this.m_Module.m_ExplorerWrappers.Contains(this)));
        }

        /// <summary>
        /// Helper function to find a reference to the currently selected MailItem in
        /// the specified Explorer
        /// </summary>
        public static Outlook.MailItem ExtractSelection(Outlook.Explorer explorer)
        {
            if (null != explorer)
            {
                Outlook.Selection selection = null;
                try
                {
                    selection = explorer.Selection;
                    // Only a single selected item counts. An empty or multiple selection, a
                    // non-MailItem, or any COM error gives null.
                    if ((null != selection) && (1 == selection.Count))
                    {
                        return selection.Item(1) as Outlook.MailItem;
                    }
                }
                catch { }
                finally
                {
                    if (null != selection)
                    {
                        // Only the Selection is released here. The returned MailItem belongs to
                        // the caller, who must release it.
                        ComUtil.ReleaseComObject(selection);
                    }
                }
            }

            return null;
        }

        /// <summary>
        /// Helper function to update the AudioPane and TranscriptionPane when Explorer selection changed and
        /// when Servers change. This function forces initialization of the AudioPane and TranscriptionPane.
        /// </summary>
        private void Explorer_SelectionChangeForceInitialization(bool explorerActivated)
        {
            try
            {
                // Initialize the AudioPane and TranscriptionPane of the associated ExplorerWrapper.
                bForceInitialization = true;

                Explorer_SelectionChange(explorerActivated);
            }
            catch (Exception ex)
            {
                logger.ErrorException("Exception caught and handled. Exception message: {0}", ex.Message, ex);
            }
            finally
            {
                // Reset bForceInitialization, so AudioPane and TranscriptionPane are not
                // unnecessarily refreshed the next time when Explorer selection changed and
                // messageEntryId of new selected message is pretty much always the same as the first selected message.
                bForceInitialization = false;
            }
        }

        /// <summary>
        /// Function to refresh the audio pane and transcription pane. Hooked up to the Open_ UI event handler.  Also used again later
        /// when the Service status UI changes.
        /// </summary>
        public void Explorer_SelectionChange(bool explorerActivated)
        {
            using (NLoggerEndPoint nEnter = logger.LogMethod())
            {
                try
                {
                    Outlook.MAPIFolder currentFolder = m_Explorer.CurrentFolder;
                    if (currentFolder != null)
                    {
                        // Items in these folders get no pane refresh and no tracking change at
                        // all. The folder object is released on either path.
                        if (currentFolder.Name.Equals("Outbox") ||
                            currentFolder.Name.Equals("VoiceOutbox"))
                        {
                            ComUtil.ReleaseComObject(currentFolder);
                            return;
                        }
                        ComUtil.ReleaseComObject(currentFolder);
                    }
                }
                catch (System.Runtime.InteropServices.COMException ex)
                {
                    logger.ErrorException("exception catch while fetching Outbox folder info", ex);
                }
                catch (Exception ex)
                {
                    logger.ErrorException("System exception raised while fetching Outbox folder info", ex);
                }
                // Set when the same message is seen again without forced initialization, which
                // suppresses the pane refresh below.
                Boolean bSameMessage = false;
                // Remove any VM event handler
                ItemTracking.RemoveAllMailItems(this);

                // Get the currently selected message
                Outlook.MailItem SelectedMsg = ExplorerWrapperBase.ExtractSelection(this.m_Explorer);
                try
                {
                    // Look for the associated server for the new message
                    BaseServer SelectedServer = null;
                    // Clearing the stored ID means a later reselection of the previous message
                    // counts as a change.
                    if (null == SelectedMsg)
                    {
                        // Now looking at a non-MailItem, AppointmentItem, MeetingItem or Undefined
                        m_MessageEntryId = string.Empty;
                    }
                    else
                    {
                        // Now looking at a MailItem
                        string strEntryId = string.Empty;
                        try
                        {
                            // A failed read leaves the ID empty, which is treated like an item
                            // without an EntryID.
                            strEntryId = SelectedMsg.EntryID;
                        }
                        catch
                        {
                        }

                        // An empty ID neither updates the stored ID nor sets bSameMessage, so the
                        // panes are still refreshed.
                        if (!string.IsNullOrEmpty(strEntryId))
                        {
                            // Forced initialization stores the ID even when it matches, so the
                            // panes reload for the same message.
                            if (bForceInitialization || !strEntryId.Equals(m_MessageEntryId))
                            {
                                // Save the EntryID
                                m_MessageEntryId = strEntryId;
                            }
                            else
                            {
                                // Same entryID as last time - OnSelectionChange must have been called as a result 
                                // of a explorer activate, flag this so we try to update the play command state for
                                // the active message
                                bSameMessage = true;
                            }
                        }
                        // Tracking only applies when a server claims the message and reports it as
                        // a voicemail.
                        SelectedServer = Servers.Instance.GetServerByMsg(SelectedMsg);
                        if ((null != SelectedServer) && (SelectedServer.IsAVoiceMail(SelectedMsg)))
                        {
                            try
                            {
                                nEnter.Debug("MailItem EntryID: " + SelectedMsg.EntryID);
                            }
                            catch (System.Runtime.InteropServices.COMException)
                            {
                                nEnter.Info("Message got deleted or moved before it could be logged");
                            }

                            // Register for events from this MailItem
                            ItemTracking.AddMailItem(SelectedMsg, this);
                        }
                    }
                    // Panes are refreshed only for a genuine selection change, never on window
                    // activation. Playback is stopped before the audio pane is reinitialized.
                    if ((!bSameMessage) && (null != AudioPane) && !explorerActivated)
                    {
                        // Check if the audio engine is busy playing something
                        AudioControl control = AudioPane.GetAudioControl();
                        if (control.IsPlaying)
                        {
                            control.AudioManager.Stop();
                        }

                        // Refresh the audio pane
                        AudioPane.InitializeAudioPane(this, SelectedServer, SelectedMsg, true);
                    }

                    // A null server or message is still passed on, so the pane is reset for
                    // non-voicemail selections.
                    if ((!bSameMessage) && (null != TranscriptionPane) && !explorerActivated)
                    {
                        // Refresh the email transcription pane
                        TranscriptionPane.InitializeTranscriptionPane(SelectedServer, SelectedMsg);
                    }
                }
                finally
                {
                    if (null != SelectedMsg)
                    {
                        ComUtil.ReleaseComObject(SelectedMsg);
                    }
                }
            }
        }

        /// <summary>
        /// Helper function to get the "original item" associated with the current selection
        /// </summary>
        /// <param name="msg"></param>
        /// <param name="server"></param>
        public void GetOriginalItemAndServer(out Outlook.MailItem msg, out BaseServer server)
        {
            // The returned MailItem is not released here. The caller owns it, and the server may
            // be null even when msg is not.
            Outlook.MailItem SelectedMsg = ExplorerWrapperBase.ExtractSelection(this.m_Explorer);
            if (null == SelectedMsg)
            {
                // Now looking at a non-MailItem, AppointmentItem, MeetingItem or Undefined
                msg = null;
                server = null;
            }
            else
            {
                msg = SelectedMsg;
                server = Servers.Instance.GetServerByMsg(SelectedMsg);
            }
        }

        /// <summary>
        /// The compose controls are shown only when at least one server supports recording. A
        /// missing server list or an empty one hides them.
        /// </summary>
        private void ReconfigureUI()
        {

            Boolean isRecordingEnabled = false;
            Servers servers = Servers.SafeInstance;
            if (null != servers)
            {
                ReadOnlyCollection<BaseServer> recordingEnabledList = servers.ServerListThatSupportsRecording();
                if ((null != recordingEnabledList) && (recordingEnabledList.Count > 0))
                {
                    isRecordingEnabled = true;
                }
            }

            m_Module.adxRibbonComposeVoiceMessageGroup.Visible = isRecordingEnabled;
            m_Module.adxButtonVoiceMail.Visible = isRecordingEnabled;

            m_Module.NewVoiceMessageCommandBarButton.Visible = isRecordingEnabled;
            m_Module.adxRibbonGroupNewVoiceMessage.Visible = isRecordingEnabled;
            // Invalidating the tab makes the ribbon pick up the new visibility values.
            m_Module.adxNewVoiceMessageRibbonTab.Invalidate();
        }
    }

    /// <summary>
    /// This is the COM IOleWindow interface. It is used only to read window handles, and its method
    /// order must match the interface layout.
    /// </summary>
    [Guid("00000114-0000-0000-C000-000000000046")]
    [ComImport]
    [InterfaceType(ComInterfaceType.InterfaceIsIUnknown)]
    public interface IOleWindow
    {
        void GetWindow(out IntPtr phwnd);
        void ContextSensitiveHelp([In, MarshalAs(UnmanagedType.Bool)] Boolean fEnterMode);
    }

    internal static class VMOConstants
    {
        public const int OUTLOOK_2010_MAJOR_VERSION_NUMBER = 14;
        public const int OUTLOOK_2007_MAJOR_VERSION_NUMBER = 12;
        public const int OUTLOOK_2003_MAJOR_VERSION_NUMBER = 11;
        public const int OUTLOOK_2002_MAJOR_VERSION_NUMBER = 10;
        public const String VOICE_MAIL_TOOLBAR_NAME = "Calranex VMO";
        public const String DEVICE_SELECTED_ICON = "TagMarkComplete";
    };
}
