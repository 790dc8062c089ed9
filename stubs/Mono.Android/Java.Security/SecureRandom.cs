// Stand-in for Java.Security.SecureRandom (java.security): random bytes from .NET's
// cryptographic generator.
using System;
using System.Security.Cryptography;

namespace Java.Security
{
    public class SecureRandom : Java.Lang.Object
    {
        public SecureRandom() { }

        public void NextBytes(byte[] bytes) => RandomNumberGenerator.Fill(bytes);

        public int NextInt() => RandomNumberGenerator.GetInt32(int.MinValue, int.MaxValue);
    }
}
