// Stand-in for Java.Text.Collator (java.text): compares strings in a locale's order, over .NET's
// culture-aware comparison.
using System.Globalization;

namespace Java.Text
{
    public class Collator : Java.Lang.Object
    {
        readonly CompareInfo _Compare;

        Collator(CompareInfo compare) { _Compare = compare; }

        public static Collator GetInstance(Java.Util.Locale locale)
        {
            CultureInfo culture;
            try { culture = CultureInfo.GetCultureInfo(locale?.ToLanguageTag() ?? ""); }
            catch (CultureNotFoundException) { culture = CultureInfo.InvariantCulture; }
            return new Collator(culture.CompareInfo);
        }

        public static Collator Instance => GetInstance(Java.Util.Locale.Default);

        /// <summary>
        /// Null sorts first here, where Java's Collator throws NullPointerException.
        /// </summary>
        public int Compare(string source, string target) => _Compare.Compare(source, target, CompareOptions.None);
    }
}
