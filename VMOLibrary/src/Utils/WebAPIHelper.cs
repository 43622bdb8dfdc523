/*
 * Pairs one outgoing WebRequest with the server it targets and registers the pair in a shared
 * static list so the process-wide certificate callback can work out which server a TLS handshake
 * belongs to. Initialize must run first to install that callback, and each helper should be
 * disposed so it leaves the list. GetResponse refuses to send when the server still needs
 * credentials. The logging helpers mask passwords in login URLs before writing them.
 */
using System;
using System.Globalization;
using System.Linq;
using System.Net;
using System.Net.Security;
using System.Security.Cryptography.X509Certificates;
using System.Text.RegularExpressions;
using VMOLibrary.Servers;
using VMOLibrary.Exceptions;
using System.Collections.Generic;
using NLog;
using VMOLibrary.Logger;

namespace VMOLibrary.Utils
{
    //deals with VMO server requests/responses.
    public class WebAPIHelper : IDisposable
    {
        #region Static Fields
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("WebAPIHelper");
        /// <summary>
        /// Registry searched by the certificate callback; all access goes through a lock on the
        /// list itself, because handshakes can run on other threads.
        /// </summary>
        private static List<WebAPIHelper> m_Helpers = new List<WebAPIHelper>();

        #endregion

        #region IDisposable Members
        private bool is_disposed;
        /// <summary>
        /// Fallback match for the certificate callback: any request URI containing this text,
        /// ignoring case, is tied to this helper's server.
        /// </summary>
        private string m_GenericServer = string.Empty;
        private WebRequest m_Request;
        private BaseServer m_Server;

        public WebAPIHelper(BaseServer server, WebRequest request)
        {
            if (server == null)
            {
                throw new ArgumentNullException("server");
            }

            m_Request = request;
            m_Server = server;

            lock (m_Helpers)
            {
                // Registration happens at construction, so the helper must exist before the
                // request is sent or the callback will not find it.
                m_Helpers.Add(this);
            }
        }

        /// <summary>
        /// finalize/destructor for class WebAPI
        /// </summary>
        ~WebAPIHelper()
        {
            Dispose(false);
        }

        public string GenericServer
        {
            get { return m_GenericServer; }
            set { m_GenericServer = value; }
        }

        public WebRequest Request
        {
            get { return m_Request; }
        }

        public BaseServer Server
        {
            get { return m_Server; }
        }
        #endregion

        #region IDisposable Members

        private static bool CertificateValidationCallback(Object sender, X509Certificate certificate, X509Chain chain, System.Net.Security.SslPolicyErrors sslPolicyErrors)
        {
            bool res = false;

            HttpWebRequest req = sender as HttpWebRequest;
            string URI = req.RequestUri.ToString();

            //ensure that you are connecting to and sending data to 1 of our dcc's only

            logUrl(LogLevel.Info, String.Format(CultureInfo.InvariantCulture, "Certificate Callback: url={0}", formatURL(URI)));

            WebAPIHelper helper = null;
            lock (m_Helpers)
            {
                // The exact request object is tried first; the GenericServer substring match
                // covers requests that aren't registered themselves.
                helper = m_Helpers.FirstOrDefault(x => x.Request == req);
                if (helper == null)
                {
                    helper = m_Helpers.FirstOrDefault(x => !string.IsNullOrEmpty(x.m_GenericServer) && URI.IndexOf(x.m_GenericServer, StringComparison.OrdinalIgnoreCase) > -1);
                }
            }
            // With no matching helper the result stays false, so handshakes to hosts no helper
            // knows about are rejected.
            if (helper != null)
            {
                if (sslPolicyErrors == SslPolicyErrors.None)
                {
                    res = true;
                }
                else
                {
                    // With policy errors the handshake is accepted only if the matched server does
                    // not require valid certificates.
                    res = !helper.Server.RequireValidCertificates;
                }
            }
            return res;
        }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        /// <summary>
        /// Detects if the exception raised is network error for timeout or server unavailability
        /// </summary>
        /// <param name="e">Webexception</param>
        /// <param name="se">Server error object</param>
        /// <returns>true if no network error, false otherwise</returns>
        public static bool IsConnectionaAvailable(WebException e, ServerError se)
        {
            // A timeout, a failed connect or a temporarily unavailable service all count as no
            // connection; any other error means the server was reached.
            if (e.Status == WebExceptionStatus.Timeout || se == ServerError.ServiceTempUnavailable || e.Status == WebExceptionStatus.ConnectFailure)
            {
                return false;
            }
            return true;
        }
        protected virtual void Dispose(bool disposing)
        {
            if (!is_disposed)
            {
                // Only an explicit Dispose removes the helper from the registry; the finalizer
                // path leaves the list unchanged.
                if (disposing)
                {
                    try
                    {
                        lock (m_Helpers)
                        {
                            m_Helpers.Remove(this);
                        }
                    }
                    catch
                    { }
                }
            }

            is_disposed = true;
        }

        public HttpWebResponse GetResponse()
        {
            //to facilitate catching of not-authenticated:
            if (m_Server.State == ServerState.NotAuthenticated && !m_Server.ReAuthenticate && m_Server.RequiresUsernameAndPassword())
            {
                throw new VMONotAuthenticatedException("Not Authenticated");
            }
            // The `as` cast gives null if the response is not HTTP.
            HttpWebResponse response = m_Request.GetResponse() as HttpWebResponse;

            return response;
        }

        public static void Initialize()
        {
            // Replaces the process-wide validation callback, so it affects every request made
            // through ServicePointManager.
            System.Net.ServicePointManager.ServerCertificateValidationCallback = new RemoteCertificateValidationCallback(CertificateValidationCallback);
        }


        public static void logUrl(LogLevel logLevel, string msg)
        {
            if (msg == null)
            {
                return;
            }

            // The message passes through formatURL, so passwords in login URLs are masked before
            // logging.
            string url = formatURL(msg);
            logger.LogIt(logLevel, url);
        }

        public static string formatURL(string URL)
        {
            if (URL == null) return null;
            Regex r = new Regex("j_security_check");
            if (r.IsMatch(URL))
            {
                // Example: "...j_security_check?j_username=a&password=secret" becomes
                // "...j_security_check?j_username=a&password=******".
                Regex rgx = new Regex("(.*)password=.*?($|\\&|\\s.*)");
                return rgx.Replace(URL, "$1password=******");
            }
            return URL;
        }
        #endregion

    }
}
