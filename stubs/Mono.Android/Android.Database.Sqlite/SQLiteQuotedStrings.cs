// Stand-in for a trait of Android's own SQLite library: a double-quoted word that names no column
// is read as a string literal (`WHERE Key = "LastModifiedApp"`), as SQLite always did. The engine
// the sqlite-net package ships is built without that; every connection the process opens, through
// sqlite-net or SQLiteDatabase, turns it back on as it opens.
using System;
using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

namespace Android.Database.Sqlite
{
    static class SQLiteQuotedStrings
    {
        const int SQLITE_DBCONFIG_DQS_DML = 1013;

        delegate int EntryPoint(IntPtr db, IntPtr error, IntPtr api);

        static readonly EntryPoint _OnOpen = (db, error, api) => sqlite3_db_config(db, SQLITE_DBCONFIG_DQS_DML, 1, IntPtr.Zero);

        [ModuleInitializer]
        internal static void Register() => sqlite3_auto_extension(Marshal.GetFunctionPointerForDelegate(_OnOpen));

        [DllImport("e_sqlite3")]
        static extern int sqlite3_auto_extension(IntPtr entryPoint);

        [DllImport("e_sqlite3")]
        static extern int sqlite3_db_config(IntPtr db, int op, int value, IntPtr result);
    }
}
