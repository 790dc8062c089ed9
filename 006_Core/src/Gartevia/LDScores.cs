/*
 * Response shapes for several server calls: cloud config lookup, gamer search, subscription
 * creation, score and leaderboard results, broadcast pins, nearby items, URL-to-story conversion,
 * image search, playground creation and extra version maps. Each class here derives from
 * LDJSONLoggable and is a flat data contract; the score response is the largest and groups its
 * values by geographic tier.
 */
using System.Collections.Generic;
using Gartevia;
using System.Runtime.Serialization;

namespace Gartevia
{
	[DataContract]
	public class LDGetCloudConfigResponse : LDJSONLoggable
	{
		/// <summary>
		/// Config is the only member; a missing c leaves it null.
		/// </summary>
		[DataMember(Name = "c")]
		public LDCloudConfig Config;
	}

	[DataContract]
	public class LDFindGamersResponse : LDJSONLoggable
	{
		[DataMember(Name = "c", IsRequired = false)]
		public List<string> Candidates;

		[DataMember(Name = "lt", IsRequired = false)]
		public string LocationType;
		[DataMember(Name = "ln", IsRequired = false)]
		public string LocationName;
	}

	[DataContract]
	public class LDCreateSubscriptionResponse : LDJSONLoggable
	{
		[DataMember(Name = "u", IsRequired = false)]
		public string PublishingUrl;
		[DataMember(Name = "a", IsRequired = false)]
		public string Account;
		[DataMember(Name = "k", IsRequired = false)]
		public byte[] DevicePrivateKey;
	}

	/// <summary>
	/// Holds scores at five tiers: city, country, continent, global and local. Keys are a tier
	/// prefix plus a suffix: prefix c, u, t, g or l picks the tier, and suffix s, r, p or ss picks
	/// score, rank, percentile or similar scores, so us is the country score and gp the global
	/// percentile. Bare c, u and t carry the place names, global has none, and the local tier uses
	/// ll and ln.
	/// </summary>
	[DataContract]
	public class LDScoreResponse : LDJSONLoggable
	{
		/// <summary>
		/// Every numeric tier value is nullable, so a tier the server leaves out reads as null
		/// rather than 0.
		/// </summary>
		[DataMember(Name = "c", IsRequired = false)]
		public string City;
		[DataMember(Name = "cs", IsRequired = false)]
		public double? CityScore;
		[DataMember(Name = "cr", IsRequired = false)]
		public long? CityRank;
		[DataMember(Name = "cp", IsRequired = false)]
		public double? CityPercentile;
        [DataMember(Name = "css", IsRequired = false)]
        public List<LDScoreBoardEntry> CitySimilarScores;
		[DataMember(Name = "u", IsRequired = false)]
		public string Country;
		[DataMember(Name = "us", IsRequired = false)]
		public double? CountryScore;
		[DataMember(Name = "ur", IsRequired = false)]
		public long? CountryRank;
		[DataMember(Name = "up", IsRequired = false)]
		public double? CountryPercentile;
        [DataMember(Name = "uss", IsRequired = false)]
        public List<LDScoreBoardEntry> CountrySimilarScores;
		[DataMember(Name = "t", IsRequired = false)]
		public string Continent;
		[DataMember(Name = "ts", IsRequired = false)]
		public double? ContinentScore;
		[DataMember(Name = "tr", IsRequired = false)]
		public long? ContinentRank;
		[DataMember(Name = "tp", IsRequired = false)]
		public double? ContinentPercentile;
        [DataMember(Name = "tss", IsRequired = false)]
        public List<LDScoreBoardEntry> ContinentSimilarScores;
		[DataMember(Name = "gs", IsRequired = false)]
		public double? GlobalScore;
		[DataMember(Name = "gr", IsRequired = false)]
		public long? GlobalRank;
		[DataMember(Name = "gp", IsRequired = false)]
		public double? GlobalPercentile;
        [DataMember(Name = "gss", IsRequired = false)]
        public List<LDScoreBoardEntry> GlobalSimilarScores;
		
		[DataMember(Name = "ll", IsRequired = false)]
		public string LocalLevel;
		[DataMember(Name = "ln", IsRequired = false)]
		public string LocalLocationName;
		[DataMember(Name = "ls", IsRequired = false)]
		public double? LocalScore;
		[DataMember(Name = "lr", IsRequired = false)]
		public long? LocalRank;
		[DataMember(Name = "lp", IsRequired = false)]
		public double? LocalPercentile;
        [DataMember(Name = "lss", IsRequired = false)]
        public List<LDScoreBoardEntry> LocalSimilarScores;

        /// <summary>
        /// DistanceBestFor is a nullable int under dbf and sits outside the tier scheme.
        /// </summary>
        [DataMember(Name = "dbf", IsRequired = false)]
        public int? DistanceBestFor;
	}

	/// <summary>
	/// A leaderboard page: the location type and name it covers plus the score entries; lt and ln
	/// are the same keys LDFindGamersResponse uses.
	/// </summary>
	[DataContract]
	public class LDScoresResponse : LDJSONLoggable
	{
		[DataMember(Name = "lt", IsRequired = false)]
		public string LocationType;
		[DataMember(Name = "ln", IsRequired = false)]
		public string LocationName;

		[DataMember(Name = "s", IsRequired = false)]
        public List<LDScoreBoardEntry> Scores;
	}

	[DataContract]
	public class LDBroadcastItemResponse : LDJSONLoggable
	{
		[DataMember(Name = "p", IsRequired = false)]
		public string Pin;
	}

	[DataContract]
	public class LDFetchNearbyItemsResponse : LDJSONLoggable
	{
		[DataMember(Name = "i", IsRequired = false)]
		public List<LDNearbyItemContainer> Items;
	}

	[DataContract]
	public class LDUrlToStoryResponse : LDJSONLoggable
	{
		[DataMember(Name = "t", IsRequired = false)]
		public string ResponseType;

		[DataMember(Name = "d", IsRequired = false)]
		public byte[] ResponseData;
	}

	[DataContract]
	public class LDImageSearchResponse : LDJSONLoggable
	{
		[DataMember(Name = "h", IsRequired = false)]
		public List <LDImageSearchResult> Hits;
		/// <summary>
		/// ClientSearchVersion is a plain long, so a missing v leaves it at 0.
		/// </summary>
		[DataMember(Name = "v", IsRequired = false)]
		public long ClientSearchVersion;
	}

	[DataContract]
	public class LDCreatePlaygroundResponse : LDJSONLoggable
	{
		[DataMember(Name = "f")]
		public LDFeed Feed;
		[DataMember(Name = "ii", IsRequired = false)]
		public List<LDItemId> AddedItems;
		[DataMember(Name = "m", IsRequired = false)]
		public string Message;
	}

	[DataContract]
	public class LDGetExtraVersionsResponse : LDJSONLoggable
	{
		[DataMember(Name = "h")]
		public Dictionary<string, long> ExtraVersions;
	}
}
