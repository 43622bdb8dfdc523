using System;
using System.Text.RegularExpressions;
using System.Globalization;
using System.Linq;
using System.Runtime.InteropServices;
using VMOLibrary.Constants;
using VMOLibrary.Logger;
using VMOLibrary.Servers;
using Outlook = Microsoft.Office.Interop.Outlook;

namespace VMOLibrary.MAPIHelper
{
    /// <summary>
    /// Static helpers that read and write MAPI properties on Outlook items, either through the
    /// Outlook object model's PropertyAccessor or through native MAPI calls on the item's
    /// MAPIOBJECT.
    /// </summary>
    public static class MAPIHelper
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("MAPIHelper");
       
        private static bool HandleError = false;
        private static bool MAPIInitError = false;

        #region DLLImports
        /// <summary>
        /// Fills *pUID with the IMAP UID of the message behind pIMessage and returns 0 on success.
        /// The caller owns pIMessage and must keep it alive for the whole call.
        /// </summary>
        [DllImport("VmoLib.dll", SetLastError = true, CharSet = CharSet.Unicode, EntryPoint = "CrackImapUID")]
        public static extern unsafe int CrackImapUID(IntPtr pIMessage, Int64* pUID);
        #endregion DLLImports

        #region Constants

        /// <summary>
        /// The DASL tag ends in 001E, which is PT_STRING8, so the headers come back as a string.
        /// </summary>
        public const string PR_TRANSPORT_MESSAGE_HEADERS = "http://schemas.microsoft.com/mapi/proptag/0x007D001E";

        /// <summary>
        /// Constant variable represents the property value PR_SEND_RICH_INFO.
        /// indicates whether the sender sent rich information;
        /// this property is TRUE (0x01) if the MAPI recipient information includes the sender's X.400 address and the sender's Exchange Server distinguished name.
        /// If the property is FALSE (0x00) and an Exchange server computes the property value for the recipient, the Exchange server sets the property value to the correct value. 
        /// </summary>
        public const string PR_SEND_RICH_INFO = "http://schemas.microsoft.com/mapi/proptag/0x3A40000B";
        public const string PR_SMTP_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x39FE001E";
        public const string PR_SENDER_EMAIL_ADDRESS = "http://schemas.microsoft.com/mapi/proptag/0x0C1F001E";
        public const string PR_EXCHANGE_MDBPROVIDER = "http://schemas.microsoft.com/mapi/proptag/0x34140102";
        public const string PR_EXCHANGE_ENTRYID = "http://schemas.microsoft.com/mapi/proptag/0x0FFF0102";
        public const string PR_SENT_REPRESENTING_ENTRYID = "http://schemas.microsoft.com/mapi/proptag/0x00410102";

        /// <summary>
        /// Passed to IMAPIProp.GetProps so that string values come back as Unicode, not ANSI.
        /// </summary>
        private const uint MAPI_UNICODE = 0x80000000;

        #endregion Constants


        /// <summary>
        /// This text is shown to the user when PhoneNumberPatternMatching rejects an input.
        /// </summary>
        public static string InvalidExtensionMessage = "A directory URI is in the username@host format, where the host can be an IPv4 address or fully qualified domain name." +
           "The username portion of a directory URI can be a maximum of 47 characters and the full URI a maximum of 254 characters." +
           "Valid Phone Number include  numbers, the + prefix is optional. Some phone numbers may not be allowed." +
           "If you experience problems, contact your Calranex Unity Connection administrator";


        /// <summary>
        /// An E-mail Address with a number in the username portion (before the @ symbol) of the address may not follow the usual patterns for e-mail addresses because Calranex Unified MeetingPlace uses it as a "Directory URI." The directory URI patterns is described following.
        /// Dialable Number Patterns
        /// Calranex Unified MeetingPlace uses the @ symbol to identify and match patterns. Wildcards can be specified with the Calranex Unified MeetingPlace pattern match language.
        /// Any character within a pattern can be an ASCII character or Unicode character in the range U+0080 to U+FFFF.
        /// </summary>
        public static string Pattern = @"^([0-9#+*,]*|(([!@#$%^&*()+=`~|\\{}\[\];:'""<>,./?A-Za-z0-9 _-])|(%[2-7][0-9A-F])){1,47}@([a-zA-Z0-9](-*[a-zA-Z0-9])*\.?|[a-zA-Z0-9](-*[a-zA-Z0-9])*(\.[a-zA-Z0-9](-*[a-zA-Z0-9])*)" +
       @"*\.[a-zA-Z](-*[a-zA-Z0-9])*\.?|(([1-9]?[0-9]|1[0-9]{2,2}|2[0-4][0-9]|25[0-5])(\.([1-9]?[0-9]|1[0-9]{2,2}|2[0-4][0-9]|25[0-5])){3})))$";

        /// <summary>
        /// Returns true for null or empty input, so an empty field always passes validation.
        /// Callers that require a value must check for it themselves.
        /// </summary>
        public static bool PhoneNumberPatternMatching(string PhoneNumber)
        {
            if (string.IsNullOrEmpty(PhoneNumber))
            {
                return true;
            }

            Match phonematch = Regex.Match(PhoneNumber, Pattern);
            if (phonematch.Success)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Function returns value of Property "http://schemas.microsoft.com/mapi/proptag/0x3A40000B".
        /// Property - PrSendRichInfo
        /// Indicates whether the sender sent rich information; this property is TRUE (0x1) if the MAPI recipient information includes the sender's X.400 address and the sender's Exchange Server distinguished name.
        /// If this property is FALSE (0x0) and an Exchange server computes the property value for the recipient, the Exchange server sets the property value to the correct value. 
        /// </summary>
       /// <param name="recipient">Recipient for whom the property is to be fetched</param>
        /// <returns>true - rich information gets sent</returns>
        public static bool IsSendRichInfo(Outlook.Recipient recipient)
        {
            // On Outlook versions older than 2007, the method returns false without reading the
            // property. The unboxing cast throws if the property is missing or is not a Boolean.
            if (recipient == null)
            {
                throw new ArgumentNullException();
            }
            bool result = false;

            if (OutlookInfo.GreaterThanOrEqual(OutlookVersion.OK2007))
            {
                logger.Debug("Property - IsSendRichInfo ,OLK_version - 2007/10, OOM");
                result = (bool)recipient.PropertyAccessor.GetProperty(PR_SEND_RICH_INFO);
            }
            return result;
        }

        /// <summary>
        /// Function returns the SMTP address of the sender of the mail item.
        /// </summary>
        public static string GetSenderSMTPAddress(Outlook.MailItem item)
        {
            // Returns null on Outlook versions older than 2007, when the Exchange address entry
            // cannot be resolved, and when an AccessViolationException is caught. COM exceptions
            // from the property calls are not caught, so they reach the caller.
            if (item == null)
            {
                throw new ArgumentNullException();
            }

            if (OutlookInfo.GreaterThanOrEqual(OutlookVersion.OK2007))
            {
                logger.Debug("Property - GetSenderSMTPAddress ,OLK_version - 2007/10, OOM");

                Outlook.MailItem mailItem = item;

                // It seems that "http://schemas.microsoft.com/mapi/proptag/0x0FFF0102" (PR_EXCHANGE_ENTRYID) is no longer set on OL client for UM cases.
                // Workaround is to make use of "http://schemas.microsoft.com/mapi/proptag/0x00410102" (PR_SENT_REPRESENTING_ENTRYID) value. It is set to the
                // Original (outlook / exchange) sender always.
                // Hence process the AddressEntry to get the Exchange account's PrimarySmtpAddress
                // Steps:
                // Extract the value from the property http://schemas.microsoft.com/mapi/proptag/0x00410102 (PR_SENT_REPRESENTING_ENTRYID),
                //     General Description: The entry identifier for the sentrepresenting user.
                //     Property type: PT_BINARY
                //     Remarks: This property is generally required when submitting or sending a message.
                //              If this property is not set and if the PidTagSentRepresentingEmailAddress property is set, fail the call with
                //              MAPI_E_NOT_FOUND. When the Microsoft Exchange messaging system reports recipients for messages that are sent by
                //              a delegate, the PidTagSentRepresentingEntryId property contains an address item entry identifier.
                //              This property is shallow copied on all copy operations. This property will be computed as part of the
                //              ConveyMessage event hook if not available from the client.
                // If the message was sent by a delegate, PidTagSentRepresentingEntryId shall contain the address item entry
                // identifier of the principal, and PidTagSentRepresentingEmailAddress might contain the same address item SMTP
                // address as the one returned by the PidTagSenderEmailAddress property, or it might contain the SMTP address
                // of the principal if the address can be obtained by using the Address Book provider.
                // 
                // Get the Address entry for the sender
                try
                {
                    logger.Debug("email type of sender", mailItem.SenderEmailType);
                    // "EX" marks an Exchange sender, whose SenderEmailAddress is not an SMTP
                    // address, so the address has to be resolved through the address book. Every
                    // other sender type returns SenderEmailAddress as it is.
                    if (mailItem.SenderEmailType == "EX")
                    {
                        Outlook.AddressEntry addEntry = null;
                        // MailItem.Sender is only used on Outlook 2010 and later. On 2007 the
                        // sender is resolved from PR_SENT_REPRESENTING_ENTRYID through the MAPI
                        // namespace instead.
                        if (OutlookInfo.GreaterThanOrEqual(OutlookVersion.OK2010))
                        {
                            logger.Debug("email type of sender should be exchange", mailItem.SenderEmailAddress);
                            addEntry = mailItem.Sender;
                        }
                        else
                        {
                            logger.Debug("OLK2007 and mail.senderEmailType  is EX");
                            // GetAddressEntryFromID expects the entry ID as a hex string, so the
                            // PT_BINARY value is converted with BinaryToString first.
                            string entryID = mailItem.PropertyAccessor.BinaryToString(mailItem.PropertyAccessor.GetProperty(VMOLibrary.MAPIHelper.MAPIHelper.PR_SENT_REPRESENTING_ENTRYID));
                            Outlook.Application appln = Servers.Servers.Instance.OutlookApplication as Outlook.Application;
                            Outlook.NameSpace ns = appln.GetNamespace("MAPI");
                            addEntry = ns.GetAddressEntryFromID(entryID);
                        }
                        if (addEntry != null)
                        {
                            logger.Debug("AddressEntryUserType is", addEntry.AddressEntryUserType);
                            // Only local and remote Exchange users expose an ExchangeUser with a
                            // PrimarySmtpAddress. Every other entry type falls back to reading
                            // PR_SENDER_EMAIL_ADDRESS from the entry itself.
                            if (addEntry.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeUserAddressEntry
                                || addEntry.AddressEntryUserType == Microsoft.Office.Interop.Outlook.OlAddressEntryUserType.olExchangeRemoteUserAddressEntry)
                            {
                                // This calls GetExchangeUser a second time only for logging. The
                                // value that is returned comes from the call on the next line.
                                logger.Debug("exchangeuser using oom is", addEntry.GetExchangeUser());
                                Outlook.ExchangeUser exchangeUser = addEntry.GetExchangeUser();
                                if(exchangeUser!=null)
                                {
                                    logger.Debug("Primary smtp address of exchange is", exchangeUser.PrimarySmtpAddress);
                                    return exchangeUser.PrimarySmtpAddress;
                                }
                                else
                                {
                                    logger.Info("primarysmtp address is null");
                                    return null;
                                }
                               
                                
                            }
                            else
                            {
                                logger.Info("get the property using propertyaccessor");
                                // The "as string" cast yields null when the property is not a
                                // string.
                                return addEntry.PropertyAccessor.GetProperty(VMOLibrary.MAPIHelper.MAPIHelper.PR_SENDER_EMAIL_ADDRESS) as string;
                            }
                        }
                        else
                        {
                            return null;
                        }
                    }
                    else
                    {
                        logger.Info("senderemailtype is  smtp");
                        logger.Debug("smtp address is", mailItem.SenderEmailAddress);
                        return mailItem.SenderEmailAddress;
                    }
                }
                catch (AccessViolationException ex)
                {
                    // The logger receives the inner exception, not the caught exception itself.
                    logger.ErrorException("error while fetching exchange smtp address", ex.InnerException);
                    return null;
                }

            }
            return null;
        }

        /// <summary>
        /// Function returns value of Property "http://schemas.microsoft.com/mapi/proptag/0x39FE001E" i.e. PrSmtpAddress.
        /// </summary>
        public static string GetSMTPAddressForRecipient(Outlook.Recipient recipient)
        {
            // Returns string.Empty on Outlook versions older than 2007. ToString() throws if
            // GetProperty returns null.
            if (recipient == null)
            {
                throw new ArgumentNullException();
            }
            string result = string.Empty;

            if (OutlookInfo.GreaterThanOrEqual(OutlookVersion.OK2007))
            {
                logger.Debug("Property - GetSMTPAddressForRecipient ,OLK_version - 2007/10, OOM");
                result = (recipient.PropertyAccessor.GetProperty(PR_SMTP_ADDRESS)).ToString();
            }
            return result;
        }

        /// <summary>
        /// Function returns value of Property "http://schemas.microsoft.com/mapi/proptag/0x007D001E".
        /// Property - PrMessageHeaders (0x007D001E)
        /// Contains Internet message header properties that are defined in RFC 2822.
        /// </summary>
        public static string GetTransportMessageHeaders(Outlook.MailItem item)
        {
            // Any failure while reading the headers is logged and swallowed. On versions older
            // than 2007 or after an error, the result is string.Empty. It can be null if the
            // property value is not a string.
            if (item == null)
            {
                throw new ArgumentNullException();
            }
            string result = string.Empty;

            if (OutlookInfo.GreaterThanOrEqual(OutlookVersion.OK2007))
            {
                logger.Debug("Property - GetTransportMessageHeaders ,OLK_version - 2007/10, OOM");

                try
                {
                    result = (String)(item.PropertyAccessor.GetProperty(PR_TRANSPORT_MESSAGE_HEADERS));
                }

                catch (Exception ex)
                {
                    logger.ErrorException("Exception while fetching transport header", ex);
                }
            }
            return result;
        }

        /// <summary>
        ///  Remove the VMO form from the client machine
        /// </summary>
        public static int RemoveVMOForm(string profileName)
        {
            // Returns 0 when the native call throws, including when profileName is null, because
            // ToCharArray then throws inside the try block.
            int result = 0;
            try
            {
                result = NativeMethods._RemoveVMOForm(profileName.ToCharArray());
            }
            catch (Exception e)
            {
                logger.ErrorException("Exception while removing the old VMO Form", e);

            }
            return result;
        }

        /// <summary>
        /// Returns an empty string when CrackImapUID reports a nonzero status. Otherwise it returns
        /// the UID as culture-invariant decimal text, for example "4711".
        /// </summary>
        public static unsafe string GetImapUid(Outlook.MailItem msg)
        {
            string response = "";
            Int64 uid = 0;
            // uid is a local variable on the stack, so the pointer stays valid for the whole
            // synchronous native call without pinning.
            Int64* pUID = &uid;
            // pIMessage cannot be null.
            IntPtr pIMessage = Marshal.GetIUnknownForObject(((Microsoft.Office.Interop.Outlook._MailItem)msg).MAPIOBJECT);
            try
            {
                // A status of 0 means success, and only then has uid been written.
                if (CrackImapUID(pIMessage, pUID) == 0) // Success
                {
                    response = uid.ToString(CultureInfo.InvariantCulture);
                }
            }
            finally
            {
                Marshal.Release(pIMessage);
            }
            return response;
        }

        /// <summary>
        /// Set property in Unicode format.
        /// </summary>
        /// <param name="mailitem">item</param>
        /// <param name="aPropName">property name</param>
        /// <param name="aPropValue">property value</param>
        public static void SetMAPINamedProp(Outlook.MailItem mailitem, string aPropName, string aPropValue)
        {
            try
            {
                {
                    IntPtr pIMessage;
                    // MAPIOBJECT is the underlying IMessage. Its IUnknown pointer is what the
                    // native setter works on.
                    object oMapi = ((Microsoft.Office.Interop.Outlook._MailItem)mailitem).MAPIOBJECT;
                    // pIMessage cannot be null.
                    pIMessage = Marshal.GetIUnknownForObject(oMapi);
                    try
                    {
                        // A nonzero MAPI status is only logged, and exceptions are logged at Info
                        // level, so the caller cannot tell whether the write succeeded.
                        int result = NativeMethods._SetMAPINamedProperty(pIMessage, aPropName, aPropValue);
                        if (result != (int)MAPI.MapiStatusCode.MAPI_E_SUCCESS)
                        {
                            logger.Debug("MAPI error encountered while doing a low-level SET on {0}: {1}", aPropName, result);
                        }
                    }
                    finally
                    {
                        Marshal.Release(pIMessage);
                    }
                }
            }
            catch (Exception e)
            {
                logger.InfoException("Exception while setting MAPI property: {0}", aPropName, e);
            }
        }

        /// <summary>
        /// Set a long property by its ID.
        /// </summary>
        /// <param name="itemObj">MAPI object</param>
        /// <param name="ID">property ID</param>
        /// <param name="Value">property value</param>
        public static void SetMAPIIDPropLong(object itemObj, Int32 ID, Int32 Value)
        {
            try
            {
                {
                    IntPtr pIMessage;
                    object oMapi = itemObj;
                    // pIMessage cannot be null.
                    pIMessage = Marshal.GetIUnknownForObject(oMapi);
                    try
                    {
                        // As with the named setter, failures are logged and never reported to the
                        // caller.
                        int result = NativeMethods._SetMAPIIDPropertyLong(pIMessage, ID, Value);
                        if (result != (int)MAPI.MapiStatusCode.MAPI_E_SUCCESS)
                        {
                            logger.Debug("MAPI error encountered while doing a low-level SET on 0x{0:X8}: 0x{1:X8}", ID, result);
                        }
                    }
                    finally
                    {
                        Marshal.Release(pIMessage);
                    }
                }
            }
            catch (Exception e)
            {
                logger.InfoException("Exception while setting MAPI property: 0x{0:X8}", ID, e);
            }
        }


        /// <summary>
        /// Get property value in Unicode format.
        /// </summary>
        /// <param name="mailitem">item</param>
        /// <param name="aPropName">property name</param>
        /// <returns>result</returns>
        public static string GetMAPINamedProp(Outlook.MailItem mailitem, string aPropName)
        {
            logger.Debug("Extended MAPI used for Property - " + aPropName + " OLK_version - " + OutlookInfo.Version);
            return GetMAPINamedPropusingExtendedMAPI(mailitem, aPropName);
        }

        /// <summary>
        /// alternate method, which uses a wrapper dll extendedmapi to get the property value on 64 bit
        /// </summary>
        public static string GetMAPINamedPropusingExtendedMAPI(Outlook.MailItem mailitem, string aPropName)
        {
            
            {
                try
                {
                    IntPtr pIMessage;
                    object oMapi = ((Microsoft.Office.Interop.Outlook._MailItem)mailitem).MAPIOBJECT;
                    // Note: pIMessage should not be null.    
                    pIMessage = Marshal.GetIUnknownForObject(oMapi);
                    try
                    {
                        // The first call uses a 1024-character buffer. If the native call reports
                        // a larger sizeRequired, the buffer is grown and the call is repeated. For
                        // example, sizeRequired 1500 grows the capacity to at least 1510.
                        System.Text.StringBuilder propValueString = new System.Text.StringBuilder(1024);
                        int sizeRequired = 0;
                        int result = NativeMethods._GetMAPINamedProperty(pIMessage, aPropName, propValueString, 1024, out sizeRequired);

                        // MAPI_E_BUFFER_TOO_SMALL if string is larger than 1024 characters
                        if (result == (int)MAPI.MapiStatusCode.MAPI_E_BUFFER_TOO_SMALL && sizeRequired > propValueString.Capacity)
                        {
                            propValueString.EnsureCapacity(sizeRequired + 10); //Add 10 to be sure.
                            result = NativeMethods._GetMAPINamedProperty(pIMessage, aPropName, propValueString, propValueString.Capacity, out sizeRequired);
                        }

                        if (result != (int)MAPI.MapiStatusCode.MAPI_E_SUCCESS)
                        {
                            logger.Debug("MAPI error encountered while doing a low-level GET on {0}: 0x{1:X8}", aPropName, result);
                        }

                        // The buffer is returned even after a failed call, so a failure usually
                        // shows up as an empty string rather than an exception.
                        return propValueString.ToString();
                    }
                    finally
                    {
                        Marshal.Release(pIMessage);
                    }
                }

                catch (Exception e)
                {
                    logger.InfoException("Exception while getting MAPI property: {0}", aPropName, e);
                    // Any exception, including one from GetIUnknownForObject, yields "".
                    return "";
                }
            }
        }

        /// <summary>
        /// Gets the SSO User Info. 
        /// Calls SSO API to determines the length of the buffer required to hold the return data.
        /// Returns the success result if the required buffer size is accepeted.
        /// Else, the API returns MAPI_E_BUFFER_TOO_SMALL and calls API again with correct buffer size
        /// </summary>
        /// <param name="MailboxDn">Mailbox Dn</param>
        /// <param name="PropName"> UCxN data named Property Name</param>
        /// <returns> value of the property</returns>
        public static string GetUCxNDataNamedProp(string MailboxDn, string PropName)
        {
            
            
                try
                {
                    logger.Info("Entry GetUCxNDataNamedProp");
                    //Input Parameters
                    logger.Debug("MailBoxDn for Profile from JaneDoe and property name - " + MailboxDn + " - " + PropName);
                    System.Text.StringBuilder propValueString = new System.Text.StringBuilder(1024);
                    int sizeRequired = 0;
                    int result;
                    
                    // The native SSO lookup is keyed by the current profile name, not by
                    // MailboxDn. MailboxDn is only logged.
                    string profileName = VMOLibrary.Servers.Servers.Instance.ProfileName;
                    result = NativeMethods._GetUCxNDataNamedPropertyForSSO(profileName, PropName, propValueString, 1024, out sizeRequired);
                    logger.Debug("GetUCxNDataNamedProp _GetUCxNDataNamedPropertyForSSO");

                    // This uses the same grow-and-retry scheme as
                    // GetMAPINamedPropusingExtendedMAPI: 1024 characters first, then sizeRequired
                    // + 10 if that is more.
                    if (result == (int)MAPI.MapiStatusCode.MAPI_E_BUFFER_TOO_SMALL && sizeRequired > propValueString.Capacity)
                    {
                        propValueString.EnsureCapacity(sizeRequired + 10); //Add 10 to be sure.
                        result = NativeMethods._GetUCxNDataNamedPropertyForSSO(profileName, PropName, propValueString, propValueString.Capacity, out sizeRequired);
                        logger.Debug("GetUCxNDataNamedProp _GetUCxNDataNamedPropertyForSSO to ensure capacity");
                    }

                    if (result != (int)MAPI.MapiStatusCode.MAPI_E_SUCCESS)
                    {
                        logger.Debug("MAPI error encountered while doing a low-level GET on {0}: 0x{1:X8}", PropName, result);
                    }
                    
                    logger.Info("Exit GetUCxNDataNamedProp");
                    // The buffer contents are returned even when the status was a failure.
                    return propValueString.ToString();
                }
                
                catch (Exception e)
                {
                    logger.InfoException("Exception while getting MAPI property : {0}", PropName, e);
                }
                // This point is only reached after an exception, so the method returns "".
                logger.Info("Exit GetUCxNDataNamedProp");
                return "";            
        }


        /// <summary>
        /// Get a long property value by its ID.
        /// </summary>
        /// <param name="itemObj">MAPI object</param>
        /// <param name="ID">property ID</param>
        /// <returns>result</returns>
        public static int GetMAPIIDPropLong(object itemObj, int ID)
        {
            {
                try
                {
                    IntPtr pIMessage;
                    object oMapi = itemObj;
                    // pIMessage cannot be null.
                    pIMessage = Marshal.GetIUnknownForObject(oMapi);
                    try
                    {
                        int PropValue;
                        int result;
                        result = NativeMethods._GetMAPIIDPropertyLong(pIMessage, ID, out PropValue);
                        if (result != (int)MAPI.MapiStatusCode.MAPI_E_SUCCESS)
                        {
                            logger.Debug("MAPI error encountered while doing a low-level GET on property ID 0x{0:X8}: 0x{1:X8}", ID, result);
                            // A failed read returns 0, which cannot be told apart from a stored
                            // value of 0.
                            PropValue = 0;
                        }

                        return PropValue;
                    }
                    finally
                    {
                        Marshal.Release(pIMessage);
                    }
                }
                catch (Exception e)
                {
                    logger.InfoException("Exception while getting MAPI property: 0x{0:X8}", ID, e);
                    return 0;
                }
            }
        }


        /// <summary>
        /// Removes MAPI property based on name.
        /// </summary>
        /// <param name="aPropName">Property name</param>
        public static void RemoveMAPINamedProp(object itemObj, string aPropName)
        {
            {
                try
                {
                    IntPtr pIMessage;
                    object oMapi = itemObj;

                    // pIMessage cannot be null.
                    pIMessage = Marshal.GetIUnknownForObject(oMapi);
                    try
                    {
                        int result = NativeMethods._RemoveMAPINamedProperty(pIMessage, aPropName);

                        if (result != (int)MAPI.MapiStatusCode.MAPI_E_SUCCESS)
                        {
                            logger.Debug("MAPI error encountered while doing a low-level REMOVE on {0}: 0x{1:X8}", aPropName, result);
                        }
                    }
                    finally
                    {
                        Marshal.Release(pIMessage);
                    }
                }
                catch (Exception e)
                {
                    logger.InfoException("Exception while removing MAPI property: {0}", aPropName, e);
                }
            }
        }

        /// <summary>
        /// Returns value of MAPI property
        /// </summary>
        /// <param name="aPropId">Property ID</param>        
        /// <returns> Returns value of the MAPI property</returns>
        /// <remarks> On Exchange 2013 the below MAPI properties are returning invalid string values with the OOM function which is causing the VMO IMAP crashes with the invalid argument.
        /// “http://schemas.microsoft.com/mapi/string/{00020386-0000-0000-C000-000000000046}/X-CalranexMessagingNotification”
        /// “MessageExtNumDigits";"MessageExtendedForwarding";"UMFolders"
        /// “http://schemas.microsoft.com/mapi/string/{FFF40746-FEA2-4285-BAFD-FC75259BE7F3}/MipLabel”
        /// So we are making use of SMTPProp property to retrieve the correct property values and returning the same.
        /// These environment dependencies are handled incrementally based on the various exchange environments testing that is happening on VMO Integration starting from 2013 onwards
        /// </remarks>
        public static string GetCommonIDProperty(object itemObj, long aPropId)
        {
            // itemObj must implement IMAPIProp, for example a MailItem's MAPIOBJECT. For any other
            // object, the method returns String.Empty without making a MAPI call.
            IMAPIProp mail = itemObj as IMAPIProp;
            String propValue = String.Empty;

            if (mail != null)
            {
                IntPtr guid = IntPtr.Zero;
                IntPtr propTag = IntPtr.Zero;
                IntPtr namePtr = IntPtr.Zero;
                IntPtr propArray = IntPtr.Zero;
                MAPICOMMONID nameIds = new MAPICOMMONID();
                try
                {
                    // This is PSETID_Common. The property is addressed as a numeric named property
                    // (MNID_ID) in this set, with aPropId as its ID.
                    Guid guidMAPICommon = new Guid(MAPISchema.MAPI_PSETID_COMMON_GUID);
                    namePtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MAPICOMMONID)));
                    guid = Marshal.AllocHGlobal(Marshal.SizeOf(guidMAPICommon));

                    Marshal.StructureToPtr(guidMAPICommon, guid, false);

                    nameIds.lpguid = guid;
                    nameIds.ulKind = (uint)NameIDKind.MNID_ID;
                    nameIds.lId = aPropId;

                    Marshal.StructureToPtr(nameIds, namePtr, false);

                    // Get the property tag for the property
                    if (mail.GetIDsFromNames(1, ref namePtr, (uint)CreateMapiPropEnum.MAPI_CREATE, out propArray) == (int)MapiStatusCode.MAPI_E_SUCCESS)
                    {
                        // The returned SPropTagArray starts with its count. Exactly one tag is
                        // expected because exactly one name was requested.
                        int cValues = Marshal.ReadInt32(propArray);
                        if (cValues == 1)
                        {
                            uint valCounter = 0;
                            //Call the IMAPI.GetProps with the flag 0x80000000 and gets back the property value. 
                            if (mail.GetProps(propArray, MAPI_UNICODE,
                                                                     out valCounter, out propTag) == (int)MapiStatusCode.MAPI_E_SUCCESS)
                            {
                                // Verify that the call succeeded and returned at least one property
                                if (valCounter == 1)
                                {
                                    // Obtain the property tag. The type is in the low-order word of the
                                    // property tag. Sanity checks.
                                    int propType = (int)((uint)Marshal.ReadInt32(propTag) & 0xFFFFu);
                                    if (propType == (int)MapiPropertyTypeEnum.PT_ERROR)
                                    {
                                        logger.Info("GetCommonIDProperty Marshal.ReadInt32 returns MAPI.PT_ERROR.");
                                    }
                                    else
                                    {
                                        // Obtain the property value from the ulValue member
                                        IntPtr strptr = Marshal.ReadIntPtr(propTag, 8);
                                        // GetProps was asked for MAPI_UNICODE, so the string is UTF-16.
                                        propValue = Marshal.PtrToStringUni(strptr);
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // propTag and propArray were allocated by MAPI and must be freed with
                    // MAPIFreeBuffer. The guid and name buffers came from AllocHGlobal.
                    if (propTag != IntPtr.Zero)
                    {
                        MAPI.MAPIFreeBuffer(propTag);
                    }
                    if (propArray != IntPtr.Zero)
                    {
                        MAPI.MAPIFreeBuffer(propArray);
                    }
                    if (guid != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(guid);
                    }
                    if (namePtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(namePtr);
                    }
                }
            }
            return propValue;
        }

        /// <summary>
        /// Sets the value of property as string.
        /// </summary>
        /// <param name="aPropID">Property ID</param>        
        /// <returns> void - sets the value of property as string</returns>
        //We have to create few natives functions for  mapi properties.Using the below call to set properties because we are not able to find 
        //appropriate api which can save the changes by getting the object as parameter
        public static void SetCommonIDProp(object itemObj, long aPropID, string aPropValue)
        {
            // Writes aPropValue as a PT_STRING8 (ANSI) value of the PSETID_Common numeric named
            // property aPropID. The method does nothing when itemObj is not an IMAPIProp, and it
            // does not save the item.
            IMAPIProp mail = itemObj as IMAPIProp;
            if (mail != null)
            {
                IntPtr guid = IntPtr.Zero;
                IntPtr lpptrString = IntPtr.Zero;
                IntPtr problems = IntPtr.Zero;
                IntPtr lpptrProperty = IntPtr.Zero;
                IntPtr namedIdsPtr = IntPtr.Zero;
                IntPtr propArray = IntPtr.Zero;
                SPropValue prop = new SPropValue();
                MAPICOMMONID nameIds = new MAPICOMMONID();
                try
                {
                    Guid guidMAPICommon = new Guid(MAPISchema.MAPI_PSETID_COMMON_GUID);
                    namedIdsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MAPICOMMONID)));
                    guid = Marshal.AllocHGlobal(Marshal.SizeOf(guidMAPICommon));
                    Marshal.StructureToPtr(guidMAPICommon, guid, false);

                    nameIds.lpguid = guid;
                    nameIds.ulKind = (uint)NameIDKind.MNID_ID;
                    nameIds.lId = aPropID;
                    Marshal.StructureToPtr(nameIds, namedIdsPtr, false);

                    // MAPI_CREATE registers the name if needed, so the first write of a new ID
                    // creates its mapping.
                    if (mail.GetIDsFromNames(1, ref namedIdsPtr, (uint)CreateMapiPropEnum.MAPI_CREATE, out propArray) == (int)MapiStatusCode.MAPI_E_SUCCESS)
                    {
                        int cValue = Marshal.ReadInt32(propArray);
                        if (cValue == 1)
                        {
                            // The single tag sits at byte 4 of the SPropTagArray, right after the
                            // 4-byte count.
                            uint propTag = (uint)Marshal.ReadInt32(propArray, 4);

                            //The assigning of propType are available in msdn under "About Property Types"
                            //link - http://msdn.microsoft.com/en-us/library/ee694641.aspx
                            // The below piece if code is tested for for 32&64 Bit OS and to support all data types. 

                            propTag = propTag & 0xFFFF0000u | (uint)MAPIPropertyType.PT_STRING8;

                            lpptrProperty = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SPropValue)));

                            prop.ulPropTag = propTag;
                            prop.dwAlignPad = 0x0000;

                            // ANSI encoding matches the PT_STRING8 type set above. Non-ANSI
                            // characters in aPropValue are lost in the conversion.
                            lpptrString = Marshal.StringToHGlobalAnsi(aPropValue);

                            // The union holds the string's address, so lpptrString must stay
                            // allocated until SetProps returns. It is freed only in the finally
                            // block.
                            prop.Value = lpptrString.ToInt64();

                            Marshal.StructureToPtr(prop, lpptrProperty, false);

                            if (mail.SetProps(1, lpptrProperty, out problems) != (int)MapiStatusCode.MAPI_E_SUCCESS)
                            {
                                logger.Error("SetMAPINamedProp mail.SetProps does not return MAPI.S_OK.");
                            }
                        }
                    }
                }
                finally
                {
                    // The finally block frees every buffer that was actually allocated, whether
                    // SetProps succeeded or not.
                    if (lpptrString != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(lpptrString);
                    }

                    if (lpptrProperty != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(lpptrProperty);
                    }

                    if (propArray != IntPtr.Zero)
                    {
                        MAPI.MAPIFreeBuffer(propArray);
                    }

                    if (guid != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(guid);
                    }
                    if (namedIdsPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(namedIdsPtr);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the value of property as Int64.
        /// </summary>
        /// <param name="aPropID">Property ID</param>
        /// <param name="aPropValue">Type is Int64</param>
        //We have to create few natives functions for  mapi properties.Using the below call to set properties because we are not able to find 
        //appropriate api which can save the changes by getting the object as parameter
        //The assigning of propType are available in msdn under "About Property Types"
        //link - http://msdn.microsoft.com/en-us/library/ee694641.aspx
        // The below piece if code is tested for for 32&64 Bit OS and to support all data types. 
        public static void SetCommonIDProp(object itemObj, long aPropID, long aPropValue)
        {
            // Same steps as the string overload, but the value is written as PT_LONG.
            IMAPIProp mail = itemObj as IMAPIProp;
            if (mail != null)
            {
                IntPtr guid = IntPtr.Zero;
                IntPtr problems = IntPtr.Zero;
                IntPtr lpptrProperty = IntPtr.Zero;
                IntPtr namedIdsPtr = IntPtr.Zero;
                IntPtr propArray = IntPtr.Zero;
                SPropValue prop = new SPropValue();
                MAPICOMMONID nameIds = new MAPICOMMONID();
                try
                {
                    Guid guidMAPICommon = new Guid(MAPISchema.MAPI_PSETID_COMMON_GUID);
                    namedIdsPtr = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(MAPICOMMONID)));
                    guid = Marshal.AllocHGlobal(Marshal.SizeOf(guidMAPICommon));
                    Marshal.StructureToPtr(guidMAPICommon, guid, false);

                    nameIds.lpguid = guid;
                    nameIds.ulKind = (uint)NameIDKind.MNID_ID;
                    nameIds.lId = aPropID;
                    Marshal.StructureToPtr(nameIds, namedIdsPtr, false);

                    if (mail.GetIDsFromNames(1, ref namedIdsPtr, (uint)CreateMapiPropEnum.MAPI_CREATE, out propArray) == (int)MapiStatusCode.MAPI_E_SUCCESS)
                    {
                        int cValue = Marshal.ReadInt32(propArray);
                        if (cValue == 1)
                        {
                            uint propTag = (uint)Marshal.ReadInt32(propArray, 4);

                            // PT_LONG is a 32-bit type, so MAPI reads only the low 32 bits of the
                            // 64-bit aPropValue.
                            propTag = propTag & 0xFFFF0000u | (uint)MAPIPropertyType.PT_LONG;

                            lpptrProperty = Marshal.AllocHGlobal(Marshal.SizeOf(typeof(SPropValue)));

                            prop.ulPropTag = propTag;
                            prop.dwAlignPad = 0x0000;
                            prop.Value = aPropValue;
                            Marshal.StructureToPtr(prop, lpptrProperty, false);
                            if (mail.SetProps(1, lpptrProperty, out problems) != (int)MapiStatusCode.MAPI_E_SUCCESS)
                            {
                                logger.Error("SetMAPINamedProp mail.SetProps does not return MAPI.S_OK.");
                            }
                        }
                    }
                }
                finally
                {
                    if (lpptrProperty != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(lpptrProperty);
                    }

                    if (propArray != IntPtr.Zero)
                    {
                        MAPI.MAPIFreeBuffer(propArray);
                    }

                    if (guid != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(guid);
                    }
                    if (namedIdsPtr != IntPtr.Zero)
                    {
                        Marshal.FreeHGlobal(namedIdsPtr);
                    }
                }
            }
        }

        /// <summary>
        /// Sets the value of property in case of 64Bit OS in UnicodeFormat.
        /// </summary>
        /// <remarks> Reason for implementing this logic is because the OOM call setProperty does not work correctly 
        /// resulting in properties being stored as a long type analpeversaly, 
        /// displayed as a string, the extended MAPI call invokes into the SetProps function</remarks>
        public static void SetMAPINamedPropFor64Bit(Outlook.MailItem itemObj, string aPropName, string aPropValue)
        {
            try
            {
                // The DASL name addresses a string-named property in the
                // {00020386-0000-0000-C000-000000000046} set, for example
                // ".../{00020386-...}/MyProp".
                Microsoft.Office.Interop.Outlook.MailItem mail = itemObj;

                string propName = MAPISchema.MAPI_STRING_NAMEDPROP + aPropName;

                try
                {
                    Microsoft.Office.Interop.Outlook.PropertyAccessor prop = mail.PropertyAccessor;
                    prop.SetProperty(propName, aPropValue);
                    // Save() persists the change right away, so calling this method commits any
                    // other pending edits on the item as well.
                    mail.Save();
                }
                catch (System.SystemException e)
                {
                    logger.InfoException("Exception while setting MAPI property: {0}", aPropName, e);
                }
                finally // maintain pointer on a mail item since multiple access causes a problem
                {
                    // Setting the local to null only drops this reference. It does not release the
                    // COM object.
                    if (mail != null)
                    {
                        mail = null;
                    }
                }
            }
            catch (Exception e)
            {
                logger.InfoException("Exception while setting MAPI property: {0}", aPropName, e);
            }




        }

        /// <summary>
        /// Returns value of property in case of 64Bit OS in UnicodeFormat.
        /// </summary>
        /// <remarks> Reason for implementing this logic is because the OOM call setProperty does not work correctly 
        /// resulting in properties being stored as a long type analpeversaly, 
        /// displayed as a string, the extended MAPI call invokes into the SetProps function</remarks>
        public static string GetMAPINamedPropFor64Bit(Outlook.MailItem mailitem, string aPropName)
        {
            try
            {
                string propValue = string.Empty;
                Microsoft.Office.Interop.Outlook.MailItem mail = mailitem;



                try
                {
                    string propName = MAPISchema.MAPI_STRING_NAMEDPROP + aPropName;

                    Microsoft.Office.Interop.Outlook.PropertyAccessor prop = mail.PropertyAccessor;
                    // ToString() throws when the property is missing or null. That exception is
                    // caught, and the method returns "".
                    propValue = (prop.GetProperty(propName)).ToString();
                    return propValue;
                }
                catch (Exception e)
                {
                    logger.InfoException("Exception while getting MAPI property: {0}", aPropName, e);
                }
                finally // maintain pointer on a mail item since multiple access causes a problem
                {
                    if (mail != null)
                    {
                        mail = null;
                    }
                }
            }
            catch (Exception e)
            {
                logger.InfoException("Exception while getting MAPI property: {0}", aPropName, e);
            }
            return "";
        }
    }

}
