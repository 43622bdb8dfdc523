/*
 * Manages the audio of one message: an ordered list of audio streams, their playback and recording
 * on a local sound device or by telephone, and the position and duration reported to the caller.
 * Local playback runs on a worker thread that steps through the stream list, while telephone
 * operations are started on TrapBase objects and finished later in TrapEventHandler when their
 * events arrive. A small state machine (NoAudio, AudioPresent, Playing, Recording) decides which
 * calls are allowed, and SetState keeps the previous state so a failed telephone operation can
 * roll back. Results go out through AudioEvents, which are queued to the thread pool and then run
 * on the owning control's thread. The constructor subscribes to TrapBase events, and Cleanup must
 * be called to detach them.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using VMOLibrary.TRaP;
using VMOLibrary.Servers;
using VMOLibrary.Audio;
using VMOLibrary.Logger;
using System.Windows.Forms;

namespace VMOLibrary.Audio
{
    public class AudioManager
    {
        /// <summary>
        /// Bounds for the Volume setter's clamp; Play and PlayBeep store the volume they are given
        /// directly, without this clamp.
        /// </summary>
        public const int MAX_VOLUME = 100;
        public const int MIN_VOLUME = 0;
        /// <summary>
        /// One logger shared by every AudioManager instance.
        /// </summary>
        private static NLoggerEndPoint logger = NLogger.GetLoggerModule("AudioManager");
        /// <summary>
        /// The device type of each chosen device, LocalDevice or Telephone, selects the branch that
        /// every play, record, stop and position call takes.
        /// </summary>
        private VMOAudioDevice m_AudioPlaybackDevice;
        private VMOAudioDevice m_AudioRecordDevice;
        /// <summary>
        /// Playback for a sent message, Compose otherwise; CanRecord refuses to record in the
        /// Playback role.
        /// </summary>
        private AudioDeviceRole m_Role;
        private Control m_Control;
        /// <summary>
        /// Local engines; both fields refer to one shared instance when both devices are local, and
        /// a field stays null for a telephone device or when creating the engine threw.
        /// </summary>
        private VmoAudio m_LocalPlayback;
        private VmoAudio m_LocalRecord;
        private BaseServer m_Server;
        /// <summary>
        /// SetState copies the old value into m_PreviousState, which the telephone event handlers
        /// restore after a failed start or download.
        /// </summary>
        private State m_State;
        private State m_PreviousState;
        /// <summary>
        /// Taken from the server; the second object is fetched only when the server's m_Delegate or
        /// m_upload_play flag is set, and then telephone playback and Stop go through it instead of
        /// the first.
        /// </summary>
        private TrapBase m_TRaP;
        private TrapBase m_Cuti;
        /// <summary>
        /// Filled by LoadRecursiveAudio and attached to m_Cuti before telephone playback of a
        /// message ID.
        /// </summary>
        private List<Byte[]> m_AudioBuffers;
        /// <summary>
        /// Message length for the telephone path, in the same milliseconds as the positions; set
        /// from the constructor argument and replaced by the measured length after a telephone
        /// recording.
        /// </summary>
        private int m_TrapDuration;
        /// <summary>
        /// Auto-reset, so each DownloadComplete signal releases exactly one wait in
        /// DownloadRecording.
        /// </summary>
        private EventWaitHandle m_downloadCompleteEvent;
        /// <summary>
        /// Recording downloaded from the telephone side; null until a download succeeds and cleared
        /// again by StopStarted or a failed download.
        /// </summary>
        private MemoryStream m_TrapRecordingStream;
        private string m_TRaPMessageID = "";
        /// <summary>
        /// A value with zero Ticks means no telephone operation is being timed; GetCurrentPosition
        /// and the event handlers test for that value.
        /// </summary>
        private DateTime m_TrapStartTime = new DateTime(0);
        private int m_volume;
        /// <summary>
        /// Speed is used as an integer ratio against Speed.NORMAL when wall time is converted to
        /// message time.
        /// </summary>
        private Speed m_speed;
        /// <summary>
        /// Loaded on first use by BeepStreem; stays null when beep.wav cannot be read.
        /// </summary>
        private Stream m_beepStream;
        /// <summary>
        /// Streams in play order; only streams with a nonzero decoded duration are added, so every
        /// entry here has duration above zero.
        /// </summary>
        private List<StreamInfo> m_streams = new List<StreamInfo>();
        /// <summary>
        /// Index of the stream being played or to play next; the local worker and
        /// SetCurrentPosition update it.
        /// </summary>
        private int m_streamIndex;
        /// <summary>
        /// Offset into the stream at m_streamIndex where the next local playback starts; PlayWorker
        /// applies it once and then resets it to zero.
        /// </summary>
        private int m_positionInCurrentStream;
        /// <summary>
        /// Position across all streams combined, advanced by the worker's polling loop for local
        /// playback and computed from elapsed time for telephone audio.
        /// </summary>
        private int m_playPos;
        /// <summary>
        /// Started by Play for local playback; Stop and Pause join it after changing the state so
        /// its loop exits.
        /// </summary>
        Thread m_playThread;
        /// <summary>
        /// Handlers are called on the thread of the control given to the constructor, through
        /// Control.Invoke.
        /// </summary>
        public event EventHandler<AudioEventArgs> AudioEvents;

        /// <summary>
        /// Carries the event ID and, for errors and some completions, the mapped AudioError;
        /// audioError stays S_OK when the single-argument constructor is used.
        /// </summary>
        public class AudioEventArgs : EventArgs
        {
            public AudioEventId id;
            public AudioError audioError;
            public AudioEventArgs(AudioEventId id)
            {
                this.id = id;
            }

            public AudioEventArgs(AudioEventId id, AudioError error)
            {
                this.id = id;
                this.audioError = error;
            }
        }
        /// <summary>
        /// Pairs a stream with its duration, computed once when the stream is added, so GetDuration
        /// and seeking never decode the stream again.
        /// </summary>
        private class StreamInfo
        {
            public Stream stream;
            public int duration;
            public StreamInfo()
            {
            }
        }

        public enum AudioEventId
        {
            RECORDING_STARTED = 0,
            RECORDING_COMPLETE,
            PLAYBACK_STARTED,
            PLAYBACK_COMPLETE,
            DIALOUT_STARTED,
            DIALOUT_COMPLETE,
            ERROR,
        };

        /// <summary>
        /// Mirrors TrapBase.TrapError name for name, plus AUDIO_E_UNPLAYABLE for local playback and
        /// E_UNKNOWN for any telephone code without a mapping.
        /// </summary>
        public enum AudioError
        {
            S_OK = 0,
            AUDIO_E_UNPLAYABLE,
            TRAP_E_UNKNOWN,
            TRAP_E_NUMBER_RESTRICTED,
            TRAP_E_NO_PORTS_AVAILABLE,
            TRAP_E_PHONE_NO_ANSWER,
            TRAP_E_PHONE_BUSY,
            TRAP_E_NO_CONNECTION,
            TRAP_E_CONNECTION_CLOSED,
            TRAP_E_CONNECTION_IN_USE,
            TRAP_E_NO_SERVER_RESPONSE,
            TRAP_E_ACCESS_DENIED,
            TRAP_E_EXCEEDED_MAX_RECORD_TIME,
            TRAP_E_INVALID_STREAM,
            TRAP_E_NO_PHONE_NUMBER,
            TRAP_E_AUDIO_NOT_AVAILABLE,
            E_UNKNOWN,
        };

        /// <summary>
        /// Only Playing and Recording count as busy in IsInAudio; the other states allow device
        /// changes, playing and recording.
        /// </summary>
        private enum State
        {
            NoAudio,
            AudioPresent,
            Playing,
            Recording,
            Downloading,
        };

        /// <summary>
        /// Constructor for new AudioManager class.  AudioManagers are created to manage
        /// the audio streams that for a VMOItemContainer (Voice Message or Schedule).  An
        /// audio stream may be empty (true on Ex and SE systems) or may have audio content 
        /// (as on Ex and SE systems that have been upgraded to support recording).  An empty
        /// audio stream is converted to a non-empty one by invoking the Record() method for
        /// the audio stream.  Invoking RecordStart() causes a stream recorded to be created
        /// and appended to the audio stream.
        /// </summary>
        /// <param name="server">TRaP host (server)</param>
        /// <param name="IsMessageSent">The audio stream is associated with a sent message?</param>
        public AudioManager(BaseServer server, bool IsMessageSent, Control OwningControl, string TRaPMsgId, int MsgDuration)
        {
            // The server is required before anything else, since the telephone objects, device
            // names and recording codec all come from it.
            logger.Info("Entering AudioManager");
            if (server == null)
            {
                throw new ArgumentException("Invalid argument!");
            }
            m_Server = server;
            m_Control = OwningControl;
            m_Role = (IsMessageSent ? AudioDeviceRole.Playback : AudioDeviceRole.Compose);
            m_TRaP = m_Server.GetTrap();
            // m_Cuti stays null unless one of these server flags is set; Play, Stop and Pause read
            // the same flags before using it.
            if (m_Server.m_Delegate || m_Server.m_upload_play)
                m_Cuti = m_Server.GetCuti();

            // Set the duration
            m_TrapDuration = MsgDuration;
            // An empty ID makes Play take the PlayStart path unless the server's message source
            // type is Unity or Arbitrary.
            m_TRaPMessageID = TRaPMsgId;

            //Setup audio
            m_AudioPlaybackDevice = AudioDeviceManager.PlaybackDeviceByName(m_Server.AudioDevicePlayback);
            // A named device that is not found yields null here, and the system default device is
            // used instead.
            if (m_AudioPlaybackDevice == null)
            {
                m_AudioPlaybackDevice = AudioDeviceManager.GetDefaultPlaybackDevice();
            }
            m_AudioRecordDevice = AudioDeviceManager.RecordingDeviceByName(m_Server.AudioDeviceRecord);
            if (m_AudioRecordDevice == null)
            {
                m_AudioRecordDevice = AudioDeviceManager.GetDefaultRecordingDevice();
            }

            // create the appropiate VMOAudio instance(s)
            if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.LocalDevice
                && m_AudioRecordDevice.DeviceType == AudioDeviceType.LocalDevice)
            {
                // With both devices local, one engine serves both roles, so m_LocalRecord refers
                // to the same object as m_LocalPlayback; the device setters test for this sharing.
                // A failure is only logged, which leaves the engine fields null.
                try
                {
                    m_LocalPlayback = new VmoAudio(OwningControl.Handle, m_AudioPlaybackDevice.DeviceHandle,
                        m_AudioRecordDevice.DeviceHandle);
                    m_LocalRecord = m_LocalPlayback;
                    // The recording codec is set only on engines that record.
                    m_LocalRecord.SetAudioFormat((WaveFmt)m_Server.RecordingCodec);
                }
                catch (Exception e)
                {
                    logger.ErrorException("Exception caught creating playback and record " +
                        "VMOAudio with GUID {0} and name {1}.", m_AudioPlaybackDevice.DeviceHandle.ToString(),
                        m_AudioPlaybackDevice.Name, e);
                }
            }
            else if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.LocalDevice
                && m_AudioRecordDevice.DeviceType != AudioDeviceType.LocalDevice)
            {
                // The record side is given Guid.Empty, so this engine only plays.
                try
                {
                    m_LocalPlayback = new VmoAudio(OwningControl.Handle, m_AudioPlaybackDevice.DeviceHandle, Guid.Empty);
                }
                catch (Exception e)
                {
                    logger.ErrorException("Exception caught creating playback VMOAudio with GUID {0} and name {1}.",
                        m_AudioPlaybackDevice.DeviceHandle.ToString(), m_AudioPlaybackDevice.Name, e);
                }
            }
            else if (m_AudioPlaybackDevice.DeviceType != AudioDeviceType.LocalDevice
                && m_AudioRecordDevice.DeviceType == AudioDeviceType.LocalDevice)
            {
                try
                {
                    // The playback side is given Guid.Empty; when neither device is local, no
                    // engine is created at all.
                    m_LocalRecord = new VmoAudio(OwningControl.Handle, Guid.Empty, m_AudioRecordDevice.DeviceHandle);
                    m_LocalRecord.SetAudioFormat((WaveFmt)m_Server.RecordingCodec);
                }
                catch (Exception e)
                {
                    logger.ErrorException("Exception caught creating recording VMOAudio with GUID {0} and name {1}.",
                        m_AudioRecordDevice.DeviceHandle.ToString(), m_AudioRecordDevice.Name, e);
                }
            }

            if (m_TRaP != null)
            {
                // Removing before adding keeps exactly one subscription, because delegates compare
                // equal by target and method even when they are new instances.
                m_TRaP.TRaPEvents -= new EventHandler<VMOLibrary.TRaP.AsyncEventArgs>(TrapEventHandler);
                m_TRaP.TRaPEvents += new EventHandler<AsyncEventArgs>(TrapEventHandler);
                // Created only when telephone support exists, as only the telephone recording path
                // waits on it.
                m_downloadCompleteEvent = new EventWaitHandle(false, EventResetMode.AutoReset);
            }

            if (m_Cuti != null)
            {
                // Events from the second TrapBase object go to the same handler, so both feed one
                // state machine.
                m_Cuti.TRaPEvents -= new EventHandler<VMOLibrary.TRaP.AsyncEventArgs>(TrapEventHandler);
                m_Cuti.TRaPEvents += new EventHandler<AsyncEventArgs>(TrapEventHandler);
            }

            logger.Info("Audio playback device = " + m_AudioPlaybackDevice.Name);
            logger.Info("Audio record device = " + m_AudioRecordDevice.Name);
            logger.Info("Exiting AudioManager");
        }

        /// <summary>
        /// Detaches the handlers attached by the constructor so the TrapBase objects stop calling
        /// into this manager; it does not stop playback or release the engines.
        /// </summary>
        public void Cleanup()
        {
            if (m_TRaP != null)
            {
                m_TRaP.TRaPEvents -= new EventHandler<VMOLibrary.TRaP.AsyncEventArgs>(TrapEventHandler);
            }
            if (m_Cuti != null)
            {
                m_Cuti.TRaPEvents -= new EventHandler<VMOLibrary.TRaP.AsyncEventArgs>(TrapEventHandler);
            }
        }

        /// <summary>
        /// Setting the device is refused while playing or recording; the getter may return the
        /// default device chosen in the constructor.
        /// </summary>
        public VMOAudioDevice AudioPlaybackDevice
        {
            get { return m_AudioPlaybackDevice; }
            set
            {
                if (IsInAudio())
                {
                    throw new AudioExceptionNoInformUser(AudioProblemErrorCode.NotInIdleState);
                }

                if (value.DeviceType == AudioDeviceType.LocalDevice
                    && !AudioDeviceManager.SystemDefaultAvailable(AudioDeviceRole.Playback))
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.NoLocalRecordingDeviceFound);
                }
                m_AudioPlaybackDevice = value;
                // A telephone device needs no local engine, so the playback engine is dropped.
                if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.Telephone)
                {
                    m_LocalPlayback = null;
                }
                else
                {
                    // When one engine is shared, a new shared engine is built with the new
                    // playback device and the old record device ID, so the two fields stay the
                    // same object.
                    if ((m_LocalPlayback == m_LocalRecord) && m_LocalRecord != null)
                    {
                        Guid OldRecordDeviceID = m_LocalRecord.RecordingDeviceId;
                        m_LocalPlayback = new VmoAudio(m_Control.Handle, value.DeviceHandle, OldRecordDeviceID);
                        m_LocalRecord = m_LocalPlayback;
                    }
                    else
                    {
                        // Otherwise a playback-only engine replaces the old one.
                        m_LocalPlayback = new VmoAudio(m_Control.Handle, value.DeviceHandle, Guid.Empty);
                    }
                }
            }
        }

        /// <summary>
        /// Mirrors AudioPlaybackDevice for the recording side, with the same busy check and the
        /// same sharing rules.
        /// </summary>
        public VMOAudioDevice AudioRecordDevice
        {
            get { return m_AudioRecordDevice; }
            set
            {
                if (IsInAudio())
                {
                    throw new AudioExceptionNoInformUser(AudioProblemErrorCode.NotInIdleState);
                }

                if (value.DeviceType == AudioDeviceType.LocalDevice
                    && !AudioDeviceManager.SystemDefaultAvailable(AudioDeviceRole.Compose))
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.NoLocalRecordingDeviceFound);
                }

                if (value != null)
                {
                    m_AudioRecordDevice = value;
                    if (m_AudioRecordDevice.DeviceType == AudioDeviceType.Telephone)
                    {
                        m_LocalRecord = null;
                    }
                    else
                    {
                        // Shared engine: the new engine keeps the current playback device ID and
                        // both fields point to it again.
                        if ((m_LocalPlayback == m_LocalRecord) && m_LocalPlayback != null)
                        {
                            Guid OldPlayBackDeviceID = m_LocalPlayback.PlaybackDeviceId;
                            m_LocalRecord = new VmoAudio(m_Control.Handle, OldPlayBackDeviceID, value.DeviceHandle);
                            m_LocalPlayback = m_LocalRecord;
                        }
                        else
                        {
                            m_LocalRecord = new VmoAudio(m_Control.Handle, Guid.Empty, value.DeviceHandle);
                        }
                        // The recording codec is applied to every new recording engine.
                        m_LocalRecord.SetAudioFormat((WaveFmt)m_Server.RecordingCodec);
                    }
                }
            }
        }

        /// <summary>
        /// Prefers GetRecording; when that yields null, falls back to the first loaded stream whose
        /// stream reference is set.
        /// </summary>
        public Stream AvailableRecording
        {
            get
            {
                Stream returnStream = GetRecording();
                if ((returnStream == null) && (m_streams.Count > 0))
                {
                    returnStream = (from x in m_streams
                                  where x.stream != null
                                  select x).FirstOrDefault().stream;
                }
                return returnStream;
            }
        }

        public int StreamCount
        {
            get { return m_streams.Count; }
        }

        /// <summary>
        /// Clamps to the range 0 to 100, e.g. 150 becomes 100 and -5 becomes 0, and pushes the
        /// result to each existing engine (once to both fields if they share one).
        /// </summary>
        public int Volume
        {
            get { return m_volume; }
            set
            {
                if (value > MAX_VOLUME)
                {
                    m_volume = MAX_VOLUME;
                }
                else if (value < MIN_VOLUME)
                {
                    m_volume = MIN_VOLUME;
                }
                else
                {
                    m_volume = value;
                }
                if (m_LocalRecord != null)
                {
                    m_LocalRecord.Volume = m_volume;
                }
                if (m_LocalPlayback != null)
                {
                    m_LocalPlayback.Volume = m_volume;
                }
            }
        }

        /// <summary>
        /// Only stored; the local engine receives it on the next Play, and telephone playback
        /// receives it as the speed argument.
        /// </summary>
        public Speed Speed
        {
            get { return m_speed; }
            set { m_speed = value; }
        }

        /// <summary>
        /// Loads lazily, so while beep.wav is unreadable each read of this property tries the load
        /// again and returns null.
        /// </summary>
        public Stream BeepStreem
        {
            get
            {
                if (m_beepStream == null)
                {
                    LoadBeep();
                }
                return m_beepStream;
            }
        }

        /// <summary>
        /// Counts only the local stream list; telephone audio held on the server does not count
        /// here.
        /// </summary>
        public bool IsAudioLoaded()
        {
            return ((m_streams.Count > 0));
        }

        public bool IsPlaying()
        {
            return (m_State == State.Playing);
        }

        public bool IsRecording()
        {
            return (m_State == State.Recording);
        }

        /// <summary>
        /// These checks read the device's type directly, so they assume a device was assigned.
        /// </summary>
        public bool IsPlayByPhone()
        {
            return (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.Telephone);
        }

        public bool IsPlayByLocalDevice()
        {
            return (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.LocalDevice);
        }

        public bool IsRecordByLocalDevice()
        {
            return (m_AudioRecordDevice.DeviceType == AudioDeviceType.LocalDevice);
        }

        /// <summary>
        /// Busy means Playing or Recording; CanPlay, CanRecord, CanStop and the device setters rely
        /// on this.
        /// </summary>
        private bool IsInAudio()
        {
            return ((m_State == State.Playing) || (m_State == State.Recording));
        }

        private void SetState(State newState)
        {
            m_PreviousState = m_State;
            m_State = newState;
        }

        /// <summary>
        /// The event is queued to the thread pool so the caller, such as the TrapBase event thread
        /// or the play worker, never blocks on the UI thread; the thread pool does not promise that
        /// two queued events run in the order raised.
        /// </summary>
        private void RaiseAudioEvent(AudioEventArgs args)
        {
            ThreadPool.QueueUserWorkItem(new WaitCallback(AudioEventWorker), args);
        }

        /// <summary>
        /// The handler is copied to a local first, so an unsubscribe between the null check and the
        /// call cannot make it null; Invoke blocks this pool thread until the handler finishes on
        /// the control's thread.
        /// </summary>
        private void AudioEventWorker(Object args)
        {
            EventHandler<AudioEventArgs> handler = AudioEvents;
            logger.Info("Entering AudioEventWorker");

            if (handler != null)
            {
                try
                {
                    m_Control.Invoke(handler, (Object)this, (AudioEventArgs)args);
                }
                catch (Exception e)
                {
                    // Errors thrown by a handler, or by Invoke itself, are logged and go no
                    // further.
                    logger.ErrorException("m_Control.Invoke() failed", e);
                }
            }
            logger.Info("Exiting AudioEventWorker");
        }
        
        /// <summary>
        /// One-to-one mapping by name; any TrapError value not listed yields E_UNKNOWN.
        /// </summary>
        public AudioError TrapErrorToAudioError(TrapBase.TrapError trapError)
        {
            switch (trapError)
            {
                case TrapBase.TrapError.TRAP_S_OK: return AudioError.S_OK;
                case TrapBase.TrapError.TRAP_E_UNKNOWN: return AudioError.TRAP_E_UNKNOWN;
                case TrapBase.TrapError.TRAP_E_NUMBER_RESTRICTED: return AudioError.TRAP_E_NUMBER_RESTRICTED;
                case TrapBase.TrapError.TRAP_E_NO_PORTS_AVAILABLE: return AudioError.TRAP_E_NO_PORTS_AVAILABLE;
                case TrapBase.TrapError.TRAP_E_PHONE_NO_ANSWER: return AudioError.TRAP_E_PHONE_NO_ANSWER;
                case TrapBase.TrapError.TRAP_E_PHONE_BUSY: return AudioError.TRAP_E_PHONE_BUSY;
                case TrapBase.TrapError.TRAP_E_NO_CONNECTION: return AudioError.TRAP_E_NO_CONNECTION;
                case TrapBase.TrapError.TRAP_E_CONNECTION_CLOSED: return AudioError.TRAP_E_CONNECTION_CLOSED;
                case TrapBase.TrapError.TRAP_E_CONNECTION_IN_USE: return AudioError.TRAP_E_CONNECTION_IN_USE;
                case TrapBase.TrapError.TRAP_E_NO_SERVER_RESPONSE: return AudioError.TRAP_E_NO_SERVER_RESPONSE;
                case TrapBase.TrapError.TRAP_E_ACCESS_DENIED: return AudioError.TRAP_E_ACCESS_DENIED;
                case TrapBase.TrapError.TRAP_E_EXCEEDED_MAX_RECORD_TIME: return AudioError.TRAP_E_EXCEEDED_MAX_RECORD_TIME;
                case TrapBase.TrapError.TRAP_E_INVALID_STREAM: return AudioError.TRAP_E_INVALID_STREAM;
                case TrapBase.TrapError.TRAP_E_NO_PHONE_NUMBER: return AudioError.TRAP_E_NO_PHONE_NUMBER;
                case TrapBase.TrapError.TRAP_E_AUDIO_NOT_AVAILABLE: return AudioError.TRAP_E_AUDIO_NOT_AVAILABLE;
                default: return AudioError.E_UNKNOWN;
            }
        }

        /// <summary>
        /// Receives asynchronous events from both TrapBase objects, on whatever thread they raise
        /// them, and completes the telephone operations started by Play, Record, Stop and
        /// DownloadRecording.
        /// </summary>
        private void TrapEventHandler(object sender, AsyncEventArgs e)
        {
            logger.Info("Entering TrapEventHandler");
            switch (e.Event)
            {
                case TrapEvent.CallingStarted:
                    {
                        logger.Info("Received CallingStarted event");
                        // User is notified when call is started
                        RaiseAudioEvent(new AudioEventArgs(AudioEventId.DIALOUT_STARTED));
                    }
                    break;
                case TrapEvent.CallingComplete:
                    {
                        logger.Info("Received CallingComplete event");
                        // On failure the caller gets ERROR and then DIALOUT_COMPLETE, both with
                        // the same mapped error code.
                        if (e.Success)
                        {
                            RaiseAudioEvent(new AudioEventArgs(AudioEventId.DIALOUT_COMPLETE));
                        }
                        else
                        {
                            logger.Error("PlaceCall failed - TRAP error = {0}",e.ErrorCode);
                            RaiseAudioEvent(new AudioEventArgs(AudioEventId.ERROR, TrapErrorToAudioError(e.ErrorCode)));
                            RaiseAudioEvent(new AudioEventArgs(AudioEventId.DIALOUT_COMPLETE, TrapErrorToAudioError(e.ErrorCode)));
                        }
                    }
                    break;
                case TrapEvent.PlayingStarted:
                    {
                        logger.Info("Received PlayingStarted event");
                        
                        // The start time is set back by the current position turned into wall
                        // time, so GetCurrentPosition resumes from m_playPos; e.g. m_playPos 3000
                        // at speed 150 sets it 3000 / 1.5 = 2000 ms earlier.
                        if (e.Success)
                        {
                            SetState(State.Playing);
                            m_TrapStartTime = DateTime.Now;
                            m_TrapStartTime = m_TrapStartTime.AddMilliseconds((int)(-1 * m_playPos / (((int)m_speed) / 100f)));
                            RaiseAudioEvent(new AudioEventArgs(AudioEventId.PLAYBACK_STARTED));
                        }
                        else
                        {
                            // A failed start leaves nothing playing, so the manager returns to
                            // AudioPresent.
                            SetState(State.AudioPresent);
                        }
                    }
                    break;
                case TrapEvent.PlayingStopped:
                    {
                        logger.Info("Received PlayingStopped event");
                        // Only a playback still running ends at the start again; Pause and Stop
                        // have cleared the start time and set the position themselves.
                        if ((m_State == State.Playing) && m_TrapStartTime.Ticks != 0)
                        {
                            m_TrapStartTime = new DateTime(0);
                            m_playPos = 0;
                        }
                        // Whatever the cause, the manager becomes AudioPresent and
                        // PLAYBACK_COMPLETE carries the mapped error code from the event.
                        SetState(State.AudioPresent);
                        RaiseAudioEvent(new AudioEventArgs(AudioEventId.PLAYBACK_COMPLETE, TrapErrorToAudioError(e.ErrorCode)));
                    }
                    break;
                case TrapEvent.RecordingStarted:
                    {
                        logger.Info("Received RecordingStarted event");
                        // Record has already set Recording; the timer starts here, and a failed
                        // start rolls back to the state from before Record.
                        if (e.Success)
                        {
                            m_TrapStartTime = DateTime.Now;
                            RaiseAudioEvent(new AudioEventArgs(AudioEventId.RECORDING_STARTED));
                        }
                        else
                        {
                            SetState(m_PreviousState);
                        }
                    }
                    break;
                case TrapEvent.RecordingStopped:
                    {
                        logger.Info("Received RecordingStopped event");
                        if (m_State == State.Recording && m_TrapStartTime.Ticks != 0)
                        {
                            // Captures the recorded length from elapsed time before the start time
                            // is cleared, because GetCurrentPosition needs the start time. When
                            // Stop came first, it has captured the length already.
                            m_TrapDuration = GetCurrentPosition();
                            m_TrapStartTime = new DateTime(0);
                            m_playPos = 0;
                        }

                        // On failure the completion event goes out first with the error and the
                        // state rolls back; no download is attempted.
                        if (!e.Success)
                        {
                            RaiseAudioEvent(new AudioEventArgs(AudioEventId.RECORDING_COMPLETE, TrapErrorToAudioError(e.ErrorCode)));
                            SetState(m_PreviousState);
                        }
                        else
                        {
                            // DownloadRecording blocks this thread until DownloadComplete is
                            // signalled, so that event must be delivered on another thread;
                            // RECORDING_COMPLETE is raised only afterwards, so handlers can
                            // already read the recording.
                            DownloadRecording();
                            RaiseAudioEvent(new AudioEventArgs(AudioEventId.RECORDING_COMPLETE));
                        }
                    }
                    break;
                case TrapEvent.StopStarted:
                    {
                        logger.Info("Received StopStarted event");
                        // Any previously downloaded telephone recording is discarded when a stop
                        // begins.
                        m_TrapRecordingStream = null;
                    }
                    break;
                case TrapEvent.StopComplete:
                    {
                        logger.Info("Received StopComplete event");
                        // Clearing the start time freezes GetCurrentPosition at the last stored
                        // m_playPos.
                        m_TrapStartTime = new DateTime(0);
                        SetState(State.AudioPresent);
                    }
                    break;
                case TrapEvent.DownloadComplete:
                    {
                        logger.Info("Received DownloadComplete event");
                        // The downloaded stream is appended to the stream list, and AddStream
                        // skips it if its duration decodes to zero.
                        if (e.Success)
                        {
                            m_TrapRecordingStream = e.Data;
                            SetState(State.AudioPresent);
                            AddStream(m_TrapRecordingStream);
                        }
                        else
                        {
                            m_TrapRecordingStream = null;
                            SetState(m_PreviousState);
                        }
                        // Signalled on both success and failure, so the wait in DownloadRecording
                        // always ends once this event arrives.
                        m_downloadCompleteEvent.Set();
                    }
                    break;
                case TrapEvent.Error:
                    {
                        logger.Info("Received {0} event", e.Event);
                        RaiseAudioEvent(new AudioEventArgs(AudioEventId.ERROR, TrapErrorToAudioError(e.ErrorCode)));
                    }
                    break;
                // Restart events are accepted with no state change and no logging.
                case TrapEvent.PlayingRestarted:
                    break;
                case TrapEvent.RecordingRestarted:
                    break;
                default:
                    {
                        logger.Info("Received {0} event", e.Event);
                        break;
                    }
            }
            logger.Info("Exiting TrapEventHandler");
        }
        
        /// <summary>
        /// Shows the user a fixed notice that the audio devices cannot be changed after composing a
        /// message has begun.
        /// </summary>
        private void WarnOfLinkedComposition()
        {
            VMOLibrary.Utils.LanguageUtils.Show("Due to limitation of this version of the voice mail server, " +
                    "audio playback and record devices cannot be changed " +
                    "once composition of a voice mail message has begun.");
        }
        #region Audio Engine Emulation

        /// <summary>
        /// Checks run in a fixed order; with ThrowException true the first failing check throws,
        /// otherwise the result is false. The busy and content checks are skipped once a check has
        /// failed, while the device checks always run.
        /// </summary>
        public bool CanPlay(bool ThrowException)
        {
            logger.Info("Entering CanPlay");
            bool retVal = true;
            if (retVal && m_AudioPlaybackDevice == null)
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.NoLocalPlaybackDeviceFound);
                }
            }
            if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.LocalDevice
                    && !AudioDeviceManager.SystemDefaultAvailable(AudioDeviceRole.Playback))
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.NoLocalRecordingDeviceFound);
                }
            }
            if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.Telephone && m_TRaP == null)
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.NoPhoneDeviceAvailable);
                }
            }
            if (retVal && IsInAudio())
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionNoInformUser(AudioProblemErrorCode.NotInIdleState);
                }
            }
            // Local playback needs loaded content, but a telephone device plays audio held on the
            // server, so it skips this check.
            if (retVal && m_State != State.AudioPresent && m_AudioPlaybackDevice.DeviceType != AudioDeviceType.Telephone)
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.NoAudioContentAvailable);
                }
            }
            logger.Info("Exiting CanPlay");
            return retVal;
        }

        /// <summary>
        /// Same pattern as CanPlay for recording: the role check comes first, and a sent message
        /// can never be recorded over.
        /// </summary>
        public bool CanRecord(bool ThrowException)
        {
            logger.Info("Entering CanRecord");
            bool retVal = true;
            if (retVal && m_Role == AudioDeviceRole.Playback)
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.NotInCorrectRole);
                }
            }
            if (retVal && m_AudioRecordDevice == null)
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.NoLocalRecordingDeviceFound);
                }
            }
            if (m_AudioRecordDevice.DeviceType == AudioDeviceType.LocalDevice
                    && !AudioDeviceManager.SystemDefaultAvailable(AudioDeviceRole.Compose))
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.NoLocalRecordingDeviceFound);
                }
            }
            if (retVal && m_AudioRecordDevice.DeviceType == AudioDeviceType.Telephone && m_TRaP == null)
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.NoPhoneDeviceAvailable);
                }
            }
            if (retVal && IsInAudio())
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionNoInformUser(AudioProblemErrorCode.NotInIdleState);
                }
            }
            logger.Info("Exiting CanRecord");
            return retVal;
        }

        /// <summary>
        /// True only while playing or recording; Pause calls it with ThrowException true, so
        /// pausing while idle throws.
        /// </summary>
        public bool CanStop(bool ThrowException)
        {
            logger.Info("Entering CanStop");
            bool retVal = true;
            if (retVal && !IsInAudio())
            {
                retVal = false;
                if (ThrowException)
                {
                    throw new AudioExceptionNoInformUser(AudioProblemErrorCode.AudioEventInProgress);
                }
            }
            logger.Info("Exiting CanStop");
            return retVal;
        }

        /// <summary>
        /// CanPlay(true) throws on the first failed precondition, so nothing below runs unless
        /// playback is allowed.
        /// </summary>
        public void Play(int volume, Speed speed)
        {
            logger.Info("Entering Play");
            logger.Info("Begin to play message");

            CanPlay(true);
            m_volume = volume;
            m_speed = speed;
            if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.LocalDevice)
            {
                // A device removed after the engine was created is caught here, before the state
                // changes.
                if (!m_LocalPlayback.CheckPlaybackDevice())
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.PlaybackDeviceNoLongerValid);
                }
                m_LocalPlayback.Volume = m_volume;
                m_LocalPlayback.Speed = (int)m_speed;
                // The state is set before the thread starts so the worker's loop sees Playing;
                // local playback raises PLAYBACK_STARTED at once, while telephone playback waits
                // for the PlayingStarted event.
                SetState(State.Playing);
                m_playThread = new Thread(new ThreadStart(this.PlayWorker));
                m_playThread.Start();
                RaiseAudioEvent(new AudioEventArgs(AudioEventId.PLAYBACK_STARTED));
            }
            else if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.Telephone)
            {
                // Set now so the manager counts as busy; the PlayingStarted event confirms it or
                // rolls back to AudioPresent.
                SetState(State.Playing);
                // For original delivered message
                // m_TRaPMessageID will be nullstring
                if (!String.IsNullOrEmpty(m_TRaPMessageID) || (m_Server.m_voicemsgsourcetype == VoiceMsgSourceType.Unity) ||
                    ( m_Server.m_voicemsgsourcetype == VoiceMsgSourceType.Arbitrary))
                {
                    // The buffers from LoadRecursiveAudio are attached before the play call, and
                    // m_playPos lets playback resume after Pause or SetCurrentPosition.
                    if (m_Server.m_Delegate || m_Server.m_upload_play)
                    {
                        m_Cuti.AttachAudioBuffers(m_TRaPMessageID, m_AudioBuffers);
                        m_Cuti.PlayMessageStart(m_TRaPMessageID, m_playPos, (int)m_speed, m_volume);
                    }
                    else
                    {
                        m_TRaP.PlayMessageStart(m_TRaPMessageID, m_playPos, (int)m_speed, m_volume);
                    }
                }
                else
                {
                    // Without a message ID and outside the listed source types, the server plays
                    // its current audio from m_playPos.
                    m_TRaP.PlayStart(m_playPos, (int)m_speed, m_volume);
                }
            }
            logger.Info("Exiting Play");
        }

        /// <summary>
        /// Plays the beep on the local device with no CanPlay check and no state change; it clears
        /// the stream list before and after, so any loaded message streams are discarded and must
        /// be added again.
        /// </summary>
        public void PlayBeep(int volume, Speed speed)
        {
            logger.Info("Entering PlayBeep");
            m_volume = volume;
            m_speed = speed;
            // Without a beep (beep.wav missing or unreadable) there is nothing to play.
            if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.LocalDevice && BeepStreem != null)
            {
                if (!m_LocalPlayback.CheckPlaybackDevice())
                {
                    throw new AudioExceptionInformUser(AudioProblemErrorCode.PlaybackDeviceNoLongerValid);
                }
                m_LocalPlayback.Volume = m_volume;
                m_LocalPlayback.Speed = (int)m_speed;
                try
                {
                    // The list is cleared first so the beep ends up as entry 0.
                    RemoveAllStreams();
                    AddBeep();
                    m_LocalPlayback.AudioStream = m_streams[0].stream;
                    m_LocalPlayback.Play();
                }
                catch (AudioException e)
                {
                    logger.ErrorException(e.Message, e);
                }
                finally
                {
                    RemoveAllStreams();
                    // The finally block runs even after a failure, so the engine never keeps the
                    // beep as its current stream.
                    m_LocalPlayback.ClearAudioStream();
                }
            }
            logger.Info("Exiting PlayBeep");
        }
        
        /// <summary>
        /// A new recording replaces all audio: the position, stream index and stream list are reset
        /// before recording starts.
        /// </summary>
        public void Record()
        {
            logger.Info("Entering Record");
            CanRecord(true);
            m_playPos = 0;
            m_streamIndex = 0;
            m_positionInCurrentStream = 0;
            RemoveAllStreams();
            // remove all the stream if stream already exists.
            if (m_AudioRecordDevice.DeviceType == AudioDeviceType.LocalDevice)
            {
                try
                {
                    // The state is set before the engine starts; on an AudioException it reverts
                    // to AudioPresent.
                    SetState(State.Recording);
                    m_LocalRecord.Record();
                    RaiseAudioEvent(new AudioEventArgs(AudioEventId.RECORDING_STARTED));
                }
                catch (AudioException e)
                {
                    SetState(State.AudioPresent);
                    logger.ErrorException(e.Message, e);
                    // Rethrow only user error as this method can be called from a worker thread
                    if (e is AudioExceptionInformUser)
                    {
                        throw;
                    }
                }
            }
            else
            {
                // Telephone recording is asynchronous; RecordingStarted starts the timer, and
                // RecordingStopped measures the length and downloads the result.
                SetState(State.Recording);
                m_TRaP.RecordStart(0, 1000, 1200000);
            }
            logger.Info("Exiting Record");
        }

        /// <summary>
        /// Only the telephone path downloads; it starts the transfer and blocks the calling thread
        /// until the DownloadComplete handler sets the event.
        /// </summary>
        private void DownloadRecording()
        {
            logger.Info("Entering DownloadRecording");
            if (m_AudioRecordDevice.DeviceType == AudioDeviceType.LocalDevice)
            {
                logger.Error("Do nothing recording device is a local device");
                return;
            }
            else
            {
                m_TRaP.DownloadAudioStart();
                m_downloadCompleteEvent.WaitOne();
            }
            logger.Info("Exiting DownloadRecording");
        }

        /// <summary>
        /// Locally this is the engine's current stream, and only when at least one stream is
        /// loaded; for the telephone it is the last downloaded stream, which may be null.
        /// </summary>
        public Stream GetRecording()
        {
            logger.Info("Entering GetRecording");
            if (m_AudioRecordDevice.DeviceType == AudioDeviceType.LocalDevice)
            {
                if (m_streams.Count > 0)
                {
                    return m_LocalRecord.AudioStream;
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return m_TrapRecordingStream;
            }
        }

        /// <summary>
        /// Ends the current operation; what gets reset depends on whether the manager is playing,
        /// recording or idle, and on the device type.
        /// </summary>
        public void Stop()
        {
            logger.Info("Entering Stop");
            if (m_State == State.Playing)
            {
                if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.LocalDevice)
                {
                    m_LocalPlayback.Stop();
                    // Setting AudioPresent before Join makes the worker's loop exit and its
                    // finally skip its own reset, so PLAYBACK_COMPLETE is raised once, here.
                    SetState(State.AudioPresent);
                    logger.Info("Stop before m_playThread.Join()");
                    m_playThread.Join();
                    logger.Info("Stop after m_playThread.Join()");
                    m_streamIndex = 0;
                    m_positionInCurrentStream = 0;
                    m_playPos = 0;
                    RaiseAudioEvent(new AudioEventArgs(AudioEventId.PLAYBACK_COMPLETE));
                }
                else
                {
                    // The state stays Playing until PlayingStopped or StopComplete arrives;
                    // clearing the start time makes the PlayingStopped handler skip its own reset.
                    if (m_Server.m_Delegate || m_Server.m_upload_play)
                    {
                        m_Cuti.Stop(m_TRaPMessageID);
                    }
                    else
                    {
                        m_TRaP.Stop(m_TRaPMessageID);
                    }
                    m_playPos = 0;
                    m_TrapStartTime = new DateTime(0);
                }
            }
            else if (m_State == State.Recording)
            {
                if (m_AudioRecordDevice.DeviceType == AudioDeviceType.LocalDevice)
                {
                    // Ending a local recording appends the recorded stream to the list, so it is
                    // played and measured like any loaded stream.
                    m_LocalRecord.Stop();
                    // Only a recording of nonzero length is kept and changes the state to
                    // AudioPresent. An empty recording leaves no audio; RECORDING_COMPLETE is
                    // raised either way.
                    if (m_LocalRecord.GetDuration() > 0)
                    {
                        AddStream(m_LocalRecord.AudioStream);
                        SetState(State.AudioPresent);
                    }
                    else
                    {
                        SetState(State.NoAudio);
                    }
                    RaiseAudioEvent(new AudioEventArgs(AudioEventId.RECORDING_COMPLETE));
                }
                else
                {
                    // Stop(null) passes no message ID, and the telephone side finishes the
                    // recording asynchronously through RecordingStopped.
                    m_TRaP.Stop(null);
                    // Estimates the recorded length from elapsed time while m_State is still
                    // Recording, unless the RecordingStopped event came first and set it.
                    if (m_TrapStartTime.Ticks != 0)
                    {
                        m_TrapDuration = GetCurrentPosition();
                    }
                    m_playPos = 0;
                    m_TrapStartTime = new DateTime(0);
                }
            }
            else
            {
                // Idle: the position is reset and PLAYBACK_COMPLETE is raised even when nothing
                // was playing.
                m_streamIndex = 0;
                m_positionInCurrentStream = 0;
                m_playPos = 0;
                RaiseAudioEvent(new AudioEventArgs(AudioEventId.PLAYBACK_COMPLETE));
            }
            logger.Info("Exiting  Stop");
        }

        /// <summary>
        /// Unlike Stop, Pause keeps the position so the next Play resumes where it left off.
        /// </summary>
        public void Pause()
        {
            logger.Info("Entering Pause");
            CanStop(true);
            if (m_State == State.Playing)
            {
                if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.LocalDevice)
                {
                    m_LocalPlayback.Pause();
                    // As in Stop, the state changes before Join so the worker exits without
                    // resetting the stream index or position.
                    SetState(State.AudioPresent);
                    logger.Info("Pause before m_playThread.Join()");
                    m_playThread.Join();
                    logger.Info("Pause after m_playThread.Join()");
                    // The engine's offset within the current stream is saved, and the next
                    // PlayWorker seeks to it; m_playPos keeps the overall position.
                    m_positionInCurrentStream = m_LocalPlayback.GetCurrentPosition();
                    RaiseAudioEvent(new AudioEventArgs(AudioEventId.PLAYBACK_COMPLETE));
                }
                else
                {
                    if (m_Server.m_Delegate || m_Server.m_upload_play)
                    {
                        m_Cuti.Stop(null);
                    }
                    else
                    {
                        m_TRaP.Stop(null);
                    }
                    // Called for its side effect: while the start time is still set it stores the
                    // elapsed, speed-scaled position in m_playPos, which the next Play passes to
                    // the telephone side.
                    GetCurrentPosition();
                    m_TrapStartTime = new DateTime(0);
                }
            }
            else if (m_State == State.Recording)
            {
                // Pausing a recording is not supported and throws.
                throw new System.Exception("Not implemented yet");
            }
            logger.Info("Exiting Pause");
        }

        /// <summary>
        /// Appends the beep after the current streams; nothing is added when the beep could not be
        /// loaded.
        /// </summary>
        public void AddBeep()
        {
            AddStream(BeepStreem);
        }

        /// <summary>
        /// Appends to the end of the play order; a stream that is null, cannot be read in one call
        /// or has a zero duration is dropped without an error.
        /// </summary>
        public void AddStream(Stream stream)
        {
            int duration = GetStreamDuration(stream);
            if (duration == 0)
            {
                return;
            }
            StreamInfo streamInfo = new StreamInfo();
            streamInfo.stream = stream;
            streamInfo.duration = duration;
            m_streams.Add(streamInfo);
            SetState(State.AudioPresent);
        }

        /// <summary>
        /// Same as AddStream but inserts at the front, so the stream plays first.
        /// </summary>
        public void PushStream(Stream stream)
        {
            int duration = GetStreamDuration(stream);
            if (duration == 0)
            {
                return;
            }
            StreamInfo streamInfo = new StreamInfo();
            streamInfo.stream = stream;
            streamInfo.duration = duration;
            m_streams.Insert(0,streamInfo);
            SetState(State.AudioPresent);
        }


        /// <summary>
        /// Reads the whole stream from its start into memory, which leaves it positioned at its
        /// end, and decodes the duration with VmoAcm; every failure yields 0, which the callers
        /// treat as "do not add".
        /// </summary>
        private static int GetStreamDuration(Stream stream)
        {
            logger.Info("Entering GetStreamDuration");
            // A missing stream (the beep when beep.wav could not be loaded) has no duration.
            if (stream == null)
            {
                return 0;
            }
            Byte[] buffer = new Byte[stream.Length];
            stream.Seek(0, SeekOrigin.Begin);
            int count = stream.Read(buffer, 0, (int)stream.Length);
            if (count != stream.Length)
            {
                logger.Error("Failed to add stream.  Error reading stream into buffer: Read {0} of {1} bytes", count, stream.Length);
                // A short read counts as failure; a stream that returns fewer bytes in one call
                // than its length is rejected.
                return 0;
            }
            int duration = VmoAcm.GetDuration(buffer, (int)stream.Length);
            if (duration == -1)
            {
                logger.Error("Failed to add stream.  VmoAcm.GetDuration() returned -1");
                return 0;
            }
            logger.Info("Exiting GetStreamDuration");
            return duration;
        }

        private void RemoveAllStreams()
        {
            m_streams.Clear();
        }

        /// <summary>
        /// Locally the duration is the sum of the stream durations, e.g. 4000 + 2500 = 6500; for
        /// the telephone it is m_TrapDuration.
        /// </summary>
        public int GetDuration()
        {
            logger.Info("Entering GetDuration");
            if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.LocalDevice)
            {
                int totalDurations = 0;
                foreach (StreamInfo stream in m_streams)
                {
                    totalDurations += stream.duration;
                }
                logger.Info("Exiting GetDuration Local");
                return totalDurations;
            }
            logger.Info("Exiting GetDuration Trap");
            return m_TrapDuration;    
        }

        /// <summary>
        /// While recording, a local position comes from the engine and a telephone position is
        /// unscaled elapsed time, since recording runs in real time.
        /// </summary>
        public int GetCurrentPosition()
        {
            // Add while recording case
            if (m_State == State.Recording)
            {
                if (m_AudioRecordDevice.DeviceType == AudioDeviceType.LocalDevice)
                {
                    return m_LocalRecord.GetCurrentPosition();
                }
                else
                {
                    // With no timer running, the last stored position is returned unchanged.
                    if (m_TrapStartTime.Ticks == 0)
                    {
                        return m_playPos;
                    }
                    else
                    {
                        DateTime currentTime = DateTime.Now;
                        Int64 deltaTime = currentTime.Ticks - m_TrapStartTime.Ticks;
                        m_playPos = (int)(deltaTime / TimeSpan.TicksPerMillisecond);
                        return m_playPos;
                    }
                }
            }
            else
            {
                if (m_AudioPlaybackDevice.DeviceType == AudioDeviceType.LocalDevice)
                {
                    // Local playback reports the counter advanced by PlayWorker, or the value set
                    // by SetCurrentPosition.
                    return m_playPos;
                }
                else
                {
                    if (m_TrapStartTime.Ticks == 0)
                    {
                        return m_playPos;
                    }
                    else
                    {
                        Int64 deltaTime = DateTime.Now.Ticks - m_TrapStartTime.Ticks;
                        // Converts elapsed wall time to message time by scaling with the speed
                        // percentage, e.g. 2000 ms elapsed at speed 150 gives 3000 ms of audio.
                        // The result is clamped to the range 0 to m_TrapDuration.
                        m_playPos = (int)(deltaTime / TimeSpan.TicksPerMillisecond) * (int)m_speed / (int)Speed.NORMAL;
                        if (m_playPos>m_TrapDuration)
                        {
                            m_playPos = m_TrapDuration;
                        }
                        if (m_playPos < 0)
                        {
                            logger.Info("Playing Position: " + m_playPos);
                            m_playPos = 0;
                        }
                        return m_playPos;
                    }
                }
            }
        }

        /// <summary>
        /// Maps an overall position to a stream index and an offset in that stream, used by the
        /// next Play. Example with durations 4000 and 3000: ranges are 0 to 4000 and 4001 to 7000,
        /// so 5000 gives stream 1 and offset 999.
        /// </summary>
        public void SetCurrentPosition(int seekPosition)
        {
            List<List<int>> MessageListDurations = GetMessageListDurations();
            int MsgListIndex = SeekMessageIndex(seekPosition, MessageListDurations);
            int LocalMsgPos = GetLocalMessagePosition(seekPosition, MsgListIndex, MessageListDurations);
            m_positionInCurrentStream = LocalMsgPos;
            m_streamIndex = MsgListIndex;
            m_playPos = seekPosition;
        }

        #region Play Worker Thread
        /// <summary>
        /// Runs on m_playThread: starting at m_streamIndex, each stream is loaded into the engine
        /// and played while the loop polls every 100 ms.
        /// </summary>
        private void PlayWorker()
        {
            logger.Info("PlayWorker() Enter");
            logger.Info("Play Worker started");
            try
            {
                // First play all streams up to the stream to be played next, seek this one position,
                // then play all remaining streams.
                int index = m_streamIndex;
                for (; index < m_streams.Count; index++)
                {
                    m_streamIndex = index;
                    m_LocalPlayback.AudioStream = m_streams[index].stream;
                    // A null stream raises an ERROR event and ends the loop; the finally block
                    // then completes playback.
                    if (m_LocalPlayback.AudioStream == null)
                    {
                        RaiseAudioEvent(new AudioEventArgs(AudioEventId.ERROR, AudioError.AUDIO_E_UNPLAYABLE));
                        break;
                    }
                    // The saved offset applies only to the first stream played; later streams
                    // start at 0.
                    m_LocalPlayback.SetCurrentPosition(m_positionInCurrentStream);
                    m_positionInCurrentStream = 0;
                    logger.Info("PlayWorker() before m_LocalPlayback.Play()");
                    m_LocalPlayback.Play();
                    logger.Info("PlayWorker() after m_LocalPlayback.Play()");
                    logger.Info("PlayWorker() before m_LocalPlayback.IsPlaying()");
                    // Each 100 ms poll adds 100 ms scaled by speed over Speed.NORMAL to m_playPos;
                    // the loop ends when the engine finishes or Stop or Pause changes the state.
                    while (m_LocalPlayback.IsPlaying() && (m_State == State.Playing))
                    {
                        Thread.Sleep(100);
                        m_playPos += 100 * (int)m_speed / (int)Speed.NORMAL;
                    }
                    logger.Info("PlayWorker() after m_LocalPlayback.IsPlaying()");
                    // A state changed from outside stops the outer loop too, so later streams do
                    // not start after Stop or Pause.
                    if (m_State != State.Playing)
                    {
                        logger.Info("PlayWorker() Not Playing break");
                        break;
                    }
                }
                logger.Info("Play Worker completed m_State = " + m_State.ToString());
            }
            catch (AudioException e)
            {
                logger.ErrorException(e.Message, e);
            }
            finally
            {
                // Still Playing means the streams ran out, or an error ended the loop: the
                // position returns to the start and PLAYBACK_COMPLETE is raised. Stop and Pause
                // have already changed the state and do their own bookkeeping.
                if (m_State == State.Playing)
                {
                    m_streamIndex = 0;
                    m_positionInCurrentStream = 0;
                    m_playPos = 0;
                    SetState(State.AudioPresent);
                    RaiseAudioEvent(new AudioEventArgs(AudioEventId.PLAYBACK_COMPLETE));
                }
            }
            logger.Info("PlayWorker() Exit");
        }

        /// <summary>
        /// Builds one [start, cumulative end] pair per stream: the first starts at 0, each later
        /// one at the previous end plus 1; e.g. durations 4000 and 3000 give [0,4000] and
        /// [4001,7000].
        /// </summary>
        private List<List<int>> GetMessageListDurations()
        {
            List<List<int>> MessageListDurations = new List<List<int>>();
            int i = 0;
            int start = 0;
            int combinationduration = 0;
            int prior = 0;
            foreach (StreamInfo stream in m_streams)
            {
                if (i == 0)
                {
                    start = 0;
                }
                else
                {
                    start = prior + 1;
                }
                combinationduration += stream.duration;
                List<int> tmpList = new List<int>(2);
                tmpList.Add(start);
                tmpList.Add(combinationduration);
                MessageListDurations.Add(tmpList);
                prior = combinationduration;
                i++;
            }
            
            return MessageListDurations;
        }

        /// <summary>
        /// Returns the first stream whose inclusive range contains the position, so a boundary such
        /// as 4000 selects the earlier stream; an empty list, or a position beyond every range,
        /// gives 0.
        /// </summary>
        private int SeekMessageIndex(int seekedPostion, List<List<int>> msgListDurations)
        {
            // List<int>[0] start of current msg
            // List<int>[1] duration of combination of this msg and previous msgs.
            // seekedPosition >= List<int>[0] && <= List<int>[1], it's the msg list to select
            if (msgListDurations.Count == 0)
            {
                return 0;
            }
            for (int i = 0; i < msgListDurations.Count; i++)
            {
                List<int> currentMsgInfo = msgListDurations[i];
                int msgStart = currentMsgInfo[0];
                int msgEnd = currentMsgInfo[1];
                if ((seekedPostion >= msgStart) && (seekedPostion <= msgEnd))
                {
                    return i;
                }
            }
            return 0;
        }

        /// <summary>
        /// The offset is the position minus the start of the chosen range; msgIndex must be a valid
        /// index into the list.
        /// </summary>
        private int GetLocalMessagePosition(int seekPosition, int msgIndex, List<List<int>> msgListPositions)
        {
            if (msgListPositions.Count == 0)
            {
                return 0;
            }
            List<int> currentMsgInfo = msgListPositions[msgIndex];
            int msgStart = currentMsgInfo[0];
            int localPosition = seekPosition - msgStart;
            return localPosition;
        }

        /// <summary>
        /// Finds the folder of the executing assembly from its CodeBase URI, unescaped so special
        /// characters in the path survive, and reads beep.wav from there into a memory stream.
        /// </summary>
        private void LoadBeep()
        {
            string exeFolder;
          
            string codeBase = System.Reflection.Assembly.GetExecutingAssembly().CodeBase;
            UriBuilder uri = new UriBuilder(codeBase);
            string path = Uri.UnescapeDataString(uri.Path);
            exeFolder = System.IO.Path.GetDirectoryName(path);

            FileStream beepfile = null;
            try
            {
                //beep file is install the same place with the exe files
                string fn = exeFolder + "\\beep.wav";
                beepfile = new System.IO.FileStream(fn, FileMode.Open, FileAccess.Read);
                Byte[] beepbuffer = new Byte[beepfile.Length];
                int count = beepfile.Read(beepbuffer, 0, (int)beepfile.Length);
                // After a short read or any exception, m_beepStream stays null and the error is
                // only logged; the file is closed in finally either way.
                if (count != beepfile.Length)
                {
                    logger.Error("Failed to load beep.wav. Read {0} of {1} bytes", count, beepfile.Length);
                }
                else
                {
                    m_beepStream = new MemoryStream(beepbuffer);
                }
            }
            catch (Exception e)
            {
                logger.Error("Exception caught: {0}\n{1}", e.Message, e.StackTrace);
            }
            finally
            {
                if (beepfile != null)
                {
                    beepfile.Close();
                }
            }
        }
        #endregion
        #endregion

        #region "Secure Audio Playback Decoding"

        /// <summary>
        /// Passes this manager to the server for the given message; a VMOAudioError becomes an
        /// ERROR event and a false result, while other exceptions propagate to the caller.
        /// </summary>
        public Boolean GetSecureAudio(string trapMsgId)
        {
            try
            {
                m_Server.GetSecureAudio(trapMsgId, this);
                return true;
            }
            catch (VMOLibrary.Exceptions.VMOAudioError e)
            {
                RaiseAudioEvent(new AudioEventArgs(AudioEventId.ERROR, e.Error));
                return false;
            }
        }
        /// <summary>
        /// Requires m_Server to be a Connection, since the cast would otherwise throw
        /// InvalidCastException; for a secure message m_AudioBuffers is left as it was.
        /// </summary>
        public void LoadRecursiveAudio(Microsoft.Office.Interop.Outlook.MailItem Msg)
        {
            if (!((Connection)m_Server).isSecureMessage(Msg))
            {
                MAPIHelper.IMessage pMessage = (MAPIHelper.IMessage)(Msg.MAPIOBJECT);
                // These buffers are attached to m_Cuti when Play uses the telephone path with the
                // m_Delegate or m_upload_play flag set.
                m_AudioBuffers = ((Connection)m_Server).RecursiveGetAudio(pMessage, false);
            }
        }
        #endregion
    }
}
