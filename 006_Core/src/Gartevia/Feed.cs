/*
 * Defines requests for creating video, text and screenshot posts, for liking, viewing, following,
 * deleting and editing posts, and for reading walls, follower lists, counts and packages. The
 * three post-creation types derive from LDPostBaseRequest and the rest from LDJSONLoggable, and
 * none hold logic. Paged reads share one pattern: an opaque ContinuationKey byte array under "c"
 * and, in several, a count under "n". The code here never inspects the key. The same concept can
 * use different keys in different classes, so keys must be taken from the exact type.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace Gartevia
{
	/// <summary>
	/// Video and thumbnail are referenced by link strings rather than carried inline, and size,
	/// duration, tags and report metadata may be left null.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDPostVideoRequest : LDPostBaseRequest
	{
		[System.Runtime.Serialization.DataMember(Name="t")]
		public string Title;

		[System.Runtime.Serialization.DataMember(Name="d")]
		public string Description;

		[System.Runtime.Serialization.DataMember(Name="b")]
		public string BlobLinkString;

		[System.Runtime.Serialization.DataMember(Name="r")]
		public byte[] VideoBlobRefTag;

		/// <summary>
		/// Nullable, so an unknown duration stays null instead of arriving as 0; this class fixes
		/// no unit.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="dr")]
		public double? Duration;

		/// <summary>
		/// Upper-case "B" is a separate key from lower-case "b" above, so the thumbnail and video
		/// links must not be swapped.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="B")]
		public string ThumbnailBlobLinkString;

		[System.Runtime.Serialization.DataMember(Name="H")]
		public int? Height; // In pixels

		[System.Runtime.Serialization.DataMember(Name="W")]
		public int? Width; // In pixels

		/// <summary>
		/// One primary tag plus a list of secondary tags, under the same "pt" and "st" keys used by
		/// the message and screenshot requests.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="pt")]
		public LDPostTag PrimaryTag;

		[System.Runtime.Serialization.DataMember(Name="st")]
		public List<LDPostTag> SecondaryTags;

		/// <summary>
		/// No entries are required, and a null map and an empty one are distinct values.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="rm")]
		public Dictionary<string, string> ReportMeta;

		public LDPostVideoRequest()
		{
		}
	}

	/// <summary>
	/// Carries only text and tags; unlike the video and screenshot requests it has no blob links,
	/// size or report metadata.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDPostMessageRequest : LDPostBaseRequest
	{
		[System.Runtime.Serialization.DataMember(Name="t")]
		public string Title;

		[System.Runtime.Serialization.DataMember(Name="m")]
		public string Message;

		[System.Runtime.Serialization.DataMember(Name="pt")]
		public LDPostTag PrimaryTag;

		[System.Runtime.Serialization.DataMember(Name="st")]
		public List<LDPostTag> SecondaryTags;

		public LDPostMessageRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDPostScreenShotRequest : LDPostBaseRequest
	{
		[System.Runtime.Serialization.DataMember(Name="t")]
		public string Title;

		[System.Runtime.Serialization.DataMember(Name="d")]
		public string Description;

		[System.Runtime.Serialization.DataMember(Name="b")]
		public string BlobLinkString;

		/// <summary>
		/// The thumbnail key here is "tn", while LDPostVideoRequest uses "B", so code handling
		/// thumbnails for both types must use each type's own key.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="tn")]
		public string ThumbnailLinkString;

		[System.Runtime.Serialization.DataMember(Name="pt")]
		public LDPostTag PrimaryTag;

		[System.Runtime.Serialization.DataMember(Name="st")]
		public List<LDPostTag> SecondaryTags;

		[System.Runtime.Serialization.DataMember(Name="W")]
		public int? Width; // In pixels

		[System.Runtime.Serialization.DataMember(Name="H")]
		public int? Height; // In pixels

		[System.Runtime.Serialization.DataMember(Name="rm")]
		public Dictionary<string, string> ReportMeta;

		public LDPostScreenShotRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDLikePostRequest : LDJSONLoggable
	{
		/// <summary>
		/// The post id key differs across classes: "ud" here, "id" in the view, get, delete and
		/// share-link requests, "i" in LDUpdatePostDetailsRequest and "p" in
		/// LDGetRecommendedWallRequest.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="ud")]
		public LDPostId PostId;

		/// <summary>
		/// Both true and false are sent explicitly, and a payload missing "l" yields false.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="l")]
		public bool Like;

		public LDLikePostRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDAddViewRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="id")]
		public LDPostId PostId;

		public LDAddViewRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDFollowUserRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")]
		public string AccountToFollow;

		[System.Runtime.Serialization.DataMember(Name="f")]
		public bool Follow;

		public LDFollowUserRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetUserWallRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")]
		public string Account;

		[System.Runtime.Serialization.DataMember(Name="c")]
		public byte[] ContinuationKey;

		/// <summary>
		/// A plain int, so a missing "n" yields 0, whereas the follower requests use a nullable
		/// count in which null stays distinct from 0.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="n")]
		public int PostsToGet;

		[System.Runtime.Serialization.DataMember(Name="t")] // Removed in v4.3 API
		public long? After;

		public LDGetUserWallRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetGameWallRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="g")]
		public string GameTag;

		/// <summary>
		/// The game is a plain tag string, while the second filter is a structured LDPostTag.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="t")]
		public LDPostTag SecondTag;

		[System.Runtime.Serialization.DataMember(Name="c")]
		public byte[] ContinuationKey;

		[System.Runtime.Serialization.DataMember(Name="n")]
		public int PostsToGet;

		public LDGetGameWallRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetFollowingWallRequest : LDJSONLoggable
	{
		/// <summary>
		/// Carries only a continuation key; unlike the user and game walls it has no count field.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="c")]
		public byte[] ContinuationKey;

		public LDGetFollowingWallRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetPostRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="id")]
		public LDPostId PostId;

		public LDGetPostRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetStandardPostTagsRequest : LDJSONLoggable
	{
		public LDGetStandardPostTagsRequest ()
		{
		}
	}

	/// <summary>
	/// Declares no constructor, so C# supplies a public parameterless one, giving it the same
	/// construction shape as the classes that spell theirs out.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetFollowersRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")]
		public string Account;

		[System.Runtime.Serialization.DataMember(Name="n")]
		public int? NumToGet;

		[System.Runtime.Serialization.DataMember(Name="c")]
		public byte[] ContinuationKey;
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetAccountsFollowedRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")]
		public string Account;

		[System.Runtime.Serialization.DataMember(Name="c")]
		public byte[] ContinuationKey;

		/// <summary>
		/// Uses the same "a", "c" and "n" keys and types as LDGetFollowersRequest, only declared in
		/// another order.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="n")]
		public int? NumToGet;
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDDeletePostRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="id")]
		public LDPostId PostId;

		public LDDeletePostRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetExternalShareLinkRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="id")]
		public LDPostId PostId;

		[System.Runtime.Serialization.DataMember(Name="c")]
		public byte[] ContinuationKey;

		/// <summary>
		/// Pairs the post id with the same continuation key and nullable count used by the follower
		/// requests.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="n")]
		public int? NumToGet;

		public LDGetExternalShareLinkRequest()
		{

		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDCheckFollowingRequest : LDJSONLoggable
	{
		/// <summary>
		/// This request and the three count requests below carry only an account string under "a".
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="a")]
		public string Account;

		public LDCheckFollowingRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetFollowerCountRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")]
		public string Account;

		public LDGetFollowerCountRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetFollowingCountRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")]
		public string Account;

		public LDGetFollowingCountRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetUserWallPostCountRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="a")]
		public string Account;

		public LDGetUserWallPostCountRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetPackagePostsRequest : LDJSONLoggable
	{
		/// <summary>
		/// Carries both an item id under "i" and a package id string under "p", and this class
		/// requires neither.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="i")]
		public LDItemId ItemId;
		[System.Runtime.Serialization.DataMember(Name="p")]
		public string PackageId;

		[System.Runtime.Serialization.DataMember(Name="c")]
		public byte[] ContinuationKey;
		
		public LDGetPackagePostsRequest()
		{
		}
	}

	/// <summary>
	/// Has no primary tag field, so secondary tags are the only tag field this request can carry.
	/// </summary>
	[System.Runtime.Serialization.DataContractAttribute]
	public class LDUpdatePostDetailsRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="i")]
		public LDPostId PostId;

		[System.Runtime.Serialization.DataMember(Name="t")]
		public string Title;

		[System.Runtime.Serialization.DataMember(Name="d")]
		public string Description;

		[System.Runtime.Serialization.DataMember(Name="m")]
		public string Message;

		[System.Runtime.Serialization.DataMember(Name="st")]
		public List<LDPostTag> SecondaryTags;

		public LDUpdatePostDetailsRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetPackagesRequest : LDJSONLoggable
	{
		[System.Runtime.Serialization.DataMember(Name="i")]
		public LDItemId ItemId;

		public LDGetPackagesRequest()
		{
		}
	}

	[System.Runtime.Serialization.DataContractAttribute]
	public class LDGetRecommendedWallRequest : LDJSONLoggable
	{
		/// <summary>
		/// The post id uses key "p" here, which holds PackageId in LDGetPackagePostsRequest, so
		/// keys cannot be moved between classes.
		/// </summary>
		[System.Runtime.Serialization.DataMember(Name="p")]
		public LDPostId PostId;

		[System.Runtime.Serialization.DataMember(Name="g")]
		public string GameTag;

		[System.Runtime.Serialization.DataMember(Name="c")]
		public byte[] ContinuationKey;

		public LDGetRecommendedWallRequest()
		{
		}
	}
}
