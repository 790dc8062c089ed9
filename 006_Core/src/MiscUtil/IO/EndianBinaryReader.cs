// Stands in for the MiscUtil library's IO.EndianBinaryReader (not served by any registry),
// written beside the project's own MiscUtil files that it works with: reads
// numbers from a stream in the byte order of the given EndianBitConverter, taking from the
// stream exactly the bytes each value needs.
using System;
using System.IO;
using MiscUtil.Conversion;

namespace MiscUtil.IO
{
    /// <summary>
    /// Reads fixed-size numbers from the stream: each Read method pulls exactly the bytes its type
    /// needs into one shared buffer, starting at index 0, and has the bit converter decode them
    /// there in its byte order. Disposing the reader also disposes the stream, after which every
    /// call throws.
    /// </summary>
    public class EndianBinaryReader : IDisposable
    {
        readonly EndianBitConverter _BitConverter;
        readonly Stream _Stream;
        /// <summary>
        /// Every read shares this buffer; eight bytes fit the widest value, a long or a double.
        /// </summary>
        readonly byte[] _Buffer = new byte[8];
        bool _Disposed;

        public EndianBinaryReader(EndianBitConverter bitConverter, Stream stream)
        {
            if (bitConverter == null)
                throw new ArgumentNullException("bitConverter");
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (!stream.CanRead)
                throw new ArgumentException("Stream isn't readable", "stream");
            _BitConverter = bitConverter;
            _Stream = stream;
        }

        public void Seek(int offset, SeekOrigin origin)
        {
            CheckDisposed();
            _Stream.Seek(offset, origin);
        }

        public short ReadInt16()
        {
            ReadInternal(2);
            return _BitConverter.ToInt16(_Buffer, 0);
        }

        public int ReadInt32()
        {
            ReadInternal(4);
            return _BitConverter.ToInt32(_Buffer, 0);
        }

        public long ReadInt64()
        {
            ReadInternal(8);
            return _BitConverter.ToInt64(_Buffer, 0);
        }

        public double ReadDouble()
        {
            // The eight bytes are read as a long in the converter's order, and their bits are then
            // taken as the double.
            ReadInternal(8);
            return _BitConverter.ToDouble(_Buffer, 0);
        }

        void ReadInternal(int size)
        {
            CheckDisposed();
            var index = 0;
            // Stream.Read may return fewer bytes than asked, so this loops; a zero read means the
            // stream has ended. For example, a ReadInt32 that gets 3 bytes before the end reports
            // 1 byte left.
            while (index < size)
            {
                var read = _Stream.Read(_Buffer, index, size - index);
                if (read == 0)
                    throw new EndOfStreamException(String.Format("End of stream reached with {0} byte{1} left to read.", size - index, size - index == 1 ? "" : "s"));
                index += read;
            }
        }

        void CheckDisposed()
        {
            if (_Disposed)
                throw new ObjectDisposedException("EndianBinaryReader");
        }

        public void Dispose()
        {
            // A second Dispose does nothing, so the stream is disposed only once.
            if (!_Disposed)
            {
                _Disposed = true;
                _Stream.Dispose();
            }
        }
    }
}
