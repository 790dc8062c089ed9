// The sqlite-net fork's PreparedSQLiteCommand, written over the sqlite-net-pcl package: one SQL
// text made once and run many times with fresh arguments. Each run hands the text and the bound
// arguments to the package's own command.
using System;
using System.Collections.Generic;
using System.Linq;

namespace SQLite
{
	public class PreparedSQLiteCommand : IDisposable
	{
		private readonly SQLiteConnection _Connection;
		private readonly string _CommandText;
		private object[] _Arguments = new object[0];

		internal PreparedSQLiteCommand(SQLiteConnection connection, string commandText)
		{
			_Connection = connection;
			_CommandText = commandText;
		}

		public string CommandText
		{
			get { return _CommandText; }
		}

		/// <summary>
		/// Replaces the arguments of the previous run; they fill the ?s in order.
		/// </summary>
		public void BindArguments(params object[] arguments)
		{
			_Arguments = arguments ?? new object[0];
		}

		/// <summary>
		/// A row type is filled column by column; a plain value type, string or byte array takes
		/// the first column of each row.
		/// </summary>
		public List<T> ExecuteQuery<T>()
		{
			lock (_Connection.RequiredLock ?? new object())
			{
				var command = _Connection.CreateCommand(_CommandText, _Arguments);
				if (IsScalar(typeof(T)))
					return command.ExecuteQueryScalars<T>().ToList();
				return command.ExecuteQuery<T>();
			}
		}

		public int ExecuteNonQuery()
		{
			lock (_Connection.RequiredLock ?? new object())
				return _Connection.CreateCommand(_CommandText, _Arguments).ExecuteNonQuery();
		}

		public void Dispose()
		{
			_Arguments = new object[0];
		}

		private static bool IsScalar(Type type)
		{
			type = Nullable.GetUnderlyingType(type) ?? type;
			return type.IsPrimitive || type.IsEnum || type == typeof(string) || type == typeof(byte[])
				|| type == typeof(decimal) || type == typeof(DateTime) || type == typeof(Guid);
		}
	}
}
