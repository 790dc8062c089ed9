// Stand-in for Android.Provider.ContactsContract: the names (authority, URIs, columns, item types)
// of the device's contacts provider, with Android's values. That provider (ContactsProvider)
// answers from the address book a setting names, else with no cursor.
using Android.Content;

namespace Android.Provider
{
    public sealed class ContactsContract
    {
        ContactsContract() { }

        public const string Authority = "com.android.contacts";
        public const string CallerIsSyncadapter = "caller_is_syncadapter";
        public static readonly Android.Net.Uri AuthorityUri = Android.Net.Uri.Parse("content://" + Authority);

        public static class ContactsColumns
        {
            public const string Id = "_id";
        }

        public sealed class Contacts
        {
            Contacts() { }

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.WithAppendedPath(AuthorityUri, "contacts");
            public static readonly Android.Net.Uri ContentLookupUri = Android.Net.Uri.WithAppendedPath(ContentUri, "lookup");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string DisplayName = "display_name";
                public const string LookupKey = "lookup";
            }

            // The contact's URI for a lookup URI ("…/lookup/<key>/<id>"), or null when the provider
            // has no such contact.
            public static Android.Net.Uri LookupContact(ContentResolver resolver, Android.Net.Uri lookupUri)
            {
                // A null resolver gives null here, where Android would throw a
                // NullPointerException.
                using (var c = resolver?.Query(lookupUri, new[] { InterfaceConsts.Id }, null, null, null))
                {
                    if (c == null || !c.MoveToFirst())
                        return null;
                    return Android.Net.Uri.WithAppendedPath(ContentUri, c.GetLong(0).ToString());
                }
            }
        }

        public sealed class RawContacts
        {
            RawContacts() { }

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.WithAppendedPath(AuthorityUri, "raw_contacts");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string AccountName = "account_name";
                public const string AccountType = "account_type";
                public const string SourceId = "sourceid";
            }
        }

        public sealed class Data
        {
            Data() { }

            public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.WithAppendedPath(AuthorityUri, "data");

            public static class InterfaceConsts
            {
                public const string Id = "_id";
                public const string ContactId = "contact_id";
                public const string RawContactId = "raw_contact_id";
                public const string Mimetype = "mimetype";
                public const string Data1 = "data1";
                public const string Data2 = "data2";
                public const string Data3 = "data3";
                public const string Data11 = "data11";
                public const string Data12 = "data12";
                public const string Data15 = "data15";
            }
        }

        public sealed class CommonDataKinds
        {
            CommonDataKinds() { }

            public static class CommonColumns
            {
                public const string Id = "_id";
                public const string ContactId = "contact_id";
                public const string RawContactId = "raw_contact_id";
                public const string LookupKey = "lookup";
                public const string Mimetype = "mimetype";
                public const string Data1 = "data1";
                public const string DataVersion = "data_version";
            }

            public sealed class Phone
            {
                Phone() { }
                public const string ContentItemType = "vnd.android.cursor.item/phone_v2";
                public static readonly Android.Net.Uri ContentUri = Android.Net.Uri.WithAppendedPath(Data.ContentUri, "phones");
            }

            public sealed class Email
            {
                Email() { }
                public const string ContentItemType = "vnd.android.cursor.item/email_v2";
            }

            public sealed class StructuredName
            {
                StructuredName() { }
                public const string ContentItemType = "vnd.android.cursor.item/name";
                public const string DisplayName = "data1";
            }

            public sealed class Photo
            {
                Photo() { }
                public const string ContentItemType = "vnd.android.cursor.item/photo";
            }
        }
    }
}
