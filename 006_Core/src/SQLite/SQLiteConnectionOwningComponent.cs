// The sqlite-net fork's SQLiteConnection.OwningComponent, which the sqlite-net-pcl package lacks,
// written over the package as an extension member in the global namespace, as the fork's other
// members are (SQLiteConnectionExtensions.cs).
using System.Runtime.CompilerServices;
using SQLite;

public static class SQLiteConnectionOwningComponent
{
	private class Owner
	{
		public string Name;
	}

	private static readonly ConditionalWeakTable<SQLiteConnection, Owner> _Owners =
		new ConditionalWeakTable<SQLiteConnection, Owner>();

	extension(SQLiteConnection connection)
	{
		/// <summary>
		/// The name of the component the connection was handed to (GarteviaMessageProcessor tags
		/// its own and checks the tag); null until one is set.
		/// </summary>
		public string OwningComponent
		{
			get
			{
				Owner owner;
				return _Owners.TryGetValue(connection, out owner) ? owner.Name : null;
			}
			set
			{
				_Owners.GetOrCreateValue(connection).Name = value;
			}
		}
	}
}
