/*
 * Returns an optional list of presence states under the upper-case key S.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDGetPresencesResponse : LDJSONLoggable
	{
		[DataMember(Name = "S", IsRequired = false)]
		public List<LDPresenceState> States;
	}
}
