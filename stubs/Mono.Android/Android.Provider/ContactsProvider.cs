// Stand-in for the device's contacts provider (authority com.android.contacts): the address book of
// the file the setting APP_CONTACTS names, one contact a line: the name, then its phone numbers and
// email addresses, all separated by commas. Its data rows (a name row, then a row for each number
// or address, with ContactsContract's columns) and the contacts and raw contacts made of them are
// queried in SQL, so a query's selection and order work as on Android. Without the setting there is
// no book to read: a query gives no cursor, as when contacts can't be read. Nothing is written to it.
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

        const string Contacts = "(SELECT contact_id AS _id, display_name, lookup, photo_uri FROM data GROUP BY contact_id)";

        public override bool OnCreate() => true;

        public override ICursor Query(Android.Net.Uri uri, string[] projection, string selection, string[] selectionArgs, string sortOrder)
        {
            var book = System.Environment.GetEnvironmentVariable(BookVariable);
            if (string.IsNullOrEmpty(book) || !File.Exists(book))
                return null;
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
                table = "(SELECT contact_id AS _id, contact_id, display_name, account_name, account_type, NULL AS sourceid FROM data GROUP BY contact_id)";
            else
                return null;
            using (var db = SQLiteDatabase.OpenDatabase(":memory:", null, DatabaseOpenFlags.CreateIfNecessary))
            {
                db.RawQuery("CREATE TABLE data (_id INTEGER PRIMARY KEY, contact_id INTEGER, raw_contact_id INTEGER, display_name TEXT, mimetype TEXT, "
                    + "data1 TEXT, data2 INTEGER, data3 TEXT, lookup TEXT, photo_uri TEXT, data_version INTEGER, account_name TEXT, account_type TEXT)", null);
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
                        db.RawQuery("INSERT INTO data (contact_id, raw_contact_id, display_name, mimetype, data1, lookup, data_version) VALUES (?, ?, ?, ?, ?, ?, 1)",
                            new[] { contact.ToString(), contact.ToString(), parts[0], type, parts[i], "contact-" + contact });
                    }
                }
                return db.Query(table, projection, selection, selectionArgs, null, null, sortOrder);
            }
        }

        public override string GetType(Android.Net.Uri uri) => null;

        public override Android.Net.Uri Insert(Android.Net.Uri uri, ContentValues values) => null;

        public override int Delete(Android.Net.Uri uri, string selection, string[] selectionArgs) => 0;

        public override int Update(Android.Net.Uri uri, ContentValues values, string selection, string[] selectionArgs) => 0;
    }
}
