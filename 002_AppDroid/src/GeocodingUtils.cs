/*
 * Turns a WGS-84 latitude and longitude into one readable address string by trying several
 * geocoders in turn. GetProviders_GetAddress yields the order of attempts, and GetAddress runs
 * each matching lookup and returns the first non-null string. Exceptions are logged rather than
 * thrown, so the caller gets null when every attempt fails. The Android Geocoder and Google paths
 * first shift the coordinates to GCJ-02, and the Baidu path shifts them to BD-09. The nested
 * data-contract classes mirror the JSON replies of the two web services.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Java.Util;
using System.Net.Http;
using System.Runtime.Serialization;
using ModernHttpClient;
using System.Globalization;
using Core;
using Core.Messaging;
using Gartevia;

using Android.Content;
using Android.Locations;
using Android.Runtime;

using Core.MapService;

namespace App.Droid
{
internal static class GeocodingUtils
{
	const string BAIDU_MAP_WEB_KEY = "YOUR_BAIDU_MAP_WEB_KEY";

	/// <summary>
	/// A DataMember without a Name takes the field name, so these snake_case fields must match the
	/// JSON keys exactly.
	/// </summary>
	[DataContract]
	public class GoogleMapJson
	{
		[DataContract]
		public class MapResult
		{
			[DataMember]
			public object address_components;
			[DataMember]
			public string formatted_address;
			[DataMember]
			public object geometry;
			[DataMember]
			public string[] types;
		}

		[DataMember]
		public GoogleMapJson.MapResult[] results;
		[DataMember]
		public string status;
	}

	[DataContract]
	public class BaiduMapJson
	{
		[DataContract]
		public class MapResult
		{
			[DataContract]
			public class MapResultLocation
			{
				[DataMember]
				public double lng;
				[DataMember]
				public double lat;
			}
			[DataMember]
			public MapResultLocation location;
			[DataMember]
			public string formatted_address;
		}

		[DataMember]
		public int status;
		[DataMember]
		public BaiduMapJson.MapResult result;
	}

	/// <summary>
	/// Yields attempts in this order: the on-device Geocoder (represented by None) when present,
	/// then the provider saved in preferences unless it is None, then Baidu when in China, then the
	/// saved provider once more if it is Baidu.
	/// </summary>
	private static IEnumerable<MapServiceProvider> GetProviders_GetAddress()
	{
		if (Geocoder.IsPresent)
		{
			yield return MapServiceProvider.None;
		}

		MapServiceProvider p;
		// If nothing usable is stored, p becomes None, which the next check filters out, so it
		// adds no attempt.
		if (!MapServiceUtils.TryLoadFromPref(out p))
		{
			p = MapServiceProvider.None;
		}

		if (p != MapServiceProvider.None)
		{
			yield return p;
		}

		if (PlatformUtils.IsChina)
		{
			yield return MapServiceProvider.Baidu;
		}

		if (p == MapServiceProvider.Baidu)
		{
			yield return p;
		}
	}

	public async static Task<string> GetAddress(Context context, double latitude, double longitude)
	{
		// The iterator is lazy, so preferences and region are read as the loop advances, and the
		// loop stops at the first address found.
		var providers = GetProviders_GetAddress();
		foreach (var p in providers)
		{
			var provider = p;
			switch (provider)
			{
			case MapServiceProvider.None:
				try
				{
					string addr = await GetAddress_Android(context, latitude, longitude);
					// Any non-null string ends the search, including the empty string the Android
					// path returns when the Geocoder finds no match.
					if (addr != null)
					{
						return addr;
					}
				}
				catch (Exception ex)
				{
					Logger.WriteLine("Android Geocoder Failed: ", new object[] { ex });
				}
				break;
			case MapServiceProvider.Google:
				try
				{
					string addr = await GetAddress_Google(context, latitude, longitude);
					if (addr != null)
					{
						return addr;
					}
				}
				catch (Exception ex)
				{
					Logger.WriteLine("Google Geocoding Web Service Failed: ", new object[] { ex });
				}
				break;
			case MapServiceProvider.Baidu:
				try
				{
					string addr = await GetAddress_Baidu(context, latitude, longitude);
					if (addr != null)
					{
						return addr;
					}
				}
				catch (Exception ex)
				{
					Logger.WriteLine("Baidu Geocoding Web Service Failed: ", new object[] { ex });
				}
				break;
			// Providers with no lookup here (Bing, Here, OSM, BaiduWeb) are passed over.
			default:
				break;
			}
		}

		return null;
	}

	public async static Task<string> GetAddress_Android(Context context, double latitude, double longitude)
	{
		try
		{
			string addr = await GetAddress_Android_Async(context, latitude, longitude);
			if (addr != null)
			{
				return addr;
			}
		}
		catch (Exception ex)
		{
			Logger.WriteLine("Android Geocoder Failed: ", new object[] { ex });
		}
		return null;
	}

	private static Task<string> GetAddress_Android_Async(Context context, double latitude, double longitude)
	{
		// GetFromLocation is a blocking call, so the lookup runs as a separate task instead of on
		// the caller's thread.
		return OSMTask.Factory.StartNew(() =>
		{
			if (!Geocoder.IsPresent)
			{
				// Null here lets GetAddress move on to the next provider.
				return null;
			}
			Locale locale = null;
			try
			{
				locale = new Locale(PlatformUtils.OmletUILocale.Language);
			}
			catch
			{
				// Some locale may not be accepted by Android runtime... e.g. zh_Hans_CN throws exception. (java.util.MissingResourceException: Couldn't find 3-letter language code for zh_Hans )
			}
			// Falls back to English when the UI locale could not be built.
			if (locale == null)
			{
				locale = new Locale("en");
			}
			double gcjLat;
			double gcjLng;
			// The shifted coordinate is what gets looked up.
			GeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02(latitude, longitude, out gcjLat, out gcjLng);
			Geocoder geocoder = new Geocoder(context, locale);
			// Asks for at most one result, and FirstOrDefault covers an empty list.
			var address = geocoder.GetFromLocation(gcjLat, gcjLng, 1);
			var a = address.FirstOrDefault();
			if (a == null)
			{
				return string.Empty;
			}
			List<string> text = new List<string>();
			// MaxAddressLineIndex is inclusive, hence the <= test. When it is -1 the loop adds
			// nothing and the joined result is empty.
			for (var i = 0; i <= a.MaxAddressLineIndex; ++i)
			{
				text.Add(a.GetAddressLine(i));
			}
			return string.Join(", ", text);
		});
	}

	public async static Task<string> GetAddress_Google(Context context, double latitude, double longitude)
	{
		try
		{
			double gcjLat;
			double gcjLng;
			GeolocationUtils.ConvertCoordinate_FromWgs84ToGcj02(latitude, longitude, out gcjLat, out gcjLng);
			var uri = "http://maps.googleapis.com/maps/api/geocode/json";
			var arguments = new List<KeyValuePair<string, string>>();
			arguments.Add(new KeyValuePair<string, string>("sensor", "true"));
			// The invariant culture keeps the decimal point a dot, giving 31.23,121.47. A
			// comma-decimal locale would give 31,23,121,47 and break the pair.
			var latlngText = string.Format(CultureInfo.InvariantCulture, "{0},{1}", gcjLat, gcjLng);
			arguments.Add(new KeyValuePair<string, string>("latlng", latlngText));
			arguments.Add(new KeyValuePair<string, string>("language", PlatformUtils.OmletUILocale.GoogleWebInterfaceLanguageCode));
			var finalUri = uri + "?" + CommonUtils.EncodeQueryString(arguments);
			var raw = await StallableHttp.Client.GetStringAsync(finalUri);
			var result = JsonUtils.DeserializeObject<GoogleMapJson>(raw);
			// An empty results array throws here and lands in the catch, so a lookup with no match
			// returns null.
			return result.results[0].formatted_address;
		}
		catch (Exception ex)
		{
			Logger.WriteLine("Google Geocoding Web Service Failed: ", new object[] { ex });
		}
		return null;
	}

	public async static Task<string> GetAddress_Baidu(Context context, double latitude, double longitude)
	{
		try
		{
			double baiduLat;
			double baiduLng;
			GeolocationUtils.ConvertCoordinate_FromWgs84ToBd09ll(latitude, longitude, out baiduLat, out baiduLng);
			var uri = "http://api.map.baidu.com/geocoder/v2/";
			var arguments = new List<KeyValuePair<string, string>>();
			arguments.Add(new KeyValuePair<string, string>("output", "json"));
			arguments.Add(new KeyValuePair<string, string>("pois", "0"));
			var latlngText = string.Format(CultureInfo.InvariantCulture, "{0},{1}", baiduLat, baiduLng);
			arguments.Add(new KeyValuePair<string, string>("location", latlngText));
			arguments.Add(new KeyValuePair<string, string>("ak", BAIDU_MAP_WEB_KEY));
			var finalUri = uri + "?" + CommonUtils.EncodeQueryString(arguments);
			var raw = await StallableHttp.Client.GetStringAsync(finalUri);
			var result = JsonUtils.DeserializeObject<BaiduMapJson>(raw);
			// A missing result object throws on access and is caught the same way, which yields
			// null.
			return result.result.formatted_address;
		}
		catch (Exception ex)
		{
			Logger.WriteLine("Baidu Geocoding Web Service Failed: ", new object[] { ex });
		}
		return null;
	}
}
}
