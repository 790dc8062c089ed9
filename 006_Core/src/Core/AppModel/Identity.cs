using SQLite;

namespace Core.AppModel
{
	/// <summary>
	/// Database table for our Identity
	/// </summary>
	[Table(TABLE)]
	public class Identity
	{
		public const string TABLE = "Identity";

		[AutoIncrement]
		[PrimaryKey]
		public long Id
		{
			get;
			set;
		}

		[SecondaryKey]
		[Unique]
		public string Principal
		{
			get;
			set;
		}

		/// <summary>
		/// Cached lookaside for Principal, for comparing within sqlite.
		/// Note: you don't need to deal with this - the code manages it via CommonUtils.SafeHashCode
		/// </summary>
		[SecondaryKeyQuickIndex]
		public long ShortHash
		{
			get;
			set;
		}

		[Indexed]
		public string Name
		{
			get;
			set;
		}

		public byte[] ThumbnailHash
		{
			get;
			set;
		}

		public long? ProfileTime
		{
			get;
			set;
		}

		public bool Blocked
		{
			get;
			set;
		}

		public bool Favorite
		{
			get;
			set;
		}

		public bool HasApp
		{
			get;
			set;
		}

		public long? HasAppDate
		{
			get;
			set;
		}

		public bool HasPendingInvite
		{
			get;
			set;
		}

		public int MessageCount
		{
			get;
			set;
		}

		public bool Owned
		{
			get;
			set;
		}

		public bool InAddressBook
		{
			get;
			set;
		}

		[Indexed]
		public string AddressBookIdentifier
		{
			get;
			set;
		}

		public string AddressBookName
		{
			get;
			set;
		}

		public long DateAdded
		{
			get;
			set;
		}

		public string DirectFeed
		{
			get;
			set;
		}

		[Indexed]
		public long LinkingTokenId
		{
			get;
			set;
		}

		public long LastModifiedDate
		{
			get;
			set;
		}

		public bool NotifiedJoined
		{
			get;
			set;
		}

		public DisplayIdentityType Display
		{
			get;
			set;
		}
	}
}
