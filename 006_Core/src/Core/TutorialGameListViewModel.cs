/*
 * Provides the translated lines of the game list tutorial: an opening hint, a closing message and
 * two button captions. Each is fetched from Catalog on every read.
 */
using Gartevia;
using Core.Html;
using Core.Model;
using Newtonsoft.Json.Linq;
using Vernacular;

namespace Core
{
	/// <summary>
	/// Tutorial view model.
	/// </summary>
	public class TutorialGameListViewModel : ViewModel
	{
		public TutorialGameListViewModel ()
		{
		}


		public string LocalizedIntroText { get { return Catalog.GetString("Hi, I am Omlet Robot! Let me show you around the Arcade!  First, click CHALLENGE to play against other Omlet Gamers.", "https://translations.example/translation/2015_August_V1/Games/TutorialGameListViewModel_LocalizedIntroText.png"); } }
		public string LocalizedFinishText {
			get {
				// The text is built from two lookups joined by a blank line, so each sentence is
				// translated on its own. Only the second lookup passes a note to Catalog.
				return Catalog.GetString ("Congratulations! Now you are ready to enter the Arcade and send challenges.") + "\n\n" +
					Catalog.GetString ("Happy Gaming!", "https://translations.example/translation/2015_August_V1/Games/TutorialGameListViewModel_LocalizedFinishText.png");
			}
		}

		public string LocalizedBye { get { return Catalog.GetString ("Bye~", "https://translations.example/translation/2015_August_V1/Games/TutorialGameListViewModel_LocalizedBye.png"); } }
		public string LocalizedOK { get { return Catalog.GetString ("OK", "https://translations.example/translation/2015_August_V1/Games/TutorialGameListViewModel_LocalizedOK.png"); } }
	}
}
