// The sqlite-net fork's quick index, written over the sqlite-net-pcl package: the fork wrote a
// [SecondaryKeyQuickIndex] column on every insert and update, as the hash of the row's
// [SecondaryKey] that a storage context looks the row up by (CommonUtils.SafeHashCode). The
// package has no hook before a write, so a storage context calls this before it writes a row.
using Core;
using SQLite;

public static class QuickIndex
{
	extension(SQLiteConnection connection)
	{
		/// <summary>
		/// Sets the object's quick-index column to the hash of its secondary key; does nothing
		/// for a type without both, or while the key is null.
		/// </summary>
		public void FillQuickIndex(object obj, System.Type type = null)
		{
			var mapping = connection.GetMapping(type ?? obj.GetType(), CreateFlags.None);
			var key = mapping.SK == null ? null : mapping.SK.GetValue(obj);
			if (key == null || mapping.SKQuickIndex == null)
				return;
			var hash = CommonUtils.SafeHashCode(key);
			// Most quick-index columns are long, a few int; the hash fits either.
			if (mapping.SKQuickIndex.ColumnType == typeof(int))
				mapping.SKQuickIndex.SetValue(obj, hash);
			else
				mapping.SKQuickIndex.SetValue(obj, (long)hash);
		}
	}
}
