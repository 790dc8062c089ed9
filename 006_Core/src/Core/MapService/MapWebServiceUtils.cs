/*
 * Builds Google Static Maps image URLs for a point. Two presets are provided: a 400x180 check-in
 * image and a 200x200 square, both at zoom 16 and scale 2 with a red marker at the centre. Each
 * preset first resolves a provider from the stored preference, falling back to a region check.
 * GetStaticMapUrl_Google shifts the WGS-84 coordinate to GCJ-02, adds the size, centre, marker,
 * key and display language parameters, and joins them with CommonUtils.EncodeQueryString.
 */
namespace Core.MapService
{
    using System;
    using System.Collections.Generic;
    using System.Globalization;
    using System.Linq;

    /// <summary>
    /// Utilities for retrieving map data from web services, e.g. static image url
    /// </summary>
    /// <remarks>
    /// What influence the url:
    /// - Location
    /// - Zoom level
    /// - User Locale
    /// - Image size;
    /// </remarks>
    public static class MapWebServiceUtils
    {
        public static string GetCheckinStaticImageUrl(double latitude, double longitude)
        {
            MapServiceProvider provider;
            // A stored preference wins. Without one, the region check picks Baidu inside China and
            // Google elsewhere.
            if (!MapServiceUtils.TryLoadFromPref(out provider))
            {
                if (PlatformUtils.IsInChina)
                    provider = MapServiceProvider.Baidu;
                else
                    provider = MapServiceProvider.Google;
            }

            // With scale 2, Google returns twice the pixel size, so this image is 800x360.
            return GetStaticMapUrl_Google(latitude, longitude, width: 400, height: 180, zoom: 16, scale: 2, marker_style: "color:red");
        }

        public static string GetSquareStaticImageUrl(double latitude, double longitude)
        {
            MapServiceProvider provider;
            if (!MapServiceUtils.TryLoadFromPref(out provider))
            {
                if (PlatformUtils.IsChina)
                    provider = MapServiceProvider.Baidu;
                else
                    provider = MapServiceProvider.Google;
            }

            // The square preset returns a 400x400 image at scale 2.
            return GetStaticMapUrl_Google(latitude, longitude, width: 200, height: 200, zoom: 16, scale: 2, marker_style: "color:red");
        }

        public static string GetStaticMapUrl_Google(
            double latitude,
            double longitude,
            int width,
            int height,
            int zoom,
            int scale,
            string marker_style)
        {
            double gg_lat, gg_lon;
            // The shifted pair, not the input pair, is used both as the map centre and as the
            // marker position.
            GeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02(latitude, longitude, out gg_lat, out gg_lon);

            string prefix = "http://maps.googleapis.com/maps/api/staticmap";
            var ps = new List<KeyValuePair<string, string>>();
            ps.Add(new KeyValuePair<string, string>("sensor", "true"));
            ps.Add(new KeyValuePair<string, string>("format", "png"));
            ps.Add(new KeyValuePair<string, string>("visual_refresh", "true"));
            ps.Add(new KeyValuePair<string, string>("zoom", zoom.ToString()));
            ps.Add(new KeyValuePair<string, string>("scale", scale.ToString()));
            ps.Add(new KeyValuePair<string, string>("size", string.Format("{0}x{1}", width, height)));
            // InvariantCulture always writes a dot as the decimal mark, for example
            // "31.23,121.47". A locale that writes a comma would split the lat,lng pair wrongly.
            string latLngStr = string.Format(CultureInfo.InvariantCulture, "{0},{1}", gg_lat, gg_lon);
            ps.Add(new KeyValuePair<string, string>("center", latLngStr));
            // The markers value is the style, a pipe, then the location, for example
            // "color:red|31.23,121.47".
            ps.Add(new KeyValuePair<string, string>("markers", marker_style + "|" + latLngStr));
            ps.Add(new KeyValuePair<string, string>("key", "YOUR_GOOGLE_API_KEY"));
            // hl sets the language of the map labels to match the app's UI locale.
            ps.Add(new KeyValuePair<string, string>("hl", PlatformUtils.OmletUILocale.GoogleWebInterfaceLanguageCode)); // "hl" - Display localized language
            String paramStr = CommonUtils.EncodeQueryString(ps);
            // If the encoder returns an empty string, the bare endpoint is returned with no query
            // part.
            return string.IsNullOrEmpty(paramStr) ? prefix : prefix + paramStr;
        }
    }
}
