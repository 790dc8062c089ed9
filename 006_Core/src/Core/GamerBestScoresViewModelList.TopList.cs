using System.Collections.Generic;
using Gartevia;

namespace Core
{
    public partial class GamerBestScoresViewModelList
    {
        /// <summary>
        /// Puts a ranked game at its place in the list, in GameScoreRankComparer's order (scored
        /// games by global rank, a zero score after them, unscored games last).
        /// </summary>
        void UpdateTopList (GameScoreItem item)
        {
            var comparer = new GameScoreRankComparer ();
            var items = new List<GameScoreItem> (Items);
            var index = items.FindIndex (x => comparer.Compare (item, x) < 0);
            items.Insert (index < 0 ? items.Count : index, item);
            Items = items;
        }

        /// <summary>
        /// Whether this device holds a score of its own user's for the game: a high score it
        /// posted, which carries the game's encoded id (GameHighScoreResultViewModel).
        /// </summary>
        static bool HasLocalGameScore (LDItemId gameId)
        {
            var key = gameId.CreateKey ();
            return App.Shared.Storage.Locked (sc => sc.App.HasOwnHighScore (key));
        }
    }
}
