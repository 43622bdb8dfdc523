/*
 * Converts audio byte buffers to a target WaveFmt through functions exported by VmoLib.dll, and
 * each call is keyed by a per-instance integer id. The constructor takes the next id from a locked
 * static counter and calls InitAcm with it. Convert first asks the native side for the output
 * size, allocates that many bytes, then has the native side fill them. It returns null when either
 * native call reports -1. Callers get an instance only through the static ConvertBuffer, while
 * GetDuration is static and uses no instance id.
 */
using System;
using System.Text;
using System.Runtime.InteropServices;
using NLog;
using VMOLibrary.Logger;

namespace VMOLibrary.Audio
{
    /// <summary>
    /// Summary description for VmoAcm.
    /// </summary>
    public class VmoAcm
    {
        private static NLog.Logger logger = NLogger.GetLogger("VmoAcm");
        /// <summary>
        /// Holds the last id handed out; it starts at 0, so the first instance gets 1, the second
        /// 2, and so on.
        /// </summary>
        private static int currentInstanceId = 0;
        /// <summary>
        /// Guards the increment and the read of currentInstanceId, so two threads constructing at
        /// once cannot receive the same id.
        /// </summary>
        private static Object instanceCountLock = new Object();
        private int instanceId;

        [DllImport("VmoLib.dll", EntryPoint = "InitAcm", CharSet = CharSet.Ansi, SetLastError = true)]
        private static extern int _InitAcm(int instanceId);

        [DllImport("VmoLib.dll", EntryPoint = "GetDestBufferSize", CharSet = CharSet.Ansi, SetLastError = true)]
        private static unsafe extern int _GetDestBufferSize(int instanceId, UInt16 formatTag, byte* buffer, uint bufferSize);

        [DllImport("VmoLib.dll", EntryPoint = "ConvertBuffer", CharSet = CharSet.Ansi, SetLastError = true)]
        private static unsafe extern int _ConvertBuffer(int instanceId, byte* srcBuffer, byte* destBuffer, UInt16 formatTag);

        [DllImport("VmoLib.dll", EntryPoint = "GetDuration", CharSet = CharSet.Ansi, SetLastError = true)]
        private static unsafe extern int _GetDuration(byte* buffer, uint bufferSize);

        /// <summary>
        /// Instantiate a new VmoAcm.
        /// </summary>
        private VmoAcm()
        {
            lock (instanceCountLock)
            {
                currentInstanceId++;
                // The read happens inside the lock, so this instance keeps exactly the value it
                // just incremented, not one bumped by another thread.
                instanceId = currentInstanceId;
            }
            InitAcm();
        }

        /// <summary>
        /// Initialize the ACM for this instance.
        /// </summary>
        private int InitAcm()
        {
            return _InitAcm(instanceId);
        }

        /// <summary>
        /// Pins srcBuffer so the native call can read it, passes its full length as the size, and
        /// narrows destFmt to a 16-bit format tag.
        /// </summary>
        private unsafe int GetDestBufferSize(byte[] srcBuffer, WaveFmt destFmt)
        {
            fixed (byte* pSrcBuffer = srcBuffer)
            {
                return _GetDestBufferSize(instanceId, (UInt16)destFmt, pSrcBuffer, (UInt32)srcBuffer.Length);
            }
        }

        /// <summary>
        /// Convert a byte[] to the destination format, WaveFmt.
        /// </summary>
        public unsafe byte[] Convert(byte[] srcBuffer, WaveFmt destFmt)
        {
            // The size check comes before allocation, because -1 means the native side could not
            // size the output for this format.
            int destSize = GetDestBufferSize(srcBuffer, destFmt);

            // Sanity check
            if (destSize == -1)
            {
                logger.Error("Could not convert wav file format!");
                return null;
            }

            // The output array has exactly the length the native side reported, and _ConvertBuffer
            // writes into it.
            byte[] destBuffer = new byte[destSize];
            // Both arrays stay pinned for the whole native call, so neither can move while it is
            // read or written.
            fixed (byte* pSrcBuffer = srcBuffer)
            {
                fixed (byte* pDestBuffer = destBuffer)
                {
                    int result = _ConvertBuffer(instanceId, pSrcBuffer, pDestBuffer, (UInt16)destFmt);
                    //Sanity check
                    if (result == -1)
                    {
                        logger.Error("Could not convert wav file format!");
                        destBuffer = null;
                    }
                    return destBuffer;
                }
            }
        }

        /// <summary>
        /// Use this method if you are doing a one time conversion.
        /// </summary>
        public static byte[] ConvertBuffer(byte[] srcBuffer, WaveFmt destFmt)
        {
            // Builds a new instance, and so takes a new id, on every call; three calls in a row
            // use ids n+1, n+2, n+3.
            VmoAcm acm = new VmoAcm();
            return acm.Convert(srcBuffer, destFmt);
        }

        /// <summary>
        /// size is cast to uint and passed as given instead of buffer.Length, so it may describe
        /// only the start of the buffer.
        /// </summary>
        public static unsafe int GetDuration(byte[] buffer, int size)
        {
            uint bufferSize = (uint)size;
            fixed (byte* pBuffer = buffer)
            {
                return _GetDuration(pBuffer, bufferSize);
            }
        }
    }
}
