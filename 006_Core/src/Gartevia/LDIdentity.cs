/*
 * Converts raw identities into a plain form with type and principal, or into a hashed form with
 * type and hash. The hashed form can also be written as a length-prefixed byte record for storage.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;
using Core;

namespace Gartevia
{
	[DataContract]
	public class LDIdentityHash
	{
		[DataMember(Name = "t")] public string Type;
		[DataMember(Name = "h")] public byte[] Hash;


		public static LDIdentityHash Create(RawIdentity ri)
		{
			if (ri.Type == RawIdentity.IdentityType.Hashed)
			{
				// A hashed raw identity already carries the hash object as JSON in its Value.
				return JsonUtils.DeserializeObject<LDIdentityHash>(ri.Value);
			}
			else
			{
				// Other identities are hashed here with MD5 over the UTF-8 bytes of Value.
				byte[] hash;
				using (MD5 md5 = MD5.Create())
				{
					var hashAsBytes = Encoding.UTF8.GetBytes(ri.Value);
					hash = md5.ComputeHash(hashAsBytes);
				}
				return new LDIdentityHash
				{
					Type = ri.WireType,
					Hash = hash,
				};
			}
		}

		/// <summary>
		/// Layout is a 16-bit type length, the type bytes, a 16-bit hash length, then the hash; for
		/// example a 1-byte type with a 16-byte MD5 hash gives 2+1+2+16 = 21 bytes.
		/// </summary>
		public byte[] EncodedForDb
		{
			get
			{
				var typeBytes = Encoding.UTF8.GetBytes(Type);
				using (var ms = new MemoryStream(2 + typeBytes.Length + 2 + Hash.Length))
				using (var writer = new BinaryWriter(ms))
				{
					writer.Write((Int16) typeBytes.Length);
					writer.Write(typeBytes);
					writer.Write((Int16) Hash.Length);
					writer.Write(Hash);
					return ms.ToArray();
				}
			}
		}
	}


	[DataContract]
	public class LDIdentity
	{

		[DataMember(Name = "t")] public string Type;
		[DataMember(Name = "p")] public string Principal;

		public RawIdentity ToRawIdentity()
		{
			return RawIdentity.Parse(string.Format("{0}:{1}", Type, Principal));
		}

		public static LDIdentity Create(RawIdentity ri)
		{
			// A hashed identity has no plain principal to keep, so the caller gets null.
			if (ri.Type == RawIdentity.IdentityType.Hashed)
			{
				return null;
			}
			return new LDIdentity
			{
				Type = ri.WireType,
				Principal = ri.Value
			};
		}
	}

}
