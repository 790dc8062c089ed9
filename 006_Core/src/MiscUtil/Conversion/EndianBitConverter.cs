// Stands in for the MiscUtil library's Conversion.EndianBitConverter (not served by any
// registry), the base that the project's own copies of BigEndianBitConverter and
// LittleEndianBitConverter beside it derive from: they supply the byte order, this base turns
// values into bytes and back through them. It lives here, not in stubs/, because its Big
// property hands out the project's BigEndianBitConverter.
using System;

namespace MiscUtil.Conversion
{
    public abstract class EndianBitConverter
    {
        static readonly BigEndianBitConverter _Big = new BigEndianBitConverter();

        public static BigEndianBitConverter Big
        {
            get { return _Big; }
        }

        protected abstract void CopyBytesImpl(long value, int bytes, byte[] buffer, int index);

        protected abstract long FromBytes(byte[] buffer, int startIndex, int bytesToConvert);

        long CheckedFromBytes(byte[] value, int startIndex, int bytesToConvert)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if (startIndex < 0 || startIndex > value.Length - bytesToConvert)
                throw new ArgumentOutOfRangeException("startIndex");
            return FromBytes(value, startIndex, bytesToConvert);
        }

        public short ToInt16(byte[] value, int startIndex)
        {
            return unchecked((short)CheckedFromBytes(value, startIndex, 2));
        }

        public int ToInt32(byte[] value, int startIndex)
        {
            return unchecked((int)CheckedFromBytes(value, startIndex, 4));
        }

        public long ToInt64(byte[] value, int startIndex)
        {
            return CheckedFromBytes(value, startIndex, 8);
        }

        public double ToDouble(byte[] value, int startIndex)
        {
            return BitConverter.Int64BitsToDouble(ToInt64(value, startIndex));
        }

        // Writes the low 'bytes' bytes of value into buffer at index, in this converter's order.
        public void CopyBytes(long value, int bytes, byte[] buffer, int index)
        {
            if (buffer == null)
                throw new ArgumentNullException("buffer");
            if (index < 0 || index > buffer.Length - bytes)
                throw new ArgumentOutOfRangeException("index");
            CopyBytesImpl(value, bytes, buffer, index);
        }
    }
}
