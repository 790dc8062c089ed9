/*
 * Describes a feed as an account, a kind and a key, and gives it a JSON encoding that is cached
 * and used as its text form and hash. Factory methods build random, given or app-derived control
 * feeds. Well-known keys such as CONTACTS mark control feeds that need a full sync.
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Text;

using Core;

namespace Gartevia
{
	[DataContract]
	public class LDFeed
	{
		public static readonly byte[] ME = new byte[0];
		public static readonly byte[] CONTACTS = Encoding.UTF8.GetBytes("contacts");
		public static readonly byte[] GAME_ACHIEVEMENTS = Encoding.UTF8.GetBytes("gachievements");
		public static readonly byte[] GAME_CHALLENGES = Encoding.UTF8.GetBytes("gchallenges");
		public static readonly byte[] FEATURES = Encoding.UTF8.GetBytes("features");

		private static readonly byte[] APP_FEED_PREFIX = new byte[] { (byte) 'a', (byte) 'p', (byte) 'p', (byte) 'f', (byte) 'e', (byte) 'e', (byte) 'd' };
		public static readonly string LEGACY_ACCOUNT = "legacy";

		[DataMember(Name = "a")] public string Account;
		[DataMember(Name = "t")] public string Kind;
		[DataMember(Name = "k")] public byte[] Key;

		/// <summary>
		/// Serialization is repeated only when Account, Kind or Key differs from the values seen at
		/// the last encoding; otherwise the stored string is returned.
		/// </summary>
		[IgnoreDataMember] public string Encoded
		{
			get
			{
				// Strings compare by value, but Key compares by array reference, so a key must be
				// swapped for a new array, not edited in place, or the cached text goes stale.
				if (Account == _CachedAccount && Kind == _CachedKind && Key == _CachedKey)
					return _Encoded;

				_CachedAccount = Account;
				_CachedKey = Key;
				_CachedKind = Kind;
				_Encoded = JsonUtils.SerializeObject(this);
				return _Encoded;
			}
		}

		/// <summary>
		/// Primes the cache with the input, so Encoded returns the exact text it was decoded from
		/// until a field changes.
		/// </summary>
		public static LDFeed Decode(string encoded)
		{
			var feed = JsonUtils.DeserializeObject<LDFeed>(encoded);
			feed._Encoded = encoded;
			feed._CachedAccount = feed.Account;
			feed._CachedKind = feed.Kind;
			feed._CachedKey = feed.Key;
			return feed;
		}

		private string _CachedAccount;
		private string _CachedKind;
		private byte[] _CachedKey;
		private string _Encoded;

		public override string ToString()
		{
			return Encoded;
		}

		public override int GetHashCode()
		{
			return ToString().GetHashCode();
		}

		/// <summary>
		/// Kind stays null here, so this feed is not a control feed and ShouldFullSync is false for
		/// it.
		/// </summary>
		public static LDFeed Random(string account)
		{
			var feed = new LDFeed();
			feed.Account = account;
			feed.Key = CommonUtils.RandomBytes(32);
			return feed;
		}

		public static LDFeed RandomControlFeed(string account)
		{
			var rand = CommonUtils.RandomBytes(32);
			return new LDFeed
			{
				Account = account,
				Kind = "c",
				Key = rand
			};
		}

		public static LDFeed SpecificControlFeed(string account, byte[] key)
		{
			var feed = new LDFeed();
			feed.Account = account;
			feed.Kind = "c";
			feed.Key = key;
			return feed;
		}

		/// <summary>
		/// The key is the SHA-256 of "appId:appFeedIdentifier", so the same pair gives the same
		/// 32-byte control feed key on every call; for example appId "x" with identifier "y" hashes
		/// "x:y".
		/// </summary>
		public static LDFeed GenerateAppFeedKey(string account, string appId, string appFeedIdentifier)
		{
			var sha256 = new SHA256Managed();
			var key = sha256.ComputeHash(Encoding.UTF8.GetBytes(string.Format("{0}:{1}", appId, appFeedIdentifier)));
			return new LDFeed
			{
				Account = account,
				Kind = "c",
				Key = key
			};
		}

		[IgnoreDataMember]
		public bool IsControlFeed
		{
			get { return Kind == "c"; }
		}

		[IgnoreDataMember]
		public bool IsSystemFeed
		{
			get { return Kind == "c" && CommonUtils.ByteArraysEqual(Key, ME); }
		}

		/// <summary>
		/// True only for a control feed whose key matches ME, CONTACTS, GAME_ACHIEVEMENTS,
		/// GAME_CHALLENGES or FEATURES; any other key, or any other kind, gives false.
		/// </summary>
		[IgnoreDataMember]
		public bool ShouldFullSync
		{
			get
			{
				if (Kind != "c")
					return false;

				if (CommonUtils.ByteArraysEqual(Key, ME))
					return true;
				if (CommonUtils.ByteArraysEqual(Key, CONTACTS))
					return true;
				if (CommonUtils.ByteArraysEqual(Key, GAME_ACHIEVEMENTS))
					return true;
				if (CommonUtils.ByteArraysEqual(Key, GAME_CHALLENGES))
					return true;
				if (CommonUtils.ByteArraysEqual(Key, FEATURES))
					return true;

				return false;
			}
		}
	}
}
