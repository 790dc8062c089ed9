// Stand-in for Java.Util.Locale (java.util.Locale), over .NET's CultureInfo.
using System;
using System.Globalization;
using Android.Runtime;

namespace Java.Util
{
    public sealed class Locale : Java.Lang.Object
    {
        public static readonly Locale English = new Locale("en");
        public static readonly Locale Us = new Locale("en", "US");
        public static readonly Locale Root = new Locale("");
        public static readonly Locale SimplifiedChinese = new Locale("zh", "CN");
        public static readonly Locale TraditionalChinese = new Locale("zh", "TW");

        public Locale(string language) : this(language, "") { }

        public Locale(string language, string country) : this(language, country, "") { }

        public Locale(string language, string country, string variant)
        {
            Language = (language ?? "").ToLowerInvariant();
            Country = (country ?? "").ToUpperInvariant();
            Variant = variant ?? "";
        }

        // The default locale comes from the environment (LANG…); with none (the C locale, .NET's
        // invariant culture) it is en-US, as a device without a chosen locale has.
        public static Locale Default
        {
            get
            {
                var c = CultureInfo.CurrentCulture;
                if (c.Name.Length == 0)
                    return Us;
                var parts = c.Name.Split('-');
                return new Locale(parts[0], parts.Length > 1 ? parts[parts.Length - 1] : "");
            }
        }

        public static void SetDefault(Locale locale)
        {
            // Null is ignored here, where Java throws NullPointerException; the new default also
            // sets only the calling thread's culture, not a process-wide value.
            if (locale == null)
                return;
            try
            {
                CultureInfo.CurrentCulture = CultureInfo.GetCultureInfo(locale.ToLanguageTag());
            }
            catch (CultureNotFoundException) { }
        }

        public string Language { get; }

        public string Country { get; }

        public string Variant { get; }

        /// <summary>
        /// Gives the culture's full name, country included, where Java names only the language.
        /// </summary>
        public string DisplayLanguage => Culture()?.DisplayName ?? Language;

        public string DisplayName => Culture()?.DisplayName ?? ToString();

        public string DisplayCountry
        {
            get
            {
                if (Country.Length == 0)
                    return "";
                try { return new System.Globalization.RegionInfo(Country).DisplayName; }
                catch (ArgumentException) { return Country; }
            }
        }

        /// <summary>
        /// Root gives an empty tag here, where Java gives "und".
        /// </summary>
        public string ToLanguageTag() => Country.Length == 0 ? Language : Language + "-" + Country;

        CultureInfo Culture()
        {
            try { return CultureInfo.GetCultureInfo(ToLanguageTag()); }
            catch (CultureNotFoundException) { return null; }
        }

        public override string ToString() => Country.Length == 0 ? Language : Language + "_" + Country;
        public override bool Equals(object obj) => obj is Locale l && l.ToString() == ToString() && l.Variant == Variant;
        public override int GetHashCode() => ToString().GetHashCode();
    }
}
