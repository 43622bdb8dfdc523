/*
 * Routes outgoing voice messages through a secure send path when isSecureMessage accepts them, and
 * stamps voice-mail items in Outlook folders with a fixed icon index when folder events arrive.
 * Four handlers, two for item adds and two for item changes, each flip the shared bSeticon flag
 * and pass the item to SetIMAPIcon. SetIMAPIcon acts only while the static BaseServer.m_seticon is
 * true and BaseServer.m_forward_or_reply is false. The add handlers clear m_forward_or_reply
 * first, while the change handlers leave it as they find it. GetTrap and GetCuti hand this
 * connection to new trap objects.
 */
using System;
using VMOLibrary.TRaP;
using Microsoft.Office.Interop.Outlook;
using VMOLibrary.Audio;
using System.Runtime.InteropServices;
using NLog;
using VMOLibrary.Logger;
using OutlookApplication = Microsoft.Office.Interop.Outlook._Application;
using OutlookItems = Microsoft.Office.Interop.Outlook.Items;
using OutlookNamespace = Microsoft.Office.Interop.Outlook.NameSpace;
using OutlookMailItem = Microsoft.Office.Interop.Outlook.MailItem;
using OutlookApplicationClass = Microsoft.Office.Interop.Outlook.ApplicationClass;
using VMOLibrary.Utils;
namespace VMOLibrary.Servers
{
    class CxnIntegrated : Connection
    {

        Microsoft.Office.Interop.Outlook.Items item;
        Microsoft.Office.Interop.Outlook.Items sentitem;
        string folderOutboxEntryID;
        /// <summary>
        /// Shared by all four handlers and flipped on every event, so it alternates: false at
        /// start, true after the first event, false after the second. SetIMAPIcon reads it only
        /// when the stored icon index already matches.
        /// </summary>
        bool bSeticon = false;
        private static NLog.Logger logger = NLogger.GetLogger("CxnIntegrated");

        public CxnIntegrated(object accountobj, VMOLibrary.Utils.AccountDataWrapper account, Microsoft.Win32.RegistryKey regkey, bool bTestOnly)
            : base(accountobj, account, regkey, bTestOnly)
        {
        }

        public override TrapBase GetTrap()
        {
            return new CxnCUTRAP(this);
        }

        public override TrapBase GetCuti()
        {
            return new CnxCUTI(this);
        }

        protected override void SendVoiceMailMessage(Microsoft.Office.Interop.Outlook.MailItem item, AudioManager audioMgr, ref ServerError serverError, out MessageAction msgAction)
        {
            // The out value is set first because C# requires it to be assigned on every path;
            // either callee may then replace it.
            msgAction = MessageAction.DoNothing;

            if (isSecureMessage(item))
            {
                this.SendSecureMessage(item, audioMgr, ref serverError, out msgAction);
            }
            else
            {
                base.SendVoiceMailMessage(item, audioMgr, ref serverError, out msgAction);
            }
        }

        /// <summary>
        /// This empty override means whatever the base class does here is not run for this
        /// connection.
        /// </summary>
        protected override void SetIconForOldVoiceMessage()
        {
            //don't do anything for the integrated connection
        }

       
        private void Items_ItemAdd(Object item)
        {

            // Cleared before the icon check so SetIMAPIcon does not skip newly added items.
            BaseServer.m_forward_or_reply = false;

            if (bSeticon)
                bSeticon = false;
            else
                bSeticon = true;

            
            SetIMAPIcon(item,"inbox folder - add event");
            
            

        }
        private void SentItems_ItemAdd(Object item)
        {

            BaseServer.m_forward_or_reply = false;

            if (bSeticon)
                bSeticon = false;
            else
                bSeticon = true;
            SetIMAPIcon(item, "Sent folder - add event");




        }

        /// <summary>
        /// Unlike the add handlers, this does not clear m_forward_or_reply, so a change event that
        /// arrives while it is true leaves the icon alone.
        /// </summary>
        private void item_ItemChange(Object item)
        {
            if (bSeticon)
                bSeticon = false;
            else
                bSeticon = true;

            SetIMAPIcon(item, "Inbox folder - change event");

        }
        private void sentitem_ItemChange(Object item)
        {
            if (bSeticon)
                bSeticon = false;
            else
                bSeticon = true;

            SetIMAPIcon(item, "sentitem folder - change event");

        }

        private void SetIMAPIcon(Object item, string flder_name_event)
        {


            // All three conditions must hold: a non-mail item, a mail that IsAVoiceMail rejects,
            // or m_seticon being false leaves the item untouched.
            if (item is Microsoft.Office.Interop.Outlook.MailItem && IsAVoiceMail((Microsoft.Office.Interop.Outlook.MailItem)item) && BaseServer.m_seticon == true)
            {
                if (BaseServer.m_forward_or_reply == false)
                {
                    try
                    {

                        Microsoft.Office.Interop.Outlook.MailItem mail = item as Microsoft.Office.Interop.Outlook.MailItem;

                        try
                        {
                            if (mail is Microsoft.Office.Interop.Outlook.MailItem)
                            {
                                logger.Debug("SetIMAPIcon() used to set icon for -- " + flder_name_event);
                                logger.Debug("Subject of the voice message - " + mail.Subject);

                                Microsoft.Office.Interop.Outlook.PropertyAccessor pa = mail.PropertyAccessor;

                                // Reads the property that the log below calls PR_ICON_INDEX; a
                                // null result, or one whose text is not an integer, leaves
                                // iconIndex at 0.
                                object obj_icon = pa.GetProperty("http://schemas.microsoft.com/mapi/proptag/0x10800003");

                                int iconIndex = 0;
                                if (obj_icon != null)
                                    int.TryParse(obj_icon.ToString(), out iconIndex);

                                logger.Debug("PR_ICON_INDEX value - " + iconIndex.ToString());

                                // Between them, the first three branches rewrite the icon whenever
                                // the stored index differs from MAPI_ICON_PHONE_TO_EMAIL, whatever
                                // the read state. Each change is written to the item only by the
                                // Save that follows it.
                                if (mail.UnRead == true && iconIndex != Constants.MAPISchema.MAPI_ICON_PHONE_TO_EMAIL)
                                {
                                    logger.Debug("Icon set when mail is UnReaded and PR_ICON_INDEX values is not equal to new icon value i.e. 263");

                                    pa.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x10800003", Constants.MAPISchema.MAPI_ICON_PHONE_TO_EMAIL);

                                    mail.Save();



                                }

                                else if (mail.UnRead == false && iconIndex != Constants.MAPISchema.MAPI_ICON_PHONE_TO_EMAIL)
                                {
                                    logger.Debug("Icon set when mail is Readed and PR_ICON_INDEX values is not equal to new icon value i.e. 263");

                                    pa.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x10800003", Constants.MAPISchema.MAPI_ICON_PHONE_TO_EMAIL);

                                    mail.Save();

                                }
                                else if (iconIndex != Constants.MAPISchema.MAPI_ICON_PHONE_TO_EMAIL)
                                {
                                    logger.Debug("PR_ICON_INDEX values is not equal to new icon value i.e. 263");
                                    pa.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x10800003", Constants.MAPISchema.MAPI_ICON_PHONE_TO_EMAIL);

                                    mail.Save();

                                }
                                else if (bSeticon == true)
                                {
                                    logger.Debug("Icon is set on flag basis to handle few cases like bulk message read or unread operation ");
                                    pa.SetProperty("http://schemas.microsoft.com/mapi/proptag/0x10800003", Constants.MAPISchema.MAPI_ICON_PHONE_TO_EMAIL);

                                    mail.Save();
                                }


                            }
                        }
                        finally
                        {
                            // Runs even when a property call or Save throws, so the COM reference
                            // is released before the outer catch logs the error.
                            ComUtil.ReleaseComObject(mail);
                        }



                    }
                    catch (System.Exception ex)
                    {
                        // Exceptions are logged and swallowed, so a failure on one item does not
                        // escape the Outlook event handler.
                        logger.InfoException("Exception caught during notification handler", ex);

                    }
                }
            }








            return;

        }



    }
}
