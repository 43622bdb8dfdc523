/*
 * Specializes the base connection for a server that requires secure communications with valid
 * certificates. It plugs in the CxnCUTRAP protocol handler, uses IMAP UIDs as message identifiers,
 * takes audio from attachments and fixes the recording codec to GSM 6.10. Account testing raises
 * the reauthenticate flag only around one server verification. Forward, reply and reply-all share
 * one guard: secure voice messages are refused with a localized notice and the operation is
 * cancelled, while any other message goes through the base behaviour.
 */
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Outlook = Microsoft.Office.Interop.Outlook;
using System.ServiceModel.Security;
using NLog;

namespace VMOLibrary.Servers
{
    /// <summary>
    /// Encapsulates the connection to a message waiting indicator (MWI) server
    /// that requires secure communications.
    /// </summary>
    /// <remarks>
    /// Extends the base class Connection by overriding virtual methods for
    /// this server type.
    /// </remarks>
    internal class Connection7 : Connection
    {
        //Nlog
        static NLog.Logger logger = VMOLibrary.Logger.NLogger.GetLogger("Connection7");

        #region Initialization and Termination

        public Connection7(
            object accountobj,
            Utils.AccountDataWrapper account,
            RegistryKey regkey,
            bool bTestOnly)
            : base(accountobj, account, regkey, bTestOnly)
        {
            // Set after the base constructor has run, so these values replace whatever the base
            // assigned for this account.
            m_SecureCommunications = true;
            m_RequireValidCertficates = true;

        }

        #endregion
        #region Configuration

        public override TRaP.TrapBase GetTrap()
        {
            return new TRaP.CxnCUTRAP(this);
        }

        public override string GetTRaPMsgID(Outlook.MailItem msg)
        {
            return MAPIHelper.MAPIHelper.GetImapUid(msg);
        }

        public override bool GetAttachmentAudio(Outlook.MailItem item, Audio.AudioManager audioManager)
        {
            return GetAudioFromAttachments(item, audioManager);
        }

        public override void GetRecordingFormat()
        {
            // Ignores any stored preference: the codec is always GSM 6.10, and it is written back
            // so the registry value RecordingCodec matches what is used.
            m_RecordingCodec = (int)Audio.WaveFmt.GSM610;
            m_RegistryKey.SetValue("RecordingCodec", m_RecordingCodec);
        }

        protected override ServerError TestAccountSettingsInternal()
        {
            TRaP.CxnCUTRAP trap = new TRaP.CxnCUTRAP(this);
            // The flag is raised only for the VerifyServer call and lowered once it returns, so
            // the handler sees it just for this test.
            m_reauthenticate = true;
            ServerError e = trap.VerifyServer();
            m_reauthenticate = false;
            return e;

        }

        /// <summary>
        /// Returns no error without querying the server for the
        /// "requiresecurecos" option.
        /// </summary>
        public override ServerError RetrieveRequireSecureCosSetting()
        {
            return ServerError.None;
        }

        protected override Outlook.MailItem ForwardVoiceMailMessage(Outlook.MailItem originalMsg, Outlook.MailItem newMsg, ref bool cancel)
        {
            // A secure original cannot be forwarded. The user is notified, cancel is set and the
            // new item is returned as is, without calling the base method.
            if (isSecureMessage(originalMsg))
            {
                Utils.LanguageUtils.ShowLocalized("CannotForwardReplySecureMessage");
                cancel = true;
                return newMsg;
            }
            return base.ForwardVoiceMailMessage(originalMsg, newMsg, ref cancel);
        }

        protected override Outlook.MailItem ReplyAllVoiceMailMessage(Outlook.MailItem originalMsg, Outlook.MailItem newMsg, ref bool cancel)
        {
            // Same guard as forwarding: reply-all to a secure original is cancelled before the
            // base method runs.
            if (isSecureMessage(originalMsg))
            {
                Utils.LanguageUtils.ShowLocalized("CannotForwardReplySecureMessage");
                cancel = true;
                return newMsg;
            }
            return base.ReplyAllVoiceMailMessage(originalMsg, newMsg, ref cancel);
        }

        protected override Outlook.MailItem ReplyVoiceMailMessage(Outlook.MailItem originalMsg, Outlook.MailItem newMsg, ref bool cancel)
        {
            // Same guard again for a plain reply, using the same localized message key.
            if (isSecureMessage(originalMsg))
            {
                Utils.LanguageUtils.ShowLocalized("CannotForwardReplySecureMessage");
                cancel = true;
                return newMsg;
            }
            return base.ReplyVoiceMailMessage(originalMsg, newMsg, ref cancel);
        }

        #endregion
    }
}
