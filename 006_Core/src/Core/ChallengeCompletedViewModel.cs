/*
 * Builds the data for one game challenge's result screen. The constructor looks the challenge up
 * from its encoded id and keeps the score the local player just made. OpponentId, both score
 * strings and _ChallengeStatus branch on IsReceiver, so the same challenge is read from whichever
 * side the local player is on. The opponent's profile is fetched lazily and kept once found, while
 * IsContact checks local storage for the opponent. The remaining getters return localized strings
 * for the screen.
 */
using Core.Model;
using System;
using System.Threading.Tasks;
using Core.Html;
using Vernacular;

namespace Core
{
    public class ChallengeCompletedViewModel : ViewModel
    {
        // Challenge Completed
        GameChallenge   _GameChallenge;
        /// <summary>
        /// The local player's score as passed in. It is read only when the local player is the
        /// receiver, and -1 in a pending match counts as running away.
        /// </summary>
        long            _Score;
        
        /// <summary>
        /// The outcome from the local player's view. _ChallengeStatus picks one value, and InADraw
        /// is also its fallback for states it does not handle.
        /// </summary>
        public enum ChallengeStatus
        {
            InADraw,
            YouLose,
            YouWin,
            YouRunAway,
            TheyRunAway
        };

        public ChallengeCompletedViewModel(string encodedChallengeId, long score)
        {
            _GameChallenge  = GamesUtil.GetChallenge(encodedChallengeId);
            _Score          = score;
        }

        public GameChallenge Challenge       { get { return _GameChallenge; } }


        Gartevia.LDContactProfile _OpponentProfile;

        /// <summary>
        /// Returns the cached profile once one has been fetched. A null result or a thrown
        /// exception leaves the cache empty, so the next call asks GamesUtil again. Calls that
        /// overlap before the first fetch finishes each make their own request.
        /// </summary>
        public async Task<Gartevia.LDContactProfile> GetContactProfile()
        {
            // If it's null, wait for it!
            if (_OpponentProfile == null)
            {
                _OpponentProfile = await GamesUtil.GetAccountProfile(OpponentId);
            }

            return _OpponentProfile;
        }

        public string OpponentId       
        {
            get
            {
                // The opponent is whichever side the local player is not: a receiver faces the
                // sender, and a sender faces the receiver.
                return _GameChallenge.IsReceiver
                    ? _GameChallenge.SenderId
                    : _GameChallenge.ReceiverId;
            }
        }

        public string YouScore 
        { 
            get
            {
                // As receiver, the value is the score passed to the constructor, not one taken
                // from the challenge record. As sender, it is the stored SenderScore.
                return _GameChallenge.IsReceiver
                    ? _Score.ToString()
                    : _GameChallenge.SenderScore.ToString();
            }
        }

        public string EnemyScore
        { 
            get
            {
                // Mirrors YouScore, but both branches read the challenge record: a receiver sees
                // SenderScore and a sender sees ReceiverScore.
                return _GameChallenge.IsReceiver
                    ? _GameChallenge.SenderScore.ToString()
                    : _GameChallenge.ReceiverScore.ToString();
            }
        }

        public ChallengeStatus _ChallengeStatus
        {
            get
            {
                // The receiver side covers Completed, Rejected/NoResponse and Pending. The sender
                // side covers only Completed and Rejected/NoResponse.
                if (_GameChallenge.IsReceiver)
                {
                    // Completed!
                    if (_GameChallenge.State == MatchState.Completed)
                    {
                        // A completed match follows the stored Winner field; any Winner other than
                        // Sender or Receiver counts as a draw.
                        if (_GameChallenge.Winner == MatchWinner.Sender)
                        {
                            return ChallengeStatus.YouLose;
                        }
                        else if (_GameChallenge.Winner == MatchWinner.Receiver)
                        {
                            return ChallengeStatus.YouWin;
                        }
                        else
                        {
                            return ChallengeStatus.InADraw;
                        }
                    }
                    else if (_GameChallenge.State == MatchState.Rejected || _GameChallenge.State == MatchState.NoResponse)
                    {
                        // A receiver who rejected the challenge or never answered is the one who
                        // ran away.
                        return ChallengeStatus.YouRunAway;
                    }
                    else if (_GameChallenge.State == MatchState.Pending)
                    {
                        // It's pending, let's check
                        if (_Score == -1)
                        {
                            // A score of -1 in a pending match means the receiver left without a
                            // result.
                            return ChallengeStatus.YouRunAway;
                        }
                        else
                        {
                            // In a pending match the local score is compared with the sender's.
                            // For SenderScore 120, a score of 95 gives YouLose, 150 gives YouWin
                            // and 120 gives InADraw.
                            if (_GameChallenge.SenderScore > _Score)
                            {
                                return ChallengeStatus.YouLose;
                            }
                            else if (_GameChallenge.SenderScore < _Score)
                            {
                                return ChallengeStatus.YouWin;
                            }
                            else
                            {
                                return ChallengeStatus.InADraw;
                            }
                        }
                    }
                }
                else
                {
                    if (_GameChallenge.State == MatchState.Completed)
                    {
                        // From the sender's side the winner mapping is the reverse of the receiver
                        // branch.
                        if (_GameChallenge.Winner == MatchWinner.Receiver)
                        {
                            return ChallengeStatus.YouLose;
                        }
                        else if (_GameChallenge.Winner == MatchWinner.Sender)
                        {
                            return ChallengeStatus.YouWin;
                        }
                        else
                        {
                            return ChallengeStatus.InADraw;
                        }
                    }
                    else if (_GameChallenge.State == MatchState.Rejected || _GameChallenge.State == MatchState.NoResponse)
                    {
                        // When the receiver rejected the challenge or did not respond, the sender
                        // sees the opponent as the one who ran away.
                        return ChallengeStatus.TheyRunAway;
                    }
                }

                // Reached for any state not matched above, including a challenge still pending
                // when viewed by its sender.
                return ChallengeStatus.InADraw;
            }
        }

        /// <summary>
        /// Checks whether the opponent's Gartevia identity exists in local storage. Any exception,
        /// including one from an unknown opponent id, gives false.
        /// </summary>
        public async Task<bool> IsContact()
        {
            // The lookup key is the string form of a RawIdentity built from OpponentId with the
            // Gartevia identity type, so only contacts stored under that type are found.
            try
            {
                var rawIdentity = RawIdentity.Create(OpponentId, RawIdentity.IdentityType.Gartevia);
                var contactIdentity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(rawIdentity.ToString()));
                return (contactIdentity != null);
            }
            catch (Exception e)
            {
                return false;
            }
        }
        
        /// <summary>
        /// Each localized getter calls Catalog.GetString on every read and caches nothing. The
        /// second argument is a note for translators, not displayed text.
        /// </summary>
        public string LocalizedNetworkErrorTitle    { get { return Catalog.GetString ("Server Error!", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedNetworkErrorTitle.png"); } }
        public string LocalizedNetworkError         { get { return Catalog.GetString ("Please try again later!", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedNetworkError.png"); } }
        public string LocalizedNoChat { get { return Catalog.GetString("You can't message this person unless the challenge was completed.", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedNoChat.png"); } }

        public string LocalizedYourScore            { get { return Catalog.GetString ("Your score", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedYourScore.png"); } }
        
        public string LocalizedCHALLENGE            { get { return Catalog.GetString ("CHALLENGE", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedCHALLENGE.png"); } }
        public string LocalizedMESSAGE            { get { return Catalog.GetString ("MESSAGE", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedMESSAGE.png"); } }
        public string LocalizedREMATCH              { get { return Catalog.GetString ("REMATCH", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedREMATCH.png"); } }
        public string LocalizedCHALLENGEAGAIN       { get { return Catalog.GetString ("CHALLENGE AGAIN", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedCHALLENGEAGAIN.png"); } }
        public string LocalizedDraw                 { get { return Catalog.GetString ("IT WAS A DRAW", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedDraw.png"); } }
        public string LocalizedYouRanAway           { get { return Catalog.GetString ("YOU RAN AWAY", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedYouRanAway.png"); } }
        public string LocalizedTheyRanAway          { get { return Catalog.GetString ("THEY RAN AWAY", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedTheyRanAway.png"); } }
        public string LocalizedWon                  { get { return Catalog.GetString ("YOU WON", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedWon.png"); } }
        public string LocalizedLose                 { get { return Catalog.GetString ("YOU LOSE", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedLose.png"); } }
        public string LocalizedUserDisableChallenge { get { return Catalog.GetString ("This user has turned off challenges.", "https://translations.example/translation/2015_August_V1/Games/ChallengeCompletedViewModel_LocalizedUserDisableChallenge.png"); } }


        /// <summary>
        /// Here the translator note describes the context in words.
        /// </summary>
        public string LocalizedOops            { get { return Catalog.GetString ("Oops!", "as in: Oops! there was a problem!"); } }
        public string LocalizedThereWasAProblem   { get { return Catalog.GetString ("There was a problem loading this challenge.", "the system could not load a received game challenge"); } }
    }

}
