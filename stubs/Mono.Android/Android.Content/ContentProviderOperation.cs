// Stand-in for Android.Content.ContentProviderOperation and ContentProviderResult: one insert,
// update or delete of a batch (ContentResolver.ApplyBatch), with back references to the results
// of earlier operations of the batch.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    public class ContentProviderOperation : Java.Lang.Object
    {
        internal enum Kind { Insert, Update, Delete }

        internal Kind Type;
        internal Android.Net.Uri Uri;
        internal ContentValues Values;
        internal readonly Dictionary<string, int> BackReferences = new Dictionary<string, int>();
        internal string Selection;
        internal string[] SelectionArgs;

        ContentProviderOperation() { }

        public static Builder NewInsert(Android.Net.Uri uri) => new Builder(Kind.Insert, uri);

        public static Builder NewUpdate(Android.Net.Uri uri) => new Builder(Kind.Update, uri);

        public static Builder NewDelete(Android.Net.Uri uri) => new Builder(Kind.Delete, uri);

        internal ContentProviderResult Apply(ContentProvider provider, ContentProviderResult[] backRefs, int count)
        {
            var values = Values == null ? null : new ContentValues(Values);
            foreach (var kv in BackReferences)
            {
                var r = kv.Value < count ? backRefs[kv.Value] : null;
                // A back reference to index 3 while only 2 results exist gives 0 here, where
                // Android throws ArrayIndexOutOfBoundsException; a URI result whose last segment
                // is not a number also gives 0 here, where Android's id parse throws.
                var id = r?.Uri != null && long.TryParse(r.Uri.LastPathSegment, out var n) ? n : (r?.Count == null ? 0L : r.Count.LongValue());
                (values ?? (values = new ContentValues())).Put(kv.Key, id);
            }
            switch (Type)
            {
                case Kind.Insert: return new ContentProviderResult(provider?.Insert(Uri, values));
                case Kind.Update: return new ContentProviderResult(provider?.Update(Uri, values, Selection, SelectionArgs) ?? 0);
                default: return new ContentProviderResult(provider?.Delete(Uri, Selection, SelectionArgs) ?? 0);
            }
        }

        public class Builder : Java.Lang.Object
        {
            readonly ContentProviderOperation _Op = new ContentProviderOperation();

            internal Builder(Kind kind, Android.Net.Uri uri)
            {
                _Op.Type = kind;
                _Op.Uri = uri;
            }

            ContentValues Values => _Op.Values ?? (_Op.Values = new ContentValues());

            public Builder WithValue(string key, Java.Lang.Object value)
            {
                Values.PutObject(key, value is Java.Lang.String s ? s.ToString() : (object)value);
                return this;
            }

            public Builder WithValue(string key, string value) { Values.Put(key, value); return this; }
            public Builder WithValue(string key, byte[] value) { Values.Put(key, value); return this; }
            public Builder WithValue(string key, long value) { Values.Put(key, value); return this; }
            public Builder WithValue(string key, int value) { Values.Put(key, value); return this; }

            public Builder WithValues(ContentValues values)
            {
                if (values != null)
                    foreach (var k in values.KeySet())
                        Values.PutObject(k, values.GetRaw(k));
                return this;
            }

            public Builder WithValueBackReference(string key, int previousResult)
            {
                _Op.BackReferences[key] = previousResult;
                return this;
            }

            public Builder WithSelection(string selection, string[] selectionArgs)
            {
                _Op.Selection = selection;
                _Op.SelectionArgs = selectionArgs;
                return this;
            }

            /// <summary>
            /// The flag is ignored in this stub; Android lets the provider yield its transaction
            /// after this operation.
            /// </summary>
            public Builder WithYieldAllowed(bool yieldAllowed) => this;

            /// <summary>
            /// Each Build returns the same operation, so builder calls made after it still change
            /// that operation; Android makes a new operation from the builder on each Build.
            /// </summary>
            public ContentProviderOperation Build() => _Op;
        }
    }

    public class ContentProviderResult : Java.Lang.Object
    {
        public ContentProviderResult(Android.Net.Uri uri) { Uri = uri; }

        public ContentProviderResult(int count) { Count = new Java.Lang.Integer(count); }

        public Android.Net.Uri Uri { get; }

        public Java.Lang.Integer Count { get; }
    }

    public class OperationApplicationException : Java.Lang.Exception
    {
        public OperationApplicationException(string message) : base(message) { }
    }
}
