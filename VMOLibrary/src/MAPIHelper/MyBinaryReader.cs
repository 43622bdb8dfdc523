using System.IO;

namespace VMOLibrary.MAPIHelper
{
    public class MyBinaryReader : BinaryReader
    {
        public MyBinaryReader(byte[] input)
            : base(new MemoryStream(input))
        {
        }

        /// <summary>
        /// Reads a null-terminated string from the current stream.
        /// </summary>
        /// <returns>A string with the same text as that in the underlying stream.</returns>
        public override string ReadString()
        {
            // This replaces the base length-prefixed format with a zero-terminated one.
            string result = "";
            char c;
            // If the stream ends before a zero character, ReadChar throws EndOfStreamException.
            while ((c = ReadChar()) != 0x00)
            {
                result += c;
            }
            return result;
        }
    }
}
