using System;

namespace Gartevia
{
	/// <summary>
	/// The cluster's template for deriving a session: the key material and the handshake message
	/// are the template (or handshake) with the key agreement's secret and both public keys XORed
	/// over it, each repeated along its length.
	/// </summary>
	public class SessionTemplate
	{
		readonly byte[] _Template;

		public SessionTemplate(byte[] template)
		{
			_Template = template;
		}

		public byte[] XorSecret(byte[] secret, byte[] clientPublicKey, byte[] serverPublicKey)
		{
			return Xor(_Template, secret, clientPublicKey, serverPublicKey);
		}

		public byte[] XorHandshake(byte[] handshake, byte[] secret, byte[] clientPublicKey, byte[] serverPublicKey)
		{
			return Xor(handshake, secret, clientPublicKey, serverPublicKey);
		}

		static byte[] Xor(byte[] basis, params byte[][] parts)
		{
			var result = (byte[])basis.Clone();
			foreach (var part in parts)
			{
				if (part == null || part.Length == 0)
					continue;
				for (int i = 0; i < result.Length; ++i)
					result[i] ^= part[i % part.Length];
			}
			return result;
		}
	}
}
