/*
 * Defines requests for listing, blocking, unblocking and reporting users. Block and unblock name
 * the target by a UserKey string under "k", and listing carries no fields. The report request
 * derives from LDContentIdBase instead of LDJSONLoggable, so whatever that base declares travels
 * with it.
 */
using System.Runtime.Serialization;

namespace Gartevia
{
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDListBlockedUsersRequest : LDJSONLoggable
	{
		public LDListBlockedUsersRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDUnblockUserRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="k")]
		public string UserKey;

		public LDUnblockUserRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDBlockUserRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="k")]
		public string UserKey;

		public LDBlockUserRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDReportUserRequest : LDContentIdBase
	{
		[System.Runtime.Serialization.DataMember(Name="r")]
		public string Reporter;

		[System.Runtime.Serialization.DataMember(Name="k")]
		public string UserKey;

		/// <summary>
		/// Reason uses "rr" because "r" already holds the reporter in this class.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="rr")]
		public string Reason;

		[System.Runtime.Serialization.DataMember(Name="d")]
		public string Details;

		public LDReportUserRequest()
		{
		}
	}
}
