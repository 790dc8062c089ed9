// Replaces .NET Framework's System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary, which
// .NET (Core) lacks: a byte array read from and written as hexadecimal text.
using System;

namespace System.Runtime.Remoting.Metadata.W3cXsd2001
{
    public sealed class SoapHexBinary
    {
        public SoapHexBinary(byte[] value)
        {
            Value = value;
        }

        public byte[] Value { get; set; }

        // Reads hexadecimal text (either case); an odd count of digits reads as if led by a 0.
        public static SoapHexBinary Parse(string value)
        {
            if (value == null)
                throw new ArgumentNullException("value");
            if (value.Length % 2 != 0)
                value = "0" + value;
            return new SoapHexBinary(Convert.FromHexString(value));
        }

        // Upper-case hexadecimal digits, two a byte.
        public override string ToString()
        {
            return Value == null ? string.Empty : Convert.ToHexString(Value);
        }
    }
}
