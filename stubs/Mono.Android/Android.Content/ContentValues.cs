// Stand-in for Android.Content.ContentValues: column values of a row to insert or update.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Content
{
    public sealed class ContentValues : Java.Lang.Object
    {
        readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

        public ContentValues() { }

        public ContentValues(int size) { }

        public ContentValues(ContentValues from)
        {
            if (from != null)
                foreach (var kv in from._Values)
                    _Values[kv.Key] = kv.Value;
        }

        public int Size() => _Values.Count;

        public bool ContainsKey(string key) => _Values.ContainsKey(key);

        public ICollection<string> KeySet() => _Values.Keys;

        public void Remove(string key) => _Values.Remove(key);

        public void Clear() => _Values.Clear();

        public void PutNull(string key) => _Values[key] = null;
        public void Put(string key, string value) => _Values[key] = value;
        public void Put(string key, int value) => _Values[key] = value;
        public void Put(string key, long value) => _Values[key] = value;
        public void Put(string key, bool value) => _Values[key] = value;
        public void Put(string key, double value) => _Values[key] = value;
        public void Put(string key, float value) => _Values[key] = value;
        public void Put(string key, byte[] value) => _Values[key] = value;

        internal void PutObject(string key, object value) => _Values[key] = value;

        internal object GetRaw(string key) => _Values.TryGetValue(key, out var v) ? v : null;

        public string GetAsString(string key) => _Values.TryGetValue(key, out var v) ? v?.ToString() : null;
        /// <summary>
        /// A string that is not a number throws FormatException here, while Android gives null; a
        /// double is rounded and an overflowing long throws, while Android truncates both;
        /// GetAsLong acts the same way.
        /// </summary>
        public Java.Lang.Integer GetAsInteger(string key) => _Values.TryGetValue(key, out var v) && v != null ? new Java.Lang.Integer(Convert.ToInt32(v)) : null;
        public Java.Lang.Long GetAsLong(string key) => _Values.TryGetValue(key, out var v) && v != null ? new Java.Lang.Long(Convert.ToInt64(v)) : null;
        public Java.Lang.Boolean GetAsBoolean(string key) => _Values.TryGetValue(key, out var v) && v != null ? new Java.Lang.Boolean(Convert.ToBoolean(v)) : null;
        public byte[] GetAsByteArray(string key) => _Values.TryGetValue(key, out var v) ? v as byte[] : null;

        public IDictionary<string, object> ValueSet() => new Dictionary<string, object>(_Values);
    }
}
