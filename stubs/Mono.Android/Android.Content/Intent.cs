// Stand-in for Android.Content.Intent: what to do (action, data, type, categories), whom to ask
// (component) and the extras, kept in a Bundle with Android's typed getters and defaults.
using System;
using System.Collections.Generic;
using System.Linq;
using Android.OS;
using Android.Runtime;

namespace Android.Content
{
    public class Intent : Java.Lang.Object, IParcelable
    {
        public const string ActionAirplaneModeChanged = "android.intent.action.AIRPLANE_MODE";
        public const string ActionBootCompleted = "android.intent.action.BOOT_COMPLETED";
        public const string ActionCall = "android.intent.action.CALL";
        public const string ActionDefault = "android.intent.action.VIEW";
        public const string ActionDial = "android.intent.action.DIAL";
        public const string ActionEdit = "android.intent.action.EDIT";
        public const string ActionGetContent = "android.intent.action.GET_CONTENT";
        public const string ActionMain = "android.intent.action.MAIN";
        public const string ActionMediaScannerScanFile = "android.intent.action.MEDIA_SCANNER_SCAN_FILE";
        public const string ActionPackageReplaced = "android.intent.action.PACKAGE_REPLACED";
        public const string ActionMyPackageReplaced = "android.intent.action.MY_PACKAGE_REPLACED";
        public const string ActionPick = "android.intent.action.PICK";
        public const string ActionSend = "android.intent.action.SEND";
        public const string ActionSendMultiple = "android.intent.action.SEND_MULTIPLE";
        public const string ActionSendto = "android.intent.action.SENDTO";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryBrowsable = "android.intent.category.BROWSABLE";
        public const string CategoryDefault = "android.intent.category.DEFAULT";
        public const string CategoryHome = "android.intent.category.HOME";
        public const string CategoryLauncher = "android.intent.category.LAUNCHER";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraAllowMultiple = "android.intent.extra.ALLOW_MULTIPLE";
        public const string ExtraEmail = "android.intent.extra.EMAIL";
        public const string ExtraInitialIntents = "android.intent.extra.INITIAL_INTENTS";
        public const string ExtraLocalOnly = "android.intent.extra.LOCAL_ONLY";
        public const string ExtraShortcutIconResource = "android.intent.extra.shortcut.ICON_RESOURCE";
        public const string ExtraShortcutIntent = "android.intent.extra.shortcut.INTENT";
        public const string ExtraShortcutName = "android.intent.extra.shortcut.NAME";
        public const string ExtraStream = "android.intent.extra.STREAM";
        public const string ExtraSubject = "android.intent.extra.SUBJECT";
        public const string ExtraText = "android.intent.extra.TEXT";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        Bundle _Extras;
        readonly List<string> _Categories = new List<string>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public Intent(string action, Android.Net.Uri uri) { Action = action; Data = uri; }

        public Intent(Context packageContext, Type type)
        {
            SetClass(packageContext, type);
        }

        public Intent(Context packageContext, Java.Lang.Class cls) : this(packageContext, cls?.Type) { }

        public Intent(string action, Android.Net.Uri uri, Context packageContext, Type type) : this(packageContext, type)
        {
            Action = action;
            Data = uri;
        }

        public Intent(Intent o)
        {
            if (o == null)
                return;
            Action = o.Action;
            Data = o.Data;
            Type = o.Type;
            Package = o.Package;
            Component = o.Component;
            ComponentType = o.ComponentType;
            Flags = o.Flags;
            _Categories.AddRange(o._Categories);
            if (o._Extras != null)
                _Extras = new Bundle(o._Extras);
            ClipData = o.ClipData;
        }

        public Intent(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public string Action { get; set; }

        public Android.Net.Uri Data { get; set; }

        public string DataString => Data?.ToString();

        public string Type { get; set; }

        public string Package { get; set; }

        public ComponentName Component { get; set; }

        // The .NET type of the component (when the intent was made from one): what a runner creates.
        public Type ComponentType { get; set; }

        public ActivityFlags Flags { get; set; }

        // Null when the intent has no category, as on Android.
        public ICollection<string> Categories => _Categories.Count == 0 ? null : _Categories;

        public Bundle Extras => _Extras == null ? null : new Bundle(_Extras);

        Bundle Own => _Extras ?? (_Extras = new Bundle());

        public Intent SetAction(string action) { Action = action; return this; }

        public Intent SetData(Android.Net.Uri data) { Data = data; Type = null; return this; }

        public Intent SetType(string type) { Type = type; Data = null; return this; }

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        public Intent SetPackage(string packageName) { Package = packageName; return this; }

        public Intent SetComponent(ComponentName component) { Component = component; ComponentType = null; return this; }

        public Intent SetClass(Context packageContext, Type type)
        {
            ComponentType = type;
            Component = type == null ? null : new ComponentName(packageContext?.PackageName ?? Android.App.AndroidHost.PackageName, type.FullName);
            return this;
        }

        public Intent SetClass(Context packageContext, Java.Lang.Class cls) => SetClass(packageContext, cls?.Type);

        public Intent SetClassName(Context packageContext, string className) => SetClassName(packageContext?.PackageName, className);

        public Intent SetClassName(string packageName, string className)
        {
            Component = new ComponentName(packageName, className);
            ComponentType = null;
            return this;
        }

        public Intent SetFlags(ActivityFlags flags) { Flags = flags; return this; }

        public Intent AddFlags(ActivityFlags flags) { Flags |= flags; return this; }

        public Intent AddCategory(string category)
        {
            if (!_Categories.Contains(category))
                _Categories.Add(category);
            return this;
        }

        public void RemoveCategory(string category) => _Categories.Remove(category);

        public bool HasCategory(string category) => _Categories.Contains(category);

        public bool HasExtra(string name) => _Extras != null && _Extras.ContainsKey(name);

        public void RemoveExtra(string name) => _Extras?.Remove(name);

        public Intent PutExtras(Bundle extras) { Own.PutAll(extras); return this; }

        public Intent PutExtras(Intent src) { Own.PutAll(src?._Extras); return this; }

        public Intent ReplaceExtras(Bundle extras) { _Extras = extras == null ? null : new Bundle(extras); return this; }

        Intent Put(string name, object value) { Own.Put(name, value); return this; }

        public Intent PutExtra(string name, string value) => Put(name, value);
        public Intent PutExtra(string name, bool value) => Put(name, value);
        public Intent PutExtra(string name, int value) => Put(name, value);
        public Intent PutExtra(string name, long value) => Put(name, value);
        public Intent PutExtra(string name, double value) => Put(name, value);
        public Intent PutExtra(string name, float value) => Put(name, value);
        public Intent PutExtra(string name, byte[] value) => Put(name, value);
        public Intent PutExtra(string name, int[] value) => Put(name, value);
        public Intent PutExtra(string name, long[] value) => Put(name, value);
        public Intent PutExtra(string name, string[] value) => Put(name, value);
        public Intent PutExtra(string name, Bundle value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable value) => Put(name, value);
        public Intent PutExtra(string name, IParcelable[] value) => Put(name, value);
        public Intent PutExtra(string name, Java.IO.ISerializable value) => Put(name, value);
        public Intent PutExtra(string name, Java.Lang.ICharSequence value) => Put(name, value);
        public Intent PutStringArrayListExtra(string name, IList<string> value) => Put(name, value);
        public Intent PutIntegerArrayListExtra(string name, IList<Java.Lang.Integer> value) => Put(name, value);
        public Intent PutParcelableArrayListExtra(string name, IList<IParcelable> value) => Put(name, value);

        public string GetStringExtra(string name) => _Extras?.GetString(name);
        public bool GetBooleanExtra(string name, bool defaultValue) => _Extras == null ? defaultValue : _Extras.GetBoolean(name, defaultValue);
        public int GetIntExtra(string name, int defaultValue) => _Extras == null ? defaultValue : _Extras.GetInt(name, defaultValue);
        public long GetLongExtra(string name, long defaultValue) => _Extras == null ? defaultValue : _Extras.GetLong(name, defaultValue);
        public double GetDoubleExtra(string name, double defaultValue) => _Extras == null ? defaultValue : _Extras.GetDouble(name, defaultValue);
        public float GetFloatExtra(string name, float defaultValue) => _Extras == null ? defaultValue : _Extras.GetFloat(name, defaultValue);
        public byte[] GetByteArrayExtra(string name) => _Extras?.GetByteArray(name);
        public int[] GetIntArrayExtra(string name) => _Extras?.GetIntArray(name);
        public long[] GetLongArrayExtra(string name) => _Extras?.GetLongArray(name);
        public string[] GetStringArrayExtra(string name) => _Extras?.GetStringArray(name);
        public Bundle GetBundleExtra(string name) => _Extras?.GetBundle(name);
        public Java.Lang.Object GetParcelableExtra(string name) => _Extras?.GetParcelable(name);
        public Java.IO.ISerializable GetSerializableExtra(string name) => _Extras?.GetSerializable(name);
        public string GetCharSequenceExtra(string name) => _Extras?.GetCharSequence(name);
        public IList<string> GetStringArrayListExtra(string name) => _Extras?.GetStringArrayList(name);
        public IList<Java.Lang.Integer> GetIntegerArrayListExtra(string name) => _Extras?.GetIntegerArrayList(name);
        // The list as .NET values (a Java box becomes its value), as Xamarin.Android hands it over.
        public System.Collections.IList GetParcelableArrayListExtra(string name)
        {
            var list = _Extras?.GetRaw(name) as System.Collections.IEnumerable;
            if (list == null)
                return null;
            var values = new System.Collections.ArrayList();
            foreach (var item in list)
                values.Add(item is Java.Lang.Integer i ? i.IntValue() : item is Java.Lang.Long l ? l.LongValue() : item is Java.Lang.Number n ? n.DoubleValue() : item is Java.Lang.String js ? js.ToString() : item);
            return values;
        }
        public IParcelable[] GetParcelableArrayExtra(string name) => _Extras?.GetParcelableArray(name);

        public ClipData ClipData { get; set; }

        // What Android does to an intent on its way to an activity: a share's text and streams
        // (EXTRA_TEXT, EXTRA_STREAM) become its ClipData too, unless it has one.
        internal void MigrateExtraStreamToClipData()
        {
            if (ClipData != null)
                return;
            // Unlike Android, this stub never adds GrantReadUriPermission when it finds a stream.
            if (Action == ActionSend)
            {
                var stream = GetParcelableExtra(ExtraStream) as Android.Net.Uri;
                var text = GetCharSequenceExtra(ExtraText);
                if (stream != null || text != null)
                    ClipData = new ClipData(null, new[] { Type }, new ClipData.Item(text, stream));
            }
            else if (Action == ActionSendMultiple)
            {
                var streams = GetParcelableArrayListExtra(ExtraStream);
                var texts = GetStringArrayListExtra(ExtraText);
                // When the stream and text counts differ, this stub pads the shorter list with
                // nulls, where Android leaves the intent unchanged.
                var count = Math.Max(streams?.Count ?? 0, texts?.Count ?? 0);
                for (var i = 0; i < count; i++)
                {
                    var item = new ClipData.Item(texts != null && i < texts.Count ? texts[i] : null, streams != null && i < streams.Count ? streams[i] as Android.Net.Uri : null);
                    if (ClipData == null)
                        ClipData = new ClipData(null, new[] { Type }, item);
                    else
                        ClipData.AddItem(item);
                }
            }
        }

        /// <summary>
        /// The loader is ignored in this stub, where Android hands it to the extras bundle for
        /// unparcelling.
        /// </summary>
        public void SetExtrasClassLoader(Java.Lang.ClassLoader loader) { }

        // An intent written as a URI: "intent:…#Intent;…;end" (Android's form) or any other URI,
        // which becomes a view intent for it.
        public static Intent ParseUri(string uri, IntentUriType flags)
        {
            if (uri == null)
                throw new Java.Net.URISyntaxException(uri, "null");
            // The flags argument is never read in this stub, and only URIs that begin with intent:
            // are parsed, where Android also follows the scheme flags and parses a #Intent; suffix
            // on other URIs.
            var hash = uri.IndexOf("#Intent;", StringComparison.Ordinal);
            if (!uri.StartsWith("intent:", StringComparison.Ordinal) || hash < 0)
                return new Intent(ActionView, Android.Net.Uri.Parse(uri));
            var data = uri.Substring("intent:".Length, hash - "intent:".Length);
            var intent = new Intent(ActionView);
            if (data.Length > 0)
                intent.Data = Android.Net.Uri.Parse(data);
            foreach (var part in uri.Substring(hash + "#Intent;".Length).Split(';'))
            {
                if (part == "end")
                    break;
                var eq = part.IndexOf('=');
                if (eq < 0)
                    continue;
                var key = part.Substring(0, eq);
                var value = Android.Net.Uri.Decode(part.Substring(eq + 1));
                switch (key)
                {
                    case "action": intent.Action = value; break;
                    case "category": intent.AddCategory(value); break;
                    case "type": intent.Type = value; break;
                    case "package": intent.Package = value; break;
                    case "component":
                        var slash = value.IndexOf('/');
                        var pkg = slash < 0 ? value : value.Substring(0, slash);
                        var cls = slash < 0 ? "" : value.Substring(slash + 1);
                        intent.SetClassName(pkg, cls.StartsWith(".") ? pkg + cls : cls);
                        break;
                    case "scheme": intent.Data = Android.Net.Uri.Parse(value + ":" + data); break;
                    // This stub reads only decimal or a lowercase 0x prefix, where Android uses
                    // Integer.decode, which also takes 0X, # and a sign.
                    case "launchFlags": intent.Flags = (ActivityFlags)Convert.ToInt32(value, value.StartsWith("0x") ? 16 : 10); break;
                    default:
                        // This stub keeps only S., B., i. and l. extras and drops any others,
                        // where Android also reads b., c., d., f. and s. extras.
                        if (key.Length > 2 && key[1] == '.')
                        {
                            var name = key.Substring(2);
                            switch (key[0])
                            {
                                case 'S': intent.PutExtra(name, value); break;
                                case 'B': intent.PutExtra(name, value == "true"); break;
                                case 'i': intent.PutExtra(name, int.Parse(value, System.Globalization.CultureInfo.InvariantCulture)); break;
                                case 'l': intent.PutExtra(name, long.Parse(value, System.Globalization.CultureInfo.InvariantCulture)); break;
                            }
                        }
                        break;
                }
            }
            return intent;
        }

        // A resource (package and name) an app shortcut takes its icon from.
        public class ShortcutIconResource : Java.Lang.Object, IParcelable
        {
            public string PackageName { get; set; }

            public string ResourceName { get; set; }

            public static ShortcutIconResource FromContext(Context context, int resourceId) => new ShortcutIconResource
            {
                PackageName = context?.PackageName,
                ResourceName = context?.PackageName + ":" + context?.Resources.GetResourceName(resourceId),
            };
        }

        /// <summary>
        /// Unlike Android, this stub stores the title even when it is null, and it copies neither
        /// the target's grant flags nor its ClipData onto the chooser.
        /// </summary>
        public static Intent CreateChooser(Intent target, Java.Lang.ICharSequence title)
        {
            var chooser = new Intent("android.intent.action.CHOOSER");
            chooser.Put("android.intent.extra.INTENT", target);
            chooser.Put(ExtraTitle, title);
            return chooser;
        }

        public static Intent CreateChooser(Intent target, string title) => CreateChooser(target, title == null ? (Java.Lang.ICharSequence)null : new Java.Lang.String(title));

        /// <summary>
        /// This stub leaves flags and package out of the text, where Android also shows them as
        /// flg= and pkg=.
        /// </summary>
        public override string ToString()
        {
            var parts = new List<string>();
            if (Action != null) parts.Add("act=" + Action);
            if (_Categories.Count > 0) parts.Add("cat=[" + string.Join(",", _Categories) + "]");
            if (Data != null) parts.Add("dat=" + Data);
            if (Type != null) parts.Add("typ=" + Type);
            if (Component != null) parts.Add("cmp=" + Component.FlattenToShortString());
            if (_Extras != null && !_Extras.IsEmpty) parts.Add("(has extras)");
            return "Intent { " + string.Join(" ", parts) + " }";
        }
    }

    [Flags]
    public enum IntentUriType
    {
        None = 0,
        Scheme = 1,
        AndroidAppScheme = 2,
    }

    [Flags]
    public enum ActivityFlags
    {
        NoHistory = 0x40000000,
        SingleTop = 0x20000000,
        NewTask = 0x10000000,
        MultipleTask = 0x08000000,
        ClearTop = 0x04000000,
        ForwardResult = 0x02000000,
        ExcludeFromRecents = 0x00800000,
        BroughtToFront = 0x00400000,
        ResetTaskIfNeeded = 0x00200000,
        ClearWhenTaskReset = 0x00080000,
        NoAnimation = 0x00010000,
        ClearTask = 0x00008000,
        ReorderToFront = 0x00020000,
        GrantReadUriPermission = 0x00000001,
        GrantWriteUriPermission = 0x00000002,
    }
}
