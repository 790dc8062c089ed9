/*
 * Decides which map service providers can be used on the device and which one to pick by default.
 * GetAvailableServiceProviders filters the shared provider list through IsMapServiceAvailable,
 * which sends each provider value to its own per-provider check. DefaultProvider runs those same
 * checks in an order that depends on the region and takes the first one that passes.
 */
using System.Collections.Generic;
using System.Linq;
using Core;
using Core.MapService;
using Android.Content;
using Android.Gms.Common;

namespace App.Droid
{
public static class DroidMapServiceUtils
{
	public static IEnumerable<MapServiceProviderItem> GetAvailableServiceProviders(Context context)
	{
		// Where is lazy, so the checks run only when the result is enumerated, and they run again
		// on every enumeration.
		return MapServiceUtils.GetServiceProviders().Where((item) =>
		{
			return IsMapServiceAvailable(item.Provider, context);
		});
	}

	public static bool IsMapServiceAvailable(MapServiceProvider provider, Context context)
	{
		switch (provider)
		{
		case MapServiceProvider.Google:
			return IsGoogleMapsAvailable(context);
		case MapServiceProvider.Bing:
			return IsBingMapsAvailable(context);
		case MapServiceProvider.Here:
			return IsHereMapsAvailable(context);
		case MapServiceProvider.Baidu:
			return IsBaiduMapAvailable(context);
		case MapServiceProvider.OSM:
			return IsOSMAvailable(context);
		case MapServiceProvider.BaiduWeb:
			return IsBaiduWebMapAvailable(context);
		// None stands for no map service and is treated as available, so it survives the filter.
		// Values outside the listed cases are rejected.
		case MapServiceProvider.None:
			return true;
		default:
			return false;
		}
	}

	public static bool IsGoogleMapsAvailable(Context context)
	{
		// Only a full Success code counts here, so a status the user could resolve still reports
		// Google as unavailable. PushUtils.IsGcmAvailable accepts that case.
		int googlePlayChecker = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(context);
		return googlePlayChecker == ConnectionResult.Success;
	}

	public static bool IsBingMapsAvailable(Context context)
	{
		return false;
	}

	public static bool IsHereMapsAvailable(Context context)
	{
		return false;
	}

	public static bool IsBaiduMapAvailable(Context context)
	{
		return false;
	}

	public static bool IsBaiduWebMapAvailable(Context context)
	{
		return false;
	}

	public static bool IsOSMAvailable(Context context)
	{
		return false;
	}

	public static MapServiceProvider DefaultProvider(Context context)
	{
		// Stays None when no check passes. In China the order is Baidu, then Baidu web, then
		// Google. Elsewhere Google comes first and the Baidu variants come last.
		MapServiceProvider provider = MapServiceProvider.None;
		if (PlatformUtils.IsChina)
		{
			if (IsBaiduMapAvailable(context))
			{
				provider = MapServiceProvider.Baidu;
			}
			else if (IsBaiduWebMapAvailable(context))
			{
				provider = MapServiceProvider.BaiduWeb;
			}
			else if (IsGoogleMapsAvailable(context))
			{
				provider = MapServiceProvider.Google;
			}
		}
		else
		{
			if (IsGoogleMapsAvailable(context))
			{
				provider = MapServiceProvider.Google;
			}
			else if (IsBingMapsAvailable(context))
			{
				provider = MapServiceProvider.Bing;
			}
			else if (IsHereMapsAvailable(context))
			{
				provider = MapServiceProvider.Here;
			}
			else if (IsOSMAvailable(context))
			{
				provider = MapServiceProvider.OSM;
			}
			else if (IsBaiduMapAvailable(context))
			{
				provider = MapServiceProvider.Baidu;
			}
			else if (IsBaiduWebMapAvailable(context))
			{
				provider = MapServiceProvider.BaiduWeb;
			}
		}
		return provider;
	}
}
}
