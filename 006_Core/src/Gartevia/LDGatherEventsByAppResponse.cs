/*
 * Event counts by app: one array of bucket values under b, and under c a map from each string key
 * to its own array of counts.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDGatherEventsByAppResponse : LDJSONLoggable
	{
		[DataMember(Name = "b", IsRequired = false)]
		public long[] Buckets;

		[DataMember(Name = "c", IsRequired = false)]
		public Dictionary<string, long[]> Counts;
	}
}
