/*
 * Holds the translated texts for the prompt shown to a user who has no profile picture. These are
 * warning and success titles, the explanation that gamers cannot challenge the user without a
 * picture, the set and change actions, and the camera, gallery and search source choices. Every
 * property looks its text up through Catalog when read, and the class keeps no state.
 */
using System.Dynamic;
using Gartevia;
using Core.Http;
using Core.Html;
using Core.Model;
using System.Text;
using Newtonsoft.Json.Linq;
using Xamarin.Geolocation;
using Vernacular;
using Xamarin.Media;
using Xamarin.Auth;
using System.Runtime.CompilerServices;

namespace Core
{
	public class NoProfileThumbnailPromptViewModel : ViewModel
	{
		public NoProfileThumbnailPromptViewModel ()
		{
		}

		/// <summary>
		/// These are two alternative titles, one for the warning and one for completed setup.
		/// </summary>
		public string LocalizedUhOh { get { return Catalog.GetString ("Uh Oh", "https://translations.example/translation/2015_August_V1/Games/NoProfileThumbnailPromptViewModel_LocalizedUhOh.png"); } }
		public string LocalizedCongratulations { get { return Catalog.GetString ("Congratulations!", "https://translations.example/translation/2015_August_V1/Games/NoProfileThumbnailPromptViewModel_LocalizedCongratulations.png"); } }

		public string LocalizedGamersWillNotAbleToChallengeYou { get { return Catalog.GetString ("Gamers will not able to challenge you unless you set your profile picture.", "https://translations.example/translation/2015_August_V1/Games/NoProfileThumbnailPromptViewModel_LocalizedGamersWillNotAbleToChallengeYou.png"); } }
		/// <summary>
		/// This text tells the user the setting must be completed before moving on.
		/// </summary>
		public string LocalizedSettingCompleted{ get { return Catalog.GetString ("You have to complete the setting.", "https://translations.example/translation/2015_August_V1/Games/NoProfileThumbnailPromptViewModel_LocalizedSettingCompleted.png"); } }

		/// <summary>
		/// There are separate labels for setting a first picture and for replacing an existing one.
		/// </summary>
		public string LocalizedSetProfilePicture { get { return Catalog.GetString ("Set your profile picture", "https://translations.example/translation/2015_August_V1/Games/NoProfileThumbnailPromptViewModel_LocalizedSetProfilePicture.png"); } }
		public string LocalizedChangeProfilePicture { get { return Catalog.GetString ("Change your profile picture", "https://translations.example/translation/2015_August_V1/Games/NoProfileThumbnailPromptViewModel_LocalizedChangeProfilePicture.png"); } }

		/// <summary>
		/// These are the three picture source labels, each translated on its own.
		/// </summary>
		public string LocalizedCamera { get { return Catalog.GetString ("Camera", "https://translations.example/translation/2015_August_V1/Games/NoProfileThumbnailPromptViewModel_LocalizedCamera.png"); } }
		public string LocalizedGallery { get { return Catalog.GetString ("Gallery", "https://translations.example/translation/2015_August_V1/Games/NoProfileThumbnailPromptViewModel_LocalizedGallery.png"); } }
		public string LocalizedSearch { get { return Catalog.GetString ("Search", "https://translations.example/translation/2015_August_V1/Games/NoProfileThumbnailPromptViewModel_LocalizedSearch.png"); } }
	}
}
