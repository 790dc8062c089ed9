/*
 * Supplies the translated strings for the arcade introduction screen as read-only properties. Each
 * property looks its text up through Catalog.GetString on every read instead of caching it, so a
 * change of active language shows up the next time a view reads the property. The class holds no
 * state and has no methods besides its empty constructor.
 */
using Core.Html;
using Core.Model;
using Newtonsoft.Json.Linq;
using Vernacular;

namespace Core
{
	/// <summary>
	/// The properties are grouped by screen area: header, framed panel, the two buttons, and the
	/// labels of a sample match.
	/// </summary>
	public class ArcadeIntroViewModel : ViewModel
	{
		public ArcadeIntroViewModel ()
		{
		}


		/// <summary>
		/// The English first argument is the text Catalog translates; the second argument is passed
		/// alongside it as the entry's note.
		/// </summary>
		public string LocalizedHeaderTitle { get { return Catalog.GetString("Omlet Arcade", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedHeaderTitle.png"); } }
		public string LocalizedHeaderSubtitle { get { return Catalog.GetString("Meet new friends with challenges!", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedHeaderSubtitle.png"); } }

		public string LocalizedFrameTitle { get { return Catalog.GetString("Welcome to Omlet Arcade", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedFrameTitle.png"); } }
		public string LocalizedFrameSubtitle { get { return Catalog.GetString("Discover new games and people by creating challenges!", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedFrameSubtitle.png"); } }
		public string LocalizedFrameDescription { get { return Catalog.GetString("Omlet reserves the right to monitor, modify, or delete reported scores during Beta.", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedFrameDescription.png"); } }

		public string LocalizedButtonJoin { get { return Catalog.GetString("Join Game Beta", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedButtonJoin.png"); } }
		public string LocalizedButtonNotNow { get { return Catalog.GetString("not now", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedButtonNotNow.png"); } }

		/// <summary>
		/// These six labels fill a mock challenge display: a tag for the user, three sample player
		/// names, and the versus and challenge captions. The names go through Catalog like any
		/// other text, so a translation may replace them.
		/// </summary>
		public string LocalizedYOU { get { return Catalog.GetString("YOU", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedYOU.png"); } }
		public string LocalizedMary { get { return Catalog.GetString("Mary", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedMary.png"); } }
		public string LocalizedBen { get { return Catalog.GetString("Ben", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedBen.png"); } }
		public string LocalizedKelly { get { return Catalog.GetString("Kelly", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedKelly.png"); } }
		public string LocalizedVS { get { return Catalog.GetString("VS.", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedVS.png"); } }
		public string LocalizedCHALLENGE { get { return Catalog.GetString("CHALLENGE", "https://translations.example/translation/2015_August_V1/Games/ArcadeIntroViewModel_LocalizedCHALLENGE.png"); } }


	}
}
