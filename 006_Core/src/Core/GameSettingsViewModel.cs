namespace Core
{
	/// <summary>
	/// This class exposes games opt-in state and localized labels for the game settings screen.
	/// </summary>
	public class GameSettingsViewModel : ViewModel
	{
		public GameSettingsViewModel ()
		{
		}			

		public bool IsOptedIn { 
			get
			{
				bool? arg = GamesUtil.IsOptedIn;
				// An unset opt-in value counts as not opted in.
				return arg.HasValue ? arg.Value : false;
			} 
		}

		/// <summary>
		/// Opts to gaming.
		/// </summary>
		/// <param name="IsOptedIn">If set to <c>true</c> is opt in gaming.</param>
		public void OptInToGaming(bool IsOptedIn) {
			// This call is not awaited, and its exceptions are ignored, so callers cannot tell
			// whether the change was stored.
			GamesUtil.OptInToGaming (IsOptedIn, true).IgnoreExceptions (true);
		}

		/// <summary>
		/// Gets the localize omlet arcard string.
		/// </summary>
		/// <value>The localized omlet arcade.</value>
		public string LocalizedOmletArcade { 
			get
			{
				// The second argument is passed to the catalog lookup along with the text.
				return Vernacular.Catalog.GetString ("Omlet Arcade", "https://translations.example/translation/2015_August_V1/Games/GameSettingsViewModel_LocalizedOmletArcade.png"); 
			}
		}
		/// <summary>
		/// Gets the localized accept challenge.
		/// </summary>
		/// <value>The localized accept challenge.</value>
		public string LocalizedAcceptChallenge { 
			get
			{
				return Vernacular.Catalog.GetString ("Accept challenge", "https://translations.example/translation/2015_August_V1/Games/GameSettingsViewModel_LocalizedAcceptChallenge.png"); 
			}
		}
	}
}
