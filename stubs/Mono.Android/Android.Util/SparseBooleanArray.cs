// Stand-in for Android.Util.SparseBooleanArray: booleans by int key (false when absent).
using System.Collections.Generic;
using System.Linq;

namespace Android.Util
{
    public class SparseBooleanArray : Java.Lang.Object
    {
        readonly SortedDictionary<int, bool> _Values = new SortedDictionary<int, bool>();

        public SparseBooleanArray() { }

        /// <summary>
        /// The capacity is ignored; on Android it only sizes the storage.
        /// </summary>
        public SparseBooleanArray(int initialCapacity) { }

        public bool Get(int key) => Get(key, false);

        public bool Get(int key, bool valueIfKeyNotFound) => _Values.TryGetValue(key, out var v) ? v : valueIfKeyNotFound;

        public void Put(int key, bool value) => _Values[key] = value;

        public void Delete(int key) => _Values.Remove(key);

        public void Clear() => _Values.Clear();

        public int Size() => _Values.Count;

        public int KeyAt(int index) => _Values.Keys.ElementAt(index);

        public bool ValueAt(int index) => _Values.Values.ElementAt(index);
    }
}
