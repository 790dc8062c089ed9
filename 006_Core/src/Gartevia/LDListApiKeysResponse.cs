using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;
using System.Security.Cryptography;

namespace Gartevia
{
	/// <summary>
	/// Api key list reply under key "ak".
	/// </summary>
	[DataContract]
	public class LDListApiKeysResponse
	{
		[DataMember(Name = "ak")]
		public List<LDApiKey> ApiKeys;
	}
}
