// Replaces the Chaos.NaCl library's MontgomeryCurve25519 (not served by any registry):
// Curve25519 key exchange, handing the curve arithmetic on to BouncyCastle's X25519.
// Only the members the project calls are here.
using Org.BouncyCastle.Math.EC.Rfc7748;

namespace Chaos.NaCl
{
    public static class MontgomeryCurve25519
    {
        public const int PublicKeySizeInBytes = 32;
        public const int SharedKeySizeInBytes = 32;

        // The curve's base point, u = 9.
        public static readonly byte[] BasePoint = { 9, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0,
                                                    0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0 };

        // Writes the shared key of privateKey and the other side's publicKey into sharedKey and
        // answers how many bytes it wrote: 0 when the public key yields no usable secret.
        public static int KeyExchange(byte[] sharedKey, int sharedKeyOffset, byte[] publicKey, int publicKeyOffset, byte[] privateKey, int privateKeyOffset)
        {
            if (!X25519.CalculateAgreement(privateKey, privateKeyOffset, publicKey, publicKeyOffset, sharedKey, sharedKeyOffset))
                return 0;
            return SharedKeySizeInBytes;
        }
    }
}
