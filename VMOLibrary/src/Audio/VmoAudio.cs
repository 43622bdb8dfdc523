using System;
using System.Text;
using System.Runtime.InteropServices;
using System.IO;
using System.Collections;


using System.Threading;
using Microsoft.DirectX.DirectSound;

using VMOLibrary.Logger;

namespace VMOLibrary.Audio
{
	/// <summary>
	/// DirectSound based player/recorder
	/// </summary>
	public class VmoAudio
	{
        private static NLog.Logger logger = NLogger.GetLogger("VmoAudio");
        public static bool bTrackevent = false;
        /// <summary>
		/// Handle of window to be used
		/// </summary>
		private IntPtr handle = System.IntPtr.Zero;

		/// <summary>
		/// Output format for converted sounds
		/// </summary>
        private WaveFormat playbackFormat = new WaveFormat();

		/// <summary>
		/// Format used for recording
		/// </summary>
        private WaveFormat recFormat = new WaveFormat();

		/// <summary>
		/// Playback speed factor
		/// </summary>
		private float speed = 1f;

		/// <summary>
		/// RAW (PCM) audio data
		/// </summary>
		private System.IO.Stream stream;

		/// <summary>
		/// Offset into stream where playback will start or resume
		/// </summary>
		private int playbackPosition;

		/// <summary>
		/// Buffer associated with stream
		/// </summary>
        private Microsoft.DirectX.DirectSound.SecondaryBuffer buffer;

		/// <summary>
		/// Stream the buffer holds at normal speed; null for a speed-adjusted buffer
		/// </summary>
		private System.IO.Stream bufferSource;

		/// <summary>
		/// Type of encoding data is currently in
		/// </summary>
		private WaveFmt formatTag = WaveFmt.PCM; 

		/// <summary>
		/// Current GUID of playback device
		/// </summary>
		private System.Guid playbackDeviceId;

		/// <summary>
		/// Current volume
		/// </summary>
		private int volume;

		/// <summary>
		/// Current buffer for recording device
		/// </summary>
        private Microsoft.DirectX.DirectSound.CaptureBuffer captureBuffer;

		private System.Guid recordingDeviceId;	

		/// <summary>
		/// TRUE when recording
		/// </summary>
		private bool isRecording;	
		
		private ArrayList growBuffer = new ArrayList();

		private Thread transferThread;

        private EventWaitHandle captureEvent = new EventWaitHandle(false, EventResetMode.ManualReset);

		/// <summary>
		/// Constructor
		/// </summary>
		public VmoAudio(IntPtr handle, Guid deviceId, Guid recordingDeviceId)
		{
			this.handle = handle;
            if (logger.IsDebugEnabled)
            {
                logger.Debug("VmoAudio constructor called");
            }

			// The recording format starts as 8 kHz mono 16-bit PCM, so one second is 8000 * 2 =
			// 16000 bytes and one sample frame is 2 bytes.
			recFormat.SamplesPerSecond = 8000;
			recFormat.Channels = 1;
			recFormat.BitsPerSample = 16;
			recFormat.AverageBytesPerSecond = 16000;
			recFormat.BlockAlign = 2;
            recFormat.FormatTag = WaveFormatTag.Pcm;

			this.recordingDeviceId = recordingDeviceId;
			this.playbackDeviceId = deviceId;
		}

		/// <summary>
		/// The stream to be played
		/// </summary>
		public System.IO.Stream AudioStream
		{
			get
			{
			    // Only non-PCM data gets converted, and each read makes a fresh PCM copy, so the
			    // cached stream keeps its codec encoding.
			    if (stream != null && formatTag != WaveFmt.PCM)
			    {
					//
					// If the current recorded audio is not PCM, we need to convert it to
					// PCM first
					//

				    byte[] buf = new byte[stream.Length];		
				    // The whole stream is read from the start, so a position left by an earlier
				    // read does not matter.
				    stream.Seek(0, SeekOrigin.Begin);	
				    int count = stream.Read(buf, 0, (int)stream.Length);		
				    // A short read or a failed conversion returns null rather than part of the
				    // audio, so callers must handle null.
				    if(count != stream.Length)
				    {
                        logger.Error("Failed to read stream.  Read {0} of {1} bytes.", count, stream.Length);
					    return null;
				    }
				    byte[] outBuf = VmoAcm.ConvertBuffer(buf, formatTag);	
				    if(outBuf == null)
				    {
                        logger.Error("Audio codec conversion failed");
					    return null;
				    }

				    return new MemoryStream(outBuf);
			    }

                return stream;
            }
            set
            {
				// Incoming codec audio is stored as PCM, so formatTag is not changed here and
				// keeps the recording codec.
				WaveFmt format = AudioUtils.GetFormat(value);

				if(format != WaveFmt.PCM)
				{
					//
					// Convert incoming audio to Raw if it is not
					//

					byte[] buf = new byte[value.Length];		
					value.Seek(0, SeekOrigin.Begin);	
					int count = value.Read(buf, 0, (int)value.Length);		
					if(count != value.Length)
					{
                        logger.Error("Failed to read stream.  Read {0} of {1} bytes.", count, value.Length);
						// On a read or conversion failure the setter returns early, which leaves
						// the previous stream and playback format in place.
						return;
					}

					byte[] outBuf = VmoAcm.ConvertBuffer(buf, WaveFmt.PCM);	
					if(outBuf == null)
					{
                        logger.Error("Audio codec conversion failed");
						return;
					}

					value = new System.IO.MemoryStream(outBuf);
				}
                stream = value;
                // The playback format comes from the stored PCM data, and every duration and
                // position calculation depends on it.
                playbackFormat = AudioUtils.GetPCMFormat(stream);
            }
		}

        /// <summary>
        /// Clears the cached audio stream.
        /// </summary>
        public void ClearAudioStream()
        {
            stream = null;
        }

		/// <summary>
		/// Volume setting, from 0 - 100
		/// </summary>
		public int Volume
		{
			get
			{
				// This reverses the setter's mapping: a stored -900 gives -30 + 100 = 70.
				return (volume / 30) + 100;
			}
			set
            {                
                if (value > 100)
                {
                    volume = 100;
                }
                else if (value < 0)
                {
                    volume = 0;
                }
                else
                {
                   volume = value;
                }

                // This maps 0..100 onto DirectSound attenuation in hundredths of a decibel: 100
                // gives 0, 70 gives -900 and 0 gives -3000.
                volume = (100 - volume) * -30;
                if(buffer != null)
                {
                    buffer.Volume = volume;
                }
			}
		}

		/// <summary>
		/// Playback speed, from 50 to 200% (50% slower -> twice as fast)
		/// </summary>
		public int Speed
		{
			get
			{
				return (int)Math.Round(speed * 100);
			}
			set
			{
				if(value < 50)
				{
					value = 50;
				}
				if(value > 200)
				{
					value = 200;
				}

				// The speed is clamped to 50..200, so the factor stays between 0.5 and 2.0 and is
				// never zero, which keeps the divisions in AdjustSpeed and SetCurrentPosition
				// defined.
				speed = ((float)value / 100);
			}
		}

		/// <summary>
		/// Current playback device id
		/// </summary>
		public System.Guid PlaybackDeviceId
		{
			get
			{
				return playbackDeviceId;
			}
		}

		/// <summary>
		/// Current recording device id
		/// </summary>
		public System.Guid RecordingDeviceId
		{
			get
			{
				return recordingDeviceId;
			}
		}

		/// <summary>
		/// Verifies that the current playback device is valid
		/// </summary>
		/// <returns>TRUE if playback device is valid
        /// </returns>
		public bool CheckPlaybackDevice()
		{
			bool checkOk = true;
			try
			{
				// A device that opens and accepts a cooperative level counts as valid. Only
				// ApplicationException is treated as invalid, and any other exception propagates.
				Device device = new Device(playbackDeviceId);		
				device.SetCooperativeLevel(handle, CooperativeLevel.Priority);
			}
			catch(System.ApplicationException e)
			{
                logger.ErrorException(e.Message, e);
				checkOk = false;
			}
			return checkOk;
		}

		/// <summary>
		/// Sets the format that should be used for recording
		/// </summary>
		/// <param name="formatTag">Audio codec format</param>
		public void SetAudioFormat(WaveFmt formatTag)
		{
			logger.Info("SetAudioFormat() Enter");
			switch(formatTag)
			{
				case WaveFmt.PCM:
					SetAudioFormat(formatTag, 8000, 16, 1);
				break;

				case WaveFmt.ALAW:
					SetAudioFormat(formatTag, 8000, 16, 1);
				break;

				case WaveFmt.MULAW:
					SetAudioFormat(formatTag, 8000, 16, 1);
				break;
				
				case WaveFmt.GSM610:
					SetAudioFormat(formatTag, 8000, 16, 1); 
				break;
				
				case WaveFmt.G729:
					SetAudioFormat(formatTag, 8000, 16, 1);
				break;

				default:
				
					logger.Error("Unrecognized recording codec: {0}, defaulting to PCM", formatTag);
					SetAudioFormat(WaveFmt.PCM, 8000, 16, 1);											
				break;
			}
			logger.Info("SetAudioFormat() Exit");
		}

		/// <summary>
		/// Internal method to handle configuring the format used to record
		/// </summary>
		private void SetAudioFormat(WaveFmt formatTag, int sr, short bps, short channels)
		{
			// Every codec is captured as 8 kHz mono 16-bit PCM. formatTag only records which codec
			// the AudioStream getter converts to.
			this.formatTag = formatTag;
			recFormat.SamplesPerSecond = sr;
			recFormat.BitsPerSample = bps;
			recFormat.Channels = channels;
			// For mono 16-bit audio this gives BlockAlign = 1 * 16 / 8 = 2 and 8000 * 1 * 16 / 8 =
			// 16000 bytes per second.
			recFormat.BlockAlign = (short) (channels * bps/8);
			recFormat.AverageBytesPerSecond = sr * channels * bps/8;
		}

		[DllImport("VmoLib.dll", EntryPoint="AdjustSpeed", CharSet=System.Runtime.InteropServices.CharSet.Ansi, SetLastError=true)] 
		static extern unsafe int _AdjustSpeed(
			byte *inputBuf, 
			uint inputSize, 
			byte *outputBuf, 
			uint outputSize, 
			float factor);

		/// <summary>
		/// Adjusts the speed of the current audio data, if needed 
		/// </summary>
		/// <returns>Adjusted audio data</returns>
		unsafe private byte[] AdjustSpeed()
		{
			byte[] audioBuf = new byte[stream.Length];
			// Skipping 44 bytes passes over the canonical wave header, so the stream is assumed to
			// start with one.
			stream.Seek(44, System.IO.SeekOrigin.Begin);
			stream.Read(audioBuf, 0, (int)stream.Length);


                // At speed 2.0 a 16000-byte stream needs about 8000 output bytes. The output array
                // is 1.5 times that, and TrimSilence searches the extra space from that point.
                int outBufSize = (int)((double)stream.Length / speed);
                //Add some extra room
                int overBufSize = outBufSize + outBufSize / 2;

				byte[] outBuf = new byte[overBufSize];
                    fixed (byte* pInBuf = audioBuf)
                    {
                        fixed (byte* pOutBuf = outBuf)
                        {
                            _AdjustSpeed(pInBuf, (uint)(stream.Length), pOutBuf, (uint)(outBuf.Length), speed);
                        }
                    }

			TrimSilence(ref outBuf, outBufSize);	
				
			return outBuf;
		}

		/// <summary>
		/// Starts the player at the current playback position
		/// </summary>
		public void Play()
		{			
			if(stream == null)
            {
                return;
            }
			
			// Rewinding is needed because SecondaryBuffer reads from the stream's current
			// position.
			stream.Seek(0, SeekOrigin.Begin);
            // While bTrackevent is set, the existing buffer is kept and reused instead of being
            // rebuilt from the stream, if it holds this stream at normal speed.
            if (buffer != null && (!bTrackevent || bufferSource != stream))
            {
                buffer = null;
            }

			Device device;
			try
			{
				device = new Device(playbackDeviceId);		
				device.SetCooperativeLevel(handle, CooperativeLevel.Priority);
			}
			catch(System.ApplicationException e)
			{
                logger.ErrorException(e.Message, e);
				throw new AudioExceptionInformUser(AudioProblemErrorCode.PlaybackDeviceNoLongerValid);
			}

			if(speed != 1.0) 
			{
				byte[] adjBuf = AdjustSpeed();	
				// The speed-adjusted samples have no header, so one is added with playbackFormat
				// before DirectSound parses the buffer.
				adjBuf = AddHeader(playbackFormat, adjBuf);
				System.IO.Stream adjStream = new MemoryStream(adjBuf);		
				BufferDescription desc = new BufferDescription();
				desc.Flags = BufferDescriptionFlags.GlobalFocus | BufferDescriptionFlags.ControlVolume;
				try			
				{			
					buffer = new SecondaryBuffer(adjStream, desc, device);	
					bufferSource = null;
				} 
				catch(System.ArgumentException e)
				{
					logger.DebugException("Speedadj exception : ",e);
				}
			} 
			else 
			{
				BufferDescription desc = new BufferDescription();			
				desc.Flags = BufferDescriptionFlags.GlobalFocus | BufferDescriptionFlags.ControlVolume;	
				try			
				{			
                    if (buffer == null)
                    {
                        // The buffer holds the whole stream.
                        int Length = Convert.ToInt32(stream.Length);
                        buffer = new SecondaryBuffer(stream, Length, desc, device);
                        bufferSource = stream;
                    }
                    if (bTrackevent)
                    {
                        bTrackevent = false;
                    }
				} 
				catch(System.ArgumentException e)
				{
					logger.DebugException(" SecondaryBuffer exception : ",e);
				}
			}			
			if(buffer != null)
			{
				buffer.Volume = volume;	
				// The resume position is clamped into the buffer because it may have come from a
				// longer buffer or from SetCurrentPosition.
				if(playbackPosition >= buffer.Caps.BufferBytes)
				{
					playbackPosition = buffer.Caps.BufferBytes - 1;
				}
				if(playbackPosition < 0)
				{
					playbackPosition = 0;
				}
				buffer.SetCurrentPosition(playbackPosition);
				buffer.Play(0, BufferPlayFlags.Default);
			}
		}

		/// <summary>
		/// Stops the player or the recorder
		/// </summary>
		public void Stop()
		{
			if(isRecording)
			{
				isRecording = false;
				if(captureBuffer == null)
					return;
				try
				{
					captureBuffer.Stop();
				}
				catch(Exception e)
				{
					logger.ErrorException(e.Message, e);
				}		
                // Setting the event wakes TransferWorker so that it sees isRecording is false.
                // Join then waits until the recorded stream has been built.
                captureEvent.Set();
				transferThread.Join();
			}
			else 
			{
                if (stream == null)
                {                    
                    return;
                }
				try
				{
					if(buffer != null)
					{
						buffer.Stop();
						// Stop rewinds to the start, while Pause keeps the play cursor.
						buffer.SetCurrentPosition(0);	
						playbackPosition = 0;	
					}
				}
				catch(Exception e)
				{
					logger.ErrorException(e.Message, e);
				}				
			}
		}

		/// <summary>
		/// Pauses operation of the player
		/// </summary>
		public void Pause()
		{
            if(stream == null || buffer == null)
            {
                return;
            }
            buffer.Stop();
            int play;
            int write;
            buffer.GetCurrentPosition(out play, out write);
            // The pause position is in bytes of the current buffer, which has been speed-adjusted
            // if a speed other than 1.0 was in effect.
            playbackPosition = play;
		}

		/// <summary>
		/// Starts the recorder
		/// </summary>
		public void Record()
		{
            #region 11.0(1) mod
            transferThread = new Thread(new ThreadStart(TransferWorker));

            CaptureBufferDescription desc = new CaptureBufferDescription();
            desc.Format = recFormat;
            int samplesPerSecond = recFormat.SamplesPerSecond;
            int bitsPerSample = recFormat.BitsPerSample;
            int channels = recFormat.Channels;
            // The capture buffer holds 200 ms: 0.2 * 8000 * 2 * 1 = 3200 bytes, which is two
            // 1600-byte halves.
            desc.BufferBytes = (int)((0.200 * samplesPerSecond * (bitsPerSample / 8.0) * channels));
            desc.ControlEffects = false;
            desc.WaveMapped = true;
            #endregion
			try
			{				
				// isRecording is set before the worker starts, because its loop exits as soon as
				// the flag is false.
				isRecording = true;				
				Capture capture = new Capture(recordingDeviceId);
				captureBuffer = new CaptureBuffer(desc, capture);	

				// Begin eliminated settting set up (we use the halfway done and done collection properties)
				// but they can return false in XP, so we go with setting up events manually
				//
				BufferPositionNotify halfway = new BufferPositionNotify();
                // Both notifications signal the same manual-reset event. The worker works out
                // which half is complete from the capture cursor.
                halfway.EventNotifyHandle = captureEvent.SafeWaitHandle.DangerousGetHandle();
				// The offsets are the last byte of each half: 1599 and 3199 for a 3200-byte
				// buffer.
				halfway.Offset = desc.BufferBytes / 2 -1;
				
				BufferPositionNotify done = new BufferPositionNotify();
                done.EventNotifyHandle = captureEvent.SafeWaitHandle.DangerousGetHandle();
				done.Offset = desc.BufferBytes - 1;

				Notify notify = new Notify(captureBuffer);
				notify.SetNotificationPositions(new BufferPositionNotify[]{halfway, done});
				// End event setup

				// Make the magic happen
				captureBuffer.Start(true);
				
				// Start worker
				transferThread.Start();
			} 
			catch(System.ApplicationException e)
			{
                logger.ErrorException("Exception caught: ", e);
				// Both failure paths clear isRecording, so a later Stop skips the capture
				// teardown.
				isRecording = false;
				throw new AudioExceptionInformUser(AudioProblemErrorCode.RecordingDeviceNoLongerValid);									
			} 
			catch (Exception e)
			{
				isRecording = false;
                logger.ErrorException("Exception caught: ", e);
			}		
		}

		/// <summary>
		/// Worker for new record implementation (COM DirectX for .NET)
		/// </summary>
		private void TransferWorker()
		{         
            int play;
            int write;
            int bufSize = captureBuffer.Caps.BufferBytes;
            byte[] data;
            growBuffer = new ArrayList();

            byte[] final = null;
            // Start of the half that is not copied yet
            int next = 0;

            while (isRecording)
            {                
                // The event is reset only after the cursor is read, so a notification that arrives
                // after the reset waits for the next loop pass.
                captureEvent.WaitOne();                
                captureBuffer.GetCurrentPosition(out play, out write);
                captureEvent.Reset();
                // Stop's wake-up brings no full half: what was captured since the last copied
                // half is the end of the recording.
                if (!isRecording)
                {
                    if (play != next)
                    {
                        growBuffer.AddRange((byte[])captureBuffer.Read(next, typeof(byte), LockFlag.None, (play - next + bufSize) % bufSize));
                    }
                    break;
                }

                // If the capture cursor is past the first half, that half is complete and is
                // copied. Otherwise the second half has just finished.
                if(play > bufSize/2 - 1) 
                { 
                    data = (byte[])captureBuffer.Read(0, typeof(byte), LockFlag.None, bufSize/2); 
                    next = bufSize/2;
                }
                else
                {
                    data = (byte[])captureBuffer.Read(bufSize/2, typeof(byte), LockFlag.None, bufSize/2); 
                    next = 0;
                }
                
                growBuffer.AddRange(data);
            }

            if (logger.IsDebugEnabled)
            {
                logger.Debug("Finished recording");
            }

            // The collected bytes get a PCM header and become the new stream, so the recording can
            // be played back right away.
            final = (byte[])growBuffer.ToArray(typeof(byte));
            final = AddHeader(recFormat, final);
            
            stream = new System.IO.MemoryStream(final);

            captureBuffer.Dispose();
            captureBuffer = null;

            // The recording is PCM in recFormat, so playback timing uses recFormat from here on.
            playbackFormat = recFormat;            
			logger.Debug("Exiting TransferWorker()");
		}
		
		/// <summary>
		/// Returns the recorded or played # of milliseconds in audio
		/// </summary>
		/// <returns>Play position, in millis</returns>
		public int GetCurrentPosition()
		{
			if(isRecording)
			{			
				// ok, DirectX has made this incredibly difficult to do this			
				int bufferBytes = growBuffer.Count;
				double samplesPerSecond = recFormat.SamplesPerSecond;
				double bitsPerSample = recFormat.BitsPerSample;
				double channels = recFormat.Channels;
				// bytes per second -> not necessarily a integral value
				double bytesPerSecond = samplesPerSecond * bitsPerSample/8 * channels;
				// While recording, elapsed time comes from bytes captured so far: 16000 bytes at
				// 16000 bytes per second is 1000 ms.
				int playPos = (int)(bufferBytes * (1000.0/bytesPerSecond));
				return playPos;
			}
			else 
			{				
				// ok, DirectX has made this incredibly difficult to do this			
				double samplesPerSecond = playbackFormat.SamplesPerSecond;
				double bitsPerSample = playbackFormat.BitsPerSample;
				double channels = playbackFormat.Channels;
				// bytes per second -> not necessarily a integral value
				
				if(buffer != null)
				{
					int play;
					int write;					
					buffer.GetCurrentPosition(out play, out write);
					playbackPosition = play;
				}			

				double bytesPerSecond = samplesPerSecond * bitsPerSample/8 * channels;
				int curPosition = (int)(playbackPosition * (1000.0/bytesPerSecond));
				// The buffer position is scaled by speed to report time in the original audio: 500
				// ms into a buffer played at 2.0 is 1000 ms.
				return (int)(curPosition * speed);
			}
		}

		public void SetCurrentPosition(int newPos)
		{
			double samplesPerSecond = playbackFormat.SamplesPerSecond;
			double bitsPerSample = playbackFormat.BitsPerSample;
			double channels = playbackFormat.Channels;
			double bytesPerSecond = samplesPerSecond * bitsPerSample/8 * channels;

			// A target at or past the end is pulled back 1 ms so that it stays inside the audio.
			if (newPos >= GetDuration())
				newPos--;
				
            logger.Info("NewPos=" + newPos + " GetDuration()=" + GetDuration());
			// This converts milliseconds in the original audio to a byte offset: 1000 ms at speed
			// 2.0 and 16000 bytes per second gives 8000.
			playbackPosition = (int)((newPos/speed) / (1000.0/bytesPerSecond));
		}

		/// <summary>
		/// Returns the duration of the current encoding in milli seconds
		/// </summary>
		/// <returns>Duration, in millis</returns>
		public int GetDuration()
		{
			if(stream == null)
				return 0;
			// The 44-byte header is not counted: 16044 bytes at 16000 bytes per second is 1000 ms.
			double bufferBytes = stream.Length - 44;
			double samplesPerSecond = playbackFormat.SamplesPerSecond;
			double bitsPerSample = playbackFormat.BitsPerSample;
			double channels = playbackFormat.Channels;
			double bytesPerSecond = samplesPerSecond * bitsPerSample/8 * channels;
			int duration;

			duration = (int)(bufferBytes/bytesPerSecond * 1000);

			return duration;
			}

		/// <summary>
		/// Returns true since DX4.NET operates through COM
		/// </summary>
		/// <returns>true</returns>
		public bool CanRecord()
		{
			// Building the collection enumerates the capture devices, but the result is always
			// true.
			CaptureDevicesCollection captureDevices = new Microsoft.DirectX.DirectSound.CaptureDevicesCollection();
			return true;
		}

		/// <summary>
		/// Returns true if the buffer is currently playing
		/// </summary>
		public bool IsPlaying()
		{				
			if(buffer == null)
				return false;
			return buffer.Status.Playing;
		}

		/// <summary>
		/// Adds a fake wave header to the current stream
		/// </summary>
		byte[] AddHeader(WaveFormat format, byte[] buffer)
		{					
			ArrayList newStream = new ArrayList();
			ASCIIEncoding encoding=new System.Text.ASCIIEncoding();

			//
			// Write 44 bytes of canonical wave header
			//

			// start with RIFF tag
			newStream.AddRange(encoding.GetBytes("RIFF"));			
			// size of audio data plus 36 (4 byte) bytes of canonical wave header
			newStream.AddRange(ToBytes(36 + buffer.Length, 4));
			// WAVE tag			
			newStream.AddRange(encoding.GetBytes("WAVE"));			
			// Format tag
			newStream.AddRange(encoding.GetBytes("fmt "));			
			// Remainder of chunk is 16 bytes
			newStream.AddRange(ToBytes(16, 4));		
			// Compression code: 1=PCM			
			newStream.AddRange(ToBytes((int)WaveFmt.PCM, 2));
			// Number of channels			
			newStream.AddRange(ToBytes(format.Channels, 2));		
			// Samples per second			
			newStream.AddRange(ToBytes(format.SamplesPerSecond, 4));	
			// Average bytes/sec			
			newStream.AddRange(ToBytes(format.AverageBytesPerSecond, 4));	
			// Block-align			
			newStream.AddRange(ToBytes(format.BlockAlign, 2));			
			// Significant bits/sample			
			newStream.AddRange(ToBytes(format.BitsPerSample, 2));	
			// data subtag		
			newStream.AddRange(encoding.GetBytes("data"));	
			// Size of audio data in bytes			
			newStream.AddRange(ToBytes(buffer.Length, 4));	

			// Add on all of the audio data
			newStream.AddRange(buffer);
			
			buffer = new byte[newStream.Count];
			newStream.CopyTo(buffer);
			return buffer;
		}

		/// <summary>
		/// Converts an int to a little-endian list of bytes
		/// </summary>
		/// <param name="targetnumber">int value to be converted</param>
		/// <param name="numofbytes">Number of output bytes</param>
		/// <returns>A list of bytes</returns>
		private ArrayList ToBytes(int targetnumber, short numofbytes)
		{						
			logger.Info("ToBytes(int targetnumber, short numofbytes)  Enter");
			int RemainingNumber;
			System.ArgumentException exNotEnoughBytes = new System.ArgumentException("Not enough bytes to represent number", "numofbytes");
			// Each level of recursion emits the low byte first, so 0x1234 with 4 bytes becomes 34
			// 12 00 00.
			int NewTarget = System.Math.DivRem(targetnumber, 256, out RemainingNumber);
			ArrayList bytes;
			// A value that does not fit in numofbytes bytes throws ArgumentException. Negative
			// values are not handled.
			if(targetnumber >= System.Math.Pow(256, numofbytes))
			{
				throw exNotEnoughBytes;
			}
			if(NewTarget >= 1)
			{								
				bytes = ToBytes(NewTarget, (short)(numofbytes - 1));
				bytes.Insert(0, System.Convert.ToByte(RemainingNumber));
				return bytes;
			}
			else
			{
				bytes = new ArrayList(numofbytes);
				bytes.Add(System.Convert.ToByte(targetnumber));				
				//16 bit needs to be padded with 0 msb 
				for(int x = 0; x < numofbytes - 1; x++)
				{
					bytes.Add(System.Convert.ToByte(0));
				}
				return bytes;
			}
		}


        /// <summary>
		/// Trims silence off the end (prevents clicking at points)
		/// </summary>
		private void TrimSilence(ref byte[] buffer, int searchStartIndex)
		{  
			logger.Info("TrimSilence() Enter");
			int silenceStart = 0;
			// The search begins at the expected end of the audio and cuts at the first run of 64
			// zero bytes found there.
			for(int i = searchStartIndex; i < buffer.Length; i++)
			{	
				if(buffer[i] == 0 && i + 64 < buffer.Length)
				{					
					bool foundFull = true;
					for(int zeroCount = 0; zeroCount < 64; zeroCount++)
					{	
						if(buffer[i+zeroCount] != 0)
						{
							foundFull = false;
							break;
						}
					}
										
					if(foundFull == true)
					{
						silenceStart = i;
						break;
					}		
				}
	
			}

            // If no run is found, or the run starts at index 0, the buffer stays at full size.
            if (silenceStart != 0)
            {

                // An even start is made odd before the resize to index minus 1, so the new length
                // is even and no 16-bit sample is split: a run found at 1000 gives length 1000.
                if (silenceStart % 2 == 0)
                {
                    silenceStart++;
                }

			    Array.Resize(ref buffer, silenceStart - 1);
            }
			logger.Info("TrimSilence() Exit");
		}
		public static byte[] ReadFile(String filePath)
		{
			logger.Info("ReadFile() Enter");
			byte[] buffer;
			FileStream fileStream = new FileStream(filePath, FileMode.Open, FileAccess.Read);
			try
			{
				int length = (int)fileStream.Length;  // get file length
				buffer = new byte[length];            // create buffer
				int count;                            // actual number of bytes read
				int sum = 0;                          // total number of bytes read

				// read until Read method returns 0 (end of the stream has been reached)
				while ((count = fileStream.Read (buffer, sum, length - sum)) > 0)
						sum += count;  // sum is a buffer offset for next reading
			}
			finally
			{
				fileStream.Close();
			}
			logger.Info("ReadFile() Exit");
			return buffer;
		}
            
	}
}
