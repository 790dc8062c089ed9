using System;
using System.Globalization;

namespace Core
{
	public static class LanguageManager
	{
		public static readonly string[] SupportedLanguages = new [] { "ar", "bg", "da", "de", "en", "es", "fi", "fr", "hi", "id", "it", "ja",
			"ko", "ms", "nb", "pt", "ru", "sv", "tr", "th", "vi", "zh-hans", "zh-hant" };

		static string _LanguageCode;

		public static string CurrentLanguageCode {
			get {
				// Read from preferences once and cached; an unset preference yields an empty
				// string, meaning the UI locale is used.
				if(_LanguageCode == null)
				{
					var prefs = AppPreferences.Load();
					_LanguageCode = prefs.Get("language", string.Empty);
				}
				return _LanguageCode;
			}
			set {
				var edit = AppPreferences.Load().Edit();
				edit.Set("language", value);

				_LanguageCode = value;
				// Clears the cached culture so CurrentCultureInfo rebuilds it from the new code.
				_CurrentCultureInfo = null;
				edit.Save();
			}
		}

		/// <summary>
		///  Returns the Native name attribute of the current language, falling back to the UI locale when no language is set.
		/// 
		///  This is meant for display to the user as a language choice!
		/// </summary>
		/// <returns>A display string suitable for presenting to the user as a language choice.</returns>
		public static string CurrentLanguage {
			get {
				// An empty code builds the invariant culture here, which is then replaced by the
				// UI locale below.
				CultureInfo ci = new CultureInfo(CurrentLanguageCode);
				if (string.IsNullOrEmpty (CurrentLanguageCode)) {
						ci = PlatformUtils.OmletUILocale.GetCultureInfo () ?? CultureInfo.CurrentCulture;
				}

				// Chinese script variants get fixed display names instead of the culture's
				// NativeName.
				if (ci.Name.Equals ("zh-Hans")) {
					return "简体中文";
				}
				if (ci.Name.Equals ("zh-Hant")) {
					return "繁體中文";
				}
				return ci.NativeName;
			}
		}

		public static CultureInfo CurrentCultureInfo {
			get {
				// With no chosen language the UI locale is returned each time and never cached.
				if (CurrentLanguageCode == string.Empty) {
					return PlatformUtils.OmletUILocale.GetCultureInfo () ?? CultureInfo.CurrentCulture;
				}
				if (_CurrentCultureInfo == null) {
					_CurrentCultureInfo = new CultureInfo (CurrentLanguageCode);
				}
				return _CurrentCultureInfo;
			}
		}

		static CultureInfo _CurrentCultureInfo;

	}
}
