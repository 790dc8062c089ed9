using System.IO;
using System.Threading.Tasks;
using Core.MapService;

namespace App.Droid
{
	/// <summary>
	/// Map pictures for the check-in.
	/// </summary>
	public static class MapService
	{
		/// <summary>
		/// The check-in's static map picture of the place (MapWebServiceUtils.GetCheckinStaticImageUrl),
		/// fetched through the blob cache.
		/// </summary>
		public static Task<Stream> GetDefaultMapImage(double latitude, double longitude)
		{
			return BlobCacheManager.Shared.OpenStream(MapWebServiceUtils.GetCheckinStaticImageUrl(latitude, longitude));
		}
	}
}
