/*
 * Describes a locale by language, upper-cased country and a .NET culture name, and derives a
 * lowercase primary language code from the language tag. GetCultureInfo turns it into a
 * CultureInfo with fallbacks, while two lazily built, case-insensitive tables map language codes
 * to a representative country and to web interface language codes. GuessCountryFromLanguage
 * consults the first table and falls back to a caller-supplied country.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;

namespace Core
{
	public class OmletLocale
	{		
		public OmletLocale(string name, string language, string country, string dotNetName)
		{
			Name = name;
			Language = language;
			// Country must be non-null; ToUpper turns "us" into "US". Language may be null, which
			// leaves TwoLetterISOLanguageName null.
			Country = country.ToUpper();
			DotNetName = dotNetName;
			TwoLetterISOLanguageName = GetTwoLetterISOLanguageName(Language);
		}

		/// <summary>
		/// Set-only; the value is kept in _Name.
		/// </summary>
		protected string Name
		{
			set { _Name = value; }
		}

		public string Language
		{
			get;
			protected set;
		}

		public string Country
		{
			get;
			protected set;
		}

		string DotNetName
		{
			get;
			set;
		}

		public string TwoLetterISOLanguageName
		{
			get;
			protected set;
		}

		string _GoogleWebInterfaceLanguageCode = null;
		public string GoogleWebInterfaceLanguageCode {
			get {
				// Computed on first read with the same rule as TwoLetterISOLanguageName, so
				// "pt-BR" gives "pt"; a null Language leaves the cache null, so the work repeats
				// on each read.
				if (_GoogleWebInterfaceLanguageCode == null) {
					_GoogleWebInterfaceLanguageCode = GetTwoLetterISOLanguageName (Language);
				}
				return _GoogleWebInterfaceLanguageCode;
			}
		}

		public CultureInfo GetCultureInfo()
		{
			// Tries the full .NET name first, then the bare language, and returns null when
			// neither is a culture the runtime accepts; an unrecognized DotNetName with Language
			// "fr" still yields the French culture.
			try {
				return new CultureInfo(DotNetName);
			}
			catch{
				try {
					return new CultureInfo(Language);
				}
				catch{
					return null;
				}
			}
		}

		/// <summary>
		/// Built on first use; keys compare ignoring case, so "ZH-HANT" finds "TW". Keys are mostly
		/// bare two-letter codes plus the two Chinese script tags, and each maps to one country
		/// code.
		/// </summary>
		static Lazy<Dictionary<string, string>> Language2Contry = new Lazy<Dictionary<string, string>>(()=>{
			//http://msdn.microsoft.com/en-us/library/system.globalization.cultureinfo.availablecultures.aspx
			//contry values somewhat arbitrary, just choosing one of the (sometimes many) countrily regions associationed with each language 
			Dictionary<string, string> codes = new Dictionary<string,string>(StringComparer.OrdinalIgnoreCase){
				{"af", "ZA"},
				{"am", "ET"},
				{"ar", "SA"},
				{"as", "IN"},
				{"ba", "RU"},
				{"be", "BY"},
				{"bg", "BG"},
				{"bn", "IN"},
				{"bo", "CN"},
				{"br", "FR"},
				{"ca", "ES"},
				{"co", "FR"},
				{"cs", "CZ"},
				{"cy", "GB"},
				{"da", "DK"},
				{"de", "DE"},
				{"dv", "MV"},
				{"el", "GR"},
				{"en", "US"},
				{"es", "ES"},
				{"et", "EE"},
				{"eu", "ES"},
				{"fa", "IR"},
				{"fi", "FI"},
				{"fo", "FO"},
				{"fr", "FR"},
				{"fy", "NL"},
				{"ga", "IE"},
				{"gd", "GB"},
				{"gl", "ES"},
				{"gn", "PY"},
				{"gu", "IN"},
				{"he", "IL"},
				{"hi", "IN"},
				{"hr", "HR"},
				{"hu", "HU"},
				{"hy", "AM"},
				{"id", "ID"},
				{"ig", "NG"},
				{"ii", "CN"},
				{"is", "IS"},
				{"it", "IT"},
				{"ja", "JP"},
				{"ka", "GE"},
				{"kk", "KZ"},
				{"kl", "GL"},
				{"km", "KH"},
				{"kn", "IN"},
				{"ko", "KR"},
				{"ky", "KG"},
				{"lb", "LU"},
				{"lo", "LA"},
				{"lt", "LT"},
				{"lv", "LV"},
				{"mg", "MG"},
				{"mi", "NZ"},
				{"mk", "MK"},
				{"ml", "IN"},
				{"mn", "MN"},
				{"mr", "IN"},
				{"ms", "MY"},
				{"mt", "MT"},
				{"my", "MM"},
				{"nb", "NO"},
				{"ne", "NP"},
				{"nl", "NL"},
				{"nn", "NO"},
				{"no", "NO"},
				{"oc", "FR"},
				{"om", "ET"},
				{"or", "IN"},
				{"pa", "IN"},
				{"pl", "PL"},
				{"ps", "AF"},
				{"pt", "BR"},
				{"rm", "CH"},
				{"ro", "RO"},
				{"ru", "RU"},
				{"rw", "RW"},
				{"sa", "IN"},
				{"se", "NO"},
				{"si", "LK"},
				{"sk", "SK"},
				{"sl", "SI"},
				{"so", "SO"},
				{"sq", "AL"},
				{"st", "ZA"},
				{"sv", "SE"},
				{"sw", "KE"},
				{"ta", "IN"},
				{"te", "IN"},
				{"th", "TH"},
				{"ti", "ER"},
				{"tk", "TM"},
				{"tn", "ZA"},
				{"tr", "TR"},
				{"ts", "ZA"},
				{"tt", "RU"},
				{"ug", "CN"},
				{"uk", "UA"},
				{"ur", "PK"},
				{"vi", "VN"},
				{"wo", "SN"},
				{"xh", "ZA"},
				{"yo", "NG"},
				{"zh", "CN"},
				{"zu", "ZA"},

				{"zh-Hant", "TW"},
				{"zh-Hans", "CN"},
			};
			return codes;
		});

		/// <summary>
		/// Maps language codes, some with a region or script suffix, to the code used for the web
		/// interface; mostly identity, with the Chinese script tags mapped to region forms, e.g.
		/// "zh-Hans" to "zh-CN". Lookups ignore case.
		/// </summary>
		static Lazy<Dictionary<string, string>> GoogleWebInterfaceLanguageCodes = new Lazy<Dictionary<string, string>>(() => {
			//http://code.google.com/apis/language/translate/v1/getting_started.html#supported_languages
			Dictionary<string, string> codes = new Dictionary<string,string>(StringComparer.OrdinalIgnoreCase){
				{"af", "af"},
				{"ak", "ak"},
				{"sq", "sq"},
				{"am", "am"},
				{"ar", "ar"},
				{"hy", "hy"},
				{"az", "az"},
				{"eu", "eu"},
				{"be", "be"},
				{"bem", "bem"},
				{"bn", "bn"},
				{"bh", "bh"},
				{"xx-bork", "xx-bork"},
				{"bs", "bs"},
				{"br", "br"},
				{"bg", "bg"},
				{"km", "km"},
				{"ca", "ca"},
				{"ch", "ch"},
				{"ny", "ny"},
				{"zh-CN", "zh-CN"},
				{"zh-TW", "zh-TW"},
				{"co", "co"},
				{"hr", "hr"},
				{"cs", "cs"},
				{"da", "da"},
				{"nl", "nl"},
				{"xx-elmer", "xx-elmer"},
				{"en", "en"},
				{"eo", "eo"},
				{"et", "et"},
				{"ee", "ee"},
				{"fo", "fo"},
				{"tl", "tl"},
				{"fi", "fi"},
				{"fr", "fr"},
				{"fy", "fy"},
				{"gaa", "gaa"},
				{"gl", "gl"},
				{"ka", " ka"},
				{"de", "de"},
				{"el", "el"},
				{"gn", "gn"},
				{"gu", "gu"},
				{"xx-hacker", "xx-hacker"},
				{"ht", "ht"},
				{"ha", "ha"},
				{"haw", "haw"},
				{"iw", "iw"},
				{"hi", "hi"},
				{"hu", "hu"},
				{"is", "is"},
				{"ig", "ig"},
				{"id", "id"},
				{"ia", "ia"},
				{"ga", "ga"},
				{"it", "it"},
				{"ja", "ja"},
				{"jw", "jw"},
				{"kn", "kn"},
				{"kk", "kk"},
				{"rw", "rw"},
				{"rn", "rn"},
				{"xx-klingon", "xx-klingon"},
				{"kg", "kg"},
				{"ko", "ko"},
				{"kri", "kri"},
				{"ku", "ku"},
				{"ckb", "ckb"},
				{"ky", "ky"},
				{"lo", "lo"},
				{"la", "la"},
				{"lv", "lv"},
				{"ln", "ln"},
				{"lt", "lt"},
				{"loz", "loz"},
				{"lg", "lg"},
				{"ach", "ach"},
				{"mk", "mk"},
				{"mg", "mg"},
				{"ms", "ms"},
				{"ml", "ml"},
				{"mt", "mt"},
				{"mi", "mi"},
				{"mr", "mr"},
				{"mfe", "mfe"},
				{"mo", "mo"},
				{"mn", "mn"},
				{"sr-ME", "sr-ME"},
				{"ne", "ne"},
				{"pcm", "pcm"},
				{"nso", "nso"},
				{"no", "no"},
				{"nn", "nn"},
				{"oc", "oc"},
				{"or", "or"},
				{"om", "om"},
				{"ps", "ps"},
				{"fa", "fa"},
				{"xx-pirate", "xx-pirate"},
				{"pl", "pl"},
				{"pt-BR", "pt-BR"},
				{"pt-PT", "pt-PT"},
				{"pa", "pa"},
				{"qu", "qu"},
				{"ro", "ro"},
				{"rm", "rm"},
				{"nyn", "nyn"},
				{"ru", "ru"},
				{"gd", "gd"},
				{"sr", "sr"},
				{"sh", "sh"},
				{"st", "st"},
				{"tn", "tn"},
				{"crs", "crs"},
				{"sn", "sn"},
				{"sd", "sd"},
				{"si", "si"},
				{"sk", "sk"},
				{"sl", "sl"},
				{"so", "so"},
				{"es", "es"},
				{"es-419", "es-419"},
				{"su", "su"},
				{"sw", "sw"},
				{"sv", "sv"},
				{"tg", "tg"},
				{"ta", "ta"},
				{"tt", "tt"},
				{"te", "te"},
				{"th", "th"},
				{"ti", "ti"},
				{"to", "to"},
				{"lua", "lua"},
				{"tum", "tum"},
				{"tr", "tr"},
				{"tk", "tk"},
				{"tw", "tw"},
				{"ug", "ug"},
				{"uk", "uk"},
				{"ur", "ur"},
				{"uz", "uz"},
				{"vi", "vi"},
				{"cy", "cy"},
				{"wo", "wo"},
				{"xh", "xh"},
				{"yi", "yi"},
				{"yo", "yo"},
				{"zu", "zu"}, 
				{"zh-Hant", "zh-TW"},
				{"zh-Hans", "zh-CN"},
			};

			return codes;
		});

		static string GetTwoLetterISOLanguageName(string language)
		{
			if (language == null) {
				return null;
			}
			// Takes the text before the first hyphen and lowercases it: "zh-Hant" gives "zh", "EN"
			// gives "en".
			int index = language.IndexOf ("-");
			if (index == -1) {
				return language.ToLower();
			} else {
				return language.Substring(0, index).ToLower();
			}
		}

		/// <summary>
		/// Hidden from debugger variable views; written only through the Name setter.
		/// </summary>
		[DebuggerBrowsable(DebuggerBrowsableState.Never)]
		string _Name;

		public static string GuessCountryFromLanguage(string language, string default_country = "US")
		{
			string result;
			// The whole string is looked up without trimming a region, so "en-GB" misses and
			// yields the default "US", while "pt" yields "BR" from the table; a null language
			// throws from the dictionary lookup.
			if (Language2Contry.Value.TryGetValue (language, out result)) {
				return result;
			} else {
				return default_country;
			}
		}

		public static string GetCountryFromUNM49(string unm49, string default_country = "US")
		{
			return default_country;
		}
	}
}
