/*
 * Wall responses: a single wall, or a page of walls with a continuation key for the next page.
 */
using System.Collections.Generic;
using Chaos.NaCl;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDWallResponse : LDJSONLoggable
	{
		[DataMember(Name = "w")]
		public LDWall Wall;
	}

	[DataContract]
	public class LDWallsResponse : LDJSONLoggable
	{
		[DataMember(Name = "w")]
		public List<LDWall> Walls;
		[DataMember(Name = "c", IsRequired = false)]
		public byte[] ContinuationKey;
	}
}
