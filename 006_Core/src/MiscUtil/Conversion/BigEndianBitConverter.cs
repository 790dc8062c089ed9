namespace MiscUtil.Conversion
{
    /// <summary>
    /// Big endian bit converter.
    /// </summary>
    public sealed class BigEndianBitConverter : EndianBitConverter
    {
        /// <summary>
        /// Copies the specified number of bytes from value to buffer, starting at index.
        /// </summary>
        /// <param name="value">The value to copy</param>
        /// <param name="bytes">The number of bytes to copy</param>
        /// <param name="buffer">The buffer to copy the bytes into</param>
        /// <param name="index">The index to start at in the buffer</param>
        protected override void CopyBytesImpl(long value, int bytes, byte[] buffer, int index)
        {
            // Fills from the last byte backwards, so the least significant byte lands at the
            // highest index. Bits beyond the requested width are dropped, and 0x0102 in 2 bytes
            // gives 01 02.
            int endOfIndex = index + bytes - 1;
            for (int i = 0; i < bytes; i++)
            {
                buffer[endOfIndex-i] = (byte)(value&0xff);
                value = value >> 8;
            }
        }

        /// <summary>
        /// Returns a value built from the specified number of bytes from the given buffer,
        /// starting at index.
        /// </summary>
        /// <param name="buffer">The data in byte array format</param>
        /// <param name="startIndex">The first index to use</param>
        /// <param name="bytesToConvert">The number of bytes to use in the conversion</param>
        /// <returns>The value built from the given bytes</returns>
        protected override long FromBytes(byte[] buffer, int startIndex, int bytesToConvert)
        {
            // Bytes are taken most significant first with no sign extension. FF FF FF FF over 4
            // bytes gives 4294967295, not -1.
            long ret = 0;
            for (int i = 0; i < bytesToConvert; i++)
            {
                ret = unchecked((ret << 8) | buffer[startIndex + i]);
            }
            return ret;
        }

    }
}
