/*
 * A client event record with a key, a timestamp and an optional map of extra data.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDClientEvent
	{
		[DataMember(Name = "k")]
		public string Key;
		[DataMember(Name = "t")]
		public long UtcTimestamp;
		/// <summary>
		/// Values are typed object, so a reader must check the runtime type of each entry before
		/// casting it.
		/// </summary>
		[DataMember(Name = "d", IsRequired = false)]
		public Dictionary<string, object> AuxiliaryData;
	}
}
