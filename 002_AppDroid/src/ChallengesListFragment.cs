/*
 * Shows the player's pending game challenges in a list and binds each row of that list. OnCreate
 * builds the view model with the pending filter. OnCreateView inflates the layout, points the list
 * adapter at the view model's challenge collection and registers views with a bitmap tracker.
 * OnStart, OnStop and OnDestroyView forward to that tracker. OnResume and each collection update
 * pick one of three states: an opt-in reminder, an empty notice, or the list. The adapter reuses
 * row views through a holder kept in each view's Tag, and cancels that holder's token when a row
 * is rebound, so late results are dropped.
 */
namespace App.Droid
{
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using Android.App;
    using Android.Content;
    using Android.Content.PM;
    using Android.Graphics;
    using Android.OS;
    using Android.Text;
    using Android.Views;
    using Android.Widget;
    using Android.Support.V4.App;
    using Android.Support.V4.View;
    using Core;
    using Core.Model;
    using static OmletBitmapLoader;

    /// <summary>
    /// The view model is created and registered in OnCreate before any view exists, so OnCreateView
    /// and every later callback can rely on _ViewModel being set.
    /// </summary>
    public class ChallengesListFragment : ViewModelFragment
    {
        /// <summary>
        /// Recreated on each OnCreateView; it receives every view registered for disposal here and
        /// in the adapter, and OnStart, OnStop and OnDestroyView forward to it.
        /// </summary>
        private OmletBitmapTracker _Tracker;
        private RelativeLayout _Content;
        private LinearLayout _NoNotifications;
        private ListView _ChallengesListView;
        private TextView _Description;
        private TextView _ReminderText, _ReminderDescription;
        private Button _ReminderButton;
        private ChallengesListViewModel _ViewModel;
        /// <summary>
        /// A fresh source per view, cancelled in OnDestroyView.
        /// </summary>
        private CancellationTokenSource _CancellationSource;
        private CachedBitmap _ThumbnailImage;

        public ChallengesListFragment()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Only pending challenges are requested; the adapter, the open count and the click
            // handler all read this same collection.
            _ViewModel = new ChallengesListViewModel(ChallengesFilter.PENDING);

            RegisterViewModel(_ViewModel);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A new tracker per view, since OnDestroyView has already torn down the previous one.
            _Tracker = new OmletBitmapTracker();

            View view = inflater.Inflate(Resource.Layout.ChallengesListLayout, null);
            _CancellationSource = new CancellationTokenSource();

            _Content = view.FindViewById<RelativeLayout>(Resource.Id.challenges_list_fragment_content);
            _NoNotifications = view.FindViewById<LinearLayout>(Resource.Id.challenges_list_empty_layout);

            _ChallengesListView = view.FindViewById<ListView>(Resource.Id.challenges_list);
            _ChallengesListView.ItemClick += OnChallengeItemClick;
            // The adapter reads from the same collection that OnChallengeItemClick indexes into
            // after translating the tapped row position.
            _ChallengesListView.Adapter = new ChallengesListItemAdapter(Activity,
                                                   _ViewModel.Challenges,
                                                   _Tracker);

            _Tracker.RegisterDispose(_ChallengesListView);

            _Description = view.FindViewById<TextView>(Resource.Id.challenges_description_text_view);
            _Tracker.RegisterDispose(_Description);
            // The description text is HTML, parsed so its markup renders as styled text; OnResume
            // makes a tap on it open settings.
            _Description.TextFormatted = Html.FromHtml(_ViewModel.LocalizedRequestDescription);

            // The font is loaded once per view and shared by the reminder title and the reminder
            // button.
            var face = Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");

            _ReminderText = view.FindViewById<TextView>(Resource.Id.challenges_no_challenges_text);
            _ReminderText.Typeface = face;
            _ReminderText.Text = ChallengesListViewModel.LocalizedReminder;
            _Tracker.RegisterDispose(_ReminderText);

            _ReminderDescription = view.FindViewById<TextView>(Resource.Id.challenges_no_challenges_text_view);
            _Tracker.RegisterDispose(_ReminderDescription);

            _ReminderButton = view.FindViewById<Button>(Resource.Id.reminder_button);
            _ReminderButton.Text = _ViewModel.LocalizedReminderButton;
            _ReminderButton.Typeface = face;
            _Tracker.RegisterDispose(_ReminderButton);

            return view;
        }

        /// <summary>
        /// Counts only challenges where this player is the receiver, the ones awaiting a reply;
        /// sent challenges in the list are not counted. For example, two received and one sent
        /// return 2, so the list is shown, while only sent ones return 0 and the empty notice is
        /// shown.
        /// </summary>
        public int GetOpenChallengesCount()
        {
            if (_ViewModel == null)
            {
                // Throws if called before OnCreate has run, since the view model is made there.
                throw new System.Exception("Only call GetOpenChallenges after _ViewModel has been initialized.");
            }
            List<GameChallenge> challenges = _ViewModel.Challenges.Items;
            int i = 0;
            foreach (var challenge in challenges)
            {
                if (challenge.IsReceiver)
                {
                    ++i;
                }
            }
            return i;
        }

        public void LoadGameSettings(object sender, EventArgs e)
        {
            Core.GA.TrackEvent(Core.GA.Category.GAME_FLOW,
                                Core.GA.Action.GO_TO_SETTINGS,
                                "Open Settings");

            // Opens the home activity with a ShowSettings extra rather than a settings screen
            // directly; the home activity type is resolved at runtime from the current activity.
            Intent intent = new Intent(Activity, OmletApp.GetHomeActivityType(Activity));
            intent.PutExtra("ShowSettings", true);
            Activity.StartActivity(intent);
        }

        public override void OnDestroyView()
        {
            // Cancelling here and recreating the source in OnCreateView gives each view instance
            // its own token.
            _CancellationSource.Cancel();
            // Lets the tracker release every view registered with it by this fragment and by the
            // adapter's rows.
            _Tracker.OnDestroyView();

            base.OnDestroyView();
        }

        public override void OnResume()
        {
            base.OnResume();

            // Subscribed here and removed in OnPause, so identity events reach the fragment only
            // while it is resumed.
            Core.App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += IdentitiesChanged;

            UpdateProfileFields();

            // Opt-in is checked before the count, so a player who has opted out sees the reminder
            // and its settings button even when received challenges exist.
            if (!GamesUtil.IsOptedIn)
            {
                showReminder();
            }
            else if (GetOpenChallengesCount() == 0)
            {
                showEmptyNotification();
            }
            else
            {
                showContent();
            }

            // The host activity must offer the hamburger-back listener; any other host throws here
            // and again in OnPause.
            if (!(Activity is IOmletHamburgerBack))
            {
                throw new Exception("Current Activity does not implement IOmletHamburgerBack");
            }
            IOmletHamburgerBack hamBurgerView = Activity as IOmletHamburgerBack;
            hamBurgerView.OnOmletHamburgerPressedListener += OnOmletHamburgerPressed;

            // Both the description and the reminder button lead to settings; attaching per resume
            // and detaching in OnPause keeps the handlers from stacking up.
            _Description.Click += LoadGameSettings;
            _ReminderButton.Click += LoadGameSettings;
        }

        /// <summary>
        /// Hides the list and the settings button and shows the empty layout with the no-requests
        /// text.
        /// </summary>
        private void showEmptyNotification()
        {
            _ReminderDescription.Text = _ViewModel.LocalizedReminderNoRequests;
            _ReminderButton.Visibility = ViewStates.Gone;
            _ChallengesListView.Visibility = ViewStates.Gone;
            _NoNotifications.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Hides the whole content area, not just the list, and shows the button so the player can
        /// go to settings and opt in.
        /// </summary>
        private void showReminder()
        {
            _ReminderDescription.Text = _ViewModel.LocalizedReminderChallengeTrunedOff;
            _ReminderButton.Visibility = ViewStates.Visible;
            _Content.Visibility = ViewStates.Gone;
            _NoNotifications.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Restores both the list and its container, since showReminder may have hidden the
        /// container and showEmptyNotification the list.
        /// </summary>
        private void showContent()
        {
            _ChallengesListView.Visibility = ViewStates.Visible;
            _Content.Visibility = ViewStates.Visible;
            _NoNotifications.Visibility = ViewStates.Gone;
        }

        /// <summary>
        /// Undoes each subscription made in OnResume, with the same host check.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();
            Core.App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= IdentitiesChanged;

            if (!(Activity is IOmletHamburgerBack))
            {
                throw new Exception("Current Activity does not implement IOmletHamburgerBack");
            }
            IOmletHamburgerBack hamBurgerView = Activity as IOmletHamburgerBack;
            hamBurgerView.OnOmletHamburgerPressedListener -= OnOmletHamburgerPressed;
            _Description.Click -= LoadGameSettings;
            _ReminderButton.Click -= LoadGameSettings;
        }

        public override void OnStart()
        {
            base.OnStart();

            // Updates are watched from start to stop, a wider span than the resume-to-pause
            // identity subscription.
            _ViewModel.Challenges.OnUpdate += OnChallengesUpdated;
            _Tracker.OnStart();
        }

        public override void OnStop()
        {
            _Tracker.OnStop();
            _ViewModel.Challenges.OnUpdate -= OnChallengesUpdated;

            base.OnStop();
        }

        /// <summary>
        /// Runs the same three-way choice as OnResume each time the challenge collection reports a
        /// change.
        /// </summary>
        private void OnChallengesUpdated(object s, EventArgs e)
        {
            if (!Core.GamesUtil.IsOptedIn)
            {
                showReminder();
            }
            else if (GetOpenChallengesCount() == 0)
            {
                showEmptyNotification();
            }
            else
            {
                showContent();
            }
        }

        private void IdentitiesChanged(object sender, Core.App.EventCoordinator.IdentityChangedEventArgs e)
        {
            // The work runs later through DispatchAdapter, and the fragment may have paused by
            // then, hence the IsResumed check inside.
            new DispatchAdapter().Invoke(delegate
            {
                if (!IsResumed)
                {
                    return;
                }

                foreach (Identity i in e.Identities)
                {
                    // Only owned identities trigger a refresh; an event with several owned
                    // identities refreshes once per owned identity.
                    if (i.Owned)
                    {
                        UpdateProfileFields();
                    }
                }
            });
        }

        private void UpdateProfileFields()
        {
            // Reads the default identity while the shared storage is locked.
            Identity identity = Core.App.Shared.Storage.Locked(delegate (Core.AppModel.AppStorageContext sc)
            {
                return sc.App.DefaultIdentity;
            });
        }

        private void OnChallengeItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Taps are ignored when no network is available.
            if (!DroidUtil.CheckIfNetworkAvailable(Activity))
            {
                return;
            }

            var adapter = _ChallengesListView.Adapter as ChallengesListItemAdapter;
            // The adapter translates the row position before the view model's items are indexed,
            // so list rows and item indices need not match one to one.
            var convertedPosition = adapter.TranslatePosition(e.Position);
            GameChallenge challenge = _ViewModel.Challenges.Items[convertedPosition];

            // Only received challenges open; a tap on a sent one does nothing, which matches that
            // row's hidden disclosure icon and dimmed alpha.
            if (challenge.IsReceiver)
            {
                Core.GA.TrackEvent(Core.GA.Category.GAME_FLOW,
                                    Core.GA.Action.OPEN_GAME_NOTIFICATION,
                                    null);

                var intent = new Intent(this.Activity, typeof(ChallengeReceivedActivity));
                // The challenge is passed by its encoded id under the challengeid key.
                intent.PutExtra("challengeid",
                                challenge.EncodedChallengeId);

                Activity.StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.abc_fade_out);
            }
        }

        /// <summary>
        /// Only records analytics; the back action itself is not performed here.
        /// </summary>
        public void OnOmletHamburgerPressed()
        {
            Core.GA.TrackEvent(Core.GA.Category.GAME_FLOW,
                               Core.GA.Action.BACK_FROM_GAME_SCREEN,
                               Core.GA.BackLabels.ExitWithOmletHamburger);
        }
    }

    partial class ChallengesListItemAdapter : ViewModelListAdapter<GameChallenge>
    {
        /// <summary>
        /// The same tracker the fragment owns; each inflated row, its holder and the holder's child
        /// views are registered with it.
        /// </summary>
        private OmletBitmapTracker _Tracker;

        private Typeface _TypeFace;

        /// <summary>
        /// Holds the activity weakly so the adapter does not keep it alive; parentController
        /// returns null once the activity is collected.
        /// </summary>
        private readonly SafeWeakReference parentControllerReference;

        /// <summary>
        /// Stored in each row view's Tag. Id and ChallengerAccount record what the row was last
        /// bound to, and CancellationSource belongs to that binding.
        /// </summary>
        class ViewHolder : Java.Lang.Object
        {
            public ImageView GameIcon { get; set; }
            public TextView ChallengerName { get; set; }
            public ImageView ChallengerIcon;
            public ImageView MeIcon;

            public TextView GameName { get; set; }
            public ImageView DisclosureIcon { get; set; }
            public TextView TimeStamp { get; set; }

            public long Id { get; set; }
            public string BundleId;
            public CancellationTokenSource CancellationSource { get; set; }
            public string ChallengerAccount { get; set; }

            public TextView MeWinText { get; set; }
            public TextView ChallengerWinText { get; set; }
            public View MeWinBar { get; set; }
            public View ChallengerWinBar { get; set; }

            public byte[] ChallengerThumbnailHash;
            public bool IsReceiver { get; set; }

            /// <summary>
            /// Drops the managed references to seven child views before the base disposal; the win
            /// texts and win bars are not cleared here.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                GameIcon = null;
                ChallengerName = null;
                ChallengerIcon = null;
                MeIcon = null;
                GameName = null;
                DisclosureIcon = null;
                TimeStamp = null;
                base.Dispose(disposing);
            }

            /// <summary>
            /// Hands the same seven views that Dispose clears to the tracker.
            /// </summary>
            public void RegisterDispose(OmletBitmapTracker tracker)
            {
                tracker.RegisterDispose(GameIcon);
                tracker.RegisterDispose(ChallengerName);
                tracker.RegisterDispose(ChallengerIcon);
                tracker.RegisterDispose(MeIcon);
                tracker.RegisterDispose(GameName);
                tracker.RegisterDispose(DisclosureIcon);
                tracker.RegisterDispose(TimeStamp);
            }
        }

        public ChallengesListItemAdapter(Activity parent, ViewModelList<GameChallenge> model, OmletBitmapTracker tracker) : base(model)
        {
            _Tracker = tracker;
            parentControllerReference = new SafeWeakReference(parent);
            // The font is loaded right after the weak reference is taken, while the activity
            // passed in is still alive.
            _TypeFace = Typeface.CreateFromAsset(parentController.Assets, "Shared/Fonts/PoetsenOne.ttf");
        }

        private Activity parentController
        {
            get
            {
                if (parentControllerReference == null ||
                    !parentControllerReference.IsAlive)
                {
                    return null;
                }

                return parentControllerReference.Target as Activity;
            }
        }

        /// <summary>
        /// Binds one challenge to a row, reusing convertView when given. Name and icons reload only
        /// when the row's challenge or peer changes; the timestamp, alpha, own icon and win stats
        /// refresh on every bind.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            ViewHolder holder;
            View view = convertView;
            bool rebindIcon = false;

            GameChallenge challenge = this.Items[position];
            string peerAccount;
            // The peer is the other side of the challenge: the sender for a received one, the
            // receiver for a sent one.
            if (challenge.IsReceiver)
            {
                peerAccount = challenge.SenderId;
            }
            else
            {
                peerAccount = challenge.ReceiverId;
            }

            if (view == null)
            {
                // Inflation uses the parent's context cast to Activity, not the weakly held
                // parentController.
                view = ((Activity)parent.Context).LayoutInflater.Inflate(Resource.Layout.challenges_item, null);

                holder = new ViewHolder();
                holder.GameIcon = view.FindViewById<ImageView>(Resource.Id.challenges_list_item_game_thumbnail);
                holder.ChallengerName = view.FindViewById<TextView>(Resource.Id.challenges_list_item_challenger_name);
                holder.ChallengerIcon = view.FindViewById<ImageView>(Resource.Id.challenges_list_item_challenger_thumbnail);
                holder.MeIcon = view.FindViewById<ImageView>(Resource.Id.challenges_list_item_me_thumbnail);

                holder.GameName = view.FindViewById<TextView>(Resource.Id.cell_games_list_item_game_name);
                holder.DisclosureIcon = view.FindViewById<ImageView>(Resource.Id.challenges_list_item_game_disclosure_indicator);
                holder.TimeStamp = view.FindViewById<TextView>(Resource.Id.cell_games_list_item_time_stamp);

                holder.MeWinText = view.FindViewById<TextView>(Resource.Id.challenges_list_item_me_win_text);
                holder.MeWinText.Typeface = _TypeFace;
                holder.ChallengerWinText = view.FindViewById<TextView>(Resource.Id.challenges_list_item_chal_win_text);
                holder.ChallengerWinText.Typeface = _TypeFace;
                holder.MeWinBar = view.FindViewById<View>(Resource.Id.challenges_list_item_me_win_bar);
                holder.ChallengerWinBar = view.FindViewById<View>(Resource.Id.challenges_list_item_chal_win_bar);
                // Each new holder starts with its own token for the loads this binding starts.
                holder.CancellationSource = new CancellationTokenSource();

                view.Tag = holder;

                _Tracker.RegisterDispose(view);
                _Tracker.RegisterDispose(holder);
                holder.RegisterDispose(_Tracker);
            }
            else
            {
                holder = (ViewHolder)view.Tag;
                // The same challenge and the same peer mean the name and game icon already shown
                // are still right, so they are not reloaded. Otherwise the old binding's token is
                // cancelled and replaced so its pending loads are dropped.
                if (holder.Id == challenge.Id &&
                    holder.ChallengerAccount == peerAccount)
                {
                    rebindIcon = true;
                }
                else
                {
                    // Holder may have a icon load task scheduled
                    holder.CancellationSource.Cancel();
                    holder.CancellationSource = new CancellationTokenSource();
                }
            }

            // Formats the challenge's last update time for display.
            var timeStr = CommonUtils.FormatTimestampPretty(challenge.UpdatedTimestamp);

            holder.Id = challenge.Id;
            holder.ChallengerAccount = peerAccount;
            holder.IsReceiver = challenge.IsReceiver;

            holder.TimeStamp.Text = timeStr;

            if (challenge.IsReceiver)
            {
                holder.DisclosureIcon.Visibility = ViewStates.Visible;
                // Sent challenges are shown at 70% opacity without the disclosure arrow, since
                // tapping them does nothing.
                view.Alpha = 1.0f;
            }
            else
            {
                holder.DisclosureIcon.Visibility = ViewStates.Gone;
                view.Alpha = 0.7f;
            }

            if (!rebindIcon)
            {
                // The game thumbnail and title are set only when an app item exists for the
                // challenge's encoded game id.
                var app = ElvoraDroidAppItemFactory.GetAppItem(challenge.EncodedGameId);

                if (app != null)
                {
                    LoadAppThumbnail(app, holder.GameIcon);
                    holder.GameName.TextFormatted = Html.FromHtml(ChallengesListViewModel.LocalizedChallengeYouVia(app.Name));
                }
                // Not awaited; LoadProfileInfo checks the holder's token itself once its fetch
                // completes.
                LoadProfileInfo(holder);
            }

            // Load the latest stats for this match
            var t = GamesUtil.GetGameStatsForOpponentAndGame(peerAccount, challenge.EncodedGameId);
            // The token is captured now, so a later rebind that swaps the holder's source still
            // cancels this binding.
            var token = holder.CancellationSource.Token;
            // The continuation runs off the UI thread, so the view update is marshalled back
            // through DispatchAdapter. A row rebound by then has cancelled this binding's token,
            // and the late result is dropped.
            ExceptionSupport.IgnoreExceptions(t.ContinueWith(delegate (Task<GamesUtil.GameChallengeStatsObj> m)
            {
                var challengeStats = m.Result;

                new DispatchAdapter().Invoke(delegate
                {
                    if (token.IsCancellationRequested)
                        return;
                    if (challengeStats != null )
                    {
                        // The stats are this player's own tallies against the peer, so their wins
                        // are this player's and their losses are the challenger's wins.
                        updateWinBar(holder, (int)challengeStats.Won, (int)challengeStats.Lost);
                    }
                    else
                    {
                        // With no stats both counts are zero, which splits the bar evenly.
                        updateWinBar(holder, 0, 0);
                    }
                });
            }), true);

            // The player's own icon is reloaded on every bind, including rebinds of the same
            // challenge.
            LoadMeIcon(holder);

            return view;
        }

        /// <summary>
        /// Sizes only the challenger bar, as its share of a 250 dip total. If that total were 500
        /// px, 3 wins to 1 gives 500*1/4 = 125 px, and 1 to 2 gives 1000/3 = 333 px after integer
        /// division. With neither side above zero it takes half.
        /// </summary>
        private void updateWinBar(ViewHolder holder, int meWinCount, int challengerWinCount)
        {
            var totalWidthPx = PlatformUtils.ConvertDipToPix(250);
            holder.MeWinText.Text = ChallengesListViewModel.LocalizedWinCount(meWinCount);
            holder.ChallengerWinText.Text = ChallengesListViewModel.LocalizedWinCount(challengerWinCount);

            //Update bar
            if (meWinCount <= 0 && challengerWinCount <= 0)
            {
                holder.ChallengerWinBar.LayoutParameters.Width = totalWidthPx / 2;
            }
            else
            {
                holder.ChallengerWinBar.LayoutParameters.Width = totalWidthPx * challengerWinCount / (meWinCount + challengerWinCount);
            }
        }

        private async Task LoadProfileInfo(ViewHolder holder)
        {
            //Fetch name and thumb image of challenger
            var cancellationSource = holder.CancellationSource;
            // Starts the profile fetch for the peer account stored in the holder.
            var t = GamesUtil.GetAccountProfile(holder.ChallengerAccount);

            //If it is not finished initiate, set name to empty
            if (!t.IsCompleted)
            {
                // A fetch still pending clears the name at once, so a recycled row does not show
                // the previous challenger while waiting.
                holder.ChallengerName.Text = "";
            }

            var liteProfile = await t;

            // The source was captured before the await; if the row was rebound meanwhile, that
            // source is cancelled and the stale profile is dropped.
            if (cancellationSource.IsCancellationRequested)
            {
                return;
            }

            if (liteProfile == null)
            {
                return;
            }

            // Found it
            holder.ChallengerName.Text = liteProfile.Name;
            // The picture link is turned into the hash the tracker uses to fetch and cache the
            // bitmap.
            var newImageHash = GarteviaBlobProcessor.HashForGarteviaUrl(liteProfile.ProfilePictureLink);

            var widthHint = holder.ChallengerIcon.LayoutParameters.Width;
            // A width that is not yet a real size is zero or negative; Android's match-parent and
            // wrap-content constants are negative. In that case the hint falls back to 50 dip.
            if (widthHint <= 0)
            {
                widthHint = Core.PlatformUtils.ConvertDipToPix(50);
            }

            // Loads the circular thumbnail under the holder's current token; the success callback
            // sets the bitmap and the failure callback clears the icon.
            _Tracker.GetProfileBitmapFromHash(
                newImageHash,
                widthHint,
                BlobFilter.Circle,
                holder.CancellationSource.Token,
                new Func<Bitmap, bool, bool>(
                    delegate (Bitmap b, bool initial)
                {
                    holder.ChallengerIcon.SetImageBitmap(b);
                    return true;
                }),
                delegate
                {
                    holder.ChallengerIcon.SetImageBitmap(null);
                });
        }

        private async Task LoadMeIcon(ViewHolder holder)
        {
            // The player's own thumbnail hash comes from the default identity, read under the
            // storage lock.
            var defaultIdentity = Core.App.Shared.Storage.Locked(delegate (Core.AppModel.AppStorageContext sc)
            {
                return sc.App.DefaultIdentity;
            });

            var newImageHash = defaultIdentity.ThumbnailHash;

            // The width hint is read from the challenger icon's layout, with a 36 dip fallback
            // when it is not a real size.
            var widthHint = holder.ChallengerIcon.LayoutParameters.Width;
            if (widthHint <= 0)
            {
                widthHint = Core.PlatformUtils.ConvertDipToPix(36);
            }

            // Same load pattern as the challenger icon, targeting MeIcon and cancelled by the same
            // holder token.
            _Tracker.GetProfileBitmapFromHash(
                newImageHash,
                widthHint,
                BlobFilter.Circle,
                holder.CancellationSource.Token,
                new Func<Bitmap, bool, bool>(
                    delegate (Bitmap b, bool initial)
                {
                    holder.MeIcon.SetImageBitmap(b);
                    return true;
                }),
                delegate
                {
                    holder.MeIcon.SetImageBitmap(null);
                });
        }
    }
}
