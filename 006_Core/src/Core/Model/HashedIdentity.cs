/*
 * Maps a unique hashed identity in byte form to its principal and an optional account id. Each row
 * also holds a long short-hash column with its own quick index.
 */
using SQLite;

namespace Core.Model
{
	[Table(TABLE)]
	public class HashedIdentity
	{
		public const string TABLE = "HashedIdentity";

		public HashedIdentity ()
		{
		}
			
		[AutoIncrement, PrimaryKey]
		public long Id { get; set; }

		[SecondaryKey, Unique]
		public byte[] Hashed { get; set; }

		[SecondaryKeyQuickIndex]
		public long ShortHashed { get; set; }


		public string Principal { get; set; }


		public long? AccountId { get; set; }
	}
}
