/*
 * Wraps the REST endpoints of a voice-mail server under /vmrest. It finds messages in the inbox or
 * deleted folder, downloads audio and transcription attachments, posts new or forwarded secure
 * voice messages as multipart form data, and reads per-user settings: class of service, SMTP
 * address, send quota, recording format and server version. Each method that sends a request
 * builds its URI from a relative path and the shared m_Server, sends it through CxnRestSvcHelper
 * and closes the response in a finally block. On a WebException that WebAPIHelper reports as a
 * lost connection, the method can switch m_Server to the host in the mailbox's SIBServer named
 * property, store that host in the registry and repeat the request once. WebException failures are
 * not rethrown; callers see null, empty results, a default enum value or a ServerError instead.
 */
using System;

#region

using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;

using Microsoft.Office.Interop.Outlook;

using NLog;
using VMOLibrary.Audio;
using VMOLibrary.MAPIHelper;

using VMOLibrary.Servers;

using VMOLibrary.Utils;

using Exception = System.Exception;

using OutlookItem = Microsoft.Office.Interop.Outlook.MailItem;
using VMOLibrary.Logger;


#endregion

namespace VMOLibrary.CnxRestSvc
{
    /// <summary>
    /// This class provides voice message access related functions.
    /// </summary>
    public class CxnMessageAccessor : IDisposable
    {
        /// <summary>
        /// Buffer size for each reading from network stream.
        /// </summary>
        private static int READ_BYTE_CHUNK_SIZE = 1024;

        /// <summary>
        /// Relative path for all inbox messages.
        /// </summary>
        private static string InboxMessagesPath = "/vmrest/mailbox/folders/inbox/messages";

        /// <summary>
        /// Relative path for all deleted messages.
        /// </summary>
        private static string DeletedMessagesPath = "/vmrest/mailbox/folders/deleted/messages";

        /// <summary>
        /// Relative path for mailbox sync
        /// </summary>
        private static string MailboxSyncPath = "/vmrest/mailbox?method=resync&service=exchange";

        /// <summary>
        /// Relative path for sending a voice message. 
        /// </summary>
        private static string MessagesPath = "/vmrest/messages";

        /// <summary>
        /// Suffix that is usually added to message path in order to obtain details from message data.
        /// </summary>
        private static string MessagesAccessDetailsTrue = "?details=true";

        /// <summary>
        /// Access to mailbox related info.
        /// </summary>
        private static string MailboxPath = "/vmrest/mailbox";

        /// <summary>
        /// Access to user COS.
        /// </summary>
        private static string UserCosPath = "/vmrest/user/cos";

        /// <summary>
        /// Access to user SMTP address.
        /// </summary>
        private static string UserPath = "/vmrest/user";


        /// <summary>
        /// Access to server version.
        /// </summary>
        private static string VersionPath = "/vmrest/version";

        /// <summary>
        /// Access to location path
        /// </summary>
        private static string LocationPath = "/vmrest/user/location";

        /// <summary>
        /// Access to Wave format object
        /// </summary>
        private static string WaveformatPath = "/vmrest/waveformats";

        /// <summary>
        /// Logger for module CnxMessageAccessor
        /// </summary>
        private static NLog.Logger logger = NLogger.GetLogger("CxnMessageAccessor");

        /// <summary>
        /// End logger for module CnxMessageAccessor
        /// </summary>
        private static NLoggerEndPoint endLogger = NLogger.GetLoggerModule("CxnMessageAccessor");

        /// <summary>
        /// Distinguished name used by every fallback path to look up the SIBServer named property
        /// through MAPIHelper. It is static, so one value is shared by all accessor instances, and
        /// it starts as null. Callers set it before any request can fail over to another host.
        /// </summary>
        public static string Mailboxdn = null;

        /// <summary>
        /// Server to encapsulate all related info.
        /// </summary>
        [NonSerialized()]
        private BaseServer m_Server;

        /// <summary>
        /// The constructor comes with a specified server object.
        /// </summary>
        /// <param name="server">Server to specify.</param>
        public CxnMessageAccessor(BaseServer server)
        {
            // Every request method reads this server object. The fallback paths also change its
            // HostName and m_State and write to its RegistryKey, so those changes show up in all
            // later calls on this instance and on any other code holding the same BaseServer.
            this.m_Server = server;
            // This is a process-wide ServicePointManager setting, not a per-request one. With it
            // off, POST bodies such as the multipart uploads and the empty resync post are sent at
            // once rather than after waiting for an HTTP 100-Continue reply. Creating any accessor
            // changes it for all HTTP traffic in the process.
            ServicePointManager.Expect100Continue = false;
        }

        /// <summary>
        /// Close this accessor;
        /// </summary>
        public void Dispose()
        {
            // Standard dispose pattern: the public Dispose passes true so an override of
            // Dispose(bool) can release managed resources. The base implementation holds nothing
            // to release.
            Dispose(true);

            // Tells the runtime that no finalization is needed once Dispose has run, even if a
            // derived class adds a finalizer.
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Dispose this object.
        /// </summary>
        /// <param name="disposing">Call from IDispose "Dispose" or destructor.</param>
        protected virtual void Dispose(bool disposing)
        {
        }

        /// <summary>
        /// From a message id, retrieve the Wave attachment out of the message. 
        /// </summary>
        /// <param name="messageIdPath">Specified message relative path.</param>
        /// <param name="messageDuration">Used for attachment stream length measure.</param>
        /// <returns>Wave stream.</returns>
        public MemoryStream GetMessageAudioAttachment(string messageIdPath, int messageDuration)
        {
            // Every method wraps its body in LogMethod so entry and exit are logged through the
            // end-point logger, including early returns from inside the try blocks.
            using (endLogger.LogMethod())
            {
                // messageIdPath is relative, for example a message URI returned by GetMessageURI.
                // BuildUri combines it with the current host of m_Server.
                string fullpath = CxnRestSvcHelper.BuildUri(messageIdPath, m_Server);
                HttpWebResponse response = null;
                MemoryStream voiceMemoryStream = null;
                try
                {
                    // The result is read as raw bytes, not parsed as XML, so the body here is the
                    // audio payload itself.
                    response = CxnRestSvcHelper.HttpGetXml(fullpath, m_Server);
                    if (response != null)
                    {
                        Stream stream = response.GetResponseStream();

                        // messageDuration is used only as the starting buffer size in bytes. The
                        // buffer grows as needed, so a low value costs extra copies but loses no
                        // data. A value of 0 or below starts at 1024 bytes.
                        byte[] buffer = ReadByteFromNetworkStream(stream, messageDuration);
                        if (buffer != null)
                        {
                            // The MemoryStream wraps the returned array and starts at position 0,
                            // so the caller can read the audio from the start. A null buffer
                            // leaves voiceMemoryStream null.
                            voiceMemoryStream = new MemoryStream(buffer);
                        }
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            // ex.Response is null when no HTTP reply arrived, for example on a DNS
                            // or socket failure. HandleErrorDetails maps that case to
                            // NoConnectivity, and the using block accepts a null resource without
                            // throwing.
                            ServerError error = HandleErrorDetails(errorResponse);
                            // Failover is tried only when WebAPIHelper decides the server cannot
                            // be reached. Errors that still carry a usable reply, such as an
                            // authorization failure, end the method without a retry.
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, error))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    // The alternate host comes from the SIBServer named property
                                    // on the mailbox identified by Mailboxdn. This branch runs
                                    // only for servers that do not require a username and
                                    // password.
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    // When the stored alternate host equals the current one, a
                                    // retry would hit the same machine, so the method only logs
                                    // and returns what it has, which here is null.
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is not a pub or sub or hostname has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // The host is switched before the URI is rebuilt so
                                            // that BuildUri, which reads m_Server, targets the new
                                            // machine. The switch, the state change and the
                                            // registry write stay in place whether or not the
                                            // retry succeeds.
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);

                                            /// Form the request to the host for downloading the voice message                        
                                            string fullPathNew = CxnRestSvcHelper.BuildUri(messageIdPath, m_Server);

                                            // Send request
                                            responseNew = CxnRestSvcHelper.HttpGetXml(fullPathNew, m_Server);
                                            // The retry handles its response the same way as the
                                            // first attempt. A null response leaves the result
                                            // null.
                                            if (responseNew != null)
                                            {
                                                Stream stream = responseNew.GetResponseStream();

                                                byte[] buffer = ReadByteFromNetworkStream(stream, messageDuration);
                                                if (buffer != null)
                                                {
                                                    voiceMemoryStream = new MemoryStream(buffer);
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // Any exception during the retry, not only
                                            // WebException, is logged at Info level and swallowed.
                                            // The caller then receives null rather than an
                                            // exception.
                                            logger.Info("exception while making requesting to sub", e.ToString());
                                        }
                                        finally
                                        {
                                            // The retry response is closed here, and the first
                                            // response in the outer finally. CloseResponse ignores
                                            // null, so both closes run even when a request never
                                            // produced a response.
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Runs after the catch block as well, so the first response is released on
                    // every path. In the WebException path it is still null.
                    CloseResponse(response);
                }

                // Returns null when the request failed, when the response was null, or when the
                // retry also failed. A zero-length body still returns an empty MemoryStream.
                return voiceMemoryStream;
            }
        }

        /// <summary>
        /// This function try first message ID in inbox, then try deleted messages.
        /// </summary>
        /// <param name="messageId">Message Id to be searched.</param>
        /// <param name="serverError">detailed server error for further display.</param>
        /// <returns>uri string.</returns>
        public string GetMessageURI(string messageId, ref ServerError serverError)
        {
            // Resolves a message id to its REST URI with details by trying two folders in a fixed
            // order.
            using (endLogger.LogMethod())
            {
                //Try to find the Uri in the Inbox
                string resultPath = GetMessageUriFromFolder(messageId, InboxMessagesPath, ref serverError);

                //If the Uri is not found in the Inbox try to find the Uri in the deleted messages 
                if (resultPath == null || resultPath.Length == 0)
                {
                    // The deleted folder is searched only when the inbox gave null or an empty
                    // string. Both searches write to the same serverError, so after two calls it
                    // holds the value from the second one, and a success in the second search does
                    // not clear an error left by the first.
                    resultPath = GetMessageUriFromFolder(messageId, DeletedMessagesPath, ref serverError);
                }

                // A found path P becomes "P?details=true"; a message in neither folder has no URI.
                return string.IsNullOrEmpty(resultPath) ? resultPath : string.Format(CultureInfo.InvariantCulture, "{0}{1}", resultPath, MessagesAccessDetailsTrue);
            }
        }

        /// <summary>
        /// This function searches the URI for the given messageId in a specific folder.
        /// </summary>
        /// <param name="messageId">Message Id to be searched.</param>
        /// <param name="folderPath">Folder path to be searched.</param>
        /// <param name="serverError">detailed server error for further display.</param>
        /// <returns>uri string.</returns>
        private string GetMessageUriFromFolder(string messageId, string folderPath, ref ServerError serverError)
        {
            using (endLogger.LogMethod())
            {
                // Default return value, in case of exception
                string resultPath = null;

                /// Form the request to the host for downloading the voice message
                string fullpath = CxnRestSvcHelper.BuildUri(folderPath, m_Server);

                // Kept outside the try so the finally block can close it even if HttpGetXml
                // throws.
                HttpWebResponse response = null;
                try
                {
                    // Send request
                    response = CxnRestSvcHelper.HttpGetXml(fullpath, m_Server);
                    if (response != null)
                    {
                        // Find the corresponding URI of the message
                        var messages = (Messages)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(Messages));
                        // GetDataObjectFromResponse deserializes the XML body into a Messages
                        // list. A null result, such as from an unparsable body, leaves resultPath
                        // null.
                        if (messages != null)
                        {
                            //Iterate to search for the given MessageId
                            Message[] allMessages = messages.Message;
                            if (allMessages != null)
                            {
                                foreach (Message m in allMessages)
                                {
                                    // The match is a substring test, not equality, and the first
                                    // match in server order wins. With messageId "abc", a message
                                    // whose MsgId is "x-abc-1" matches, and so would a later
                                    // "abc-2" if the first had not.
                                    if (m != null && m.MsgId.Contains(messageId))
                                    {
                                        // The value stored is the message's own URI as the server
                                        // returned it. The caller appends the details query to it.
                                        resultPath = m.URI;
                                        break;
                                    }
                                }
                            }
                        }
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            // Unlike GetMessageAudioAttachment, this method passes the mapped
                            // error back through the ref parameter, so the caller can show why the
                            // lookup failed even when a retry is attempted.
                            serverError = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, serverError))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is not a pub or sub or hostname has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            // Same failover sequence as the other methods: switch
                                            // the host, mark the server Connected if it was
                                            // NotConnected, write the Host registry value, then
                                            // rebuild the folder URI against the new host.
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);

                                            /// Form the request to the host for downloading the voice message                        
                                            string fullPathNew = CxnRestSvcHelper.BuildUri(folderPath, m_Server);

                                            // Send request
                                            responseNew = CxnRestSvcHelper.HttpGetXml(fullPathNew, m_Server);
                                            if (responseNew != null)
                                            {
                                                // Find the corresponding URI of the message
                                                var messages = (Messages)CxnRestSvcHelper.GetDataObjectFromResponse(responseNew, typeof(Messages));
                                                if (messages != null)
                                                {
                                                    //Iterate to search for the given MessageId
                                                    Message[] allMessages = messages.Message;
                                                    if (allMessages != null)
                                                    {
                                                        foreach (Message m in allMessages)
                                                        {
                                                            if (m != null && m.MsgId.Contains(messageId))
                                                            {
                                                                resultPath = m.URI;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // Only the exception message is logged here. The retry
                                            // failure is not copied into serverError, which keeps
                                            // the value mapped from the first failure.
                                            logger.Info("exception while making requesting to sub", e.Message);
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }
                // Null means the id was not found in this folder, or the request failed.
                // GetMessageURI treats both the same way and moves on to the next folder.
                return resultPath;
            }
        }

        /// <summary>
        /// This function try first Inbox, then Deleted Items.
        /// </summary>
        /// <param name="messageDbId">Message Id to be searched.</param>
        /// <param name="serverError">detailed server error for further display.</param>
        /// <returns></returns>
        public string GetMessageId(string messageDbId, ref ServerError serverError)
        {
            // Resolves a database id to the server's full message id by trying the inbox and then
            // the deleted folder.
            using (endLogger.LogMethod())
            {
                // Try to find the MessageID in the inbox.
                string messageId = GetMessageIdByFolder(messageDbId, InboxMessagesPath, ref serverError);

                // If it is not found in the dedicated path, then try to find the MessageID in the deleted messages                
                if (messageId == null)
                {
                    // Only null triggers the second search. An empty string from the first folder
                    // would be returned as is, though GetMessageIdByFolder only returns null or a
                    // non-empty MsgId.
                    messageId = GetMessageIdByFolder(messageDbId, DeletedMessagesPath, ref serverError);
                }

                return messageId;
            }
        }

        /// <summary>
        /// This function try to find the MessageID for the dedicated folder.
        /// </summary>
        /// <param name="messageDbId">Message Id to be searched.</param>
        /// <param name="folderPath">Folder path.</param>
        /// <param name="serverError">detailed server error for further display.</param>
        /// <returns></returns>
        private string GetMessageIdByFolder(string messageDbId, string folderPath, ref ServerError serverError)
        {
            using (endLogger.LogMethod())
            {
                // Default return value, in case of exception
                string messageId = null;

                /// Form the request to the host for downloading the voice message                        
                string fullpath = CxnRestSvcHelper.BuildUri(folderPath, m_Server);

                HttpWebResponse response = null;
                try
                {
                    // Send request
                    response = CxnRestSvcHelper.HttpGetXml(fullpath, m_Server);

                    if (response != null)
                    {
                        // A response that is not 200 OK is not parsed. Its status is mapped into
                        // serverError instead, so a reply such as 204 or a redirect reports
                        // ServerError.Other with no message list read.
                        if (response.StatusCode.Equals(HttpStatusCode.OK))
                        {
                            // Find the corresponding URI of the message
                            var messages = (Messages)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(Messages));
                            if (messages != null && messages.Message != null)
                            {
                                //Iterate to search for the given MessageId
                                Message[] allMessages = messages.Message;
                                if (allMessages != null)
                                {
                                    foreach (Message m in allMessages)
                                    {
                                        // Entries with a null or empty MsgId are skipped before
                                        // the substring test, so a list with blank ids cannot
                                        // throw here.
                                        if (!string.IsNullOrEmpty(m.MsgId) && m.MsgId.Contains(messageDbId))
                                        {
                                            // The full MsgId is returned, not the search key.
                                            // Searching "123" against an entry "0:123:abc" returns
                                            // "0:123:abc".
                                            messageId = m.MsgId;
                                            break;
                                        }
                                    }
                                }
                            }
                        }
                        else
                        {
                            // HandleErrorDetails reads the body for error details, so it runs
                            // before the finally block closes the response.
                            serverError = HandleErrorDetails(response);
                        }

                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            serverError = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, serverError))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is not a pub or sub or hostname has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);

                                            /// Form the request to the host for downloading the voice message                        
                                            string fullPathNew = CxnRestSvcHelper.BuildUri(folderPath, m_Server);

                                            // Send request
                                            responseNew = CxnRestSvcHelper.HttpGetXml(fullPathNew, m_Server);
                                            if (responseNew != null)
                                            {
                                                // Find the corresponding URI of the message
                                                var messages = (Messages)CxnRestSvcHelper.GetDataObjectFromResponse(responseNew, typeof(Messages));
                                                if (messages != null && messages.Message != null)
                                                {
                                                    //Iterate to search for the given MessageId
                                                    Message[] allMessages = messages.Message;
                                                    if (allMessages != null)
                                                    {
                                                        foreach (Message m in allMessages)
                                                        {
                                                            if (!string.IsNullOrEmpty(m.MsgId) && m.MsgId.Contains(messageDbId))
                                                            {
                                                                messageId = m.MsgId;
                                                                break;
                                                            }
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // A null retry response maps to
                                                // ServerError.NoConnectivity, because
                                                // HandleErrorDetails treats a null response as no
                                                // connection.
                                                serverError = HandleErrorDetails(responseNew);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            logger.Info("exception while making requesting to sub", e.ToString());
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }
                return messageId;
            }
        }

        /// <summary>
        /// From a message id path, try to list all the attachments in it.
        /// </summary>
        /// <param name="messageAccessPath">Specified message relative path.</param>
        /// <param name="serverError">detailed server error for further display.</param>
        /// <returns>all attachment list</returns>
        protected ReadOnlyCollection<Attachment> GetMessageAttachmentList(string messageAccessPath, ref ServerError serverError)
        {
            using (endLogger.LogMethod())
            {
                // Starts empty, so every failure path returns an empty read-only collection rather
                // than null. Callers can iterate the result without a null check.
                List<Attachment> attachmentList = new List<Attachment>();
                string fullPath = CxnRestSvcHelper.BuildUri(messageAccessPath, m_Server);
                HttpWebResponse response = null;
                try
                {
                    response = CxnRestSvcHelper.HttpGetXml(fullPath, m_Server);
                    if (response != null)
                    {
                        // Only a 200 OK body is parsed as a single Message. Its Attachments array
                        // is copied in server order.
                        if (response.StatusCode == HttpStatusCode.OK)
                        {
                            var msg = (Message)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(Message));
                            if (msg != null)
                            {
                                Attachment[] attachments = msg.Attachments;

                                foreach (Attachment atmt in attachments)
                                {
                                    attachmentList.Add(atmt);
                                }
                            }
                        }
                        else
                        {
                            serverError = HandleErrorDetails(response);
                        }
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            // The mapped error is written to serverError before the connectivity
                            // check, so it stays set even if the retry later fills the attachment
                            // list.
                            serverError = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, serverError))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is not a pub or sub or hostname has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);

                                            /// Form the request to the host for downloading the voice message                        
                                            string fullPathNew = CxnRestSvcHelper.BuildUri(messageAccessPath, m_Server);

                                            // Send request
                                            responseNew = CxnRestSvcHelper.HttpGetXml(fullPathNew, m_Server);
                                            if (responseNew != null)
                                            {
                                                if (responseNew.StatusCode == HttpStatusCode.OK)
                                                {
                                                    var msg = (Message)CxnRestSvcHelper.GetDataObjectFromResponse(responseNew, typeof(Message));
                                                    if (msg != null)
                                                    {
                                                        Attachment[] attachments = msg.Attachments;

                                                        foreach (Attachment atmt in attachments)
                                                        {
                                                            attachmentList.Add(atmt);
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    serverError = HandleErrorDetails(responseNew);
                                                }
                                            }
                                            else
                                            {
                                                // Reached when the retry returned no response.
                                                // Passing null maps to NoConnectivity, so the caller
                                                // sees a connectivity error even though no exception
                                                // was thrown.
                                                serverError = HandleErrorDetails(responseNew);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            logger.Info("exception while making requesting to sub");
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }

                // AsReadOnly wraps the list without copying. The list is local and not kept after
                // return, so the wrapper is the only way to reach it.
                return attachmentList.AsReadOnly();
            }
        }

        /// <summary>
        /// From a message id path, retrieve all the wave attachment out of the message. 
        /// </summary>
        /// <param name="messageAccessPath">Specified message relative path.</param>
        /// <param name="voiceMessageFileNames">Voice message file names list.</param>
        /// <param name="voiceMessageTypeNames">Voice message content type strings.</param>
        /// <param name="serverError">detailed server error for further display.</param>
        /// <returns>wave stream</returns>
        public ReadOnlyCollection<string> GetMessageWaveAttachmentURI(string messageAccessPath, ReadOnlyCollection<string> voiceMessageFileNames, ReadOnlyCollection<string> voiceMessageTypeNames, ref ServerError serverError)
        {
            using (endLogger.LogMethod())
            {
                // Get all attachments in voice message
                var fileAttach = GetMessageAttachmentList(messageAccessPath, ref serverError);

                // Process every attachments to see if it is wav
                List<string> wavAttach = new List<string>();
                // The list of all attachments comes from GetMessageAttachmentList. Its ServerError
                // passes straight back through the ref parameter, and on failure the list is
                // empty, so this loop does nothing.
                foreach (Attachment attach in fileAttach)
                {
                    // Despite its name, this test also inspects the attachment's content type, not
                    // a file name. The content type is upper-cased with the invariant culture, so
                    // only upper-case entries in voiceMessageFileNames can ever match.
                    bool fileNameCheck = voiceMessageFileNames.Count(x => attach.contentType.ToUpperInvariant().Contains(x)) > 0;
                    // Same upper-case substring test against the second list. For example, an
                    // entry "AUDIO/WAV" matches a content type of "audio/wav; name=x.wav".
                    bool typeNameCheck = voiceMessageTypeNames.Count(x => attach.contentType.ToUpperInvariant().Contains(x)) > 0;

                    // An attachment is kept only when at least one entry from each list appears in
                    // its content type. If either list is empty, nothing is returned.
                    if (fileNameCheck)
                    {
                        if (typeNameCheck)
                        {
                            // Only the attachment URI is collected. The audio itself is downloaded
                            // later, for example through GetMessageAudioAttachment.
                            wavAttach.Add(attach.URI);
                        }
                    }
                }

                // Returns URIs in the order the server listed the attachments. The result is empty
                // when nothing matched or the attachment request failed.
                return wavAttach.AsReadOnly();
            }
        }

        /// <summary>
        /// Get all test transcription URI, which is the WAV URI with content-id "STT.XXXX" and 
        /// content-type text/plain.
        /// </summary>
        /// <returns>The text attachment URI list.</returns>
        protected ReadOnlyCollection<string> GetMessageTranscriptionTextAttachmentURI(string messageAccessPath, ref ServerError serverError)
        {
            using (endLogger.LogMethod())
            {
                // messageAccessPath is passed through unchanged. GetTextAttachmentList supplies
                // the "?details=true" URI from GetMessageURI, which yields the attachment list.
                ReadOnlyCollection<Attachment> attachments = GetMessageAttachmentList(messageAccessPath, ref serverError);
                List<string> transcriptionAttachURIList = new List<string>();

                foreach (Attachment attach in attachments)
                {
                    // Both tests are case-sensitive substring matches: the content type must
                    // contain "text/plain" exactly and the content id must contain "STT.". An
                    // attachment with content type "Text/Plain" is therefore not collected.
                    if (attach.contentType.Contains("text/plain") && attach.contentID.Contains("STT."))
                    {
                        transcriptionAttachURIList.Add(attach.URI);
                    }
                }

                // Holds attachment URIs only. GetTextAttachment fetches the text for each one.
                return transcriptionAttachURIList.AsReadOnly();
            }
        }

        /// <summary>
        /// Read from a network stream until EOF. The initial bucket size is given by initialSize if it is > 0
        /// </summary>
        /// <param name="stream">Readable stream.</param>
        /// <param name="initialSize">initial bucket size in bytes</param>
        /// <returns>Read out data.</returns>
        public static byte[] ReadByteFromNetworkStream(Stream stream, int initialSize)
        {
            // Reads until Read returns 0, growing the buffer by doubling and trimming it at the
            // end, so the array returned is exactly the number of bytes received. It never returns
            // null.
            using (endLogger.LogMethod())
            {
                // Initial capacity in bytes. Any value below 1 falls back to
                // READ_BYTE_CHUNK_SIZE (1024).
                int size = 0;
                // Validate the initial size
                if (initialSize < 1)
                {
                    // With initialSize 0 or negative, the buffer starts at 1024 bytes. Any
                    // positive value is used as given, so an oversized duration allocates that
                    // much up front.
                    size = READ_BYTE_CHUNK_SIZE;
                }
                else
                {
                    size = initialSize;
                }
                // The buffer is allocated before the first read, so a stream that is empty from
                // the start gives a zero-length array after the trim below.
                byte[] buffer = new byte[size];  //init
                int position = 0;
                int bytesRead;
                // Each Read asks only for the free space left, buffer.Length - position. The data
                // already in the buffer is never overwritten, and one Read may return fewer bytes
                // than requested.
                while ((bytesRead = stream.Read(buffer, position, buffer.Length - position)) > 0)
                {
                    // position counts the bytes filled so far and is also the offset for the next
                    // Read.
                    position += bytesRead;

                    // Check if it is at the end of buffer.
                    // May need to resize the buffer length or exit the loop.
                    if (position == buffer.Length)  //max
                    {
                        // Test if there is any data left
                        int ch = stream.ReadByte();
                        // A full buffer does not show whether more data follows, so one byte is
                        // probed. If the stream has ended, the buffer is exactly full and is
                        // returned without the trimming copy.
                        if (ch == -1)
                        {
                            // Return current buffer.
                            return buffer;
                        }

                        // Resize the buffer to be double of current.
                        byte[] newBuffer = new byte[buffer.Length * 2];
                        // The capacity doubles. Starting from 1024 with 1500 bytes waiting: the
                        // buffer fills to 1024, the probe reads byte 1025, the capacity becomes
                        // 2048 and the remaining 475 bytes follow.
                        Array.Copy(buffer, newBuffer, buffer.Length);
                        // The probed byte was already taken from the stream and must be stored at
                        // the next free slot, or it would be lost from the output.
                        newBuffer[position] = (byte)ch;
                        buffer = newBuffer;
                        // Moves past the probed byte so the next Read appends after it. In the
                        // 1500-byte example position goes from 1024 to 1025.
                        position++;
                    }
                }

                // Release the extra memory space.
                byte[] returnBuffer = new byte[position];
                // Trims the unused tail. In the 1500-byte example, 1500 of the 2048 bytes are
                // copied into the returned array.
                Array.Copy(buffer, returnBuffer, position);

                return returnBuffer;
            }
        }

        /// <summary>
        /// Send a secure voice message with all details.
        /// </summary>
        /// <param name="item">The outlook mail item.</param>
        /// <param name="audioMgr">Audio manager for getting the recorded stream.</param>
        /// <returns></returns>
        public ServerError SendSecureVoiceMesssage(OutlookItem item, AudioManager audioMgr)
        {
            using (endLogger.LogMethod())
            {
                // Check if it is a forwarded message
                string origMsgId;
                // Forwarded items are told apart by MessagePropertyUtils. Only those go through
                // the forward path, which appends the original message id to the POST URI.
                if (MessagePropertyUtils.GetOriginType(item) == MessagePropertyUtils.OriginType.Forward)
                {
                    // The original id is read from a MAPI named property on the Outlook item. It
                    // is passed on as read, so a missing property still takes the forward branch.
                    origMsgId = MAPIHelper.MAPIHelper.GetMAPINamedProp(item, "X-CalranexUnity-Secure-Forward-OrigMsgId");

                    // The forward path builds its own URI with "?messageid=", so the sendUri built
                    // below applies only to new messages.
                    return ForwardSecureVoiceMessage(item, audioMgr, origMsgId);
                }


                // send the Uri
                string sendUri = CxnRestSvcHelper.BuildUri(MessagesPath, m_Server);

                // A new message is posted to /vmrest/messages on the current host. The form data
                // is built from the item and the recording by BuildConnectionMsgInMultiForm inside
                // SendSecureMessage.
                return SendSecureMessage(item, audioMgr, sendUri);
            }
        }

        /// <summary>
        /// Send a secure voice message which is a forward of another secure message.
        /// </summary>
        /// <param name="item">The outlook mail item.</param>
        /// <param name="audioMgr">Audio manager for getting the recorded stream.</param>
        /// <param name="originalMsgId">OriginalMessage ID for forwarding a secure message.</param>
        /// <returns>string result.</returns>
        protected ServerError ForwardSecureVoiceMessage(OutlookItem item, AudioManager audioMgr, string originalMsgId)
        {
            using (endLogger.LogMethod())
            {
                // send the Uri
                string sendUri = CxnRestSvcHelper.BuildUri(MessagesPath, m_Server) + "?messageid=" + originalMsgId;

                // originalMsgId is passed again so the failover retry inside SendSecureMessage can
                // rebuild the forward URI for the new host.
                return SendSecureMessage(item, audioMgr, sendUri, originalMsgId);
            }
        }
        /// <summary>
        /// Send a secure voice message with all details.
        /// </summary>
        /// <param name="formDataDic">The form data dictionary.</param>
        /// <returns></returns>
        public ServerError SendSecureVoiceMesssage(Dictionary<FormData, object> formDataDic, bool bForward, string origMessageId)
        {
            using (endLogger.LogMethod())
            {
                // Check if it is a forwarded message
                if (bForward && origMessageId != null)
                {
                    // Forwarding needs both the flag and a non-null id. If bForward is true but
                    // origMessageId is null, the item is sent as a new message.
                    return ForwardSecureVoiceMessage(formDataDic, origMessageId);
                }

                // send the Uri
                string sendUri = CxnRestSvcHelper.BuildUri(MessagesPath, m_Server);

                // Same posting logic as the Outlook-item overload, but the caller supplies the
                // prepared form data.
                return SendSecureMessage(formDataDic, sendUri);
            }
        }

        /// <summary>
        /// Send a secure voice message which is a forward of another secure message.
        /// </summary>
        /// <param name="formDataDic">The form data dictionary.</param>
        /// <param name="originalMsgId">OriginalMessage ID for forwarding a secure message.</param>
        /// <returns>string result.</returns>
        protected ServerError ForwardSecureVoiceMessage(Dictionary<FormData, object> formDataDic, string originalMsgId)
        {
            using (endLogger.LogMethod())
            {
                // send the Uri
                string sendUri = CxnRestSvcHelper.BuildUri(MessagesPath, m_Server) + "?messageid=" + originalMsgId;

                // The id is appended directly without URL encoding. For example, original id "m1"
                // gives ".../vmrest/messages?messageid=m1".
                return SendSecureMessage(formDataDic, sendUri, originalMsgId);
            }
        }
        /// <summary>
        /// Post a Upload and Play request to Server
        /// </summary>
        /// <param name="formDataDic"></param>
        /// <returns></returns>
        protected ServerError SendSecureMessage(Dictionary<FormData, object> formDataDic, string sendUri)
        {
            using (endLogger.LogMethod())
            {
                // return result string.
                ServerError result = ServerError.None;
                HttpWebResponse hwResponse = null;
                // Send the request to built uri
                try
                {
                    // MultipartFormDataPost serializes every entry of formDataDic as one part of
                    // the request body.
                    hwResponse = CxnRestSvcHelper.MultipartFormDataPost(sendUri, m_Server, formDataDic);

                    // Handle the response
                    if (hwResponse != null)
                    {
                        StreamReader strReader = new StreamReader(hwResponse.GetResponseStream());
                        // The body is read to the end and discarded. Only the status code decides
                        // the result.
                        strReader.ReadToEnd();

                        // Both 200 OK and 202 Accepted count as success and return
                        // ServerError.None. Any other status that reaches here goes through
                        // HandleErrorDetails.
                        if (hwResponse.StatusCode.Equals(HttpStatusCode.OK) || hwResponse.StatusCode.Equals(HttpStatusCode.Accepted))
                        {
                            // Returning inside the try still runs the finally, so hwResponse is
                            // closed before the caller gets the result.
                            return result;
                        }
                        else
                        {
                            result = HandleErrorDetails(hwResponse);
                        }
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            // result takes the mapped error first, so if the failover is skipped
                            // or fails, this value is what the caller receives.
                            result = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, result))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    // Like the other methods, failover applies only to servers
                                    // that do not require a username and password.
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is not a pub or sub or hostname has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);

                                            // Send the request to built uri
                                            string fullPathNew = CxnRestSvcHelper.BuildUri(MessagesPath, m_Server);
                                            // The retry posts to the plain messages path built
                                            // from MessagesPath, not to sendUri. The same form
                                            // data is posted again in full.
                                            responseNew = CxnRestSvcHelper.MultipartFormDataPost(fullPathNew, m_Server, formDataDic);

                                            // Handle the response
                                            if (responseNew != null)
                                            {
                                                StreamReader strReader = new StreamReader(responseNew.GetResponseStream());
                                                strReader.ReadToEnd();

                                                if (responseNew.StatusCode.Equals(HttpStatusCode.OK) || responseNew.StatusCode.Equals(HttpStatusCode.Accepted))
                                                {
                                                    // A successful retry returns None, replacing the
                                                    // error mapped from the first failure.
                                                    return ServerError.None;
                                                }
                                                else
                                                {
                                                    result = HandleErrorDetails(responseNew);
                                                }
                                            }
                                            else
                                            {
                                                // A retry with no response maps to NoConnectivity,
                                                // which replaces the error mapped from the first
                                                // attempt.
                                                result = HandleErrorDetails(responseNew);
                                            }

                                        }
                                        catch (Exception)
                                        {
                                            logger.Info("exception while making requesting to sub");
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    // Closes the first response on all paths, including the early success return
                    // and the caught WebException, where it is still null.
                    CloseResponse(hwResponse);
                }

                // Holds None only if no error was mapped. Otherwise it is the last error recorded,
                // from either the first attempt or the retry.
                return result;
            }
        }

        /// <summary>
        /// Post a Upload and Play Forward request to Server
        /// </summary>
        /// <param name="formDataDic"></param>
        /// <returns></returns>
        protected ServerError SendSecureMessage(Dictionary<FormData, object> formDataDic, string sendUri, string originalMsgId)
        {
            using (endLogger.LogMethod())
            {
                // return result string.
                ServerError result = ServerError.None;
                HttpWebResponse hwResponse = null;
                // Send the request to built uri
                try
                {
                    // sendUri already carries "?messageid=" from ForwardSecureVoiceMessage. This
                    // overload differs from the other only in how the retry rebuilds that URI.
                    hwResponse = CxnRestSvcHelper.MultipartFormDataPost(sendUri, m_Server, formDataDic);

                    // Handle the response
                    if (hwResponse != null)
                    {
                        StreamReader strReader = new StreamReader(hwResponse.GetResponseStream());
                        strReader.ReadToEnd();

                        // The same 200/202 success rule as for new messages.
                        if (hwResponse.StatusCode.Equals(HttpStatusCode.OK) || hwResponse.StatusCode.Equals(HttpStatusCode.Accepted))
                        {
                            return result;
                        }
                        else
                        {
                            result = HandleErrorDetails(hwResponse);
                        }
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            result = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, result))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {

                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is not a pub or sub or hostname has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);

                                            // Send the request to built uri
                                            string fullPathNew = CxnRestSvcHelper.BuildUri(MessagesPath, m_Server) + "?messageid=" + originalMsgId;
                                            // The forward URI is rebuilt with the original id so
                                            // the retry reaches the forward operation on the new
                                            // host, not a plain send.
                                            responseNew = CxnRestSvcHelper.MultipartFormDataPost(fullPathNew, m_Server, formDataDic);
                                            // Logs the full retry URI, including the original
                                            // message id.
                                            logger.Info("forward uri :" + fullPathNew);
                                            // Handle the response
                                            if (responseNew != null)
                                            {
                                                StreamReader strReader = new StreamReader(responseNew.GetResponseStream());
                                                strReader.ReadToEnd();

                                                if (responseNew.StatusCode.Equals(HttpStatusCode.OK) || responseNew.StatusCode.Equals(HttpStatusCode.Accepted))
                                                {
                                                    // A successful forward retry returns None, replacing
                                                    // the error from the first attempt.
                                                    return ServerError.None;
                                                }
                                                else
                                                {
                                                    result = HandleErrorDetails(responseNew);
                                                }
                                            }
                                            else
                                            {
                                                result = HandleErrorDetails(responseNew);
                                            }
                                        }
                                        catch (Exception)
                                        {
                                            logger.Info("exception while making requesting to sub");
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(hwResponse);
                }

                return result;
            }
        }
        /// <summary>
        /// Send a secure voice message.
        /// </summary>
        /// <param name="item">The outlook mail item.</param>
        /// <param name="audioMgr">Audio manager for getting the recorded stream.</param>
        /// <param name="sendUri">URI for the post request</param>
        /// <returns></returns>
        protected ServerError SendSecureMessage(OutlookItem item, AudioManager audioMgr, string sendUri)
        {
            using (endLogger.LogMethod())
            {
                // The form is built fresh on each call from the Outlook item and the current
                // recording in audioMgr. The call order is: build the form, then post it.
                Dictionary<FormData, object> formDataDic = BuildConnectionMsgInMultiForm(item, audioMgr);

                // Delegates to the form-data overload, so retry and error handling are the same
                // for every way of sending.
                return SendSecureMessage(formDataDic, sendUri);
            }
        }

        /// <summary>
        /// Send a secure voice message.
        /// </summary>
        /// <param name="item">The outlook mail item.</param>
        /// <param name="audioMgr">Audio manager for getting the recorded stream.</param>
        /// <param name="sendUri">URI for the post request</param>
        /// <returns>string result.</returns>
        protected ServerError SendSecureMessage(OutlookItem item, AudioManager audioMgr, string sendUri, string originalMsgId)
        {
            using (endLogger.LogMethod())
            {
                // Same as above, but passes originalMsgId on so a forward retry keeps its query.
                Dictionary<FormData, object> formDataDic = BuildConnectionMsgInMultiForm(item, audioMgr);

                return SendSecureMessage(formDataDic, sendUri, originalMsgId);
            }
        }

        /// <summary>
        /// Notify connection to synch our Mailboxes
        /// </summary>
        public void NotifyCuMailboxSyncher()
        {
            using (endLogger.LogMethod())
            {
                // Form the URI.
                string fullpath = CxnRestSvcHelper.BuildUri(MailboxSyncPath, m_Server);

                HttpWebResponse response = null;
                try
                {
                    // An empty string encodes to a zero-length byte array, so the resync request
                    // is a POST with an empty body.
                    byte[] formData = Encoding.UTF8.GetBytes(string.Empty);
                    // The query string in MailboxSyncPath selects the resync method. The
                    // application/xml content type is sent even though the body is empty.
                    response = CxnRestSvcHelper.HttpPost(fullpath, m_Server, "application/xml", formData);
                    // Process the response.
                    if (response != null)
                    {
                        StreamReader sr = new StreamReader(response.GetResponseStream());
                        sr.ReadToEnd();

                        // Only 200 OK counts as success. A 202 here is logged as an error, unlike
                        // in the send methods.
                        if (!(response.StatusCode.Equals(HttpStatusCode.OK)))
                        {
                            // The method returns void, so the mapped error is only logged and the
                            // caller gets no signal that the resync failed.
                            HandleErrorDetails(response);
                        }
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            // errorCheck is used only to decide on failover. It is never returned.
                            var errorCheck = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, errorCheck))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is not a pub or sub or hostname has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);

                                            // Send the request to built uri
                                            string fullPathNew = CxnRestSvcHelper.BuildUri(MailboxSyncPath, m_Server);

                                            byte[] formData = Encoding.UTF8.GetBytes(string.Empty);
                                            responseNew = CxnRestSvcHelper.HttpPost(fullPathNew, m_Server, "application/xml", formData);

                                            // Handle the response
                                            if (responseNew != null)
                                            {
                                                StreamReader strReader = new StreamReader(responseNew.GetResponseStream());
                                                strReader.ReadToEnd();

                                                if (!(responseNew.StatusCode.Equals(HttpStatusCode.OK)))
                                                {
                                                    HandleErrorDetails(responseNew);
                                                }
                                            }
                                            else
                                            {
                                                // The value assigned here is not read again. Its
                                                // only effect is the logging done inside
                                                // HandleErrorDetails.
                                                errorCheck = HandleErrorDetails(responseNew);
                                            }
                                        }
                                        catch (Exception e)
                                        {
                                            // Any exception from the retry, including registry or
                                            // MAPI failures, is logged with its full text and
                                            // swallowed.
                                            logger.Info("exception while making request to sub" + e.ToString());
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }
            }
        }

        /// <summary>
        /// Close the response in finally block.
        /// </summary>
        /// <param name="response"></param>
        private static void CloseResponse(HttpWebResponse response)
        {
            // Accepts null so every finally block can call it without checking whether a response
            // was ever assigned.
            if (response != null)
            {
                response.Close();
            }
        }

        /// <summary>
        /// Get the server details and error string from the response.
        /// </summary>
        /// <param name="response"> HTTP response</param>
        /// <param name="errorMessageOut"> error message from server</param>
        private static void HandleErrorDetails(HttpWebResponse response, ref string errorMessageOut)
        {
            // Builds a readable error string instead of a ServerError. With structured error
            // details, each entry is logged but errorMessageOut keeps only the last one; without
            // details, it gets the status description and code.
            using (endLogger.LogMethod())
            {
                if (response != null)
                {
                    var errorDetails = (ErrorDetails)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(ErrorDetails));
                    if (errorDetails != null)
                    {
                        ErrorDetailsErrors[] errors = errorDetails.errors;
                        // Iterates every returned error entry. Each iteration overwrites
                        // errorMessageOut, so two errors leave only the second in the output.
                        foreach (ErrorDetailsErrors error in errors)
                        {
                            errorMessageOut = string.Format(CultureInfo.InvariantCulture, " code '{0}'. The detail is '{1}'.", error.code, error.message);
                            logger.Error("Server returns error: code={0}, message={1}.", error.code, error.message);
                        }
                    }
                    else
                    {
                        // Used when the body could not be parsed as ErrorDetails. The message is
                        // built from the HTTP status line instead.
                        string message = string.Format(CultureInfo.InvariantCulture, "The server returned '{0}' with the status code {1}.",
                            response.StatusDescription, response.StatusCode);
                        errorMessageOut = string.Format(CultureInfo.InvariantCulture, "'{0}' with the status code '{1}'.", response.StatusDescription, response.StatusCode);
                        logger.Error(message);
                    }
                }
            }
        }

        /// <summary>
        /// Get the server details and error string from the response.
        /// </summary>
        /// <param name="response"> HTTP response</param>
        /// <returns>
        /// ServerError if there is a error message from the server, ServerError.NONE otherwise
        /// </returns>
        private static ServerError HandleErrorDetails(HttpWebResponse response)
        {
            // Maps an HTTP response to the ServerError enum used throughout this class. Fixed
            // statuses are checked first, then the error body is parsed. A null response means no
            // connection.
            ServerError error = ServerError.None;
            using (endLogger.LogMethod())
            {
                if (response != null)
                {
                    // Logged for every non-null response passed in, including the fixed-status
                    // cases that return right after.
                    logger.Info("Server returns error:" + response.StatusCode.ToString());
                    // 503 maps to ServiceTempUnavailable and 401 to Unauthorized. Each returns at
                    // once without reading the body.
                    if (response.StatusCode == HttpStatusCode.ServiceUnavailable)
                    {
                        return ServerError.ServiceTempUnavailable;
                    }
                    if (response.StatusCode == HttpStatusCode.Unauthorized)
                    {
                        return ServerError.Unauthorized;
                    }
                    // 404 maps to ServiceNotAvailable, so a missing resource and a missing service
                    // look the same to callers.
                    if (response.StatusCode == HttpStatusCode.NotFound)
                    {
                        return ServerError.ServiceNotAvailable;
                    }
                    // 502 maps to BadGateway. Every other status, including 400 and 500, falls
                    // through to the body inspection below.
                    if (response.StatusCode == HttpStatusCode.BadGateway)
                    {
                        return ServerError.BadGateway;
                    }
                    else
                    {
                        // Record the specific error.
                        error = ServerError.Other;

                        // The body is parsed for error details only in this fallback branch.
                        // Without details the result stays ServerError.Other.
                        var errorDetails = (ErrorDetails)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(ErrorDetails));
                        if (errorDetails != null)
                        {
                            ErrorDetailsErrors[] errors = errorDetails.errors;

                            foreach (ErrorDetailsErrors errorEntry in errors)
                            {
                                logger.Error("Server returns error: code={0}, message={1}", errorEntry.code, errorEntry.message);
                                // Only the send-quota code is told apart from the rest. The first
                                // entry with that code ends the loop with
                                // MailboxSendQuotaExceeded, and any other code leaves the result
                                // as Other.
                                if (ErrorCode.MAILBOX_SEND_QUOTA_EXCEEDED == errorEntry.code)
                                {
                                    error = ServerError.MailboxSendQuotaExceeded;
                                    break;
                                }
                            }
                        }
                        else
                        {
                            logger.Error("The server returned '{0}' with the status code {1} {{2.d}}.", response.StatusDescription, response.StatusCode, response.StatusCode);
                        }
                    }
                }
                else
                {
                    // A null response, as from a WebException with no reply or a retry that
                    // returned nothing, maps to NoConnectivity. WebAPIHelper receives this value
                    // in the failover decision.
                    error = ServerError.NoConnectivity;
                }
            }
            // The fixed-status cases return earlier from inside the using block. This return
            // covers the Other, quota and NoConnectivity outcomes.
            return error;
        }

        /// <summary>
        /// Create the form data from a Outlook mail item.
        /// </summary>
        /// <param name="item"></param>
        /// <returns></returns>
        public Dictionary<FormData, object> BuildConnectionMsgInMultiForm(OutlookItem item, AudioManager audioMgr)
        {
            using (endLogger.LogMethod())
            {
                // Create the comm XML.
                StringBuilder sbMessgeXml = CxnRestSvcHelper.BuildConnectionSecureMessageXml(m_Server, item);

                // Create the receipients XML.
                StringBuilder sbRecipientsXml = CxnRestSvcHelper.BuildRecipientsInXml(item);

                // Create the form data
                Dictionary<FormData, object> result = new Dictionary<FormData, object>();

                // Add the head message xml in form data with flag isAttachment = false.
                result.Add(new FormData
                {
                    Name = "message",
                    IsAttachment = false
                }, sbMessgeXml);

                // Add the head recepient xml in form data with flag isAttachment = false.

                result.Add(new FormData
                {
                    Name = "recipients",
                    IsAttachment = false
                }, sbRecipientsXml);

                // Add the recorded stream in form data with flag isAttachment = false.
                MemoryStream audioStream = audioMgr.AvailableRecording as MemoryStream;
                // The recording is attached only if AvailableRecording is a MemoryStream that can
                // be read and seeked. Any other stream type, or none, gives a form with just the
                // message and recipients parts.
                if (audioStream != null && audioStream.CanRead && audioStream.CanSeek)
                {
                    // Copy from beginning to end.
                    long seekPont = audioStream.Seek(0, SeekOrigin.Begin);
                    // Seek to the beginning returns 0, so the buffer holds the whole stream. A
                    // 48000-byte recording gives a 48000-byte buffer.
                    byte[] buffer = new byte[audioStream.Length - seekPont];
                    try
                    {
                        // The offset passed is seekPont, which is 0 after the seek above, so the
                        // bytes fill the buffer from index 0. A single Read call is used, which
                        // for a MemoryStream returns all remaining bytes.
                        var bytesRead = audioStream.Read(buffer, (int)seekPont, (int)(audioStream.Length - seekPont));

                        // An empty recording reads 0 bytes, so no voicemessage part is added at
                        // all rather than an empty one.
                        if (bytesRead > 0)
                        {
                            // Add stream into form data
                            result.Add(new FormData
                            {
                                Name = "voicemessage",
                                IsAttachment = false,
                            }, buffer);
                        }
                    }
                    catch (ArgumentNullException ex)
                    {
                        // Read errors are logged and swallowed. The form is still returned without
                        // the audio part, so the send continues with no recording.
                        logger.ErrorException("Failed to read recorded stream!", ex);
                    }
                    catch (ArgumentOutOfRangeException ex)
                    {
                        logger.ErrorException("Failed to read recorded stream!", ex);
                    }
                    catch (ArgumentException ex)
                    {
                        logger.ErrorException("Failed to read recorded stream!", ex);
                    }
                    catch (ObjectDisposedException ex)
                    {
                        logger.ErrorException("Failed to read recorded stream!", ex);
                    }
                }

                return result;
            }
        }

        /// <summary>
        /// Create the form data for an upload and play request.
        /// </summary>
        /// <returns></returns>

        public Dictionary<FormData, object> BuildUploadPlayMsgInMultiForm(string messageId, List<byte[]> AudioBuffer, int StartPos, int SpeedPercent, int Volume)
        {
            using (endLogger.LogMethod())
            {
                // Create the Call Control XML.
                StringBuilder controlDataXml = CxnRestSvcHelper.BuildCallControlData(opType.PLAY, resourceType.MESSAGE, messageId, StartPos, SpeedPercent,Volume);
                // Each FormData key is a new instance, so the entries stay separate unless
                // FormData defines its own equality.
                Dictionary<FormData, object> result = new Dictionary<FormData, object>();

                // Add the call control xml in form data with flag isAttachment = false.
                result.Add(new FormData()
                {
                    Name = "message",
                    IsAttachment = false,
                    ContentType = "application/xml"
                }, controlDataXml);

                logger.Debug("Call Control data added to Multi form.");
                try
                {
                    // Add every audio buffer in form data with content-type = application/wav and isAttachment = false.
                    if (AudioBuffer != null && AudioBuffer.Count > 0)
                    {
                        // Each buffer gets its own part named by index, so three buffers become
                        // voicemessage0, voicemessage1 and voicemessage2, all with content type
                        // application/wav.
                        for (int i = 0; i < AudioBuffer.Count; i++)
                        {
                            // Add Wav audio Attachment into form data
                            result.Add(new FormData()
                            {
                                IsAttachment = false,
                                Name = "voicemessage" + i,
                                ContentType = "application/wav",
                            }, AudioBuffer[i]);
                        }
                        logger.Debug("Audio Attachments added to Multi form.");
                    }
                    else
                    {
                        // With no audio the form still carries the call control part and is
                        // returned, so the caller has to handle a request that has nothing to
                        // play.
                        logger.Error("AudioBuffer is null, Can not Build Multi form Data for Upload and Play.");
                    }
                }
                catch (Exception ex)
                {
                    // Any exception while adding parts is logged as a warning. The parts added
                    // before the failure stay in the returned dictionary.
                    logger.WarnException("Exception while getting audio from attachments", ex);
                }

                return result;
            }
        }

        /// <summary>
        /// Get the COS setting for secure message access by resolving the user secure messaging configuration.
        /// </summary>
        /// <param name="serverError">server error, if any.</param> 
        /// <returns>The secure message access setting.</returns>
        private CxnRestSvcConstants.RequireSecureMessage GetUserCosSettingForSecureMsg(ref ServerError serverError, bool preAuthenticate)
        {
            using (endLogger.LogMethod())
            {
                /// form the uri path for accessing the resource
                HttpWebResponse response = null;
                try
                {
                    // The COS resource is the user's class of service. This method reads only its
                    // secure-message requirement.
                    string pathName = CxnRestSvcHelper.BuildUri(UserCosPath, m_Server);

                    /// send the request
                    response = CxnRestSvcHelper.HttpGetXml(pathName, m_Server, preAuthenticate);
                    // preAuthenticate is passed through to HttpGetXml. The public getter sets it
                    // to true and TestAccountSettings sets it to false.
                    if (response != null)
                    {
                        /// process the response
                        var cos = (Cos)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(Cos));

                        // Get the secure message setting.
                        if (cos != null)
                            return (CxnRestSvcConstants.RequireSecureMessage)cos.RequireSecureMessages;
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            serverError = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, serverError))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is standalone or host name has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);
                                            string pathNameNew = CxnRestSvcHelper.BuildUri(UserCosPath, m_Server);
                                            logger.Info("pathname new:" + pathNameNew);
                                            responseNew = CxnRestSvcHelper.HttpGetXml(pathNameNew, m_Server, preAuthenticate);
                                            if (responseNew != null)
                                            {
                                                /// process the response
                                                var cos = (Cos)CxnRestSvcHelper.GetDataObjectFromResponse(responseNew, typeof(Cos));

                                                // Get the secure message setting.
                                                if (cos != null)
                                                    return (CxnRestSvcConstants.RequireSecureMessage)cos.RequireSecureMessages;
                                            }
                                        }
                                        catch (WebException e)
                                        {
                                            logger.Info("exception thrown while gting data from sub", e.ToString());
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                            // Logged after any failover attempt in the WebException path, whether
                            // or not the failover was tried.
                            logger.Info("exception" + ex.ToString());
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }

                // The log text names a different default than the value actually returned below.
                logger.Error("Failed to retrieve the COS setting of user. Using the default setting as Ask");
                // Every failure path, including a COS object that could not be parsed, returns
                // NEVER. Callers cannot tell this fallback from a real NEVER setting except
                // through serverError.
                return CxnRestSvcConstants.RequireSecureMessage.NEVER;
            }
        }
    
    /// <summary>
        /// Check whether the REST user has access to speech-to-text transcription.
        /// </summary>
        /// <param name="serverError"></param>
        /// <returns>The speech-to-text access of the user.</returns>
        public STTAccess IsSpeechToTextEnabled(ref ServerError serverError)
        {
            using (endLogger.LogMethod())
            {
                /// form the uri path for accessing the resource
                HttpWebResponse response = null;
                try
                {
                    string pathName = CxnRestSvcHelper.BuildUri(UserCosPath, m_Server);

                    /// send the request
                    response = CxnRestSvcHelper.HttpGetXml(pathName, m_Server);
                    if (response != null)
                    {
                        /// process the response
                        var cos = (Cos)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(Cos));

                        // Transcription requires AccessSTT. When it is false, or the COS cannot be
                        // read, the method reaches the NotEnabled return at the end.
                        if (cos != null && cos.AccessSTT)
                        {
                            int enableStt = cos.EnableSTTSecureMessage;
                            // EnableSTTSecureMessage values 1 and 2 both extend transcription to
                            // secure messages. For example, 2 gives EnabledForAllMessages.
                            if (enableStt == 1 || enableStt == 2)
                            {
                                return STTAccess.EnabledForAllMessages;
                            }
                            else
                            {
                                // Any other value, such as 0, limits transcription to non-secure
                                // messages.
                                return STTAccess.EnabledForNonSecureMessages;
                            }
                        }
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Declared outside the using block, unlike in the other methods, but it is
                        // assigned and closed only inside the failover branch.
                        HttpWebResponse responseNew = null;
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            serverError = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, serverError))
                            {
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is standalone or host name has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);
                                            string pathNameNew = CxnRestSvcHelper.BuildUri(UserCosPath, m_Server);
                                            logger.Info("pathname new:" + pathNameNew);
                                            responseNew = CxnRestSvcHelper.HttpGetXml(pathNameNew, m_Server);
                                            if (responseNew != null)
                                            {
                                                /// process the response
                                                var cos = (Cos)CxnRestSvcHelper.GetDataObjectFromResponse(responseNew, typeof(Cos));
                                                if (cos != null && cos.AccessSTT)
                                                {
                                                    int enableStt = cos.EnableSTTSecureMessage;
                                                    if (enableStt == 1 || enableStt == 2)
                                                    {
                                                        return STTAccess.EnabledForAllMessages;
                                                    }
                                                    else
                                                    {
                                                        return STTAccess.EnabledForNonSecureMessages;
                                                    }
                                                }
                                            }
                                        }
                                        catch (WebException)
                                        {
                                            logger.Info("exception thrown while gting data from sub");
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }

                // Reached on any failure or when AccessSTT is false. Only the WebException paths
                // set serverError.
                return STTAccess.NotEnabled;
            }
        }

        /// <summary>
        /// Get the COS setting for secure message access by resolving the user secure messaging configuration.
        /// </summary>
        /// <param name="serverError">server error, if any.</param> 
        /// <returns>The secure message access setting.</returns>
        public CxnRestSvcConstants.RequireSecureMessage GetUserCosSettingForSecureMsg(ref ServerError serverError)
        {
            // Public entry point that always pre-authenticates the COS request.
            return GetUserCosSettingForSecureMsg(ref serverError, true);
        }

        /// <summary>
        /// Sends the same COS request without pre-authentication and throws away the setting. Only
        /// the serverError it fills tells the caller whether the account settings work.
        /// </summary>
        public void TestAccountSettings(ref ServerError serverError)
        {
            GetUserCosSettingForSecureMsg(ref serverError, false);
        }

        /// <summary>
        /// Get the user SMTP address.
        /// </summary>
        /// <param name="serverError">server error, if any.</param> 
        /// <returns>The user SMTP address.</returns>
        public string GetUserSmtpAddress(ref ServerError serverError)
        {
            using (endLogger.LogMethod())
            {
                /// form the uri path for accessing the resource
                HttpWebResponse response = null;
                try
                {
                    string pathName = CxnRestSvcHelper.BuildUri(UserPath, m_Server);

                    /// send the request
                    response = CxnRestSvcHelper.HttpGetXml(pathName, m_Server);
                    // The SMTP address comes from the user resource's SmtpAddress field. A parsed
                    // user with no address returns that value rather than the empty-string
                    // fallback.
                    if (response != null)
                    {
                        /// process the response
                        var user = (User)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(User));

                        // Get the SMTP address.
                        if (user != null)
                            return user.SmtpAddress;
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            serverError = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, serverError))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine standalone or host name not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);
                                            string pathNameNew = CxnRestSvcHelper.BuildUri(UserPath, m_Server);
                                            logger.Info("pathname new:" + pathNameNew);
                                            responseNew = CxnRestSvcHelper.HttpGetXml(pathNameNew, m_Server);
                                            if (responseNew != null)
                                            {
                                                /// process the response
                                                var user = (User)CxnRestSvcHelper.GetDataObjectFromResponse(responseNew, typeof(User));

                                                // Get the SMTP address.
                                                if (user != null)
                                                    return user.SmtpAddress;
                                            }
                                        }
                                        catch (WebException e)
                                        {
                                            logger.Info("exception thrown while gting data from sub", e.ToString());
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }

                logger.Error("Failed to retrieve the SMTP Address of the user. Return empty string.");
                // An empty string, not null, marks failure, so callers check for empty.
                return "";
            }
        }


        /// <summary>
        /// Reports the send quota of the mailbox: MailboxSendQuotaExceeded when IsSendQuotaExceeded
        /// is true, None when it is false, and a mapped ServerError when the request fails.
        /// </summary>
        public ServerError CheckIsMailboxQuotaExceeded()
        {
            using (endLogger.LogMethod())
            {
                // Starts as None, so a mailbox that parses with the quota not exceeded, or fails
                // to parse, reports None.
                ServerError result = ServerError.None;
                HttpWebResponse response = null;
                try
                {
                    string fullpath = CxnRestSvcHelper.BuildUri(MailboxPath, m_Server);
                    response = CxnRestSvcHelper.HttpGetXml(fullpath, m_Server);
                    if (response != null)
                    {
                        var mailbox = (Mailbox)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(Mailbox));
                        if (mailbox != null)
                        {
                            // The mailbox resource's own flag decides the result. This is separate
                            // from the quota error code that HandleErrorDetails looks for in error
                            // bodies.
                            if (mailbox.IsSendQuotaExceeded)
                            {
                                result = ServerError.MailboxSendQuotaExceeded;
                            }
                        }
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            // The error mapped from the first failure stays in result unless the
                            // retry finds the quota exceeded. A successful retry with the quota
                            // not exceeded still returns this earlier error.
                            result = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, result))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine standalone or host name has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);
                                            string pathNameNew = CxnRestSvcHelper.BuildUri(MailboxPath, m_Server);
                                            logger.Info("pathname new:" + pathNameNew);
                                            responseNew = CxnRestSvcHelper.HttpGetXml(pathNameNew, m_Server);
                                            if (responseNew != null)
                                            {
                                                /// process the response
                                                var mailbox = (Mailbox)CxnRestSvcHelper.GetDataObjectFromResponse(responseNew, typeof(Mailbox));
                                                if (mailbox != null)
                                                {
                                                    if (mailbox.IsSendQuotaExceeded)
                                                    {
                                                        result = ServerError.MailboxSendQuotaExceeded;
                                                    }
                                                }
                                            }
                                        }
                                        catch (WebException e)
                                        {
                                            logger.Info("exception thrown while gting data from sub" + e.ToString());
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }
                // One return for every path, so the finally has closed the first response before
                // the value leaves the method.
                return result;
            }
        }

        /// <summary>
        /// Reads the user's location resource. GetRecordingFormat uses it to find the id of the
        /// default wave format.
        /// </summary>
        private ConnectionLocation GetLocation(ref ServerError serverError)
        {
            using (endLogger.LogMethod())
            {
                /// form the uri path for accessing the resource
                HttpWebResponse response = null;
                try
                {
                    string pathName = CxnRestSvcHelper.BuildUri(LocationPath, m_Server);

                    /// send the request
                    response = CxnRestSvcHelper.HttpGetXml(pathName, m_Server);
                    if (response != null)
                    {
                        /// process the response
                        var location = (ConnectionLocation)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(ConnectionLocation));

                        // Get the voicemailbox info.
                        if (location != null)
                        {
                            // Returned from inside the try, so the finally still closes the
                            // response before the caller uses the parsed object.
                            return location;
                        }
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            serverError = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, serverError))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is standalone or host name not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);
                                            string pathNameNew = CxnRestSvcHelper.BuildUri(LocationPath, m_Server);

                                            responseNew = CxnRestSvcHelper.HttpGetXml(pathNameNew, m_Server);
                                            logger.Info("pathname new:" + pathNameNew);
                                            if (responseNew != null)
                                            {
                                                /// process the response
                                                var location = (ConnectionLocation)CxnRestSvcHelper.GetDataObjectFromResponse(responseNew, typeof(ConnectionLocation));

                                                // Get the voicemailbox info.
                                                if (location != null)
                                                {
                                                    return location;
                                                }
                                            }
                                        }
                                        catch (WebException)
                                        {
                                            logger.Info("exception thrown while gting data from sub");
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }

                logger.Error("Failed to retrieve the location ");
                // Null marks failure, and GetRecordingFormat turns it into WaveFmt.UNKNOWN.
                return null;
            }
        }

        /// <summary>
        /// Get recording format for user from server
        /// </summary>
        /// <param name="serverError"></param>
        /// <returns></returns>
        public WaveFmt GetRecordingFormat(ref ServerError serverError)
        {
            using (endLogger.LogMethod())
            {
                // The recording format takes two requests: the location first, then the wave
                // format that the location points to. A failed first step ends the method before
                // any second request is sent.
                ConnectionLocation location = GetLocation(ref serverError);
                if (location == null)
                {
                    // serverError has already been set by GetLocation if that request failed.
                    return WaveFmt.UNKNOWN;
                }

                /// form the uri path for accessing the resource
                HttpWebResponse response = null;
                WaveFormat waveFormat = null;
                try
                {
                    // The format id is appended as a path segment. With id "X" the relative path
                    // is "/vmrest/waveformats/X".
                    string pathName = CxnRestSvcHelper.BuildUri(string.Format(CultureInfo.InvariantCulture, "{0}/{1}", WaveformatPath, location.DefaultWaveFormatObjectId), m_Server);

                    /// send the request
                    response = CxnRestSvcHelper.HttpGetXml(pathName, m_Server);
                    if (response != null)
                    {
                        /// process the response
                        waveFormat = (WaveFormat)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(WaveFormat));
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            serverError = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, serverError))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is standalone or host name not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);
                                            // The location from the first step is reused as is.
                                            // Only the wave-format request is repeated against the
                                            // new host.
                                            string pathNameNew = CxnRestSvcHelper.BuildUri(string.Format(CultureInfo.InvariantCulture, "{0}/{1}", WaveformatPath, location.DefaultWaveFormatObjectId), m_Server);
                                            logger.Info("pathname new:" + pathNameNew);
                                            responseNew = CxnRestSvcHelper.HttpGetXml(pathNameNew, m_Server);
                                            if (responseNew != null)
                                            {
                                                /// process the response
                                                waveFormat = (WaveFormat)CxnRestSvcHelper.GetDataObjectFromResponse(responseNew, typeof(WaveFormat));
                                            }
                                        }
                                        catch (WebException e)
                                        {
                                            logger.Info("exception thrown while gting data from sub" + e.ToString());
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }
                // A format that failed to parse, on either attempt, leaves waveFormat null and
                // gives UNKNOWN.
                if (waveFormat != null)
                {
                    // The numeric FormatTag from the server is cast directly to WaveFmt. A tag
                    // with no matching enum member still produces that numeric value.
                    return (WaveFmt)waveFormat.FormatTag;
                }
                return WaveFmt.UNKNOWN;
            }
        }

        /// <summary>
        /// From an attachment uri, retrieve the text out of the attachment. 
        /// </summary>
        /// <param name="attachURI">Specified text attachment URI.</param>
        /// <param name="serverError">detailed server error for further display.</param>
        /// <returns>Text data.</returns>
        protected StringBuilder GetTextAttachment(string attachURI, ref ServerError serverError)
        {
            using (endLogger.LogMethod())
            {
                // Starts empty. A request that throws WebException and is not recovered returns
                // this empty builder rather than null.
                StringBuilder sb = new StringBuilder();
                HttpWebResponse response = null;
                try
                {
                    string fullpath = CxnRestSvcHelper.BuildUri(attachURI, m_Server);
                    response = CxnRestSvcHelper.HttpGetXml(fullpath, m_Server);
                    if (response != null)
                    {
                        // A non-OK reply returns null right away, after mapping the status into
                        // serverError. The finally block still closes the response.
                        if (!response.StatusCode.Equals(HttpStatusCode.OK))
                        {
                            serverError = HandleErrorDetails(response);

                            // Null here, and an empty builder after an exception, both mean no
                            // text, so callers check for both.
                            return null;
                        }

                        Stream stream = response.GetResponseStream();
                        if (stream != null)
                        {
                            StreamReader strReader = new StreamReader(stream);
                            if (strReader != null)
                            {
                                // StreamReader detects the encoding from a byte order mark and
                                // otherwise reads UTF-8. The whole attachment is loaded into
                                // memory.
                                sb.Append(strReader.ReadToEnd());
                            }
                        }
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            serverError = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, serverError))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is standalone or host name has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);
                                            string fullPathNew = CxnRestSvcHelper.BuildUri(attachURI, m_Server);
                                            logger.Info("pathname new:" + fullPathNew);
                                            responseNew = CxnRestSvcHelper.HttpGetXml(fullPathNew, m_Server);
                                            if (responseNew != null)
                                            {
                                                if (!responseNew.StatusCode.Equals(HttpStatusCode.OK))
                                                {
                                                    serverError = HandleErrorDetails(responseNew);
                                                    // Returns null from inside the nested try. Both
                                                    // finally blocks still run and close the two
                                                    // responses.
                                                    return null;
                                                }

                                                Stream streamNew = responseNew.GetResponseStream();
                                                if (streamNew != null)
                                                {
                                                    StreamReader strReader = new StreamReader(streamNew);
                                                    if (strReader != null)
                                                    {
                                                        sb.Append(strReader.ReadToEnd());
                                                    }
                                                }
                                            }
                                        }
                                        catch (WebException e)
                                        {
                                            logger.Info("exception thrown while gting data from sub" + e.ToString());
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }

                // Holds the attachment text from whichever attempt succeeded, or stays empty.
                return sb;
            }
        }

        /// <summary>
        /// From a message id, retrieve the transcription text out of the text attachment. 
        /// </summary>
        /// <param name="messageDbId">Specified text attachment URI.</param> 
        /// <param name="serverError">error, if any.</param> 
        /// <returns>List text attachments.</returns>
        public ReadOnlyCollection<string> GetTextAttachmentList(string messageDbId, ref ServerError serverError)
        {
            // Unlike the other methods, this one keeps the LogMethod scope in a variable so its
            // errors are logged through the same end-point logger.
            using (NLoggerEndPoint methodLogger = endLogger.LogMethod())
            {
                List<string> attachmentList = new List<string>();
                // Three requests run in sequence: resolve the id to a details URI, list the
                // transcription attachments, then fetch each one. All of them share the same
                // serverError.
                string msgURI = GetMessageURI(messageDbId, ref serverError);
                // Fails on a missing URI or on any error left in serverError. A URI found in the
                // deleted folder after the inbox search failed with an error is still rejected
                // here.
                if (msgURI == null || msgURI.Length == 0 || serverError != ServerError.None)
                {
                    methodLogger.Error("Failed to retrieve the message URI from message Db Id {0}. {1}", messageDbId, ServerErrorUtils.GetLocalizedServerErrorString(serverError));
                    return attachmentList.AsReadOnly();
                }
                else
                {
                    if (msgURI != null && msgURI.Length > 0)
                    {
                        // msgURI already ends in "?details=true". It is passed as is so the
                        // attachment list request receives the detailed message.
                        var textAttachURIs = GetMessageTranscriptionTextAttachmentURI(msgURI, ref serverError);

                        if (textAttachURIs != null && serverError == ServerError.None)
                            foreach (string textAttachURI in textAttachURIs)
                            {
                                // Each text is fetched separately. serverError is not reset
                                // between fetches.
                                StringBuilder sbTranscriptionTextAtach = GetTextAttachment(textAttachURI, ref serverError);

                                // Once serverError has left None, every later text is logged as a
                                // failure and skipped, even if it downloaded correctly, because
                                // nothing resets the value.
                                if (sbTranscriptionTextAtach != null && sbTranscriptionTextAtach.ToString().Length > 0 && serverError == ServerError.None)
                                {
                                    attachmentList.Add(sbTranscriptionTextAtach.ToString());
                                }
                                else
                                {
                                    methodLogger.Error("Failed to retrieve the text attachment.{0}", ServerErrorUtils.GetLocalizedServerErrorString(serverError));
                                }
                            }
                        else
                        {
                            methodLogger.Error("Failed to retrieve the text attachment URI. Please see log file for details. {0}", ServerErrorUtils.GetLocalizedServerErrorString(serverError));
                            // Returns an empty list when the attachment URIs could not be listed.
                            // Callers cannot tell this from a message that has no transcription
                            // except through serverError.
                            return attachmentList.AsReadOnly();
                        }
                    }
                }
                // Holds the texts in attachment order, with failed or empty ones left out.
                return attachmentList.AsReadOnly();
            }
        }

        /// <summary>
        /// Returns the server version string read from the version tag inside VersionInformation,
        /// or an empty string on failure. Only the error logging passes on why the call failed.
        /// </summary>
        public string GetUCXnVersion()
        {
            using (endLogger.LogMethod())
            {
                /// form the uri path for accessing the resource
                HttpWebResponse response = null;
                try
                {
                    string pathName = CxnRestSvcHelper.BuildUri(VersionPath, m_Server);

                    /// send the request
                    response = CxnRestSvcHelper.HttpGetXml(pathName, m_Server);
                    // The body is not deserialized into a type. GetTagValueFromResponse extracts
                    // the single version value directly.
                    if (response != null)
                    {
                        /// process the response
                        return CxnRestSvcHelper.GetTagValueFromResponse(response, "VersionInformation", "version");
                    }
                }
                catch (WebException ex)
                {
                    if (ex != null)
                    {
                        // Handle error with correct response
                        using (HttpWebResponse errorResponse = (HttpWebResponse)ex.Response)
                        {
                            ServerError error = HandleErrorDetails(errorResponse);
                            if (!WebAPIHelper.IsConnectionaAvailable(ex, error))
                            {
                                HttpWebResponse responseNew = null;
                                string hostnameNew = null;
                                // try sub
                                if (!m_Server.RequiresUsernameAndPassword())
                                {
                                    hostnameNew = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(Mailboxdn, "SIBServer");
                                    if (m_Server.HostName == hostnameNew)
                                    {
                                        logger.Info("either the machine is standalone or host name has not yet been updated on exchange");
                                    }
                                    else
                                    {
                                        try
                                        {
                                            m_Server.HostName = hostnameNew;
                                            // Update the state of the server to connected if not already.
                                            if (m_Server.m_State == ServerState.NotConnected)
                                                m_Server.m_State = ServerState.Connected;

                                            // Save the latest data.
                                            m_Server.RegistryKey.SetValue("Host", hostnameNew);
                                            string pathNameNew = CxnRestSvcHelper.BuildUri(VersionPath, m_Server);
                                            logger.Info("pathname new:" + pathNameNew);
                                            responseNew = CxnRestSvcHelper.HttpGetXml(pathNameNew, m_Server);
                                            if (responseNew != null)
                                            {
                                                /// process the response
                                                return CxnRestSvcHelper.GetTagValueFromResponse(responseNew, "VersionInformation", "version");
                                            }
                                        }
                                        catch (WebException e)
                                        {
                                            logger.Info("exception thrown while gting data from sub" + e.ToString());
                                        }
                                        finally
                                        {
                                            CloseResponse(responseNew);
                                        }
                                    }
                                }
                            }
                            // The mapped ServerError is only logged, since the method returns a
                            // string and has no error parameter.
                            logger.Info(" Server error exception during fetching the UCXn version", error.ToString());
                        }
                    }
                }
                finally
                {
                    CloseResponse(response);
                }

                logger.Error("Failed to retrieve the unity connection version. Return empty string.");
                // An empty string marks failure, the same convention as GetUserSmtpAddress.
                return "";
            }
        }
    }
}
