using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Net;
using System.Text;
using System.Xml;
using System.Xml.Serialization;
using Outlook = Microsoft.Office.Interop.Outlook;
using VMOLibrary.Logger;
using VMOLibrary.Servers;
using VMOLibrary.Utils;

namespace VMOLibrary.CnxRestSvc
{
    /// <summary>
    /// Requests to the server's REST service (/vmrest/...) and the XML they carry. Requests go out
    /// with the server's user name and password (or, for single sign-on, its SIB token) and are
    /// registered with WebAPIHelper, which checks the server's certificate and refuses requests
    /// while the server is known not to be authenticated. Failed requests throw WebException.
    /// </summary>
    public static class CxnRestSvcHelper
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("CxnRestSvcHelper");

        /// <summary>
        /// Makes the absolute URI of a server-relative path such as "/vmrest/user/cos":
        /// {https|http}://{host}{path}. A host holding a colon (an IPv6 address, or host:port) is
        /// put in brackets the way the TRaP client does, so "[::1]:8080" is kept as it is.
        /// </summary>
        public static string BuildUri(string path, BaseServer server)
        {
            string hostName = server.HostName;
            if (hostName.IndexOf("[", StringComparison.Ordinal) != -1)
            {
                if (hostName.IndexOf("]", StringComparison.Ordinal) == -1)
                {
                    hostName = hostName + "]";
                }
            }
            else if (hostName.IndexOf(":", StringComparison.Ordinal) != -1)
            {
                hostName = (hostName.IndexOf("]", StringComparison.Ordinal) != -1) ? "[" + hostName : "[" + hostName + "]";
            }

            return string.Format(CultureInfo.InvariantCulture, "{0}://{1}{2}", server.SecureCommunications ? "https" : "http",
                hostName, path.StartsWith("/", StringComparison.Ordinal) ? path : "/" + path);
        }

        /// <summary>
        /// GET of an XML resource, sending the credentials with the first request.
        /// </summary>
        public static HttpWebResponse HttpGetXml(string uri, BaseServer server)
        {
            return HttpGetXml(uri, server, true);
        }

        /// <summary>
        /// GET of an XML resource. Without preAuthenticate the credentials are sent only when the
        /// server asks for them (401 with WWW-Authenticate), which is how a test learns that they
        /// are wrong.
        /// </summary>
        public static HttpWebResponse HttpGetXml(string uri, BaseServer server, bool preAuthenticate)
        {
            return Send("GET", uri, server, null, null, preAuthenticate, 0);
        }

        /// <summary>
        /// POST of one body of the given content type (e.g. "application/xml").
        /// </summary>
        public static HttpWebResponse HttpPost(string uri, BaseServer server, string contentType, byte[] data)
        {
            return Send("POST", uri, server, contentType, data, true, 0);
        }

        /// <summary>
        /// POST of a multipart/form-data body, one part per entry in dictionary order.
        /// </summary>
        public static HttpWebResponse MultipartFormDataPost(string uri, BaseServer server, Dictionary<FormData, object> formData)
        {
            return MultipartFormDataPost(uri, server, formData, 0);
        }

        /// <summary>
        /// As MultipartFormDataPost, waiting up to timeout ms (0: the default) for the answer.
        /// </summary>
        internal static HttpWebResponse MultipartFormDataPost(string uri, BaseServer server, Dictionary<FormData, object> formData, int timeout)
        {
            using (logger.LogMethod())
            {
                string boundary = "----------" + Guid.NewGuid().ToString("N");
                using (MemoryStream body = new MemoryStream())
                {
                    foreach (KeyValuePair<FormData, object> part in formData)
                    {
                        byte[] content = part.Value as byte[] ?? Encoding.UTF8.GetBytes(part.Value == null ? "" : part.Value.ToString());
                        string contentType = part.Key.ContentType ?? ((part.Value is byte[]) ? "audio/wav" : "application/xml");
                        string header = string.Format(CultureInfo.InvariantCulture,
                            "--{0}\r\nContent-Disposition: form-data; name=\"{1}\"{2}\r\nContent-Type: {3}\r\n\r\n",
                            boundary, part.Key.Name, part.Key.IsAttachment ? "; filename=\"" + part.Key.Name + "\"" : "", contentType);
                        Write(body, Encoding.UTF8.GetBytes(header));
                        Write(body, content);
                        Write(body, Encoding.UTF8.GetBytes("\r\n"));
                    }
                    Write(body, Encoding.UTF8.GetBytes("--" + boundary + "--\r\n"));

                    return Send("POST", uri, server, "multipart/form-data; boundary=" + boundary, body.ToArray(), true, timeout);
                }
            }
        }

        /// <summary>
        /// Any request: method, optional body of contentType, timeout in ms (0: the default).
        /// </summary>
        internal static HttpWebResponse Send(string method, string uri, BaseServer server, string contentType, byte[] body, bool preAuthenticate, int timeout)
        {
            using (logger.LogMethod())
            {
                logger.Info("{0} {1}", method, uri);
                HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
                request.Method = method;
                request.Accept = "application/xml";
                if (timeout > 0)
                {
                    request.Timeout = timeout;
                }

                if (server.RequiresUsernameAndPassword())
                {
                    request.Credentials = new NetworkCredential(server.UserName, server.Password);
                    if (preAuthenticate)
                    {
                        request.Headers[HttpRequestHeader.Authorization] = "Basic " +
                            Convert.ToBase64String(Encoding.UTF8.GetBytes(server.UserName + ":" + server.Password));
                    }
                }
                else
                {
                    request.Headers.Add("SIBToken", server.SIBToken);
                }

                // Registered before any byte is sent, so the certificate check knows the request.
                using (WebAPIHelper helper = new WebAPIHelper(server, request))
                {
                    if (body != null)
                    {
                        request.ContentType = contentType;
                        request.ContentLength = body.Length;
                        using (Stream stream = request.GetRequestStream())
                        {
                            stream.Write(body, 0, body.Length);
                        }
                    }
                    return helper.GetResponse();
                }
            }
        }

        /// <summary>
        /// Reads the response body as an XML document of the given model type; null when the body
        /// is not one (e.g. empty, or another element).
        /// </summary>
        public static object GetDataObjectFromResponse(HttpWebResponse response, Type type)
        {
            using (logger.LogMethod())
            {
                try
                {
                    using (Stream stream = response.GetResponseStream())
                    {
                        return new XmlSerializer(type).Deserialize(stream);
                    }
                }
                catch (InvalidOperationException ex)
                {
                    logger.InfoException("The response is not a {0} document", type.Name, ex);
                    return null;
                }
            }
        }

        /// <summary>
        /// The text of the first child element named child of an element named tag in the response
        /// body, e.g. ("VersionInformation", "version"); empty when there is none.
        /// </summary>
        public static string GetTagValueFromResponse(HttpWebResponse response, string tag, string child)
        {
            using (logger.LogMethod())
            {
                try
                {
                    XmlDocument doc = new XmlDocument();
                    using (Stream stream = response.GetResponseStream())
                    {
                        doc.Load(stream);
                    }
                    foreach (XmlElement element in doc.GetElementsByTagName(tag))
                    {
                        XmlElement value = element[child];
                        if (value != null)
                        {
                            return value.InnerText;
                        }
                    }
                }
                catch (XmlException ex)
                {
                    logger.InfoException("The response is not XML", ex);
                }
                return string.Empty;
            }
        }

        /// <summary>
        /// The "message" part of a secure voice message: a Message with the item's subject and
        /// sensitivity, marked secure. The sender is the user the request authenticates as.
        /// </summary>
        public static StringBuilder BuildConnectionSecureMessageXml(BaseServer server, Outlook.MailItem item)
        {
            Message message = new Message
            {
                Subject = item.Subject,
                Sensitivity = (item.Sensitivity == Outlook.OlSensitivity.olPrivate) ? sensitivityType.Private : sensitivityType.Normal,
                Secure = true
            };
            logger.Debug("Secure message from account {0}", server.AccountName);
            return ToXml(message, null);
        }

        /// <summary>
        /// The "recipients" part of a secure voice message: &lt;Recipients&gt; with one
        /// &lt;Recipient&gt; (Type TO, CC or BCC, DisplayName, SmtpAddress) per recipient of the item.
        /// </summary>
        public static StringBuilder BuildRecipientsInXml(Outlook.MailItem item)
        {
            List<MessageRecipient> list = new List<MessageRecipient>();
            Outlook.Recipients recipients = item.Recipients;
            for (int i = 1; i <= recipients.Count; i++)
            {
                Outlook.Recipient recipient = recipients.Item(i);
                list.Add(new MessageRecipient
                {
                    Type = (recipient.Type == (int)Outlook.OlMailRecipientType.olCC) ? "CC" : (recipient.Type == (int)Outlook.OlMailRecipientType.olBCC) ? "BCC" : "TO",
                    DisplayName = recipient.Name,
                    SmtpAddress = recipient.Address
                });
            }
            return ToXml(list.ToArray(), new XmlRootAttribute("Recipients"));
        }

        /// <summary>
        /// A CallControl document for a call placed through /vmrest/calls: the operation on the
        /// resource (e.g. PLAY of a MESSAGE) from startPos ms at speed and volume percent. An empty
        /// resourceId is left out.
        /// </summary>
        public static StringBuilder BuildCallControlData(opType op, resourceType resType, string resourceId, int startPos, int speed, int volume)
        {
            CallControl control = new CallControl
            {
                op = op,
                opSpecified = true,
                resourceType = resType,
                resourceTypeSpecified = true,
                resourceId = string.IsNullOrEmpty(resourceId) ? null : resourceId,
                startPosition = startPos,
                startPositionSpecified = true,
                speed = speed,
                speedSpecified = true,
                volume = volume,
                volumeSpecified = true
            };
            return ToXml(control, null);
        }

        /// <summary>
        /// Serializes a model as a bare XML element (no declaration, no namespaces); root names the
        /// element when the model is an array.
        /// </summary>
        internal static StringBuilder ToXml(object model, XmlRootAttribute root)
        {
            StringBuilder sb = new StringBuilder();
            XmlSerializerNamespaces noNamespaces = new XmlSerializerNamespaces();
            noNamespaces.Add("", "");
            using (XmlWriter writer = XmlWriter.Create(sb, new XmlWriterSettings { OmitXmlDeclaration = true }))
            {
                XmlSerializer serializer = (root == null) ? new XmlSerializer(model.GetType()) : new XmlSerializer(model.GetType(), root);
                serializer.Serialize(writer, model, noNamespaces);
            }
            return sb;
        }

        private static void Write(Stream stream, byte[] bytes)
        {
            stream.Write(bytes, 0, bytes.Length);
        }
    }
}
