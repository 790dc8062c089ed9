/*
 * Shows a game's local leaderboard in a list, with a floating row that shows the current user's
 * name, picture, rank and score. OnCreate reads the item id bytes from the arguments and builds
 * the view model and the scroll listener. OnCreateView then builds the list with its header and
 * footer, fills the floating row and asks the view model to reload scores. Each view model update
 * pushes the title to the parent GameDetailsFragment and refreshes the list footer through the
 * scroll listener. The bitmap tracker is created in OnCreateView and started and stopped with the
 * fragment, so these methods rely on the lifecycle calling OnCreateView before OnStart.
 */
using System;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Core;
using Core.Model;
using Core.Html;
using Gartevia;

namespace App.Droid
{
    public class LocalLeaderboardFragment : ViewModelFragment
    {
        ListView _ListView;
        ElvoraAppItem _App;
        LDItemId _GameId;
        GameLeaderboardViewModel _ViewModel;
        TextView _UserRank;
        TextView _UserScore;
        OmletBitmapTracker _Tracker;
        Typeface _TypeFace;
        System.Threading.CancellationTokenSource _ProfilePictureCancelationTokenSource;
        View screen;
        View _Float_leaderboard_item;
        View _Float_leaderboard_item_content;
        int _HeightOfLeaderboardIndicator;
        int _HeightOfLeaderboardItem;
        public const int DEFAULT_TIMEOUT = 6000;
        public const int DEFAULT_ACCURACY = 10;
        public LeaderboardScrollListener _LeaderboardScrollListener;
        View _ListViewFooter;
        LocalLeaderboardItemAdapter _LocalLeaderboardItemAdapter;

        public LocalLeaderboardFragment()
            : base()
        {
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            // One byte array both picks the app item and deserializes into the game id. Arguments
            // must be set, because a null bundle throws here.
            var idBuffer = this.Arguments.GetByteArray("ItemId");
            _App = ElvoraDroidAppItemFactory.GetAppItem(idBuffer);
            _GameId = JsonUtils.DeserializeObject<LDItemId>(idBuffer);

            _ViewModel = new GameLeaderboardViewModel(this, _GameId, true);
            _LeaderboardScrollListener = new LeaderboardScrollListener(this, _ViewModel, 1);
            _ViewModel.OnUpdate += OnLeaderboardUpdated;
            _TypeFace = Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");

            this.RegisterViewModel(_ViewModel);
        }

        public void OnLeaderboardUpdated(object sender, EventArgs e)
        {
            GameDetailsFragment parentFragment;
            // ParentFragment exists from API 17 (JellyBeanMr1) onward, so older versions find the
            // parent by its "GameDetails" tag. The direct cast throws if the parent is some other
            // type, while the as-cast yields null and is skipped below.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1)
                parentFragment = (GameDetailsFragment)this.ParentFragment;
            else
                parentFragment = this.Activity.FragmentManager.FindFragmentByTag("GameDetails") as GameDetailsFragment;
            
            if (parentFragment != null) {
                parentFragment.RefreshLocalTitle(_ViewModel.Title);
                parentFragment.EnablePagerSwitch();
            }
            // The footer is refreshed after every update so it matches the newly loaded scores.
            if (_LeaderboardScrollListener != null)
                _LeaderboardScrollListener.UpdateListViewFooter();
        }

        public override void OnStart()
        {
            base.OnStart();
            // _Tracker is created in OnCreateView, which the fragment lifecycle runs before
            // OnStart.
            _Tracker.OnStart();
        }

        public override void OnStop()
        {
            // The tracker is stopped before the base class stops the fragment, the reverse of the
            // order in OnStart.
            _Tracker.OnStop();
            base.OnStop();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            screen = inflater.Inflate(Resource.Layout.LeaderboardLocalFragmentLayout, null);

            _Tracker = new OmletBitmapTracker();

            _ListView = screen.FindViewById<ListView>(Resource.Id.leaderboard_fragment_local_list);

            View header = inflater.Inflate(Resource.Layout.LeaderboardFragmentHeader, null);
            // The header takes list position 0, which is why OnItemClick subtracts one to index
            // the adapter's items.
            _ListView.AddHeaderView(header);

            _Float_leaderboard_item = screen.FindViewById<View>(Resource.Id.leaderboard_fragment_local_user_rank);
            _Float_leaderboard_item_content = _Float_leaderboard_item.FindViewById<View>(Resource.Id.leaderboard_fragment_local_user_rank_content);
            _Float_leaderboard_item_content.SetBackgroundResource(Resource.Drawable.LeaderboardBackgroundColor);
            _UserRank = _Float_leaderboard_item.FindViewById<TextView>(Resource.Id.leaderboard_fragment_user_rank_text);
            _UserRank.Typeface = this._TypeFace;
            TextView userName = _Float_leaderboard_item.FindViewById<TextView>(Resource.Id.leaderboard_fragment_user_name);
            _UserScore = _Float_leaderboard_item.FindViewById<TextView>(Resource.Id.leaderboard_fragment_user_score);
            ImageView profilePictureImageView = _Float_leaderboard_item.FindViewById<ImageView>(Resource.Id.leaderboard_fragment_user_profile_picture);
            View videoIndicator = _Float_leaderboard_item.FindViewById<View>(Resource.Id.leaderboard_item_video_indicator);
            // The floating row reuses the list row layout but never shows the video indicator.
            videoIndicator.Visibility = ViewStates.Gone;
            userName.Text = Core.App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.Name);

            // The user's own picture is found through the default identity's thumbnail hash.
            byte[] thumbnailHash = Core.App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.ThumbnailHash);
            LoadProfilePicture(thumbnailHash, profilePictureImageView);

            _ListView.ItemClick += OnItemClick;

            _LocalLeaderboardItemAdapter = new LocalLeaderboardItemAdapter(Activity, _ViewModel, _Tracker);
            _ListView.Adapter = _LocalLeaderboardItemAdapter;
            _HeightOfLeaderboardIndicator = (int)Resources.GetDimension(Resource.Dimension.leaderboard_fragment_show_more_height);
            _HeightOfLeaderboardItem = (int)Resources.GetDimension(Resource.Dimension.leaderboard_fragment_height);

            _ListViewFooter = inflater.Inflate(Resource.Layout.LeaderboardShowMoreIndicatorView, null);
            _ListView.AddFooterView(_ListViewFooter);
            _LeaderboardScrollListener.UpdateListViewFooter();
            // Removing before adding keeps exactly one subscription. OnCreate already subscribed,
            // and OnCreateView runs again each time the view is recreated after OnDestroyView
            // removed the handler.
            _ViewModel.OnUpdate -= OnLeaderboardUpdated;
            _ViewModel.OnUpdate += OnLeaderboardUpdated;

            // A tap on the floating user row is handed to the scroll listener's ShowSimilarScores.
            _Float_leaderboard_item.Click += _LeaderboardScrollListener.ShowSimilarScores;

            var magic = header.FindViewById<View>(Resource.Id.leaderboard_magic);
            // Post defers this until after layout, so the screen has a size. If Height is still 0
            // the measured height is used instead. The scroll listener is attached only once the
            // header spacer has its full height, so no scroll events reach it before then.
            header.Post(() =>
                {
                    var layoutParams = magic.LayoutParameters;
                    if (screen.Height == 0)
                        layoutParams.Height = screen.MeasuredHeight;
                    else
                        layoutParams.Height = screen.Height;
                    magic.LayoutParameters = layoutParams;
                    _ListView.SetOnScrollListener(_LeaderboardScrollListener);
                });
            
            ReloadScores();

            return screen;
        }

        public override void OnDestroyView()
        {
            // Unhooks the three handlers hooked in OnCreateView so the destroyed view is not
            // referenced from the view model or the listener.
            _ViewModel.OnUpdate -= OnLeaderboardUpdated;
            _ListView.ItemClick -= OnItemClick;
            _Float_leaderboard_item.Click -= _LeaderboardScrollListener.ShowSimilarScores;
            base.OnDestroyView();
        }

        public void ReloadScores()
        {
            // Calls after the fragment is destroyed, or before OnCreate built the view model, do
            // nothing.
            if (_ViewModel == null || IsDestroyed)
                return;
            
            // On success the floating row shows the user's local rank and score. On failure both
            // fields show "N/A".
            _ViewModel.ReloadMyScoreAndLeaderboard(
                highscore =>
                {
                    _UserRank.Text = highscore.DisplayLocalRankString;
                    _UserScore.Text = highscore.DisplayLocalScoreString;
                },
                () =>
                {
                    _UserRank.Text = "N/A";
                    _UserScore.Text = "N/A";
                },
                null);
        }

        void LoadProfilePicture(byte[] thumbnailHash, ImageView icon)
        {
            // A new load cancels the previous one's token, so only the latest request owns a live
            // token.
            if (_ProfilePictureCancelationTokenSource != null)
                _ProfilePictureCancelationTokenSource.Cancel();
            _ProfilePictureCancelationTokenSource = new System.Threading.CancellationTokenSource();

            // LayoutParams width is negative for match_parent (-1) and wrap_content (-2), so any
            // non-positive width falls back to 44dp converted to pixels.
            int width = icon.LayoutParameters.Width;
            if (width <= 0)
                width = PlatformUtils.ConvertDipToPix(44);

            _Tracker.GetProfileBitmapFromHash(
                thumbnailHash,
                width,
                Core.BlobFilter.Circle,
                _ProfilePictureCancelationTokenSource.Token,
                (b, initial) =>
                {
                    icon.SetImageBitmap(b);
                    return true;
                },
                () =>
                {
                    // On failure the icon is cleared rather than left showing an older picture.
                    icon.SetImageBitmap(null);
                },
                false);
        }

        void OnItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            // Positions are shifted by the header. With three items, the header is at 0, the items
            // at 1 to 3 and the footer at 4, so 4 - 1 = 3 exceeds the last index of 2 and the
            // click is ignored.
            if (e.Position - 1 < 0 || e.Position - 1 > _LocalLeaderboardItemAdapter.Items.Count - 1)
                return;
            LeaderboardScoreItem clickedItem = _LocalLeaderboardItemAdapter.Items[e.Position - 1];
            // Control items are placeholder rows with no score entry to open.
            if (clickedItem.IsControlItem)
                return;
            var scoreEntry = clickedItem.ScoreEntry;
            Intent profileIntent;
            // The user's own entry opens MyGamerProfileActivity without an id. For anyone else the
            // account is passed as "gamerid", unless that gamer is blocked, in which case a toast
            // is shown and nothing opens.
            if (scoreEntry.Account == AppSupport.Shared.MyAccount)
            {
                profileIntent = new Intent(Activity, typeof(MyGamerProfileActivity));
            }
            else
            {
                if (GamesUtil.IsGamerBlocked(scoreEntry.Account))
                {
                    PlatformTasks.Toast(this, _ViewModel.LocalizedYouBlockedThisPerson, false);
                    return;
                }
                profileIntent = new Intent(Activity, typeof(GamerProfileActivity));
                profileIntent.PutExtra("gamerid", scoreEntry.Account);
            }
            StartActivity(profileIntent);
            // The slide animation is applied right after StartActivity so it governs this
            // transition.
            Activity.OverridePendingTransition(Resource.Animation.activity_fragment_right_to_left_in, Resource.Animation.activity_fragment_right_to_left_out);
        }
    }
}
