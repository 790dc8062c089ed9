/*
 * Fills the rows of a game list and reuses recycled row views. Each new row gets a ViewHolder that
 * caches its child widgets and applies the typeface, and the row, the holder and its widgets are
 * registered with the shared OmletBitmapTracker for disposal. GetView binds the texts and button
 * handlers at once, then starts LoadThumbnail without awaiting it. LoadThumbnail fetches the icon
 * bitmap asynchronously and shows it only if the holder still carries the same Id. A holder owns
 * one CachedBitmap reference at a time, and any bitmap that is replaced or discarded has its
 * reference released.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Android;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;

using Core;

namespace App.Droid
{
    // Adapter for the listing in landing activity
    internal class AllGamesListItemAdapter : ViewModelListAdapter<ElvoraAppItem>
    {
        /// <summary>
        /// Handed to each newly created holder in Initialize, which keeps its own copy.
        /// </summary>
        private ElvoraAppItemFactory _Factory;
        /// <summary>
        /// Set once in the constructor and shared by all rows; it receives every inflated row, its
        /// holder and the holder's widgets for disposal.
        /// </summary>
        private readonly OmletBitmapTracker _Tracker;

        /// <summary>
        /// Passed to each new holder, which keeps only a weak reference to it; the Play handler
        /// uses it to start a highscore session.
        /// </summary>
        private ViewModelFragment _ViewModelFragment;

        /// <summary>
        /// The items go to the base adapter, and GetView reads them by position through Items.
        /// </summary>
        public AllGamesListItemAdapter (ViewModelList<ElvoraAppItem> items, ElvoraAppItemFactory factory, OmletBitmapTracker tracker, ViewModelFragment viewModelFragment)
            : base(items)
        {
            this._Factory = factory;
            this._Tracker = tracker;
            this._ViewModelFragment = viewModelFragment;
        }

        /// <summary>
        /// Builds or recycles a row for the given position. In both cases the holder is reset and
        /// rebound before the row is returned, so a recycled row never keeps the previous item's
        /// icon, handlers or texts.
        /// </summary>
        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            // local variables
            View view = convertView;
            // The holder always comes from view.Tag on reuse, so every row this adapter inflates
            // must store its holder there.
            ViewHolder holder;
            ElvoraAppItem app = this.Items[position];

            // A null convertView means no recycled row is available, so a holder is created once
            // per inflated row and stored in view.Tag for later reuse.
            if (view == null)
            {
                // inflate a game item template view if we does not have one from previous workspace to replace
                view = ((Activity) parent.Context).LayoutInflater.Inflate(Resource.Layout.GameListItem, null);

                // create a new view holder and initialize it
                holder = new ViewHolder((Activity)parent.Context, this._ViewModelFragment);
                // Initialize must run before RegisterDispose below, because RegisterDispose hands
                // over the widget properties that Initialize looks up; before that they are still
                // null.
                holder.Initialize (view, this._Factory);
                view.Tag = holder;

                // instruct the tracker to take care of the view holder and holder view's disposal
                _Tracker.RegisterDispose(view);
                _Tracker.RegisterDispose(holder);
                holder.RegisterDispose (_Tracker); 
            }
            else
            {
                // if the view was previously allocated, extract the holder from it
                holder = (ViewHolder) view.Tag;

                // Cleanup from previous binding
                holder.Icon.SetImageBitmap(null);

                // The ImageView is cleared first, so the bitmap whose reference is released here
                // is no longer on screen.
                if (holder.CachedBitmap != null)
                {
                    holder.CachedBitmap.ReleaseReference();
                    holder.CachedBitmap = null;
                }

                holder.CancellationTokenSource = new CancellationTokenSource();
            }

            holder.Key = "missing";
            // Each binding gets a fresh token source, and its token is passed to the bitmap loader
            // in LoadThumbnail.
            holder.CancellationTokenSource = new CancellationTokenSource();

            // request the holder to bind the app item
            holder.Bind(app, position);

            // Fire off the thumbnail loader
            this.LoadThumbnail(view, app, holder);

            // The row is returned while LoadThumbnail may still be awaiting its bitmap, so GetView
            // never blocks on image loading.
            return view;
        }

        /// <summary>
        /// Captures holder.Id before loading and compares it again after each await with the Id of
        /// the holder in view.Tag. If the row has been rebound in the meantime (for example Id 3
        /// was captured but the row now shows position 17), the fetched bitmap's reference is
        /// released and the bitmap is dropped instead of shown.
        /// </summary>
        private async Task LoadThumbnail(View view, ElvoraAppItem app, ViewHolder holder)
        {
            long itemId = holder.Id;
            ViewHolder viewHolder = (ViewHolder) view.Tag;

            if (itemId != viewHolder.Id)
                return;

            // Width is 0 while the ImageView has not been laid out yet, which happens when rows
            // are first bound.
            int prefIconWidth = holder.Icon.Width;

            // Falls back to a 120 dip width converted to pixels, so the loader always receives a
            // non-zero target size.
            if (prefIconWidth == 0)
                prefIconWidth = PlatformUtils.ConvertDipToPix(120);

            try
            {
                // Bundled apps load their icon as an asset named by IconBlobLinkString. All other
                // apps hash the link and load the icon through the sticker loader below.
                if (app.IsBundled)
                {
                    OmletBitmapLoader.CachedBitmap cachedBitmap = await OmletBitmapLoader.GetAppIconAssetBitmapAsync(view.Context, app.IconBlobLinkString, prefIconWidth, holder.CancellationTokenSource.Token);

                    // The row was rebound while the asset loaded, so this bitmap belongs to an
                    // item no longer shown.
                    if (itemId != ((ViewHolder) view.Tag).Id)
                    {
                        cachedBitmap.ReleaseReference();
                        return;
                    }

                    // The new bitmap is stored and shown before the old reference is released, so
                    // the ImageView never displays a released bitmap.
                    OmletBitmapLoader.CachedBitmap oldBitmap = holder.CachedBitmap;

                    holder.CachedBitmap = cachedBitmap;
                    holder.Icon.SetImageBitmap(cachedBitmap.Bitmap);

                    if (oldBitmap != null)
                    {
                        oldBitmap.ReleaseReference();
                    }

                    // Returning here keeps bundled items out of the hashed-link path below.
                    return;
                }

                string link = app.IconBlobLinkString;
                // With no link, no load is attempted and the Icon keeps its current image; on a
                // recycled row that image was cleared in GetView.
                if (string.IsNullOrEmpty(link))
                    return;

                // The loader is keyed by the hash of the link, not by the link text.
                byte[] hash = GarteviaBlobProcessor.HashForGarteviaUrl(link);
                OmletBitmapLoader.CachedBitmap iconBitmap = await OmletBitmapLoader.GetStickerBitmapAsync(view.Context, hash, prefIconWidth, holder.CancellationTokenSource.Token);

                // Same stale-row check as the bundled branch; the reference is released because
                // nobody else will take ownership of it.
                if (itemId != ((ViewHolder)view.Tag).Id)
                {
                    iconBitmap.ReleaseReference();
                    return;
                }

                // Same order as the bundled branch: swap first, release the previous reference
                // after.
                OmletBitmapLoader.CachedBitmap b = holder.CachedBitmap;

                holder.CachedBitmap = iconBitmap;
                holder.Icon.SetImageBitmap(iconBitmap.Bitmap);

                if (b != null)
                {
                    b.ReleaseReference();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including cancellation through the holder's token, is written to
                // the console and swallowed; because the task is never awaited, nothing else would
                // observe it.
                System.Console.WriteLine("Exception: {0}", ex);
            }
        }

        // holder class for sticker/app items. Used by the allocation the parent list adapter's holder 
        private class ViewHolder : Java.Lang.Object
        {
            // remark about SafeWeakReference and Fragment: http://stackoverflow.com/questions/4125096/can-a-fragment-be-passed-as-an-argument-to-another-fragment
            private readonly SafeWeakReference parentControllerReference;
            /// <summary>
            /// Both references are weak, so a holder, which lives in view.Tag and in the tracker,
            /// does not keep the activity or fragment alive; the properties below return null once
            /// the target is gone.
            /// </summary>
            private readonly SafeWeakReference parentViewModelFragmentReference;
            /// <summary>
            /// Shared by both button handlers. A tap on either button within 1000 ms of the last
            /// accepted tap on either one is ignored; the default value lets the first tap through.
            /// </summary>
            public DateTime LastClick;
            /// <summary>
            /// Kept so Bind can detach the previous handler. Without that, a recycled row would
            /// gather one handler per past binding, and a single tap would act for several items.
            /// </summary>
            public EventHandler PlayHandler;
            public EventHandler ChallengeHandler;
            /// <summary>
            /// Loaded once per holder in the constructor and applied to the buttons and title in
            /// Initialize.
            /// </summary>
            private Typeface _TypeFace;

            /// <summary>
            /// The parent activity must be alive here, because its assets are read at once to load
            /// the typeface.
            /// </summary>
            public ViewHolder(Activity parent, ViewModelFragment parentFragment)
            {
                this.parentControllerReference = new SafeWeakReference(parent);
                // Reads parentController, so it must come after the weak reference is assigned on
                // the line above.
                this._TypeFace = Typeface.CreateFromAsset(this.parentController.Assets, "Shared/Fonts/PoetsenOne.ttf");
                this.parentViewModelFragmentReference = new SafeWeakReference(parentFragment);
            }

            /// <summary>
            /// Returns null if the reference is missing or its target has been collected.
            /// </summary>
            private Activity parentController
            {
                get
                {
                    if (this.parentControllerReference == null || !this.parentControllerReference.IsAlive)
                    {
                        return null;
                    }

                    return this.parentControllerReference.Target as Activity;
                }
            }

            /// <summary>
            /// Same null-on-collected rule as parentController, for the owning fragment.
            /// </summary>
            private ViewModelFragment parentViewModelFragment
            {
                get
                {
                    if (this.parentViewModelFragmentReference == null || !this.parentViewModelFragmentReference.IsAlive)
                    {
                        return null;
                    }

                    return this.parentViewModelFragmentReference.Target as ViewModelFragment;
                }
            }

            // app game ID
            public long Id { get; set; }
            
            // Icons for the game thumbnail.
            public ImageView Icon { get; set; }

            public Button PlayButton { get; set; }

            public Button ChallengeButton { get; set; }

            /// <summary>
            /// The bitmap reference this holder currently owns. Code that replaces it releases the
            /// old reference, and GetView releases it and sets it to null when the row is recycled.
            /// </summary>
            public OmletBitmapLoader.CachedBitmap CachedBitmap { get; set; }

            // Game title.
            public TextView AppTitle { get; set; }

            // Game publisher.
            public TextView AppPublisher { get; set; }

            private ElvoraAppItemFactory _Factory { get; set; }

            /// <summary>
            /// Replaced on every GetView binding; LoadThumbnail reads its token when it starts a
            /// load.
            /// </summary>
            public CancellationTokenSource CancellationTokenSource { get; set; }

            public string Key { get; set; }

            // method: initialize set the elements of the holder from the given view
            public void Initialize(View v, ElvoraAppItemFactory factory)
            {
                // Widgets are looked up once per inflated row, so rebinding only changes texts and
                // handlers.
                this.Icon = v.FindViewById<ImageView>(Resource.Id.game_icon);
                this.AppTitle = v.FindViewById<TextView>(Resource.Id.game_title);
                this.AppPublisher = v.FindViewById<TextView>(Resource.Id.GameDescription);
                this.PlayButton = v.FindViewById<Button>(Resource.Id.play_button);
                this.PlayButton.Typeface = this._TypeFace;
                this.ChallengeButton = v.FindViewById<Button>(Resource.Id.challenge_button);
                this.ChallengeButton.Typeface = this._TypeFace;
                this.AppTitle.Typeface = this._TypeFace;
                this._Factory = factory;
            }

            // method: Releases the elements of the holder and detach event handlers for those elements
            protected override void Dispose (bool disposing)
            {
                // Only drops the managed references; the widgets themselves are handed to the
                // tracker separately in RegisterDispose.
                this.Icon = null;
                this.AppTitle = null;
                this.AppPublisher = null;
                this.PlayButton = null;
                this.ChallengeButton = null;

                this.AppTitle = null;
                
                base.Dispose(disposing);
            }

            // method: register elements for the disposal by the given tracker
            public void RegisterDispose(OmletBitmapTracker tracker)
            {
                // Passes whatever the widget properties hold right now, so Initialize must already
                // have run.
                tracker.RegisterDispose(this.Icon);
                tracker.RegisterDispose(this.AppTitle);
                tracker.RegisterDispose(this.AppPublisher);
                tracker.RegisterDispose(this.PlayButton);
                tracker.RegisterDispose(this.ChallengeButton);
                tracker.RegisterDispose(this.AppTitle);
            }

            // method: Assigns element properties from the given app item
            public void Bind(ElvoraAppItem app, int position)
            {
                // Bind also sets Id to the row position, which LoadThumbnail compares to detect
                // that a row has been rebound.
                this.AppTitle.Text = app.Name;
                this.AppPublisher.Text = app.Description;

                // update view holder Id 
                this.Id = position; 

                // Bind the play button
                {
                    this.PlayButton.Text = GamesListViewModel.LocalizedPlay;

                    // Detaches the handler from this row's previous binding before the new one is
                    // attached.
                    if (this.PlayHandler != null)
                    {
                        this.PlayButton.Click -= this.PlayHandler;
                    }

                    // The lambda captures this binding's app, so taps always act on the item shown
                    // when the handler was attached.
                    this.PlayHandler = (sender, e) =>
                    {
                        DateTime now = DateTime.Now;
                        // Debounce example: taps at 0 s and 0.6 s, and the second is ignored; a
                        // tap at 1.2 s is accepted and becomes the new LastClick.
                        if (now.Subtract(this.LastClick).TotalMilliseconds < 1000)
                        {
                            return;
                        }
                        this.LastClick = now;

                        GA.TrackEvent(GA.Category.GameHighscore, GA.Action.PlayGamesFromList, app.DefaultName, null);

                        string highScoreToken = GamesUtil.TokenForHighScore(app.AppItem.ItemId);

                        // An installed game starts a highscore session through the owning
                        // fragment. Otherwise the download activity opens with the item's ItemId
                        // as the "ItemId" extra.
                        if (DroidGamesUtil.CheckIfGameIsInstalled(app))
                        {
                            DroidGamesUtil.StartHighscore(parentViewModelFragment, app, app.AppItem.Id, highScoreToken);
                        }
                        else
                        {
                            Intent gameDownload =
                                new Intent(this.parentController, typeof(GameDownloadActivity));
                            gameDownload.PutExtra("ItemId", app.AppItem.ItemId);
                            this.parentController.StartActivity(gameDownload);
                            // Replaces the default activity transition with a fade.
                            this.parentController.OverridePendingTransition(Resource.Animation.fade_in,
                                Resource.Animation.fade_out);
                        }
                    };
                    this.PlayButton.Click += this.PlayHandler;
                }

                // Bind the challenge button
                {
                    this.ChallengeButton.Text = GamesListViewModel.LocalizedChallenge;
                    
                    if (this.ChallengeHandler != null)
                    {
                        this.ChallengeButton.Click -= this.ChallengeHandler;
                    }

                    this.ChallengeHandler = (sender, e) =>
                    {
                        DateTime now = DateTime.Now;

                        // Uses the same LastClick as the Play handler, so Play followed by
                        // Challenge within a second ignores the Challenge tap.
                        if (now.Subtract(this.LastClick).TotalMilliseconds < 1000)
                        {
                            return;
                        }

                        this.LastClick = now;

                        // LastClick is already updated, so when there is no network a second tap
                        // within a second is ignored as well.
                        if (!DroidUtil.CheckIfNetworkAvailable(this.parentController))
                        {
                            return;
                        }

                        GA.TrackEvent(GA.Category.GameHighscore, GA.Action.ChallengeSomeone, app.DefaultName, null);

                        // An installed game opens the nearby challenge activity; otherwise it
                        // sends the user to the same download activity the Play handler uses.
                        if (DroidGamesUtil.CheckIfGameIsInstalled(app))
                        {
                            var gameNearby =
                                new Intent(this.parentController, typeof(NearbyGameChallengeActivity));
                            gameNearby.PutExtra("ItemId", app.AppItem.ItemId);
                            this.parentController.StartActivity(gameNearby);
                            this.parentController.OverridePendingTransition(Resource.Animation.fade_in,
                                Resource.Animation.fade_out);
                        }
                        else
                        {
                            Intent gameDownload =
                                new Intent(this.parentController, typeof(GameDownloadActivity));
                            gameDownload.PutExtra("ItemId", app.AppItem.ItemId);
                            this.parentController.StartActivity(gameDownload);
                            this.parentController.OverridePendingTransition(Resource.Animation.fade_in,
                                Resource.Animation.fade_out);
                        }
                    };
                    this.ChallengeButton.Click += this.ChallengeHandler;
                }
            } // end: Bind 

        } // end of nested class: ViewHolder
    }// end: AllGamesListItemAdapter class 
}// end: namespace
