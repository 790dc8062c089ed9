/*
 * Compares SoapHexBinary values by the contents of their byte arrays, with a matching
 * content-based hash, so equal hex data is treated as the same key in hashed collections.
 */
using System.Collections.Generic;
using System.Runtime.Remoting.Metadata.W3cXsd2001;

namespace Core
{
    public class SoapHexBinaryComparer : IEqualityComparer<SoapHexBinary>
    {
        public bool Equals(SoapHexBinary left, SoapHexBinary right)
        {
            return CommonUtils.ByteArraysEqual(left.Value, right.Value);
        }

        public int GetHashCode(SoapHexBinary array)
        {
            return ByteArrayComparer.GetByteArrayHashCode(array.Value);
        }
    }
}
