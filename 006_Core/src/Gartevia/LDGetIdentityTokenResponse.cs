/*
 * Wraps an optional token string sent under key t.
 */
using System.Runtime.Serialization;
using Gartevia;

namespace Gartevia
{
	[DataContract]
	public class LDGetIdentityTokenResponse : LDJSONLoggable
	{
		[DataMember(Name = "t", IsRequired = false)]
		public string Token;
	}
}
