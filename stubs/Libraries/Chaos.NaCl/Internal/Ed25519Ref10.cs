// Replaces the Chaos.NaCl library's Internal.Ed25519Ref10.MontgomeryOperations (not served
// by any registry): Curve25519 scalar multiplication, handed on to BouncyCastle's X25519.
// Ed25519Ref10 is a class here so that callers reach it through `using Chaos.NaCl.Internal;`.
using Org.BouncyCastle.Math.EC.Rfc7748;

namespace Chaos.NaCl.Internal
{
    public static class Ed25519Ref10
    {
        public static class MontgomeryOperations
        {
            // q = n * p, where n is a 32-byte scalar and p a 32-byte u-coordinate.
            public static void scalarmult(byte[] q, int qoffset, byte[] n, int noffset, byte[] p, int poffset)
            {
                X25519.ScalarMult(n, noffset, p, poffset, q, qoffset);
            }
        }
    }
}
