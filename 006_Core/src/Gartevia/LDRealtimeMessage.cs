/*
 * A realtime message: type, timestamp, sender, optional body bytes and an optional feed.
 */
using System;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDRealtimeMessage
	{
		/// <summary>
		/// T and t are separate keys that differ only by case.
		/// </summary>
		[DataMember(Name = "T")]
		public string Type;
		[DataMember(Name = "t")]
		public long Timestamp;
		[DataMember(Name = "s")]
		public string Sender;
		[DataMember(Name = "b", IsRequired = false)]
		public byte[] Body;

        [DataMember(Name = "f", IsRequired = false)]
		public LDFeed Feed;
	}
}
