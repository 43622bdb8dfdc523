using System;
using System.Text;
using System.Net;
using System.IO;
using System.Globalization;
using System.Diagnostics;
using System.Runtime.InteropServices;
using VMOLibrary.Servers;
using VMOLibrary.Exceptions;
using System.Web;
using System.Text.RegularExpressions;
using VMOLibrary.TRaP; 
using System.Threading;
using VMOLibrary.MAPIHelper;
using VMOLibrary.CnxRestSvc;
using VMOLibrary.Logger;
using VMOLibrary.TaskPanes;
using VMOLibrary.Utils;

namespace VMOLibrary.TRaP
{
	#region TRAP

	#region CONNECTION

	/// <summary>
	/// VMO TRAP for CU Connection
	/// </summary>
	class CxnCUTRAP : ConnectionTrapImpl
	{
		private static NLoggerEndPoint logger = NLogger.GetLoggerModule("CxnCUTRAP");
		/// <summary>
		/// Constructor - Each Server should have only one instance of the TRAP object.
		/// </summary>
		/// <param name="server"></param>
		public CxnCUTRAP( BaseServer server )
			: base( server )
		{
		}

		/// <summary>
		///
		/// </summary>
		/// <param name="MsgID"></param>
		/// <seealso cref="VMOLibrary.TRaP.TrapBase.Stop"/>
		public override void Stop( string MsgID )
		{
			logger.Debug("Entering Stop");
			// Returns at once; the stop itself runs on a thread-pool thread.
			AsyncStop asyncStop = new AsyncStop(MsgID);
			System.Threading.ThreadPool.QueueUserWorkItem(AsyncHandlerStop, asyncStop);
		}

		#region Protected

		/// <summary>
		/// Build a string suitable for embedding in TRaP to uniquely identify a message.
		/// </summary>
		/// <param name="MsgID"></param>
		/// <returns></returns>
		protected static String BuildMessageIDParameter( String MsgID )
		{
			// Check to see if the message ID is UID or MessageID
			Regex r = new Regex( "^[0-9]*$" );
			// A string of digits only is sent as a UID and anything else as a message ID. For
			// example, "4711" gives "uid=4711" and "abc@host" gives "messageid=abc@host".
			if ( r.IsMatch( MsgID ) )
			{
				return String.Format( CultureInfo.InvariantCulture, "uid={0}", MsgID );
			}
			else
			{
				return String.Format( CultureInfo.InvariantCulture, "messageid={0}", MsgID );
			}
		}
		/// <summary>
		/// Construct a new connection with the Command specified.
		/// </summary>
		/// <param name="Command"></param>
		/// <returns></returns>
		protected HttpWebRequest BuildRequest( string Command )
		{
			HttpWebRequest request = (HttpWebRequest)WebRequest.Create( MakeURI( Command ) );

			// Set the Method property of the request to GET.
			request.Method = "GET";
			request.AllowAutoRedirect = true;

			// Copy over the cookies from past connections (CCXML2 pg 16)
			//
			request.CookieContainer = new CookieContainer();
			// Each request gets its own container filled from m_Cookies, so the session cookie
			// from earlier replies goes with it.
			foreach( Cookie c in m_Cookies )
			{
				request.CookieContainer.Add( c );
			}

			return request;
		}

		protected HttpWebRequest BuildRequest( String Command, MemoryStream data )
		{
			HttpWebRequest request = BuildRequest( Command );

			// Write the data to send to the CUTRAP server, a form
			//
			request.Method = "POST";
			// Method and ContentType must be set before GetRequestStream, because HttpWebRequest
			// accepts no header changes once the body stream is opened. The whole form is written
			// before returning, so callers only need to ask for the response.
			request.ContentType = "application/x-www-form-urlencoded";
			using (Stream requestStream = request.GetRequestStream())
			{
				data.WriteTo( requestStream );
			}

			return request;
		}

		/// <summary>
		/// The login request: the credentials go as a form in its body, not in the URL.
		/// </summary>
		/// <param name="Password">Already URL-encoded</param>
		protected HttpWebRequest BuildLoginRequest( String UserName, String Password )
		{
			// UserName is URL-encoded here, but Password is inserted as given. Callers must encode
			// the password first, as VerifyServer and Connect do.
			return BuildRequest( "cutrap/j_security_check", new MemoryStream( Encoding.UTF8.GetBytes( String.Format( CultureInfo.InvariantCulture,
				"j_username={0}&j_password={1}", HttpUtility.UrlEncode( UserName ), Password ) ) ) );
		}

		/// <summary>
		/// Internal struct to represent a server response
		/// </summary>
		protected class ServerResponse
		{
			public HttpWebResponse response;
			public String strResponseContent = "";
			public Errors TrapError;
			public String TrapErrorStr = "";
			public System.IO.MemoryStream data = new MemoryStream();

			public bool IsSuccess()
			{
				// Success needs a response, HTTP 200 and TRAP_S_OK. Binary replies are never
				// parsed as text, so their TrapError stays TRAP_S_OK and the HTTP status alone
				// decides.
				return ( response != null && response.StatusCode == HttpStatusCode.OK && TrapError == Errors.TRAP_S_OK );
			}
		}

		/// <summary>
		/// Error codes returned by the TRaP server
		/// </summary>
		protected enum Errors : int
		{
			/// <summary>
			/// These numbers must match the codes the server puts before the colon in its replies.
			/// -1 is set only locally, when that prefix is not a defined code.
			/// </summary>
			TRAP_E_REALLY_UNKNOWN = -1,
			TRAP_S_OK = 0,
			TRAP_E_UNKNOWN = 1,
			TRAP_E_UNKNOWN_STATUS_CODE = 2,
			TRAP_E_NUMBER_RESTRICTED = 3,
			TRAP_E_NO_PORTS_AVAILABLE = 4,
			TRAP_E_PHONE_NO_ANSWER = 5,
			TRAP_E_PHONE_BUSY = 6,
			TRAP_E_NO_CONNECTION = 7,
			TRAP_E_CONNECTION_CLOSED = 8,
			TRAP_E_CONNECTION_IN_USE = 9,
			TRAP_E_MAX_CLIENT_CONNECTIONS_EXCEEDED = 10,
			TRAP_E_MISSING_REQD_PARAM_OPCODE = 11,
			TRAP_E_MISSING_REQD_PARAM_AUDIOID = 12,
			TRAP_E_MISSING_REQD_PARAM_PHONENUMBER = 13,
			TRAP_E_MISSING_REQD_PARAM_MINRECTIME = 14,
			TRAP_E_MISSING_REQD_PARAM_MAXRECTIME = 15,
			TRAP_E_MISSING_CLIENTID = 16,
			TRAP_E_UNKNOWN_OPCODE = 17,
			TRAP_E_INVALID_AUDIO_ID = 18,
			TRAP_E_INVALID_STREAM = 19,
			TRAP_E_NO_SERVER_RESPONSE = 20,
			TRAP_E_INTERNAL_SW_ERROR = 21,
			TRAP_E_COM_INIT_FAILED = 22,
			TRAP_E_ACCESS_DENIED = 23,
			TRAP_E_RECORDING_SILENCE = 24,
			TRAP_E_EXCEEDED_MAX_RECORD_TIME = 25,
			TRAP_E_MISSING_MEDIA_SWITCH = 26,
			TRAP_E_AUDIO_NOT_AVAILABLE = 27,
			TRAP_E_CERTIFICATE = 1001,
		}

		/// <summary>
		/// Sends a request and blocks until the server responds
		/// </summary>
		/// <param name="request">HttpWebRequest or derived object</param>
		/// <param name="ResultType">TRaP or Binary</param>
		/// <returns></returns>
		protected ServerResponse SendSynchRequest( HttpWebRequest request, ResponseType ResultType )
		{
			WebAPIHelper.logUrl(NLog.LogLevel.Info, String.Format(CultureInfo.InvariantCulture, "(SendSynchRequest) Request = {0}", request.RequestUri.AbsoluteUri));
            ServerResponse result = new ServerResponse();
            WebAPIHelper webAPIHelper = new WebAPIHelper(m_Server, request);
            try
            {
                result.response = webAPIHelper.GetResponse();
            }
            catch (VMONotAuthenticatedException)
            {
                // A not-authenticated failure returns a result with no response and
                // TRAP_E_ACCESS_DENIED, and skips cookie capture. Callers see response == null and
                // IsSuccess() false.
                return new ServerResponse() { TrapError = Errors.TRAP_E_ACCESS_DENIED };
            }
            finally
            {
                if (webAPIHelper != null)
                {
                    webAPIHelper.Dispose();
                }
            }
			// Persist the cookies from each response
			//
			foreach (Cookie c in result.response.Cookies)
			{
				// Cookies from every reply are kept, so the session cookie set by the first
				// request reaches the later ones.
				m_Cookies.Add(c);
			}

			#region Process Binary Response
			if (ResultType == ResponseType.BinaryData)
			{
				using (BinaryReader br = new BinaryReader(result.response.GetResponseStream()))
				{
					// The whole body is copied in 256-byte pieces, and a read of 0 marks the end.
					byte[] chunk = new byte[256];
					int ActualRead = 1;

					while (ActualRead > 0)               // fetch back the entire response
					{
						ActualRead = br.Read(chunk, 0, chunk.Length);
						if (ActualRead > 0)
						{
							result.data.Write(chunk, 0, ActualRead);
						}
					}
				}
			}
			#endregion Process Binary Response

			#region Process Text Response
			else if (ResultType == ResponseType.TRaPResponse)
			{
				StreamReader sr = new StreamReader(result.response.GetResponseStream(), System.Text.Encoding.GetEncoding("utf-8"));

				// Non Unity servers return their information as a string, so let's read that string in
				//
				char[] chunk = new char[256];
				Int32 ActualRead = 1;
				while (ActualRead > 0)
				{
					ActualRead = sr.Read( chunk, 0, 256 );
					// Only the first ActualRead characters are new; the rest of chunk can still
					// hold text from an earlier read. A read of 0 appends nothing and ends the
					// loop.
					result.strResponseContent += new String(chunk).Substring(0, ActualRead);
				}

				logger.Info("TRaPResponse: {0}", result.strResponseContent);

				// Analyze the TrapError if the operation was unsuccessful
				//
				int loc = result.strResponseContent.IndexOf (":", StringComparison.OrdinalIgnoreCase);
				if (loc > -1)
				{
					int errorCode;
					result.TrapError = Errors.TRAP_E_REALLY_UNKNOWN;
					if (Int32.TryParse (result.strResponseContent.Substring (0, loc), NumberStyles.Integer, CultureInfo.InvariantCulture, out errorCode) && Enum.IsDefined (typeof (Errors), errorCode))
					{
						result.TrapError = (Errors)errorCode;
					}
					result.TrapErrorStr = result.strResponseContent.Substring (loc + 1);
				}

				// Update internal status if connection has ended
				if (result.TrapError == Errors.TRAP_E_NO_CONNECTION)
				{
					// TRAP_E_NO_CONNECTION means the phone call is gone, so phone and audio state
					// are reset. m_Connected is left as it is.
					m_PhoneConnected = false;
					m_AudioState = AudioState.None;
				}
			}
			#endregion Process Text Response

			// data is rewound so that callers read binary audio from position 0. For text replies
			// it stays empty.
			result.data.Seek (0, SeekOrigin.Begin);            // reset back to first page

			result.response.GetResponseStream().Close();

			return result;
		}

		/// <summary>
		/// Create an unencoded URI from the VMOServer and Command given.
		/// </summary>
		/// <param name="Command"></param>
		/// <returns></returns>
		protected String MakeURI( String Command )
		{
			String hostName = m_Server.HostName;
			logger.Debug("Initial trap url is::::" + hostName);
			// Brackets an IPv6 literal for the URI. "fe80::1" becomes "[fe80::1]", "[fe80::1"
			// gains its closing bracket, and "fe80::1]" gains its opening one. A name with neither
			// ':' nor '[' is used as it is.
			if (hostName.IndexOf("[") != -1)
			{
				if (hostName.IndexOf("]") == -1)
				{
					hostName = hostName + "]";
				}
			}
			else if (m_Server.HostName.IndexOf(":") != -1)
			{
				if (hostName.IndexOf("]") != -1)
				{
					hostName = "[" + m_Server.HostName;
				}
				else
				{
					hostName = "[" + m_Server.HostName + "]";
				}
			}
			else
			{
				logger.Debug("The TRAP URL is::::" + hostName);
			}
			// The scheme follows SecureCommunications. Command is appended unencoded, so callers
			// encode any values they put into it.
			return String.Format(CultureInfo.InvariantCulture, "{0}://{1}/{2}", (m_Server.SecureCommunications) ? "https" : "http", hostName, Command);
		}

		#endregion

		#region Public


		/// <summary>
		/// Verifies the server name and the username and password
		/// </summary>
		/// <returns></returns>
		public ServerError VerifyServer()
		{
			try
			{
				//
				// Make our first request so that we can get the session cookie.
				//
				HttpWebRequest request = BuildRequest( "cutrap/go?op=session" );
				// The reply is ignored; this request is made only to obtain the session cookie for
				// the login. Unlike Connect, this method does not clear m_Cookies first.
				SendSynchRequest( request, ResponseType.TRaPResponse );

				String UserName = m_Server.UserName;
				String Password = HttpUtility.UrlEncode( m_Server.Password );

                // Before VMO will let us perform any commands on Unity it must authenticate us.  This is
                // done with a second request.  This hands along a new session header and relies
                // on the session being exactly the same for all requests.  If it is unsure it will
                // always default to requiring SSL with a self signed certificate.
                HttpWebRequest request2 = BuildLoginRequest(UserName, Password);
                ServerResponse result2 = SendSynchRequest(request2, ResponseType.TRaPResponse);
                // A not-authenticated login also ends here, because SendSynchRequest then returns
                // a result with no response.
                if (!result2.IsSuccess())
                {
                    return ServerError.Unauthorized;
                }
			}
			catch( WebException e )
			{
				logger.Info(e.Message);
				// ProtocolError means the server answered with an HTTP error status, and it is
				// reported as ServerNotFound. Every other WebException is reported as
				// NoConnectivity, and other exception types propagate.
				if(e.Status == WebExceptionStatus.ProtocolError)
				{
					return ServerError.ServerNotFound;
				}
				return VMOLibrary.Servers.ServerError.NoConnectivity;
			}

			return ServerError.None;
		}

		/// <summary>
		/// Connect to the Connection server via TRaP
		/// </summary>
		/// <returns>false if error detected. Status has the actual code.</returns>
		protected bool Connect()
		{
			ServerResponse result;
			return Connect(out result);
		}

		/// <summary>
		/// Connect to the Connection server via TRaP
		/// </summary>
		/// <returns>false if error detected. Status has the actual code.</returns>
		protected bool Connect( out ServerResponse res )
		{
			// State is cleared first so that every early return or exception leaves the object
			// marked disconnected.
			m_Connected = false;
			m_PhoneConnected = false;
			m_AudioState = AudioState.None;

			// Clear out the tracking cookies for this connection
			//
			m_Cookies = new CookieCollection();
			try
			{
				//
				// Make our first request so that we can get the session cookie.
				//
				HttpWebRequest request = BuildRequest( "cutrap/go?op=session" );
				res = SendSynchRequest( request, ResponseType.TRaPResponse );    // make the first request

				// Check to see if we could not Initiate the session
				if(res.response == null)
				{
					logger.Error("Connect failed with error: {0}", res.TrapError);
					GenerateEvent( TrapEvent.Error, false, res.TrapError );
					return false;
				}
				else if( res.response.StatusCode != HttpStatusCode.OK || res.TrapError != Errors.TRAP_E_ACCESS_DENIED )
				{
					logger.Error(String.Format(CultureInfo.InvariantCulture, "Unable to initiate session with Connection: status={0} error={1}:{2}",
						res.response.StatusCode.ToString(), res.TrapError, res.TrapErrorStr));
					GenerateEvent( TrapEvent.Error, false, res.TrapError );
					return false;
				}

				if( m_Server.RequiresUsernameAndPassword() )
				{
					// Before VMO will let us perform any commands on Connection it must authenticate us.  This is
					// done with a second request.  This hands along a new session header and relies
					// on the session being exactly the same for all requests.  If it is unsure it will
					// always default to requiring SSL with a self signed certificate.
					//
					String Password = HttpUtility.UrlEncode(m_Server.Password);
					HttpWebRequest request2 = BuildLoginRequest(m_Server.UserName, Password);
					ServerResponse result2 = SendSynchRequest( request2, ResponseType.TRaPResponse );
					if( false == result2.IsSuccess() )
					{
						logger.Error("Failed to authenticate with the TRaP server.  TRaP Response: {0}", result2.strResponseContent);
						GenerateEvent( TrapEvent.Error, false, result2.TrapError);
						return false;
					}
				}

				// Do the next request again because this one sets the session ID headder
				// that should be shared for all requests in this session.
				//
				request = BuildRequest( "cutrap/go?op=session" );

				// If this is Unity add the SIB token
				if( false == m_Server.RequiresUsernameAndPassword() )
				{
					// The SIB token header is sent only when the server needs no user name and
					// password.
					request.Headers.Add( "SIBToken", m_Server.SIBToken );
				}

				// This repeated session request is the one whose reply must be a full success, and
				// only then is m_Connected set.
				res = SendSynchRequest( request,ResponseType.TRaPResponse ); // Make the second request
				if( res.IsSuccess() )
				{
					m_Connected = true;
					return true;
				}

				// Check to see if we could not Initiate the session
				logger.Error("Unable to obtain second session with Connection!");
				logger.Error("Unable to obtain second session with Connection: status={0} error={1}:{2}",
					(res.response == null) ? null : res.response.StatusCode.ToString(), res.TrapError, res.TrapErrorStr);
				GenerateEvent( TrapEvent.Error, false, res.TrapError );

			}
			catch ( WebException webEx )
			{
				string hostValue = null;
			    res = new ServerResponse();
				res.TrapError = Errors.TRAP_E_NO_SERVER_RESPONSE;
				logger.ErrorException("WebException caught: ", webEx );
				// Only connect failures and timeouts try another host: the SIBServer named
				// property read through MAPIHelper. If that value equals the current host, nothing
				// is retried.
				if (webEx.Status == WebExceptionStatus.ConnectFailure || webEx.Status == WebExceptionStatus.Timeout)
				{
				   hostValue = MAPIHelper.MAPIHelper.GetUCxNDataNamedProp(CxnMessageAccessor.Mailboxdn, "SIBServer");
					if (m_Server.HostName == hostValue)
					{
					   logger.Info("standalone or not yet updated on exchnge"); 
					}
					else
					{
						// The new host replaces the server's host name and is saved under the
						// registry value Host. The whole three-request handshake is then repeated
						// once against it.
						m_Server.HostName = hostValue;
						if (m_Server.m_State == ServerState.NotConnected)
						{
							m_Server.m_State = ServerState.Connected;
						}
											
						try
						{
							m_Server.RegistryKey.SetValue("Host", hostValue);
						   	HttpWebRequest retryRequest = BuildRequest( "cutrap/go?op=session" );
							res = SendSynchRequest( retryRequest, ResponseType.TRaPResponse );    // make the first request

							// Check to see if we could not Initiate the session
							if(res.response == null)
							{
								logger.Error("Connect failed with error: {0}", res.TrapError);
								GenerateEvent( TrapEvent.Error, false, res.TrapError );
								return false;
							}
							else if( res.response.StatusCode != HttpStatusCode.OK || res.TrapError != Errors.TRAP_E_ACCESS_DENIED )
							{
								logger.Error(String.Format(CultureInfo.InvariantCulture, "Unable to initiate session with Connection: status={0} error={1}:{2}",
									res.response.StatusCode.ToString(), res.TrapError, res.TrapErrorStr));
								GenerateEvent( TrapEvent.Error, false, res.TrapError );
								return false;
							}

							if( m_Server.RequiresUsernameAndPassword() )
							{
								// Before VMO will let us perform any commands on Connection it must authenticate us.  This is
								// done with a second request.  This hands along a new session header and relies
								// on the session being exactly the same for all requests.  If it is unsure it will
								// always default to requiring SSL with a self signed certificate.
								//
								String   Password = HttpUtility.UrlEncode(m_Server.Password);
								HttpWebRequest authrequest = BuildLoginRequest(m_Server.UserName, Password);
								ServerResponse resultAuth = SendSynchRequest( authrequest, ResponseType.TRaPResponse );
								if( false == resultAuth.IsSuccess() )
								{
									logger.Error("Failed to authenticate with the TRaP server.  TRaP Response: {0}", resultAuth.strResponseContent);
									GenerateEvent( TrapEvent.Error, false, resultAuth.TrapError );
									return false;
								}
							}

							// Do the next request again because this one sets the session ID headder
							// that should be shared for all requests in this session.
							//
							retryRequest = BuildRequest( "cutrap/go?op=session" );

							// If this is Unity add the SIB token
							if( false == m_Server.RequiresUsernameAndPassword() )
							{
								retryRequest.Headers.Add( "SIBToken", m_Server.SIBToken );
							}

							res = SendSynchRequest( retryRequest,ResponseType.TRaPResponse ); // Make the second request
							if(res.IsSuccess())
							{
								m_Connected = true;
								return true;
							}

							// Check to see if we could not Initiate the session
							logger.Error("Unable to obtain second session with Connection!");
							logger.Error("Unable to obtain second session with Connection: status={0} error={1}:{2}",
								(res.response == null) ? null : res.response.StatusCode.ToString(), res.TrapError, res.TrapErrorStr);
							GenerateEvent( TrapEvent.Error, false, res.TrapError );
					       
						}
						catch ( WebException ex )
						{
							res = new ServerResponse();
							res.TrapError = Errors.TRAP_E_NO_SERVER_RESPONSE;
							logger.ErrorException("WebException caught: ", ex );
					   }
				   }
				}
                // Reached whenever the WebException path has not returned. This includes a retry
                // whose last session request failed, which has already raised its own Error event.
                GenerateEvent(TrapEvent.Error, false, Errors.TRAP_E_NO_SERVER_RESPONSE);
			}
			catch ( Exception ex )
			{
				logger.ErrorException("Exception: ", ex );
				// Exceptions other than WebException are logged and rethrown; Connect does not
				// turn them into events.
				throw;
			}
			return false;
		}

		/// <summary>
		/// Places a call between the Connection server and the phone number to use for the record or playback session.
		/// </summary>
		/// <returns>returns true if succeeds or throws on exception</returns>
		protected bool PlaceCall()
		{
			if (false == m_Connected)
			{
				Connect();
			}

			//
			// If we are already connected then we first have to hangup the call to make
			// sure it is not being used for something else.
			//
			if (m_PhoneConnected)
			{
				Hangup();
			}

			try
			{
				GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingStarted));

				if (Server.PhoneNumber == String.Empty)
				{
					logger.Error("No phone number was specified");
					GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete, false,
						TrapError.TRAP_E_NO_PHONE_NUMBER));
					return false;
				}

				// Cleared before the request, so a failed or thrown connect leaves no call marked
				// as active.
				m_PhoneConnected = false;

				// Generate a request to place a call
				//
				HttpWebRequest request = BuildRequest("cutrap/go?op=connect&phone=" +
					HttpUtility.UrlEncode(Server.PhoneNumber));
				ServerResponse res = SendSynchRequest(request, ResponseType.TRaPResponse);
				if (res.IsSuccess())
				{
					m_PhoneConnected = true;
					GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete));
					return true;
				}
				else
				{
					GenerateEvent(TrapEvent.CallingComplete, false, res.TrapError);
					return false;
				}

			}
			catch (Exception ex)
			{
				logger.ErrorException("Exception: ", ex);
				GenerateEvent(new AsyncEventArgs(this, TrapEvent.CallingComplete, false,
					ex.Message, TrapError.TRAP_E_UNKNOWN));
				throw ex;
			}
		}

		/// <summary>
		/// Hangs up an existing call between the Connection server and the phone number to use for the record or playback session.
		/// </summary>
		protected override void Hangup()
		{
			if (m_Connected && m_PhoneConnected)
			{
				if (AudioInProgress())
				{
					// Stop only queues the stop on the thread pool and returns at once, so the
					// hangup request below does not wait for it.
					Stop(null);
				}

				// Generate a request to hang up the call
				//
				HttpWebRequest request = BuildRequest("cutrap/go?op=hangup");
				ServerResponse res = SendSynchRequest(request, ResponseType.TRaPResponse);
				if (res.IsSuccess())
				{
					m_PhoneConnected = false;
					return;
				}
				else
				{
					logger.Error(String.Format("An error occurred while attempting to close the TRAP connection (hang up).  TRaP response: {0}", res.strResponseContent));
					GenerateEvent(TrapEvent.Error, false, res.TrapError);
					return;
				}
			}
			else
			{
				// With no live connection and call, no request is sent and the flag is simply
				// cleared.
				m_PhoneConnected = false;
			}
		}


		/// <summary>
		/// Record voice mail or greeting mail using TRaP
		/// </summary>
		/// <param name="StartPos"></param>
		/// <param name="MinLength"></param>
		/// <param name="MaxLength"></param>
		protected override void Record( int StartPos, int MinLength, int MaxLength )
		{
			try
			{
				AsyncEventArgs result = new AsyncEventArgs(this, TrapEvent.RecordingStopped);
				if (!Connect())
				{
					result.Success = false;
					GenerateEvent(result);
					return;
				}

				// Connect always clears m_PhoneConnected and nothing sets it again before this
				// check, so after a successful Connect PlaceCall is always called. Playback
				// follows the same pattern.
				if( !m_PhoneConnected && !PlaceCall() )
				{
					result.Success = false;
					GenerateEvent(result);
					return;
				}

				if (AudioInProgress())
				{
					logger.Error( "Audio operation already in progress." );
					throw new Exception( "Audio operation already in progress." );
				}

				// In a try so that we can reset the connections for a failure
				try
				{
					m_AudioState = AudioState.Recording;

					// Generate a request to record voice
					//
					HttpWebRequest request;
					// With no audio ID the server is asked to generate one; otherwise the
					// recording is made under the existing ID. An Audioid header in the reply
					// replaces the stored ID.
					if (m_AudioID == String.Empty)
					{
						request = BuildRequest(String.Format(CultureInfo.InvariantCulture, "cutrap/go?op=record&generateaudioid=1&startpos={0}&minlength={1}&maxlength={2}",
							StartPos, MinLength, MaxLength));
					}
					else
					{
						request = BuildRequest(String.Format(CultureInfo.InvariantCulture, "cutrap/go?op=record&audioid={3}&startpos={0}&minlength={1}&maxlength={2}",
							StartPos, MinLength, MaxLength, m_AudioID));
					}

					GenerateEvent(new AsyncEventArgs(this, TrapEvent.RecordingStarted));

					// Multiplication binds first, so this is MaxLength + 10000 ms. With MaxLength
					// of 60000 the request waits up to 70000 ms before timing out.
					request.Timeout = MaxLength + 10 * 1000;        // Give a 10 second buffer over the actual request

					ServerResponse res = SendSynchRequest(request, ResponseType.TRaPResponse);
					if (res.IsSuccess())
					{
						String audioid = res.response.Headers["Audioid"];
						m_AudioID = (audioid == null) ? m_AudioID : audioid;   // Gets set to non null if supplied
						logger.Debug("Recording stopped AudioID = {0}", m_AudioID );
						GenerateEvent(new AsyncEventArgs(this, TrapEvent.RecordingStopped));
					}
					else
					{
						logger.Error("Error detected while recording.  TRaP response: {0}", res.strResponseContent);
						GenerateEvent(TrapEvent.RecordingStopped, false, res.TrapError);
					}
				}
				finally
				{
					// Even for some error to the server we disconnect the phone, invalidate the connection Sessionid
					// and mark not connected.  This way on next call to OpenAudio on the Server we will attempt new
					// connections rather then assume that connections that we lost track of are still there.
					m_PhoneConnected = false;
					m_Connected = false;
					m_AudioState = AudioState.None;
				}
			}
			catch ( Exception ex )
			{
				logger.ErrorException("Exception: ", ex );
				GenerateEvent(new AsyncEventArgs(this, TrapEvent.RecordingStopped, false, ex.Message));
				throw ex;
			}
		}

		/// <summary>
		/// Plays a voice message using TRaP
		/// </summary>
		protected override void Playback(String MsgID, int StartPosInMS, int SpeedPercent, int Volume)
		{
			try
			{
				if (!Connect())
				{
					GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped));
					return;
				}

				// Audio is played over a phone call
				if (!m_PhoneConnected && !PlaceCall())
				{
					GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped));
					return;
				}

				if (AudioInProgress())
				{
					logger.Error("Audio operation already in progress.");
					throw new System.Exception("Audio operation already in progress.");
				}

				// In a try so that we can reset the connections for a failure
				try
				{
					m_AudioState = AudioState.Playing;

					// Generate a request to play back a voice message
					//
					HttpWebRequest request;
					// An audio ID kept from an earlier record or playback takes precedence over
					// MsgID. With neither, the failure event below is raised and the finally block
					// still resets state.
					if (String.IsNullOrEmpty(m_AudioID) == false)
					{
						request = BuildRequest(String.Format(CultureInfo.InvariantCulture, "cutrap/go?op=play&audioid={0}&startpos={1}&speed={2}&volume={3}",
							m_AudioID, StartPosInMS, SpeedPercent, Volume));
					}
					else
					{
						if (MsgID != null)
						{
							string msgQuery = BuildMessageIDParameter(MsgID);
							request = BuildRequest(String.Format(CultureInfo.InvariantCulture, "cutrap/go?op=play&{0}&startpos={1}&speed={2}&volume={3}",
								msgQuery, StartPosInMS, SpeedPercent, Volume));
						}
						else
						{
							GenerateEvent(TrapEvent.PlayingStopped, false, Errors.TRAP_E_MISSING_REQD_PARAM_AUDIOID);
							return;
						}
					}

					GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStarted));
					request.Timeout = AudioControl.time_out;			    // keep the connection alive while we are playing

					ServerResponse res = SendSynchRequest( request, ResponseType.TRaPResponse );
					if (res.IsSuccess())
					{
						String audioid = res.response.Headers["Audioid"];
						m_AudioID = (audioid != null) ? audioid : m_AudioID;   // Gets set to non null if supplied
						logger.Debug("Playback stopped AudioID = {0}", m_AudioID );
						GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped));
					}
					else if (res.TrapError == Errors.TRAP_E_NO_CONNECTION)
					{
						// A dropped call ends playback as a normal stop, with no error reported.
						GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped));
					}
					else if (res.TrapError == Errors.TRAP_E_ACCESS_DENIED)			// AccessDenied means bogus msgid
					{
						logger.Error("Audio could not be played for unknown reasons. The message may no longer exist in Connection.");
						// Listeners receive TRAP_E_AUDIO_NOT_AVAILABLE here, not access denied.
						GenerateEvent(TrapEvent.PlayingStopped, false, Errors.TRAP_E_AUDIO_NOT_AVAILABLE);
					}
					else
					{
						logger.Error("Unable to play.  TRaP response: {0}", res.strResponseContent);
						GenerateEvent(TrapEvent.PlayingStopped, false, res.TrapError);
					}

				}
				finally
				{
					// Even for some error to the server we disconnect the phone, invalidate the connection Sessionid
					// and mark not connected.  This way on next call to OpenAudio on the Server we will attempt new
					// connections rather then assume that connections that we lost track of are still there.
					m_PhoneConnected = false;
					m_Connected = false;
					m_AudioState = AudioState.None;
				}
			   }
			catch ( Exception ex )
			{
				logger.ErrorException("Exception: ", ex);
				GenerateEvent(new AsyncEventArgs(this, TrapEvent.PlayingStopped, false, ex.Message));
				throw ex;
			}
		}


		/// <summary>
		/// Stop any audio in progress.
		/// </summary>
		/// <param name="MsgID">optional pass the message id to stop playing. if null we stop the current audio playurltype (play or recording)</param>
		/// <returns></returns>
		protected override void StopAudio(String MsgID)
		{
			try
			{
				GenerateEvent(new AsyncEventArgs(this, TrapEvent.StopStarted) );

				// A stop request is sent only for a live call with audio in progress; otherwise
				// only the state is reset.
				if( m_PhoneConnected && AudioInProgress() )
				{
					// Generate a request
					HttpWebRequest request = BuildRequest("cutrap/go?op=stop");
					ServerResponse res = SendSynchRequest( request, ResponseType.TRaPResponse );
					if( res.IsSuccess() )
					{
					}
					else
					{
						logger.Error("Unable to stop audio");
						// Caught by the handler below, which reports StopComplete with Success
						// false instead of letting the exception propagate.
						throw new VMOException("Unable to stop audio");
					}
				}
				// Force state machine to reset for base.AudioInsProgress to compute correctly
				m_AudioState = AudioState.None;
				GenerateEvent(new AsyncEventArgs(this, TrapEvent.StopComplete) );
			}
			catch( Exception ex )
			{
				logger.ErrorException("Exception: ", ex );
				// Even for some error to the server we disconnect the phone, invalidate the connection Sessionid
				// and mark not connected.  This way on next call to OpenAudio on the Server we will attempt new
				// connections rather then assume that connections that we lost track of are still there.
				m_AudioState = AudioState.None;

				GenerateEvent(new AsyncEventArgs(this, TrapEvent.StopComplete, false, ex.Message) );
			}
			finally
			{
				// Every outcome clears the call and the connection, so the next audio operation
				// reconnects.
				m_PhoneConnected = false;
				m_Connected = false;
			}
		}

		/// <summary>
		/// Download the audio of the last record or playback operation.
		/// Only a null message id is supported; the Audioid saved from the last operation is reused.
		/// </summary>
		/// <param name="MsgID">Must be null.</param>
		/// Will generate an AsyncEvent.DownloadComplete upon success or failure with SUCCESS or failure.
		protected override void FileDownload( String MsgID )
		{
			try
			{
                GenerateEvent(new AsyncEventArgs(this, TrapEvent.DownloadStarted));

				if (!Connect())
				{
					GenerateEvent(new AsyncEventArgs(this, TrapEvent.DownloadComplete) );
					return;
				}

				HttpWebRequest request;
				// Only the audio ID kept from the last record or playback is used, and only stream
				// 0 of it. A non-null MsgID throws, and the catch below turns that into a failed
				// DownloadComplete event.
				if (MsgID == null)
				{
					// Make socket connection to server via this URL and read data back into @data
					request = BuildRequest( String.Format(CultureInfo.InvariantCulture, "ciscopca/unitymessageserver/ums.do?opCode=getAudio&messageId={0}&streamId=0", m_AudioID)  );
				}
				else
				{
					throw new NotSupportedException("Download by message ID is not supported");
				}

				ServerResponse res = SendSynchRequest(request, ResponseType.BinaryData);
				if (!res.IsSuccess())
				{
					logger.Error("Unable to download audio");
					GenerateEvent(TrapEvent.DownloadComplete, false, res.TrapError);
				}
				else
				{
					// Raise event with event args indicating that we have data to play
					GenerateEvent(new AsyncEventArgs(this, TrapEvent.DownloadComplete, res.data));
				}
			}
			catch (Exception ex)
			{
				logger.ErrorException("Exception: ", ex);
				GenerateEvent(new AsyncEventArgs(this, TrapEvent.DownloadComplete, false, ex.Message));
			}
		}

        /// <summary>
        /// Runs the full Connect handshake before opening the message. On any failure audioId stays
        /// empty and streamCount stays 0.
        /// </summary>
        public void GetAudioIdAndStreamCount(String msgId, out String audioId, out int streamCount)
        {
            audioId = "";
            streamCount = 0;

            ServerResponse res;
            if (!Connect(out res))
            {
                logger.Error("Failed to connect to the TRAP server: {0}", res.TrapError);
                return;
            }

            HttpWebRequest request;
            String strMessageIDParameter = BuildMessageIDParameter(msgId);
            request = BuildRequest(String.Format(CultureInfo.InvariantCulture, "cutrap/go?op=open&{0}", strMessageIDParameter));
            res = SendSynchRequest(request, ResponseType.TRaPResponse);
            if (res.IsSuccess())
            {
                audioId = res.response.Headers["Audioid"];
                // Convert.ToInt32 returns 0 when the StreamCount header is missing and throws
                // FormatException for a non-numeric value. A missing Audioid header leaves audioId
                // null.
                streamCount = Convert.ToInt32(res.response.Headers["StreamCount"], CultureInfo.InvariantCulture);
                logger.Debug("open: AudioID = {0}, StreamCount = {1}", audioId, streamCount);
            }
            else if (m_Connected && res.TrapError == Errors.TRAP_E_ACCESS_DENIED)
            {
                logger.Error("Received TRaP error {0}. Translating error to {1}.", res.TrapErrorStr, Errors.TRAP_E_AUDIO_NOT_AVAILABLE.ToString());
                logger.Error("Failed to get the audio ID for message ID (or UID): {0}. Message may no longer be on Connection server.", msgId);
                GenerateEvent(TrapEvent.Error, false, Errors.TRAP_E_AUDIO_NOT_AVAILABLE);
            }
            else
            {
                GenerateEvent(TrapEvent.Error, false, res.TrapError);
                logger.Error("TRaP error {0} returned. Failed to get the audio ID for message ID (or UID): {1}", res.TrapErrorStr, msgId);
            }
        }

		/// <summary>
		/// Each call runs the full Connect handshake first. Returns null on failure; on success the
		/// returned stream is positioned at 0.
		/// </summary>
		public MemoryStream Download(String audioId, int streamId)
		{
            ServerResponse res;            
			if (!Connect(out res))
			{
                logger.Error("Failed to connect to the TRAP server: {0}", res.TrapError);
                return null;
			}
			// Make socket connection to server via this URL and read data back into @data
			HttpWebRequest request = BuildRequest(String.Format(CultureInfo.InvariantCulture, "ciscopca/unitymessageserver/ums.do?opCode=getAudio&messageId={0}&streamId={1}", audioId, streamId));

            res = SendSynchRequest(request, ResponseType.BinaryData);
            if (res.IsSuccess())
            {
                return res.data;
            }
            else
            {
                GenerateEvent(TrapEvent.Error, false, res.TrapError);
                logger.Error("Failed to download stream with audioId={0} and streamId={1}", audioId, streamId);
                return null;
            }
		}
		/// <summary>
		/// Upload is not supported by the Connection server.
		/// </summary>
		/// <param name="data">Audio data to upload.</param>
		protected override void FileUpload(MemoryStream data)
		{
			// Always throws, whatever the data.
			throw new System.NotSupportedException("FileUpload on Connection 7.0 is not supported server side");
		}
		#endregion



		#region Protected Utility


		/// <summary>
		///
		/// </summary>
		/// <param name="e"></param>
		/// <param name="success"></param>
		/// <param name="errorCode"></param>
		protected void GenerateEvent( TrapEvent e, bool success, Errors errorCode )
		{
			// Translates a server code into the TrapError value that listeners receive. Several
			// server codes share one TrapError value.
			switch( errorCode )
			{
				case Errors.TRAP_S_OK:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_S_OK));
					break;

				// Returned when VMO does not recognize a particular issue
				case Errors.TRAP_E_UNKNOWN:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_UNKNOWN));
					break;

				// These request-level and server-side faults all collapse into one
				// TRAP_E_INTERNAL_ERROR for listeners.
				case Errors.TRAP_E_UNKNOWN_STATUS_CODE:
				case Errors.TRAP_E_MISSING_REQD_PARAM_OPCODE:
				case Errors.TRAP_E_MISSING_REQD_PARAM_AUDIOID:
				case Errors.TRAP_E_MISSING_REQD_PARAM_PHONENUMBER:
				case Errors.TRAP_E_MISSING_REQD_PARAM_MINRECTIME:
				case Errors.TRAP_E_MISSING_REQD_PARAM_MAXRECTIME:
				case Errors.TRAP_E_MISSING_CLIENTID:
				case Errors.TRAP_E_UNKNOWN_OPCODE:
				case Errors.TRAP_E_INVALID_AUDIO_ID:
				case Errors.TRAP_E_INTERNAL_SW_ERROR:
				case Errors.TRAP_E_MISSING_MEDIA_SWITCH:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_INTERNAL_ERROR));
					break;

				case Errors.TRAP_E_INVALID_STREAM:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_INVALID_STREAM));
					break;


				case Errors.TRAP_E_NUMBER_RESTRICTED:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_NUMBER_RESTRICTED));
					break;

				// Both out-of-capacity conditions are reported as TRAP_E_NO_PORTS_AVAILABLE.
				case Errors.TRAP_E_NO_PORTS_AVAILABLE:
				case Errors.TRAP_E_MAX_CLIENT_CONNECTIONS_EXCEEDED:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_NO_PORTS_AVAILABLE));
					break;

				case Errors.TRAP_E_PHONE_NO_ANSWER:
					logger.Error("Unable to connect to phone - no answer");
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_PHONE_NO_ANSWER));
					break;

				case Errors.TRAP_E_PHONE_BUSY:
					logger.Error("Unable to connect to phone - busy");
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_PHONE_BUSY));
					break;

				case Errors.TRAP_E_CONNECTION_IN_USE:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_CONNECTION_IN_USE));
					break;

				case Errors.TRAP_E_NO_SERVER_RESPONSE:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_NO_SERVER_RESPONSE));
					break;

				case Errors.TRAP_E_ACCESS_DENIED:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_ACCESS_DENIED));
					break;

				case Errors.TRAP_E_EXCEEDED_MAX_RECORD_TIME:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_EXCEEDED_MAX_RECORD_TIME));
					break;

				case Errors.TRAP_E_AUDIO_NOT_AVAILABLE:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_AUDIO_NOT_AVAILABLE));
					break;

				// Codes without a case reach listeners as TRAP_E_UNKNOWN. These include
				// TRAP_E_NO_CONNECTION, TRAP_E_CONNECTION_CLOSED, TRAP_E_COM_INIT_FAILED,
				// TRAP_E_RECORDING_SILENCE, TRAP_E_CERTIFICATE and TRAP_E_REALLY_UNKNOWN.
				default:
					GenerateEvent(new AsyncEventArgs(this, e, success, TrapError.TRAP_E_UNKNOWN));
					break;
			}
		}

		#endregion

	}

	#endregion

	#endregion
}
