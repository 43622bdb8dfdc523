using System;
using System.IO;
using System.Net;
using System.Timers;
using System.Collections.Generic;
using System.Net.Sockets;

using VMOLibrary.Servers;

namespace VMOLibrary.TRaP
{
    #region Trap Base Class

    /// <summary>
    /// Base for one voicemail audio session; derived classes do the server traffic and report
    /// results through TRaPEvents.
    /// </summary>
    public abstract class TrapBase : IDisposable
    {
        // Trap Base constructor
        protected TrapBase(BaseServer server) { m_Server = server; }
        /// <summary>
        /// The finalizer passes false, so only the disposed flag is set and nothing else is touched
        /// on the finalizer thread.
        /// </summary>
        ~TrapBase() { Dispose(false); }             // destructor

        internal CookieCollection m_Cookies = new CookieCollection();
        internal BaseServer m_Server;               // pointer to server connection that contains this object
        internal AudioState m_AudioState;           // player or recorder state
        internal String m_AudioID = "";
        internal bool m_Connected;                  // true connected
        internal bool m_PhoneConnected;             // true if phone session is active

        // data buffers supplied by Mailbox class
        internal List<Byte[]> m_AudioBuffers;       // list of audio message buffers

        // trap error codes
        public enum TrapError : int
        {
            TRAP_S_OK = 0,                      // success - no error
            TRAP_E_UNKNOWN = 1,                 // unspecified TRaP error
            TRAP_E_NUMBER_RESTRICTED = 3,       // calling phone number not in calling privilege list
            TRAP_E_NO_PORTS_AVAILABLE = 4,      // no TRaP ports available
            TRAP_E_PHONE_NO_ANSWER = 5,         // after calling, no answer on other side
            TRAP_E_PHONE_BUSY = 6,              // after calling, the other side is busy
            TRAP_E_NO_CONNECTION = 7,           // this 'Trap' client is not connected
            TRAP_E_CONNECTION_CLOSED = 8,       // connection closed
            TRAP_E_CONNECTION_IN_USE = 9,       // a connection is already open
            TRAP_E_NO_SERVER_RESPONSE = 10,     // connection retry timeout (cable cord may be unplugged)
            TRAP_E_ACCESS_DENIED = 11,          // extension not registered
            TRAP_E_EXCEEDED_MAX_RECORD_TIME = 12, // max recording time exceded
            /// <summary>
            /// Codes 2 and 13 to 18 have no member; casting such a number still gives a TrapError
            /// that matches no name.
            /// </summary>
            TRAP_E_INVALID_STREAM = 19,
            TRAP_E_NO_PHONE_NUMBER = 20,
            TRAP_E_INTERNAL_ERROR=21,
            TRAP_E_AUDIO_NOT_AVAILABLE=22
        };

        /// <summary>
        /// None is the default value, so a new session starts with no audio in progress.
        /// </summary>
        internal enum AudioState { None, Playing, Recording };

        /// <summary>
        /// EventHandler marshals asynchronous events up to the public interface, thread safe
        /// </summary>
        public event EventHandler<AsyncEventArgs> TRaPEvents;

        /// <summary>
        /// GenerateEvent is called to pass async messages up to the public interface
        /// TRaPEvents is thread safe automatically because it is declared with keyword "event"
        /// </summary>
        protected void GenerateEvent(AsyncEventArgs args)
        {
            // Copying the delegate first means a handler removed by another thread between the
            // null check and the call cannot cause a NullReferenceException.
            EventHandler<AsyncEventArgs> tmp = TRaPEvents;                      // make thread-safe
            if (tmp != null)
                tmp(this, args);
        }

        /// <summary>
        /// Properties
        /// </summary>
        public BaseServer Server { get { return m_Server; } }

        public abstract void RecordStart(Int32 StartPosInMS, Int32 MinLengthInMS, Int32 MaxLengthInMS);
        public abstract void PlayStart(Int32 StartPosInMS, Int32 SpeedPercent, Int32 Volume);
        public abstract void PlayMessageStart(String strMsgID, Int32 StartPosInMS, Int32 SpeedPercent, Int32 Volume);
        public abstract void Stop(String strMsgID);      // stop = StopRecord + StopPlay

        protected abstract void StopAudio(String MsgID); // internal use only
        protected abstract void Hangup();
        protected abstract void Playback(String MsgID, Int32 StartPosInMS, Int32 SpeedPercent, Int32 Volume);
        protected abstract void Record(Int32 StartPos, Int32 MinLength, Int32 MaxLength);

        public abstract void DownloadAudioStart();
        protected abstract void FileDownload(String MsgID);

        public abstract void UploadAudioStart(System.IO.Stream data);
        protected abstract void FileUpload(MemoryStream data);

        #region IDisposable Members
        bool is_disposed = false;

        /// <summary>implementation of IDisposable</summary>
        public void Dispose() { Dispose(true); GC.SuppressFinalize(this); }

        protected virtual void Dispose(Boolean disposing)
        {
		    if (is_disposed == false)
		    {
			    // The flag is set before Dispose() is called, so that call's re-entry into
			    // Dispose(true) finds it set and returns at once.
			    is_disposed = true;
			    if (disposing == true) { Dispose(); }
		    }
        }

        protected bool AudioInProgress()
        { 
            // Only Playing and Recording count as busy; None gives false.
            return ((m_AudioState == AudioState.Playing) || (m_AudioState == AudioState.Recording)); 
        }
        #endregion

        /// <summary>
        /// receive pointers to data buffers from Mailbox (to support client Save File / New / System messages
        /// </summary>
        /// <param name="AudioBuffers">audio message buffers</param>
        public void AttachAudioBuffers(String strMsgID, List<Byte[]> AudioBuffers)
        {
            // The caller's list object itself is kept, not a copy, so later changes to it by the
            // Mailbox are seen here.
            m_AudioBuffers = AudioBuffers;
        }
    }


    #endregion
}
