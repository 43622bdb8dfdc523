/*
 * Implements the voice-mail server behaviour on top of BaseServer for Outlook mail items. It
 * recognises voice and secure messages from transport headers or MAPI named properties, prepares
 * replies, reply-alls and forwards, and reorders attachments and re-resolves recipients before a
 * normal send. Audio is pulled out of messages by walking the MAPI attachment tree through native
 * helpers (RecursiveGetAudio) and fed to an AudioManager, while secure audio is streamed through a
 * CxnCUTRAP object whose error events are captured in a field. Server calls go through short-lived
 * CxnMessageAccessor instances. Forwarding a possibly secure message starts an asynchronous lookup
 * of the original message id behind a modal wait window; the worker and the dialog share the
 * forward fields, which are reset after every such forward.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
using System.Security;
using System.Security.Permissions;
using System.Text;
using System.Windows;
using System.Windows.Forms;
using System.Globalization;
using Microsoft.Win32;
using Outlook = Microsoft.Office.Interop.Outlook;
using Ionic.Zip;
using VMOLibrary.Utils;
using VMOLibrary.Exceptions;
using VMOLibrary.Audio;
using VMOLibrary.TaskPanes;
using VMOLibrary.CnxRestSvc;
using VMOLibrary.TRaP;
using VMOLibrary.Asynch;
using System.Runtime.InteropServices;
using VMOLibrary.MAPIHelper;
using NLog;
using VMOLibrary.Logger;

namespace VMOLibrary.Servers
{
    /// <summary>
    /// Manages all interactions with the connection server
    /// </summary>
    internal abstract class Connection : BaseServer
    {
        // Used to detect a voice message routed from Connection
        protected const string CONNECTION_MAIL_TRANSPORT_HEADER = @"X-CalranexUnity-MessageType: Voice";
        /// <summary>
        /// Name/value pair written as a MAPI named property by ApplyVoiceMailHeader to mark an
        /// outgoing item as a voice message; IsAVoiceMail also compares the
        /// CONNECTION_MAIL_MSG_TYPE property of sent items against the same value.
        /// </summary>
        protected const string CONNECTION_MAIL_HEADER_NAME = @"X-CalranexUnity-MessageType";
        protected const string CONNECTION_MAIL_HEADER_VALUE = @"Voice";
        protected const string CONNECTION_MAIL_MSG_TYPE = @"x-ciscounity-messagetype";
        /// <summary>
        /// Name looked up by GetDuration, first among the transport headers and then as a named
        /// property.
        /// </summary>
        protected const string CONNECTION_MAIL_MESSAGE_DURATION = @"x-ciscounity-messageduration";
        /// <summary>
        /// Property name for the secure flag on drafts; isSecureMessage treats only the exact value
        /// "1" as secure, and MarkVoiceMessageSecure writes "1" or "0".
        /// </summary>
        protected const string CONNECTION_MAIL_MESSAGE_SECURE = @"X-CalranexUnity-Secure";
        /// <summary>
        /// Full header line matched as a case-insensitive substring of a sent item's transport
        /// headers, used instead of the property name because sent items are checked through their
        /// headers.
        /// </summary>
        protected const string CONNECTION_MAIL_MESSAGE_SECURE_TRUE = @"X-CalranexUnity-Secure: 1";
        protected const string CONNECTION_MAIL_MESSAGE_SECURE_VALUE_TRUE = @"1";
        protected const string CONNECTION_MAIL_MESSAGE_SECURE_VALUE_FALSE = @"0";
        /// <summary>
        /// Header carrying the server database id of a received message; GetMessageDbId reads it,
        /// and forwards and TRaP downloads depend on it.
        /// </summary>
        protected const string CONNECTION_MAIL_MESSAGE_DB_MSGID = @"x-CalranexUnity-DbMessageId";
        /// <summary>
        /// Default file name of the voice attachment; the constructor copies it into
        /// m_VoiceMessageFileName, which every exact-name attachment lookup in this class compares
        /// against.
        /// </summary>
        protected const string CONNECTION_VOICE_MESSAGE_ATTACHMENT_NAME = "VoiceMessage.wav";
        /// <summary>
        /// Local part of the sender address that IsMessageFromOutsideCaller treats as an outside
        /// caller.
        /// </summary>
        protected const string CONNECTION_OUTSIDE_CALLER_USER_NAME = @"unityconnection";

        /// <summary>
        /// Both ids are volatile because Asynch_Retrieve_MessageId writes them on a worker while
        /// ForwardVoiceMailMessage reads them on the calling thread once the wait dialog has
        /// closed.
        /// </summary>
        private volatile string m_ForwardMsgOrigMessageDbId = null;
        private volatile string m_ForwardMsgOrigMessageId = null;
        /// <summary>
        /// Wait dialog shown while the original message id is fetched during a forward;
        /// Asynch_Retrieve_MessageId_Done closes it.
        /// </summary>
        private ProcessingWindow pleaseWait;
        /// <summary>
        /// Error from the message id lookup, passed by ref to the accessor so the forward code can
        /// put it in its failure prompt; reset to None after each forward.
        /// </summary>
        private ServerError m_ServerError = ServerError.None;
        /// <summary>
        /// Set when the user cancels the wait dialog before the lookup finished; the worker checks
        /// it before calling the server.
        /// </summary>
        private bool b_CancelRequested;
        /// <summary>
        /// Set by the worker once GetMessageId has returned, so a Cancel click that comes after the
        /// lookup completed does not cancel the forward.
        /// </summary>
        private bool b_RetrieveForwardMsgIdDone;

        // When downloading a secure message. The value is set by TRaP Event handler callback
        private TrapBase.TrapError m_SecureAudioDownloadTRAPError = TrapBase.TrapError.TRAP_S_OK;

        // For audio download, track the name of the audio files to look for here
        protected List<string> m_AlternateAudioFileNames = new List<string>();
        // For audio download, track the name of the typenames that can be downloaded
        protected List<string> m_AlternateAudioTypeNames = new List<string>();

        /// <summary>
        /// Registers the accepted audio attachment names and MIME types. Both lists store
        /// uppercased values, so "VoiceMessage.wav" is kept as "VOICEMESSAGE.WAV" and matches any
        /// casing when the candidate is uppercased too.
        /// </summary>
        public Connection(object accountobj, VMOLibrary.Utils.AccountDataWrapper account, RegistryKey regkey, bool bTestOnly) :
            base(accountobj, account, regkey, bTestOnly)
        {
            m_VoiceMessageFileName = VMOLibrary.Servers.Connection.CONNECTION_VOICE_MESSAGE_ATTACHMENT_NAME;
            this.AddAlternateAudioFileName(VMOLibrary.Servers.Connection.CONNECTION_VOICE_MESSAGE_ATTACHMENT_NAME);
            this.AddAlternateAudioTypeNames("audio/wav");
            this.AddAlternateAudioFileName("Voice Message.wav");
            this.AddAlternateAudioTypeNames("audio/x-wav");
            // The empty type name lets attachments whose MIME type string is empty pass the type
            // test in RecursiveGetAudio, for received messages as well as drafts.
            this.AddAlternateAudioTypeNames("");
        }

        //--Helper Functions--

        /// <summary>
        /// Send voice secure message
        /// </summary>
        /// <param name="item"></param>
        /// <param name="audioMgr"></param>
        /// <param name="serverError"></param>
        /// <param name="msgAction"></param>
        protected virtual void SendSecureMessage(Outlook.MailItem item,
                                                    AudioManager audioMgr,
                                                    ref VMOLibrary.Servers.ServerError serverError,
                                                    out MessageAction msgAction)
        {
            // Fetched outside the try so the finally block can release the collection on every
            // path, including the early return after a failed send.
            Outlook.Attachments attachments = ((Outlook._MailItem)item).Attachments;
            try
            {
                // Secure voice messages may not carry any other attachment; the user is told, the
                // send is blocked with DontSend and the server is never contacted.
                if (attachments.Count > 0)
                {
                    LanguageUtils.Show(String.Format(CultureInfo.InvariantCulture, LanguageUtils.GetSafeLocalizedString("SecureMessageNotAllowAttachment")),
                            LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook"),
                            MessageBoxButtons.OK, MessageBoxIcon.Hand);
                    msgAction = MessageAction.DontSend;
                }
                else
                {
                    using (CxnMessageAccessor accessor = new CxnMessageAccessor(this))
                    {
                        // The accessor uploads the item and audio; on failure the error goes back
                        // to the caller through the ref parameter and DontSend keeps Outlook from
                        // sending, while the using block still disposes the accessor on the
                        // return.
                        serverError = accessor.SendSecureVoiceMesssage(item, audioMgr);
                        if (serverError != ServerError.None)
                        {
                            // Send message failed
                            msgAction = MessageAction.DontSend;
                            return;
                        }

                        // Set the the message as being sent via API, so that we can cancel out
                        // and allow it to send normally.
                        MAPIHelper.MAPIHelper.SetMAPINamedProp(item, "X-CalranexUnity-VMO-Sent-By-Api", "true");

                        // Send success, close the MailItem to avoid save prompt (which will save a copy of the message)
                        msgAction = MessageAction.CancelSend;
                    }
                }
            }
            finally
            {
                ComUtil.ReleaseComObject(attachments);
            }
        }

        /// <summary>
        /// Removes every recipient whose address equals UserName@HostName, compared lowercased. The
        /// index only advances when nothing was removed, because Remove shifts later recipients
        /// down; with [self, a, self] the first self is removed at 1, a moves to 1 and is kept, and
        /// the second self is removed at 2, leaving [a].
        /// </summary>
        protected virtual void RemoveSelfFromRecipientList(Outlook.MailItem msg)
        {
            string AddressToRemove = (UserName + "@" + HostName);
            AddressToRemove = AddressToRemove.ToLower();

            int iIndex = 1;
            Outlook.Recipients recipients = msg.Recipients;
            try
            {
                // Count is read again on every pass because removals shrink the collection.
                while (iIndex <= recipients.Count)
                {
                    Outlook.Recipient recipient = recipients.Item(iIndex);
                    try
                    {
                        if (recipient.AddressEntry.Address.ToLower() == AddressToRemove)
                        {
                            msg.Recipients.Remove(iIndex);
                        }
                        else
                        {
                            iIndex++;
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
                if (recipients != null)
                {
                    ComUtil.ReleaseComObject(recipients);
                }
            }
        }

        /// <summary>
        /// Base rule lets every message be sent; derived classes can override it.
        /// </summary>
        protected virtual bool CanMessageBeSent(Outlook.MailItem msg)
        {
            return true;
        }

        /// <summary>
        /// Applies the Voice Mail Header
        /// </summary>
        /// <param name="newMsg"></param>
        protected static void ApplyVoiceMailHeader(Outlook.MailItem newMsg)
        {
            // Written as a MAPI named property on the item rather than as a real transport header.
            MAPIHelper.MAPIHelper.SetMAPINamedProp(newMsg, CONNECTION_MAIL_HEADER_NAME, CONNECTION_MAIL_HEADER_VALUE);
        }

        /// <summary>
        /// By implementing the template method we give subclasses a chance to reorganize the
        /// MAPI message without having to write the complicated logic again.
        /// </summary>
        /// <param name="mailItem">The Mapi Message</param>
        protected void RearrangeAttachments(Outlook.MailItem mailItem)
        {
            // With fewer than two attachments there is nothing to reorder. Otherwise the embedded
            // item is moved behind the voice file first, and other wave files are then moved
            // behind it, so the voice message ends up ahead of both.
            if (mailItem.Attachments.Count < 2)
            {
                return;
            }
            RearrangeEmbeddedMsg(mailItem);
            RearrangeNonVMAudioWave(mailItem);
        }

        /// <summary>
        /// This function rearranges the attachments of the given mail item. If the voice message comes after an embedded
        /// item ( OlAttachmentType.olEmbeddeditem ), the voice message and then the embedded item are moved
        /// to the end of the attachments.
        /// </summary>
        /// <param name="mailItem">Message to be rearranged</param>
        private void RearrangeEmbeddedMsg(Outlook.MailItem mailItem)
        {
            // Records the first embedded item and the first attachment whose file name equals
            // m_VoiceMessageFileName exactly (case-sensitive). A COMException while reading
            // FileName is swallowed so the scan carries on with the next attachment.
            Outlook.Attachments attachments = mailItem.Attachments;
            try
            {
                int EmbeddedItemIndex = 0;
                int VoiceMessageIndex = 0;
                for (int i = 1; i <= attachments.Count; i++)
                {
                    Outlook.Attachment attachment = attachments.Item(i);
                    try
                    {
                        if (EmbeddedItemIndex == 0 && attachment.Type == Outlook.OlAttachmentType.olEmbeddeditem)
                        {
                            EmbeddedItemIndex = i;
                        }
                        try
                        {
                            if (VoiceMessageIndex == 0 && attachment.FileName == m_VoiceMessageFileName)
                            {
                                VoiceMessageIndex = i;
                            }
                        }
                        catch (COMException)
                        {
                        }
                    }
                    finally
                    {
                        ComUtil.ReleaseComObject(attachment);
                    }
                }
                // Moves only when both were found and the voice file comes after the embedded
                // item. With [doc, embedded, voice]: the voice file is deleted and appended,
                // giving [doc, embedded, voice], then the embedded item is deleted and appended,
                // giving [doc, voice, embedded].
                if ((VoiceMessageIndex > 0) && (EmbeddedItemIndex > 0) && VoiceMessageIndex > EmbeddedItemIndex)
                {
                    Outlook.Attachment voiceMsgAttachment = attachments.Item(VoiceMessageIndex);
                    Outlook.Attachment embeddedMsgAttachment = attachments.Item(EmbeddedItemIndex);
                    try
                    {
                        // Both attachments are written to temp files first, because a deleted
                        // attachment can only be put back by adding it again from a file path.
                        string msgPath = System.IO.Path.GetTempPath() + @"\" + System.IO.Path.GetFileName(embeddedMsgAttachment.FileName);
                        embeddedMsgAttachment.SaveAsFile(msgPath);

                        string voiceMsgPath = System.IO.Path.GetTempPath() + @"\" + System.IO.Path.GetFileName(voiceMsgAttachment.FileName);
                        voiceMsgAttachment.SaveAsFile(voiceMsgPath);

                        // The item is saved after each delete and each add so every step is
                        // committed before the next one changes the collection.
                        voiceMsgAttachment.Delete();
                        mailItem.Save();
                        // Position Count + 1 appends the attachment at the end of the list.
                        attachments.Add(voiceMsgPath, Outlook.OlAttachmentType.olByValue, attachments.Count + 1, null);
                        mailItem.Save();

                        embeddedMsgAttachment.Delete();
                        mailItem.Save();
                        attachments.Add(msgPath, Outlook.OlAttachmentType.olEmbeddeditem, attachments.Count + 1, null);
                        mailItem.Save();

                        // The temp copies are only needed for the re-add and are removed
                        // afterwards.
                        File.Delete(msgPath);
                        File.Delete(voiceMsgPath);
                    }
                    finally
                    {
                        ComUtil.ReleaseComObject(embeddedMsgAttachment);
                        ComUtil.ReleaseComObject(voiceMsgAttachment);
                    }
                }
            }
            finally
            {
                ComUtil.ReleaseComObject(attachments);
            }
        }

        /// <summary>
        /// Moves every wave attachment other than the voice file behind it, but only when at least
        /// one of them comes before the voice file.
        /// </summary>
        private void RearrangeNonVMAudioWave(Outlook.MailItem mailItem)
        {
            Outlook.Attachments attachments = mailItem.Attachments;
            try
            {
                //Calculate the indexes and names of any wave attachments that do not have the same name as the voice message attachment
                int VMfileIndex = 0;
                List<int> nonVMfileIndex = new List<int>();
                for (int i = 1; i <= attachments.Count; i++)
                {
                    Outlook.Attachment attachment = attachments.Item(i);
                    try
                    {
                        if (attachment != null)
                        {
                            try
                            {
                                // The voice file must be by-value and match the name
                                // case-sensitively, while the other-wave test ignores case. If no
                                // voice file is found, VMfileIndex stays 0, no 1-based index is
                                // below it, and nothing moves.
                                if (attachment.Type == Outlook.OlAttachmentType.olByValue && attachment.FileName == m_VoiceMessageFileName)
                                {
                                    VMfileIndex = i;
                                }
                                // Example: [a.wav, VoiceMessage.wav, b.wav] gives nonVMfileIndex
                                // [1, 3]; since 1 < 2 both files are saved, deleted and re-added
                                // in that order, giving [VoiceMessage.wav, a.wav, b.wav].
                                if (attachment.Type == Outlook.OlAttachmentType.olByValue
                                    && !attachment.FileName.Equals(m_VoiceMessageFileName, StringComparison.OrdinalIgnoreCase)
                                    && attachment.FileName.EndsWith(".wav", StringComparison.OrdinalIgnoreCase))
                                {
                                    nonVMfileIndex.Add(i);
                                }
                            }
                            catch (COMException)
                            {
                            }
                        }
                    }
                    finally
                    {
                        if (attachment != null)
                        {
                            ComUtil.ReleaseComObject(attachment);
                        }
                    }
                }
                //check that at least one wav file is at a lower index than the voicemessage
                bool f_NeedRearrangeNonVMAudioWaveFiles = false;
                foreach (int attachmentIndex in nonVMfileIndex)
                {
                    if (attachmentIndex < VMfileIndex)
                    {
                        f_NeedRearrangeNonVMAudioWaveFiles = true;
                        break;
                    }
                }
                //Delete the non-voicemessage wav files and re-add them at a higher index than the voicemessage
                if (f_NeedRearrangeNonVMAudioWaveFiles == true)
                {
                    // All attachments are fetched by index and saved before any are deleted,
                    // because each deletion shifts the indexes that nonVMfileIndex recorded.
                    List<string> NonVMFilePaths = new List<string>();
                    List<Outlook.Attachment> NonVMAttachments = new List<Outlook.Attachment>();

                    foreach (int attachmentIndex in nonVMfileIndex)
                    {
                        Outlook.Attachment attachment = attachments.Item(attachmentIndex);
                        string AttachmentPath = System.IO.Path.GetTempPath() + @"\" + System.IO.Path.GetFileName(attachment.FileName);
                        attachment.SaveAsFile(AttachmentPath);
                        NonVMFilePaths.Add(AttachmentPath);
                        NonVMAttachments.Add(attachment);
                    }
                    // Each Attachment object is released here after its deletion, which also
                    // balances the fetch done in the loop above.
                    foreach (Outlook.Attachment attachmentToDelete in NonVMAttachments)
                    {
                        try
                        {
                            if (attachmentToDelete != null)
                            {
                                attachmentToDelete.Delete();
                                mailItem.Save();
                            }
                        }
                        finally
                        {
                            if (attachmentToDelete != null)
                            {
                                ComUtil.ReleaseComObject(attachmentToDelete);
                            }
                        }
                    }
                    // Files are re-added in ascending original index order, so the other waves
                    // keep their relative order behind the voice file.
                    foreach (string attachmentPathText in NonVMFilePaths)
                    {
                        attachments.Add(attachmentPathText, Outlook.OlAttachmentType.olByValue, attachments.Count + 1, null);
                        mailItem.Save();
                    }
                    foreach (string attachmentPathText in NonVMFilePaths)
                    {
                        File.Delete(attachmentPathText);
                    }
                }
            }
            finally
            {
                ComUtil.ReleaseComObject(attachments);
            }
        }


        /// <summary>
        /// True only when the sender SMTP address starts with CONNECTION_OUTSIDE_CALLER_USER_NAME
        /// followed by "@", ignoring case, with any host after it; replies to such messages are
        /// refused by the reply methods.
        /// </summary>
        protected static bool IsMessageFromOutsideCaller(Outlook.MailItem mailItem)
        {
            String senderAddress = MAPIHelper.MAPIHelper.GetSenderSMTPAddress(mailItem);

            if (senderAddress.StartsWith(CONNECTION_OUTSIDE_CALLER_USER_NAME + "@", StringComparison.OrdinalIgnoreCase))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Clears the state shared with the worker so the next forward starts with no id, no
        /// cancellation and no error; ForwardVoiceMailMessage calls it after each id lookup.
        /// </summary>
        private void ResetForwardSecureProperties()
        {
            m_ForwardMsgOrigMessageDbId = null;
            m_ForwardMsgOrigMessageId = null;
            b_RetrieveForwardMsgIdDone = false;
            b_CancelRequested = false;
            m_ServerError = ServerError.None;
        }

        /// <summary>
        /// Applies only to a private original. The reply is tagged as a private reply, made secure
        /// when the class-of-service setting is PRIVATE, and given the address to reply to
        /// privately. A ReplyPrivate-Sender already on the original wins, so replying to a private
        /// reply keeps the address of the first sender.
        /// </summary>
        private void ProcessReplyToPrivateMsg(Outlook.MailItem originalMsg, Outlook.MailItem newMsg)
        {
            if (originalMsg.Sensitivity == Outlook.OlSensitivity.olPrivate)
            {
                MAPIHelper.MAPIHelper.SetMAPINamedProp(newMsg, "X-CalranexUnity-ReplyType", "Private");
                if (RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.PRIVATE)
                {
                    MarkVoiceMessageSecure(newMsg, true, null);
                }

                string senderAddress = MAPIHelper.MAPIHelper.GetMAPINamedProp(originalMsg, "X-CalranexUnity-ReplyPrivate-Sender");
                if (senderAddress == null || senderAddress.Equals(""))
                {
                    // Falls back to the original's SenderEmailAddress, read by late binding
                    // through InvokeMember.
                    senderAddress = originalMsg.GetType().InvokeMember("SenderEmailAddress", System.Reflection.BindingFlags.GetProperty, null, originalMsg, null).ToString();
                }
                MAPIHelper.MAPIHelper.SetMAPINamedProp(newMsg, "X-CalranexUnity-ReplyPrivate-Sender", senderAddress);
            }
        }

        /// <summary>
        /// Same tagging as a private reply, but what is stored is a recipient list. Without a
        /// stored list it is built from the new message's recipients, each address followed by ";",
        /// so two recipients give "a@x;b@y;".
        /// </summary>
        private void ProcessReplyAllToPrivateMsg(Outlook.MailItem originalMsg, Outlook.MailItem newMsg)
        {
            if (originalMsg.Sensitivity == Outlook.OlSensitivity.olPrivate)
            {
                MAPIHelper.MAPIHelper.SetMAPINamedProp(newMsg, "X-CalranexUnity-ReplyType", "Private");
                if (RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.PRIVATE)
                {
                    MarkVoiceMessageSecure(newMsg, true, null);
                }

                string recipientList = MAPIHelper.MAPIHelper.GetMAPINamedProp(originalMsg, "X-CalranexUnity-ReplyPrivate-Recipients");
                if (recipientList == null || recipientList.Equals(""))
                {
                    recipientList = "";
                    Outlook.Recipients recipients = newMsg.Recipients;
                    try
                    {
                        int iNumRecips = recipients.Count;
                        for (int i = 1; i <= iNumRecips; i++)
                        {
                            Outlook.Recipient recipient = recipients.Item(i);
                            recipientList += recipient.Address;
                            recipientList += ";";
                            ComUtil.ReleaseComObject(recipient);
                        }
                    }
                    finally
                    {
                        ComUtil.ReleaseComObject(recipients);
                    }
                }
                MAPIHelper.MAPIHelper.SetMAPINamedProp(newMsg, "X-CalranexUnity-ReplyPrivate-Recipients", recipientList);
            }
        }

        /// <summary>
        /// Asks the server for its recording format and persists it to the registry value
        /// "RecordingCodec" only when the call succeeded, the format is known (not UNKNOWN) and it
        /// differs from the current codec.
        /// </summary>
        public override void GetRecordingFormat()
        {
            using (CxnMessageAccessor accessor = new CxnMessageAccessor(this))
            {
                VMOLibrary.Servers.ServerError serverError = VMOLibrary.Servers.ServerError.None;

                WaveFmt newFmt = accessor.GetRecordingFormat(ref serverError);
                if (serverError == VMOLibrary.Servers.ServerError.None)
                {
                    if (this.RecordingCodec != (int)newFmt && newFmt != WaveFmt.UNKNOWN)
                    {
                        this.m_RecordingCodec = (int)newFmt;
                        this.m_RegistryKey.SetValue("RecordingCodec", m_RecordingCodec);
                    }
                }
            }
        }

        /// <summary>
        /// Stores the uppercased value once; lookups in this class uppercase the candidate before
        /// Contains, which makes the matching case-insensitive.
        /// </summary>
        protected void AddAlternateAudioFileName(string value)
        {
            string localVal = value.ToUpperInvariant();
            if (!m_AlternateAudioFileNames.Contains(localVal))
            {
                m_AlternateAudioFileNames.Add(localVal);
            }
        }

        /// <summary>
        /// Same uppercase, no-duplicate rule for MIME type names; the empty string is a legal
        /// entry.
        /// </summary>
        protected void AddAlternateAudioTypeNames(string value)
        {
            string localVal = value.ToUpperInvariant();
            if (!m_AlternateAudioTypeNames.Contains(localVal))
            {
                m_AlternateAudioTypeNames.Add(localVal);
            }
        }

        /// <summary>
        /// Collects audio from a received or sent item (non-draft mode) and queues it in the audio
        /// manager. Any failure while walking attachments returns false before anything is added.
        /// The result is true when at least one audio attachment was found.
        /// </summary>
        protected bool GetAudioFromAttachments(Outlook.MailItem item, AudioManager audioManager)
        {
            IMessage iMsg = (IMessage)((Microsoft.Office.Interop.Outlook._MailItem)item).MAPIOBJECT;
            List<byte[]> lstAttachments = null;
            try
            {
                lstAttachments = RecursiveGetAudio(iMsg, false);
            }
            catch (Exception e)
            {
                logger.WarnException("Exception while getting audio from attachments", e);
                return false;
            }

            foreach (byte[] ba in lstAttachments)
            {
                audioManager.AddStream(new MemoryStream(ba));
                // A beep is queued after every chunk except the last array by reference, so three
                // chunks play as A, beep, B, beep, C.
                if (ba != lstAttachments.Last<byte[]>())
                {
                    audioManager.AddBeep();
                }
            }

            return (lstAttachments.Count > 0);

        }

        /// <summary>
        /// Recursively rips audio from embedded messages and attachments
        /// </summary>
        /// <param name="msg">The IMessage interface from an Outlook MailItem.</param>
        /// <param name="MessageIsDraft">true if msg is from an unsent item, false if it is from a received or sent item.</param>
        /// <returns>A generic list containing the audio that was found</returns>
        public unsafe List<byte[]> RecursiveGetAudio(IMessage msg, bool MessageIsDraft)
        {
            List<byte[]> lstwav = new List<byte[]>();
            List<byte[]> embeddedWaves = new List<byte[]>();
            bool bEnd = false;
            // Starts at -1 so the first increment gives index 0.
            int attachmentIndex = -1;

            while (!bEnd)
            {
                attachmentIndex++;
                // A fresh IUnknown pointer is obtained for each call and released in the outer
                // finally, keeping reference counts balanced per iteration.
                IntPtr ip = Marshal.GetIUnknownForObject(msg);
                try
                {
                    IntPtr msgptr = IntPtr.Zero;
                    IntPtr attptr = IntPtr.Zero;
                    IMessage emsg = null;
                    IAttach eattach = null;

                    //Filter out unwanted MAPI exceptions.
                    int hrReturn = 0;
                    try
                    {
                        hrReturn = MAPIHelper.NativeMethods._ExtractIMessageAttachment(ip, attachmentIndex, out msgptr, out attptr);
                    }
                    catch (Exception e)
                    {
                        logger.WarnException("Exception while trying to get attachments", e);
                        // Leaving the while loop still runs the finally that releases ip; audio
                        // gathered so far is still returned.
                        break; // break to the finally block to Release msg
                    }

                    try
                    {
                        if (msgptr != IntPtr.Zero)
                            emsg = (IMessage)Marshal.GetObjectForIUnknown(msgptr);
                        if (attptr != IntPtr.Zero)
                            eattach = (IAttach)Marshal.GetObjectForIUnknown(attptr);

                        // In draft mode an embedded message found at this index is skipped without
                        // recursion.
                        if (hrReturn == 0)
                        {
                            //No MAPI Error, so we either found a wave file or an embedded message.
                            if (!MessageIsDraft) //Drafts don't have embedded messages w/ attachments, so skip the embedded search.
                            {
                                // The audio of each embedded message found is added in order.
                                embeddedWaves.AddRange(RecursiveGetAudio(emsg, false));
                            }
                        }
                        else if (hrReturn == -2)
                        {
                            //Used to signal that we're past the last message attachment
                            bEnd = true;
                        }
                        else if ((hrReturn == ~0) && (eattach != null))
                        {
                            //This is an IAttachment object
                            int numBytes = 0;
                            int cbLongDesc = 0;
                            int cbShortDesc = 0;
                            StringBuilder longDesc = new StringBuilder(256);
                            StringBuilder shortDesc = new StringBuilder(256);
                            int codeResult = 0;
                            // Retries while the native call succeeds but reports a description at
                            // least as long as the buffer. A 300-character long description
                            // overflows the initial 256 capacity, so EnsureCapacity(301) is
                            // applied and the call is repeated. An exception sets codeResult to
                            // ~0, so the attachment is skipped.
                            while (true)
                            {
                                try
                                {
                                    codeResult = MAPIHelper.NativeMethods._GetAttachmentInformation(attptr, out numBytes, longDesc, longDesc.Capacity - 1, out cbLongDesc, shortDesc, shortDesc.Capacity - 1, out cbShortDesc);
                                }
                                catch (Exception e)
                                {
                                    logger.Info("Exception while getting attachment information", e);
                                    codeResult = ~0;
                                    break;
                                }
                                if ((cbLongDesc >= longDesc.Capacity || cbShortDesc >= shortDesc.Capacity) && codeResult == 0)
                                {
                                    longDesc.EnsureCapacity(cbLongDesc + 1);
                                    shortDesc.EnsureCapacity(cbShortDesc + 1);
                                }
                                else
                                {
                                    break;
                                }
                            }
                            if (codeResult == 0)
                            {
                                // The long description is used as the file name and the short
                                // description as the MIME type.
                                string fileName = longDesc.ToString();
                                bool bAddAudio = false;
                                // The name must be in m_AlternateAudioFileNames, unless the voice
                                // message source type is Arbitrary or Unity, where any name
                                // passes.
                                bool bThisIfNameExists = m_AlternateAudioFileNames.Contains(fileName.ToUpperInvariant());

                                if (!bThisIfNameExists)
                                {
                                    if (m_voicemsgsourcetype == VoiceMsgSourceType.Arbitrary
                                        || m_voicemsgsourcetype == VoiceMsgSourceType.Unity)
                                    {
                                        bThisIfNameExists = true;
                                    }
                                }

                                // A draft with an empty type passes; otherwise the uppercased type
                                // must be listed. Audio is taken only when both the name and the
                                // type tests pass.
                                bool bThisIfTypeExists = (MessageIsDraft && string.IsNullOrEmpty(shortDesc.ToString()))
                                    || m_AlternateAudioTypeNames.Contains(shortDesc.ToString().ToUpperInvariant());

                                if (bThisIfNameExists)
                                {
                                    if (bThisIfTypeExists)
                                    {
                                        bAddAudio = true;
                                    }
                                }

                                if (bAddAudio)
                                {
                                    // The buffer is one byte larger than the reported size and is
                                    // pinned with fixed so the native copy can write into it; the
                                    // bytes are kept only when the copy returns 0.
                                    byte[] wavData = new byte[numBytes + 1];
                                    int copyResult = 0;
                                    fixed (byte* fp = wavData)
                                    {
                                        copyResult = MAPIHelper.NativeMethods._GetAttachmentData(attptr, fp);
                                    }
                                    if (copyResult == 0)
                                    {
                                        lstwav.Add(wavData);
                                    }
                                }
                            }
                        }
                    }
                    finally
                    {
                        // Only the embedded message wrapper is released here; the outer finally
                        // releases the parent pointer.
                        if (emsg != null)
                        {
                            ComUtil.ReleaseComObject(emsg);
                        }
                    }
                }
                finally
                {
                    Marshal.Release(ip);
                }
            }

            //Put the audio from the attachments first, then the embedded attachments after.
            lstwav.AddRange(embeddedWaves);
            // With a direct wave file and one embedded message holding two, the list is [direct,
            // embedded1, embedded2].
            return lstwav;
        }

        #region Asynch

        /// <summary>
        /// Runs on the asynchronous worker. The lookup happens only when the server is valid and
        /// not in a bad connection state, a DbId was stored and no cancel was requested; the id and
        /// any error land in shared fields for the forwarding thread to read.
        /// </summary>
        internal void Asynch_Retrieve_MessageId(AsynchBase asynch)
        {
            AsynchServerBased asynchServer = asynch as AsynchServerBased;

            if (asynchServer.IsValidServer && !asynchServer.Server.CheckForBadConnectionState())
            {
                using (CxnMessageAccessor accessor = new CxnMessageAccessor(this))
                {
                    if (this.m_ForwardMsgOrigMessageDbId != null && !b_CancelRequested)
                    {
                        this.m_ForwardMsgOrigMessageId = accessor.GetMessageId(m_ForwardMsgOrigMessageDbId, ref m_ServerError);
                        this.b_RetrieveForwardMsgIdDone = true;
                    }
                }
            }
        }

        /// <summary>
        /// Closing the wait window ends ShowDialog in ForwardVoiceMailMessage whether the lookup
        /// succeeded, failed or was skipped; the exception argument is not inspected.
        /// </summary>
        internal void Asynch_Retrieve_MessageId_Done(AsynchBase asynch, Exception e)
        {
            if (pleaseWait != null)
                pleaseWait.Close();
        }


        #endregion

        #region Events
        /// <summary>
        /// handle event sent by TRaP.
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        internal void SecureAudioDownloadEventHandler(object sender, TRaP.AsyncEventArgs e)
        {
            // Only error events are recorded; GetSecureAudio resets the field before downloading
            // and checks it after each TRaP call.
            if (e.Event == TRaP.TrapEvent.Error)
            {
                this.m_SecureAudioDownloadTRAPError = e.ErrorCode;
            }
        }

        #endregion

        #region Derived_Function_Implementations
        /// <summary>
        /// m_reauthenticate is raised only for the duration of the test call; the outcome is
        /// reported through the ref error.
        /// </summary>
        protected override ServerError TestAccountSettingsInternal()
        {
            ServerError serverError = ServerError.None;
            using (CxnMessageAccessor accessor = new CxnMessageAccessor(this))
            {
                this.m_reauthenticate = true;
                accessor.TestAccountSettings(ref serverError);
                this.m_reauthenticate = false;
            }
            return serverError;
        }

        /// <summary>
        /// Replies to outside callers are refused with a message and cancel. Otherwise private
        /// handling comes first, and the reply is made secure when the original is secure or the
        /// class-of-service setting is ALWAYS; SetForceSecure makes GetMessageCapabilities report
        /// secure as ForceOn for the draft.
        /// </summary>
        protected override Microsoft.Office.Interop.Outlook.MailItem
            ReplyVoiceMailMessage(Microsoft.Office.Interop.Outlook.MailItem originalMsg,
                            Microsoft.Office.Interop.Outlook.MailItem newMsg,
                            ref bool cancel)
        {

            cancel = false;

            if (IsMessageFromOutsideCaller(originalMsg))
            {
                LanguageUtils.ShowLocalized("CantReplyToOutsideCaller");
                cancel = true;
                return newMsg;
            }

            ProcessReplyToPrivateMsg(originalMsg, newMsg);

            if (isSecureMessage(originalMsg) || RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.ALWAYS)
            {
                MarkVoiceMessageSecure(newMsg, true, null);
                MessagePropertyUtils.SetForceSecure(newMsg, true);
            }
            return newMsg;
        }

        /// <summary>
        /// Non-voice originals pass through unchanged and private voice messages cannot be
        /// forwarded. Otherwise the forward gets the voice property, loses Outlook's copied
        /// attachments, and either becomes secure or embeds the original as a .msg file. When
        /// secure is not forced off, the original's server id is fetched asynchronously and
        /// attached; a failed lookup either cancels or asks the user, depending on the secure
        /// capability.
        /// </summary>
        protected override Microsoft.Office.Interop.Outlook.MailItem
            ForwardVoiceMailMessage(Microsoft.Office.Interop.Outlook.MailItem originalMsg,
                                Microsoft.Office.Interop.Outlook.MailItem newMsg,
                                ref bool cancel)
        {
            cancel = false;
            if (IsAVoiceMail(originalMsg) == false)
            {
                // not a voice message, don't bother.
            }
            else if (originalMsg.Sensitivity == Microsoft.Office.Interop.Outlook.OlSensitivity.olPrivate)
            {
                // A private voice message cannot be forwarded; cancel is set before the warning so
                // the forward is abandoned.
                cancel = true;
                LanguageUtils.Show(LanguageUtils.GetSafeLocalizedString("VoiceMessageMarkedPrivate"),
                LanguageUtils.GetSafeLocalizedString("ViewMailForOutlook"), MessageBoxButtons.OK, MessageBoxIcon.Exclamation);
            }
            else
            {
                ApplyVoiceMailHeader(newMsg);

                // need to remove all existing attachments to prevent inconsistency between the
                //  original message and the forwarded message for connection.
                Outlook.Attachments newAttachments = newMsg.Attachments;
                try
                {
                    // Index 1 is removed repeatedly because each removal shifts the remaining
                    // attachments down.
                    while (newAttachments.Count > 0)
                        newAttachments.Remove(1);
                }
                finally
                {
                    ComUtil.ReleaseComObject(newAttachments);
                }

                string tempPath;

                // A secure forward attaches no copy of the original; only a non-secure forward
                // embeds it.
                if (isSecureMessage(originalMsg) || RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.ALWAYS)
                {
                    MarkVoiceMessageSecure(newMsg, true, null);
                    MessagePropertyUtils.SetForceSecure(newMsg, true);
                }
                else
                {
                    // save it to a message file so that we can attach it to the forwarded item.
                    tempPath = System.IO.Path.GetTempFileName();
                    // The original is saved in MSG format to a unique temp file and then added as
                    // an embedded item at position 1 with the display name "Forwarded Message".
                    originalMsg.SaveAs(tempPath, Outlook.OlSaveAsType.olMSG);

                    // this adds the original message as an attachment to the forwarded message
                    newMsg.Attachments.Add(tempPath, Outlook.OlAttachmentType.olEmbeddeditem, 1, "Forwarded Message");

                    // Delete the temp file. It is no longer needed since Outlook copies it internally (as the forwarded message)
                    File.Delete(tempPath);
                }
                
                // Capabilities are taken from the new message; when secure is ForceOff the id
                // lookup and its prompts are skipped entirely.
                MessageCapability messageCap = GetMessageCapabilities(newMsg);
                if (messageCap.Secure != Capability.ForceOff)
                {
                    // Null when the original is unsent or lacks the database id header; the worker
                    // then skips the server call and the failure path below runs.
                    m_ForwardMsgOrigMessageDbId = GetMessageDbId(originalMsg);
                    // The worker starts before the modal dialog opens, and the dialog stays open
                    // until the Done callback closes it or the user presses Cancel.
                    AsynchServerBased.CreateAndStart(this, Asynch_Retrieve_MessageId, Asynch_Retrieve_MessageId_Done, null);

                    pleaseWait = new ProcessingWindow();
                    pleaseWait.SetTextToDisplay(LanguageUtils.GetSafeLocalizedString("PleaseWait"));
                    pleaseWait.SetButtonText(LanguageUtils.GetSafeLocalizedString("Cancel"));
                    System.Windows.Forms.DialogResult dlgResult = pleaseWait.ShowDialog();

                    // A Cancel result counts only while the lookup is unfinished;
                    // b_CancelRequested also stops the worker from calling the server if it has
                    // not yet done so.
                    if (dlgResult.Equals(System.Windows.Forms.DialogResult.Cancel) && !this.b_RetrieveForwardMsgIdDone)
                    {
                        this.b_CancelRequested = true;
                        cancel = true; //need to use this.Cancel to keep consistent
                    }

                    // The original message id is stored as a named property on the forward so the
                    // secure send can refer to the original message.
                    if (this.m_ForwardMsgOrigMessageId != null && this.m_ForwardMsgOrigMessageId.Length > 0)
                    {
                        MAPIHelper.MAPIHelper.SetMAPINamedProp(newMsg, "X-CalranexUnity-Secure-Forward-OrigMsgId", this.m_ForwardMsgOrigMessageId);
                    }
                    else
                    {
                        logger.Error("Failed to retrieve the message DbId of the original message. It might cause forward a secure message to fail.");
                    }

                    // On a missing id: with secure ForceOn the user is told and the forward is
                    // cancelled; with Allowed the user chooses, Yes continues and No cancels; any
                    // other capability leaves cancel as it is. strServerError stays null when no
                    // server error was recorded.
                    if(this.m_ForwardMsgOrigMessageId == null || this.m_ForwardMsgOrigMessageId.Length == 0)
                    {
                        String strServerError = null;
                        if (m_ServerError != ServerError.None)
                        {
                            strServerError = ServerErrorUtils.GetLocalizedServerErrorString(m_ServerError);
                        }

                        if (messageCap.Secure == Capability.ForceOn)
                        {
                            LanguageUtils.Show(string.Format(System.Threading.Thread.CurrentThread.CurrentUICulture, 
                                LanguageUtils.GetSafeLocalizedString("CannotForwardSecureMessage"), strServerError), MessageBoxButtons.OK, MessageBoxIcon.Hand);
                            cancel = true;
                        }
                        else if (messageCap.Secure == Capability.Allowed)
                        {
                            DialogResult dlgReturn = LanguageUtils.Show(string.Format(System.Threading.Thread.CurrentThread.CurrentUICulture, 
                                LanguageUtils.GetSafeLocalizedString("CannotForwardSecureMessageOption"), strServerError), MessageBoxButtons.YesNo, MessageBoxIcon.Question);
                            if (dlgReturn == System.Windows.Forms.DialogResult.Yes)
                            {
                                cancel = false;
                            }
                            else if (dlgReturn == System.Windows.Forms.DialogResult.No)
                            {
                                cancel = true;
                            }
                        }
                    }
                    // Clears the shared fields so nothing from this forward carries into the next
                    // one.
                    ResetForwardSecureProperties();
                }
            }
            return newMsg;
        }

        /// <summary>
        /// Same flow as ReplyVoiceMailMessage, except that the private handling stores a recipient
        /// list instead of a sender address.
        /// </summary>
        protected override Microsoft.Office.Interop.Outlook.MailItem
            ReplyAllVoiceMailMessage(Microsoft.Office.Interop.Outlook.MailItem originalMsg,
                                Microsoft.Office.Interop.Outlook.MailItem newMsg,
                                ref bool cancel)
        {
            cancel = false;

            if (IsMessageFromOutsideCaller(originalMsg))
            {
                LanguageUtils.ShowLocalized("CantReplyToOutsideCaller");
                cancel = true;
                return newMsg;
            }

            ProcessReplyAllToPrivateMsg(originalMsg, newMsg);

            if (isSecureMessage(originalMsg) || RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.ALWAYS)
            {
                MarkVoiceMessageSecure(newMsg, true, null);
                MessagePropertyUtils.SetForceSecure(newMsg, true);
            }
            return newMsg;
        }

        /// <summary>
        /// Prepares a voice message for a normal Outlook send: it reorders attachments, applies the
        /// voice property, re-adds rich-text recipients by name, strips user properties and removes
        /// the secure property from non-secure items. Exceptions are logged and not rethrown, and
        /// msgAction stays DoNothing on every path.
        /// </summary>
        protected override void SendVoiceMailMessage(Outlook.MailItem item,
                                                    AudioManager audioMgr,
                                                    ref VMOLibrary.Servers.ServerError error,
                                                    out MessageAction msgAction)
        {
            msgAction = MessageAction.DoNothing;
            try
            {
                // Some mail programs require attachments to be in a certain order.
                // The voice message must be first, and the embedded message last.
                this.RearrangeAttachments(item);

                // Identify that this is a voice message
                // Connection uses a transport voice mail header.
                ApplyVoiceMailHeader(item);

                //To resolve an issue where conversion causes email to go to old rich text address, we want to record indices of
                //the converted names as well as the SMTP proxy addresses, remove them, and retry without the indices (resolving
                //the addresses by SMTP) - this forces the recepient search not to use the old rich text address

                // Indices of converted addresses
                Dictionary<int, string> idx_smtps = new Dictionary<int, string>();

                Outlook.Recipients recips = ((Outlook._MailItem)item).Recipients;
                try
                {
                    int iNumRecips = recips.Count;
                    for (int i = 1; i <= iNumRecips; i++)
                    {
                        Outlook.Recipient recip = recips.Item(i);
                        try
                        {
                            try
                            {
                                bool isRich = MAPIHelper.MAPIHelper.IsSendRichInfo(recip);

                                if (isRich)
                                {
                                    // Keyed by the recipient's 1-based index with its
                                    // address-entry display name as value; the name is what the
                                    // recipient is added back with below.
                                    idx_smtps[recip.Index] = (recip.AddressEntry.Name);
                                }
                            }
                            catch (Exception e)
                            {
                                logger.ErrorException("Failed to process recipient list.", e);
                            }
                        }
                        finally
                        {
                            ComUtil.ReleaseComObject(recip);
                        }
                    }
                }
                finally
                {
                    ComUtil.ReleaseComObject(recips);
                }

                // Saved before the recipient list is changed.
                item.Save();

                // Sort descending order
                List<int> sortedKeys = idx_smtps.Keys.OrderByDescending(x => x).ToList();

                // delete converted addresses
                foreach (int key in sortedKeys)
                {
                    ((Outlook._MailItem)item).Recipients.Remove(key);
                }

                // resolve indices by SMTP
                foreach (string smtp in idx_smtps.Values)
                {
                    // A new Recipients collection is fetched for each re-add and released right
                    // after it.
                    Outlook.Recipients recips1 = ((Outlook._MailItem)item).Recipients;
                    try
                    {
                        // Each removed recipient is added back at the end by its display name and
                        // resolved again.
                        Outlook.Recipient recip = recips1.Add(smtp);
                        try
                        {
                            recip.Resolve();
                        }
                        finally
                        {
                            ComUtil.ReleaseComObject(recip);
                        }
                    }
                    finally
                    {
                        ComUtil.ReleaseComObject(recips1);
                    }
                }

                item.Save();

                // Remove all user properties
                Outlook.UserProperties userproperties = ((Outlook._MailItem)item).UserProperties;
                try
                {
                    // Index 1 is removed until the collection is empty, for the same
                    // index-shifting reason as the attachment loops.
                    while (userproperties.Count > 0)
                    {
                        userproperties.Remove(1);
                    }
                }
                finally
                {
                    ComUtil.ReleaseComObject(userproperties);
                }

                item.Save();

                // A draft that is not secure, including one holding "0", has the secure property
                // removed entirely before sending.
                if (!isSecureMessage(item))
                {
                    MAPIHelper.MAPIHelper.RemoveMAPINamedProp(((Outlook._MailItem)item).MAPIOBJECT, CONNECTION_MAIL_MESSAGE_SECURE);
                }

                item.Save();
            }
            catch (COMException ex)
            {
                logger.ErrorException("COMException caught: {0}, Error Code: {1:X}", ex.Message, ex.ErrorCode, ex);
            }
            catch (Exception ex)
            {
                logger.ErrorException("Exception caught", ex);
            }
        }

        /// <summary>
        /// Sends a secure voice message through the server.
        /// </summary>
        protected override void SendSecureVoiceMailMessage(Dictionary<FormData, Object> formDataDic, 
                                                            bool bForward, string origMsgId, 
                                                            ref ServerError serverError, out MessageAction msgAction)
        {
            // Sends from the collected form data without a mail item; bForward and origMsgId are
            // passed straight through. A successful server send yields CancelSend so Outlook does
            // not send the item as well; a failure yields DontSend.
            msgAction = MessageAction.DoNothing;
            
            using (CxnMessageAccessor accessor = new CxnMessageAccessor(this))
            {
                serverError = accessor.SendSecureVoiceMesssage(formDataDic, bForward, origMsgId);
                if (serverError != ServerError.None)
                {
                    // Send message failed
                    msgAction = MessageAction.DontSend;
                    return;
                }
                
                msgAction = MessageAction.CancelSend;
            }
        }

        /// <summary>
        /// Caches the class-of-service secure setting, which RequireSecureMessage exposes to the
        /// reply, forward and capability logic; the field is assigned even when the call reports an
        /// error.
        /// </summary>
        public override ServerError RetrieveRequireSecureCosSetting()
        {
            ServerError serverError = ServerError.None;
            using (CxnMessageAccessor accessor = new CxnMessageAccessor(this))
            {
                m_RequireSecureMessage = accessor.GetUserCosSettingForSecureMsg(ref serverError);
            }
            return serverError;
        }

        /// <summary>
        /// Caches the speech-to-text setting in m_STTAccess the same way and reports the error.
        /// </summary>
        public override ServerError UpdateSTTSecureMesageEnabled()
        {
            ServerError serverError = ServerError.None;
            using (CxnMessageAccessor accessor = new CxnMessageAccessor(this))
            {
                m_STTAccess = accessor.IsSpeechToTextEnabled(ref serverError);
            }
            return serverError;
        }

        /// <summary>
        /// Tells whether an unsent draft carries attachments beyond those the voice flow itself
        /// adds; sent items give false. A non-secure forward may hold the voice file plus the
        /// embedded original, so it needs more than 2; a secure forward more than 1; a secure
        /// non-forward any attachment; otherwise more than 1. Example: a non-secure reply with
        /// VoiceMessage.wav and a PDF has 2 &gt; 1, so the result is true.
        /// </summary>
        public override bool HasEmailAttachments(Outlook.MailItem msg)
        {
            bool hasEmailAttachments = false;
            Outlook.Attachments atts = msg.Attachments;
            try
            {
                int attCount = atts.Count;

                // The early return still runs the finally, so the collection is released.
                if (attCount == 0)
                {
                    return false;
                }

                if (!msg.Sent)
                {
                    bool isForwardMsg = (MessagePropertyUtils.GetOriginType(msg) == MessagePropertyUtils.OriginType.Forward);
                    bool bIsSecureMessage = isSecureMessage(msg);
                    if (isForwardMsg)
                    {
                        if (bIsSecureMessage)
                        {
                            if (attCount > 1)
                                hasEmailAttachments = true;
                        }
                        else if (attCount > 2)
                            hasEmailAttachments = true;
                    }
                    else
                    {
                        if (bIsSecureMessage)
                        {
                            if (attCount > 0)
                                hasEmailAttachments = true;
                        }
                        else if (attCount > 1)
                            hasEmailAttachments = true;
                    }
                }
            }
            catch (COMException e)
            {
                logger.Info("Eexception : " + e);
            }
            finally
            {
                if (atts != null)
                    ComUtil.ReleaseComObject(atts);
            }

            return hasEmailAttachments;
        }

        /// <summary>
        /// True as soon as any attachment's uppercased file name is in m_AlternateAudioFileNames;
        /// MIME types are not checked. Attachments whose name cannot be read are skipped, and the
        /// finally blocks release the COM objects even on the early return.
        /// </summary>
        public override bool HasAudioAttached(Outlook.MailItem msg)
        {

            if (msg != null)
            {
                Outlook.Attachments atts = msg.Attachments;
                if (atts != null)
                {
                    try
                    {
                        if (atts.Count == 0)
                            return false;

                        try
                        {
                            for (int i = 1; i <= atts.Count; i++)
                            {
                                Outlook.Attachment att = atts.Item(i);

                                try
                                {
                                    try
                                    {
                                        // Checks if an attachment is an audio file in wav.
                                        if (m_AlternateAudioFileNames.Contains(att.FileName.ToUpperInvariant()))
                                        {

                                            return true;
                                        }
                                    }
                                    catch (COMException)
                                    {
                                    }
                                }
                                finally
                                {
                                    ComUtil.ReleaseComObject(att);
                                }
                            }
                        }
                        catch (Exception e)
                        {
                            logger.Error("Exception caught while loading composed audio: {0}\n{1}", e.Message, e.StackTrace);
                        }
                    }
                    finally
                    {
                        ComUtil.ReleaseComObject(atts);
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Writes the recording to a new GUID-named temp folder under the exact voice file name, so
        /// the attachment carries that name, and appends it. Secure messages and empty streams get
        /// nothing. The temp file and folder are deleted afterwards whether or not the attach
        /// succeeded.
        /// </summary>
        public override void AttachAudioStream(Outlook.MailItem msg, MemoryStream stream)
        {
            if (stream.Length > 0 && !isSecureMessage(msg))
            {
                string folderPath = System.IO.Path.GetTempPath() + @"\" + System.Guid.NewGuid().ToString();
                Directory.CreateDirectory(folderPath);

                string filePath = folderPath + @"\" + m_VoiceMessageFileName;

                // A write failure is logged and bWritten stays false, so the attach step below is
                // skipped.
                Stream s = new FileStream(filePath, FileMode.Create);
                bool bWritten = false;
                try
                {
                    //write the MemoryStream to the file so it can be attached

                    s.Write(stream.ToArray(), 0, (int)stream.Length);
                    bWritten = true;
                }
                catch (Exception e)
                {
                    logger.ErrorException("Exception while attaching audio recording: ", e);
                }
                finally
                {
                    s.Close();
                }

                try
                {
                    Outlook.Attachments attachments = msg.Attachments;
                    try
                    {
                        // A recording that could not be written in full is not attached.
                        if (attachments != null && bWritten)
                        {
                                //add the vm file to the current Outlook.MailItem
                                attachments.Add(filePath, // the Source of the attached file
                                        Outlook.OlAttachmentType.olByValue,
                                        msg.Attachments.Count + 1,
                                        m_VoiceMessageFileName);
                        }
                    }
                    finally
                    {
                        if (attachments != null)
                            ComUtil.ReleaseComObject(attachments);
                    }
                }
                catch (Exception e)
                {
                    logger.ErrorException("Exception while attaching to Outlook mailitem.", e);
                }

                // Clean up the temp file
                File.Delete(filePath);
                Directory.Delete(folderPath, true);
            }
        }

        /// <summary>
        /// On an unsent item, deletes the first attachment whose file name equals
        /// m_VoiceMessageFileName exactly and stops. A name that cannot be read stays "" and is
        /// left in place.
        /// </summary>
        public override void DeleteVoiceMessageAttahment(Outlook.MailItem msg)
        {
            if (msg != null)
            {
                try
                {
                    if (!msg.Sent)
                    {
                        Outlook.Attachments attachments = msg.Attachments;
                        for (int i = 1; i <= attachments.Count; i++)
                        {
                            try
                            {
                                Outlook.Attachment attachment = attachments.Item(i);
                                try
                                {
                                    string FileName = "";
                                    try
                                    {
                                        FileName = attachment.FileName;
                                    }
                                    catch (COMException)
                                    {
                                        logger.Info("Unable to retrieve file name; skipping this attachment for deletion consideration.");
                                    }
                                    if (FileName == m_VoiceMessageFileName)
                                    {
                                        attachment.Delete();
                                        break;
                                    }
                                }
                                finally
                                {
                                    if (attachment != null)
                                        ComUtil.ReleaseComObject(attachment);
                                }
                            }
                            finally
                            {
                                if (attachments != null)
                                    ComUtil.ReleaseComObject(msg.Attachments);
                            }
                        }
                    }
                }
                catch (COMException e)
                {
                    logger.Info("Comexception : " + e);
                }
            }
        }

        /// <summary>
        /// Works out the forward, private and secure options for a message. Sent items mirror their
        /// own state, with forward ForceOn. Drafts get forward ForceOn when their origin type is
        /// known, private ForceOn for private replies or locked sensitivity, and secure from the
        /// class-of-service setting combined with the force-secure flag. A COMException returns
        /// whatever has been worked out so far.
        /// </summary>
        public override MessageCapability GetMessageCapabilities(Outlook.MailItem msg)
        {
            Capability forward = Capability.Allowed;
            Capability priv = Capability.Allowed;
            Capability secure = Capability.NotAllowed;

            try
            {
                if (msg.Sent)
                {
                    if (isSecureMessage(msg))
                    {
                        secure = Capability.ForceOn;
                    }
                    else
                    {
                        secure = Capability.ForceOff;
                    }

                    if (msg.Sensitivity == Outlook.OlSensitivity.olPrivate)
                    {
                        priv = Capability.ForceOn;
                    }
                    else
                    {
                        priv = Capability.ForceOff;
                    }

                    return new MessageCapability(Capability.ForceOn, priv, secure);
                }

                {
                    MessagePropertyUtils.OriginType type = MessagePropertyUtils.GetOriginType(msg);
                    bool bForceSecure = MessagePropertyUtils.GetForceSecure(msg);
                    bool bFailedPrivateToggle = false;

                    // Probes whether the private sensitivity is locked. Inside this branch the
                    // probe sets olNormal; if that assignment throws, the message is treated as
                    // forced private, and the finally puts the original sensitivity back.
                    if (msg.Sensitivity == Outlook.OlSensitivity.olPrivate)
                    {
                        // Could be a replayed Private Voicemail
                        // Try to change it to see if it can be changed
                        Outlook.OlSensitivity sensitivity = msg.Sensitivity;
                        try
                        {
                            if (msg.Sensitivity != Outlook.OlSensitivity.olPrivate)
                            {
                                msg.Sensitivity = Outlook.OlSensitivity.olPrivate;
                            }
                            else
                            {
                                msg.Sensitivity = Outlook.OlSensitivity.olNormal;
                            }
                        }
                        catch
                        {
                            // Change failed so it is a private replay and locked
                            bFailedPrivateToggle = true;
                        }
                        finally
                        {
                            // Restore the original sensitivity
                            if (msg.Sensitivity != sensitivity)
                            {
                                msg.Sensitivity = sensitivity;
                            }
                        }
                    }

                    // See if it is forwardable
                    if (type != MessagePropertyUtils.OriginType.Unknown)
                    {
                        forward = Capability.ForceOn;
                    }

                    // If it is a reply, check whether it replies privately
                    if ((type == MessagePropertyUtils.OriginType.Reply) ||
                        (type == MessagePropertyUtils.OriginType.ReplyAll))
                    {
                        string replyType = MAPIHelper.MAPIHelper.GetMAPINamedProp(msg, "X-CalranexUnity-ReplyType");
                        if (replyType != null && (replyType == "Private"))
                        {
                            priv = Capability.ForceOn;
                        }
                    }

                    // If the sensitivity change failed we end up here (forced private)
                    if (bFailedPrivateToggle)
                    {
                        priv = Capability.ForceOn;
                    }

                    // If RequireSecureMessage matches none of these cases, secure keeps its
                    // starting value NotAllowed.
                    switch (RequireSecureMessage)
                    {
                        case CxnRestSvcConstants.RequireSecureMessage.ALWAYS:
                            secure = Capability.ForceOn;
                            break;

                        case CxnRestSvcConstants.RequireSecureMessage.NEVER:
                            {
                                if (bForceSecure)
                                {
                                    // If we get here it is a secure forward message
                                    secure = Capability.ForceOn;
                                }
                                else
                                {
                                    secure = Capability.ForceOff;
                                }
                            }
                            break;

                        case CxnRestSvcConstants.RequireSecureMessage.ASK:
                            {
                                if (bForceSecure)
                                {
                                    // If we get here it is a secure forward message
                                    secure = Capability.ForceOn;
                                }
                                else
                                {
                                    secure = Capability.Allowed;
                                }
                            }
                            break;

                        // Under PRIVATE, a private reply or locked private draft (priv ForceOn) or
                        // a force-secure draft gets ForceOn, and a plain new draft gets Allowed.
                        case CxnRestSvcConstants.RequireSecureMessage.PRIVATE:
                            {
                                if (priv == Capability.ForceOff)
                                {
                                    secure = Capability.ForceOff;
                                }
                                else if ((priv == Capability.ForceOn) || bForceSecure)
                                {
                                    secure = Capability.ForceOn;
                                }
                                else
                                {
                                    secure = Capability.Allowed;
                                }
                            }
                            break;
                    }

                    return new MessageCapability(forward, priv, secure);
                }
            }
            catch (COMException e)
            {
                logger.Info( "Comexception : " + e);
            }
            return new MessageCapability(forward, priv, secure);
        }

        /// <summary>
        /// A sent item is a voice mail if its transport headers contain the voice header line,
        /// ignoring case, or if its CONNECTION_MAIL_MSG_TYPE named property equals the voice value
        /// and it has a non-empty EntryID. An unsent item counts only when Servers.Instance reports
        /// it as a pending voice message.
        /// </summary>
        public override bool IsAVoiceMail(Outlook.MailItem msg)
        {
            try
            {
                {
                    if (msg.Sent)
                    {
                        //Check to see if a transport header stating it's a voice message is present
                        string[] ths = GetTransportHeaders(msg);
                        if (ths.FirstOrDefault(x => x.ToUpperInvariant().Contains(CONNECTION_MAIL_TRANSPORT_HEADER.ToUpperInvariant())) != null)
                        {
                            return true;
                        }

                        //Check for mailitem entryID and the message type property - verify its a voice mail item
                        String entryID;
                        try
                        {
                            entryID = "";
                            try
                            {
                                // Reading EntryID can fail; an empty id makes the named-property
                                // test fail.
                                entryID = msg.EntryID;
                            }
                            catch
                            {
                                entryID = "";
                            }

                            String messageTypeStr = MAPIHelper.MAPIHelper.GetMAPINamedProp(msg, CONNECTION_MAIL_MSG_TYPE);
                            if (messageTypeStr != null &&
                                (messageTypeStr == CONNECTION_MAIL_HEADER_VALUE) &&
                                !String.IsNullOrEmpty(entryID))
                            {
                                return true;
                            }
                        }
                        catch
                        { }
                    }
                    else
                    {
                        //The message has not been sent, check if it is a pending voice message
                        if (Servers.Instance.IsPendingVoiceMessage(msg) == true)
                        {
                            return true;
                        }
                    }
                }
            }
            catch (COMException e)
            {
                logger.Info("Comexception : " + e);
            }
            return false;
        }

        /// <summary>
        /// Reads audio from a draft in draft mode, so embedded messages are skipped and an empty
        /// MIME type is accepted. Only the first audio found is queued.
        /// </summary>
        public override bool GetComposedAudio(Outlook.MailItem item, AudioManager audioManager)
        {
            if (item != null && audioManager != null)
            {
                IMessage iMsg = (IMessage)((Outlook._MailItem)item).MAPIOBJECT;
                List<byte[]> codedAttachments = RecursiveGetAudio(iMsg, true);
                if (codedAttachments.Count > 0)
                { //NOTE: There will only be one audio message in a composed message
                    audioManager.AddStream(new MemoryStream(codedAttachments[0]));
                    return true;
                }
                else
                    return false;
            }
            else
                return false;
        }

        /// <summary>
        /// Received-message audio goes through GetAudioFromAttachments, which joins every chunk
        /// with beeps.
        /// </summary>
        public override bool GetAttachmentAudio(Outlook.MailItem item, AudioManager audioManager)
        {
            return this.GetAudioFromAttachments(item, audioManager);
        }

        /// <summary>
        /// Downloads the secure audio of a TRaP message id stream by stream. The handler records
        /// error events, the field is reset first and checked after each call, and any recorded
        /// error raises VMOAudioError. Two streams queue s0, beep, s1; a null stream is skipped but
        /// the beep after it is still queued.
        /// </summary>
        public override bool GetSecureAudio(string trapMsgId, AudioManager audioManager)
        {
            // Setup the message params
            string AudioId;
            int streamCount;

            CxnCUTRAP trap = new CxnCUTRAP(this);
            trap.TRaPEvents += new EventHandler<TRaP.AsyncEventArgs>(this.SecureAudioDownloadEventHandler);
            this.m_SecureAudioDownloadTRAPError = TrapBase.TrapError.TRAP_S_OK;
            trap.GetAudioIdAndStreamCount(trapMsgId, out AudioId, out streamCount);            
            if (this.m_SecureAudioDownloadTRAPError != TrapBase.TrapError.TRAP_S_OK)
            {
                throw new VMOAudioError(audioManager.TrapErrorToAudioError(this.m_SecureAudioDownloadTRAPError));
            }

            for (int i = 0; i < streamCount; i++)
            {
                MemoryStream stream = trap.Download(AudioId, i);
                if (this.m_SecureAudioDownloadTRAPError != TrapBase.TrapError.TRAP_S_OK)
                {
                    throw new VMOAudioError(audioManager.TrapErrorToAudioError(this.m_SecureAudioDownloadTRAPError));
                }
                if (stream != null)
                {
                    audioManager.AddStream(stream);
                }

                if (i != streamCount - 1)
                {
                    audioManager.AddStream(audioManager.BeepStreem);
                }
            }

            return true;

        }

        /// <summary>
        /// false writes "0", turns a private item normal under the PRIVATE setting, and attaches
        /// the available recording unless an attachment name already contains
        /// m_VoiceMessageFileName (case-sensitive substring). true writes "1" and deletes the voice
        /// attachment, so a secure draft carries no voice file.
        /// </summary>
        public override void MarkVoiceMessageSecure(Outlook.MailItem item, bool bSecure, AudioManager audioManager)
        {
            if (!bSecure)
            {
                MAPIHelper.MAPIHelper.SetMAPINamedProp(item, CONNECTION_MAIL_MESSAGE_SECURE, CONNECTION_MAIL_MESSAGE_SECURE_VALUE_FALSE);

                if (RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.PRIVATE)
                {
                    if (item.Sensitivity == Outlook.OlSensitivity.olPrivate)
                    {
                        item.Sensitivity = Outlook.OlSensitivity.olNormal;
                    }
                }

                if (audioManager != null)
                {
                    System.IO.Stream s = audioManager.AvailableRecording;
                    if (s != null)
                    {
                        Outlook.Attachments attachments = item.Attachments;
                        try
                        {
                            bool bAttachmentExists = false;
                            for (int i = 1; i <= attachments.Count; i++)
                            {
                                Outlook.Attachment att = attachments.Item(i);
                                try
                                {
                                    try
                                    {
                                        if (att.FileName.Contains(m_VoiceMessageFileName))
                                        {
                                            bAttachmentExists = true;
                                            break;
                                        }
                                    }
                                    catch (COMException)
                                    {
                                    }
                                }
                                finally
                                {
                                    ComUtil.ReleaseComObject(att);
                                }
                            }
                            if (!bAttachmentExists)
                            {
                                AttachAudioStream(item, (MemoryStream)s);
                            }
                        }
                        finally
                        {
                            ComUtil.ReleaseComObject(attachments);
                        }

                    }
                }
            }
            else
            {
                MAPIHelper.MAPIHelper.SetMAPINamedProp(item, CONNECTION_MAIL_MESSAGE_SECURE, CONNECTION_MAIL_MESSAGE_SECURE_VALUE_TRUE);
                DeleteVoiceMessageAttahment(item);
            }
        }

        /// <summary>
        /// Reads the "To-Be-Sent-By-Api" flag; any failure or any value other than "true" gives
        /// false.
        /// </summary>
        public override bool IsMessageToBeSentByApi(Outlook.MailItem msg)
        {
            bool isSentByApi = false;
            try
            {
                string sentByApi = MAPIHelper.MAPIHelper.GetMAPINamedProp(msg, "X-CalranexUnity-VMO-To-Be-Sent-By-Api");
                if (sentByApi != null && sentByApi.Equals("true"))
                {
                    isSentByApi = true;
                }
            }
            catch
            {
            }
            return isSentByApi;
        }

        /// <summary>
        /// Returns the database id of a sent item as the TRaP id, or "" for unsent items, a missing
        /// header or a COM error.
        /// </summary>
        public override string GetTRaPMsgID(Outlook.MailItem msg)
        {
            string strTrapRcvMsgID = "";
            try
            {
                if (msg.Sent)
                {
                    string strDbId = GetMessageDbId(msg);
                    if (strDbId != null)
                        return strDbId;
                }
            }
            catch(COMException e)
            {
                logger.Info("Comexception : " + e);
            }
            return strTrapRcvMsgID;
        }

        public override bool SupportsTRaP()
        {
            return true;
        }

        /// <summary>
        /// Sent items are secure when the secure header line appears in their transport headers,
        /// ignoring case; drafts when the named property is exactly "1". Errors give false.
        /// </summary>
        public override bool isSecureMessage(Outlook.MailItem item)
        {
            try
            {
                if (item.Sent)
                {
                    string[] strArray = GetTransportHeaders(item);

                    //Check to see if a transport header stating it's a secure message is present
                    if (strArray.FirstOrDefault(x => x.ToUpperInvariant().Contains(CONNECTION_MAIL_MESSAGE_SECURE_TRUE.ToUpperInvariant())) != null)
                    {
                        return true;
                    }
                }
                else
                {
                    try
                    {
                        string appSpecificProp = MAPIHelper.MAPIHelper.GetMAPINamedProp(item, CONNECTION_MAIL_MESSAGE_SECURE);
                        if (appSpecificProp != null)
                        {
                            if (appSpecificProp.Equals(CONNECTION_MAIL_MESSAGE_SECURE_VALUE_TRUE))
                            {
                                return true;
                            }
                        }
                    }
                    catch
                    { }
                }
            }
            catch (COMException e)
            {
                logger.Info("Comexception : " + e);
            }
            return false;

        }

        /// <summary>
        /// Null for unsent items, when the header is missing, or after a COMException.
        /// </summary>
        public override string GetMessageDbId(Outlook.MailItem item)
        {
            string strMessageDbId = null;
            try
            {
                if (item.Sent)
                {
                    string[] sArray = GetTransportHeaders(item);
                    strMessageDbId = BaseServer.RetrieveStrValueFromTransportHeader(sArray, CONNECTION_MAIL_MESSAGE_DB_MSGID);
                }
            }
            catch (COMException e)
            {
                logger.Info("Comexception : " + e);
            }
            return strMessageDbId;
        }

        /// <summary>
        /// True only for a Reply-origin draft tagged as a private reply whose stored sender address
        /// exists; senderAddress is overwritten with the lookup result, null when it is missing.
        /// </summary>
        public override bool isReplyPrivateMsg(Outlook.MailItem item, ref string senderAddress)
        {
            string replyType = MAPIHelper.MAPIHelper.GetMAPINamedProp(item, "X-CalranexUnity-ReplyType");
            MessagePropertyUtils.OriginType type = MessagePropertyUtils.GetOriginType(item);
            if (replyType != null && (replyType.Equals("Private")) && 
                (type == MessagePropertyUtils.OriginType.Reply))
            {
                // Retieve the sender address
                if ((senderAddress = MAPIHelper.MAPIHelper.GetMAPINamedProp(item, "X-CalranexUnity-ReplyPrivate-Sender")) != null)
                {
                    return true;
                }

                logger.Error("isReplyPrivateMsg failed to retrieve X-CalranexUnity-ReplyPrivate-Sender");
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reply-all counterpart: requires ReplyAll origin and fills recipientList from the stored
        /// list, null when it is missing.
        /// </summary>
        public override bool isReplyAllPrivateMsg(Outlook.MailItem item, ref string recipientList)
        {
            string replyType = MAPIHelper.MAPIHelper.GetMAPINamedProp(item, "X-CalranexUnity-ReplyType");
            MessagePropertyUtils.OriginType type = MessagePropertyUtils.GetOriginType(item);
            if (replyType != null && (replyType.Equals("Private")) && 
                (type == MessagePropertyUtils.OriginType.ReplyAll))
            {
                // Retieve the recipient list
                if ((recipientList = MAPIHelper.MAPIHelper.GetMAPINamedProp(item, "X-CalranexUnity-ReplyPrivate-Recipients")) != null)
                {
                    return true;
                }

                logger.Error("isReplyAllPrivateMsg failed to retrieve X-CalranexUnity-ReplyPrivate-Recipients");
                return false;
            }
            return false;
        }

        /// <summary>
        /// Reads the flag that SendSecureMessage sets after a successful server send; any failure
        /// gives false.
        /// </summary>
        public override bool IsMessageSentByApi(Outlook.MailItem msg)
        {
            bool isSentByApi = false;
            try
            {
                string sentByApi = MAPIHelper.MAPIHelper.GetMAPINamedProp(msg, "X-CalranexUnity-VMO-Sent-By-Api");
                if (sentByApi != null && sentByApi.Equals("true"))
                {
                    isSentByApi = true;
                }
            }
            catch
            {
            }
            return isSentByApi;
        }

        /// <summary>
        /// This method checks the transport header for duration, if the duration is 
        /// missing we check if duration is set as a named property.
        /// </summary>

        public override int GetDuration(Outlook.MailItem msg)
        {
            // The transport header wins over the named property. "12" gives 12, null or empty
            // gives 0, and a non-numeric value makes Convert.ToInt32 throw FormatException.
            string[] sArray = GetTransportHeaders(msg);
            string sDuration = BaseServer.RetrieveStrValueFromTransportHeader(sArray, CONNECTION_MAIL_MESSAGE_DURATION);

            if (sDuration == null)
            {
                sDuration = MAPIHelper.MAPIHelper.GetMAPINamedProp(msg, CONNECTION_MAIL_MESSAGE_DURATION);
            }

            if (!string.IsNullOrEmpty(sDuration))
            {
                return Convert.ToInt32(sDuration);
            }
            else
            {
                return 0;
            }
        }

        /// <summary>
        /// Intentionally empty override; no icon is changed for this server type.
        /// </summary>
        protected override void SetIconForOldVoiceMessage()
        {
        }
        #endregion

        /// <summary>
        /// One static logger, registered under the module name "Connection", serves every instance.
        /// </summary>
        static private NLoggerEndPoint logger = NLogger.GetLoggerModule("Connection");
    }
}
