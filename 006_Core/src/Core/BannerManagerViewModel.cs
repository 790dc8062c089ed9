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
		/// <summary>The title and text of the fixed banner that invites to the games.</summary>
		public static string LocalizedBannerTitle { get { return Vernacular.Catalog.GetString("Join Omlet Arcade!"); } }

		public static string LocalizedBannerDesc { get { return Vernacular.Catalog.GetString("Let's join Omlet Arcade and meet people through challenge games!"); } }

		public Task<BannerData> LoadBanner()
		{
			return Task.FromResult<BannerData>(null);
		}
	}
}
