// The sqlite-net fork's members of SQLiteConnection and TableMapping that the sqlite-net-pcl
// package lacks, written over the package as extension members. They were instance members in the
// fork, usable wherever the types are, so they stand in the global namespace: no using is needed.
using System.Linq;
using System.Runtime.CompilerServices;
using SQLite;

public static class SQLiteConnectionExtensions
{
	private class LockHolder
	{
		public object Lock;
	}

	private static readonly ConditionalWeakTable<SQLiteConnection, LockHolder> _RequiredLocks =
		new ConditionalWeakTable<SQLiteConnection, LockHolder>();

	extension(SQLiteConnection connection)
	{
		/// <summary>
		/// The object a prepared command of this connection locks while it runs, so it runs
		/// only while no other thread holds that lock; null when none was set.
		/// </summary>
		public object RequiredLock
		{
			get
			{
				LockHolder holder;
				return _RequiredLocks.TryGetValue(connection, out holder) ? holder.Lock : null;
			}
			set
			{
				_RequiredLocks.GetOrCreateValue(connection).Lock = value;
			}
		}

		public PreparedSQLiteCommand CreatePreparedCommand(string commandText)
		{
			return new PreparedSQLiteCommand(connection, commandText);
		}
	}

	extension(TableMapping mapping)
	{
		/// <summary>
		/// The column marked [SecondaryKey], or null when the type has none.
		/// </summary>
		public TableMapping.Column SK
		{
			get { return mapping.Columns.FirstOrDefault(c => c.PropertyInfo != null && c.PropertyInfo.IsDefined(typeof(SecondaryKeyAttribute), true)); }
		}

		/// <summary>
		/// The column marked [SecondaryKeyQuickIndex], holding the secondary key's hash, or
		/// null when the type has none.
		/// </summary>
		public TableMapping.Column SKQuickIndex
		{
			get { return mapping.Columns.FirstOrDefault(c => c.PropertyInfo != null && c.PropertyInfo.IsDefined(typeof(SecondaryKeyQuickIndexAttribute), true)); }
		}
	}
}
