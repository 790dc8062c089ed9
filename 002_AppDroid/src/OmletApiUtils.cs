using Android.App;
using Core.MapService;

namespace App.Droid
{
	/// <summary>
	/// What the app asks of the service's web side for a feature that needs a picture made for it.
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
			if (!DroidUtil.CheckIfNetworkAvailable(activity))
				return null;
			return MapWebServiceUtils.GetCheckinStaticImageUrl(latitude, longitude);
		}
	}
}
