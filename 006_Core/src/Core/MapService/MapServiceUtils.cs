/*
 * Holds the fixed list of map service providers and the user's chosen provider. The list is built
 * once in the static constructor. The choice is stored as the enum name under the
 * "mapServiceProvider" preference key. GetServiceProviders yields only entries flagged as enabled,
 * which in this list are Google and Baidu, in list order. SaveToPref writes provider.ToString()
 * and TryLoadFromPref parses it back, so a saved value round-trips.
 */
namespace Core.MapService
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Text;

    /// <summary>
    /// Utils for map services, e.g. Google, Bing, Here and Baidu Maps.
    /// </summary>
    public static class MapServiceUtils
    {
        static MapServiceUtils()
        {
            _AllServiceProviders = _GetAllMapServiceProviders();
        }

        #region Config

        static List<MapServiceProviderItem> _GetAllMapServiceProviders()
        {
            var l = new List<MapServiceProviderItem>();
            // Each display name goes through Vernacular.Catalog.GetString for localization, and
            // the second argument is context for translators.
            l.Add(new MapServiceProviderItem(MapServiceProvider.Google, Vernacular.Catalog.GetString("Google Maps",
                "https://translations.example/translation/2014_June_V1/Droid_MapServiceUtils_16.jpg"), enabled: true));
            l.Add(new MapServiceProviderItem(MapServiceProvider.Bing, Vernacular.Catalog.GetString("Bing Maps",
                "Bing is a company that is a search engine, maps, etc. It's the Microsoft version of Google's search engine"), enabled: false));
            l.Add(new MapServiceProviderItem(MapServiceProvider.Here, Vernacular.Catalog.GetString("Here Maps", null), enabled: false));
            l.Add(new MapServiceProviderItem(MapServiceProvider.Baidu, Vernacular.Catalog.GetString("Baidu Map", "Baidu is a Chinese company that offers cloud storage, maps, search, and more. Think Google.; https://translations.example/translation/2014_June_V1/Droid_MapServiceUtils_19.jpg"), enabled: true));
            l.Add(new MapServiceProviderItem(MapServiceProvider.OSM, Vernacular.Catalog.GetString("OpenStreetMap", null), enabled: false));
            return l;
        }

        /// <summary>
        /// Get the current provider of map service
        /// </summary>
        public static bool TryLoadFromPref(out MapServiceProvider provider)
        {
            // If nothing is stored the string is null, Enum.TryParse returns false and provider is
            // left at its default value. Callers then pick their own fallback.
            var providerStr = AppPreferences.Load().Get<string>("mapServiceProvider", defaultValue: null);
            return Enum.TryParse<MapServiceProvider>(providerStr, out provider);
        }

        private static List<MapServiceProviderItem> _AllServiceProviders { get; set; }

        public static IEnumerable<MapServiceProviderItem> GetServiceProviders()
        {
            // Where is lazy, so the filter runs again each time the result is enumerated.
            return _AllServiceProviders.Where(item => item.Enabled);
        }
        #endregion

        public static void SaveToPref(MapServiceProvider provider)
        {
            AppPreferences.Load().Edit().Set<string>("mapServiceProvider", provider.ToString()).Save();
        }
    }
}
