/*
 * Describes a stored blob by its hash bytes, its size and its MIME type, under keys h, s and m.
 */
using Gartevia;
using System.Runtime.Serialization;

namespace Gartevia
{
	[DataContract]
	public class LDBlobMetadata
	{
		[DataMember(Name = "h")]
		public byte[] Hash;
		[DataMember(Name = "s")]
		public long Size;
		[DataMember(Name = "m")]
		public string MimeType;
	}
}
