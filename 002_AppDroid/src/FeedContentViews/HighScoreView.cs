/*
 * Shows one high-score feed post: the game name, the score, a world rank read from the post's JSON
 * payload when it parses, and a thumbnail fetched by hash through the bitmap tracker. SetPost
 * hands the child views to the tracker once, keeps the recycle token, stores the post and fills
 * the views. When that token is cancelled, the post is dropped and the texts are emptied so the
 * view can be rebound. A click opens an options dialog whose entries depend on beta opt-in and on
 * whether the sender identity is owned. The chosen entry starts a high-score run, starts a
 * challenge or opens the games screen.
 */
using System;
using System.Threading;
using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Core;
using Core.Model;
using Core.Html;
using Android.Graphics.Drawables;
using Android.App;

namespace App.Droid.FeedContentViews
{
    public class HighScoreView : RelativeLayout, IFeedPostView, IClickable
    {
        /// <summary>
        /// Token from the latest SetPost; LayoutView passes it to the thumbnail request, so it must
        /// be assigned before LayoutView runs.
        /// </summary>
        private CancellationToken _RecycleCancel;

        private TextView _GameName;
        private TextView _Score;
        private TextView _WorldRank;

        private ImageView _Thumbnail;

        /// <summary>
        /// SetPost calls RegisterDispose on every rebind, so this flag makes sure the four child
        /// views are handed to a tracker only on the first call.
        /// </summary>
        private bool _Registered;

        public HighScoreView(Context context)
            : base(context)
        {
            Init();
        }

        public HighScoreView(Context context, IAttributeSet attrs)
            : base(context, attrs)
        {
            Init();
        }

        public HighScoreView(Context context, IAttributeSet attrs, int defStyle)
            : base(context, attrs, defStyle)
        {
            Init();
        }

        /// <summary>
        /// Set by SetPost and reset to null by the cancellation callback; the thumbnail callback
        /// compares against it to detect that the view has been rebound.
        /// </summary>
        public Core.FeedContentViewModel.FeedPost Post { get; private set; }

        /// <summary>
        /// Shared by all three constructors: the layout is inflated without a parent and then added
        /// as the single child, so the views found here live inside this RelativeLayout.
        /// </summary>
        private void Init()
        {
            View view;
            view = View.Inflate (Context, Resource.Layout.HighScoreView, null);

            _GameName = view.FindViewById<TextView> (Resource.Id.game_name_id);

            _Score = view.FindViewById<TextView> (Resource.Id.high_score);

            _WorldRank = view.FindViewById<TextView> (Resource.Id.world_rank);

            _Thumbnail = view.FindViewById<ImageView> (Resource.Id.thumbnail);

            AddView(view);
        }

        public void RegisterDispose(OmletBitmapTracker tracker)
        {
            if (!_Registered)
            {               
                _Registered = true;

                tracker.RegisterDispose(_GameName);
                tracker.RegisterDispose(_Score);
                tracker.RegisterDispose(_WorldRank);
                tracker.RegisterDispose(_Thumbnail);
            }
        }

        public void SetPost(Core.FeedContentViewModel.FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler)
        {
            RegisterDispose(tracker);

            _RecycleCancel = cancel;

            Post = post;
            LayoutView(tracker);

            // If the token is already cancelled, CancellationToken.Register runs this callback at
            // once, so the texts just filled by LayoutView are emptied again; the thumbnail is not
            // touched here.
            cancel.Register(delegate
            {
                Post = null;

                _GameName.Text = string.Empty;
                _Score.Text = string.Empty;
                _WorldRank.Text = string.Empty;
            }
            );
        }

        public void OnClick(View clicked)
        {
            // Nothing happens when games are unsupported; otherwise the score object and its
            // sender identity are read together under a lock on the shared storage.
            if (OmletApp.SupportsGames == false)
                return;

            long score_id = Post.LastObject.Id;

            DbObj gameScore;
            Identity senderIdentity;
            lock (Core.App.Shared.Storage)
            {
                gameScore = Core.App.Shared.Storage.GetObjectById<DbObj>(score_id);
                senderIdentity = Core.App.Shared.Storage.GetObjectById<Identity>(gameScore.SenderId);
            }

            string[] titles;
            // Three menus are possible: one entry when not opted in, play plus show for an owned
            // sender, and play, challenge and show otherwise. The dialog result indexes this same
            // array, so picked is compared against the same localized strings.
            if (!GamesUtil.IsGameBetaOptedIn)
                titles = new string[]{ Vernacular.Catalog.GetString ("Join Omlet Arcade") };
            else if (senderIdentity.Owned)
                titles = new string[]{ Vernacular.Catalog.GetString ("Play Game"), Vernacular.Catalog.GetString ("Show Games") };
            else
                titles = new string[]{ Vernacular.Catalog.GetString ("Play Game"), Vernacular.Catalog.GetString ("Challenge Friend"), Vernacular.Catalog.GetString ("Show Games") };

            // The dialog needs the feed fragment of the hosting activity: HomeActivityTablet on
            // tablets, FeedActivity otherwise. If the context is another type, or its fragment is
            // still null, the click is ignored.
            FeedFragment feedFragment = null;

            if(OmletApp.IsTablet)
            {
                HomeActivityTablet activity = this.Context as HomeActivityTablet;
                if(activity != null && activity.FeedFragment != null)
                    feedFragment = activity.FeedFragment;
                else
                    return;
            }
            else
            {
                FeedActivity activity = this.Context as FeedActivity;
                if(activity != null && activity.FeedFragment != null)
                    feedFragment = activity.FeedFragment;
                else
                    return;
            }

            var selection = PlatformTasks.OptionsSelection(feedFragment, Vernacular.Catalog.GetString("Arcade"), titles);
            selection.ContinueWith(async (t) =>
                {
                    // A cancelled or faulted dialog task ends the handler without any action.
                    if(t.IsCanceled || t.IsFaulted)
                        return;

                    var choice = t.Result;

                    // Example: with two entries, index 1 picks "Show Games"; with three, index 1
                    // picks "Challenge Friend".
                    var picked = titles[choice];

                    if(picked == Vernacular.Catalog.GetString("Play Game"))
                    {
                        // HS Play a game to try and beat this score
                        var game = ElvoraDroidAppItemFactory.GetAppItem(gameScore.EncodedGameId);

                        var token = GamesUtil.TokenForHighScore(game.AppItem.ItemId);

                        new DispatchAdapter () . Invoke (() => DroidGamesUtil.StartHighscore(feedFragment, game, 1L, token));
                    }
                    else if(picked == Vernacular.Catalog.GetString("Challenge Friend"))
                    {
                        // C Challenge a friend to play this game
                        var localAccount = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Core.Model.MAccount>(senderIdentity.AccountId));

                        if(localAccount != null)
                        {
                            if(gameScore != null)
                            {
                                var allowChallenges = await GamesUtil.IsUserOptedIn(localAccount.Account);

                                // Only an explicit true lets the challenge go ahead: both null and
                                // false show the toast and stop.
                                if(allowChallenges == null || (allowChallenges.HasValue && !allowChallenges.Value))
                                {
                                    PlatformTasks.Toast(feedFragment, Vernacular.Catalog.GetString("This user has turned off challenges."));
                                    return;
                                }

                                ElvoraAppItem game;

                                game = ElvoraDroidAppItemFactory.GetAppItem(gameScore.EncodedGameId);

                                var token = GamesUtil.TokenForNewChallenge(localAccount.Account, game.AppItem.ItemId);

                                new DispatchAdapter () . Invoke (() => DroidGamesUtil.StartChallenge(feedFragment, game, token));
                            }
                        }
                    }
                    else if(picked == Vernacular.Catalog.GetString("Show Games") || picked == Vernacular.Catalog.GetString ("Join Omlet Arcade"))
                    {
                        // Show my account in the games tab
                        var intent = new Intent(Context, OmletApp.GetHomeActivityType(Context));
                        // The ShowGames extra asks the home activity to open on the games tab; the
                        // slide-from-bottom transition is set after StartActivity.
                        intent.PutExtra("ShowGames", true);
                        intent.SetAction(Intent.ActionMain);
                        Context.StartActivity(intent);

                        new DispatchAdapter () . Invoke (() => {
                            ((Android.App.Activity)this.Context).OverridePendingTransition(Resource.Animation.modal_show_from_bottom, Resource.Animation.modal_hide_to_bottom);
                        }) ;
                    }

                });
        }

        /// <summary>
        /// Reads everything from the post's last object. The rank text is set only when the JSON
        /// deserializes to non-null, and a thumbnail is requested only when a hash exists.
        /// </summary>
        private void LayoutView(OmletBitmapTracker tracker)
        {
            var highScore = Post.LastObject;

            var deserializedHIgGameScorePayload = Core.JsonUtils.DeserializeObject<Gartevia.LDScoreResponse>(highScore.EncodedJson);

            _GameName.Text = highScore.AppName;
            _Score.Text = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("I just scored... {0}!"), highScore.Score);

            if(deserializedHIgGameScorePayload != null)
                _WorldRank.Text = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("This ranks me as #{0} in the world!"), deserializedHIgGameScorePayload.GlobalRank);

            if (highScore.ThumbnailHash != null)
            {
                var triggerHash = highScore.ThumbnailHash;

                tracker.GetBitmapFromHash(
                    triggerHash,
                    0,
                    BlobFilter.None,
                    _RecycleCancel,
                    (bmp, initial) =>
                    {
                        // The bitmap can arrive after the view was recycled or rebound. The id
                        // captured here is compared with the current post, and on a mismatch or a
                        // null post it returns false instead of setting the image.
                        if (Post == null || highScore.Id != Post.LastObject.Id)
                            return false;

                        _Thumbnail.SetImageBitmap(bmp);
                        return true;
                    },
                    () =>
                    {
                        // A second callback given to the tracker empties the thumbnail.
                        _Thumbnail.SetImageBitmap(null);                       
                    }
                );
            }
        }
    }
}
