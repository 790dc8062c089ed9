/*
 * Pairs one app entry with its fetched score response for the best-scores list, and keeps HasScore
 * in step with that response.
 */
using Gartevia;


namespace Core
{
    public class GameScoreItem
    {
        LDScoreResponse _ScoreResponse;

        public GameScoreItem (ElvoraAppItem elvoraAppItem)
        {
            ElvoraAppItem = elvoraAppItem;
            HasScore = false;
            HasLocalScore = false;
            _ScoreResponse = null;
        }

        public ElvoraAppItem ElvoraAppItem { get; set; }

        public bool HasScore { get; set; }

        /// <summary>
        /// The getter is private, so other classes can set this flag but never read it back.
        /// </summary>
        public bool HasLocalScore { set; private get; }

        public LDScoreResponse ScoreResponse {
            get {
                return _ScoreResponse;
            }
            set {
                _ScoreResponse = value;
                // HasScore turns true only when a non-null response with a non-null GlobalScore is
                // assigned. Assigning null, or a response whose GlobalScore is null, turns it
                // false.
                if (value != null && _ScoreResponse.GlobalScore != null) {
                    HasScore = true;
                } else {
                    HasScore = false;
                }
            }
        }
    }
}
