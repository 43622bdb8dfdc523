using System;
using System.Globalization;
using System.IO;
using System.Net;
using System.ServiceModel;
using VMOLibrary.Logger;
using VMOLibrary.Servers;
using VMOLibrary.SOAP.Unity7.Authentication;
using VMOLibrary.SOAP.Unity7.CallControl;
using VMOLibrary.TaskPanes;
using VMOLibrary.Utils;

namespace VMOLibrary.TRaP
{
    /// <summary>
    /// TRaP for the Unity servers over their SOAP services: Authentication opens a session for the
    /// user, CallControl places a call to the user's phone and plays or records over it. Each
    /// play or record logs in (or renews the session), places the call and hangs up at the end.
    /// </summary>
    class Unity7TrapImpl : UnityTrapImpl
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("Unity7TrapImpl");

        /// <summary>
        /// Paths of the two services below the server's host.
        /// </summary>
        private const string AUTHENTICATION_PATH = "soap/Authentication";
        private const string CALL_CONTROL_PATH = "soap/CallControl";

        /// <summary>
        /// Time allowed for a request that does not play or record.
        /// </summary>
        private const int REQUEST_TIMEOUT_MS = 60 * 1000;

        private string m_SessionId;                 // session of the logged-in user
        private string m_CallId;                    // the placed call, null when none

        public Unity7TrapImpl(BaseServer server)
            : base(server)
        {
        }

        /// <summary>
        /// Renews the open session, or logs in with the server's user name and password when there
        /// is none or the server refuses to renew it. Sets m_Connected; throws FaultException when
        /// the server refuses the login and CommunicationException, TimeoutException or
        /// WebException when it cannot be reached.
        /// </summary>
        internal override void Login()
        {
            using (logger.LogMethod())
            {
                try
                {
                    if (m_SessionId != null)
                    {
                        try
                        {
                            m_SessionId = Authentication(a => a.RenewLogin(new RenewLoginRequest(m_SessionId))).sessionId;
                            m_Connected = !string.IsNullOrEmpty(m_SessionId);
                            if (m_Connected)
                                return;
                        }
                        catch (FaultException ex)
                        {
                            logger.Info("Session not renewed ({0}), logging in again", ex.Message);
                        }
                    }
                    m_SessionId = Authentication(a => a.Login(new LoginRequest(m_Server.UserName, m_Server.Password))).sessionId;
                    m_Connected = !string.IsNullOrEmpty(m_SessionId);
                }
                catch
                {
                    m_SessionId = null;
                    m_Connected = false;
                    throw;
                }
            }
        }

        /// <summary>
        /// Verifies the server name and the user name and password by logging in and out.
        /// </summary>
        public ServerError VerifyServer()
        {
            using (logger.LogMethod())
            {
                try
                {
                    Login();
                    Authentication(a => a.Logout(new LogoutRequest(m_SessionId)));
                    m_SessionId = null;
                    m_Connected = false;
                    return ServerError.None;
                }
                catch (FaultException ex)
                {
                    logger.Info("Login refused: {0}", ex.Message);
                    return ServerError.Unauthorized;
                }
                catch (Exception ex) when (IsRequestFailure(ex))
                {
                    logger.Info(ex.Message);
                    // An HTTP error status means something answered that is not the service.
                    WebException webEx = (ex as WebException) ?? (ex.InnerException as WebException);
                    if (webEx != null && webEx.Status == WebExceptionStatus.ProtocolError)
                        return ServerError.ServerNotFound;
                    return ServerError.NoConnectivity;
                }
            }
        }

        /// <summary>
        /// Places a call between the server and the user's phone number, hanging up a call still
        /// open. Raises CallingStarted and CallingComplete; sets m_PhoneConnected on success.
        /// </summary>
        protected override void PlaceCall()
        {
            using (logger.LogMethod())
            {
                if (m_PhoneConnected)
                    Hangup();

                GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingStarted));
                if (string.IsNullOrEmpty(m_Server.PhoneNumber))
                {
                    logger.Error("No phone number was specified");
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete, false, TrapError.TRAP_E_NO_PHONE_NUMBER));
                    return;
                }
                try
                {
                    if (!m_Connected)
                        Login();
                    m_CallId = CallControl(REQUEST_TIMEOUT_MS, c => c.PlaceCall(new PlaceCallRequest(m_SessionId, m_Server.PhoneNumber))).callId;
                    m_PhoneConnected = true;
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete));
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Unable to place the call", ex);
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete, false, ToTrapError(ex)));
                }
            }
        }

        /// <summary>
        /// Hangs up the placed call, stopping audio in progress first. A call the server already
        /// ended is not an error.
        /// </summary>
        protected override void Hangup()
        {
            using (logger.LogMethod())
            {
                if (m_CallId != null && AudioInProgress())
                    StopAudio(null);

                string callId = m_CallId;
                m_CallId = null;
                m_PhoneConnected = false;
                if (callId == null || !m_Connected)
                    return;
                try
                {
                    CallControl(REQUEST_TIMEOUT_MS, c => c.Hangup(new HangupRequest(m_SessionId, callId)));
                }
                catch (Exception ex)
                {
                    TrapError error = ToTrapError(ex);
                    if (error != TrapError.TRAP_E_NO_CONNECTION)
                    {
                        logger.ErrorException("Unable to hang up", ex);
                        GenerateEvent(new AsyncEventArgs(this, TrapEvent.Error, false, error));
                    }
                }
            }
        }

        /// <summary>
        /// Plays a message over the phone: the message MsgID names, or the last recording when
        /// MsgID is empty. Raises PlayingStarted, then PlayingStopped when the message ends, is
        /// stopped or fails.
        /// </summary>
        protected override void Playback(String MsgID, Int32 StartPosInMS, Int32 SpeedPercent, Int32 Volume)
        {
            using (logger.LogMethod())
            {
                string messageId = string.IsNullOrEmpty(MsgID) ? m_AudioID : MsgID;
                if (string.IsNullOrEmpty(messageId))
                {
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped, false, TrapError.TRAP_E_AUDIO_NOT_AVAILABLE));
                    return;
                }
                if (AudioInProgress())
                {
                    logger.Error("Audio operation already in progress.");
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped, false, TrapError.TRAP_E_CONNECTION_IN_USE));
                    return;
                }
                if (!Connect())
                {
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped));
                    return;
                }
                try
                {
                    m_AudioState = AudioState.Playing;
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStarted));
                    // The answer comes when playing ends; AudioControl sets time_out from the
                    // message's duration.
                    int timeout = Math.Max(AudioControl.time_out, REQUEST_TIMEOUT_MS);
                    CallControl(timeout, c => c.Play(new PlayRequest(m_SessionId, m_CallId, messageId, StartPosInMS, SpeedPercent, Volume)));
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped));
                }
                catch (Exception ex)
                {
                    TrapError error = ToTrapError(ex);
                    logger.ErrorException("Unable to play", ex);
                    // A call that ended while playing just ends the playback.
                    if (error == TrapError.TRAP_E_NO_CONNECTION)
                        GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped));
                    else
                        GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped, false, error));
                }
                finally
                {
                    m_AudioState = AudioState.None;
                    Hangup();
                }
            }
        }

        /// <summary>
        /// Records over the phone into the last recording (a new one when there is none), from
        /// StartPos on. Raises RecordingStarted, then RecordingStopped; the recording's id is kept
        /// in m_AudioID.
        /// </summary>
        protected override void Record(Int32 StartPos, Int32 MinLength, Int32 MaxLength)
        {
            using (logger.LogMethod())
            {
                if (AudioInProgress())
                {
                    logger.Error("Audio operation already in progress.");
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.RecordingStopped, false, TrapError.TRAP_E_CONNECTION_IN_USE));
                    return;
                }
                if (!Connect())
                {
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.RecordingStopped, false, TrapError.TRAP_E_NO_CONNECTION));
                    return;
                }
                try
                {
                    m_AudioState = AudioState.Recording;
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.RecordingStarted));
                    // Ten seconds more than the longest recording.
                    RecordResponse res = CallControl(MaxLength + 10 * 1000,
                        c => c.Record(new RecordRequest(m_SessionId, m_CallId, m_AudioID, StartPos, MinLength, MaxLength)));
                    if (!string.IsNullOrEmpty(res.messageId))
                        m_AudioID = res.messageId;
                    logger.Debug("Recording stopped AudioID = {0}", m_AudioID);
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.RecordingStopped));
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Unable to record", ex);
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.RecordingStopped, false, ToTrapError(ex)));
                }
                finally
                {
                    m_AudioState = AudioState.None;
                    Hangup();
                }
            }
        }

        /// <summary>
        /// Stops playing or recording on the call; the call stays up. Raises StopStarted and
        /// StopComplete.
        /// </summary>
        protected override void StopAudio(String MsgID)
        {
            using (logger.LogMethod())
            {
                GenerateEvent(new AsyncEventArgs(this, TrapEvent.StopStarted));
                string callId = m_CallId;
                try
                {
                    if (callId != null && AudioInProgress())
                        CallControl(REQUEST_TIMEOUT_MS, c => c.Stop(new StopRequest(m_SessionId, callId)));
                    m_AudioState = AudioState.None;
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.StopComplete));
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Unable to stop audio", ex);
                    m_AudioState = AudioState.None;
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.StopComplete, false, ex.Message));
                }
            }
        }

        /// <summary>
        /// The Unity services have no audio download: raises DownloadComplete with failure.
        /// </summary>
        protected override void FileDownload(String MsgID)
        {
            GenerateEvent(new AsyncEventArgs(this, TrapEvent.DownloadStarted));
            logger.Error("Audio download is not supported by Unity");
            GenerateEvent(new AsyncEventArgs(this, TrapEvent.DownloadComplete, false, TrapError.TRAP_E_AUDIO_NOT_AVAILABLE));
        }

        /// <summary>
        /// Upload is not supported by the Unity services.
        /// </summary>
        protected override void FileUpload(MemoryStream data)
        {
            throw new NotSupportedException("FileUpload on Unity is not supported server side");
        }

        /// <summary>
        /// Logs in and places the call when none is up. On a failed login raises Error with the
        /// reason; a failed call has raised CallingComplete. Returns whether the call is up.
        /// </summary>
        private bool Connect()
        {
            try
            {
                Login();
            }
            catch (Exception ex)
            {
                logger.ErrorException("Unable to log in", ex);
                GenerateEvent(new AsyncEventArgs(this, TrapEvent.Error, false, ToTrapError(ex)));
                return false;
            }
            if (!m_PhoneConnected)
                PlaceCall();
            return m_PhoneConnected;
        }

        /// <summary>
        /// Address of a service: http or https per the server's setting, at its host (a bare
        /// IPv6 address is put in brackets).
        /// </summary>
        private EndpointAddress MakeAddress(string path)
        {
            string host = m_Server.HostName;
            if (host.IndexOf(':') != host.LastIndexOf(':') && !host.StartsWith("[", StringComparison.Ordinal))
                host = "[" + host + "]";
            return new EndpointAddress(String.Format(CultureInfo.InvariantCulture, "{0}://{1}/{2}",
                m_Server.SecureCommunications ? "https" : "http", host, path));
        }

        private TResponse Authentication<TResponse>(Func<AuthenticationSoap, TResponse> call)
        {
            return Invoke(AUTHENTICATION_PATH, REQUEST_TIMEOUT_MS, call);
        }

        private TResponse CallControl<TResponse>(int timeoutMS, Func<CallControlSoap, TResponse> call)
        {
            return Invoke(CALL_CONTROL_PATH, timeoutMS, call);
        }

        /// <summary>
        /// Makes one SOAP 1.1 request over BasicHttpBinding (transport security for https). The
        /// contracts' configuration names have no config file, so binding and endpoint are built
        /// here. While the request runs the host is registered with WebAPIHelper, whose
        /// certificate check then applies the server's RequireValidCertificates.
        /// </summary>
        private TResponse Invoke<TChannel, TResponse>(string path, int timeoutMS, Func<TChannel, TResponse> call)
        {
            BasicHttpBinding binding = new BasicHttpBinding(m_Server.SecureCommunications ? BasicHttpSecurityMode.Transport : BasicHttpSecurityMode.None);
            binding.SendTimeout = binding.ReceiveTimeout = TimeSpan.FromMilliseconds(timeoutMS);
            ChannelFactory<TChannel> factory = new ChannelFactory<TChannel>(binding, MakeAddress(path));
            using (WebAPIHelper helper = new WebAPIHelper(m_Server, null))
            {
                helper.GenericServer = m_Server.HostName;
                try
                {
                    TResponse response = call(factory.CreateChannel());
                    factory.Close();
                    return response;
                }
                catch
                {
                    factory.Abort();
                    throw;
                }
            }
        }

        /// <summary>
        /// Whether a request failed to reach the service or to get its answer. .NET wraps network
        /// errors in CommunicationException; Mono's client lets the WebException through.
        /// </summary>
        private static bool IsRequestFailure(Exception ex)
        {
            return ex is CommunicationException || ex is TimeoutException || ex is WebException;
        }

        /// <summary>
        /// The TRaP error for a failed request: a fault's string is "code:text" with the TRaP
        /// codes; a server that cannot be reached gives no server response, anything else unknown.
        /// </summary>
        private static TrapError ToTrapError(Exception ex)
        {
            FaultException fault = ex as FaultException;
            if (fault == null)
                return IsRequestFailure(ex) ? TrapError.TRAP_E_NO_SERVER_RESPONSE : TrapError.TRAP_E_UNKNOWN;

            string reason = fault.Message;
            int colon = reason.IndexOf(':');
            int code;
            if (colon < 0 || !int.TryParse(reason.Substring(0, colon), NumberStyles.Integer, CultureInfo.InvariantCulture, out code))
                return TrapError.TRAP_E_UNKNOWN;
            switch (code)
            {
                case 3: return TrapError.TRAP_E_NUMBER_RESTRICTED;
                case 4:
                case 10: return TrapError.TRAP_E_NO_PORTS_AVAILABLE;
                case 5: return TrapError.TRAP_E_PHONE_NO_ANSWER;
                case 6: return TrapError.TRAP_E_PHONE_BUSY;
                case 7: return TrapError.TRAP_E_NO_CONNECTION;
                case 8: return TrapError.TRAP_E_CONNECTION_CLOSED;
                case 9: return TrapError.TRAP_E_CONNECTION_IN_USE;
                case 13: return TrapError.TRAP_E_NO_PHONE_NUMBER;
                case 19: return TrapError.TRAP_E_INVALID_STREAM;
                case 20: return TrapError.TRAP_E_NO_SERVER_RESPONSE;
                case 23: return TrapError.TRAP_E_ACCESS_DENIED;
                case 25: return TrapError.TRAP_E_EXCEEDED_MAX_RECORD_TIME;
                case 27: return TrapError.TRAP_E_AUDIO_NOT_AVAILABLE;
                default: return TrapError.TRAP_E_UNKNOWN;
            }
        }
    }
}
