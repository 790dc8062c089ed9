/*
 * Builds the best-scores list for one gamer id. Each attach rebuilds it from the first twelve
 * games of the shared games list view model. Each game is wrapped in a GameScoreItem and its high
 * score for this gamer is fetched one game at a time. Items with a ranked result are counted as
 * played and go through UpdateTopList once the list is non-empty; the rest are appended. The class
 * also exposes localized labels, the opt-in state and whether the gamer id is the signed-in
 * account. GameScoreRankComparer defines the rank order for scored items.
 */
using System;
using System.Collections.Generic;
using Gartevia;
using Core.Nearby;


namespace Core
{
    public partial class GamerBestScoresViewModelList : ViewModelList<GameScoreItem>
    {
        string _GamerId;
        /// <summary>
        /// Null means the opt-in state is unknown. IsUserOptedIn reports false for null, yet
        /// ReloadGameScores still requests scores for it; only an explicit false skips the
        /// requests.
        /// </summary>
        bool? _IsUserOptedIn;
        GamesListViewModel _GamesListViewModel;
        /// <summary>
        /// Counts only games that returned a ranked score. The count is reset at the start of each
        /// reload.
        /// </summary>
        int _CountOfGamePlayedItems;

        public GamerBestScoresViewModelList (string gamerId, GamesListViewModel gamesListViewModel) : base(null)
        {
            _GamerId = gamerId;
            _GamesListViewModel = gamesListViewModel;
        }

        public int CountOfGamePlayedItems {
            get {
                return _CountOfGamePlayedItems;
            }
        }

        public string LocalizedGamePlayed {
            get {
                return Vernacular.Catalog.GetString ("Games played", comment: "this attribute is used to tell gamer how many games already played. ; https://translations.example/translation/2015_August_V1/Games/GamerBestScoresViewModelList_LocalizedGamePlayed.png");
            }
        }

        public string LocalizedPersonalBestDesc {
            get {
                // Appends ": " to the translated text so a score can follow directly, as in
                // "Personal Best: 1200".
                return Vernacular.Catalog.GetString ("Personal Best", comment: "personal best game score. ; https://translations.example/translation/2015_August_V1/Games/GamerBestScoresViewModelList_LocalizedPersonalBestDesc.png") + ": ";
            }
        }

        public string LocalizedMyBestDesc {
            get {
                return Vernacular.Catalog.GetString ("My Best", comment: "My best game score. ; https://translations.example/translation/2015_August_V1/Games/GamerBestScoresViewModelList_LocalizedMyBestDesc.png");
            }
        }

        public bool IsUserOptedIn {
            get {
                // Collapses the nullable flag so that both null and false read as not opted in.
                return _IsUserOptedIn != null && (bool)_IsUserOptedIn;
            }
        }

        public string LocalizedNoScore {
            get {
                return Vernacular.Catalog.GetString ("No Score Yet!", comment: "gamer haven't played this game, so show no score yet! ; https://translations.example/translation/2015_August_V1/Games/GamerBestScoresViewModelList_LocalizedNoScore.png");
            }
        }

        public string LocalizedPlayNow {
            get {
                return Vernacular.Catalog.GetString ("PLAY NOW", comment: "play a game immediately ; https://translations.example/translation/2015_August_V1/Games/GamerBestScoresViewModelList_LocalizedPlayNow.png");
            }
        }

        public string LocalizedThisUserHasTurnedOffChallenges {
            get {
                return Vernacular.Catalog.GetString ("This user has turned off challenges.", comment: "https://translations.example/translation/2015_August_V1/Games/GamerBestScoresViewModelList_LocalizedThisUserHasTurnedOffChallenges.png");
            }
        }

        public bool IsMyAccount {
            get {
                // string.Equals on two strings compares ordinally and is case-sensitive. An id of
                // null or "" never counts as the signed-in account.
                if (!string.IsNullOrEmpty (_GamerId) && string.Equals (_GamerId, AppSupport.Shared.MyAccount)) {
                    return true;
                }
                return false;
            }
        }

        protected override void OnAttach ()
        {
            // Runs on every attach, and the async void reload is not awaited. Items therefore fill
            // in while the view is already attached.
            ReloadGameScores ();
        }

        protected override void OnDetach ()
        {
        }

        /// <summary>
        /// Runs in two passes: it first wraps up to twelve apps with their local-score flag, then
        /// awaits one high-score request per item in order. Results are added as each request
        /// completes.
        /// </summary>
        async void ReloadGameScores ()
        {
            var list = new List<GameScoreItem> ();
            int indexCount = 0;
            // Items and the played counter are replaced before any await, so an earlier attach's
            // results never carry over into this reload.
            Items = new List<GameScoreItem> ();
            _CountOfGamePlayedItems = 0;
            // The last stored location goes with each score request.
            var location = GamesUtil.CurrentLocationIgnoreInvalid;

            foreach (var app in _GamesListViewModel.Items) {
                // Caps the list at twelve games; a games list of 20 entries yields items for only
                // the first 12.
                if (indexCount >= 12) {
                    break;
                }
                var gameScoreItem = new GameScoreItem (app);
                // The local-score flag comes from HasLocalGameScore for the app's item id and is
                // set before any request is made.
                gameScoreItem.HasLocalScore = HasLocalGameScore (app.ItemId);
                list.Add (gameScoreItem);
                indexCount++;
            }

            foreach (var item in list) {
                // Each request is awaited in turn, so twelve games make twelve sequential round
                // trips. With _IsUserOptedIn set to false, no request is made and the response is
                // null.
                var gameScoreResponse = (_IsUserOptedIn == null || (bool)_IsUserOptedIn) ? await GamesUtil.GetHighScore (item.ElvoraAppItem.ItemId, location.Lat, location.Lng, _GamerId) : null;
                //  sum up score
                if (Items.Count == 0) {
                    // The first result always goes in through Add, whether ranked or not. An
                    // unranked first item gets a fresh LDScoreResponse, so its HasScore follows
                    // that object's GlobalScore.
                    if (gameScoreResponse != null && gameScoreResponse.GlobalRank != null) {
                        _CountOfGamePlayedItems++;

                        item.ScoreResponse = gameScoreResponse;
                        Add (item);
                    } else {
                        item.ScoreResponse = new LDScoreResponse ();
                        Add (item);
                    }
                } else {
                    // Later ranked results go to UpdateTopList instead of Add. "Played" is decided
                    // by GlobalRank, while the item's HasScore follows GlobalScore, so the two
                    // checks can differ.
                    if (gameScoreResponse != null && gameScoreResponse.GlobalRank != null) {
                        _CountOfGamePlayedItems++;

                        item.ScoreResponse = gameScoreResponse;
                        UpdateTopList (item);
                    } else {
                        gameScoreResponse = new LDScoreResponse ();
                        Add (item);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Orders scored items ahead of unscored ones. Among scored items, a GlobalScore of zero sorts
    /// after any nonzero score, and otherwise a lower GlobalRank comes first.
    /// </summary>
    class GameScoreRankComparer : Comparer<GameScoreItem>
    {
        public override int Compare (GameScoreItem x, GameScoreItem y)
        {
            if (x.HasScore && y.HasScore) {
                if (x.ScoreResponse.GlobalScore == 0 && x.ScoreResponse.GlobalScore != null && y.ScoreResponse.GlobalScore == 0 && y.ScoreResponse.GlobalScore != null) {
                    return 0;
                }
                // When both items are scored, x with score 0 against y with score 500 returns 1,
                // placing x after y.
                if (x.ScoreResponse.GlobalScore == 0 && x.ScoreResponse.GlobalScore != null) {
                    return 1;
                } else if (y.ScoreResponse.GlobalScore == 0 && y.ScoreResponse.GlobalScore != null) {
                    return -1;
                }

                // Ranks 2 and 9 compare as -1, so rank 2 sorts first. Equal ranks compare as 0.
                if (x.ScoreResponse.GlobalRank != null && y.ScoreResponse.GlobalRank != null && x.ScoreResponse.GlobalRank > y.ScoreResponse.GlobalRank) {
                    return 1;
                } else if (x.ScoreResponse.GlobalRank == y.ScoreResponse.GlobalRank) {
                    return 0;
                }
                return -1;
            } else {
                // move no score item to last
                if (!x.HasScore && y.HasScore) {
                    return 1;
                } else if (x.HasScore && !y.HasScore) {
                    return -1;
                }
                // Two unscored items compare equal and keep no defined order between them.
                return 0;
            }
        }
    }
}
