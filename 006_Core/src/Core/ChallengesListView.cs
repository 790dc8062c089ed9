/*
 * Builds the challenge list screen. The outer view model checks the filter, creates one
 * ChallengesViewModelList for it and registers it, and it also supplies localized labels and
 * formatted phrases. The list loads nothing when it is constructed. When it is attached, it reads
 * pending or completed challenges from storage, removes entries whose other party is blocked, and
 * replaces Items. While it stays attached, each ChallengeUpdated event repeats that reload, and
 * detaching stops it.
 */
using System.Collections.Generic;
using System.Linq;
using System;
using Core.Model;
using Core.App;
using Vernacular;

namespace Core
{
    public class ChallengesListViewModel : ViewModel
    {
        /// <summary>
        /// All four accepted filters build the same list type. The branches only reject any other
        /// ChallengesFilter value with an ArgumentException before a list is created. The filter is
        /// passed on so the list can choose which challenges to keep.
        /// </summary>
        public ChallengesListViewModel(ChallengesFilter challengeType)
        {
            if (challengeType == ChallengesFilter.PENDING)
            {
                Challenges = new ChallengesViewModelList(challengeType);
            }
            else if (challengeType == ChallengesFilter.COMPLETED)
            {
                Challenges = new ChallengesViewModelList(challengeType);
            }
            else if (challengeType == ChallengesFilter.PENDING_SENT)
            {
                Challenges = new ChallengesViewModelList(challengeType);
            }
            else if (challengeType == ChallengesFilter.PENDING_RECEIVED)
            {
                Challenges = new ChallengesViewModelList(challengeType);
            }
            else
            {
                throw new ArgumentException("Need to pass in a valid ChallengesFilter");
            }

            // Registration happens after construction. The list itself starts loading and
            // listening for updates only in its own OnAttach.
            RegisterViewModel(Challenges);
        }

        public ChallengesViewModelList Challenges { get; set; }

        public string LocalizedRecord
        {
            get
            {
                // Appends ": " after the translated word, so in English the label reads "Record: "
                // and is ready to have the record text placed after it.
                return Catalog.GetString("Record", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedRecord.png") + ": ";
            }
        }
        /// <summary>
        /// Static like several labels below, so list item code can read it without holding a
        /// ChallengesListViewModel instance.
        /// </summary>
        public static string LocalizedReminder
        {
            get
            {
                return Catalog.GetString("Reminder", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedReminder.png");
            }
        }

        public string LocalizedHaveNoRecordYet
        {
            get
            {
                return Catalog.GetString("Sorry you don’t have any challenge records yet!", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedHaveNoRecordYet.png");
            }
        }

        public string LocalizedRequestDescription
        {
            get
            {
                return Catalog.GetString("Challenges will expire after 7 days. If you do not want to recieve challenges, you can turn them off in <b>Game Settings</b>", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedRequestDescription.png");
            }
        }

        public static string LocalizedWaitingDescription
        {
            get
            {
                return Catalog.GetString("All the challenges will expire after 7 days.", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedWaitingDescription.png");
            }
        }

        public string LocalizedReminderButton
        {
            get
            {
                return Catalog.GetString("Game Settings Page", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedReminderButton.png");
            }
        }

        public string LocalizedReminderNoRequests
        {
            get
            {
                return Catalog.GetString("You have no challenge requests.  Challenge someone first!", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedReminderNoRequests.png");
            }
        }

        public string LocalizedReminderNoWaiting
        {
            get
            {
                return Catalog.GetString("You haven't challenge anyone, let's play the game!", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedReminderNoWaiting.png");
            }
        }

        public string LocalizedReminderChallengeTrunedOff
        {
            get
            {
                return Catalog.GetString("Game challenges are disabled. Go to the Game Settings Page to turn them on.", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedReminderChallengeTrunedOff.png");
            }
        }

        public static string LocalizedYouWon
        {
            get
            {
                return Catalog.GetString("You Won", "String to say the game is won ; https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedYouWon.png");
            }
        }

        public static string LocalizedTie
        {
            get
            {
                return Catalog.GetString("Tie", "String to say the game ended in a tie ; https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedTie.png");
            }
        }

        public static string LocalizedYouLost
        {
            get
            {
                return Catalog.GetString("You Lost", "String to say the game is lost ; https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedYouLost.png");
            }
        }

        public static string LocalizedYouRanAway
        {
            get
            {
                return Catalog.GetString("You Ran Away", "String to state that user ran away from a game challenge ; https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedYouRanAway.png");
            }
        }

        public static string LocalizedTheyRanAway
        {
            get
            {
                return Catalog.GetString("They Ran Away", "String to state that the person you challenged ran away from your game ; https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedTheyRanAway.png");
            }
        }

        /// <summary>
        /// Puts the game name into the translated pattern inside bold markup. For example, "Chess"
        /// gives "challenged you via &lt;b&gt;Chess&lt;/b&gt;", so the result must be shown by a
        /// view that renders that markup.
        /// </summary>
        public static string LocalizedChallengeYouVia(string gameName)
        {
            return Catalog.Format(Catalog.GetString("challenged you via <b>{0}</b>", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedChallengeYouVia.png"), gameName);
        }

        /// <summary>
        /// GetPluralString picks the singular or plural pattern from winCount, and Format then puts
        /// the number into it. In English, 1 gives "1 win" and 3 gives "3 wins". Other languages
        /// may use different plural rules.
        /// </summary>
        public static string LocalizedWinCount(int winCount)
        {
            return Catalog.Format(
                Catalog.GetPluralString("{0} win", "{0} wins", winCount, "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedWinCount.png"),
                winCount
            );
        }

        public static string LocalizedWaitingFor(string gameName)
        {
            return Catalog.Format(Catalog.GetString("<b>{0}</b> waiting for", "https://screenshots.example/translation/2015_August_V1/Games/ChallengesListViewModel_LocalizedWaitingFor.png"), gameName);
        }
    }

    /// <summary>
    /// Holds the challenges for one filter, which is fixed at construction. It passes null to the
    /// base constructor and fills Items only on reload.
    /// </summary>
    public class ChallengesViewModelList : ViewModelList<GameChallenge>
    {
        private ChallengesFilter _ChallengeFilter;

        public ChallengesViewModelList(ChallengesFilter challengeType) : base(null)
        {
            _ChallengeFilter = challengeType;
        }

        /// <summary>
        /// Loads once when attached and then subscribes, so later changes also trigger a reload.
        /// The matching unsubscribe in OnDetach stops a detached list from reloading on updates.
        /// </summary>
        protected override void OnAttach()
        {
            base.OnAttach();
            ReloadChallenges();
            AppPipelineProvider.Instance.EventCoordinator.ChallengeUpdated += HandleChallengeUpdated;
        }

        protected override void OnDetach()
        {
            base.OnDetach();
            AppPipelineProvider.Instance.EventCoordinator.ChallengeUpdated -= HandleChallengeUpdated;
        }

        private void HandleChallengeUpdated(object sender, EventArgs e)
        {
            ReloadChallenges();
        }

        /// <summary>
        /// All three pending filters share one loader, which narrows the result by direction using
        /// _ChallengeFilter. COMPLETED uses a separate loader. Any other value throws, although the
        /// constructor does not check the filter.
        /// </summary>
        public void ReloadChallenges()
        {
            if (_ChallengeFilter == ChallengesFilter.PENDING)
            {
                ReloadPendingChallenges();
            }
            else if (_ChallengeFilter == ChallengesFilter.COMPLETED)
            {
                ReloadCompletedChallenges();
            }
            else if (_ChallengeFilter == ChallengesFilter.PENDING_RECEIVED)
            {
                ReloadPendingChallenges();
            }
            else if (_ChallengeFilter == ChallengesFilter.PENDING_SENT)
            {
                ReloadPendingChallenges();
            }
            else
            {
                throw new ArgumentException("Needs a valid ChallengesFilter");
            }
        }

        /// <summary>
        /// Reads the pending challenges inside Storage.Locked. The filtering below runs on the
        /// returned sequence after that call.
        /// </summary>
        private async void ReloadPendingChallenges()
        {
            var allPending = App.Shared.Storage.Locked(sc => sc.App.ListPendingChallenges<GameChallenge>());

            var result = new List<GameChallenge>();
            foreach (var item in allPending)
            {
                // Holds the id of the other party. If the local user received the challenge, that
                // is the sender. If the local user sent it, that is the receiver.
                string challengeSide;
                if (item.IsReceiver)
                {
                    // PENDING keeps both directions. PENDING_SENT drops challenges the user
                    // received, and PENDING_RECEIVED drops those the user sent. For example, under
                    // PENDING_SENT an item with IsReceiver true is skipped before the blocked
                    // check runs.
                    if (_ChallengeFilter == ChallengesFilter.PENDING_SENT) continue;
                    challengeSide = item.SenderId;
                }
                else
                {
                    if (_ChallengeFilter == ChallengesFilter.PENDING_RECEIVED) continue;
                    challengeSide = item.ReceiverId;
                }
                // Challenges whose other party is blocked are left out, even if they passed the
                // direction check.
                if (Core.GamesUtil.IsGamerBlocked(challengeSide)) continue;
                result.Add(item);
            }

            // Assigning a new list replaces the previous contents entirely instead of merging, so
            // repeated reloads do not add duplicates.
            Items = result;

            // Only the two directional filters pass a count to GA.TrackEvent, and each uses its
            // own action. The count is taken after filtering, so blocked and other-direction items
            // are not included. A plain PENDING reload sends nothing.
            if (_ChallengeFilter == ChallengesFilter.PENDING_SENT)
            {
                GA.TrackEvent(GA.Category.Games, GA.Action.OpenChallengeSentCount, null, Items.Count);
            }
            else if (_ChallengeFilter == ChallengesFilter.PENDING_RECEIVED)
            {
                GA.TrackEvent(GA.Category.Games, GA.Action.OpenChallengeReceivedCount, null, Items.Count);
            }
        }

        /// <summary>
        /// Keeps every direction from the completed-list query, so no direction filter applies. It
        /// only finds the other party and skips the entry when that party is blocked.
        /// </summary>
        private async void ReloadCompletedChallenges()
        {
            var allCompleted = App.Shared.Storage.Locked(sc => sc.App.ListCompletedAndRejectedChallenges<GameChallenge>());

            var result = new List<GameChallenge>();
            foreach (var item in allCompleted)
            {
                string challengeSide;
                if (item.IsReceiver)
                {
                    challengeSide = item.SenderId;
                }
                else
                {
                    challengeSide = item.ReceiverId;
                }
                if (Core.GamesUtil.IsGamerBlocked(challengeSide)) continue;
                result.Add(item);
            }

            Items = result;
        }
    }
}
