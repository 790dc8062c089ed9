/*
 * Shows the world leaderboard for one game as a page of the game details pager. OnCreate decodes
 * the game from the ItemId argument and builds a GameLeaderboardViewModel, with a
 * LeaderboardScrollListener wrapped around it. OnCreateView builds a list with a screen-high
 * header spacer and a footer. It also fills a floating row with the signed-in user's name,
 * picture, rank and score. The view model's OnUpdate event refreshes the footer through the scroll
 * listener, and tapping a row opens a gamer profile. OnCreate must run before OnCreateView, which
 * in turn creates the bitmap tracker that OnStart and OnStop use.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;
using Gartevia;

namespace App.Droid
{
    public class WorldLeaderboardFragment : ViewModelFragment
    {
        private ListView _ListView;
        private View _ListViewFooter;
        private ElvoraAppItem _App;
        private LDItemId _GameId;
        private GameLeaderboardViewModel _ViewModel;
        private TextView _UserRank;
        private TextView _UserScore;
        /// <summary>
        /// Created in OnCreateView. It is shared with the list adapter and started and stopped with
        /// the fragment.
        /// </summary>
        private OmletBitmapTracker _Tracker;
        private Typeface _TypeFace;
        private View screen;
        private View _Float_leaderboard_item;
        private View _Float_leaderboard_item_content;
        private int _HeightOfLeaderboardIndicator;
        private int _HeightOfLeaderboardItem;
        /// <summary>
        /// Replaced on every LoadProfilePicture call, so only the newest picture request stays
        /// live.
        /// </summary>
        private CancellationTokenSource _ProfilePictureCancelationTokenSource;
        /// <summary>
        /// Public because GameDetailsFragment copies scroll state between pages through it. It is
        /// created in OnCreate.
        /// </summary>
        public LeaderboardScrollListener _LeaderboardScrollListener;
        private WorldLeaderboardItemAdapter _WorldLeaderboardItemAdapter;

        public WorldLeaderboardFragment()
            : base()
        {
            // Required empty public constructor
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var bytes = Arguments.GetByteArray("ItemId");
            _App = ElvoraDroidAppItemFactory.GetAppItem(bytes);
            // The same argument bytes are decoded twice, once into the app item and once into the
            // game id the view model needs.
            _GameId = JsonUtils.DeserializeObject<LDItemId>(bytes);
            _ViewModel = new GameLeaderboardViewModel(this, _GameId, false);
            _LeaderboardScrollListener = new LeaderboardScrollListener(this, _ViewModel, 0);
            _ViewModel.OnUpdate += OnLeaderboardUpdated;
            _TypeFace = Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
            RegisterViewModel(_ViewModel);
        }

        public override void OnStart()
        {
            base.OnStart();
            // _Tracker exists by now because OnCreateView runs before OnStart.
            _Tracker.OnStart();
        }

        public override void OnStop()
        {
            _Tracker.OnStop();
            base.OnStop();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container,
                                          Bundle savedInstanceState)
        {
            screen = inflater.Inflate(Resource.Layout.WorldLeaderboardFragmentLayout, null);

            _Tracker = new OmletBitmapTracker();

            _ListView = screen.FindViewById<ListView>(Resource.Id.worldLeaderboardListView);

            // List Header : Magic Space
            var listHeader = inflater.Inflate(Resource.Layout.LeaderboardMagicSpace, null);
            // The header occupies list position 0, so adapter items begin at position 1.
            // OnItemClick relies on this offset.
            _ListView.AddHeaderView(listHeader);

            // Floating Item: User's own rank
            _Float_leaderboard_item = screen.FindViewById<View>(Resource.Id.float_leaderboard_item);
            _Float_leaderboard_item_content = _Float_leaderboard_item.FindViewById<View>(Resource.Id.fli_content);
            _Float_leaderboard_item_content.SetBackgroundResource(Resource.Drawable.leaderboard_item_mypos_bk);
            _UserRank = _Float_leaderboard_item.FindViewById<TextView>(Resource.Id.userRank);
            _UserRank.Typeface = _TypeFace;
            var userName = _Float_leaderboard_item.FindViewById<TextView>(Resource.Id.otherUserName);
            _UserScore = _Float_leaderboard_item.FindViewById<TextView>(Resource.Id.userScore);
            var icon = _Float_leaderboard_item.FindViewById<ImageView>(Resource.Id.userIcon);
            var blockedMask = _Float_leaderboard_item.FindViewById<View>(Resource.Id.userIcon_DarkMask);
            // The blocked overlay never applies to the user's own row.
            blockedMask.Visibility = ViewStates.Gone;
            // Get Owner information
            userName.Text = Core.App.Shared.Storage.Locked((Core.AppModel.AppStorageContext sc) => sc.App.DefaultIdentity.Name);
            var thumbnailHash = Core.App.Shared.Storage.Locked((Core.AppModel.AppStorageContext sc) => sc.App.DefaultIdentity.ThumbnailHash);
            LoadProfilePicture(thumbnailHash, icon);

            _ListView.ItemClick += OnItemClick;

            _WorldLeaderboardItemAdapter = new WorldLeaderboardItemAdapter(Activity, _ViewModel, _Tracker); // save the pointer as member since view model will give us a copy of items
            _ListView.Adapter = _WorldLeaderboardItemAdapter;
            _HeightOfLeaderboardIndicator = (int)Resources.GetDimension(Resource.Dimension.toolbar_heigth);
            _HeightOfLeaderboardItem = (int)Resources.GetDimension(Resource.Dimension.game_details_leaderboard_item_heigth);

            // Tapping the user's own floating row asks the scroll listener to show nearby scores.
            // The handler is removed in OnDestroyView.
            _Float_leaderboard_item.Click += _LeaderboardScrollListener.ShowSimilarScores;

            _ListViewFooter = inflater.Inflate(Resource.Layout.LeaderboardNormalSpace, null);
            _ListView.AddFooterView(_ListViewFooter);
            _LeaderboardScrollListener.UpdateListViewFooter();
            // OnCreate already subscribed this handler. Removing it first keeps a single
            // subscription even when the view is created more than once.
            _ViewModel.OnUpdate -= OnLeaderboardUpdated;
            _ViewModel.OnUpdate += OnLeaderboardUpdated;

            var magic = listHeader.FindViewById<View>(Resource.Id.leaderboard_magicspace_height);
            // Posted so the fragment's view has been laid out before its height is read.
            listHeader.Post(() =>
            {
                ViewGroup.LayoutParams mglp = magic.LayoutParameters;
                // The spacer is made as tall as the fragment's view, so the first real row begins
                // one screen down.
                if (screen.Height == 0)
                {
                    mglp.Height = screen.MeasuredHeight; // Don't know why the first shot always get zero height
                }
                else
                {
                    mglp.Height = screen.Height;
                };
                magic.LayoutParameters = mglp;
                _LeaderboardScrollListener.ShowBriefIntro(false);
                // The scroll listener is attached only after the spacer has its final height.
                _ListView.SetOnScrollListener(_LeaderboardScrollListener);
            });

            ReloadScores();
            return screen;  
        }

        public override void OnDestroyView()
        {
            // Detached here and reattached in OnCreateView, so a destroyed view receives no
            // updates.
            _ViewModel.OnUpdate -= OnLeaderboardUpdated;
            ((AdapterView)_ListView).ItemClick -= OnItemClick;
            _Float_leaderboard_item.Click -= _LeaderboardScrollListener.ShowSimilarScores;
            base.OnDestroyView();
        }

        public async void ReloadScores()
        {
            // Quietly does nothing before OnCreate or after the fragment is destroyed.
            if (_ViewModel == null || IsDestroyed)
                return;

            // On success the floating row shows the global rank and score. On failure both fields
            // show the view model's not-available text.
            _ViewModel.ReloadMyScoreAndLeaderboard((highscore) => {
                _UserRank.Text = highscore.DisplayGlobalRankString;
                _UserScore.Text = highscore.DisplayGlobalScoreString;
            }, () =>{
                _UserRank.Text = _ViewModel.NotAvailableString;
                _UserScore.Text = _ViewModel.NotAvailableString;
            }, null);
        }

        public void OnLeaderboardUpdated(object sender, EventArgs e)
        {
            if (_LeaderboardScrollListener != null)
            {
                _LeaderboardScrollListener.UpdateListViewFooter();
            }
        }

        private void LoadProfilePicture(byte[] thumbnailHash, ImageView icon)
        {
            // Cancels any earlier picture request, so a late result cannot overwrite the newer
            // one.
            if (_ProfilePictureCancelationTokenSource != null)
                _ProfilePictureCancelationTokenSource.Cancel(false);

            _ProfilePictureCancelationTokenSource = new CancellationTokenSource();

            int reqWidth = icon.LayoutParameters.Width;
            // Layout widths such as MATCH_PARENT and WRAP_CONTENT are negative, so a 44 dp request
            // size is used instead.
            if (reqWidth <= 0)
                reqWidth = Core.PlatformUtils.ConvertDipToPix(44);

            // Updating the list item UI
            _Tracker.GetProfileBitmapFromHash(thumbnailHash, reqWidth, BlobFilter.None, _ProfilePictureCancelationTokenSource.Token,
                                              (Bitmap b, bool initial) =>
            {
                // A loaded bitmap is applied and reported as used. The failure callback clears the
                // image.
                icon.SetImageBitmap(b);
                return true;
            }, () =>
            {
                icon.SetImageBitmap(null);
            }, false);
        }

        private void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Example: with 10 items, positions 1 to 10 map to Items[0] to Items[9]. Position 0
            // (the header) and position 11 (the footer) are ignored.
            if (e.Position - 1 < 0 || e.Position - 1 > _WorldLeaderboardItemAdapter.Items.Count - 1)
                return;

            var item = _WorldLeaderboardItemAdapter.Items[e.Position - 1];
            // Control rows are not scores and open nothing.
            if (item.IsControlItem)
                return;

            var score = item.ScoreEntry;
            Intent intent;
            // The user's own row opens their own profile without a gamer id extra.
            if (score.Account == Core.AppSupport.Shared.MyAccount)
            {
                intent = new Intent(Activity, typeof(MyGamerProfileActivity));
            }
            else
            {
                // A blocked gamer's profile is not opened. A toast is shown instead.
                if (GamesUtil.IsGamerBlocked(score.Account))
                {
                    PlatformTasks.Toast(this, _ViewModel.LocalizedYouBlockedThisPerson, false);
                    return;
                }
                intent = new Intent(Activity, typeof(GamerProfileActivity));
                intent.PutExtra("gamerid", score.Account);
            }
            StartActivity(intent);
            Activity.OverridePendingTransition(Resource.Animation.slide_in_90, Resource.Animation.slide_out_90);
        }
    }
}
