/*
 * Identifies a game challenge by the account it belongs to and an id byte array.
 */
using Chaos.NaCl;
using Gartevia;
using Newtonsoft.Json;
using System.Runtime.Serialization;


namespace Gartevia
{
	[DataContract]
	public class LDGameChallengeId : LDJSONLoggable
	{
		[DataMember(Name = "a")]
		public string Account;
		[DataMember(Name = "i")]
		public byte[] Id;
	}
}
