/*
 * Maps the "versions" table, which holds an AppModelVersion next to an autoincrement Id. It also
 * declares a rising series of named version constants, with CurrentVersion pointing at the last of
 * them.
 */
using SQLite;

namespace Core.AppModel
{
	[Table(TABLE)]
	public class Versions
	{
		public const string TABLE = "versions";

		/// <summary>
		/// Aliases the newest constant, which as declared equals 79. A newer constant only takes
		/// effect once this alias points at it.
		/// </summary>
		public const long CurrentVersion = Maka27;

		public const long Maka0 = 3L;
		public const long Maka1 = 4L;
		public const long Maka2 = 6L;
		public const long Maka3 = 8L;
		public const long Maka4 = 11L;
		public const long Maka5 = 13L;
		public const long Maka6 = 17L;
		public const long Maka7 = 18L;
		public const long Maka8 = 25L;
		public const long Maka9 = 38L;
		public const long Maka10 = 43L;
		public const long Maka11 = 47L;
		public const long Maka12 = 48L;
		public const long Maka13 = 50L;
		public const long Maka14 = 51L;
		public const long Maka15 = 52L;
		public const long Maka16 = 54L;
		public const long Maka17 = 55L;
		public const long Maka18 = 57L;
		public const long Maka19 = 61L;
		public const long Maka20 = 64L;
		public const long Maka21 = 69L;
		public const long Maka22 = 70L;
		public const long Maka23 = 71L;
		public const long Maka24 = 74L;
		public const long Maka25 = 75L;
		public const long Maka26 = 77L;
		public const long Maka27 = 79L;

		[PrimaryKey]
		[AutoIncrement]
		public long Id
		{
			get;
			set;
		}

		public long AppModelVersion
		{
			get;
			set;
		}
	}
}
