// Part of the stand-in for Android's shared preferences: one preferences set a name, kept in
// "<app data>/shared_prefs/<name>.xml" in Android's own file form (<map> of typed entries), read on
// first use and written back on Commit/Apply.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Android.App;

namespace Android.Content
{
    sealed class SharedPreferences : Java.Lang.Object, ISharedPreferences
    {
        static readonly Dictionary<string, SharedPreferences> Open_ = new Dictionary<string, SharedPreferences>();

        readonly object _Gate = new object();
        readonly string _Path;
        readonly Dictionary<string, object> _Values = new Dictionary<string, object>();
        readonly List<ISharedPreferencesOnSharedPreferenceChangeListener> _Listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>();

        public static SharedPreferences Open(string name)
        {
            var path = Path.Combine(AndroidHost.Folder(Path.Combine(AndroidHost.AppDataDir, "shared_prefs")), (name ?? "null") + ".xml");
            lock (Open_)
            {
                if (!Open_.TryGetValue(path, out var p))
                    Open_[path] = p = new SharedPreferences(path);
                return p;
            }
        }

        SharedPreferences(string path)
        {
            _Path = path;
            if (!File.Exists(path))
                return;
            try
            {
                foreach (var e in XDocument.Load(path).Root.Elements())
                {
                    var key = (string)e.Attribute("name");
                    if (key == null)
                        continue;
                    var v = (string)e.Attribute("value");
                    switch (e.Name.LocalName)
                    {
                        case "string": _Values[key] = e.Value; break;
                        case "boolean": _Values[key] = v == "true"; break;
                        case "int": _Values[key] = int.Parse(v, CultureInfo.InvariantCulture); break;
                        case "long": _Values[key] = long.Parse(v, CultureInfo.InvariantCulture); break;
                        case "float": _Values[key] = float.Parse(v, CultureInfo.InvariantCulture); break;
                        case "set": _Values[key] = e.Elements("string").Select(x => x.Value).ToList(); break;
                    }
                }
            }
            catch (Exception ex) when (ex is System.Xml.XmlException || ex is FormatException || ex is IOException)
            {
                Android.Util.Log.Warn("SharedPreferences", "cannot read " + path + ": " + ex.Message);
            }
        }

        void Save()
        {
            XElement map;
            lock (_Gate)
                map = new XElement("map", _Values.Select(kv => Entry(kv.Key, kv.Value)));
            var tmp = _Path + ".tmp";
            new XDocument(map).Save(tmp);
            File.Move(tmp, _Path, true);
        }

        static XElement Entry(string key, object v)
        {
            switch (v)
            {
                case string s: return new XElement("string", new XAttribute("name", key), s);
                case bool b: return new XElement("boolean", new XAttribute("name", key), new XAttribute("value", b ? "true" : "false"));
                case int i: return new XElement("int", new XAttribute("name", key), new XAttribute("value", i.ToString(CultureInfo.InvariantCulture)));
                case long l: return new XElement("long", new XAttribute("name", key), new XAttribute("value", l.ToString(CultureInfo.InvariantCulture)));
                case float f: return new XElement("float", new XAttribute("name", key), new XAttribute("value", f.ToString("R", CultureInfo.InvariantCulture)));
                case ICollection<string> set: return new XElement("set", new XAttribute("name", key), set.Select(x => new XElement("string", x)));
                default: return new XElement("string", new XAttribute("name", key), v?.ToString());
            }
        }

        /// <summary>
        /// A value stored under another type gives defValue here, while Android's getters throw
        /// ClassCastException in that case.
        /// </summary>
        T Read<T>(string key, T defValue)
        {
            lock (_Gate)
                return key != null && _Values.TryGetValue(key, out var v) && v is T t ? t : defValue;
        }

        public IDictionary<string, object> All
        {
            get { lock (_Gate) return new Dictionary<string, object>(_Values); }
        }

        public bool Contains(string key)
        {
            lock (_Gate) return key != null && _Values.ContainsKey(key);
        }

        public bool GetBoolean(string key, bool defValue) => Read(key, defValue);
        public float GetFloat(string key, float defValue) => Read(key, defValue);
        public int GetInt(string key, int defValue) => Read(key, defValue);
        public long GetLong(string key, long defValue) => Read(key, defValue);
        public string GetString(string key, string defValue) => Read(key, defValue);
        /// <summary>
        /// This returns a copy, whereas Android hands back the stored set itself.
        /// </summary>
        public ICollection<string> GetStringSet(string key, ICollection<string> defValues)
        {
            var set = Read<ICollection<string>>(key, null);
            return set == null ? defValues : new List<string>(set);
        }

        public ISharedPreferencesEditor Edit() => new Editor(this);

        /// <summary>
        /// Listeners are held by strong reference here, while Android keeps them weakly, so a
        /// listener never unregistered stays alive as long as these preferences.
        /// </summary>
        public void RegisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (_Gate)
                if (listener != null && !_Listeners.Contains(listener))
                    _Listeners.Add(listener);
        }

        public void UnregisterOnSharedPreferenceChangeListener(ISharedPreferencesOnSharedPreferenceChangeListener listener)
        {
            lock (_Gate)
                _Listeners.Remove(listener);
        }

        sealed class Editor : Java.Lang.Object, ISharedPreferencesEditor
        {
            readonly SharedPreferences _Owner;
            readonly Dictionary<string, object> _Changes = new Dictionary<string, object>();
            readonly HashSet<string> _Removed = new HashSet<string>();
            bool _Clear;

            public Editor(SharedPreferences owner) { _Owner = owner; }

            ISharedPreferencesEditor Put(string key, object value)
            {
                if (key != null)
                {
                    if (value == null)
                        _Removed.Add(key);
                    else
                        _Changes[key] = value;
                }
                return this;
            }

            public ISharedPreferencesEditor PutBoolean(string key, bool value) => Put(key, value);
            public ISharedPreferencesEditor PutFloat(string key, float value) => Put(key, value);
            public ISharedPreferencesEditor PutInt(string key, int value) => Put(key, value);
            public ISharedPreferencesEditor PutLong(string key, long value) => Put(key, value);
            public ISharedPreferencesEditor PutString(string key, string value) => Put(key, value);
            public ISharedPreferencesEditor PutStringSet(string key, ICollection<string> values) => Put(key, values == null ? null : new List<string>(values));

            public ISharedPreferencesEditor Remove(string key)
            {
                if (key != null)
                    _Removed.Add(key);
                return this;
            }

            public ISharedPreferencesEditor Clear()
            {
                _Clear = true;
                return this;
            }

            public bool Commit()
            {
                var changed = new List<string>();
                List<ISharedPreferencesOnSharedPreferenceChangeListener> listeners;
                lock (_Owner._Gate)
                {
                    if (_Clear)
                        _Owner._Values.Clear();
                    foreach (var key in _Removed)
                        if (_Owner._Values.Remove(key))
                            changed.Add(key);
                    // Every put key is reported as changed, even when its new value equals the old
                    // one; Android skips such keys and sends no notice for them.
                    foreach (var kv in _Changes)
                    {
                        _Owner._Values[kv.Key] = kv.Value;
                        changed.Add(kv.Key);
                    }
                    _Changes.Clear();
                    _Removed.Clear();
                    _Clear = false;
                    listeners = new List<ISharedPreferencesOnSharedPreferenceChangeListener>(_Owner._Listeners);
                }
                try
                {
                    _Owner.Save();
                }
                catch (IOException ex)
                {
                    Android.Util.Log.Warn("SharedPreferences", "cannot write " + _Owner._Path + ": " + ex.Message);
                    return false;
                }
                foreach (var l in listeners)
                    foreach (var key in changed)
                        l.OnSharedPreferenceChanged(_Owner, key);
                return true;
            }

            /// <summary>
            /// This writes the file and calls the listeners before returning, on the calling
            /// thread; Android's Apply returns at once and writes in the background.
            /// </summary>
            public void Apply() => Commit();
        }
    }
}
