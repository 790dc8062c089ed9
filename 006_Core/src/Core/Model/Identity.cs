/*
 * Maps a row of the Identity table: a unique principal string and its short hash, display and
 * address-book data, per-contact flags and counts, and the linked account id. The parsed form of
 * Principal is built from the stored string on first read and then cached on the instance.
 */
using System;
using SQLite;

namespace Core.Model
{
	[Table(TABLE)]
	public partial class Identity
	{
		public const string TABLE = "Identity";
		public const string API_VIEW = "API_" + TABLE;

		public const long NoInteractions = 1;

		public Identity()
		{
		}

		[PrimaryKey, AutoIncrement]
		public long Id { get; set; }

		[
			Unique,
			SecondaryKey
		]
		public string Principal { get; set; }

		[SecondaryKeyQuickIndex]
		public long ShortHash { get; set; }
			
		/// <summary>
		/// NOCASE makes SQLite compare and sort names without regard to ASCII letter case.
		/// </summary>
		[Collation("NOCASE")]
		public string Name { get; set; }

		public byte[] ThumbnailHash { get; set; }
		public long? ProfileVersion { get; set; }

		public bool Blocked { get; set; }

		public bool Favorite { get; set; }

		public long? HasAppDate { get; set; }


		public bool HasPendingInvite { get; set; }

		public int MessageCount { get; set; }


		// my account state
		public bool Owned { get; set; }

		// individual system contact state
		public bool InAddressBook { get; set; }

		[Indexed]
		public string AddressBookIdentifier { get; set; }

		public string AddressBookName { get; set; }

		public string AddressBookPhoto { get; set; }

		public long DateAdded { get; set; }


		[Indexed]
		public long AccountId { get; set; }
			
		[Indexed, ModificationTimestamp]
		public long ModifiedTimestamp { get; set; }


		public bool NotifiedJoined { get; set; }


		public DisplayIdentityType Display { get; set; }

		public long Flags { get; set; }


		/// <summary>
		/// Cached parse of Principal. Nothing resets it when Principal changes, so assigning a new
		/// Principal after the first read leaves ParsedPrincipal describing the old value.
		/// </summary>
		RawIdentity _ParsedPrincipal;

		[IgnoreColumn]
		public RawIdentity ParsedPrincipal
		{
			get
			{
				if (_ParsedPrincipal == null)
					_ParsedPrincipal = RawIdentity.Parse (Principal);

				return _ParsedPrincipal;
			}
		}
	}
}
