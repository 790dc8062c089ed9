/*
 * Shows a sent challenge: it holds the opponent id, the game and a score given at construction,
 * and exposes them to the view together with fixed localized labels. The opponent's profile is not
 * fetched in the constructor. It is loaded on the first call to GetContactProfile and then kept in
 * _OpponentProfile for later calls. All labels are read through Catalog each time their getter
 * runs, so they follow the current translation.
 */
using Gartevia;
using System;
using System.Threading.Tasks;
using Vernacular;

namespace Core
{
    public class ChallengeSentViewModel : ViewModel
    {
        private string _OpponentId;
        private long _Score;
        private LDContactProfile _OpponentProfile;
        private ElvoraAppItem _ChallengeGame;

        public ChallengeSentViewModel(string opponentId, ElvoraAppItem challengeGame, long score)
        {
            _OpponentId = opponentId;
            _Score = score;
            _ChallengeGame = challengeGame;
        }

        /// <summary>
        /// Lazy cache: the first call awaits GamesUtil.GetAccountProfile and stores the result, and
        /// later calls return the stored profile without another request. A null result is not
        /// kept, so the next call fetches again. Calls that overlap before the first fetch
        /// completes each start their own fetch, and the last one to finish wins the field.
        /// </summary>
        public async Task<LDContactProfile> GetContactProfile()
        {
            if (_OpponentProfile == null)
                _OpponentProfile = await GamesUtil.GetAccountProfile(_OpponentId);
            return _OpponentProfile;
        }

        public ElvoraAppItem ChallengeGame { get { return _ChallengeGame; } }

        public string OpponentId { get { return _OpponentId; } }

        /// <summary>
        /// Turns the score passed to the constructor into text with long.ToString, for example 1500
        /// becomes "1500", with no grouping separators.
        /// </summary>
        public string EnemyScore { get { return _Score.ToString(); } }

        public string LocalizedYourScore
        {
            get
            {
                return Catalog.GetString("Your score", "https://screenshots.example/translation/2015_August_V1/Games/ChallengeSentViewModel_LocalizedYourScore.png");
            }
        }
        
        public string LocalizedChallengeAlreadySent
        {
            get
            {
                return Catalog.GetString("Challenge successfully sent!", "https://screenshots.example/translation/2015_August_V1/Games/ChallengeSentViewModel_LocalizedChallengeAlreadySent.png");
            }
        }

        public string LocalizedNetworkErrorTitle
        {
            get
            {
                return Catalog.GetString("Server Error!", null);
            }
        }

        public string LocalizedNetworkError
        {
            get
            {
                return Catalog.GetString("Please try again later!", null);
            }
        }

        public string LocalizedRequest
        {
            get
            {
                return Catalog.GetString("REQUEST", "https://screenshots.example/translation/2015_August_V1/Games/ChallengeSentViewModel_LocalizedRequest.png");
            }
        }

        public string LocalizedMessage
        {
            get
            {
                return Catalog.GetString("MESSAGE", "https://screenshots.example/translation/2015_August_V1/Games/ChallengeSentViewModel_LocalizedMessage.png");
            }
        }

        public string LocalizedClose
        {
            get
            {
                return Catalog.GetString("CLOSE", "https://screenshots.example/translation/2015_August_V1/Games/ChallengeSentViewModel_LocalizedClose.png");
            }
        }

        public string LocalizedWaiting
        {
            get
            {
                return Catalog.GetString("Waiting", "https://screenshots.example/translation/2015_August_V1/Games/ChallengeSentViewModel_LocalizedWaiting.png");
            }
        }

        public string LocalizedOmletRobot
        {
            get
            {
                return Catalog.GetString("Omlet Robot", "https://screenshots.example/translation/2015_August_V1/Games/ChallengeSentViewModel_LocalizedOmletRobot.png");
            }
        }

        public string LocalizedVS
        {
            get
            {
                return Catalog.GetString("VS.", "https://screenshots.example/translation/2015_August_V1/Games/ChallengeSentViewModel_LocalizedVS.png");
            }
        }

        public string LocalizedTutorialText
        {
            get
            {
                return Catalog.GetString("Once the person answers the challenge, you'll be notified.", "https://screenshots.example/translation/2015_August_V1/Games/ChallengeSentViewModel_LocalizedTutorialText.png");
            }
        }
    }
}
