// Stand-in for the device's contacts provider (authority com.android.contacts): the address book of
// the file the setting APP_CONTACTS names, one contact a line: the name, then its phone numbers and
// email addresses, all separated by commas, and the raw contacts the app writes to it (a sync
// adapter's, with their data rows), kept for this process only. Its data
// rows (a name row, then a row for each number or address, with ContactsContract's columns; none
// starred or ever contacted) and the contacts and raw contacts made of them are queried in SQL, so
// a query's selection and order work as on Android; the book is read again for each call. A raw
// contact written joins the book's contact with the same number or address, else is one of its
// own. Without the setting there is no book to read: a query gives no cursor, as when contacts
// can't be read, and nothing is written.
using System.IO;
using System.Linq;
using Android.Content;
using Android.Database;
using Android.Database.Sqlite;

namespace Android.Provider
{
    [ContentProvider(new[] { ContactsContract.Authority })]
    sealed class ContactsProvider : ContentProvider
    {
        public const string BookVariable = "APP_CONTACTS";

        // The book's contacts are numbered by their lines; the raw contacts written come after these.
        const int FirstWritten = 1000000;

        const string Contacts = "(SELECT contact_id AS _id, display_name, lookup, photo_uri FROM data GROUP BY contact_id)";

        SQLiteDatabase _Db;

        public override bool OnCreate() => true;

        public override ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var path = uri.PathSegments;
            string table;
            if (path.FirstOrDefault() == "data")
                table = path.ElementAtOrDefault(1) == "phones" ? "(SELECT * FROM data WHERE mimetype = '" + ContactsContract.CommonDataKinds.Phone.ContentItemType + "')"
                    : path.ElementAtOrDefault(1) == "emails" ? "(SELECT * FROM data WHERE mimetype = '" + ContactsContract.CommonDataKinds.Email.ContentItemType + "')" : "data";
            else if (path.FirstOrDefault() == "contacts" && path.ElementAtOrDefault(1) == "lookup" && path.Count > 2)
                table = "(SELECT * FROM " + Contacts + " WHERE lookup = '" + path[2].Replace("'", "''") + "')";
            else if (path.FirstOrDefault() == "contacts")
                table = Contacts;
            else if (path.FirstOrDefault() == "raw_contacts")
                table = "(SELECT raw_contact_id AS _id, contact_id, display_name, account_name, account_type, sourceid FROM data GROUP BY raw_contact_id)";
            else
                return null;
            lock (this)
                return Book()?.Query(table, projection, selection, selectionArgs, null, null, sortOrder);
        }

        // A raw contact (account_name, account_type, sourceid), or a data row of one written before
        // (raw_contact_id, mimetype, dataN; it takes on its raw contact's account). A blob (a photo)
        // is left out.
        public override Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values)
        {
            var kind = uri.PathSegments.FirstOrDefault();
            lock (this)
            {
                var db = kind == "raw_contacts" || kind == "data" ? Book() : null;
                if (db == null)
                    return null;
                var keys = values.KeySet().Where(k => !(values.GetRaw(k) is byte[])).ToList();
                if (kind == "raw_contacts")
                {
                    db.RawQuery("INSERT INTO raw_contacts (" + string.Join(", ", keys.Prepend("_id")) + ") SELECT MAX(COALESCE(MAX(_id), 0), " + FirstWritten + ") + 1"
                        + string.Concat(keys.Select(k => ", ?")) + " FROM raw_contacts", keys.Select(values.GetAsString).ToArray());
                    return Android.Net.Uri.WithAppendedPath(ContactsContract.RawContacts.ContentUri, Scalar(db, "SELECT MAX(_id) FROM raw_contacts", null));
                }
                var raw = values.GetAsString(ContactsContract.Data.InterfaceConsts.RawContactId);
                db.RawQuery("INSERT INTO data (" + string.Join(", ", keys.Concat(new[] { "contact_id", "account_name", "account_type", "sourceid", "lookup" })) + ") SELECT "
                    + string.Concat(keys.Select(k => "?, ")) + "_id, account_name, account_type, sourceid, 'raw-' || _id FROM raw_contacts WHERE _id = ?", keys.Select(values.GetAsString).Append(raw).ToArray());
                // One that shares a number or an address with a contact of the book joins that contact, as
                // Android's aggregation does; else it is named by its name row.
                var joined = db.RawQuery("SELECT b.contact_id, b.display_name, b.lookup FROM data b JOIN data w ON w.data1 = b.data1 AND w.mimetype = b.mimetype "
                    + "WHERE w.raw_contact_id = ? AND b.raw_contact_id <= " + FirstWritten + " AND b.mimetype IN (?, ?)",
                    new[] { raw, ContactsContract.CommonDataKinds.Phone.ContentItemType, ContactsContract.CommonDataKinds.Email.ContentItemType });
                if (joined.MoveToFirst())
                    db.RawQuery("UPDATE data SET contact_id = ?, display_name = ?, lookup = ? WHERE raw_contact_id = ?", new[] { joined.GetString(0), joined.GetString(1), joined.GetString(2), raw });
                else
                    db.RawQuery("UPDATE data SET display_name = (SELECT data1 FROM data WHERE raw_contact_id = ? AND mimetype = ?) WHERE raw_contact_id = ?",
                        new[] { raw, ContactsContract.CommonDataKinds.StructuredName.ContentItemType, raw });
                return Android.Net.Uri.WithAppendedPath(ContactsContract.Data.ContentUri, Scalar(db, "SELECT MAX(_id) FROM data", null));
            }
        }

        // Raw contacts written before, and their data rows.
        public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs)
        {
            lock (this)
            {
                var db = uri.PathSegments.FirstOrDefault() == "raw_contacts" ? Book() : null;
                if (db == null)
                    return 0;
                var where = string.IsNullOrEmpty(selection) ? "" : " WHERE " + selection;
                var count = Scalar(db, "SELECT COUNT(*) FROM raw_contacts" + where, selectionArgs);
                db.RawQuery("DELETE FROM data WHERE raw_contact_id IN (SELECT _id FROM raw_contacts" + where + ")", selectionArgs);
                db.RawQuery("DELETE FROM raw_contacts" + where, selectionArgs);
                return int.Parse(count);
            }
        }

        public override string GetType(Android.Net.Uri uri) => null;

        public override int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs) => 0;

        static string Scalar(SQLiteDatabase db, string sql, string[] args)
        {
            var c = db.RawQuery(sql, args);
            return c.MoveToFirst() ? c.GetString(0) : null;
        }

        // The database with the book read again, and the raw contacts written; null without a book.
        SQLiteDatabase Book()
        {
            var book = System.Environment.GetEnvironmentVariable(BookVariable);
            if (string.IsNullOrEmpty(book) || !File.Exists(book))
                return null;
            if (_Db == null)
            {
                _Db = SQLiteDatabase.OpenDatabase(":memory:", null, DatabaseOpenFlags.CreateIfNecessary);
                _Db.RawQuery("CREATE TABLE data (_id INTEGER PRIMARY KEY, contact_id INTEGER, raw_contact_id INTEGER, display_name TEXT, mimetype TEXT, "
                    + "data1 TEXT, data2 INTEGER, data3 TEXT, data11 TEXT, data12 TEXT, data15 BLOB, lookup TEXT, photo_uri TEXT, data_version INTEGER, "
                    + "account_name TEXT, account_type TEXT, sourceid TEXT, starred INTEGER DEFAULT 0, times_contacted INTEGER DEFAULT 0, last_time_contacted INTEGER DEFAULT 0)", null);
                _Db.RawQuery("CREATE TABLE raw_contacts (_id INTEGER PRIMARY KEY, account_name TEXT, account_type TEXT, sourceid TEXT)", null);
            }
            _Db.RawQuery("DELETE FROM data WHERE raw_contact_id <= " + FirstWritten, null);
            var contact = 0;
            foreach (var line in File.ReadAllLines(book))
            {
                var parts = line.Split(',').Select(p => p.Trim()).Where(p => p.Length > 0).ToArray();
                if (parts.Length == 0)
                    continue;
                contact++;
                for (var i = 0; i < parts.Length; i++)
                {
                    var type = i == 0 ? ContactsContract.CommonDataKinds.StructuredName.ContentItemType
                        : parts[i].Contains("@") ? ContactsContract.CommonDataKinds.Email.ContentItemType : ContactsContract.CommonDataKinds.Phone.ContentItemType;
                    _Db.RawQuery("INSERT INTO data (contact_id, raw_contact_id, display_name, mimetype, data1, lookup, data_version) VALUES (?, ?, ?, ?, ?, ?, 1)",
                        new[] { contact.ToString(), contact.ToString(), parts[0], type, parts[i], "contact-" + contact });
                }
            }
            return _Db;
        }
    }
}
