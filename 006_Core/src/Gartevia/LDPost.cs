/*
 * Data shapes for posts: a base request with app name and icon link, a post tag, a post id made of
 * poster, id bytes and optional type, and responses for getting a post, adding one, listing
 * standard tags and fetching external share links.
 */
using System.Collections.Generic;
using Chaos.NaCl;
using Gartevia;
using Newtonsoft.Json;
using System.Runtime.Serialization;

namespace Gartevia
{
	[DataContract]
	public class LDPostBaseRequest : LDJSONLoggable
	{
		[DataMember(Name = "ap", IsRequired = false)]
		public string AppName;
		[DataMember(Name = "ab", IsRequired = false)]
		public string AppIconBlobLink;
	}

	[DataContract]
	public class LDPostTag : LDJSONLoggable
	{
        [DataMember(Name = "tt")]
		public string TagType;
        [DataMember(Name = "t")]
		public string Tag;
	}

    [DataContract]
    public class LDPostId : LDJSONLoggable
    {
        [DataMember(Name = "a")]
        public string Poster;
        [DataMember(Name = "id")]
        public byte[] PostId;

		[DataMember(Name = "t", IsRequired = false)]
		public string PostType;
	}

	[DataContract]
	public class LDGetPostResponse : LDJSONLoggable
	{
		[DataMember(Name = "p")]
		public LDPostContainer Post;
	}

	[DataContract]
	public class LDAddPostResponse : LDJSONLoggable
	{
		/// <summary>
		/// The add response nests a full LDPostId under id, so that object's own a, id and t keys
		/// appear inside it and not beside ExternalShareLink.
		/// </summary>
		[DataMember(Name = "id")]
		public LDPostId PostId;
		[DataMember(Name = "e", IsRequired = false)]
		public string ExternalShareLink;
	}

	[DataContract]
	public class LDGetStandardPostTagsResponse : LDJSONLoggable
	{
		[DataMember(Name = "p", IsRequired = false)]
		public List<LDPostTagWithLocalization> PostTags;
		/// <summary>
		/// MaxVideoLength is nullable; an absent l reads as null rather than 0.
		/// </summary>
		[DataMember(Name = "l", IsRequired = false)]
		public double? MaxVideoLength;
	}

	[DataContract]
	public class LDGetExternalShareLinkResponse : LDJSONLoggable
	{
		[DataMember(Name = "l", IsRequired = false)]
		public List<string> Links;
		/// <summary>
		/// Pages of links come with a continuation key, as in the follow and wall responses.
		/// </summary>
		[DataMember(Name = "c", IsRequired = false)]
		public byte[] ContinuationKey;
	}
}
