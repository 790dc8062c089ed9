// Stands in for the MiscUtil library's IO.EndianBinaryWriter (not served by any registry),
// written beside the project's own MiscUtil files that it works with: writes
// numbers to a stream in the byte order of the given EndianBitConverter.
using System;
using System.IO;
using MiscUtil.Conversion;

namespace MiscUtil.IO
{
    /// <summary>
    /// Every number goes through the converter into one shared 8-byte buffer before the used bytes
    /// are copied to the stream, so one instance must not be written from two threads at once.
    /// </summary>
    public class EndianBinaryWriter : IDisposable
    {
        readonly EndianBitConverter _BitConverter;
        readonly Stream _Stream;
        readonly byte[] _Buffer = new byte[8];
        bool _Disposed;

        public EndianBinaryWriter(EndianBitConverter bitConverter, Stream stream)
        {
            if (bitConverter == null)
                throw new ArgumentNullException("bitConverter");
            if (stream == null)
                throw new ArgumentNullException("stream");
            if (!stream.CanWrite)
                throw new ArgumentException("Stream isn't writable", "stream");
            _BitConverter = bitConverter;
            _Stream = stream;
        }

        public void Write(short value)
        {
            // short and int take the long path with a size, and only that many bytes are copied
            // from the buffer to the stream.
            WriteInternal(value, 2);
        }

        public void Write(int value)
        {
            WriteInternal(value, 4);
        }

        public void Write(long value)
        {
            WriteInternal(value, 8);
        }

        public void Write(double value)
        {
            // A double is written as its IEEE 754 bit pattern read as a long, so it gets the same
            // byte order as any 8-byte integer.
            WriteInternal(BitConverter.DoubleToInt64Bits(value), 8);
        }

        public void Write(byte[] value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            CheckDisposed();
            // Raw bytes go straight to the stream, with no length prefix and no reordering.
            _Stream.Write(value, 0, value.Length);
        }

        void WriteInternal(long value, int size)
        {
            CheckDisposed();
            _BitConverter.CopyBytes(value, size, _Buffer, 0);
            _Stream.Write(_Buffer, 0, size);
        }

        void CheckDisposed()
        {
            if (_Disposed)
                throw new ObjectDisposedException("EndianBinaryWriter");
        }

        public void Dispose()
        {
            if (!_Disposed)
            {
                // The writer is marked disposed first, so a second Dispose does nothing; the
                // stream is flushed and then disposed, which means the writer owns the stream it
                // was given.
                _Disposed = true;
                _Stream.Flush();
                _Stream.Dispose();
            }
        }
    }
}
