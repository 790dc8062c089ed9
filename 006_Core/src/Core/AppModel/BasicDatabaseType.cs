/*
 * Minimal base type holding only a 64-bit Id property.
 */
using SQLite;

using Android.Runtime;

namespace Core.AppModel
{
	public class BasicDatabaseType
	{
		public long Id
		{
			get;
			set;
		}
	}
}
