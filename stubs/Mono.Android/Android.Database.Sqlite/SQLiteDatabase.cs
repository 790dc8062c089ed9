// Stand-in for Android.Database.Sqlite.SQLiteDatabase: a SQLite database file, opened through
// SQLitePCL (the raw layer of the sqlite-net package). A query's rows are read into a cursor;
// selection arguments are bound as parameters.
using System;
using System.Collections.Generic;
using System.Text;
using Android.Runtime;
using SQLitePCL;

namespace Android.Database.Sqlite
{
    public sealed class SQLiteDatabase : Java.Lang.Object
    {
        static SQLiteDatabase() { raw.SetProvider(new SQLite3Provider_e_sqlite3()); }

        readonly sqlite3 _Db;

        SQLiteDatabase(sqlite3 db, string path)
        {
            _Db = db;
            Path = path;
        }

        public string Path { get; }

        public bool IsOpen { get; private set; } = true;

        public bool IsReadOnly { get; private set; }

        /// <summary>
        /// factory is never used here, whereas Android makes query cursors with it, and no
        /// localized collator is set up whatever the flags say.
        /// </summary>
        public static SQLiteDatabase OpenDatabase(string path, ICursorFactory factory, DatabaseOpenFlags flags)
        {
            var readOnly = (flags & DatabaseOpenFlags.OpenReadonly) != 0;
            var open = readOnly ? raw.SQLITE_OPEN_READONLY : raw.SQLITE_OPEN_READWRITE | ((flags & DatabaseOpenFlags.CreateIfNecessary) != 0 ? raw.SQLITE_OPEN_CREATE : 0);
            var rc = raw.sqlite3_open_v2(path, out var db, open | raw.SQLITE_OPEN_FULLMUTEX, null);
            if (rc != raw.SQLITE_OK)
            {
                db?.Dispose();
                throw new SQLiteException("unable to open database file " + path + " (code " + rc + ")");
            }
            return new SQLiteDatabase(db, path) { IsReadOnly = readOnly };
        }

        public ICursor Query(string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy) =>
            Query(table, columns, selection, selectionArgs, groupBy, having, orderBy, null);

        public ICursor Query(string table, string[] columns, string selection, string[] selectionArgs, string groupBy, string having, string orderBy, string limit)
        {
            var sql = new StringBuilder("SELECT ");
            sql.Append(columns == null || columns.Length == 0 ? "*" : string.Join(", ", columns));
            sql.Append(" FROM ").Append(table);
            if (!string.IsNullOrEmpty(selection)) sql.Append(" WHERE ").Append(selection);
            if (!string.IsNullOrEmpty(groupBy)) sql.Append(" GROUP BY ").Append(groupBy);
            // A HAVING clause is added even without GROUP BY, where Android throws
            // IllegalArgumentException.
            if (!string.IsNullOrEmpty(having)) sql.Append(" HAVING ").Append(having);
            if (!string.IsNullOrEmpty(orderBy)) sql.Append(" ORDER BY ").Append(orderBy);
            if (!string.IsNullOrEmpty(limit)) sql.Append(" LIMIT ").Append(limit);
            return RawQuery(sql.ToString(), selectionArgs);
        }

        public ICursor RawQuery(string sql, string[] selectionArgs)
        {
            lock (_Db)
            {
                if (raw.sqlite3_prepare_v2(_Db, sql, out var stmt) != raw.SQLITE_OK)
                    throw new SQLiteException(raw.sqlite3_errmsg(_Db).utf8_to_string() + ": " + sql);
                using (stmt)
                {
                    for (var i = 0; selectionArgs != null && i < selectionArgs.Length; i++)
                    {
                        if (selectionArgs[i] == null)
                            raw.sqlite3_bind_null(stmt, i + 1);
                        else
                            raw.sqlite3_bind_text(stmt, i + 1, selectionArgs[i]);
                    }
                    var count = raw.sqlite3_column_count(stmt);
                    var names = new string[count];
                    for (var c = 0; c < count; c++)
                        names[c] = raw.sqlite3_column_name(stmt, c).utf8_to_string();
                    var cursor = new MatrixCursor(names);
                    int rc;
                    // All rows are read into memory before returning; Android's cursor fills a
                    // window of rows as it moves.
                    while ((rc = raw.sqlite3_step(stmt)) == raw.SQLITE_ROW)
                    {
                        var row = new object[count];
                        for (var c = 0; c < count; c++)
                        {
                            switch (raw.sqlite3_column_type(stmt, c))
                            {
                                case raw.SQLITE_INTEGER: row[c] = raw.sqlite3_column_int64(stmt, c); break;
                                case raw.SQLITE_FLOAT: row[c] = raw.sqlite3_column_double(stmt, c); break;
                                case raw.SQLITE_TEXT: row[c] = raw.sqlite3_column_text(stmt, c).utf8_to_string(); break;
                                case raw.SQLITE_BLOB: row[c] = raw.sqlite3_column_blob(stmt, c).ToArray(); break;
                                default: row[c] = null; break;
                            }
                        }
                        cursor.AddRow(row);
                    }
                    if (rc != raw.SQLITE_DONE)
                        throw new SQLiteException(raw.sqlite3_errmsg(_Db).utf8_to_string() + ": " + sql);
                    return cursor;
                }
            }
        }

        /// <summary>
        /// This closes the handle at once; Android's SQLiteDatabase counts references and closes
        /// only when the last one is released.
        /// </summary>
        public void Close()
        {
            if (!IsOpen)
                return;
            IsOpen = false;
            _Db.Dispose();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing)
                Close();
            base.Dispose(disposing);
        }

        public interface ICursorFactory : IJavaObject { }
    }

    [Flags]
    public enum DatabaseOpenFlags
    {
        OpenReadwrite = 0,
        OpenReadonly = 1,
        NoLocalizedCollators = 16,
        CreateIfNecessary = 268435456,
    }

    public class SQLiteException : Java.Lang.RuntimeException
    {
        public SQLiteException(string message) : base(message) { }
    }
}
