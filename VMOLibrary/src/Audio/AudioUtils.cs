/*
 * Reads header fields from a RIFF WAVE stream by seeking to fixed byte offsets and assembling
 * little-endian integers byte by byte. The offsets assume the canonical layout, where the "fmt "
 * chunk starts at byte 12, directly after the RIFF header. GetFormat and GetPCMFormat rewind the
 * stream to its start before returning, while IsWave reads from the current position and leaves
 * the stream where it stopped.
 */
using System;
using System.IO;

using Microsoft.DirectX.DirectSound;
using NLog;

using VMOLibrary.Logger;

namespace VMOLibrary.Audio
{
    public class AudioUtils
    {
        private static NLog.Logger logger =  NLogger.GetLogger("AudioUtils");
        public static WaveFmt GetFormat(Stream stream)
        {
            stream.Seek(16L, SeekOrigin.Begin);

            ushort fmtChunkSize = (ushort)stream.ReadByte();
            fmtChunkSize += (ushort)(stream.ReadByte() << 8);

            stream.Seek(20L, SeekOrigin.Begin);
            // The format code at offset 20 is two bytes, low byte first; at end of stream ReadByte
            // returns -1, which is added in like any other byte.
            ushort format = (ushort)(stream.ReadByte() + (stream.ReadByte() << 8));
            stream.Seek(0L, SeekOrigin.Begin);
            return (WaveFmt)format;
        }
        public static WaveFormat GetPCMFormat(Stream stream)
        {
            WaveFormat result = new WaveFormat();
            int currentPos = 12;
            stream.Seek(currentPos, SeekOrigin.Begin);
            string fmtChunk = "" + (char)stream.ReadByte() + (char)stream.ReadByte() + (char)stream.ReadByte() + (char)stream.ReadByte();
            if (fmtChunk != "fmt ")
            {
                logger.Error("The fmt chunk was not found at the 12th byte in the stream");
                stream.Seek(0L, SeekOrigin.Begin);
                // On a mismatch the caller gets the freshly constructed WaveFormat with default
                // fields, not null.
                return result;
            }

            result.FormatTag = WaveFormatTag.Pcm;

            // NumChannels
            stream.Seek(currentPos + 10, SeekOrigin.Begin);
            result.Channels = (short)(stream.ReadByte() + (stream.ReadByte() << 8));

            // SampleRate
            stream.Seek(currentPos + 12, SeekOrigin.Begin);
            // Example: bytes 44 AC 00 00 at offset 24 give 0x44 + (0xAC << 8) = 44100.
            result.SamplesPerSecond = stream.ReadByte()
                + (stream.ReadByte() << 8)
                + (stream.ReadByte() << 16)
                + (stream.ReadByte() << 24);

            // Byte Rate
            stream.Seek(currentPos + 16, SeekOrigin.Begin);
            result.AverageBytesPerSecond = stream.ReadByte()
                + (stream.ReadByte() << 8)
                + (stream.ReadByte() << 16)
                + (stream.ReadByte() << 24);

            // Block Align
            stream.Seek(currentPos + 20, SeekOrigin.Begin);
            result.BlockAlign = (short)(stream.ReadByte() + (stream.ReadByte() << 8));

            // Bits Per Sample
            stream.Seek(currentPos + 22, SeekOrigin.Begin);
            result.BitsPerSample = (short)(stream.ReadByte() + (stream.ReadByte() << 8));

            stream.Seek(0L, SeekOrigin.Begin);

            return result;
        }
        public static bool IsWave(Stream stream)
        {
            // Only slots 0-3 and 8-11 hold the expected signatures; slots 0-3 are later reused as
            // scratch for the size field.
            byte[] format = new byte[12];
            format[0] = Convert.ToByte('R');    // "RIFF" 52 49 46 46 
            format[1] = Convert.ToByte('I');    
            format[2] = Convert.ToByte('F');
            format[3] = Convert.ToByte('F');
            format[8] = Convert.ToByte('W');    // "WAVE" 57 41 56 45 
            format[9] = Convert.ToByte('A');
            format[10] = Convert.ToByte('V');
            format[11] = Convert.ToByte('E');

            bool returnvalue = true;

            // read 4 bytes, compare to first 4 wave format bytes
            for (int index = 0; index < 4; index++)
            {
                // The stream is expected to be positioned at its start; a short stream yields -1,
                // which never matches.
                if (stream.ReadByte() != format[index])
                    returnvalue = false;
            }

            if (true == returnvalue)
            {
                for (int index = 0; index < 4; index++)
                {
                    // Consumes the four-byte RIFF size field that sits between the two signatures.
                    format[index] = (byte)stream.ReadByte();
                }
                for (int index = 8; index < 12; index++)
                {
                    if (stream.ReadByte() != format[index])
                        returnvalue = false;
                }

            }
            return returnvalue;
        }
    }
}
