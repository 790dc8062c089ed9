// Stand-in for Android.OS.Bundle: a map of extras keyed by string, with Android's typed getters
// (a missing key or a value of another type gives the default).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.OS
{
    /// <summary>
    /// Extras live in an in-memory dictionary and are never parcelled. A typed getter gives its
    /// default for a missing key or a value of another type, as Android does, so a value stored
    /// with PutInt reads as 0 from GetLong.
    /// </summary>
    public class Bundle : Java.Lang.Object, IParcelable
    {
        readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

        public Bundle() { }

        public Bundle(Bundle b)
        {
            PutAll(b);
        }

        public Bundle(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        /// <summary>
        /// Empty is an ordinary Bundle here that Put calls will change, where Android's
        /// Bundle.EMPTY cannot be written to.
        /// </summary>
        public static readonly Bundle Empty = new Bundle();

        public int Size() => _Values.Count;

        public bool IsEmpty => _Values.Count == 0;

        public bool ContainsKey(string key) => key != null && _Values.ContainsKey(key);

        public ICollection<string> KeySet() => _Values.Keys;

        public void Remove(string key)
        {
            if (key != null)
                _Values.Remove(key);
        }

        public void Clear() => _Values.Clear();

        public void PutAll(Bundle bundle)
        {
            if (bundle == null)
                return;
            foreach (var kv in bundle._Values)
                _Values[kv.Key] = kv.Value;
        }

        /// <summary>
        /// A null key is dropped here and ContainsKey(null) is false, where Android's Bundle stores
        /// and finds a null key like any other.
        /// </summary>
        internal void Put(string key, object value)
        {
            if (key != null)
                _Values[key] = value;
        }

        T Read<T>(string key, T defaultValue)
        {
            if (key != null && _Values.TryGetValue(key, out var v) && v is T t)
                return t;
            return defaultValue;
        }

        public Java.Lang.Object Get(string key) => Wrap(key != null && _Values.TryGetValue(key, out var v) ? v : null);

        internal object GetRaw(string key) => key != null && _Values.TryGetValue(key, out var v) ? v : null;

        /// <summary>
        /// A value whose type is not listed comes back from Get wrapped in a JavaObjectBox, not as
        /// the object that was stored.
        /// </summary>
        internal static Java.Lang.Object Wrap(object v)
        {
            switch (v)
            {
                case null: return null;
                case Java.Lang.Object o: return o;
                case string s: return s;
                case int i: return i;
                case long l: return l;
                case bool b: return b;
                case double d: return d;
                case float f: return f;
                default: return new JavaObjectBox(v);
            }
        }

        public void PutString(string key, string value) => Put(key, value);
        public void PutInt(string key, int value) => Put(key, value);
        public void PutLong(string key, long value) => Put(key, value);
        public void PutBoolean(string key, bool value) => Put(key, value);
        public void PutDouble(string key, double value) => Put(key, value);
        public void PutFloat(string key, float value) => Put(key, value);
        public void PutByteArray(string key, byte[] value) => Put(key, value);
        public void PutIntArray(string key, int[] value) => Put(key, value);
        public void PutLongArray(string key, long[] value) => Put(key, value);
        public void PutStringArray(string key, string[] value) => Put(key, value);
        public void PutStringArrayList(string key, IList<string> value) => Put(key, value);
        public void PutIntegerArrayList(string key, IList<Java.Lang.Integer> value) => Put(key, value);
        public void PutParcelable(string key, IParcelable value) => Put(key, value);
        public void PutParcelableArrayList(string key, IList<IParcelable> value) => Put(key, value);
        public void PutParcelableArray(string key, IParcelable[] value) => Put(key, value);
        public void PutSerializable(string key, Java.IO.ISerializable value) => Put(key, value);
        public void PutBundle(string key, Bundle value) => Put(key, value);
        public void PutCharSequence(string key, Java.Lang.ICharSequence value) => Put(key, value);

        public string GetString(string key) => Read<string>(key, null);
        public string GetString(string key, string defaultValue) => Read(key, defaultValue);
        public int GetInt(string key) => Read(key, 0);
        public int GetInt(string key, int defaultValue) => Read(key, defaultValue);
        public long GetLong(string key) => Read(key, 0L);
        public long GetLong(string key, long defaultValue) => Read(key, defaultValue);
        public bool GetBoolean(string key) => Read(key, false);
        public bool GetBoolean(string key, bool defaultValue) => Read(key, defaultValue);
        public double GetDouble(string key) => Read(key, 0d);
        public double GetDouble(string key, double defaultValue) => Read(key, defaultValue);
        public float GetFloat(string key) => Read(key, 0f);
        public float GetFloat(string key, float defaultValue) => Read(key, defaultValue);
        public byte[] GetByteArray(string key) => Read<byte[]>(key, null);
        public int[] GetIntArray(string key) => Read<int[]>(key, null);
        public long[] GetLongArray(string key) => Read<long[]>(key, null);
        public string[] GetStringArray(string key) => Read<string[]>(key, null);
        public IList<string> GetStringArrayList(string key) => Read<IList<string>>(key, null);
        public IList<Java.Lang.Integer> GetIntegerArrayList(string key) => Read<IList<Java.Lang.Integer>>(key, null);
        public Java.Lang.Object GetParcelable(string key) => Read<IParcelable>(key, null) as Java.Lang.Object;
        public IList<IParcelable> GetParcelableArrayList(string key) => Read<IList<IParcelable>>(key, null);
        public IParcelable[] GetParcelableArray(string key) => Read<IParcelable[]>(key, null);
        public Java.IO.ISerializable GetSerializable(string key) => Read<Java.IO.ISerializable>(key, null);
        public Bundle GetBundle(string key) => Read<Bundle>(key, null);
        // A text kept as a char sequence or a string (Xamarin's string form of getCharSequence).
        public string GetCharSequence(string key) => Read<object>(key, null) is object v && (v is string || v is Java.Lang.ICharSequence) ? v.ToString() : null;

        public override string ToString() => "Bundle[" + string.Join(", ", _Values.Keys) + "]";
    }

    // A .NET value kept in a bundle that has no Java box of its own.
    sealed class JavaObjectBox : Java.Lang.Object
    {
        public JavaObjectBox(object value) { Value = value; }
        public object Value { get; }
        public override string ToString() => Value?.ToString();
    }
}
