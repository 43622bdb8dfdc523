using System;
using System.Collections.Generic;
using System.Net;
using System.Text;
using System.IO;
using VMOLibrary.CnxRestSvc;
using VMOLibrary.Exceptions;
using VMOLibrary.Logger;
using VMOLibrary.Servers;
using VMOLibrary.TaskPanes;

namespace VMOLibrary.TRaP
{
    /// <summary>
    /// Plays messages over the phone through the REST call control (delegate and upload-and-play
    /// modes). Each playback places a call (POST /vmrest/calls with a Call naming the phone; the
    /// answer is the Call with its id, connected once the phone answered), posts the PLAY to
    /// /vmrest/calls/{id} and hangs up (DELETE /vmrest/calls/{id}) when it ends. The PLAY is a
    /// CallControl naming the message, or, when audio buffers are attached, a multipart form of that
    /// CallControl and the audio to upload and play. It is answered when playback has ended or a STOP
    /// was posted to the same call, with a CallControl whose lastResult is 0 or a TRaP error code.
    /// </summary>
    class CnxCUTI : ConnectionTrapImpl
    {
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("CnxCUTI");

        private const string CallsPath = "/vmrest/calls";

        // Server-relative URI of the current call; null when there is none.
        private volatile string m_CallUri;

        public CnxCUTI(BaseServer server)
            : base(server)
        {
        }

        /// <summary>
        /// Plays the attached audio buffers, or else the message MsgID, over a new call.
        /// </summary>
        protected override void Playback(string MsgID, int StartPosInMS, int SpeedPercent, int Volume)
        {
            using (logger.LogMethod())
            {
                try
                {
                    bool upload = m_AudioBuffers != null && m_AudioBuffers.Count > 0;
                    if (!upload && string.IsNullOrEmpty(MsgID))
                    {
                        logger.Error("Nothing to play: no message id and no audio.");
                        GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped, false, TrapError.TRAP_E_AUDIO_NOT_AVAILABLE));
                        return;
                    }
                    if (AudioInProgress())
                    {
                        throw new VMOException("Audio operation already in progress.");
                    }
                    if (!PlaceCall())
                    {
                        GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped));
                        return;
                    }

                    try
                    {
                        m_AudioState = AudioState.Playing;
                        GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStarted));
                        HttpWebResponse response;
                        if (upload)
                        {
                            Dictionary<FormData, object> form;
                            using (CxnMessageAccessor accessor = new CxnMessageAccessor(m_Server))
                            {
                                form = accessor.BuildUploadPlayMsgInMultiForm(MsgID, m_AudioBuffers, StartPosInMS, SpeedPercent, Volume);
                            }
                            response = CxnRestSvcHelper.MultipartFormDataPost(CxnRestSvcHelper.BuildUri(m_CallUri, m_Server), m_Server, form, AudioControl.time_out);
                        }
                        else
                        {
                            response = Post(m_CallUri, CxnRestSvcHelper.BuildCallControlData(opType.PLAY, resourceType.MESSAGE, MsgID, StartPosInMS, SpeedPercent, Volume), AudioControl.time_out);
                        }

                        CallControl result;
                        using (response)
                        {
                            result = (CallControl)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(CallControl));
                        }
                        TrapError error = (result == null) ? TrapError.TRAP_S_OK : ToTrapError(result.lastResult);
                        logger.Debug("Playback ended: {0}", error);
                        GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped, error == TrapError.TRAP_S_OK, error));
                    }
                    finally
                    {
                        m_AudioState = AudioState.None;
                        Hangup();
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Playback failed", ex);
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped, false, ex.Message, ErrorOf(ex)));
                }
            }
        }

        /// <summary>
        /// Stops the playback in progress (its PLAY request then returns and the call is hung up).
        /// </summary>
        protected override void StopAudio(string MsgID)
        {
            using (logger.LogMethod())
            {
                try
                {
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.StopStarted));
                    string callUri = m_CallUri;
                    if (callUri != null && AudioInProgress())
                    {
                        CallControl stop = new CallControl { op = opType.STOP, opSpecified = true };
                        using (Post(callUri, CxnRestSvcHelper.ToXml(stop, null), 0))
                        {
                        }
                    }
                    m_AudioState = AudioState.None;
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.StopComplete));
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Stopping the audio failed", ex);
                    m_AudioState = AudioState.None;
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.StopComplete, false, ex.Message));
                }
            }
        }

        /// <summary>
        /// Ends the current call, if any; a failure is only logged.
        /// </summary>
        protected override void Hangup()
        {
            using (logger.LogMethod())
            {
                string callUri = m_CallUri;
                m_CallUri = null;
                m_PhoneConnected = false;
                if (callUri == null)
                {
                    return;
                }
                try
                {
                    using (CxnRestSvcHelper.Send("DELETE", CxnRestSvcHelper.BuildUri(callUri, m_Server), m_Server, null, null, true, 0))
                    {
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Hanging up the call failed", ex);
                }
            }
        }

        /// <summary>
        /// Recording goes through TRaP, not call control.
        /// </summary>
        protected override void Record(int StartPos, int MinLength, int MaxLength)
        {
            throw new NotSupportedException("Recording is not supported by call control");
        }

        /// <summary>
        /// Audio is not downloaded through call control.
        /// </summary>
        protected override void FileDownload(string MsgID)
        {
            throw new NotSupportedException("Download is not supported by call control");
        }

        /// <summary>
        /// Audio is uploaded only together with a PLAY (see Playback).
        /// </summary>
        protected override void FileUpload(MemoryStream data)
        {
            throw new NotSupportedException("Upload is not supported by call control");
        }

        /// <summary>
        /// Places a call to the server's phone number, raising CallingStarted and CallingComplete.
        /// </summary>
        private bool PlaceCall()
        {
            using (logger.LogMethod())
            {
                Hangup();
                GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingStarted));
                if (string.IsNullOrEmpty(m_Server.PhoneNumber))
                {
                    logger.Error("No phone number was specified");
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete, false, TrapError.TRAP_E_NO_PHONE_NUMBER));
                    return false;
                }

                Call call;
                try
                {
                    using (HttpWebResponse response = Post(CallsPath, CxnRestSvcHelper.ToXml(new Call { number = m_Server.PhoneNumber }, null), 0))
                    {
                        call = (Call)CxnRestSvcHelper.GetDataObjectFromResponse(response, typeof(Call));
                    }
                }
                catch (Exception ex)
                {
                    logger.ErrorException("Placing the call failed", ex);
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete, false, ex.Message, ErrorOf(ex)));
                    return false;
                }

                if (call == null || string.IsNullOrEmpty(call.id))
                {
                    logger.Error("The server did not answer with a call");
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete, false, TrapError.TRAP_E_UNKNOWN));
                    return false;
                }
                m_CallUri = CallsPath + "/" + call.id;
                if (!call.connected)
                {
                    logger.Error("The phone {0} did not answer", m_Server.PhoneNumber);
                    Hangup();
                    GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete, false, TrapError.TRAP_E_PHONE_NO_ANSWER));
                    return false;
                }
                m_PhoneConnected = true;
                GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete));
                return true;
            }
        }

        private HttpWebResponse Post(string path, StringBuilder xml, int timeout)
        {
            return CxnRestSvcHelper.Send("POST", CxnRestSvcHelper.BuildUri(path, m_Server), m_Server, "application/xml", Encoding.UTF8.GetBytes(xml.ToString()), true, timeout);
        }

        /// <summary>
        /// A call control result code as a TrapError (the codes the TRaP errors share).
        /// </summary>
        private static TrapError ToTrapError(int lastResult)
        {
            return Enum.IsDefined(typeof(TrapError), lastResult) ? (TrapError)lastResult : TrapError.TRAP_E_UNKNOWN;
        }

        private static TrapError ErrorOf(Exception ex)
        {
            WebException webEx = ex as WebException;
            if (ex is VMONotAuthenticatedException)
            {
                return TrapError.TRAP_E_ACCESS_DENIED;
            }
            if (webEx == null)
            {
                return TrapError.TRAP_E_UNKNOWN;
            }
            HttpWebResponse response = webEx.Response as HttpWebResponse;
            if (response == null)
            {
                return TrapError.TRAP_E_NO_SERVER_RESPONSE;
            }
            return (response.StatusCode == HttpStatusCode.Unauthorized) ? TrapError.TRAP_E_ACCESS_DENIED : TrapError.TRAP_E_UNKNOWN;
        }
    }
}
