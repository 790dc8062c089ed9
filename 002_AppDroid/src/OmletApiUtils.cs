using Android.App;
using Android.Content;
using Android.Net;
using Core.MapService;

namespace App.Droid
{
	/// <summary>
	/// Addresses of the pictures the app makes for a feature: the check-in's map and its bytes in memory.
	/// </summary>
	public static class OmletApiUtils
	{
		/// <summary>
		/// The address of a picture held in memory: its format ({0}) and its length in bytes ({1}).
		/// </summary>
		public const string DATA_SCHEMA = "data:image/{0};length={1}";

		/// <summary>
		/// The link to the check-in map of the location (MapWebServiceUtils.GetCheckinStaticImageUrl);
		/// null when the device has no network, so that the caller tries again or falls back.
		/// </summary>
		public static string GetMapUrl(Activity activity, double latitude, double longitude)
		{
			var network = ((ConnectivityManager)activity.GetSystemService(Context.ConnectivityService)).ActiveNetworkInfo;
			if (network == null || !network.IsConnected)
				return null;
			return MapWebServiceUtils.GetCheckinStaticImageUrl(latitude, longitude);
		}
	}
}
