/*
 * Defines requests and pushes for public chats: looking one up by app, lobby, cluster, stripe or
 * location; joining, leaving and writing; listing members; fetching recent messages; and listing
 * chats. Once a chat is known, requests and the termination push name it by an LDFeed under "f",
 * but in the two listing requests "f" holds an int instead. Coordinates are nullable doubles, "gt"
 * for longitude and "gp" for latitude, so an absent location stays null. All types derive from
 * LDJSONLoggable and hold no logic.
 */
using System.Runtime.Serialization;

namespace Gartevia
{
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetPublicChatRequest : LDJSONLoggable
	{
		/// <summary>
		/// App and package ids use keys "id" and "pid" here but "a" and "p" in the listing
		/// requests.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="id")]
		public byte[] AppId; // Old path for Android v4.8 compatibility

		[System.Runtime.Serialization.DataMember(Name="pid")]
		public string PackageId; // Old path for Android v4.8 compatibility

		[System.Runtime.Serialization.DataMember(Name="n")]
		public string LobbyName;

		[System.Runtime.Serialization.DataMember(Name="c")]
		public string Cluster;
		
		/// <summary>
		/// Nullable, which keeps an unset stripe distinct from stripe 0.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="s")]
		public int? Stripe;

		/// <summary>
		/// For example, longitude 2.35 and latitude 48.85 go out as "gt": 2.35 and "gp": 48.85;
		/// swapping the fields would misplace the point.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="gt")]
		public double? Longitude;

		[System.Runtime.Serialization.DataMember(Name="gp")]
		public double? Latitude;

		public LDGetPublicChatRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDJoinPublicChatRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="f")]
		public LDFeed Feed;

		[System.Runtime.Serialization.DataMember(Name="n")]
		public string DisplayName;

		public LDJoinPublicChatRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDLeavePublicChatRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="f")]
		public LDFeed Feed;

		/// <summary>
		/// Key "n" holds a byte array here but a display-name string in LDJoinPublicChatRequest.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="n")]
		public byte[] Nonce;

		public LDLeavePublicChatRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDWriteToPublicChatRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="f")]
		public LDFeed Feed;

		/// <summary>
		/// The message id uses "tid" here, unlike "i" in LDSendDirectMessageRequest.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="tid")]
		public LDTypedId TypedId;

		[System.Runtime.Serialization.DataMember(Name="b")]
		public byte[] Body;

		[System.Runtime.Serialization.DataMember(Name="d")]
		public bool? Delete; // is nullable to allow older requests to keep working

		public LDWriteToPublicChatRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetPublicChatMembersRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="f")]
		public LDFeed Feed;

		public LDGetPublicChatMembersRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetRecentMessagesRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="f")]
		public LDFeed Feed;

		[System.Runtime.Serialization.DataMember(Name="t")]
		public long? Timestamp; // nullable to provide backwards compat with older clients

		public LDGetRecentMessagesRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDListLiveChatsRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")]
		public byte[] AppId; // Old path for Android v4.8 compatibility

		[System.Runtime.Serialization.DataMember(Name="p")]
		public string PackageId; // Old path for Android v4.8 compatibility

		[System.Runtime.Serialization.DataMember(Name="gt")]
		public double? Longitude;

		[System.Runtime.Serialization.DataMember(Name="gp")]
		public double? Latitude;

		/// <summary>
		/// A plain int under the same "f" key that names a feed elsewhere in this file; a missing
		/// key yields 0, which is outside the listed 1 to 3.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="f")]
		public int ForwardingStage; // 1 == app-only, 2 == app + country, 3 == app + country + city

		public LDListLiveChatsRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDListInterestingChatsRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")]
		public byte[] AppId; // Old path for Android v4.8 compatibility

		[System.Runtime.Serialization.DataMember(Name="p")]
		public string PackageId; // Old path for Android v4.8 compatibility

		[System.Runtime.Serialization.DataMember(Name="gt")]
		public double? Longitude;

		[System.Runtime.Serialization.DataMember(Name="gp")]
		public double? Latitude;

		[System.Runtime.Serialization.DataMember(Name="f")] // Ignored, only present for backwards compat
		public int ForwardingStage;

		/// <summary>
		/// Three independent flags: any combination can be sent, and each reads false when its key
		/// is absent.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="fa")]
		public bool ForAppScopeId;

		[System.Runtime.Serialization.DataMember(Name="fc")]
		public bool ForCountry;

		[System.Runtime.Serialization.DataMember(Name="fy")]
		public bool ForCity;

		public LDListInterestingChatsRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDPublicChatMessageDeliveryPush : LDJSONLoggable
	{
		// c will be a seperate LDMessagesPush containing the actual message.

		[System.Runtime.Serialization.DataMember(Name="m")]
		public LDMessage Message;

		public LDPublicChatMessageDeliveryPush()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDPublicChatMessageTerminatedPush : LDJSONLoggable
	{
		/// <summary>
		/// Identifies the ended chat only by its feed and carries no message or reason.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="f")]
		public LDFeed Feed;

		public LDPublicChatMessageTerminatedPush()
		{
		}
	}
}
