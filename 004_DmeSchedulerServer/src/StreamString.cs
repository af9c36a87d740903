/*
 * Frames strings on a stream as a two-byte big-endian length followed by UTF-16 little-endian
 * bytes, so whole strings can pass over a byte-mode pipe in either direction.
 */
using System;
using System.IO;
using System.Text;

namespace DmeSchedulerServer
{
    public class StreamString
    {
        private Stream _stream;
        private UnicodeEncoding _encoding;

        public StreamString(Stream ioStream)
        {
            _stream = ioStream;
            _encoding = new UnicodeEncoding();
        }



        public string ReadString()
        {
            int len = 0;
            len = _stream.ReadByte() * 256;
            // ReadByte returns -1 at end of stream, which makes len -256, so a closed stream
            // yields an empty string.
            if (len < 0)
            {
                return String.Empty;
            }
            // The low byte is added to the high byte times 256: bytes 1 and 44 give a 300-byte
            // payload, which decodes to 150 characters.
            len += _stream.ReadByte();
            var inBuffer = new byte[len];
            // A single Read may return fewer bytes than len, so it reads on until the frame is
            // whole (or the stream ends).
            for (int read = 0, n = 1; read < len && n > 0; read += n)
            {
                n = _stream.Read(inBuffer, read, len - read);
            }
            return _encoding.GetString(inBuffer);
        }



        public int WriteString(string outString)
        {
            byte[] outBuffer = _encoding.GetBytes(outString);
            int len = outBuffer.Length;
            if (len > UInt16.MaxValue)
            {
                len = (int)UInt16.MaxValue;
            }
            _stream.WriteByte((byte)(len / 256));
            _stream.WriteByte((byte)(len & 255));
            _stream.Write(outBuffer, 0, len);
            _stream.Flush();

            return outBuffer.Length + 2;
        }
    }
}
