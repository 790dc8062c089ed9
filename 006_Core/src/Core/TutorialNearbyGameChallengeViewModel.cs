/*
 * Provides the translated texts for the nearby challenge tutorial: the swipe hint, a placeholder
 * location, two names for the demo players, and the instruction to press CHALLENGE and play. Each
 * property reads Catalog afresh, and the class has no state.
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
	public class TutorialNearbyGameChallengeViewModel : ViewModel
	{
		public TutorialNearbyGameChallengeViewModel ()
		{
		}


		public string LocalizedStep_1 { get { return Catalog.GetString ("Swipe to view the next gamer!", "https://translations.example/translation/2015_August_V1/Games/TutorialNearbyGameChallengeViewModel_LocalizedStep_1.png"); } }
		/// <summary>
		/// The location label is a fixed translated string; nothing is read from the device.
		/// </summary>
		public string LocalizedEarthLocation { get { return Catalog.GetString ("Earth", "https://translations.example/translation/2015_August_V1/Games/TutorialNearbyGameChallengeViewModel_LocalizedEarthLocation.png"); } }

		/// <summary>
		/// The two demo player names are separate entries, so each can be translated independently.
		/// </summary>
		public string LocalizedOmletAIPlayer { get { return Catalog.GetString ("Omlet AI", "https://translations.example/translation/2015_August_V1/Games/TutorialNearbyGameChallengeViewModel_LocalizedOmletAIPlayer.png"); } }
		public string LocalizedOmletRobotPlayer { get { return Catalog.GetString ("Omlet Robot", "https://translations.example/translation/2015_August_V1/Games/TutorialNearbyGameChallengeViewModel_LocalizedOmletRobotPlayer.png"); } }

		public string LocalizedTutorialText { get { return Catalog.GetString ("Select your competition by pressing the CHALLENGE button, then play the game!", "https://translations.example/translation/2015_August_V1/Games/TutorialNearbyGameChallengeViewModel_LocalizedTutorialText.png"); } }
	}
}
