/*
 * Provides the shared behavior of the Unity server kinds built on BaseServer. Many voice-mail
 * hooks are left empty or return false, null or DoNothing. The working parts recognize voice
 * messages by message class or pending state, read the duration from a transport header, map sent
 * messages to capabilities, and collect audio attachments in a fixed order for an AudioManager.
 * The constructor registers the voice message attachment name in m_AlternateAudioFileNames, which
 * GetAudio later matches and orders by, and records the Inbox EntryID that ScanForSideEffects
 * reopens before each forward. RebuildServerRegistryEntry rewrites the account's settings under a
 * per-profile registry key.
 */
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Timers;
using System.Windows.Forms;
using Microsoft.Office.Interop.Outlook;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.IO;

using VMOLibrary.Logger;
using VMOLibrary.Constants;
using VMOLibrary.MAPIHelper;
using VMOLibrary.TRaP;
using VMOLibrary.Audio;
using System.Collections;
using System.Reflection;
using VMOLibrary.Utils;
using System.Xml.Serialization;

namespace VMOLibrary.Servers
{
    internal abstract class UnityServers : BaseServer
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("UnityServers");

        /// <summary>
        /// Transport header name whose value GetDuration reads as the message length in seconds.
        /// </summary>
        protected const string UNITY_MAIL_MESSAGE_DURATION = "x-ciscounity-messageduration";

        protected const string UNITY_VOICE_MESSAGE_ATTACHMENT_NAME = "VoiceMessage.wav";

        // "IPM.Note.Voice.Unity"
        private const string VMO_MESSAGE_CLASS = "IPM.Note.Voice.Unity";

        protected static int SearchFolderTargetVersion = 1;
        /// <summary>
        /// Uppercase attachment names that GetAudio treats as audio; their order here is the order
        /// those snippets play, after the introductions.
        /// </summary>
        protected List<string> m_AlternateAudioFileNames = new List<string>();
        /// <summary>
        /// Kept uppercase and free of duplicates by AddAlternateAudioTypeNames.
        /// </summary>
        protected List<string> m_AlternateAudioTypeNames = new List<string>();
        protected SearchFolder m_SearchFolder;
        protected string m_SearchFolderID;

        /// <summary>
        /// MAPI property ID that ScanForSideEffects reads and resets to zero on each mail item in
        /// the scanned folder.
        /// </summary>
        protected static int SIDEEFFECT = 0x8510;

        protected Items item = null;

        /// <summary>
        /// Reads the account's settings through the base class and registers Unity's voice
        /// message attachment name, so GetAudio plays it, and the Inbox as the folder that
        /// ScanForSideEffects scans; the kinds set their security flags.
        /// </summary>
        protected UnityServers(object accountobj, AccountDataWrapper account, RegistryKey regkey, bool bTestOnly)
            : base(accountobj, account, regkey, bTestOnly)
        {
            m_VoiceMessageFileName = UNITY_VOICE_MESSAGE_ATTACHMENT_NAME;
            // Registration stores the name uppercase, so GetAudio recognizes the attachment
            // regardless of its case.
            AddAlternateAudioFileName(UNITY_VOICE_MESSAGE_ATTACHMENT_NAME);

            // Unity delivers its voice messages to the Inbox: that is the folder scanned before a forward.
            MAPIFolder inbox = Servers.Instance.OutlookSession.GetDefaultFolder(OlDefaultFolders.olFolderInbox);
            // Only the EntryID is kept; the folder COM object is released at once and SearchFolder
            // reopens it when needed.
            m_SearchFolderID = inbox.EntryID;
            m_SearchFolder = new SearchFolder(m_SearchFolderID);
            ComUtil.ReleaseComObject(inbox);
        }

        /// <summary>
        /// Walks every item in the Inbox held by m_SearchFolder. For each mail item whose
        /// side-effect property is non-zero, it writes zero back and saves the item; items that are
        /// not mail items are only released. If the folder cannot be reopened, nothing happens.
        /// Every COM object taken here is released in a finally block, so an exception while
        /// reading one item still frees that item, the Items collection and the folder.
        /// </summary>
        private void ScanForSideEffects()
        {
            // If there is a problem with the filter, get all the items out of the folder 
            // and see if any of the messages have the side effect prop.
            // Remove those acount befor forwarding the message.

            MAPIFolder folder = this.m_SearchFolder.GetSearchFolderReference();
            if (folder != null)
            {
                try
                {
                    Items items = folder.Items;
                    try
                    {
                        // Outlook collections are indexed from 1 to Count, inclusive.
                        for (int i = 1; i <= items.Count; i++)
                        {
                            object obj = items[i];
                            MailItem mailItem = obj as MailItem;
                            try
                            {
                                if (mailItem != null)
                                {
                                    try
                                    {
                                        long sideEffect = MAPIHelper.MAPIHelper.GetMAPIIDPropLong(mailItem.MAPIOBJECT, SIDEEFFECT);
                                        // Saving only when the value was non-zero leaves other
                                        // items unmodified; a value of 3, say, becomes 0 and the
                                        // item is saved.
                                        if (sideEffect != 0)
                                        {
                                            MAPIHelper.MAPIHelper.SetMAPIIDPropLong(mailItem.MAPIOBJECT, SIDEEFFECT, 0);
                                            mailItem.Save();
                                        }
                                    }
                                    finally
                                    {
                                        // mailItem and obj are the same COM object, so the finally
                                        // below releases obj only when it is not a mail item.
                                        ComUtil.ReleaseComObject(mailItem);
                                    }
                                }
                            }
                            finally
                            {
                                if (mailItem == null)
                                    ComUtil.ReleaseComObject(obj);
                            }
                        }
                    }
                    finally
                    {
                        if (items != null)
                            ComUtil.ReleaseComObject(items);
                    }
                }
                finally
                {
                    ComUtil.ReleaseComObject(folder);
                }
            }
        }

        /// <summary>
        /// Makes sure an Outlook category with the localized ViewMail name exists, adding it in
        /// blue when the Item lookup returns null. Both the Categories collection and the category
        /// are reached by late-bound InvokeMember calls on the session, and each object obtained is
        /// released. If Categories is null, nothing is done.
        /// </summary>
        protected virtual void CreateViewMailCategory()
        {

            string CategoryName = LanguageUtils.GetSafeLocalizedString("ViewMailCategory");

            NameSpace nameSpace = Servers.Instance.OutlookSession;  // Get the NameSpace object.
            object objCategories = nameSpace.GetType().InvokeMember("Categories", BindingFlags.GetProperty,
                    null, nameSpace, null, CultureInfo.InvariantCulture);
            if (objCategories != null)
            {
                try
                {
                    object item = objCategories.GetType().InvokeMember("Item", BindingFlags.GetProperty,
                            null, objCategories, new object[] { CategoryName }, CultureInfo.InvariantCulture);
                    if (item == null)
                    {
                        // If the category does not exist, create a new one.
                        // The following code creates a new category with the blue color.
                        item = objCategories.GetType().InvokeMember("Add", BindingFlags.InvokeMethod,
                            null, objCategories, new object[] { CategoryName, (int)OlCategoryColor.olCategoryColorBlue }, CultureInfo.InvariantCulture);

                    }
                    if (item != null)
                        ComUtil.ReleaseComObject(item);

                }
                finally
                {
                    ComUtil.ReleaseComObject(objCategories);
                }
            }

        }


        /// <summary>
        /// Sending needs no work for Unity here; the out parameter is set to DoNothing because C#
        /// requires it to be assigned.
        /// </summary>
        protected override void SendVoiceMailMessage(MailItem item, AudioManager audioMgr, ref ServerError serverError, out MessageAction action)
        {
            action = MessageAction.DoNothing;
        }

        protected override MailItem ReplyVoiceMailMessage(MailItem originalMsg, MailItem newMsg, ref bool cancel)
        {
            return null;
        }

        protected override MailItem ReplyAllVoiceMailMessage(MailItem originalMsg, MailItem newMsg, ref bool cancel)
        {
            return null;
        }


        /// <summary>
        /// Clears side-effect flags in the Inbox before every forward, whatever message is being
        /// forwarded, then returns null like the reply methods.
        /// </summary>
        protected override MailItem ForwardVoiceMailMessage(MailItem originalMsg, MailItem newMsg, ref bool cancel)
        {
            ScanForSideEffects();
            return null;
        }


        public override Boolean ShowTranscription(MailItem msg)
        {
            return false;
        }  // end of ShowTranscription method

        /// <summary>
        /// IsAVoiceMail compares sent messages against this same class string.
        /// </summary>
        public override string MessageClassName
        {
            get
            {
                return VMO_MESSAGE_CLASS;
            }
        }

        public override void AttachAudioStream(MailItem msg, MemoryStream stream)
        {
            // Do nothing.
        }

        public override void DeleteVoiceMessageAttahment(MailItem msg)
        {
            // Do nothing
        }

        /// <summary>
        /// Determines if this outlook message is a voice mail message. We'll see three kinds of messages here.
        /// 
        /// Sent Messages
        ///     New Voice Messages
        ///     Reply Voice Messages
        ///     Forwarded voice messges
        /// Received Messages
        ///     Reply  (incoming reply message that was sent from us)
        /// 
        /// </summary>
        /// <param name="msg"></param>
        /// <returns></returns>
        public override Boolean IsAVoiceMail(MailItem msg)
        {
            // A sent message counts only if its MessageClass equals the Unity class exactly, by
            // ordinal, case-sensitive comparison; an unsent one counts only if Servers lists it as
            // a pending voice message.
            if (msg.Sent)
            {
                logger.Debug("IsAVoiceMail: MessageClass = " + msg.MessageClass);
                //check the message class string
                if (msg.MessageClass == VMO_MESSAGE_CLASS)
                    return true;
            }
            else
            {
                if (Servers.Instance.IsPendingVoiceMessage(msg))
                    return true;
            }

            return false;
        }

        /// <summary>
        /// Unity8 replaces this with a prefixed ID; here the TRaP ID and the database ID are both
        /// the EntryID.
        /// </summary>
        public override string GetTRaPMsgID(MailItem msg)
        {
            return GetMessageDbId(msg);
        }

        public override String GetMessageDbId(MailItem item)
        {
            return item.EntryID;
        }

        /// <summary>
        /// This overrideable method which allow different server to obtain message duration from transport
        /// headers or from MAPI properties.
        /// </summary>
        /// <returns>
        /// Message duration time in seconds
        /// </returns>
        public override int GetDuration(MailItem msg)
        {
            // Unity provides mesage duration in transport header.
            string[] smtpHeader = this.GetTransportHeaders(msg);
            string value = RetrieveStrValueFromTransportHeader(smtpHeader, UNITY_MAIL_MESSAGE_DURATION);

            int l_duration = 0;

            // A missing header leaves the duration at 0, and a value of "42" gives 42 seconds. A
            // value that is not an integer makes Convert.ToInt32 throw, and the exception is not
            // caught here.
            if (value != null)
            {
                l_duration = Convert.ToInt32(value, CultureInfo.InvariantCulture);

            }
            return l_duration;
        }

        public override MessageCapability GetMessageCapabilities(MailItem msg)
        {
            Capability tempPrivateCap = Capability.Allowed;
            Capability tempSecureCap = Capability.NotAllowed;

            MessageCapability msgCap;


            // Received messages get NotAllowed for all three capabilities; sent messages get
            // ForceOn for the first and ForceOn or ForceOff for the other two.
            if (msg.Sent)
            {
                // isSecureMessage returns false in this class, so a sent message gets ForceOff for
                // security unless a derived class overrides it.
                if (isSecureMessage(msg))
                    tempSecureCap = Capability.ForceOn;
                else
                    tempSecureCap = Capability.ForceOff;

                //check sensitivity
                if (msg.Sensitivity == OlSensitivity.olPrivate)
                    tempPrivateCap = Capability.ForceOn;
                else
                    tempPrivateCap = Capability.ForceOff;

                msgCap = new MessageCapability(
                    Capability.ForceOn,
                    tempPrivateCap,
                    tempSecureCap
                    );
            }
            else
            {
                //this the case where the message is being received
                msgCap = new MessageCapability(
                    Capability.NotAllowed,
                    Capability.NotAllowed,
                    Capability.NotAllowed
                    );
            }


            return msgCap;
        }

        /// <summary>
        /// The audio, reply-privacy, security and attachment queries below all report false for
        /// Unity messages in this class.
        /// </summary>
        public override Boolean HasAudioAttached(MailItem msg)
        {
            return false; 
        }

        public override Boolean isReplyPrivateMsg(MailItem msg, ref string senderAddress)
        {
            return false;
        }

        public override Boolean isReplyAllPrivateMsg(MailItem item, ref string recipientList)
        {
            return false;
        }

        public override Boolean isSecureMessage(MailItem item)
        {
            return false;
        }


        /// <summary>
        /// Reads every attachment whose name is a registered audio name, matches Introduction*.wav,
        /// or matches Answer followed by digits and wav, copying its bytes through a temporary file
        /// that is then deleted. The snippets are ordered as follows: numbered introductions from
        /// the highest down, then plain Introduction.wav, then registered names in registration
        /// order, then answers by number. For playback each snippet becomes a stream in the
        /// AudioManager and true is returned; with no audio attachment the result is false.
        /// </summary>
        private bool GetAudio(MailItem item, AudioManager audioManager, bool ComposeOnly)
        {
            bool retVal = false;

            var AudioSnippets = new List<AudioSnippet>();

            var IntroMatch = new Regex("^Introduction\\d*.*wav", RegexOptions.IgnoreCase);
            var AnswerMatch = new Regex("^Answer\\d+.*wav", RegexOptions.IgnoreCase);

            Outlook.Attachments attachments = item.Attachments;
            if (attachments != null)
            {
                try
                {
                    for (int i = 1; i <= attachments.Count; i++)
                    {
                        Attachment attachment = attachments[i];
                        if (attachment != null)
                        {
                            try
                            {
                                var FileName = string.Empty;
                                try
                                {
                                    // If reading FileName throws, the name stays empty and the
                                    // attachment is skipped.
                                    FileName = attachment.FileName;
                                }
                                catch { }

                                if (!string.IsNullOrEmpty(FileName))
                                {
                                    var IsAudioFile = false;

                                    // Names are compared uppercase because
                                    // m_AlternateAudioFileNames holds uppercase values; the two
                                    // patterns ignore case.
                                    if (m_AlternateAudioFileNames.Contains(FileName.ToUpperInvariant()))
                                        IsAudioFile = true;

                                    if (IntroMatch.IsMatch(FileName))
                                        IsAudioFile = true;

                                    if (AnswerMatch.IsMatch(FileName))
                                        IsAudioFile = true;

                                    if (IsAudioFile)
                                    {
                                        string outFile = Path.GetTempFileName();
                                        attachment.SaveAsFile(outFile);
                                        try
                                        {
                                            var data = File.ReadAllBytes(outFile);
                                            // Snippets are stored under the uppercase name, which
                                            // the ordering below relies on.
                                            AudioSnippets.Add(new AudioSnippet(FileName.ToUpperInvariant(), data));
                                        }
                                        finally
                                        {
                                            File.Delete(outFile);
                                        }
                                    }
                                }
                            }
                            finally
                            {
                                ComUtil.ReleaseComObject(attachment);
                            }
                        }
                    }
                }
                finally
                {
                    ComUtil.ReleaseComObject(attachments);
                }
            }
            // Example: VoiceMessage.wav, Introduction.wav, Introduction2.wav, Answer10.wav and
            // Answer2.wav come out as INTRODUCTION2, INTRODUCTION, VOICEMESSAGE, ANSWER2,
            // ANSWER10.
            if (AudioSnippets.Count > 0)
            {
                // Sort in intended (or desired playback order)

                var SortedList = new List<AudioSnippet>();

                AudioSnippet Which = null;

                var IntroList = new List<AudioSnippet>();

                var WhichFile = "Introduction.wav".ToUpperInvariant();

                Which = AudioSnippets.Find(x => x.FileName == WhichFile);

                if (Which != null)
                    IntroList.Add(Which);

                // Numbered introductions are taken from 2 upward and stop at the first gap, so
                // Introduction5.wav without Introduction3.wav is read but never placed in the play
                // order.
                int NextIndex = 2;

                while (true)
                {
                    WhichFile = string.Format(CultureInfo.InvariantCulture, "Introduction{0}.wav", NextIndex).ToUpperInvariant();
                    Which = AudioSnippets.Find(x => x.FileName == WhichFile);
                    if (Which == null)
                        break;

                    IntroList.Add(Which);
                    NextIndex++;
                }

                // Reversing puts the highest numbered introduction first and the plain
                // Introduction.wav last; with Introduction, Introduction2 and Introduction3 the
                // order is 3, 2, then plain.
                IntroList.Reverse();

                SortedList.AddRange(IntroList);

                foreach (var Name in m_AlternateAudioFileNames)
                {
                    WhichFile = Name.ToUpperInvariant();                    
                    Which = AudioSnippets.Find(x => x.FileName == WhichFile);
                    if (Which != null)
                        SortedList.Add(Which);
                }

                var Answers = AudioSnippets.FindAll(x => AnswerMatch.IsMatch(x.FileName));

                if (Answers.Count > 0)
                {
                    // Earlier answers are at the top

                    Answers.Sort(AudioSnippet.SortAnswer);

                    SortedList.AddRange(Answers);
                }


                if (ComposeOnly)
                {
                    // The attachments have already been read when this throws, so GetComposedAudio
                    // throws only when at least one audio attachment exists and otherwise returns
                    // false.
                    throw new NotImplementedException("Obtain compose audio for Unity is not implemented yet");
                }
                else
                {
                    var needsep = false;

                    foreach (var Snippet in SortedList)
                    {
                        // A beep goes between snippets, not before the first, so five snippets
                        // give four beeps.
                        if (needsep)
                            audioManager.AddBeep();
                        audioManager.AddStream(new MemoryStream(Snippet.Data));
                        needsep = true;
                    }
                    retVal = true;
                }
            }

            return retVal;
        }

        /// <summary>
        /// Pairs an uppercase attachment name with the bytes read from it.
        /// </summary>
        class AudioSnippet
        {
            public string FileName;
            public byte[] Data;
            public AudioSnippet(string filename, byte[] data)
            {
                FileName = filename;
                Data = data;
            }

            /// <summary>
            /// Orders answers numerically by dropping the six letters of ANSWER from the name
            /// without its extension. ANSWER12.WAV becomes 12, so ANSWER2 sorts before ANSWER10,
            /// unlike in a string sort.
            /// </summary>
            public static int SortAnswer(AudioSnippet A, AudioSnippet B)
            {
                var filenameA = Path.GetFileNameWithoutExtension(A.FileName).Substring(6);
                var filenameB = Path.GetFileNameWithoutExtension(B.FileName).Substring(6);
                var numA = int.Parse(filenameA, CultureInfo.InvariantCulture);
                var numB = int.Parse(filenameB, CultureInfo.InvariantCulture);
                return numA.CompareTo(numB);
            }
        }

        /// <summary>
        /// Stores the name uppercase and only once, which GetAudio's uppercase comparisons need.
        /// </summary>
        protected void AddAlternateAudioFileName(string value)
        {
            var UpperCaseValue = value.ToUpperInvariant();
            if (!m_AlternateAudioFileNames.Contains(UpperCaseValue))
                m_AlternateAudioFileNames.Add(UpperCaseValue);
        }

        protected void AddAlternateAudioTypeNames(string value)
        {
            var UpperCaseValue = value.ToUpperInvariant();
            if (!m_AlternateAudioTypeNames.Contains(UpperCaseValue))
                m_AlternateAudioTypeNames.Add(UpperCaseValue);
        }

        /// <summary>
        /// The two audio entry points differ only in the ComposeOnly flag they pass to GetAudio.
        /// </summary>
        public override bool GetComposedAudio(MailItem item, AudioManager audioManager)
        {
            return GetAudio(item, audioManager, true);
        }

        public override bool GetAttachmentAudio(MailItem item, AudioManager audioManager)
        {
            return GetAudio(item, audioManager, false);
        }

        public override bool GetSecureAudio(string trapMsgId, AudioManager audioManager)
        {
            return false;
        }

        public override void MarkVoiceMessageSecure(MailItem item, Boolean bSecure, AudioManager audioManager)
        {
        }

        public override Boolean HasEmailAttachments(MailItem msg)
        {
            return false;
        }

        /// <summary>
        /// Unity kinds have no TRaP here; Unity8 overrides both GetTrap and SupportsTRaP.
        /// </summary>
        public override TrapBase GetTrap()
        {
            return null;
        }

        public override Boolean SupportsTRaP()
        {
            return false;
        }

        public override void GetRecordingFormat()
        {
            // do nothing
        }

        /// <summary>
        /// Rebuilds server registry entry. This function is useful for rebuilding old installation registry structure
        /// </summary>
        /// <returns></returns>
        public override bool RebuildServerRegistryEntry()
        {
            // Returns true only if the key is opened and Save succeeds; the key path combines the
            // profile name and this account's name under the current user's registry.
            bool result = false;

            // make base profile key path
            string profileKeyPath = "SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Profiles\\" + Servers.Instance.ProfileName +
                "\\Servers\\" + m_AccountName;

            // The current key is closed before it is replaced by the one opened under the profile
            // path.
            m_RegistryKey.Close();

            try
            {
                // create new subkey.  (will wipe out old one if it exists)
                m_RegistryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(profileKeyPath);

                // CreateSubKey opens the key if it already exists or creates it otherwise; Save
                // then writes this account's settings into it, and its result is returned.
                if (m_RegistryKey != null)
                {
                    result = this.Save();

                    // if this server was the default server, reset that setting
                    BaseServer tempServer = Servers.Instance.Default();
                    // If this server is the current default, it is set as default again with
                    // ForceDefault.
                    if (tempServer != null && tempServer.Equals(this))
                        Servers.Instance.SetDefaultServer(this, Servers.SetDefaultServerType.ForceDefault);
                }
            }
            catch (System.Exception e)
            {
                result = false;
                // Any failure, including registry access errors, is logged with the key path and
                // reported as false.
                logger.ErrorException("VMO was unable to write to the registry at {0}", profileKeyPath, e);
            }

            return result;
        }

        protected override void SetIconForOldVoiceMessage()
        {
        }

        void Items_ItemAdd(object item)
        {
        }

        void Items_ItemChange(object item)
        {
        }

    }
}
