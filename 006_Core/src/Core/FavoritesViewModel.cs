using Vernacular;

namespace Core
{
	/// <summary>
	/// The favourites screen: the favourite contacts and chats in their sections (a list that
	/// follows the favourites while the screen is attached), and the screen's texts.
	/// </summary>
	public class FavoritesViewModel : ViewModel
	{
		public FavoritesViewModel()
		{
			Favorites = new FavoritesViewModelList();
			RegisterViewModel(Favorites);
		}

		public FavoritesViewModelList Favorites { get; private set; }

		public string LocalizedFavoriteTitle {
			get { return Catalog.GetString("Favorites"); }
		}

		public string LocalizedNoFavorite {
			get { return Catalog.GetString("No favorites yet"); }
		}

		public string LocalizedStarFavorite {
			get { return Catalog.GetString("Star a chat or a contact to see it here."); }
		}
	}
}
