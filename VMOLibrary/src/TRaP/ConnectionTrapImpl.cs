using System.Threading;
using System.IO;
using System.Web;
using VMOLibrary.Servers;
using NLog;

namespace VMOLibrary.TRaP
{
    /// <summary>
    /// Stellt die allgemeine Implementation der Syncronen Methoden der Datenverbindung 
    /// bereit. Der Basisklasse muss hier nur noch die ausführende Hardware angesprochen 
    /// werden und ihre Zustandsinformationen ausgewertet werden. Alle anderen Operationen 
    /// können über Asynchrone Techniken hier implementiert werden.
    /// </summary>
    public abstract class ConnectionTrapImpl : TrapBase
    {
        private static NLog.Logger logger = Logger.NLogger.GetLogger("ConnectionTrapImpl");

        private bool is_disposed = false;

        /// <summary>
        /// Erstellt eine neue Datenverbindung an der Hardware
        /// </summary>
        /// <param name="server">Server, dem die Hardware angehört</param>
        protected ConnectionTrapImpl(BaseServer server)
            : base(server)
        {
        }

        protected override void Dispose(bool disposing)
        {
            // Guards against stopping and hanging up twice when Dispose is called more than once.
            if (!is_disposed)
            {
                if (disposing)
                {
                    // Exceptions from StopAudio or Hangup are swallowed so that disposal always
                    // completes and is_disposed is still set.
                    try
                    {
                        // Make sure we don't leave anything playing or recording..
                        StopAudio(null);
                        // Disconnect the current calls
                        Hangup();
                    }
                    catch
                    {
                    }
                }
            }
            // Set even when disposing is false, so a later Dispose(true) will not stop audio or
            // hang up.
            is_disposed = true;
        }

        /// <summary>
        /// Startet die Aufnahme und kehrt sofort zurück
        /// </summary>
        /// <param name="StartPosInMS">Position in Millisekunden, ab der die Aufnahme laufen soll</param>
        /// <param name="MinLengthInMS">Mindestlänge der Aufnahme in Millisekunden</param>
        /// <param name="MaxLengthInMS">Maximallänge der Aufnahme in Millisekunden</param>
        public override void RecordStart(int StartPosInMS, int MinLengthInMS, int MaxLengthInMS)
        {
            // Bundles the arguments into one object, since a thread-pool callback takes a single
            // state parameter.
            AsyncRecordStart asynch = new AsyncRecordStart(StartPosInMS, MinLengthInMS, MaxLengthInMS);

            // Returns at once; any failure of Record on the worker is swallowed and never reaches
            // the caller.
            ThreadPool.QueueUserWorkItem(AsyncHandlerRecordStart, asynch);
        }

        /// <summary>
        /// Spielt Testmessage ab
        /// </summary>
        /// <param name="StartPosInMS">Abspielbeginn in Millisekunden</param>
        /// <param name="SpeedPercent">Sprechgeschwindigkeit in Prozent</param>
        /// <param name="Volume">Lautstärke in Prozent</param>
        public override void PlayStart(int StartPosInMS, int SpeedPercent, int Volume)
        {
            logger.Debug("Entering PlayStart");
            // A null MsgID is what distinguishes playing the test message from PlayMessageStart,
            // which passes a message ID.
            AsyncPlayStart asynch = new AsyncPlayStart(null, StartPosInMS, SpeedPercent, Volume);
            ThreadPool.QueueUserWorkItem(AsyncHandlerPlaystart, asynch);
        }

        /// <summary>
        /// Spielt Message ab
        /// </summary>
        /// <param name="strMsgID">Message ID</param>
        /// <param name="StartPosInMS">Abspielbeginn in Millisekunden</param>
        /// <param name="SpeedPercent">Sprechgeschwindigkeit in Prozent</param>
        /// <param name="Volume">Lautstärke in Prozent</param>
        public override void PlayMessageStart(string strMsgID, int StartPosInMS, int SpeedPercent, int Volume)
        {
            logger.Debug("Entering PlayMessageStart");
            AsyncPlayStart asynch = new AsyncPlayStart(strMsgID, StartPosInMS, SpeedPercent, Volume);
            ThreadPool.QueueUserWorkItem(AsyncHandlerPlaystart, asynch);
        }

        /// <summary>
        /// Dies ist ein automatischer Stopbefehl für jegliche Ausgabe aus der
        /// Hardware ... das beendet nur die Audioausgabe, legt aber nicht
        /// auf.
        /// </summary>
        /// <param name="MsgID">(optional) ID der momentanen Botschaft</param>
        public override void Stop(string MsgID)
        {
            logger.Debug("Entering Stop");
            AsyncStop asynch = new AsyncStop(MsgID);
            ThreadPool.QueueUserWorkItem(AsyncHandlerStop, asynch);
        }

        /// <summary>
        /// Die Methode holt eine Audio-Botschaft ab
        /// </summary>
        public override void DownloadAudioStart()
        {
            // No message ID is given, so FileDownload always receives null from this method.
            AsyncFile asynch = new AsyncFile(DataDirection.Download, null, null);
            ThreadPool.QueueUserWorkItem(AsyncHandlerFile, asynch);
        }

        /// <summary>
        /// Die Methode lädt eine Audio-Botschaft hoch
        /// </summary>
        /// <param name="data">Stream</param>
        public override void UploadAudioStart(Stream data)
        {
            // The caller's stream is read to its end here, on the calling thread, so the worker
            // never touches a stream the caller may close or reuse after this returns; the copy's
            // position is left at its end.
            MemoryStream mstr = new MemoryStream();
            byte[] buffer = new byte[1024];
            // Starts at 1 so the loop body runs at least once.
            int bytesRead = 1;
            while (bytesRead > 0)
            {
                bytesRead = data.Read(buffer, 0, buffer.Length);
                // Read returns 0 only at end of stream, which ends the loop; a partial read of
                // fewer than 1024 bytes is written as-is.
                if (bytesRead > 0)
                {
                    mstr.Write(buffer, 0, bytesRead);
                }
            }
            AsyncFile asynch = new AsyncFile(DataDirection.Upload, null, mstr);
            ThreadPool.QueueUserWorkItem(AsyncHandlerFile, asynch);
        }

        #region ASYNCHRONOUS CALLBACK HANDLERS

        /// <summary>
        /// Asyncroner Auftrag für die Methode RecordStart(int, int, int)
        /// </summary>
        protected class AsyncRecordStart
        {
            public int StartPosInMS;
            public int MinLengthInMS;
            public int MaxLengthInMS;

            public AsyncRecordStart(int StartPosInMS, int MinLengthInMS, int MaxLengthInMS)
            {
                this.StartPosInMS = StartPosInMS;
                this.MinLengthInMS = MinLengthInMS;
                this.MaxLengthInMS = MaxLengthInMS;
            }
        }

        /// <summary>
        /// Die asyncrone Implementation der Methode RecordStart
        /// </summary>
        protected void AsyncHandlerRecordStart(object asynch)
        {
            // An unhandled exception on a thread-pool thread would end the process, so every
            // handler catches everything.
            try
            {
                // The "as" cast yields null for a foreign state object; the following access then
                // throws and the catch swallows it, so nothing is recorded.
                AsyncRecordStart asyn = asynch as AsyncRecordStart;
                Record(asyn.StartPosInMS, asyn.MinLengthInMS, asyn.MaxLengthInMS);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asyncroner Auftrag für die Methode Playback(string, int, int, int)
        /// </summary>
        protected class AsyncPlayStart
        {
            public string MsgID;
            public int StartPosInMS;
            public int SpeedPercent;
            public int Volume;

            public AsyncPlayStart(string MsgID, int StartPosInMS, int SpeedPercent, int Volume)
            {
                this.MsgID = MsgID;
                this.StartPosInMS = StartPosInMS;
                this.SpeedPercent = SpeedPercent;
                this.Volume = Volume;
            }
        }

        /// <summary>
        /// Die asyncrone Implementation der Methode Playback
        /// </summary>
        protected void AsyncHandlerPlaystart(object asynch)
        {
            try
            {
                AsyncPlayStart asyn = asynch as AsyncPlayStart;
                Playback(asyn.MsgID, asyn.StartPosInMS, asyn.SpeedPercent, asyn.Volume);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asyncroner Auftrag für die Methode StopAudio(string)
        /// </summary>
        protected class AsyncStop
        {
            public string MsgID;

            public AsyncStop()
            {
            }

            public AsyncStop(string MsgID)
            {
                this.MsgID = MsgID;
            }
        }

        /// <summary>
        /// Die asyncrone Implementation der Methode StopAudio
        /// </summary>
        protected void AsyncHandlerStop(object asynch)
        {
            try
            {
                AsyncStop asyn = asynch as AsyncStop;
                StopAudio(asyn.MsgID);
            }
            catch
            {
            }
        }

        /// <summary>
        /// Asyncroner Auftrag für die Methoden FileDownload(string) und FileUpload(MemoryStream)
        /// </summary>
        protected class AsyncFile
        {
            public DataDirection Direction;
            public string MsgID;
            public MemoryStream data;

            public AsyncFile(DataDirection Direction, string MsgID, MemoryStream data)
            {
                this.Direction = Direction;
                this.MsgID = MsgID;
                this.data = data;
            }
        }

        /// <summary>
        /// Selects which of FileDownload or FileUpload AsyncHandlerFile calls.
        /// </summary>
        protected enum DataDirection { Download, Upload }

        /// <summary>
        /// Die asyncrone Implementation der Methoden FileDownload und FileUpload
        /// </summary>
        protected void AsyncHandlerFile(object asynch)
        {
            try
            {
                AsyncFile asyn = asynch as AsyncFile;
                // Any other direction value falls through and does nothing.
                if (asyn.Direction == DataDirection.Download)
                {
                    FileDownload(asyn.MsgID);
                }
                else if (asyn.Direction == DataDirection.Upload)
                {
                    FileUpload(asyn.data);
                }
            }
            catch
            {
            }
        }
        #endregion

        #region HELPER FUNCTIONS UND TYPES
        protected enum ResponseType { TRaPResponse, BinaryData }

        #endregion
    }
}
