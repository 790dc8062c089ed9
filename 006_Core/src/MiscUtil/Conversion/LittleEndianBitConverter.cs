namespace MiscUtil.Conversion
{
    /// <summary>
    /// Little endian bit converter.
    /// </summary>
    public sealed class LittleEndianBitConverter : EndianBitConverter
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
            // The least significant byte goes first, and bits beyond the requested width are
            // dropped. For example, 0x0102 in 2 bytes gives 02 01.
            for (int i = 0; i < bytes; i++)
            {
                buffer[i+index] = (byte)(value & 0xff);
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
            // Reads from the last byte back so the most significant byte is shifted in first, with
            // no sign extension. 02 01 gives 0x0102, and FF FF gives 65535.
            long ret = 0;
            for (int i = 0; i < bytesToConvert; i++)
            {
                ret = unchecked((ret << 8) | buffer[startIndex + bytesToConvert - 1 - i]);
            }
            return ret;
        }

    }
}
