using System.Threading.Tasks;

namespace Core
{
	/// <summary>
	/// Loads the banner shown over the chat list. Nothing in the app or its protocol names a source
	/// of banners (no request carries one), so there is never a banner to load: LoadBanner answers
	/// none, which the chat list takes as "show no banner".
	/// </summary>
	public class BannerManagerViewModel : ViewModel
	{
		public Task<BannerData> LoadBanner()
		{
			return Task.FromResult<BannerData>(null);
		}
	}
}
