/*
 * Shows the details screen for one game and hosts a two-page pager whose pages are a world
 * leaderboard and a local leaderboard. OnCreate reads the game from the fragment arguments, and
 * OnCreateView fills in the header, the play and challenge buttons and the screenshot strip.
 * Switching pages starts locked. The owner must call RefreshLocalTitle before EnablePagerSwitch
 * can unlock the pager and the tab indicator. When a tab is selected, the scroll state of the page
 * being left is copied into the page being shown. Playing launches the game with request code 1,
 * and OnActivityResult passes the returned score on in a high-score intent.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Nfc;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Gartevia;
using Android.Support.V13.App;
using Android.Support.V7.Widget;
using Java.Lang;
using String = Java.Lang.String;

namespace App.Droid
{
    /// <summary>
    /// Fields are filled in OnCreate and OnCreateView, so every click handler and public method
    /// below assumes both have already run.
    /// </summary>
    public class GameDetailsFragment : ViewModelFragment
    {
        private ElvoraAppItem _App;
        private CustomTabPageIndicator _Indicator;
        private CustomViewPager _Pager;
        private GamePagerAdapter _Adapter;
        /// <summary>
        /// True only on a fresh creation whose arguments ask for AutoPlay, so the game is launched
        /// at most once per creation.
        /// </summary>
        private bool _AutoPlay;
        private ImageHorizontalScrollView _IntroScrollView;
        private CircleIndicator _IntroIndicator;
        private ImageButton _CloseButton;
        private View _BriefIntro;
        private Typeface _TypeFace;
        /// <summary>
        /// Gate for EnablePagerSwitch. It is set only by RefreshLocalTitle.
        /// </summary>
        private bool _HasRefreshLocalTitle = false;

        public GameDetailsFragment()
            : base()
        {
            // Required empty public constructor
        }

        /// <summary>
        /// Page 0 of the adapter. It is null before OnCreateView builds the adapter.
        /// </summary>
        public WorldLeaderboardFragment WorldFragment
        {
            get
            {
                if (_Adapter == null)
                    return null;
                return _Adapter.GetItem(0) as WorldLeaderboardFragment;
            }
        }

        /// <summary>
        /// Page 1 of the adapter. It is null before OnCreateView builds the adapter.
        /// </summary>
        public LocalLeaderboardFragment LocalFragment
        {
            get
            {
                if (_Adapter == null)
                    return null;
                return _Adapter.GetItem(1) as LocalLeaderboardFragment;
            }
        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            Activity.ActionBar.Hide();
            // A non-null saved state means the fragment is being recreated, so a restore does not
            // start the game again.
            _AutoPlay = savedInstanceState == null && Arguments.GetBoolean("AutoPlay");
            var appBytes = Arguments.GetByteArray("ItemId");
            _TypeFace = Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
            // The same serialized bytes reach both leaderboard pages unchanged, through the
            // argument copies made in GamePagerAdapter.
            _App = ElvoraDroidAppItemFactory.GetAppItem(appBytes);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var screen = inflater.Inflate(Resource.Layout.Layout_GameDetails, null);

            _Pager = screen.FindViewById<CustomViewPager>(Resource.Id.GameDetialsView);
            // Paging stays off until EnablePagerSwitch runs after a local title has been set.
            _Pager.SetPagingEnabled(false);
            // The pager's id is passed so the adapter can rebuild the tags under which the
            // fragment manager holds the pages.
            _Adapter = new GamePagerAdapter(this, _Pager.Id);

            // Find and setup page indicator
            _Indicator = screen.FindViewById<CustomTabPageIndicator>(Resource.Id.gameDetailIndicator);
            _Indicator.SetEnable(false);
            _Indicator.PageSelected += (sender, args) =>
            {
                // Selecting the world tab copies the local page's leaderboard state into the world
                // page, and selecting the local tab does the reverse, so the newly shown list
                // continues from where the other one was.
                if (args.Position == 0) // world tab
                {
                    Core.GA.TrackEvent(Core.GA.Category.GAMES, Core.GA.Action.WORLD_LEADERBOARD_TAB_CLICK, _App.DefaultName);
                    var local_status = LocalFragment._LeaderboardScrollListener.CurrentLeaderboardState;
                    WorldFragment._LeaderboardScrollListener.RestoreState(local_status);
                }
                else if (args.Position == 1) // local tab
                {
                    Core.GA.TrackEvent(Core.GA.Category.GAMES, Core.GA.Action.LOCAL_LEADERBOARD_TAB_CLICK, _App.DefaultName);
                    var world_status = WorldFragment._LeaderboardScrollListener.CurrentLeaderboardState;
                    LocalFragment._LeaderboardScrollListener.RestoreState(world_status);
                }
            };
            var _CoordinatedHeader = screen.FindViewById<CoordinatedHeader>(Resource.Id.backgroundImage);
            var _Shadow = screen.FindViewById<CoordinatedHeader>(Resource.Id.detail_header_shadow);
            // Hidden until the posted block below has attached the pager, so no tabs show before
            // the pages exist.
            _Indicator.Visibility = ViewStates.Gone;
            // Posted so it runs after layout, when screen.Height has a measured value to subtract
            // from.
            screen.Post(() =>
            {
                _Pager.Adapter = _Adapter;

                _Indicator.SetViewPager(_Pager);
                _Indicator.Visibility = ViewStates.Visible;
                // Fallback pixel sizes, used when the fragment is no longer attached and Resources
                // cannot be read.
                int ToolBarHeight = PlatformUtils.ConvertDipToPix(65);
                int LeaderBoardHeight = PlatformUtils.ConvertDipToPix(270);
                if (IsAdded)
                {
                    ToolBarHeight = (int)Resources.GetDimension(Resource.Dimension.toolbar_heigth);
                    LeaderBoardHeight = (int)Resources.GetDimension(Resource.Dimension.game_details_leaderboard_heigth);
                }
                // Example: a 1920-pixel screen with a 195-pixel toolbar and an 810-pixel
                // leaderboard gives 915. The header is then stored at y = -915 and the shadow at y
                // = -915 + 1920 = 1005.
                int backgroundImageExtraHeight = screen.Height - ToolBarHeight - LeaderBoardHeight;
                _CoordinatedHeader.storeCoordinate(0, -backgroundImageExtraHeight);
                _Shadow.storeCoordinate(0, -backgroundImageExtraHeight + screen.Height);
            });

            _CloseButton = screen.FindViewById<ImageButton>(Resource.Id.backButton);
            // Paired with the unsubscribe in OnDestroyView.
            _CloseButton.Click += OnClose;

            var playButton = screen.FindViewById<Button>(Resource.Id.play_button);
            playButton.Text = GamesListViewModel.LocalizedPlay;
            playButton.Click += PlayGame;
            var challengeButton = screen.FindViewById<Button>(Resource.Id.challenge_button);
            challengeButton.Text = GamesListViewModel.LocalizedChallenge;
            challengeButton.Click += StartChallenge;

            _BriefIntro = screen.FindViewById<View>(Resource.Id.gdBriefIntro);
            var gameName = _BriefIntro.FindViewById<TextView>(Resource.Id.gdbiName);
            gameName.Text = _App.Name;
            gameName.Typeface = _TypeFace;
            var gameCover = screen.FindViewById<ImageView>(Resource.Id.gameDetailcover);
            // The load is asynchronous and is not waited for, so the cover appears whenever the
            // bitmap arrives.
            LoadGameCover(_App, gameCover);

            _IntroScrollView = screen.FindViewById<ImageHorizontalScrollView>(Resource.Id.gdbiImageFlipper);
            _IntroIndicator = screen.FindViewById<CircleIndicator>(Resource.Id.gdbiIntorIndicator);
            _IntroIndicator.SetPager(_IntroScrollView);
            _IntroScrollView.SetScreenshotItems(_App);

            return screen;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);
            // The flag is cleared before launching, so a second OnViewCreated on the same instance
            // does not start the game twice.
            if (_AutoPlay)
            {
                _AutoPlay = false;
                PlayGame(null,null);
            }
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
            _CloseButton.Click -= OnClose;
        }

        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            // Code 1 is the request code PlayGame passes to DroidGamesUtil.StartHighscore. Every
            // other code goes to the base class.
            if (requestCode == 1)
            {
                if (resultCode == Result.Ok)
                {
                    // A missing result intent or a missing score extra gives -1, and that value is
                    // forwarded anyway.
                    var score = data != null ? data.GetLongExtra("zaldaria.intent.extra.GAME_SCORE", -1) : -1;

                    // Hands the game's Android package name and its score to whatever activity
                    // handles the high-score action.
                    var intent = new Intent("zaldaria.intent.action.HIGH_SCORE");
                    intent.PutExtra("zaldaria.intent.extra.GAME_ID", _App.AndroidPackageName);
                    intent.PutExtra("zaldaria.intent.extra.GAME_SCORE", score);
                    StartActivity(intent);
                }
            }
            else
            {
                base.OnActivityResult(requestCode, resultCode, data);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            var itemId = item.ItemId;
            // The action-bar home item behaves like back. Returning true marks the item as
            // handled.
            if (itemId == Android.Resource.Id.Home)
            {
                OnBackPressed();
                return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        /// <summary>
        /// Reports Canceled to the host activity, finishes it, and plays the push-down exit
        /// animation.
        /// </summary>
        private void OnClose(object sender, EventArgs e)
        {
            Activity.SetResult(Result.Canceled);
            Activity.Finish();
            Activity.OverridePendingTransition(Resource.Animation.anim_unchanged, Resource.Animation.anim_push_down);
        }

        private void OnBriefIntroClick(object sender, EventArgs e)
        {
            // Index 0 targets the world page. Any other index targets the local page.
            var index = _Indicator.CurrentItem;
            if (index == 0)
            {
                WorldFragment._LeaderboardScrollListener.ShowDetailIntro(true);
            }
            else
            {
                LocalFragment._LeaderboardScrollListener.ShowDetailIntro(true);
            }
        }

        public void StartChallenge(object sender, EventArgs e)
        {
            // If the game is not installed, no challenge starts; the user is prompted to install
            // it instead.
            if (DroidGamesUtil.CheckIfGameIsInstalled(_App))
            {
                Core.GA.TrackEvent(Core.GA.Category.GAMES, Core.GA.Action.NEARBY_CLICK, _App.DefaultName);
                var intent = new Intent(Activity, typeof(NearbyGameChallengeActivity));
                // The challenge activity identifies the game by its item id alone.
                intent.PutExtra("ItemId", _App.AppItem.ItemId);
                Activity.StartActivity(intent);
                Activity.OverridePendingTransition(Resource.Animation.slide_in_90, Resource.Animation.slide_out_90);
            }
            else
            {
                DroidGamesUtil.PromptGameInstall(this, _App);
            }
        }

        /// <summary>
        /// Sender and event args are unused, which lets OnViewCreated call this with nulls for
        /// auto-play.
        /// </summary>
        public void PlayGame(object sender, EventArgs e)
        {
            Core.GA.TrackEvent(Core.GA.Category.GAMES, Core.GA.Action.PLAY_CLICK, _App.DefaultName);
            // The token is derived from the game's item id and sent with the launch request code 1
            // that OnActivityResult checks.
            var token = GamesUtil.TokenForHighScore(_App.AppItem.ItemId);
            DroidGamesUtil.StartHighscore(this, _App, 1, token);
        }

        public void ReloadScores()
        {
            // Needs the adapter from OnCreateView, and passes the reload to both leaderboard
            // pages.
            _Adapter.ReloadScores();
        }

        /// <summary>
        /// Sets the local tab's title and redraws the indicator. It also marks the title as set,
        /// which EnablePagerSwitch requires.
        /// </summary>
        public void RefreshLocalTitle(string localTitle)
        {
            _HasRefreshLocalTitle = true;
            _Adapter.RefreshLocalTitle(localTitle);
            _Indicator.NotifyDataSetChanged();
        }

        public void EnablePagerSwitch()
        {
            // Has no effect until RefreshLocalTitle has been called at least once on this
            // instance.
            if (_HasRefreshLocalTitle)
            {
                _Pager.SetPagingEnabled(true);
                _Indicator.SetEnable(true);
            }
        }

        /// <summary>
        /// Requests a cover bitmap 100 dp in size. A null result leaves the image view as it was.
        /// </summary>
        private async Task LoadGameCover(ElvoraAppItem app, ImageView cover)
        {
            int requestSize = PlatformUtils.ConvertDipToPix(100);
            var targetPhotoBitmap = await Core.App.Shared.BitmapLoader.GetGameCoverCachedBitmap(app, requestSize);
            if (targetPhotoBitmap != null)
            {
                cover.SetImageBitmap(targetPhotoBitmap.Bitmap);
            }
        }

        /// <summary>
        /// Works the same way as LoadGameCover, but loads the app thumbnail.
        /// </summary>
        private async Task LoadThumbnail(ElvoraAppItem app, ImageView icon)
        {
            int requestSize = PlatformUtils.ConvertDipToPix(100);
            var targetPhotoBitmap = await Core.App.Shared.BitmapLoader.GetAppThumbnailCachedBitmap(app, requestSize);
            if (targetPhotoBitmap != null)
            {
                icon.SetImageBitmap(targetPhotoBitmap.Bitmap);
            }
        }

        /// <summary>
        /// Only records the back event. It neither closes nor navigates.
        /// </summary>
        public override void OnBackPressed()
        {
            Core.GA.TrackEvent(Core.GA.Category.GAMES, Core.GA.Action.BACK_BUTTON_CLICK, default(Core.GA.BackLabels));
        }
    }

    /// <summary>
    /// Fixed two-page adapter. Index 0 is always the world leaderboard and index 1 the local one,
    /// and GameDetailsFragment's WorldFragment and LocalFragment rely on that order.
    /// </summary>
    class GamePagerAdapter :
        FragmentPagerAdapter,
        DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces.IIconPageAdapter
    {
        private FragmentManager _FragmentManager;
        private Fragment[] _Fragments;
        private string _LocationName;
        private ViewModelFragment _Context;

        public GamePagerAdapter(ViewModelFragment parent, int containerViewId)
            : base(Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1 ? parent.ChildFragmentManager : parent.Activity.FragmentManager)
        {
            _Context = parent;
            // Must pick the same manager as the base constructor, so the tag lookups below search
            // where the base adapter adds its pages.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1) {
                _FragmentManager = parent.ChildFragmentManager;
            } else {
                _FragmentManager = parent.Activity.FragmentManager;
            }

            _Fragments = new Fragment[2];
            // The local tab shows "-" until RefreshLocalTitle supplies a name.
            _LocationName = "-";

            // Each newly created page gets its own copy of the parent's arguments, including the
            // ItemId bytes. An empty bundle is used if there are none.
            var args = parent.Arguments ?? new Bundle();

            // Try to find existing instance of this fragment.
            var fragmentName0 = MakeFragmentName(containerViewId, 0);
            var world_fragment = _FragmentManager.FindFragmentByTag(fragmentName0) as WorldLeaderboardFragment;

            // If not retained (or first time running), we need to create it.
            if (world_fragment == null) {
                world_fragment = new WorldLeaderboardFragment();
                world_fragment.Arguments = new Bundle(args);
            }

            // Try to find existing instance of this fragment.
            var fragmentName1 = MakeFragmentName(containerViewId, 1);
            var local_fragment = _FragmentManager.FindFragmentByTag(fragmentName1) as LocalLeaderboardFragment;

            // If not retained (or first time running), we need to create it.
            if (local_fragment == null) {
                local_fragment = new LocalLeaderboardFragment();
                local_fragment.Arguments = new Bundle(args);
            }

            // Pages found by tag are reused rather than replaced, so a restored fragment is not
            // duplicated beside a new one.
            _Fragments[0] = world_fragment;
            _Fragments[1] = local_fragment;
        }

        public void ReloadScores()
        {
            (_Fragments[0] as WorldLeaderboardFragment).ReloadScores();
            (_Fragments[1] as LocalLeaderboardFragment).ReloadScores();
        }

        public void RefreshLocalTitle(string localTitle)
        {
            _LocationName = localTitle;
        }

        public override int Count
        {
            // Always 2.
            get { return _Fragments.Length; }
        }

        public override Fragment GetItem(int position)
        {
            // A position outside 0 and 1 throws an IndexOutOfRangeException from the array.
            return _Fragments[position];
        }

        /// <summary>
        /// Supplies the tab icons for the indicator. Index 0 is the world icon, index 1 the local
        /// icon, and any other index throws.
        /// </summary>
        public int GetIconResId(int index)
        {
            int[] ICONS = new int[] {
            Resource.Drawable.icon_world,
            Resource.Drawable.icon_local,
            };
            if (index >= 0 && index < 2)
            {
                return ICONS[index];
            }
            throw new System.InvalidProgramException("You coded real bad exception");
        }

        /// <summary>
        /// Position 0 gets a localized "World" string, position 1 the stored location name, and any
        /// other position throws.
        /// </summary>
        public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            switch (position)
            {
            case 0:
                var world_title = Vernacular.Catalog.GetString("World", "String to represent a global location");
                return new Java.Lang.String(world_title);
            case 1:
                return new Java.Lang.String(_LocationName);
            }
            throw new System.InvalidProgramException("You coded totes bad exception");
        }

        /// <summary>
        /// Rebuilds the tag FragmentPagerAdapter gives its pages. For example, view id 2131 and
        /// index 1 give "android:switcher:2131:1".
        /// </summary>
        private static string MakeFragmentName(int viewId, int index)
        {
            return "android:switcher:" + viewId + ":" + index;
        }
    }
}
