/*
 * Stores one favorite feed id per row in the FavoriteFeed table, keyed by an auto-increment id.
 */
using SQLite;

namespace Core.Model
{
	[Table(TABLE)]
	public class FavoriteFeed
	{
		public const string TABLE = "FavoriteFeed";

		public FavoriteFeed ()
		{
		}

		[AutoIncrement, PrimaryKey]
		public long Id{get;set;}
			
		[SecondaryKey]	
		public long FeedId{get;set;}
	}
}
