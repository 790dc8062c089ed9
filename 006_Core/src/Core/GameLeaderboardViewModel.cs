/*
 * Builds the rows of a game leaderboard, either for the player's current location or worldwide,
 * and reports the player's own high score. ReloadMyScoreAndLeaderboard first settles on a
 * location. In local mode it requests one when none is cached. DoReload then fetches the top
 * scores into Items and only afterwards fetches the player's high score, appending nearby similar
 * scores below a separator row. Callers learn the outcome through the exists and not-exists
 * callbacks. ScoreResponseItem and LeaderboardScoreItem wrap server responses and format ranks,
 * scores, names and profile images for display.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Vernacular;
using Gartevia;
using Core.Nearby;
using Core.Html;

namespace Core
{
    /// <summary>
    /// This view model class represents a view model for Game Leaderboard List View.
    /// </summary>
    public class GameLeaderboardViewModel : ViewModelList<LeaderboardScoreItem>
    {
        private readonly LDItemId _GameId;
        private string _Title;
		/// <summary>
		/// Fixed at construction; it selects local or global requests, the title, and which
		/// similar-score list is merged.
		/// </summary>
		private readonly bool _IsLocal;
		private IContextProvider _Context;
		private ScoreResponseItem _MyHighScoreItem;

		public GameLeaderboardViewModel (IContextProvider context, LDItemId gameId, bool isLocal) : base(null)
        {
			_Context = context;
            _GameId = gameId;
			_IsLocal = isLocal;
			if (_IsLocal) {
				// Placeholder until LoadScores replaces it with the location name from the server;
				// the global title is never changed.
				_Title = "-";
			}
			else {
				_Title = Catalog.GetString("World", 
					"String to represent a global location ; https://translations.example/translation/2015_August_V1/Games/GameLeaderboardViewModel_GameLeaderboardViewModel.png");
			}
			Items = new List<LeaderboardScoreItem> ();
        }
        
        public string Title
        {
            get { return _Title; }
        }

		/// <summary>
		/// Index of the row whose account equals the signed-in account, skipping separator rows,
		/// whose entries are blank. With no match it falls back to the last row, so an empty list
		/// yields -1.
		/// </summary>
		public int OwnedItemIndex {
			get {
				var myAccount = AppSupport.Shared.MyAccount;
				for (int i = 0; i < Items.Count; ++i) {
					var item = Items [i];
					if (item.IsControlItem)
						continue;
					
					if (myAccount == item.ScoreEntry.Account) {
						return i;
					}
				}
				return Items.Count - 1;
			}
		}

        public void ReloadMyScoreAndLeaderboard(Action<ScoreResponseItem> MyScoreExistsAction, Action MyScoreNotExistAction, Action LocationNotExistAction = null)
        {
			// Local mode needs a location. When none is cached it asks GamesUtil for one and
			// reloads only on success; otherwise it calls LocationNotExistAction if one was given.
			// Global mode takes the location without that check.
			if (_IsLocal) {
				var location = GamesUtil.CurrentLocation;
				if (location == null) {
					GamesUtil.CacheLocationIfNeeded(_Context, true,
						(Location newLocation) => {
							DoReload(MyScoreExistsAction, MyScoreNotExistAction, newLocation);
						},
						(Location previousLocation) => {
							if (LocationNotExistAction != null)
								LocationNotExistAction();
						});
				}
				else {
					DoReload(MyScoreExistsAction, MyScoreNotExistAction, location);
				}
			}
			else {
				var location = GamesUtil.CurrentLocationIgnoreInvalid;
				DoReload(MyScoreExistsAction, MyScoreNotExistAction, location);
			}
        }

		private void DoReload(Action<ScoreResponseItem> MyScoreExistsAction, Action MyScoreNotExistAction, Location location)
		{
			// The high-score fetch runs as a continuation so its similar scores are appended after
			// LoadScores has replaced Items; in the other order the top-score list would overwrite
			// the merged rows. The continuation runs whether or not LoadScores succeeded.
			LoadScores(location.Lat, location.Lng).ContinueWith((t) => {
				ReloadMyScore(MyScoreExistsAction, MyScoreNotExistAction, location);
			});
		}

		/// <summary>
		/// Appends scores near the player's that fall below the top list. Only entries ranked after
		/// the last row are kept, so no rank shows twice. If the top list ends at rank 10 and the
		/// similar ranks are 8 to 14, ranks 11 to 14 go beneath a separator row. An empty list
		/// gives a threshold of -1, which keeps every ranked entry.
		/// </summary>
		private void mergeSimilarScores(ScoreResponseItem highscoreItem)
		{
			long lastTopRank = -1;
			if (Items.Count > 0) 		
				lastTopRank = Items[Items.Count - 1].ScoreEntry.Rank == null ? -1 : (long)Items[Items.Count - 1].ScoreEntry.Rank;

			List<LDScoreBoardEntry> similarScores;
			if (_IsLocal) {
				if (highscoreItem == null || highscoreItem.ScoreResponse == null || highscoreItem.ScoreResponse.LocalSimilarScores == null) {
					return;
				}
				similarScores = highscoreItem.ScoreResponse.LocalSimilarScores
					.Where(x => x != null && x.Rank != null && x.Rank > lastTopRank).ToList();
			}
			else {
				if (highscoreItem == null || highscoreItem.ScoreResponse == null || highscoreItem.ScoreResponse.GlobalSimilarScores == null) {
					return;
				}
				similarScores = highscoreItem.ScoreResponse.GlobalSimilarScores
					.Where(x => x != null && x.Rank != null && x.Rank > lastTopRank).ToList();
			}
			if (similarScores != null && similarScores.Count > 0) {
				var similarItems = new List<LeaderboardScoreItem>();
				// Separator row marking the gap between the top list and the similar scores; its
				// entry is empty.
				similarItems.Add(new LeaderboardScoreItem(new LDScoreBoardEntry(), true));
				similarItems.AddRange(GetScoreItems(similarScores).ToList());
				Items = Items.Concat(similarItems).ToList();
			}
		}

		private async void ReloadMyScore(Action<ScoreResponseItem> MyScoreExistsAction, Action MyScoreNotExistAction, Location location)
		{
			LDScoreResponse scoreResponse = await GamesUtil.GetHighScore(_GameId, location.Lat, location.Lng, null, true);

			bool scoreExists = false;
			// Existence is judged by the global rank and score, even in local mode.
			if (scoreResponse != null && scoreResponse.GlobalRank != null && scoreResponse.GlobalScore != null)
			{
				scoreExists = true;
			}
			if (scoreExists)
			{
				var highscoreItem = new ScoreResponseItem(scoreResponse);
				this._MyHighScoreItem = highscoreItem;
				mergeSimilarScores(highscoreItem);
				// The callbacks go through DispatchAdapter rather than running directly on the
				// thread that resumed after the await.
				new DispatchAdapter().Invoke
				(
					() =>
					{
						MyScoreExistsAction(highscoreItem);
					}
				);
			}
			else
			{
				new DispatchAdapter().Invoke
				(
					() =>
					{
						MyScoreNotExistAction();
					}
				);
			}
		}

		private List<LeaderboardScoreItem> GetScoreItems(List<LDScoreBoardEntry> scoreEntries) {
			List<LeaderboardScoreItem> res = new List<LeaderboardScoreItem>();
			foreach(LDScoreBoardEntry scoreEntry in scoreEntries){

				LeaderboardScoreItem item = new LeaderboardScoreItem(scoreEntry, false);
				res.Add(item);
			}
			return res;
		}

		private async Task LoadScores(double lat, double lng)
		{
			if (_IsLocal) {
				// Local requests also return the area's name, which becomes the title.
				LDScoresResponse scoresResponse = await GamesUtil.GetTopScores(_GameId, true, lat, lng);
				if (scoresResponse != null) {
					_Title = scoresResponse.LocationName;
					Items = GetScoreItems(scoresResponse.Scores);
				}
			}
			else {
				LDScoresResponse scoresResponse = await GamesUtil.GetTopScores(_GameId, false, lat, lng);
				if (scoresResponse != null) {
					Items = GetScoreItems(scoresResponse.Scores);
				}
			}
		}

		public string NotAvailableString {
			get { return "N/A"; }
		}

		public string LocalizedYouBlockedThisPerson {
			get {
				return Catalog.GetString("You blocked this person.", "https://translations.example/translation/2015_August_V1/Games/GameLeaderboardViewModel_LocalizedYouBlockedThisPerson.png");
			}
		}
	}

	/// <summary>
	/// Wraps one high-score response for display. Each string is a localized N/A when its value is
	/// null; otherwise it is the number with group separators in the current culture, e.g. 1234567
	/// becomes 1,234,567 under English settings.
	/// </summary>
	public class ScoreResponseItem
	{
		private LDScoreResponse _ScoreResponse;

		public ScoreResponseItem(LDScoreResponse response)
		{
			this._ScoreResponse = response;
		}

		public LDScoreResponse ScoreResponse {
			get { return _ScoreResponse; }
		}

		public string DisplayGlobalRankString
		{
			get
			{
				return _ScoreResponse.GlobalRank == null ? Catalog.GetString("N/A", "https://translations.example/translation/2015_August_V1/Games/GameLeaderboardViewModel_NotAvailableString.png") : ((long)_ScoreResponse.GlobalRank).ToString("n0"); 
			}
		}

		public string DisplayGlobalScoreString
		{
			get
			{
				return _ScoreResponse.GlobalScore == null ? Catalog.GetString("N/A", "https://translations.example/translation/2015_August_V1/Games/GameLeaderboardViewModel_NotAvailableString.png") : ((double)_ScoreResponse.GlobalScore).ToString("n0");
			}
		}

		public string DisplayLocalRankString
		{
			get
			{
				return _ScoreResponse.LocalRank == null ? Catalog.GetString("N/A", "https://translations.example/translation/2015_August_V1/Games/GameLeaderboardViewModel_NotAvailableString.png") : ((long)_ScoreResponse.LocalRank).ToString("n0");
			}
		}

		public string DisplayLocalScoreString
		{
			get
			{
				return _ScoreResponse.LocalScore == null ? Catalog.GetString("N/A", "https://translations.example/translation/2015_August_V1/Games/GameLeaderboardViewModel_NotAvailableString.png") : ((double)_ScoreResponse.LocalScore).ToString("n0");
			}
		}
	}

	public class LeaderboardScoreItem
	{
		private LDScoreBoardEntry _ScoreEntry;
		private bool _IsControlItem;

		public LeaderboardScoreItem(LDScoreBoardEntry scoreEntry, bool isControlItem = false) {
			this._ScoreEntry = scoreEntry;
			this._IsControlItem = isControlItem;
		}

		public LDScoreBoardEntry ScoreEntry {
			get { return _ScoreEntry; }
		}

		public bool IsControlItem {
			get { return _IsControlItem; }
		}

		/// <summary>
		/// Empty for unranked entries, including the separator row.
		/// </summary>
		public string DisplayRank
		{
			get
			{
				return _ScoreEntry.Rank == null ? string.Empty : _ScoreEntry.Rank.ToString();
			}
		}

		public byte[] ProfileHash
		{
			get
			{
				// Uses the entry's decrypted hash if present, else one derived from the picture
				// link. When a link exists, each read also registers that link as a permanent JPEG
				// blob source under the storage lock, passing the entry's own decrypted hash.
				var hash = _ScoreEntry.ProfileDecryptedHash ?? GarteviaBlobProcessor.HashForGarteviaUrl(_ScoreEntry.ProfilePictureLink);
				if (_ScoreEntry.ProfilePictureLink != null) {
					Core.App.Shared.Storage.Locked (sc => {
						sc.Blob.EnsurePermanentBlobSource (
							_ScoreEntry.ProfilePictureLink,
							_ScoreEntry.ProfileDecryptedHash,
							"image/jpeg"
						);
					});
				}
				return hash;
			}
		}

		public string DisplayName
		{
			get
			{
				// Falls back to the account when the profile name is null or empty.
				return string.IsNullOrEmpty(_ScoreEntry.ProfileName) ? _ScoreEntry.Account : _ScoreEntry.ProfileName;
			}
		}

		public string DisplayScore
		{
			get
			{
				// Invariant culture keeps the separator a comma whatever the device language; n0
				// also rounds, so 1234.6 shows as 1,235.
				return _ScoreEntry.Score == null ? string.Empty : ((double)_ScoreEntry.Score).ToString("n0", System.Globalization.CultureInfo.InvariantCulture);
			}
		}
	}
}
