// Stand-in for Android.Content.Res.Resources: the app's resources by id. A value the host has put
// (Put) is answered first; a string comes from the app's resource files (values/*.xml, read by
// Android.Views.AppResourceFiles), else it is the entry name the app's Resource class gives the id;
// a dimension comes from those files too (in pixels); a number without a value is its type's zero.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public class Resources : Java.Lang.Object
    {
        internal static readonly Resources App = new Resources(new AssetManager(), new DisplayMetrics(), new Configuration());

        public static Resources System => App;

        readonly Dictionary<int, object> _Values = new Dictionary<int, object>();

        public Resources(AssetManager assets, DisplayMetrics metrics, Configuration config)
        {
            Assets = assets;
            DisplayMetrics = metrics;
            Configuration = config;
        }

        public AssetManager Assets { get; }

        public DisplayMetrics DisplayMetrics { get; }

        public Configuration Configuration { get; }

        // Gives a resource id its value (what the packaged resources would hold).
        public void Put(int id, object value)
        {
            lock (_Values)
                _Values[id] = value;
        }

        T Value<T>(int id, T otherwise)
        {
            lock (_Values)
                return _Values.TryGetValue(id, out var v) && v is T t ? t : otherwise;
        }

        public string GetString(int id)
        {
            var name = Android.Views.AppResourceFiles.NameOf("String", id);
            return Value<string>(id, null) ?? (name == null ? null : Android.Views.AppResourceFiles.GetString(name)) ?? name ?? "";
        }

        public string GetString(int id, params Java.Lang.Object[] formatArgs) =>
            JavaFormat.Format(GetString(id), formatArgs?.Select(a => (object)a?.ToString()).ToArray());

        public string GetText(int id) => GetString(id);

        public Java.Lang.ICharSequence GetTextFormatted(int id) => new Java.Lang.String(GetString(id));

        public Theme NewTheme() => new Theme(this);

        // A theme's attribute values. The stand-in theme knows the action bar's size (Android's
        // default of 56dp); other attributes are not set.
        public sealed class Theme : Java.Lang.Object
        {
            readonly Resources _Resources;

            internal Theme(Resources resources) { _Resources = resources; }

            public bool ResolveAttribute(int resid, TypedValue outValue, bool resolveRefs)
            {
                if (resid != Android.Resource.Attribute.ActionBarSize || outValue == null)
                    return false;
                outValue.Type = DataType.Dimension;
                outValue.Data = TypedValue.ComplexFromInt(56, ComplexUnitType.Dip);
                return true;
            }
        }

        public string GetQuantityString(int id, int quantity) => GetString(id);

        public string GetQuantityString(int id, int quantity, params Java.Lang.Object[] formatArgs) => GetString(id, formatArgs);

        // The drawable's picture from the app's resource files (drawable*/<name>.png…); a drawable
        // without one is a transparent colour, which draws nothing.
        public Android.Graphics.Drawables.Drawable GetDrawable(int id)
        {
            var d = Value<Android.Graphics.Drawables.Drawable>(id, null);
            if (d != null)
                return d;
            var bitmap = Android.Graphics.BitmapFactory.DecodeResource(this, id);
            return bitmap != null
                ? new Android.Graphics.Drawables.BitmapDrawable(this, bitmap)
                : (Android.Graphics.Drawables.Drawable)new Android.Graphics.Drawables.ColorDrawable(Android.Graphics.Color.Transparent);
        }

        public Android.Graphics.Color GetColor(int id) => new Android.Graphics.Color(Value(id, 0));

        public string[] GetStringArray(int id) => Value<string[]>(id, new string[0]);

        public int[] GetIntArray(int id) => Value<int[]>(id, new int[0]);

        public int GetInteger(int id) => Value(id, 0);

        public bool GetBoolean(int id) => Value(id, false);

        public float GetDimension(int id) => Value(id, Dimension(Android.Views.AppResourceFiles.GetString("dimen/" + Android.Views.AppResourceFiles.NameOf("Dimension", id))));

        // A dimension of the app's values files ("48dp", "14sp", "2px") in pixels; 0 without one.
        float Dimension(string value)
        {
            if (value == null)
                return 0f;
            var unit = new string(value.Reverse().TakeWhile(char.IsLetter).Reverse().ToArray());
            if (!float.TryParse(value.Substring(0, value.Length - unit.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out var number))
                return 0f;
            return unit == "dp" || unit == "dip" ? number * DisplayMetrics.Density : unit == "sp" ? number * DisplayMetrics.ScaledDensity : number;
        }

        public int GetDimensionPixelSize(int id) => (int)Math.Round(GetDimension(id));

        public int GetDimensionPixelOffset(int id) => (int)GetDimension(id);

        // "type/name" or a name with its type, as the app's Resource class names them.
        public int GetIdentifier(string name, string defType, string defPackage)
        {
            if (name == null)
                return 0;
            var colon = name.IndexOf(':');
            if (colon >= 0)
                name = name.Substring(colon + 1);
            var slash = name.IndexOf('/');
            if (slash >= 0)
            {
                defType = name.Substring(0, slash);
                name = name.Substring(slash + 1);
            }
            return defType == null ? 0 : Android.Views.AppResourceFiles.IdOf(Kind(defType), name);
        }

        static string Kind(string type)
        {
            switch (type)
            {
                case "anim": return "Animation";
                case "attr": return "Attribute";
                case "bool": return "Boolean";
                case "dimen": return "Dimension";
                default: return type.Length == 0 ? type : char.ToUpperInvariant(type[0]) + type.Substring(1);
            }
        }

        public string GetResourceEntryName(int resid) => Android.Views.AppResourceFiles.NameOf(resid);

        public string GetResourceName(int resid) => GetResourceEntryName(resid);

        public Stream OpenRawResource(int id) => Assets.Open(Path.Combine("raw", GetResourceEntryName(id) ?? id.ToString(CultureInfo.InvariantCulture)));

        public void UpdateConfiguration(Configuration config, DisplayMetrics metrics) { }
    }

    // Java's String.format for the %s/%d/%1$s forms resources use, over .NET formatting.
    static class JavaFormat
    {
        public static string Format(string format, object[] args)
        {
            if (format == null || args == null || args.Length == 0)
                return format;
            var next = 0;
            return global::System.Text.RegularExpressions.Regex.Replace(format, @"%(?:(\d+)\$)?[-#+ 0,(]*\d*(?:\.\d+)?([sdfxXc%])", m =>
            {
                if (m.Groups[2].Value == "%")
                    return "%";
                var i = m.Groups[1].Success ? int.Parse(m.Groups[1].Value, CultureInfo.InvariantCulture) - 1 : next++;
                return i >= 0 && i < args.Length ? Convert.ToString(args[i], CultureInfo.InvariantCulture) : m.Value;
            });
        }
    }
}
