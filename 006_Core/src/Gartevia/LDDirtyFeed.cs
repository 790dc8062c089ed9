/*
 * Marks a feed with its last write time, an optional acceptance string and an optional last
 * renderable time; the nullable r reads as null when absent.
 */
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDDirtyFeed
	{
		[DataMember(Name = "f")]
		public LDFeed Feed;
		[DataMember(Name = "a", IsRequired = false)]
		public string Acceptance;

		[DataMember(Name = "t")]
		public long LastWriteTime;
		[DataMember(Name = "r", IsRequired = false)]
		public long? LastRenderableTime;
	}
}
