/*
 * A push key made of a type string and a key string.
 */
using System.Runtime.Serialization;

namespace Gartevia
{
	[DataContract]
	public class LDPushKey
	{
		[DataMember(Name = "t")]
		public string Type;
		[DataMember(Name = "k")]
		public string Key;
	}
}
