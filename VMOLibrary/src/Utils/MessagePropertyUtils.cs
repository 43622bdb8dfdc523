/*
 * Reads and writes custom MAPI named properties on Outlook mail items through MAPIHelper: a
 * force-secure flag stored as "1" or "0", the message origin type stored as its enum name, and the
 * display name of the sending account. The sending account itself is read and set by name through
 * reflection, and only on Outlook versions that pass the OutlookInfo checks. GetOriginType and
 * SetOriginType use the same three strings, so a value written by one reads back unchanged through
 * the other. Each method is static and keeps no state besides the logger.
 */
using System;
using Outlook = Microsoft.Office.Interop.Outlook;
using VMOLibrary.MAPIHelper;
using VMOLibrary.Logger;
using VMOLibrary.Constants;
using System.Globalization;
using System.Reflection;


namespace VMOLibrary.Utils
{
    public class MessagePropertyUtils
    {    
        private static NLog.Logger logger = VMOLibrary.Logger.NLogger.GetLogger("MessagePropertyUtils");

        public enum OriginType
        {
            /// <summary>
            /// Returned when the origin property is missing, empty or holds an unrecognized string;
            /// SetOriginType refuses to write it.
            /// </summary>
            Unknown = 0,
            Forward = 1,
            Reply = 2,
            ReplyAll = 3
        }
 
        public static bool GetForceSecure(Outlook.MailItem item)
        {
            string s = MAPIHelper.MAPIHelper.GetMAPINamedProp(item, "x-CalranexUnity-VMO-ForceSecure");
            // Only the exact string "1" gives true; a missing property, "0" or any other text
            // gives false.
            return s == "1" ? true : false;
        }
 
        public static OriginType GetOriginType(Outlook.MailItem item)
        {
            OriginType retType = OriginType.Unknown;
            string strType = MAPIHelper.MAPIHelper.GetMAPINamedProp(item, "X-CalranexUnity-VMO-MsgOriginType");
            // A null or empty property returns Unknown silently; only a non-empty, unrecognized
            // value is logged as an error.
            if (!String.IsNullOrEmpty(strType))
            {
                switch (strType)
                {
                    case "Forward":
                        retType = OriginType.Forward;
                        break;

                    case "Reply":
                        retType = OriginType.Reply;
                        break;

                    case "ReplyAll":
                        retType = OriginType.ReplyAll;
                        break;

                    default:
                        logger.Error(String.Format("Unknown origin type [{0}] in message; assuming unknown", strType));
                        break;
                }                
            }

            return retType;        
        }
 
        public static void SetForceSecure(Outlook.MailItem item, bool ForceSecure)
        {
            MAPIHelper.MAPIHelper.SetMAPINamedProp(item, "x-CalranexUnity-VMO-ForceSecure", (ForceSecure ? "1" : "0"));            
        }

        public static void SetOriginType(Outlook.MailItem item, OriginType origin)
        {
            string strType = "";
            switch (origin)
            {
                case OriginType.Forward:
                    strType = "Forward";
                    break;
                
                case OriginType.Reply:
                    strType = "Reply";
                    break;

                case OriginType.ReplyAll:
                    strType = "ReplyAll";
                    break;

                // Unknown and any undefined enum value throw here, before anything is written, so
                // the stored property only ever holds one of the three names.
                default:
                    string msg = String.Format("Unknown origin type: {0}", origin.ToString());
                    logger.Error(msg);
                    throw new System.Exception(msg);
            }
            MAPIHelper.MAPIHelper.SetMAPINamedProp(item, "X-CalranexUnity-VMO-MsgOriginType", strType);
        }

        //For MailItem pass the object as parameter "SendingAccountObject" which can be retrieved from OutlookForm.SendingAccount.
        public static void SetSendUsingAccount(Outlook.MailItem newMsg, object SendingAccountObject)
        {
            try {
                // Sent messages and Outlook versions below the 2007 level are skipped without
                // error, leaving the account unchanged.
                if (!newMsg.Sent && OutlookInfo.GreaterThanOrEqual(OutlookVersion.OK2007))
                {
                    object[] parmObjects = new object[1];
                    parmObjects[0] = SendingAccountObject;

                    try
                    {
                        // SendUsingAccount is set by name at run time rather than through a
                        // compiled property access.
                        newMsg.GetType().InvokeMember("SendUsingAccount",
                            BindingFlags.SetProperty, null, newMsg,
                            parmObjects, CultureInfo.InvariantCulture);
                    }
                    catch (System.Exception e)
                    {
                        logger.ErrorException("SetSendUsingAccount failed to set SendUsingAccount property.", e);
                        // A rethrown COMException is caught by the outer handler and only logged
                        // at info level; any other exception type reaches the caller.
                        throw;
                    }
                }
            }
            catch (System.Runtime.InteropServices.COMException e)
            {
                logger.Info("Exception while fetching SetSendUsingAccount : " + e);
            }
        }

        public static void SaveSendingEmailAccountNameToHeader(Outlook.MailItem newMsg)
        {
            string acname = GetSendUsingAccountDisplayName(newMsg);
            // When no account name is found, nothing is written, so any value saved earlier stays
            // on the message.
            if (!String.IsNullOrEmpty(acname))
            {
                VMOLibrary.MAPIHelper.MAPIHelper.SetMAPINamedProp(newMsg, "X-CalranexUnity-VMO-Send-Email-Account", acname);
            }           
        }

        public static string GetSavedSendingEmailAccountNameFromHeader(Outlook.MailItem msg)
        {
            return MAPIHelper.MAPIHelper.GetMAPINamedProp(msg, "X-CalranexUnity-VMO-Send-Email-Account");           
        }

        public static string GetSendUsingAccountDisplayName(Outlook.MailItem msg)
        {
            string displayName = "";
            // Outlook 2003 and older skip the lookup and get the empty string.
            if (OutlookInfo.GreaterThan(OutlookVersion.OK2003))
            {
                // Any exception in the lookup or the default-account fallback is swallowed, and
                // the empty string (or a name already assigned) is returned.
                try
                {
                    object acc = msg.GetType().InvokeMember("SendUsingAccount",
                        BindingFlags.GetProperty , null, msg,
                        null, CultureInfo.InvariantCulture);
                    if (acc != null)
                    {
                        displayName = (string)acc.GetType().InvokeMember("DisplayName",
                                     BindingFlags.GetProperty, null, acc,
                                     null, CultureInfo.InvariantCulture);
                    }
                    else
                    {
                        // With no account set on the message, the default Outlook account's
                        // display name is used instead.
                        AccountInfo defAccount = AccountUtil.GetDefaultOutlookAccount();
                        if (defAccount != null)
                        {
                            displayName = defAccount.DisplayName;
                        }
                    }
                }
                catch
                {
                }
            }  
            return displayName; 
        }
    }
}
