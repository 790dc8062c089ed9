/*
 * Extension methods let a BitArray act as a growable bit set. SetBitRange lengthens the array to
 * cover the range it sets. ClearBitAtIndex shrinks Length back to just past the highest bit still
 * set. AsByteArray packs the bits into bytes.
 */
using System.Collections;

namespace Core
{
    public static class BitSetCardinality
    {
        public static bool AllBitsClear(this BitArray bitArray)
        {
            // According to http://msdn.microsoft.com/en-us/library/system.collections.bitarray.length.aspx,
            // Length "Gets or sets the number of elements in the BitArray.".
            for (var i = 0; i < bitArray.Length; i++)
            {
                if (bitArray[i])
                {
                    return false;
                }
            }
            return true;
        }

        public static void ClearBitAtIndex(this BitArray bitArray, int index)
        {
            // An index past the end is already clear, so nothing changes.
            if (index >= bitArray.Length)
            {
                return;
            }
            bitArray[index] = false;
            for (var i = index + 1; i < bitArray.Length; i++)
            {
                if (bitArray[i])
                {
                    return;
                }
            }
            // Otherwise trim: bits 1,0,1 with index 2 cleared leave bit 0 as the highest, so
            // Length becomes 1; with no set bit left the loop stops at -1 and Length becomes 0.
            var highestSetBitIndex = index - 1;
            for (; highestSetBitIndex >= 0; highestSetBitIndex--)
            {
                if (bitArray[highestSetBitIndex])
                {
                    break;
                }
            }
            bitArray.Length = highestSetBitIndex + 1;
        }

        /// <summary>
        /// Sets bits from inclusive to `to` exclusive, first growing Length to `to` so every write
        /// stays in range.
        /// </summary>
        public static void SetBitRange(this BitArray bitArray, int from, int to)
        {
            if (bitArray.Length < to)
            {
                bitArray.Length = to;
            }
            for (var i = from; i < to; i++)
            {
                bitArray[i] = true;
            }
        }

        public static byte[] AsByteArray(this BitArray bitArray)
        {
            // Rounds up to whole bytes: Length 9 gives 8/8+1 = 2 bytes, and Length 0 gives 1 byte
            // because -1/8 truncates to 0.
            var byteArray = new byte[(bitArray.Length - 1) / 8 + 1];
            bitArray.CopyTo(byteArray, 0);
            return byteArray;
        }
    }
}
