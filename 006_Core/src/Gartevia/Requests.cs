/*
 * Defines response messages, grouped by region, for feed join links, public feed details, sync
 * state, blob tickets, contact and profile data, and items. Each wraps one or two nested objects
 * or scalars under short keys and holds no logic. Most derive from LDJSONLoggable, but the last
 * three item responses declare no base class, so they carry only their own members.
 */
using System.Collections.Generic;

namespace Gartevia
{
	#region Feed

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetJoinFeedLinkResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="l")]
		public LDJoinFeedLink JoinLink;

		public LDGetJoinFeedLinkResponse()
		{
		}
	}
	#endregion

	#region Public chat

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetPublicFeedDetailsResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="n")]
		public string Name; // old -- allow 4.6 users still be access-able

		[System.Runtime.Serialization.DataMember(Name="td")]
		public string ThumbnailLink;

		public LDGetPublicFeedDetailsResponse()
		{
		}
	}
	#endregion

	#region Sync

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDDirtyFeedsResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="d")]
		public List<LDDirtyFeed> Dirty;

		/// <summary>
		/// Nullable, so a response without "p" stays null, distinct from an explicit false; Window
		/// is a plain long and reads 0 when absent.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="p")]
		public bool? Partial; // older android

		[System.Runtime.Serialization.DataMember(Name="w")]
		public long Window;

		public LDDirtyFeedsResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDFeedStateResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="t")]
		public long LastWriteTime;

		/// <summary>
		/// A plain string rather than an enum, so any value passes through unchanged and callers
		/// must compare text.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="a")]
		public string AcceptanceState;

		public LDFeedStateResponse()
		{
		}
	}
	#endregion

	#region Blobs

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetUploadTicketResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="ut")]
		public LDBlobUploadTicket BlobUploadTicket;

		public LDGetUploadTicketResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetMultipartUploadTicketResponse : LDJSONLoggable
	{
		/// <summary>
		/// Uses the same "ut" key as LDGetUploadTicketResponse, but holds a list instead of one
		/// ticket, so the two payloads are not interchangeable.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="ut")]
		public List<LDBlobUploadTicket> BlobUploadTickets;

		public LDGetMultipartUploadTicketResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetDownloadTicketResponse : LDJSONLoggable
	{
		/// <summary>
		/// Mirrors the upload ticket response, with a download ticket under "dt".
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="dt")]
		public LDBlobDownloadTicket BlobDownloadTicket;

		public LDGetDownloadTicketResponse()
		{
		}
	}
	#endregion

	#region Social

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetContactDetailsResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="c")]
		public LDContactDetails ContactDetails;

		public LDGetContactDetailsResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetProfileDetailsResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="p")]
		public LDProfileDetails ProfileDetails;

		public LDGetProfileDetailsResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetOmletContactProfileResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="p")]
		public LDContactProfile ContactProfile;

		public LDGetOmletContactProfileResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetProfilePublicStateResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="p")]
		public LDProfilePublicState ProfilePublicState;

		public LDGetProfilePublicStateResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetContactProfileAndPublicStateResponse : LDJSONLoggable
	{
		/// <summary>
		/// Combines the two profile responses, but key "p" here holds the public state, while in
		/// LDGetOmletContactProfileResponse and LDGetContactProfileResponse "p" holds the contact
		/// profile.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="c")]
		public LDContactProfile ContactProfile;

		[System.Runtime.Serialization.DataMember(Name="p")]
		public LDProfilePublicState ProfilePublicState;

		public LDGetContactProfileAndPublicStateResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetContactProfileResponse : LDJSONLoggable
	{
		/// <summary>
		/// Pairs an account string with the profile, and nothing here checks that the two match.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="a")]
		public string Account;

		[System.Runtime.Serialization.DataMember(Name="p")]
		public LDContactProfile ContactProfile;

		public LDGetContactProfileResponse()
		{
		}
	}
	#endregion

	#region Items

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetItemInfoResponse : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="ii")]
		public LDItemInfoContainer ItemInfoContainer;

		public LDGetItemInfoResponse()
		{
		}
	}

	/// <summary>
	/// Has no base class, unlike the responses above, so only its "l" member takes part in its
	/// contract.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDListItemsResponse
	{
		[System.Runtime.Serialization.DataMember(Name="l")]
		public LDItemInfoListingContainer ItemInfoListingContainer;

		public LDListItemsResponse()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGenerateGrantForItemResponse
	{
		[System.Runtime.Serialization.DataMember(Name="s")]
		public string ShareLink;

		/// <summary>
		/// Raw bytes carried alongside the share link; this class does not interpret them.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="r")]
		public byte[] RawKey;

		public LDGenerateGrantForItemResponse()
		{
		}
	}

	/// <summary>
	/// Also declares no base class; its only member is the API key under "ak".
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGenerateApiKeyResponse
	{
		[System.Runtime.Serialization.DataMember(Name="ak")]
		public LDApiKey ApiKey;

		public LDGenerateApiKeyResponse()
		{
		}
	}
	#endregion
}
