/*
 * Stores one favorite account id per row in the FavoriteIdentity table, keyed by an auto-increment
 * id.
 */
using SQLite;

namespace Core.Model
{
	[Table(TABLE)]
	public class FavoriteAccount
	{
		public const string TABLE = "FavoriteIdentity";

		public FavoriteAccount ()
		{
		}

		[PrimaryKey, AutoIncrement]
		public long Id{get;set;}
			
		[SecondaryKey]
		public long AccountId{get;set;}
	}
}
