/*
 * Decides whether an Outlook task pane for a voice message should be shown, and offers two helpers
 * that inspect a mail item's message class and attachments. Visible gathers null checks, the
 * server's voice-mail test, the Sent flag and the EntryID into flags, then walks a nested decision
 * whose rules depend on whether the instance serves the transcription pane or the audio pane. Each
 * reason for hiding is appended to one comma-separated string that is logged with the outcome. COM
 * errors while reading message properties are logged or swallowed and end up as false.
 */
namespace VMOLibrary.TaskPanes
{
    using System;
    using Outlook = Microsoft.Office.Interop.Outlook;
    using VMOLibrary.Servers;
    using VMOLibrary.Utils;
    using VMOLibrary.Logger;

    /// <summary>
    /// Determines when task panes are visible.
    /// </summary>
    public class VisualLogic
    {
        /////////////////////////////////////////////////////////////////////
        // member variables, etc

        static NLoggerEndPoint logger = NLogger.GetLoggerModule("TaskPane.VisualLogic");

        /// <summary>
        /// Fixed at construction; true selects the transcription rules and the "Transcription Pane"
        /// log name, false the audio-pane rules.
        /// </summary>
        bool m_Transcription;

        /////////////////////////////////////////////////////////////////////
        // constructors

        public VisualLogic(bool IsTranscription)
        {
            this.m_Transcription = IsTranscription;
        }

        /////////////////////////////////////////////////////////////////////
        // utilities

        private void AddFailure(ref string FailureReason, string NewFailure)
        {
            // A comma goes only between entries, so "" becomes "msg is null" and then "msg is
            // null,server is null".
            if (!string.IsNullOrEmpty(FailureReason))
                FailureReason += ",";
            FailureReason += NewFailure;
        }

        /////////////////////////////////////////////////////////////////////
        // public methods

        /// <summary>
        /// Determines whether the pane should be shown for the given message.
        /// </summary>
        public bool Visible(BaseServer server, Outlook.MailItem msg)
        {
            string FailureReason = string.Empty;
            bool HaveMsg = (null != msg);
            if (!HaveMsg)
                AddFailure(ref FailureReason, "msg is null");
            bool HaveServer = (null != server);
            if (!HaveServer)
                AddFailure(ref FailureReason, "server is null");

            bool IsVoiceMail = false;
            // The server is asked only when both server and message exist; otherwise IsVoiceMail
            // stays false, which also skips the EntryID read and the whole decision below.
            if (HaveServer)
                if (HaveMsg)
                {
                    IsVoiceMail = server.IsAVoiceMail(msg);
                    if (!IsVoiceMail)
                        AddFailure(ref FailureReason, "not a voice msg");
                }

            bool IsSent = false;
            // HaveMsg short-circuits so a null message is never dereferenced; if reading Sent
            // throws, IsSent stays false, which hides the transcription pane but still shows the
            // audio pane.
            try
            {
                IsSent = (HaveMsg && msg.Sent);
            }
            catch(System.Runtime.InteropServices.COMException e)
            {
                logger.Info("Exception during fetching the sent property : " + e);
            }

            bool IsEntryIdExists = false;
            if (IsVoiceMail)
            {
                // Any exception here is swallowed and, like an empty EntryID, leaves
                // IsEntryIdExists false.
                try
                {
                    string entryId = msg.EntryID;
                    if (!string.IsNullOrEmpty(entryId))
                    {
                        IsEntryIdExists = true;
                    }
                }
                catch
                {
                }
            }

            bool Result = false;
            // If the server or message is missing or the message is not a voice mail, Result stays
            // false and the reasons recorded above explain the hide.
            if (HaveServer)
                if (HaveMsg)
                    if (IsVoiceMail)
                        if (m_Transcription)
                        {
                            if (server.ShowTranscription(msg))
                            {
                                // A disconnected server only adds a reason and does not stop
                                // Result becoming true; since the SHOW log omits the reason
                                // string, that note is then never logged.
                                if(!server.IsConnected())
                                    AddFailure(ref FailureReason, "server not connected");
                                if (!IsSent)
                                    AddFailure(ref FailureReason, "msg not sent");
                                else if (!IsEntryIdExists)
                                    AddFailure(ref FailureReason, "no entry id - maybe imbedded");
                                else
                                    Result = true;
                            }
                            else
                                AddFailure(ref FailureReason, "transcriptions not visible");
                        }
                        else
                        {
                            // For the audio pane an unsent message is always shown, while a sent
                            // one needs an EntryID.
                            if (IsSent)
                            {
                                if (!IsEntryIdExists)
                                    AddFailure(ref FailureReason, "no entry id on sent message - maybe imbedded");
                                else
                                    Result = true;
                            }
                            else
                                Result = true;
                        }
            string PaneName = m_Transcription ? "Transcription Pane" : "Audio Pane";
            if (Result)
                logger.Info("Setting {0} visible to SHOW", PaneName);
            else
                logger.Info("Setting {0} visible to HIDE; reason={1}", PaneName, FailureReason);
            return Result;
        }

        /// <summary>
        /// Check whether a sent voicemail message has the Unity message class.
        /// </summary>
        public bool IsUnityMsg(Outlook.MailItem Message)
        {
                try
                {
                    // Only sent messages are checked; unsent ones fall through to return false, as
                    // does a COMException.
                    bool bSent = Message.Sent;
                    if (bSent)
                    {
                        logger.Debug("IsUnityMsg: MessageClass = " + Message.MessageClass);
                        // Exact, case-sensitive comparison against the message class string.
                        if (Message.MessageClass == "IPM.Note.Voice.Unity")
                            return true;
                        return false;
                    }
                }
                catch (System.Runtime.InteropServices.COMException e)
                {
                    logger.Info("Exception during fetching Unity message information : " + e);
                }
            return false;
        }

        /// <summary>
        /// This method checks whether the message has a Wav file attachment.
        /// </summary>
        public bool IsArbitraryFile(Outlook.MailItem Message)
        {
            try
            {
                Outlook.Attachments attachments = Message.Attachments;

                if (attachments != null)
                {
                    try
                    {

                        if (attachments.Count == 0)
                        {
                            return false;
                        }
                        else
                        {
                            // Outlook collections are indexed from 1, so the loop runs from 1
                            // through Count inclusive.
                            for (int i = 1; i <= attachments.Count; i++)
                            {
                                Outlook.Attachment item = attachments.Item(i);
                                try
                                {
                                    string fileName = item.FileName;
                                    System.IO.FileInfo info = new System.IO.FileInfo(fileName);
                                    // The extension keeps its leading dot and is compared
                                    // case-sensitively, so "a.wav" matches but "a.WAV" yields
                                    // ".WAV" and does not; the first match returns at once, after
                                    // the finally blocks release the item and then the collection.
                                    if (info.Extension == ".wav") return true;
                                }
                                catch (System.Runtime.InteropServices.COMException e)
                                {
                                    // A failure on one attachment is logged and the loop moves on
                                    // to the next one.
                                    logger.Error("COM Exception caught while fetching arbitrary file info: {0}\n{1}", e.Message, e.StackTrace);
                                }
                                catch (Exception e)
                                {
                                    logger.Error("Exception caught while fetching arbitrary file info: {0}\n{1}", e.Message, e.StackTrace);
                                }
                                finally
                                {
                                    // Runs on every iteration, including the early return, so each
                                    // fetched attachment is released once.
                                    ComUtil.ReleaseComObject(item);
                                }
                            }
                        }
                    }
                    finally
                    {
                        ComUtil.ReleaseComObject(attachments);
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                // This outer handler covers reading Attachments and Count; a null Message raises a
                // NullReferenceException caught by the general handler below, and both paths
                // return false.
                logger.Error("COM Exception caught while fetching arbitrary file info: {0}\n{1}", e.Message, e.StackTrace);
            }
            catch (Exception e)
            {
                logger.Error("Exception caught while fetching arbitrary file info: {0}\n{1}", e.Message, e.StackTrace);
            }
            return false;
        }
    }
}
