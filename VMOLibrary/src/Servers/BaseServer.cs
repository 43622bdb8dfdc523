/*
 * Holds one voice-mail server account bound to an Outlook account and carries it from stored
 * settings through to sending messages. The constructor resolves the subclass's ServerInfo, then
 * reads host, user, devices, codec and an encrypted password from the account's registry key, plus
 * several per-user option flags. Save, StringEncrypt and StringDecrypt write and read those values
 * with a key derived from the Windows user name. EstablishConnection runs TestAccountSettings,
 * which sets m_State, and calls GetSettingsFromMailServer only when the state is Connected. Reply,
 * forward, send and new-message calls check that state first, tag the Outlook item, and then hand
 * off to abstract subclass hooks. Static fields such as m_seticon, m_forward_or_reply, reg_key and
 * bchkpwd are shared by every instance rather than kept per account.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using Outlook = Microsoft.Office.Interop.Outlook;
using MailItem = Microsoft.Office.Interop.Outlook.MailItem;
using Microsoft.Win32;
using VMOLibrary.Audio;
using VMOLibrary.CnxRestSvc;
using VMOLibrary.Constants;
using VMOLibrary.Exceptions;
using VMOLibrary.MAPIHelper;
using VMOLibrary.TRaP;
using VMOLibrary.Utils;
using System.Security.Principal;
using VMOLibrary.Logger;

namespace VMOLibrary.Servers
{
    /// <summary>
    /// Subclasses supply the server-specific message handling through the abstract members. This
    /// class owns the stored account settings, the connection state, and the common steps that run
    /// before each reply, forward, send and delete is handed to a subclass.
    /// </summary>
    public abstract class BaseServer
    {
        protected VMOLibrary.Utils.AccountDataWrapper m_AccountData;
        protected AudioMode m_AudioMode;
        protected VMOAudioDevice m_DevicePlayback;
        protected VMOAudioDevice m_DeviceRecord;
        /// <summary>
        /// The Outlook account object given to MessagePropertyUtils.SetSendUsingAccount, so that
        /// items created or answered here go out through this account.
        /// </summary>
        protected Object m_AccountObject;

        protected RegistryKey m_RegistryKey;
        protected ServerInfo m_serverInfo;
        public bool m_ReplyWithText;
        public bool m_upload_play;
        public bool m_IconNotification;
        /// <summary>
        /// Transcription access level read by ShowTranscription. The base
        /// UpdateSTTSecureMesageEnabled resets it to NotEnabled, so transcriptions stay hidden
        /// unless a subclass sets another level.
        /// </summary>
        internal STTAccess m_STTAccess;
        /// <summary>
        /// Among the methods of this class, only TestAccountSettings assigns this. Until it runs,
        /// the field holds the enum's default value, and CheckForBadConnectionState treats anything
        /// other than Connected as unusable.
        /// </summary>
        internal ServerState m_State;

        protected bool m_RequireValidCertficates;
        protected bool m_SecureCommunications;

        internal bool m_reauthenticate;
        internal bool m_TestOnly;
        internal bool m_Delegate; //flag to specify delegate is true when specific reg value exist

        //8.5 Secure Messaging
        internal CxnRestSvcConstants.RequireSecureMessage m_RequireSecureMessage = CxnRestSvcConstants.RequireSecureMessage.NEVER; //set default to never.
        private static VMOLibrary.Logger.NLoggerEndPoint logger = VMOLibrary.Logger.NLogger.GetLoggerModule("Servers");

        //Protected variable
        protected string m_AccountName = "";
        protected string m_AudioDevicePlayback = "";
        protected string m_AudioDeviceRecord = "";
        protected string m_UserName = "";
        protected string m_VoiceMessageFileName = "";
        protected string m_HostName = "";
        protected string m_Password = "";
        protected string m_PhoneNumber = "";
        protected string m_Type = "";
        /// <summary>
        /// Key-derivation settings shared by StringEncrypt and StringDecrypt. The passphrase and
        /// salt go through PasswordDeriveBytes with the hash named below for two iterations, and
        /// 256 / 8 = 32 bytes are taken as the Rijndael key. Changing any of these makes values
        /// already stored under PasswordEnc impossible to decrypt.
        /// </summary>
        private int m_CryptIterations = 2;
        private int m_CryptSize = 256;
        private string m_CryptPassword = "<ENCRYPTION_PASSPHRASE>";
        /// <summary>
        /// The salt is the current Windows login name in lower case, and the constructor then
        /// strips any domain prefix, so "DOMAIN\User" becomes "user". Because the salt depends on
        /// the user, a PasswordEnc value written under one Windows user does not decrypt under
        /// another.
        /// </summary>
        private string m_CryptSalt = System.Security.Principal.WindowsIdentity.GetCurrent().Name.ToLower();
        /// <summary>
        /// Its ASCII bytes serve as the CBC initialization vector in both directions, so encryption
        /// and decryption must keep using the same text.
        /// </summary>
        private string m_CryptVector = "CalranexSystemsInc.";
        private string m_CryptHash = "SHA1";
        /// <summary>
        /// Defaults to PCM until the constructor reads RecordingCodec from the registry. Save does
        /// not write it back; only RebuildServerRegistryEntry does.
        /// </summary>
        protected int m_RecordingCodec = (int)WaveFmt.PCM;
        /// <summary>
        /// Static, so one value is shared by every server instance. It is set after a reply or
        /// forward goes through and by the Outlook 2003 save path, and nothing in this class clears
        /// it.
        /// </summary>
        public static bool m_forward_or_reply = false;
        internal string m_SmtpAddress = "";
        protected string m_SIBToken = "";
        /// <summary>
        /// Starts equal to the host read from the registry. CheckForBadConnectionState compares it
        /// against the server named on the mailbox to detect a change of host.
        /// </summary>
        protected string m_SIBServer = "";
        public bool m_folderRedirect_logging = true;
        ///Get the seticon property
        public static bool m_seticon = false;
        // to keep track of which registry reg_key is deleted by VMO
        // and which one is not done by separate machine.
        public static RegistryKey reg_key = null;
        /// <summary>
        /// Set together with szaccountname when the stored password decrypts with neither salt,
        /// which leaves m_Password empty. Both fields are static, so the name kept is that of the
        /// last account that failed.
        /// </summary>
        public static bool bchkpwd = false;
        public static string szaccountname = string.Empty;
        public VoiceMsgSourceType m_voicemsgsourcetype = VoiceMsgSourceType.Default;

        /// <summary>
        /// The server type comes from the ServerInfo registered for the runtime subclass. Unless
        /// the instance is test-only or has no key, account settings and per-user option flags are
        /// then loaded from the registry. The salt is trimmed before the password is decrypted, so
        /// both decryption and any re-encryption use the bare user name.
        /// </summary>
        public BaseServer(Object AccountObject, AccountDataWrapper account, RegistryKey regkey, bool bTestOnly)
        {
            bool bReg_value_exist = false;
            m_AccountData = account;
            m_AccountObject = AccountObject;
            m_AccountName = account.AccountName;
            // The SMTP address starts as the account name. RetrieveSmtpAddressFromServer is the
            // hook for replacing it, and the base version does nothing.
            m_SmtpAddress = m_AccountName;
            // First throws InvalidOperationException if no ServerInfo entry has this subclass as
            // its TypeClass, so each concrete subclass must be registered before an instance is
            // built.
            m_serverInfo = Servers.Instance.ServerInfoMap.First(x => x.TypeClass == this.GetType());
            m_Type = m_serverInfo.Type;
            m_AudioMode = m_serverInfo.AudioMode;

            m_RegistryKey = regkey;
            reg_key = regkey;
            m_TestOnly = bTestOnly;

            if (m_CryptSalt.Contains("\\"))
            {
                string[] sName = m_CryptSalt.Split('\\');
                if(sName != null)
                {
                    m_CryptSalt = sName[sName.Length - 1];
                    logger.Info("User : {0}", m_CryptSalt);
                }
                
            }

            // In test mode, or without a key, nothing is read. The strings keep their empty
            // defaults, both devices stay null and every option flag stays false.
            if (!m_TestOnly && regkey != null)
            {
                m_AudioDevicePlayback = m_RegistryKey.GetValue("PlaybackDevice", "").ToString();
                m_AudioDeviceRecord = m_RegistryKey.GetValue("RecordDevice", "").ToString();
                m_HostName = m_RegistryKey.GetValue("Host", "").ToString();
                m_SIBServer= m_HostName;
                m_UserName = m_RegistryKey.GetValue("UserName", "").ToString();
                m_PhoneNumber = m_RegistryKey.GetValue("Phone", "").ToString();
                // The stored value is cast straight to int, so it is read as a DWORD. When the
                // value is missing, PCM is used.
                m_RecordingCodec = (int)m_RegistryKey.GetValue("RecordingCodec", (int)WaveFmt.PCM);

                // first see if we have a PasswordEnc key
                if (m_RegistryKey.GetValue("PasswordEnc") == null)
                {
                    // try to get the old key (not encrypted)
                    m_Password = m_RegistryKey.GetValue("Password", "").ToString();
                }
                else
                {
                    // Decryption is tried with the user-name salt first. A wrong key normally
                    // surfaces as a CryptographicException from the padding check, which sends
                    // control to the retry with the second salt below.
                    try
                    {
                        m_Password = StringDecrypt(m_RegistryKey.GetValue("PasswordEnc", "").ToString(), m_CryptSalt);
                    }
                    catch (CryptographicException ce)
                    {
                        try
                        {
                            logger.Error(ce.Message);
                            logger.Info("Decypt the password with old salt");
                            // The retry salt is the current user's account domain SID as a string.
                            // On success the password is re-encrypted at once by StringEncrypt,
                            // which always uses m_CryptSalt, so later loads succeed on the first
                            // attempt.
                            string passSalt = WindowsIdentity.GetCurrent().User.AccountDomainSid.ToString();
                            m_Password = StringDecrypt(m_RegistryKey.GetValue("PasswordEnc", "").ToString(), passSalt);
                            m_RegistryKey.SetValue("PasswordEnc", StringEncrypt(m_Password));
                        }
                        catch (CryptographicException ie)
                        {
                            logger.Error("Exception raised in Pwd mechanism : " + ie.Message);
                            logger.Info("Decypt the password with old salt");
                            // When both salts fail, m_Password stays empty and the account is
                            // flagged through the static szaccountname and bchkpwd. The
                            // constructor itself carries on with the remaining settings.
                            szaccountname = account.AccountName;
                            bchkpwd = true;
                        }
                    }
                }
                // Device lookups use the names just read, so an account with no saved device
                // passes an empty name here.
                m_DevicePlayback = AudioDeviceManager.CurrentlyValidDeviceByName(m_AudioDevicePlayback, AudioDeviceRole.Playback);
                m_DeviceRecord = AudioDeviceManager.CurrentlyValidDeviceByName(m_AudioDeviceRecord, AudioDeviceRole.Compose);
                // Each option lives in its own per-user subkey, under a value of the same name.
                // CreateSubKey opens the key or creates it empty, and GetValue falls back to 0, so
                // a missing value leaves the flag false; only 1 turns an option on.
                RegistryKey rk = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\VoiceMailTUI");
                if ((int)rk.GetValue("VoiceMailTUI", 0) == 1)
                {
                    m_Delegate = true;
                }
                rk.Close();
                RegistryKey rk1 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\VoiceMailReplywithText");
                if ((int)rk1.GetValue("VoiceMailReplywithText", 0) == 1)
                {
                    m_ReplyWithText = true;
                }
                rk1.Close();
                RegistryKey rk2 = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\VoiceMailUpload_Play");
                // Scanning the value names separates a missing value from a present one. Unlike
                // the two options above, this value is rewritten as DWORD 0 whenever it is missing
                // or not 1, so it exists after the first load.
                foreach (string rValueName in rk2.GetValueNames())
                {
                    if (rValueName == "VoiceMailUpload_Play")
                    {
                        bReg_value_exist = true;
                    }
                }
                if (bReg_value_exist && (int)rk2.GetValue("VoiceMailUpload_Play", 0) == 1)
                {
                    m_upload_play = true;
                }
                else
                {
                    rk2.SetValue("VoiceMailUpload_Play", 0, RegistryValueKind.DWord);
                }
                rk2.Close();
                try
                {
                    RegistryKey wavKey;
                    // Opened writable under the current user's Classes key. An existing Content
                    // Type is never overwritten, only added when absent, and the .wav key is
                    // created if it does not exist yet.
                    wavKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey("SOFTWARE\\Classes\\.wav", true);
                    if (wavKey != null)
                    {
                        if (wavKey.GetValue("Content Type") == null)
                        {
                            wavKey.SetValue("Content Type", "audio/wav");
                            logger.Debug("Set Content Type .wav");
                        }
                    }
                    else
                    {
                        wavKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Classes\\.wav");
                        wavKey.SetValue("Content Type", "audio/wav");
                        logger.Debug("Set Content Type .wav");
                    }
                    wavKey.Close();
                }
                catch (Exception ex)
                {
                    // Any registry failure here is only logged, so the constructor continues with
                    // the icon notification option.
                    logger.ErrorException("Checking Outlook bitness and Content type", ex);

                }

                // check for icon notification setting
                try
                {
                    RegistryKey iconNotificationKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\VoiceMailIcon_Notification");
                    if (iconNotificationKey != null)
                    {
                        // Unlike the Upload_Play option, an existing value other than 1 is left as
                        // it is. DWORD 0 is written only when the value is missing.
                        Object value = iconNotificationKey.GetValue("VoiceMailIcon_Notification");
                        if (value != null)
                        {
                            if ((int)value == 1)
                            {
                                m_IconNotification = true;
                            }
                        }
                        else
                        {
                            iconNotificationKey.SetValue("VoiceMailIcon_Notification", 0, RegistryValueKind.DWord);
                        }
                        iconNotificationKey.Close();
                    }
                    else
                    {
                        logger.Debug("Outlook profile registry entry not found.");
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Error checking Icon notification ", ex);

                }
                // These log lines run only in the registry branch, so a test-only or keyless
                // server logs nothing here.
                logger.Info("voice mail with tui option - " + m_Delegate.ToString());
                logger.Info("Reply with text option - " + m_ReplyWithText.ToString());
                logger.Info("Upload and play option - " + m_upload_play.ToString());
                logger.Info("Folder redirect logging - " + m_folderRedirect_logging.ToString());
            }
        }

        /// <summary>
        /// Writes the editable settings back to the account key, re-encrypting the password under
        /// PasswordEnc. Returns true after a full write, and also in test mode, where nothing is
        /// written. Without a key and outside test mode it returns false. RecordingCodec is not
        /// among the values written.
        /// </summary>
        public virtual bool Save()
        {
            bool bRetVal = false;

            if (m_RegistryKey != null && !m_TestOnly)
            {
                try
                {
                    m_RegistryKey.SetValue("Host", m_HostName);
                    m_RegistryKey.SetValue("UserName", m_UserName);
                    m_RegistryKey.SetValue("PlaybackDevice", m_AudioDevicePlayback);
                    m_RegistryKey.SetValue("RecordDevice", m_AudioDeviceRecord);
                    m_RegistryKey.SetValue("Type", m_Type);
                    // StringEncrypt returns an empty string when it catches a
                    // CryptographicException, and that empty string is what gets stored here.
                    m_RegistryKey.SetValue("PasswordEnc", StringEncrypt(m_Password));
                    m_RegistryKey.SetValue("Phone", m_PhoneNumber);

                    bRetVal = true;
                }
                catch (Exception ex)
                {
                    // A failure partway through leaves the values already written in place; only
                    // the return value reports it.
                    logger.ErrorException("An exception occur while strying to write to registry entry {0}.", m_RegistryKey.Name, ex);
                    bRetVal = false;
                }
            }
            else if (m_TestOnly)
            {
                bRetVal = true;
            }

            return bRetVal;
        }

        /// <summary>
        /// Reverses StringEncrypt: the input is base64-decoded, the same 32-byte key is derived
        /// from the fixed passphrase and the given salt, and the bytes are run through a CBC
        /// decryptor. Text that is not base64 makes FromBase64String throw FormatException, which
        /// the constructor's CryptographicException handlers do not catch.
        /// </summary>
        public string StringDecrypt(string EncryptedString, string salt)
        {
            byte[] ivBytes = Encoding.ASCII.GetBytes(m_CryptVector);
            byte[] saltBytes = Encoding.ASCII.GetBytes(salt);
            byte[] cipherBytes = Convert.FromBase64String(EncryptedString);

            PasswordDeriveBytes derivedPassword = new PasswordDeriveBytes(m_CryptPassword, saltBytes, m_CryptHash, m_CryptIterations);
            byte[] keyBytes = derivedPassword.GetBytes(m_CryptSize / 8);

            RijndaelManaged symmetricKey = new RijndaelManaged();
            symmetricKey.Mode = CipherMode.CBC;

            // The plaintext is never longer than the ciphertext, so a buffer of the cipher length
            // is enough. Only the bytes reported by the single Read are decoded.
            byte[] plainBytes = new byte[cipherBytes.Length];
            int decryptedCount = 0;
            using (ICryptoTransform decryptor = symmetricKey.CreateDecryptor(keyBytes, ivBytes))
            {
                using (MemoryStream memoryStream = new MemoryStream(cipherBytes))
                {
                    using (CryptoStream cryptoStream = new CryptoStream(memoryStream, decryptor, CryptoStreamMode.Read))
                    {
                        decryptedCount = cryptoStream.Read(plainBytes, 0, plainBytes.Length);
                    }
                }
            }
            // Decoded as UTF-8 to match the encoding StringEncrypt applies on the way in.
            return Encoding.UTF8.GetString(plainBytes, 0, decryptedCount);
        }

        /// <summary>
        /// Always salts with the trimmed user name, so the output is tied to the current Windows
        /// user. Returns base64 text, or an empty string when the crypto layer throws
        /// CryptographicException; other exceptions, such as a null input rejected by
        /// Encoding.GetBytes, propagate to the caller.
        /// </summary>
        public string StringEncrypt(string PlainString)
        {
            byte[] ivBytes = Encoding.ASCII.GetBytes(m_CryptVector);
            byte[] saltBytes = Encoding.ASCII.GetBytes(m_CryptSalt);
            byte[] plainBytes = Encoding.UTF8.GetBytes(PlainString);

            try
            {
                PasswordDeriveBytes derivedPassword = new PasswordDeriveBytes(m_CryptPassword, saltBytes, m_CryptHash, m_CryptIterations);
                byte[] keyBytes = derivedPassword.GetBytes(m_CryptSize / 8);

                RijndaelManaged symmetricKey = new RijndaelManaged();
                symmetricKey.Mode = CipherMode.CBC;

                byte[] cipherBytes = null;
                using (ICryptoTransform encryptor = symmetricKey.CreateEncryptor(keyBytes, ivBytes))
                {
                    using (MemoryStream memoryStream = new MemoryStream())
                    {
                        using (CryptoStream cryptoStream = new CryptoStream(memoryStream, encryptor, CryptoStreamMode.Write))
                        {
                            cryptoStream.Write(plainBytes, 0, plainBytes.Length);
                            // FlushFinalBlock writes the padded last block. Reading the memory
                            // stream before this call would miss that block, and the result would
                            // not decrypt.
                            cryptoStream.FlushFinalBlock();
                            // Read inside the CryptoStream block: after the final block is flushed
                            // and before disposal closes the underlying stream.
                            cipherBytes = memoryStream.ToArray();
                        }
                    }
                }
                return Convert.ToBase64String(cipherBytes);
            }
            catch (CryptographicException ex)
            {
                logger.Info("Excxeption at string encyption " + ex.Source);
            }
            return string.Empty;
        }

        /// <summary>
        /// The base version returns a CnxCUTI bound to this server; subclasses may override it to
        /// return another TrapBase.
        /// </summary>
        public virtual TrapBase GetCuti()
        {
            return new CnxCUTI(this);
        }

        #region SecureMessage

        /// <summary>
        /// The default does nothing and tells the caller DoNothing. MessageSendSecure reaches it
        /// only after its connection check, and servers with secure messaging override it.
        /// </summary>
        protected virtual void SendSecureVoiceMailMessage(Dictionary<FormData, object> formDataDic, bool bForward, string origMsgId, ref ServerError serverError, out MessageAction action)
        {
            action = MessageAction.DoNothing;
        }

        #endregion

        // Property
        public AudioMode AudioMode
        {
            get { return m_AudioMode; }
        }

        /// <summary>
        /// Recording is allowed for every audio mode except PlayBackOnly, and playback for every
        /// mode except RecordOnly, so a mode that is neither allows both.
        /// </summary>
        public virtual bool SupportsRecording()
        {
            return m_AudioMode != AudioMode.PlayBackOnly;
        }

        public virtual bool SupportsPlayback()
        {
            return m_AudioMode != AudioMode.RecordOnly;
        }

        public virtual string MessageClassName
        {
            get { return ""; }
        }

        /// <summary>
        /// Both retrieval hooks are no-ops here that return None. GetSettingsFromMailServer calls
        /// them first, and subclasses override them to fill RequireSecureMessage and the SMTP
        /// address.
        /// </summary>
        public virtual ServerError RetrieveRequireSecureCosSetting()
        {
            return ServerError.None;
        }

        public virtual ServerError RetrieveSmtpAddressFromServer()
        {
            return ServerError.None;
        }

        /// <summary>
        /// Splits the raw header block into one entry per logical header, joining folded lines. For
        /// example, "Subject: Voice" followed by "\tmail" becomes "Subject: Voicemail", because
        /// exactly one leading tab or space is removed. A folded line that comes before any header
        /// is kept as its own entry, and blank lines are kept as empty entries.
        /// </summary>
        public virtual string[] GetTransportHeaders(MailItem msg)
        {
            // transport headers are deceptively named, as they are actually the full headers of 
            // the message.
            // Should this return any exception, the easiest way to deal is is treate it as empty "".
            string transportHeaders = "";
            try
            {
                transportHeaders = MAPIHelper.MAPIHelper.GetTransportMessageHeaders(msg);
            }
            catch (Exception ex)
            {
                logger.InfoException("Exception while getting TRANSPORT MESSAGE HEADERS; assuming blank", ex);
            }
            // If the header fetch fails, the empty string splits into a single empty element, so
            // the method returns an array holding one "" rather than an empty array.
            List<string> rawHeaders = (transportHeaders.Split(new string[] { "\r\n" }, StringSplitOptions.None)).ToList<string>();
            List<string> headers = new List<string>();

            //combine each header with continuation lines
            //http://www.faqs.org/rfcs/rfc2822.html defines continuation lines if one or
            //more spaces or tabs is on the beginning of the header line
            foreach (string element in rawHeaders)
            {
                //goto body
                if (element.Trim().StartsWith("--", StringComparison.OrdinalIgnoreCase))
                {
                    //the body, don't need to add to collection
                    break;
                }
                else if ((element.StartsWith("\t", StringComparison.OrdinalIgnoreCase) || element.StartsWith(" ", StringComparison.OrdinalIgnoreCase))
                                 && (headers.Count > 0))
                {
                    //concatenate to previous, strip leading tab or space
                    // Fix for defect id CSCud74454
                    string lastElement = headers.Last();
                    // Only the first character is stripped, so a line folded with two spaces, such
                    // as "  x", appends " x" to the previous header.
                    headers[headers.Count - 1] = lastElement + element.Remove(0, 1);
                }
                else
                {
                    headers.Add(element);
                }
            }
            // Everything from the first line whose trimmed text starts with "--" onward is
            // dropped. A MIME boundary therefore ends the list, and so does any header line that
            // happens to begin that way.
            return headers.ToArray();
        }

        /// <summary>
        /// Performs a case-insensitive substring test over the whole line, so the first line
        /// containing xHeader anywhere, in its name or its value, supplies the result. For example,
        /// "X-Priority: 1" with xHeader "x-priority" returns "1". A matching line with no colon
        /// past position 0 is skipped, and null comes back when nothing matches.
        /// </summary>
        protected static string RetrieveStrValueFromTransportHeader(string[] headers, string xHeader)
        {
            string headerValue = null;

            foreach (string header in headers)
            {
                if (header.ToUpperInvariant().Contains(xHeader.ToUpperInvariant()))
                {
                    // Only the first colon separates name from value, so later colons, as in a
                    // time of day, stay in the returned text.
                    int separatorIndex = header.IndexOf(":", StringComparison.Ordinal);
                    if (separatorIndex > 0)
                    {
                        headerValue = header.Substring(separatorIndex + 1).Trim();
                        break;
                    }
                }
            }
            return headerValue;
        }

        /// <summary>
        /// A secure message shows a transcription only when access is EnabledForAllMessages. Any
        /// other message shows one unless access is NotEnabled. Whether a message is secure is
        /// decided by the subclass's isSecureMessage.
        /// </summary>
        public virtual bool ShowTranscription(MailItem msg)
        {    //Added for Cset purpose with EnabledForAllMessages
            bool bRetVal = false;

            if (isSecureMessage(msg))
            {
                if (m_STTAccess == STTAccess.EnabledForAllMessages)
                {
                    bRetVal = true;
                }
            }
            else if (m_STTAccess != STTAccess.NotEnabled)
            {
                bRetVal = true;
            }

            return bRetVal;
        }

        public virtual ServerError UpdateSTTSecureMesageEnabled()
        {
            // After GetSettingsFromMailServer runs, a server without an override never shows
            // transcriptions, because this resets access to NotEnabled.
            m_STTAccess = STTAccess.NotEnabled;
            return ServerError.None;
        }

        /// <summary>
        /// EstablishConnection calls this only after TestAccountSettings leaves the state
        /// Connected. The four hooks run in a fixed order, and then the server version is fetched
        /// to set the static icon flag shared by all accounts.
        /// </summary>
        public virtual void GetSettingsFromMailServer()
        {
            RetrieveRequireSecureCosSetting();
            RetrieveSmtpAddressFromServer();
            GetRecordingFormat();
            UpdateSTTSecureMesageEnabled();

            string sServerVersion = string.Empty;
            using (var cxnAccessor = new CxnMessageAccessor(this))
            {
                sServerVersion = cxnAccessor.GetUCXnVersion();
                logger.Info("Unity connection version fetch from API is : " + sServerVersion);

                // Overwrites the static flag with this server's result, so when there are several
                // accounts, the last one to fetch settings decides it.
                m_seticon = GetVMOIconInfo(sServerVersion);
            }
        }

        public abstract bool GetComposedAudio(MailItem item, AudioManager audioManager);

        public abstract bool GetAttachmentAudio(MailItem item, AudioManager audioManager);

        public abstract bool GetSecureAudio(string trapMsgId, AudioManager audioManager);

        public abstract bool HasEmailAttachments(MailItem msg);

        public abstract void MarkVoiceMessageSecure(MailItem item, bool bSecure, AudioManager audioManager);

        //TRaP
        public abstract TrapBase GetTrap();

        public abstract string GetTRaPMsgID(MailItem msg);

        public abstract bool SupportsTRaP();

        public abstract void GetRecordingFormat();

        public abstract void AttachAudioStream(MailItem msg, MemoryStream stream);

        public abstract void DeleteVoiceMessageAttahment(MailItem msg);

        public abstract bool isReplyPrivateMsg(MailItem msg, ref string senderAddress);

        public abstract bool isReplyAllPrivateMsg(MailItem item, ref string recipientList);

        public abstract bool isSecureMessage(MailItem item);

        public abstract string GetMessageDbId(MailItem item);

        public abstract bool IsAVoiceMail(MailItem msg);

        public abstract int GetDuration(MailItem msg);

        public abstract MessageCapability GetMessageCapabilities(MailItem msg);

        public abstract bool HasAudioAttached(MailItem msg);

        protected abstract void SetIconForOldVoiceMessage();

        /// <summary>
        /// Recreates this account's key under the current profile's Servers key and replaces
        /// m_RegistryKey with it. Type and RecordingCodec are written here, and Save then writes
        /// the remaining values and decides the return value. In test mode Save writes nothing but
        /// still reports true.
        /// </summary>
        public virtual bool RebuildServerRegistryEntry()
        {
            bool bret = false;

            string profileKeyPath = "SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Profiles\\" + Servers.Instance.ProfileName + "\\" + "Servers" + @"\" + m_AccountName;

            // Called without a null check and outside the try, so the method expects a key to be
            // open when it starts.
            m_RegistryKey.Close();

            try
            {
                m_RegistryKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey(profileKeyPath);
                if (m_RegistryKey != null)
                {
                    m_RegistryKey.SetValue("Type", m_Type);
                    m_RegistryKey.SetValue("RecordingCodec", m_RecordingCodec);
                    bret = Save();

                    // When Servers reports this instance as the default, it is registered again
                    // with ForceDefault. With no default, or with another account as the default,
                    // nothing changes.
                    BaseServer defaultServer = Servers.Instance.Default();

                    // no default account
                    if (defaultServer != null)
                    {
                        // if we where the default account, set it back
                        if (defaultServer.Equals(this))
                        {
                            // CSCtl03048
                            // As the server account was deleted and then created with same account name, this was 
                            // again coming as default server. The previos check is removed.
                            Servers.Instance.SetDefaultServer(this, Servers.SetDefaultServerType.ForceDefault);
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                bret = false;
                logger.ErrorException("VMO was unable to write to the registry at {0}", profileKeyPath, ex);
            }

            return bret;
        }

        protected abstract Outlook.MailItem ReplyVoiceMailMessage(Outlook.MailItem originalMsg, Outlook.MailItem newMsg, ref bool cancel);
        protected abstract Outlook.MailItem ReplyAllVoiceMailMessage(Outlook.MailItem originalMsg, Outlook.MailItem newMsg, ref bool cancel);
        protected abstract Outlook.MailItem ForwardVoiceMailMessage(Outlook.MailItem originalMsg, Outlook.MailItem newMsg, ref bool cancel);

        /// <summary>
        /// Returns true when the server is not Connected, so callers cancel or refuse the action.
        /// With ShowDialog, the user sees a message naming the host or the account for the current
        /// state. One case returns false instead: a NotConnected server that needs no credentials
        /// finds a different host in the SIBServer mailbox property, switches to it and reports the
        /// state as fine, while m_State stays unchanged.
        /// </summary>
        public virtual bool CheckForBadConnectionState(bool ShowDialog)
        {
            bool badState = false;
            if (m_State != ServerState.Connected)
            {
                if (ShowDialog)
                {
                    if (m_State == ServerState.NotConnected)
                    {
                        if (!RequiresUsernameAndPassword())
                        {
                            //get sib server value from exchange property if current host value is not empty
                            string newServer = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(CxnMessageAccessor.Mailboxdn, "SIBServer");
                            // The stored SIB server is compared but not updated here; only
                            // m_HostName and the registry Host value change. For example, a stored
                            // value "a" and a property "b" set the host to "b" and return false.
                            if (m_SIBServer == newServer)
                            {
                                logger.Info("server name not yet updated on exchange");
                            }
                            else
                            {
                                m_HostName = newServer;
                                badState = false;
                                logger.Info("failover:new host is" + m_HostName.ToString());
                                //update the host value in registry
                                m_RegistryKey.SetValue("Host", newServer);
                                return badState;
                            }
                        }
                        // Also reached when the mailbox property still names the current server,
                        // which means no new host has been published.
                        LanguageUtils.Show(string.Format(CultureInfo.InvariantCulture, LanguageUtils.GetSafeLocalizedString("ActionNotPossibleDueToNoConnect"), m_HostName));
                    }
                    else if (m_State == ServerState.NotAuthenticated)
                    {
                        LanguageUtils.Show(string.Format(CultureInfo.InvariantCulture, LanguageUtils.GetSafeLocalizedString("ActionNotPossibleDueToBadCredentials"), m_AccountName));
                    }
                    else if (m_State == ServerState.NotApplicable)
                    {
                        LanguageUtils.Show(string.Format(CultureInfo.InvariantCulture, LanguageUtils.GetSafeLocalizedString("ActionNotPossibleDueToNotSupported"), m_AccountName));
                    }
                }
                // Without ShowDialog, the state is only reported; the host lookup and the messages
                // are skipped.
                badState = true;
            }
            return badState;
        }

        /// <summary>
        /// This overload always shows the dialog.
        /// </summary>
        public virtual bool CheckForBadConnectionState()
        {
            return CheckForBadConnectionState(true);
        }

        /// <summary>
        /// Registers the new item as pending for this server and routes it through this account
        /// before returning it. When the server requires secure messages ALWAYS, the item is marked
        /// secure at creation, with no audio manager passed.
        /// </summary>
        public virtual Outlook.MailItem CreateNewVoiceMessage(Outlook._Application app)
        {
            Outlook.MailItem newMsg = (Outlook.MailItem)app.CreateItem(Outlook.OlItemType.olMailItem);
            Servers.Instance.SetPendingVoiceMessage(newMsg, this);
            SetSendUsingAccount(newMsg);

            if (RequireSecureMessage == CxnRestSvcConstants.RequireSecureMessage.ALWAYS)
            {
                MarkVoiceMessageSecure(newMsg, true, null);
            }

            return newMsg;
        }

        public void SetSendUsingAccount(MailItem newMsg)
        {
            MessagePropertyUtils.SetSendUsingAccount(newMsg, AccountObject);
        }
        /// <summary>
        /// Origin type, sending account and pending registration are set before the subclass hook
        /// runs, so the hook sees a fully tagged item. If the hook cancels and hands back a
        /// different item, the new item is deleted and the returned one is shown non-modally.
        /// Otherwise the static m_forward_or_reply is set, including after a cancel that returns
        /// the same item.
        /// </summary>
        public void MessageForward(MailItem originalMsg, MailItem newMsg, ref bool cancel)
        {
            if (CheckForBadConnectionState(true))
            {
                cancel = true;
                return;
            }

            MessagePropertyUtils.SetOriginType(newMsg, MessagePropertyUtils.OriginType.Forward);

            SetSendUsingAccount(newMsg);
            Servers.Instance.SetPendingVoiceMessage(newMsg, this);

            HandleOutlook2003MessageSave(newMsg);

            MailItem retMsg = ForwardVoiceMailMessage(originalMsg, newMsg, ref cancel);
            if (cancel && (newMsg != retMsg))
            {
                newMsg.Delete();
                retMsg.Display(false);
            }
            else
            {
                m_forward_or_reply = true;
            }
        }

        /// <summary>
        /// Acts only under Outlook 2003, before the subclass hook runs. The new item is saved
        /// unless the static icon flag is set, and the forward/reply flag is set either way.
        /// </summary>
        private static void HandleOutlook2003MessageSave(MailItem newMsg)
        {
            // adding multiple validation on top of OL 2003 eventdriven mode and m_seticon (new version on which we have to set icon)
            if (OutlookInfo.Version == OutlookVersion.OK2003)
            {
                if (!m_seticon)
                {
                    newMsg.Save();
                }
                m_forward_or_reply = true;
            }
        }

        /// <summary>
        /// Follows the same sequence as MessageForward, using the Reply origin type and
        /// ReplyVoiceMailMessage.
        /// </summary>
        public void MessageReply(MailItem originalMsg, MailItem newMsg, ref bool cancel)
        {
            if (CheckForBadConnectionState(true))
            {
                cancel = true;
                return;
            }

            MessagePropertyUtils.SetOriginType(newMsg, MessagePropertyUtils.OriginType.Reply);

            SetSendUsingAccount(newMsg);
            Servers.Instance.SetPendingVoiceMessage(newMsg, this);

            HandleOutlook2003MessageSave(newMsg);

            MailItem retMsg = ReplyVoiceMailMessage(originalMsg, newMsg, ref cancel);
            if (cancel && (newMsg != retMsg))
            {
                newMsg.Delete();
                retMsg.Display(false);
            }
            else
            {
                m_forward_or_reply = true;
            }
        }

        /// <summary>
        /// Follows the same sequence as MessageForward, using the ReplyAll origin type and
        /// ReplyAllVoiceMailMessage.
        /// </summary>
        public void MessageReplyAll(MailItem originalMsg, MailItem newMsg, ref bool cancel)
        {
            if (CheckForBadConnectionState(true))
            {
                cancel = true;
                return;
            }

            MessagePropertyUtils.SetOriginType(newMsg, MessagePropertyUtils.OriginType.ReplyAll);

            SetSendUsingAccount(newMsg);
            Servers.Instance.SetPendingVoiceMessage(newMsg, this);

            HandleOutlook2003MessageSave(newMsg);

            MailItem retMsg = ReplyAllVoiceMailMessage(originalMsg, newMsg, ref cancel);
            if (cancel && (newMsg != retMsg))
            {
                newMsg.Delete();
                retMsg.Display(false);
            }
            else
            {
                m_forward_or_reply = true;
            }

        }


        /// <summary>
        /// Saves the item first so that the account lookup below sees its current sending account.
        /// If that account now belongs to another server, the user is told and sending is refused.
        /// Only then does the subclass send, and it sets the action itself.
        /// </summary>
        public void MessageSend(MailItem msg, AudioManager audioMgr, ref ServerError serverError, ref MessageAction action)
        {
            if (CheckForBadConnectionState(true))
            {
                action = MessageAction.DontSend;
                return;
            }

            msg.Save();

            // is this message going to still go out to the right account?			
            BaseServer SendingServer = Servers.Instance.GetServerBySendingAccount(msg);

            if (SendingServer != this)
            {
                // Formatted with the current thread culture, unlike the invariant culture used for
                // the connection messages.
                LanguageUtils.Show(string.Format(Thread.CurrentThread.CurrentCulture,LanguageUtils.GetSafeLocalizedString("EmailAccountHasChanged"), AccountName));
                action = MessageAction.DontSend;
                return;
            }

            // the send code here!!!
            SendVoiceMailMessage(msg, audioMgr, ref serverError, out action);
        }

        // 8.5 Secure Messaging
        public void MessageSendSecure(Dictionary<FormData, object> formDataDic, bool bForward, string origMsgId, ref ServerError serverError, ref MessageAction action)
        {
            // The connection check is the only gate here: there is no item to save and no account
            // to compare. The base hook does nothing unless a subclass overrides it.
            if (CheckForBadConnectionState(true))
            {
                action = MessageAction.DontSend;
                return;
            }

            // do not need to save the item before sending, since the item may not be created yet.

            SendSecureVoiceMailMessage(formDataDic, bForward, origMsgId, ref serverError, out action);
        }

        protected abstract void SendVoiceMailMessage(MailItem item, AudioManager audioMgr, ref ServerError serverError, out MessageAction action);

        public string AccountName
        {
            get { return m_AccountName; }
        }

        public bool SecureCommunications
        {
            get { return m_SecureCommunications; }
        }

        public bool RequireValidCertificates
        {
            get { return m_RequireValidCertficates; }
        }

        public int RecordingCodec
        {
            get { return m_RecordingCodec; }
        }

        public string Type
        {
            get { return m_Type; }
        }

        public ServerInfo ServerInfo
        {
            get { return m_serverInfo; }
        }

        public ServerState State
        {
            get { return m_State; }
        }

        public object AccountObject
        {
            get
            {
                return m_AccountObject;
            }
        }

        public AccountDataWrapper AccountData
        {
            get
            {
                return this.m_AccountData;
            }
        }

        public string VoiceMessageFileName
        {
            get { return m_VoiceMessageFileName; }

            set { m_VoiceMessageFileName = value; }
        }

        public string AudioDevicePlayback
        {
            get { return m_AudioDevicePlayback; }
            set { m_AudioDevicePlayback = value; }
        }

        public string AudioDeviceRecord
        {
            get { return m_AudioDeviceRecord; }
            set { m_AudioDeviceRecord = value; }
        }

        public string HostName
        {
            get { return m_HostName; }
            set { m_HostName = value; }
        }

        /// <summary>
        /// The registry key of this server's settings.
        /// </summary>
        public RegistryKey RegistryKey
        {
            get { return m_RegistryKey; }
        }

        /// <summary>
        /// The password is held here as plain text; Save encrypts it only when writing it to the
        /// registry.
        /// </summary>
        public string Password
        {
            set { m_Password = value; }
            get { return m_Password; }
        }

        public string PhoneNumber
        {
            set { m_PhoneNumber = value; }
            get { return m_PhoneNumber; }
        }

        public string UserName
        {
            set { m_UserName = value; }
            get { return m_UserName; }
        }

        public string SMTPAddress
        {
            get { return m_SmtpAddress; }
            set { m_SmtpAddress = value; }
        }
        // 8.5 ReplyFromDelegateInboxFeature - SIB token
        public virtual string SIBToken
        {
            get { return m_SIBToken; }
            set { m_SIBToken = value; }
        }

        public virtual string SIBServer
        {
            get { return m_SIBServer; }
            set { m_SIBServer = value; }
        }


        // 8.5 Secure Messaging
        public CxnRestSvcConstants.RequireSecureMessage RequireSecureMessage
        {
            get { return m_RequireSecureMessage; }
            set { m_RequireSecureMessage = value; }
        }

        /// <summary>
        /// The subclass's connection test. TestAccountSettings turns its result into m_State.
        /// </summary>
        protected abstract ServerError TestAccountSettingsInternal();

        /// <summary>
        /// Maps the test result to a state: None becomes Connected, Unauthorized becomes
        /// NotAuthenticated and NotApplicable stays NotApplicable. NoConnectivity, ServerNotFound
        /// and Other all become NotConnected. Any other code throws VMOException, which the catch
        /// below turns into Other with NotConnected, so callers never receive an unknown code.
        /// </summary>
        public ServerError TestAccountSettings()
        {
            ServerError retErr = ServerError.None;

            try
            {

                retErr = TestAccountSettingsInternal();

                switch (retErr)
                {
                    case ServerError.NoConnectivity:
                        m_State = ServerState.NotConnected;
                        break;
                    case ServerError.None:
                        m_State = ServerState.Connected;
                        break;
                    case ServerError.Other:
                        m_State = ServerState.NotConnected;
                        break;
                    case ServerError.ServerNotFound:
                        m_State = ServerState.NotConnected;
                        break;
                    case ServerError.Unauthorized:
                        m_State = ServerState.NotAuthenticated;
                        break;
                    case ServerError.NotApplicable:
                        m_State = ServerState.NotApplicable;
                        break;
                    default:
                        throw new VMOException(string.Format(CultureInfo.InvariantCulture, "Unknown server error [{0}] while trying to establish a connection to {1}", retErr.ToString(), m_HostName));
                }
            }
            catch (Exception ex)
            {
                // Exceptions thrown by the subclass test also land here, so a throw is reported
                // the same way as Other.
                logger.InfoException("Exception while testing account settings", ex);
                retErr = ServerError.Other;
                m_State = ServerState.NotConnected;
            }

            return retErr;
        }

        public bool ReAuthenticate
        {
            get { return m_reauthenticate; }

        }

        /// <summary>
        /// Passes true, so the registry entry is removed along with closing the key.
        /// </summary>
        public void Delete()
        {
            Delete(true);
        }

        /// <summary>
        /// The open key is closed first, since a key cannot be deleted while this instance still
        /// holds it. The subkey is removed only if a name equal to the account name exists,
        /// compared ignoring case as the registry does.
        /// </summary>
        public virtual void Delete(bool DeleteRegistry)
        {
            if (m_RegistryKey != null)
            {
                m_RegistryKey.Close();
                m_RegistryKey = null;
            }

            if (!m_TestOnly)
            {
                // CreateSubKey creates the profile's Servers key if it is missing. GetSubKeyNames
                // then returns no names, and nothing is deleted.
                using (RegistryKey rootKey = Microsoft.Win32.Registry.CurrentUser.CreateSubKey("SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Profiles\\" + Servers.Instance.ProfileName + "\\Servers"))
                {
                    try
                    {
                        string[] keynames = rootKey.GetSubKeyNames();
                        string key = keynames.FirstOrDefault(key1 => key1.Equals(AccountName, StringComparison.OrdinalIgnoreCase));
                        if (!string.IsNullOrEmpty(key))
                        {
                            // The account name was fund as a key under the accounts key
                            // so, we need to delete this key, which is the server config.
                            rootKey.DeleteSubKey(AccountName);
                            // Flush writes the deletion out right away. Both Close here and the
                            // disposal at the end of the using block act on the same key.
                            rootKey.Flush();
                            rootKey.Close();
                        }
                    }
                    catch (System.ArgumentNullException aex)
                    {
                        // Only ArgumentNullException is caught here; other registry errors, such
                        // as access denial, reach the caller.
                        logger.DebugException("RemoveServerByAccount: Argument passed to find subkey is null!!", aex);
                    }
                }
            }
        }

        /// <summary>
        /// Both API checks return false in the base class; subclasses that send through an API
        /// override them.
        /// </summary>
        public virtual bool IsMessageSentByApi(MailItem msg)
        {
            return false;
        }
        public virtual bool IsMessageToBeSentByApi(MailItem msg)
        {
            return false;
        }

        /// <summary>
        /// Opens the account's key read-only under the current profile, just to test whether it
        /// exists. Any exception, such as a security error, counts as absent, and an opened key is
        /// closed in finally.
        /// </summary>
        public bool DoesServerRegistryEntryExist()
        {
            bool bExist = false;
            RegistryKey regKey = null;

            try
            {
                string ProfileName = Servers.Instance.ProfileName;
                string profileKeyPath = "SOFTWARE\\Calranex Systems\\ViewMail for Outlook\\Profiles\\" + ProfileName + "\\" + "Servers" + @"\" + m_AccountName;
                regKey = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(profileKeyPath);

                if (regKey != null)
                {
                    bExist = true;
                }
            }
            catch (Exception ex)
            {
                logger.Info(ex.Message);
                bExist = false;
            }
            finally
            {
                if (regKey != null)
                {
                    regKey.Close();
                }
            }


            return bExist;
        }



        // fix due to defect CSCtl40242
        public virtual bool IsConnected()
        {
            return m_State == ServerState.Connected;
        }
        // fix completed for CSCtl40242

        public ServerState EstablishConnection()
        {
            // A server already Connected returns at once, without retesting or refreshing
            // settings. Otherwise the test runs, and settings are fetched only if it succeeds.
            if (m_State != ServerState.Connected)
            {
                TestAccountSettings();
                //Server connection and GetCxnSettings are different
                //User is to validate the connection before we get the settings from server
                if (m_State == ServerState.Connected)
                {
                    //Get the settings only when connection is established
                    GetSettingsFromMailServer();
                }
            }


            return m_State;
        }

        /// <summary>
        /// Credentials are required by default. When a subclass returns false,
        /// CheckForBadConnectionState tries the mailbox lookup for a new host.
        /// </summary>
        public virtual bool RequiresUsernameAndPassword()
        {
            return true;
        }

        /// <summary>
        /// Single sign-on is off in the base class for both checks.
        /// </summary>
        public virtual bool IsSSOModeOnly() { return false; }
        public virtual bool IsSSOEnable() { return false; }
        /// <summary>
        /// Decides from the server version string whether the icon flag is set. The text before
        /// "ES" is split on dots into major and minor numbers, and the text after "ES" is the ES
        /// number. For example, "10.5.2" gives major 10 and true, "9.1.1" gives minor 1 and true,
        /// "9.0.1ES3" gives ES 3 and true, and "9.0.1ES1" and "8.6.1" give false.
        /// </summary>
        public bool GetVMOIconInfo(string serverVersion)
        {
            bool bMatch = false;
            if (string.IsNullOrEmpty(serverVersion))
            {
                logger.Debug("Connecton version return from API is empty");
                return bMatch;
            }
            string[] sversion = serverVersion.Split(new string[] { "ES" }, StringSplitOptions.None);
            if (sversion.Length > 0)
            {
                string[] versionNumbers = sversion[0].Split('.');
                if (versionNumbers != null && versionNumbers.Length > 0)
                {
                    try
                    {
                        var mj = int.Parse(versionNumbers[0]);
                        // A version with no dot has no minor part, so this index throws and the
                        // catch leaves the result false. Parts that are not numbers fail int.Parse
                        // the same way.
                        var mr = int.Parse(versionNumbers[1]);

                        if (mj > 9)
                        {
                            // This function checks for the version in CUC.
                            // if the CUC version 9.1 i.e, 9.X in which SBD has to be set then this boolean value will change
                            // and updated in the Mapi version dll file
                            bMatch = true; //VMO set icon
                        }
                        else if (mj == 9 && mr > 0)
                        {
                            // This function checks for the version in CUC.
                            // if the CUC version 9.1 i.e, 9.X in which SBD has to be set then this boolean value will change
                            // and updated in the Mapi version dll file
                            bMatch = true; //VMO set icon
                        }
                        else if (mj == 9 && mr == 0)
                        {
                            // Split never yields null elements, so this test always passes. A 9.0
                            // version without "ES" has no second element, so the indexing throws,
                            // and the catch turns that into false.
                            if (sversion[1] != null)
                            {

                                int esNumber = int.Parse(sversion[1]);

                                if (esNumber >= 2)
                                {
                                    // This function checks for the version in CUC.
                                    // if the CUC version 9.1 i.e, 9.X in which SBD has to be set then this boolean value will change
                                    // and updated in the Mapi version dll file
                                    bMatch = true; //VMO set icon
                                }
                            }
                        }
                        else
                        {
                            bMatch = false; // old value (no icon)
                        }
                    }
                    catch (Exception m)
                    {
                        // Parse and index failures are logged, and the method returns false.
                        logger.ErrorException("Exception for VMO icon version ", m);

                    }
                }
            }
            return bMatch;
        }
    }
}
