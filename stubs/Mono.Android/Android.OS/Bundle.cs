// Stand-in for Android.OS.Bundle: a map of extras keyed by string.
using System.Collections.Generic;

namespace Android.OS
{
    public class Bundle : Java.Lang.Object
    {
        readonly Dictionary<string, object> _Values = new Dictionary<string, object>();

        public Bundle() { }

        public bool ContainsKey(string key) => _Values.ContainsKey(key);

        public ICollection<string> KeySet() => _Values.Keys;

        public void Remove(string key) => _Values.Remove(key);
    }
}
