// Stand-in part shared by the DirectSound buffers: the wall clock that moves a buffer's cursor in real time.
using System.Diagnostics;
using System.Threading;

namespace Microsoft.DirectX.DirectSound
{
    /// <summary>
    /// A buffer whose cursor a worker thread advances every 10 ms by the bytes the wall clock says
    /// are due at the format's byte rate; StopClock ends the worker.
    /// </summary>
    public abstract class ClockedBuffer
    {
        protected readonly object sync = new object();
        private Stopwatch clock;
        private Thread worker;

        protected void StartClock(string name)
        {
            clock = Stopwatch.StartNew();
            worker = new Thread(Run) { IsBackground = true, Name = name };
            worker.Start();
        }

        protected void StopClock()
        {
            worker = null;
        }

        /// <summary>The bytes due since the clock started, in whole blocks.</summary>
        protected long BytesDue(WaveFormat format)
        {
            long due = clock.ElapsedTicks * format.AverageBytesPerSecond / Stopwatch.Frequency;
            return due - due % format.BlockAlign;
        }

        /// <summary>Moves the cursor to where the clock says it is; called under sync.</summary>
        protected abstract void Advance();

        private void Run()
        {
            while (true)
            {
                lock (sync)
                {
                    if (worker != Thread.CurrentThread)
                    {
                        return;
                    }
                    Advance();
                }
                Thread.Sleep(10);
            }
        }
    }
}
