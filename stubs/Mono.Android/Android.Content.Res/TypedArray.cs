// Stand-in for Android.Content.Res.TypedArray: the values a view's layout attributes give for the
// attributes of a styleable (matched by the attribute's name), read as colours, dimensions…
using System;
using System.Globalization;
using Android.Runtime;
using Android.Util;

namespace Android.Content.Res
{
    public class TypedArray : Java.Lang.Object
    {
        readonly string[] _Values;
        readonly DisplayMetrics _Metrics;

        internal TypedArray(string[] values, DisplayMetrics metrics)
        {
            _Values = values;
            _Metrics = metrics;
        }

        protected TypedArray(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        // The attributes given: each styleable attribute's value from the set, by its entry name.
        internal static TypedArray From(IAttributeSet set, int[] attrs, DisplayMetrics metrics)
        {
            var values = new string[attrs?.Length ?? 0];
            for (var i = 0; i < values.Length; i++)
            {
                var name = Android.Views.AppResourceFiles.NameOf("Attribute", attrs[i]);
                for (var k = 0; name != null && set != null && k < set.AttributeCount; k++)
                    if (string.Equals(set.GetAttributeName(k), name, StringComparison.Ordinal))
                        values[i] = Android.Views.AppResourceFiles.ResolveText(set.GetAttributeValue(k));
            }
            return new TypedArray(values, metrics);
        }

        string At(int index) => index >= 0 && index < _Values.Length ? _Values[index] : null;

        public int Length() => _Values.Length;

        public bool HasValue(int index) => At(index) != null;

        public string GetString(int index) => At(index);

        public bool GetBoolean(int index, bool defValue) => bool.TryParse(At(index), out var b) ? b : defValue;

        public int GetInt(int index, int defValue) => int.TryParse(At(index), NumberStyles.Integer, CultureInfo.InvariantCulture, out var v) ? v : defValue;

        public float GetFloat(int index, float defValue) => float.TryParse(At(index), NumberStyles.Float, CultureInfo.InvariantCulture, out var v) ? v : defValue;

        public Android.Graphics.Color GetColor(int index, int defValue)
        {
            var v = At(index);
            if (v == null || !v.StartsWith("#"))
                return new Android.Graphics.Color(defValue);
            return Android.Graphics.Color.ParseColor(v);
        }

        /// <summary>
        /// A value with no known unit, or one that does not parse, gives the default here; Android
        /// throws UnsupportedOperationException for a value it cannot convert to a dimension.
        /// </summary>
        public float GetDimension(int index, float defValue)
        {
            var v = At(index);
            if (v == null)
                return defValue;
            foreach (var (suffix, unit) in new[] { ("dip", ComplexUnitType.Dip), ("dp", ComplexUnitType.Dip), ("sp", ComplexUnitType.Sp), ("px", ComplexUnitType.Px), ("pt", ComplexUnitType.Pt), ("in", ComplexUnitType.In), ("mm", ComplexUnitType.Mm) })
                if (v.EndsWith(suffix, StringComparison.Ordinal) &&
                    float.TryParse(v.Substring(0, v.Length - suffix.Length), NumberStyles.Float, CultureInfo.InvariantCulture, out var n))
                    return TypedValue.ApplyDimension(unit, n, _Metrics);
            return defValue;
        }

        /// <summary>
        /// Math.Round rounds halves to even, and a non-zero size under half a pixel gives 0 here;
        /// Android rounds halves up and gives at least one pixel for a non-zero dimension.
        /// </summary>
        public int GetDimensionPixelSize(int index, int defValue) => HasValue(index) ? (int)Math.Round(GetDimension(index, defValue)) : defValue;

        public int GetDimensionPixelOffset(int index, int defValue) => HasValue(index) ? (int)GetDimension(index, defValue) : defValue;

        public void Recycle() { }
    }
}
