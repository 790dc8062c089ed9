/*
 * Shows the player's score result screen. OnCreate reads the highscore token and score from the
 * fragment arguments and builds a GameHighScoreResultViewModel. OnCreateView inflates and labels
 * the layout, starts a looping radar rotation, wires Exit and Replay, then asks the view model to
 * prepare its data with this fragment as the view context. UpdateView fills the rank texts on the
 * dispatch adapter, attaches the Share handler and slides the rank values in with staggered
 * animations. Share opens a pick activity, and OnActivityResult matches its result by request code
 * and forwards the picked id to the view model.
 */
using System;
using System.Runtime.CompilerServices;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;

using Core;
using Core.Html;
using Core.Model;

namespace App.Droid
{
    public class GameLeaderboardFragment : ViewModelFragment, IGameHighScoreResultViewContext, IContextProvider 
    {
        /// <summary>
        /// Request code used by ShareScore; OnActivityResult acts only on results that carry it.
        /// </summary>
        const int RequestShareScore = 18;

        /// <summary>
        /// Argument keys read in OnCreate; the score defaults to 0 when it is absent.
        /// </summary>
        public const string ArgHighScoreToken = "token";
        public const string ArgGameScore = "score";

        /// <summary>
        /// Counts Replay taps. The count is passed along and reset when Exit or Share is tapped,
        /// and it is also reset on every OnCreateView.
        /// </summary>
        private int _ReplayCounter = 0;

        private View _Screen;
        /// <summary>
        /// Created and started in OnCreateView; the three slide and three fade animations are
        /// rebuilt each time UpdateView runs.
        /// </summary>
        private RotateAnimation _RadarAnimation;
        private TranslateAnimation _WorldScoreAnimation;
        private TranslateAnimation _LocalScoreAnimation;
        private TranslateAnimation _ScoreRadiusAnimation;
        private AlphaAnimation _WorldScoreAlphaAnimation;
        private AlphaAnimation _LocalScoreAlphaAnimation;
        private AlphaAnimation _ScoreRadiusAlphaAnimation;

        /// <summary>
        /// Interpolators are stateless and shared across all the animations below.
        /// </summary>
        private readonly IInterpolator _LinearInterpolator = new LinearInterpolator();
        private readonly IInterpolator _BounceInterpolator = new BounceInterpolator();
        private readonly IInterpolator _AccelerateDecelerateInterpolator = new AccelerateDecelerateInterpolator();

        /// <summary>
        /// Created anew in every OnCreateView and driven by OnStart and OnStop, which the fragment
        /// lifecycle runs after OnCreateView.
        /// </summary>
        private OmletBitmapTracker _Tracker;

        private TextView _ScoreText;
        private TextView _WorldText;
        private TextView _LocalText;
        private TextView _ScoreRange;
        private TextView _LocalRankTitle;
        private ImageView _Radar;
        private TextView _PlayAgainText;
        private TextView _ShareText;
        
        // UI - these controls are used to create the static circle litem image
        public RoundedImageView _MapImage;

        private Typeface _TypeFace; 

        public const int DEFAULT_TIMEOUT = 6000;
        public const int DEFAULT_ACCURACY = 10;        

        /// <summary>
        /// Created in OnCreate, so every later callback can assume it exists.
        /// </summary>
        private GameHighScoreResultViewModel _ViewModel;

        public GameLeaderboardFragment()
        {

        }

        /// <summary>
        /// The fragment must be created with an Arguments bundle carrying the token; the view model
        /// is built here rather than in OnCreateView, so it survives view recreation.
        /// </summary>
        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            this._TypeFace = Typeface.CreateFromAsset(this.Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");

            string highscoreToken = this.Arguments.GetString(GameLeaderboardFragment.ArgHighScoreToken);
            long gameScore = this.Arguments.GetLong(GameLeaderboardFragment.ArgGameScore, 0);

            this._ViewModel = new GameHighScoreResultViewModel(highscoreToken, gameScore);

            this.RegisterViewModel(_ViewModel);
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            this._Tracker = new OmletBitmapTracker();

            // Design 
            {
                // The layout is inflated with no parent, and the views looked up below are kept in
                // fields for UpdateView to fill later.
                this._Screen = (ViewGroup)inflater.Inflate(Resource.Layout.YourScoreScreen, null);

                {
                    TextView view = this._Screen.FindViewById<TextView>(Resource.Id.textView1);
                    view.Text = this._ViewModel.LocalizedYouAreTheKingOf;
                    view.Typeface = this._TypeFace;
                }

                {   
                    TextView view = this._Screen.FindViewById<TextView>(Resource.Id.textView3);
                    view.Text = this._ViewModel.LocalizedYourScore;
                    view.Typeface = this._TypeFace;
                }

                {
                    TextView view = this._Screen.FindViewById<TextView>(Resource.Id.textView5);
                    view.Text = this._ViewModel.LocalizedWorldRank;
                    view.Typeface = this._TypeFace;
                }

                {
                    this._LocalRankTitle = this._Screen.FindViewById<TextView>(Resource.Id.textView8);
                    this._LocalRankTitle.Text = this._ViewModel.LocalizedLocalRank;
                    this._LocalRankTitle.Typeface = this._TypeFace;
                }

                this._ScoreText = this._Screen.FindViewById<TextView>(Resource.Id.scoreView);
                this._ScoreText.Typeface = this._TypeFace;
                this._WorldText = this._Screen.FindViewById<TextView>(Resource.Id.worldView);
                this._WorldText.Typeface = this._TypeFace;
                this._LocalText = this._Screen.FindViewById<TextView>(Resource.Id.localView);
                this._LocalText.Typeface = this._TypeFace;

                this._ScoreRange = this._Screen.FindViewById<TextView>(Resource.Id.textView4);
                this._ScoreRange.Typeface = this._TypeFace;

                this._MapImage = this._Screen.FindViewById<RoundedImageView>(Resource.Id.map_image);

                this._Radar = this._Screen.FindViewById<ImageView>(Resource.Id.ivRadar);

                this._PlayAgainText = this._Screen.FindViewById<TextView>(Resource.Id.playAgainTextView);
                this._PlayAgainText.Text = this._ViewModel.LocalizedPlayAgain;
                this._PlayAgainText.Typeface = this._TypeFace;

                this._ShareText = this._Screen.FindViewById<TextView>(Resource.Id.shareBtnTextView);
                this._ShareText.Text = this._ViewModel.LocalizedShare;
                this._ShareText.Typeface = this._TypeFace;
            }

            // The pivot is half the width and height from the layout params. For example, 201 by
            // 201 gives a pivot of 100, 100 through integer division, so the radar turns about its
            // centre.
            ViewGroup.LayoutParams lp = this._Radar.LayoutParameters;

            this._RadarAnimation = new RotateAnimation(0f, 360f, lp.Width / 2, lp.Height / 2);
            // One revolution every 3000 ms; a RepeatCount of -1 repeats forever, and the linear
            // interpolator keeps the speed constant.
            this._RadarAnimation.Duration = 3000;
            this._RadarAnimation.RepeatCount = -1;
            this._RadarAnimation.Interpolator = this._LinearInterpolator;

            this._Radar.StartAnimation(_RadarAnimation);

            //Exit
            {
                ImageButton exitBtn = this._Screen.FindViewById<ImageButton>(Resource.Id.btnExit);
                // Passes the replay count before resetting it, then closes the host activity.
                exitBtn.Click += (sender, e) =>
                {
                    GA.TrackEvent(GA.Category.GameHighscore, GA.Action.ExitButton);
                    GA.TrackEvent(GA.Category.GameHighscore, GA.Action.ReplayCount, null, this._ReplayCounter);
                    this._ReplayCounter = 0;
                    this.Activity.Finish();
                };
            }

            // Replay
            {
                // Each new view starts counting replays from zero.
                this._ReplayCounter = 0;
                Button replayBtn = this._Screen.FindViewById<Button>(Resource.Id.play_button);
                replayBtn.Click += (sender, e) =>
                {                    
                    GA.TrackEvent(GA.Category.GameHighscore, GA.Action.ReplayButton);

                    this._ReplayCounter++;                    
                    // The game is resolved from GamesUtil.GetEncodedGameId through the same
                    // factory as GetAppItem. The activity is finished only if StartHighscore
                    // reports success, so on failure the score screen stays open.
                    ElvoraAppItem app = this.GetAppItem (GamesUtil.GetEncodedGameId ());
                    GA.TrackEvent(GA.Category.GameHighscore, GA.Action.PlayGamesFromList, app.DefaultName, null);
                    string highScoreToken = GamesUtil.TokenForHighScore(app.AppItem.ItemId);
                    bool result = DroidGamesUtil.StartHighscore(this, app, 1, highScoreToken);

                    if (result)
                        this.Activity.Finish();
                };
            }

            // Build up the data the view uses 
            this._ViewModel.PrepareAndUpdateView(this, new ElvoraDroidAppItemFactory ());
            
            return this._Screen;
    }

        /// <summary>
        /// Only a successful share pick is handled. The id is the numeric last path segment of the
        /// returned URI, so a URI ending in /42 yields 42.
        /// </summary>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == GameLeaderboardFragment.RequestShareScore)
            {
                if (resultCode == Result.Ok)
                {
                    long id = ContentUris.ParseId(data.Data);
                    this._ViewModel.SendScoreToFeed(this, id);
                }

            }
        }

        /// <summary>
        /// Delegates to the Droid app item factory's static lookup.
        /// </summary>
        public ElvoraAppItem GetAppItem(byte[] encodedId)
        {
            return ElvoraDroidAppItemFactory.GetAppItem (encodedId);
        }

        /// <summary>
        /// Closes the host activity that contains this fragment.
        /// </summary>
        public void Leave()
        {
            this.Activity.Finish();
        }

        /// <summary>
        /// The map bitmap is loaded only when the view model has a location; all view changes then
        /// run inside the DispatchAdapter callback. Because the method is async void, callers
        /// cannot await it, and any exception from the awaits is not returned to them.
        /// </summary>
        public async void UpdateView()
        {
            Bitmap staticMapImage = null;

            if (this._ViewModel.HasLocation)
            {
                string mapImageBlobPath = await this._ViewModel.GetStaticImageMapBlobPath(this);
                // Decodes the file at the blob path the view model resolved.
                staticMapImage = await BitmapFactory.DecodeFileAsync(mapImageBlobPath);
            }

            new DispatchAdapter().Invoke(() => 
            {
                // Stopping the spinning loader animation when data is already retrived
                this._ViewModel.TryCloseFindingDialog();
                // The Share handler is attached here rather than in OnCreateView, so the Share
                // button does nothing until UpdateView has run.
                this._ScoreText.Text = this._ViewModel.DisplayScore;
                this._Screen.FindViewById<Button>(Resource.Id.btnShare).Click += (sender, e) =>
                {
                    GA.TrackEvent(GA.Category.GameHighscore, GA.Action.ShareScoreButton);
                    GA.TrackEvent(GA.Category.GameHighscore, GA.Action.ReplayCount, null, this._ReplayCounter);
                    this._ReplayCounter = 0;
                    this.ShareScore();
                };
                this._WorldText.Text = this._ViewModel.DisplayGlobalRank;
                // With a location the screen shows the map, the local rank, the HTML-formatted
                // score range and the location name; without one, the localized default texts fill
                // the same views.
                if (this._ViewModel.HasLocation)
                {                    
                    // remark: the fragment can be disposed at that time =>
                    // => the actual content of parent must be moved to the DisplatchAdapter callback 
                    this._MapImage.ImageBitmap = staticMapImage;
                    this._LocalText.Text = this._ViewModel.DisplayLocalRank;
                    this._ScoreRange.TextFormatted = Android.Text.Html.FromHtml(this._ViewModel.DisplayScoreRange);
                    this._LocalRankTitle.Text = this._ViewModel.DisplayLocation;
                }                
                else
                {
                    this._ScoreRange.Text = this._ViewModel.LocalizedDefaultScoreRange;
                    this._LocalRankTitle.Text = this._ViewModel.LocalizedLocalRank;
                    this._LocalText.Text = this._ViewModel.LocalizedDefaultScoreRange;
                }

                // Animations 
                {
                    // Slides from 400 px to the right back to its laid-out place over 1000 ms,
                    // while fading from 0 to 1 over 400 ms; FillAfter keeps the text opaque once
                    // the fade ends.
                    this._WorldScoreAnimation = new TranslateAnimation(400, 0, 0, 0);
                    this._WorldScoreAnimation.Duration = 1000;
                    this._WorldScoreAnimation.Interpolator = this._BounceInterpolator;

                    this._WorldScoreAlphaAnimation = new AlphaAnimation(0f, 1f);
                    this._WorldScoreAlphaAnimation.Duration = 400;
                    this._WorldScoreAlphaAnimation.FillAfter = true;
                    this._WorldScoreAlphaAnimation.Interpolator = this._AccelerateDecelerateInterpolator;

                    // Passing true shares the set's bounce interpolator with both children,
                    // replacing their own interpolators.
                    AnimationSet animation = new AnimationSet(true);
                    animation.StartOffset = 400;
                    animation.Interpolator = this._BounceInterpolator;
                    animation.AddAnimation(this._WorldScoreAnimation);
                    animation.AddAnimation(this._WorldScoreAlphaAnimation);

                    this._WorldText.StartAnimation(animation);
                }

                {
                    this._LocalScoreAnimation = new TranslateAnimation(400, 0, 0, 0);
                    this._LocalScoreAnimation.Duration = 1000;
                    this._LocalScoreAnimation.Interpolator = this._BounceInterpolator;

                    this._LocalScoreAlphaAnimation = new AlphaAnimation(0f, 1f);
                    this._LocalScoreAlphaAnimation.Duration = 400;
                    this._LocalScoreAlphaAnimation.FillAfter = true;
                    this._LocalScoreAlphaAnimation.Interpolator = this._AccelerateDecelerateInterpolator;

                    // Passing false lets each child keep its own interpolator. The start offsets
                    // of 400, 600 and 800 ms bring in the world rank, then the local rank, then
                    // the score range, 200 ms apart.
                    AnimationSet animation = new AnimationSet(false);
                    animation.StartOffset = 600;
                    animation.AddAnimation(this._LocalScoreAnimation);
                    animation.AddAnimation(this._LocalScoreAlphaAnimation);

                    this._LocalText.StartAnimation(animation);
                }

                {
                    this._ScoreRadiusAnimation = new TranslateAnimation(400, 0, 0, 0);
                    this._ScoreRadiusAnimation.Duration = 1000;
                    this._ScoreRadiusAnimation.Interpolator = this._BounceInterpolator;

                    this._ScoreRadiusAlphaAnimation = new AlphaAnimation(0f, 1f);
                    this._ScoreRadiusAlphaAnimation.Duration = 400;
                    this._ScoreRadiusAlphaAnimation.FillAfter = true;
                    this._ScoreRadiusAlphaAnimation.Interpolator = this._AccelerateDecelerateInterpolator;

                    AnimationSet animation = new AnimationSet(false);
                    animation.StartOffset = 800;
                    animation.AddAnimation(this._ScoreRadiusAnimation);
                    animation.AddAnimation(this._ScoreRadiusAlphaAnimation);

                    this._ScoreRange.StartAnimation(animation);
                }
            });

        }

        /// <summary>
        /// The pick result comes back to OnActivityResult under RequestShareScore.
        /// </summary>
        public void ShareScore()
        {
            Intent pickIntent = new Intent(Intent.ActionPick);
            pickIntent.SetType("vnd.zaldaria/group");
            this.StartActivityForResult(pickIntent, GameLeaderboardFragment.RequestShareScore);
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();
        }

        public override void OnStart()
        {
            base.OnStart();

            // Starts the tracker created in OnCreateView.
            this._Tracker.OnStart();
        }
        
        public override void OnStop()
        {
            // The tracker is stopped before the base fragment stops.
            this._Tracker.OnStop();
            base.OnStop();
        }

        /// <summary>
        /// Only reports the back key; no navigation or base call happens here.
        /// </summary>
        public override void OnBackPressed()
        {
            GA.TrackEvent(GA.Category.GameHighscore, GA.Action.GameOverPageKeyClick, GA.BackLabels.BackFromGameOverPage);
        }
    }
}
