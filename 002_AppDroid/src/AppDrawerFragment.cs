/*
 * Runs the app drawer shown under a feed: a paged grid of pinned apps, the handling of results
 * from activities started from the drawer, and the JiffyGIF screen that turns a picked video into
 * a GIF to send. The fragment reads the pinned list and wraps it in an AppAdapter, which cuts it
 * into pages of grids, each backed by an AppGridAdapter whose AppViewHolder tags map a tapped cell
 * back to its index in the full list. Views, adapters and holders are registered with one
 * OmletBitmapTracker per created view, and that tracker follows the fragment's start, stop and
 * destroy-view calls. JiffyGIF progress survives recreation through the saved-instance bundle and
 * a worker fragment that is found again by tag.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using Android.Provider;
using App.Editor;
using Core;
using Core.App;
using Core.Html;
using Core.Model;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Gartevia;
using Vernacular;
using System.Threading.Tasks;
using Xamarin.Media;
using System.IO;

namespace App.Droid
{
    public class AppDrawerFragment : Fragment, IContextProvider, IElvoraAppItemLaunch
    {
        #region statics and constants
        /// <summary>
        /// Bundle key for dismissDrawerOnResume; OnSaveInstanceState writes it and OnCreate reads
        /// it back, defaulting to true when it is absent.
        /// </summary>
        const string ExtraResumeAction = "ResumeAction";
       
        /// <summary>
        /// Bundle keys for the JiffyGIF state. The encoded-path key is written only when progress
        /// has reached 100, and it is read back only when the restored progress is not -1.
        /// </summary>
        const string KeepJiffyGifOpen = "KeepJiffyGifOpen";
        const string JiffyGifVideo = "JiffyGifVideo";
        const string JiffyGifPreviewPath = "JiffyGifPreviewThumb";
        const string JiffyGifProgress = "JiffyGifProgress";
        const string JiffyGifEncodedPath = "JiffyGifEncodedPath";
        /// <summary>
        /// Request code given to SetTargetFragment, so the worker fragment reports to the current
        /// instance of this fragment. The tag below is how a worker that outlived an earlier
        /// instance is found again.
        /// </summary>
        const int JIFFYGIF_FRAGMENT = 0;
        const string JIFFYGIF_FRAGMENT_TAG = "JiffyGifFragment";
        /// <summary>
        /// File URI of a fixed capture.jpg in the external cache. CameraIntent asks the camera to
        /// write to it, and the camera-capture result reads the photo back from the same URI, so
        /// each capture replaces the previous one.
        /// </summary>
        public static Android.Net.Uri AndroidCameraCaptureUri
        {
            get
            {
                var androidCameraCaptureFile = (new Java.IO.File(Core.PlatformUtils.AppDataDirectoryExternalCache + "/capture.jpg"));
                return Android.Net.Uri.FromFile(androidCameraCaptureFile);
            }
        }
        /// <summary>
        /// Builds a new image-capture intent on each read, with MediaStore.ExtraOutput set to
        /// AndroidCameraCaptureUri so the photo lands in the file that OnActivityResult later
        /// sends.
        /// </summary>
        public static Intent CameraIntent
        {
            get
            {
                var uri = AndroidCameraCaptureUri;
                Intent intent = new Intent(MediaStore.ActionImageCapture);
                intent.PutExtra(MediaStore.ExtraOutput, uri);
                return intent;
            }
        }
        #endregion

        /// <summary>
        /// When true, the next OnResume closes the drawer unless JiffyGIF is active.
        /// OnSaveInstanceState and some activity results set it to false so that one resume keeps
        /// the drawer open, and that resume sets it back to true.
        /// </summary>
        bool dismissDrawerOnResume = true;

        #region Drawer ViewPager
        /// <summary>
        /// Pager adapter that splits the shared app list into pages of NumAppsPerPage items. Each
        /// page is a four-column GridView with its own AppGridAdapter, and taps and long presses on
        /// those grids are resolved here against the full list.
        /// </summary>
        class AppAdapter : PagerAdapter
        {
            AppGridAdapter _GridAdapter;
            List<ElvoraAppItem> _Apps;
            /// <summary>
            /// AppGridAdapter.GetView computes RealPosition with a literal 8, so RealPosition
            /// matches an index in _Apps only while this value is also 8.
            /// </summary>
            public int NumAppsPerPage = 8;
            IElvoraAppItemLaunch _Binding;
            float _SystemFontScale = 1.0f;
            /// <summary>
            /// Pixel height available to the grid. Row spacing, cell size and icon size are all
            /// fractions of this value.
            /// </summary>
            float AppPagerHeight;
            CirclePageIndicator _AppIndicator;
            OmletBitmapTracker _Tracker;

            public AppAdapter(IElvoraAppItemLaunch binding, List<ElvoraAppItem> apps, float pagerHeight, OmletBitmapTracker tracker, CirclePageIndicator indicator)
            {
                _Binding = binding;
                _Apps = apps;
                AppPagerHeight = pagerHeight;
                _AppIndicator = indicator;
                _Tracker = tracker;
            }

            public AppAdapter(IElvoraAppItemLaunch binding, List<ElvoraAppItem> apps, float pagerHeight, OmletBitmapTracker tracker, CirclePageIndicator indicator, float fontScale) : this(binding, apps, pagerHeight, tracker, indicator)
            {
                _SystemFontScale = fontScale;
            }


            /// <summary>
            /// Pages are the GridView objects that InstantiateItem returns, so a reference
            /// comparison is enough to match a view to its page.
            /// </summary>
            public override bool IsViewFromObject(View view, Java.Lang.Object @object)
            {
                return view == @object;
            }

            /// <summary>
            /// Page count, rounded up: 9 apps at 8 per page gives ceil(1.125) = 2 pages and a
            /// visible indicator, while 8 apps, or 0, give one page or none and hide it. Reading
            /// this property also updates the indicator as a side effect.
            /// </summary>
            public override int Count {
                get {
                    int appsPerPage = (int)Math.Ceiling(_Apps.Count / (float)NumAppsPerPage);
                    if (appsPerPage < 2)
                        _AppIndicator.Visibility = ViewStates.Invisible;
                    else
                        _AppIndicator.Visibility = ViewStates.Visible;

                    return appsPerPage;
                }
            }

            /// <summary>
            /// Builds the grid for one page and adds it to the pager. The grid's Id is set to its
            /// page number, which lets DestroyItem and HandleNewlyAddedItem find it later with
            /// FindViewById.
            /// </summary>
            public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
            {
                var awesomeContainer = container.JavaCast<ViewPager>();

                var binderGridView = new GridView(container.Context);
                binderGridView.Id = position;
                binderGridView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
                binderGridView.NumColumns = 4;
                binderGridView.StretchMode = StretchMode.ColumnWidth;
                binderGridView.SetGravity(GravityFlags.Center);
                binderGridView.OverScrollMode = OverScrollMode.Never;
                // Row spacing is 7% of the pager height, rounded down: a height of 300 gives 21
                // px.
                binderGridView.SetVerticalSpacing((int)Math.Floor(AppPagerHeight * .07));
                binderGridView.ItemClick += OnAppPressed;
                binderGridView.ItemLongClick += OnAppLongPressed;
                binderGridView.SetMinimumHeight(0);

                //the ViewPager doesn't deallocate the created child views
                _Tracker.RegisterDispose(binderGridView);


                // The last page may hold fewer items. With 11 apps at 8 per page, page 1 gives
                // 1*8+8 = 16 > 11, so count = 11 - 8 = 3 and the page gets GetRange(8, 3).
                int count;
                if (position * NumAppsPerPage + NumAppsPerPage > _Apps.Count)
                    count = _Apps.Count - position * NumAppsPerPage;
                else
                    count = NumAppsPerPage;

                // Each page's adapter receives only its own slice plus the page number, which it
                // needs to rebuild indices into the full list.
                _GridAdapter = new AppGridAdapter(container.Context, _Apps.GetRange (position * NumAppsPerPage, count), position, AppPagerHeight, _Tracker, _SystemFontScale);

                binderGridView.Adapter = _GridAdapter;
                _Tracker.RegisterDispose(_GridAdapter);
                awesomeContainer.AddView(binderGridView, 0);

                return binderGridView;
            }

            /// <summary>
            /// Looks up the page's grid by the Id that InstantiateItem gave it, rather than using
            /// the passed object. It then removes both click handlers before taking the grid out of
            /// the pager; the tracker disposes the grid later.
            /// </summary>
            public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
            {
                var view = container.FindViewById<GridView>(position);
                view.ItemClick -= OnAppPressed;
                view.ItemLongClick -= OnAppLongPressed;
                container.RemoveView(view);
            }

            /// <summary>
            /// Maps the tapped cell to its index in the full list through the AppViewHolder in the
            /// cell's Tag, then runs that app's OnClick with the fragment as the binding. If the
            /// child or its tag cannot be read, the error is logged and the tap is ignored.
            /// </summary>
            void OnAppPressed(object sender, AdapterView.ItemClickEventArgs e)
            {
                int _realPosition;
                try {
                    var  gr = ((GridView)sender);
                    var ch = gr.GetChildAt (e.Position);
                    var tg = ch.Tag;
                    _realPosition = ((AppViewHolder)tg).RealPosition;
                } catch (Exception except) {
                    Logger.WriteLine ("Error gettng app, view has changed!", except);
                    return;
                }
                _Apps [_realPosition].OnClick (_Binding);
            }

            /// <summary>
            /// A long press offers to unpin the app. The stored AppItem is looked up by ItemId
            /// under the storage lock before any dialog is shown.
            /// </summary>
            void OnAppLongPressed(object sender, AdapterView.ItemLongClickEventArgs e)
            {
                var _realPosition = ((AppViewHolder)((GridView)sender).GetChildAt(e.Position).Tag).RealPosition;
                var app = _Apps[_realPosition];
                var appItem = StorageContextExtensions.Locked<AppItem, Core.AppModel.AppStorageContext>(Core.App.Shared.Storage, (sc) =>
                {
                    return sc.GetObjectByKey<AppItem>(app.AppItem.ItemId);

                });

                // The "More Apps" entry is compared by its localized name; that entry gets no
                // unpin dialog.
                if (app.Name != Catalog.GetString("More Apps", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_102.jpg"))
                {
                    new DispatchAdapter().Invoke(delegate
                    {
                       PlatformTasks.ConfirmationDialog(_Binding.Context, Catalog.GetString("Remove from app drawer?", "Remove this app from the main app page and back into the More App page ; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_104.jpg"), 
                            Catalog.GetString("Are you sure you want to unpin this app?", "Remove this app from the main app page and back into the More App page. ; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_105.jpg"), Catalog.GetString("Cancel"),
                            Catalog.GetString("Unpin", "Remove this app from the main app page and back into the More App page ; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_107.jpg"), false, null).ContinueWith(t =>
                            {
                                // The continuation runs on the captured UI context. Only a true
                                // result unpins the app; cancelling leaves it pinned.
                                if (t.Result == true)
                                {
                                    AppItemUtils.UnpinApp(appItem);
                                }
                            }, TaskScheduler.FromCurrentSynchronizationContext());
                    });
                    
                }
               
            }



            void SwapAppsInList(int indexA, int indexB)
            {
                var a = _Apps[indexA];
                _Apps[indexA] = _Apps[indexB];
                _Apps[indexB] = a;
            }

        }

        /// <summary>
        /// Adapter for one page's slice. GetItem returns null and GetItemId returns 0 for every
        /// position, so click handling depends entirely on the AppViewHolder stored in each cell's
        /// Tag.
        /// </summary>
        class AppGridAdapter : BaseAdapter
        {
            List<ElvoraAppItem> _Apps;
            readonly int _Page;
            OmletBitmapTracker _Tracker;
            float _SystemFontScale = 1.0f;
            float AppPagerHeight;

            public AppGridAdapter(Context c, List<ElvoraAppItem> apps, int page, float pagerHeight, OmletBitmapTracker tracker)
            {
                _Apps = apps;
                _Page = page;
                AppPagerHeight = pagerHeight;
                _Tracker = tracker;
            }

            public AppGridAdapter(Context c, List<ElvoraAppItem> apps, int page, float pagerHeight, OmletBitmapTracker tracker, float fontScale) : this (c, apps, page, pagerHeight, tracker)
            {
                _SystemFontScale = fontScale;
            }

            public override Java.Lang.Object GetItem(int position)
            {
                return null;
            }

            public override long GetItemId(int position)
            {
                return 0;
            }

            /// <summary>
            /// Inflates or reuses a cell, binds the title, and starts loading the icon. Loading is
            /// skipped when a reused cell already shows the same app and its token has not been
            /// cancelled.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                View view = convertView;

                AppViewHolder holder;
                var app = _Apps[position];
                bool skipIconReload = false;
                if (view == null) {  // if it's not recycled, initialize some attributes
                    view = ((Activity)parent.Context).LayoutInflater.Inflate (Resource.Layout.drawer_app_item, parent, false);

                    // calculate the size of the panel to fit 4 across and in pixels
                    int panelSize = (_SystemFontScale > 1) ? (int)Math.Floor (AppPagerHeight * .46) : (int)Math.Floor (AppPagerHeight * .43);
                    // Sizes come from the pager height, with a larger cell and slightly smaller
                    // icon when the system font scale is above 1. At height 300 the default gives
                    // a 129 px square cell, an 87 px wide by 89 px high icon and 2 px of top
                    // padding; a larger font gives 138 px and an 84x84 icon.
                    int iconWidth = (_SystemFontScale > 1) ? (int)Math.Floor (AppPagerHeight * .28) : (int)Math.Floor (AppPagerHeight * .29);
                    int iconSize = (_SystemFontScale > 1) ? (int)Math.Floor (AppPagerHeight * .28) : (int)Math.Floor (AppPagerHeight * .297);
                    int iconMargin = (int)Math.Floor (AppPagerHeight * .007);

                    var icon = (ImageView)view.FindViewById (Resource.Id.icon);
                    _Tracker.RegisterDispose (icon);  //To be reused when a new app is loaded

                    var p = view.LayoutParameters;
                    p.Height = panelSize;
                    p.Width = panelSize;
                    icon.SetPadding (0, iconMargin, 0, 0);

                    var iconParams = (Android.Widget.RelativeLayout.LayoutParams)icon.LayoutParameters;
                    iconParams.Height = iconSize;
                    iconParams.Width = iconWidth;

                    // A new holder gets its own token source, which LoadThumbnail passes to every
                    // icon request for this cell.
                    holder = new AppViewHolder (view);
                    holder.CancellationTokenSource = new System.Threading.CancellationTokenSource ();
                    _Tracker.RegisterDispose (holder); //No one explicitly disposes of the holder
                    //The tracker also handles the garbage collected TokenSource as well
                    holder.RegisterDispose (_Tracker);
                    _Tracker.RegisterDispose (view);  //the grid keeps creating new views as needed
                    view.Tag = holder;

                } else {
                    holder = (AppViewHolder)view.Tag;
                    if (holder.Id != app.AndroidPackageName || 
                        holder.CancellationTokenSource.IsCancellationRequested) {
                        //Due to the animation, the view was recycled before the thumbnail got delivered
                        //Canceling it is the best way to prevent undesired thumb flash
                        holder.CancellationTokenSource.Cancel ();
                        holder.CancellationTokenSource = new System.Threading.CancellationTokenSource ();
                    } else {
                        //The same app can be added are re-added to the drawer multiple times
                        //In that case, it's not necessary to reload the thumbnails
                        skipIconReload = true;
                    }
                }
                // Id and RealPosition are rewritten on every bind. LoadThumbnail compares
                // RealPosition after its asynchronous work to detect that the cell now shows
                // something else.
                holder.Id = app.AndroidPackageName;
                // Example: on page 2, cell 3 gets 2 * 8 + 3 = 19, the index in the full list that
                // OnAppPressed and OnAppLongPressed read.
                holder.RealPosition = _Page * 8 + position;  //Regular positions get re-used on other pages
                holder.LoadData (app);  //the thumbnail might be null at this point

                if (!skipIconReload)
                    LoadThumbnail (view, app, holder);
                return view;
            }

            /// <summary>
            /// Sets the cell's icon in one of three ways: an intent-backed app supplies its
            /// drawable directly, a bundled app loads from assets through the tracker, and any
            /// other app is fetched by ThumbnailHash from the bitmap loader.
            /// </summary>
            async void LoadThumbnail(View view, ElvoraAppItem app, AppViewHolder holder)
            {
                // RealPosition is captured before any asynchronous step, so the callbacks can tell
                // whether the cell was rebound in the meantime.
                int tag = holder.RealPosition;

                var desiredWidth = holder.Icon.LayoutParameters.Width;
                try {
                    if(app is OmletIntentDrawerAppItem)
                    {
                        holder.Icon.SetImageDrawable(((OmletIntentDrawerAppItem)app).DrawableIcon);
                    } else if (app.IsBundled) {
                        // The asset id is the icon link string with its first 22 characters
                        // removed.
                        var id = app.IconBlobLinkString.Substring (22);
                        // The success callback returns false without touching the icon when the
                        // cell now has a different RealPosition. The failure callback clears the
                        // icon so an old image does not remain.
                        _Tracker.GetBitmapFromAsset (id, desiredWidth, default(BlobFilter), holder.CancellationTokenSource.Token, (bitmap, initial) => {
                            // The view might have been recycled
                            if (tag != ((AppViewHolder)view.Tag).RealPosition) {
                                return false;
                            }
                            holder.Icon.SetImageBitmap (bitmap);
                            return true;
                        }, () => {
                            holder.Icon.SetImageBitmap (null);
                        });
                    } else {
                        // Get the thumbnail
                        if (string.IsNullOrEmpty (app.IconBlobLinkString)) {
                            return;
                        }
                        // This wait can end after the cell has been reused, hence the position
                        // check below.
                        OmletBitmapLoader.CachedBitmap cb = await  OmletBitmapLoader.GetAppIconBitmapAsync (view.Context, app.ThumbnailHash, desiredWidth, holder.CancellationTokenSource.Token);

                        // The view might have been recycled
                        if (tag != ((AppViewHolder)view.Tag).RealPosition) {
                            cb.ReleaseReference (); //Inform the loader the image won't be used
                            return;
                        }

                        holder.Icon.SetImageBitmap (cb.Bitmap);
                    }
                }
                catch(Exception e) {
                    // An exception that escapes an async void method is rethrown on the
                    // synchronization context, so every load failure is caught here and written to
                    // the console.
                    Console.WriteLine ("Exception: {0}", e);
                }
            }

            public override int Count {
                get { 
                    return _Apps.Count;
                }
            }
        }

        /// <summary>
        /// Per-cell holder kept in the view's Tag, which is why it derives from Java.Lang.Object.
        /// It carries the view references, the app's package name as Id, the cell's index in the
        /// full list and the token for pending icon loads.
        /// </summary>
        public class AppViewHolder : Java.Lang.Object
        {
            public int RealPosition;
            public ImageView Icon;
            public TextView AppTitle;
            public System.Threading.CancellationTokenSource CancellationTokenSource;
            public string Id;

            public AppViewHolder(View v)
            {
                Icon = v.FindViewById<ImageView>(Resource.Id.icon);
                AppTitle = v.FindViewById<TextView>(Resource.Id.app_title);
            }

            public void LoadData (ElvoraAppItem app)
            {
                AppTitle.Text = app.Name;
            }


            /// <summary>
            /// Clears the view references before the base dispose, so a disposed holder no longer
            /// points at the cell's views.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                Icon = null;
                AppTitle = null;

                base.Dispose(disposing);
            }

            /// <summary>
            /// Hands the holder's icon and title views to the tracker, so they are disposed along
            /// with the fragment's other registered views.
            /// </summary>
            public void RegisterDispose(OmletBitmapTracker tracker)
            {
                tracker.RegisterDispose(Icon);
                tracker.RegisterDispose(AppTitle);
            }
        }

        /// <summary>
        /// ViewPager that raises OnLoaded after each draw while it is shown. HandleNewlyAddedItem
        /// uses this to wait until the target page is actually on screen.
        /// </summary>
        public class AppViewPager : ViewPager
        {
            public AppViewPager (Context context, Android.Util.IAttributeSet attrs) : base (context, attrs)
            {
            }

            public event EventHandler OnLoaded;

            protected override void OnDraw (Canvas canvas)
            {
                base.OnDraw (canvas);

                // This fires on every redraw, not just once, so subscribers have to unsubscribe
                // themselves.
                if (IsShown)
                    if (OnLoaded != null)
                        OnLoaded (this, EventArgs.Empty);
            }
        }

        AppViewPager _AppViewPager;
        CirclePageIndicator _AppPagerIndicator;

        #endregion
        FragmentManager _FragmentManager;

        #region IContextProvider
        /// <summary>
        /// The adapter and _Apps are replaced together by ReloadAppDrawer, and the adapter holds
        /// the same list instance, so indices from either one agree.
        /// </summary>
        AppAdapter _AppAdapter;
        List<ElvoraAppItem> _Apps;
        Core.Model.Feed _Feed;
        public const int _PredecessorTablet = 1;
        /// <summary>
        /// Read from the fragment arguments under "PredecessorType" in OnCreate.
        /// </summary>
        public int _Predecessor;
        /// <summary>
        /// Created lazily in OnCreateView and used to list every drawer app when an app-pick result
        /// comes back.
        /// </summary>
        ElvoraDroidAppItemFactory _Factory;
        float _AppPagerHeight;
        /// <summary>
        /// A new tracker is created for each view in OnCreateView and released in OnDestroyView.
        /// Anything registered with it lives only as long as the current view.
        /// </summary>
        OmletBitmapTracker _Tracker;
        #endregion

        #region jiffy gif
        /// <summary>
        /// Backs ValidJiffyGifState. SetValidJiffyGif changes it and also mirrors the value to the
        /// feed fragment.
        /// </summary>
        bool _JiffyGifOpened;
        /// <summary>
        /// Result intent from the JiffyGIF video pick. It is set to null once the worker fragment
        /// has been started, so a non-null value on resume means encoding still has to begin.
        /// </summary>
        Intent jifVideo;
        View JiffyGifView;
        PureGifImageView previewImage;
        Button sendButton;
        TextView progressText;
        View encodingOverlay;
        /// <summary>
        /// Path of the finished GIF. It is set when encoding completes, saved only at 100%
        /// progress, and cleared by DeleteTempFiles.
        /// </summary>
        string _DestinationGifPath;
        int _CurrentProgress = -1; // only update after encoding is finished.
        #endregion


        /// <summary>
        /// Set by the app-pick result and used once in OnResume to rebuild the drawer.
        /// </summary>
        private bool _TryReload;

        #region Fragment
        public AppDrawerFragment ()
        {
        }

        /// <summary>
        /// Restores the drawer and JiffyGIF flags from saved state, points any surviving worker at
        /// this instance, and loads the feed named in the arguments. Without saved state, the
        /// drawer is set to close on the next resume.
        /// </summary>
        public override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);

            if (savedInstanceState != null) {
                dismissDrawerOnResume = savedInstanceState.GetBoolean (ExtraResumeAction, true);

                // The open flag must be restored first, because ValidJiffyGifState only reads that
                // flag and decides whether the other JiffyGIF values are restored.
                SetValidJiffyGif (savedInstanceState.GetBoolean (KeepJiffyGifOpen, false));
                if (ValidJiffyGifState()) {
                    jifVideo = (Intent)savedInstanceState.GetParcelable(JiffyGifVideo);
                    _CurrentThumbPath = savedInstanceState.GetString (JiffyGifPreviewPath, null);
                    _CurrentProgress = savedInstanceState.GetInt (JiffyGifProgress, -1);
                    // The encoded path is read only when some progress was saved;
                    // OnSaveInstanceState writes it only at 100.
                    if (_CurrentProgress != -1)
                        _DestinationGifPath = savedInstanceState.GetString (JiffyGifEncodedPath, null);
                }
            } else {
                dismissDrawerOnResume = true;
            }



            // A worker that survived recreation still targets the old fragment instance.
            // Retargeting it here sends its progress and completion calls to this one.
            _FragmentManager = FragmentManager;
            // Find or create the work fragment which contains the AsyncTask
            //Jiffy fragment will output to this class based on results
            JiffyGifWorkFragment fragment = (JiffyGifWorkFragment) _FragmentManager.FindFragmentByTag (JIFFYGIF_FRAGMENT_TAG);
            if (fragment != null)
            {
                fragment.SetTargetFragment(this, JIFFYGIF_FRAGMENT);
            }


            // The arguments must supply "feedId" and "PredecessorType"; the feed is then read by
            // id while the shared storage is locked.
            long feedId = Arguments.GetLong ("feedId");
            _Predecessor = Arguments.GetInt ("PredecessorType");


            _Feed = StorageContextExtensions.Locked<Core.Model.Feed, Core.AppModel.AppStorageContext>(Core.App.Shared.Storage, (sc) =>
                {
                    return sc.GetObjectById<Core.Model.Feed> (feedId);
                });

            int height = Activity.Resources.GetDimensionPixelSize (Resource.Dimension.application_drawer_height);
            int padding = Activity.Resources.GetDimensionPixelSize (Resource.Dimension.application_drawer_padding);
            int gridspacingheight = Activity.Resources.GetDimensionPixelSize (Resource.Dimension.application_drawer_grid_spacing);
            // Usable grid height is the drawer height minus grid spacing and the padding on both
            // sides. For example, 400 - 20 - 2 * 40 = 300 px.
            _AppPagerHeight = height - gridspacingheight - 2 * padding;

            var factory = new ElvoraDroidAppItemFactory ();
            var _AppItems = factory.ListPinnedApps ();
        }

        public override  View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A fresh tracker for every created view, so views from an earlier view creation are
            // never mixed with the current ones.
            _Tracker = new OmletBitmapTracker ();
            // Inflate the view
            var appView = inflater.Inflate (Resource.Layout.drawer_fragment, container, false);
            _Tracker.RegisterDispose (appView);
            _AppViewPager = appView.FindViewById<AppViewPager>(Resource.Id.appPager);
            //This ads a strong reference to the object and the Fragment won't take care of it.
            _Tracker.RegisterDispose (_AppViewPager);
            _AppPagerIndicator = appView.FindViewById<CirclePageIndicator>(Resource.Id.indicator);
            _Tracker.RegisterDispose (_AppPagerIndicator);

            if (_Factory == null)
                _Factory = new ElvoraDroidAppItemFactory ();
            // This subscription is removed in OnDestroyView, so each view creation pairs with
            // exactly one handler.
            // It comes before the list is read, so apps stored meanwhile off this thread (the
            // bundled ones, on first use) reload it.
            AppPipelineProvider.Instance.EventCoordinator.AppItemUpdated += AppPinStateChanged;
            ReloadAppDrawer ();

            // The indicator is tied to the pager here and styled with dark-gray filled dots on
            // white pages with no outline.
            _AppPagerIndicator.SetViewPager (_AppViewPager);
            _AppPagerIndicator.FillColor = Android.Graphics.Color.DarkGray;
            _AppPagerIndicator.StrokeWidth = 0;
            _AppPagerIndicator.PageColor = Android.Graphics.Color.White;

            _FragmentManager = FragmentManager;
            // Find or create the work fragment which contains the AsyncTask
            //Jiffy fragment will output to this class based on results
            JiffyGifWorkFragment fragment = (JiffyGifWorkFragment) _FragmentManager.FindFragmentByTag (JIFFYGIF_FRAGMENT_TAG);
            if (fragment != null)
            {
                fragment.SetTargetFragment(this, JIFFYGIF_FRAGMENT);
            }

            // Repeats the restoration from OnCreate, so the JiffyGIF fields hold the saved values
            // by the time the view exists.
            if (savedInstanceState != null) {
                SetValidJiffyGif (savedInstanceState.GetBoolean (KeepJiffyGifOpen, false));
                if (ValidJiffyGifState()) {
                    jifVideo = (Intent)savedInstanceState.GetParcelable(JiffyGifVideo);
                    _CurrentThumbPath = savedInstanceState.GetString (JiffyGifPreviewPath, null);
                    _CurrentProgress = savedInstanceState.GetInt (JiffyGifProgress, -1);
                    if (_CurrentProgress != -1)
                        _DestinationGifPath = savedInstanceState.GetString (JiffyGifEncodedPath, null);
                }
            }

            return appView;
        }

        /// <summary>
        /// The newly-added tutorial runs here because it needs the pager and adapter that
        /// OnCreateView creates.
        /// </summary>
        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            HandleNewlyAddedItem();
        }
            
        /// <summary>
        /// Undoes OnCreateView in order: first the pin-change handler is removed, then the adapter
        /// is detached so the pager drops its pages, and last the tracker disposes everything
        /// registered for this view.
        /// </summary>
        public override void OnDestroyView ()
        {
            AppPipelineProvider.Instance.EventCoordinator.AppItemUpdated -= AppPinStateChanged;

            _AppViewPager.Adapter = null;

            _Tracker.OnDestroyView ();

            base.OnDestroyView ();
        }

        /// <summary>
        /// The tracker follows the fragment's stop and start calls; OnStart below forwards the
        /// matching call.
        /// </summary>
        public override void OnStop ()
        {
            _Tracker.OnStop ();
            base.OnStop ();
        }

        // Called when fragment being destroyed to save instance state for configuration changes
        public override void OnSaveInstanceState (Bundle outState)
        {
            base.OnSaveInstanceState (outState);

            // Saving state means the fragment is about to be recreated. The flag is stored as
            // false, so the recreated fragment's first OnResume keeps the drawer open instead of
            // closing it.
            dismissDrawerOnResume = false;
            outState.PutBoolean (ExtraResumeAction, dismissDrawerOnResume);

            // JiffyGIF values are saved only while its screen is open. The encoded path is added
            // only at 100%, which matches how OnCreate reads it back.
            if (ValidJiffyGifState ()) {
                outState.PutBoolean (KeepJiffyGifOpen, _JiffyGifOpened);
                outState.PutParcelable (JiffyGifVideo, jifVideo);
                outState.PutString (JiffyGifPreviewPath, _CurrentThumbPath);
                outState.PutInt (JiffyGifProgress, _CurrentProgress);
                if (_CurrentProgress == 100)
                    outState.PutString (JiffyGifEncodedPath, _DestinationGifPath);

            }
        }

        public override void OnStart ()
        {
            base.OnStart ();
            _Tracker.OnStart ();
        }
        #endregion
        #region App Drawer

        // This is called programatically, via OnBackPressed
        //  by fragment remove/add calls, and call-backs from drawer apps
        public void DismissAppDrawer ()
        {
           // The owning activity's feed fragment controls the drawer. GetFeedFragment throws when
           // the activity does not implement IFeedFragmentOwner.
           GetFeedFragment().DismissAppDrawer ();
        }
            
        public void SetDrawerState (FeedFragment.DrawerState state, string title, bool animate) 
        {
            GetFeedFragment().SetDrawerState (state, title, animate);
        }

        /// <summary>
        /// Rebuilds the drawer on the dispatcher: the pinned list is read again, a new adapter is
        /// built with the current font scale, and the pager gets it.
        /// </summary>
        public void ReloadAppDrawer ()
        {
            new DispatchAdapter ().Invoke (delegate {
                _Apps = new ElvoraDroidAppItemFactory ().ListPinnedApps ();
                float fontScale = this.Resources.Configuration.FontScale;
                _AppAdapter = new AppAdapter (this, _Apps, _AppPagerHeight, _Tracker, _AppPagerIndicator, fontScale);

                // The replaced adapter stays registered with the tracker until the view is
                // destroyed.
                _Tracker.RegisterDispose (_AppAdapter);
                // Setting the adapter makes the pager read Count, which also updates the
                // indicator's visibility.
                _AppViewPager.Adapter = _AppAdapter;
            });
        }

        void AppPinStateChanged(object sender, EventArgs e)
        {
            // Pinned status changed, we need to refresh our app drawer
            ReloadAppDrawer ();
        }
        #endregion

        public Core.Model.Feed Feed
        {
            get
            {
                return _Feed;
            }
        }

        /// <summary>
        /// The fragment is its own context provider; drawer apps receive it through this property
        /// and through OnClick.
        /// </summary>
        public IContextProvider Context {
            get {
                return this;
            }
        }

        /// <summary>
        /// Handles results of activities started from the drawer, chosen by request code; codes not
        /// listed are ignored.
        /// </summary>
        public override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            switch(requestCode)
            {
                case All.CONTENT_REQUEST_CODE:
                {
                    if(resultCode == Result.Ok)
                    {
                        try
                        {
                            // A send that throws here shows a toast to the user and is logged
                            // instead of being passed on.
                            SendContentActivity.SendContentFromIntent(this.Activity, data, Feed.Id, null);
                        }
                        catch(Exception e)
                        {
                            PlatformTasks.Toast(this, Catalog.GetString("Failed to deliver your message to the group."), false);
                            Logger.WriteLine("Failed to deliver content to feed {0}", e);
                        }
                    }
                    break;
                }
                // Records the feed activity, wraps the fixed capture URI in an ACTION_SEND intent,
                // and sends it through the same path as other content. Playground feeds are also
                // tracked in analytics.
                case All.CAMERA_CAPTURE_REQUEST_CODE:
                    if (resultCode == Result.Ok) {
                        AppPipelineProvider.Instance.EventCoordinator.FeedActivity.ShareFeedActivity (String.Empty, _Feed.Identifier, 15);
                        Android.Net.Uri contentUri = AndroidCameraCaptureUri;

                        Intent intent = new Intent(Intent.ActionSend, contentUri);
                        SendContentActivity.SendContentFromIntent(this.Activity, intent, _Feed.Id, null);

                        if (FeedUtils.IsPlaygroundFeed (_Feed.Identifier))
                        {
                            GA.TrackEvent (GA.Category.Playground, GA.Action.CameraPressed, null);
                        }
                    }
                    break;
                case All.PHOTO_MULTIPICKER_REQUEST_CODE:
                {
                    if (resultCode == Result.Ok)
                    {
                        // Each path in the picker's "multi-select-picker" list becomes a URI, in
                        // order, and all of them are sent together; failures of the send task are
                        // ignored.
                        IList<String> paths = data.GetStringArrayListExtra("multi-select-picker");
                        var uris = new System.Uri[paths.Count];
                        var index = 0;
                        foreach (var path in paths)
                        {
                            uris[index++] = new System.Uri(path);
                        }
                        Sendable.SendPicturesToFeed(Feed.Id, null, uris).IgnoreExceptions();
                    }

                    break;
                }
                case All.STICKER_CAMERA_CAPTURE_REQUEST_CODE:
                    if (resultCode != Result.Ok)
                        return;

                    // The media file is resolved asynchronously. Cancelled or faulted tasks are
                    // dropped, and otherwise the sticker editor is started on the UI context.
                    data.GetMediaFileExtraAsync (Activity).ContinueWith (t => {
                        if (t.IsCanceled || t.IsFaulted)
                            return;

                        MakeStickerActivity.StartLocalPicEditorActivity(Context, t.Result.Path, All.STICKER_MAKE_CODE);
                    }, TaskScheduler.FromCurrentSynchronizationContext ()).IgnoreExceptions ();
                    break;
                case All.STICKER_MAKE_CODE:
                    break;
                case All.SEND_CAMERA_CAPTURE_REQUEST_CODE:
                    if (resultCode != Result.Ok)
                        return;

                    // These continuations run only on success, through OnlyOnRanToCompletion, and
                    // are given no UI scheduler.
                    data.GetMediaFileExtraAsync (Activity).ContinueWith(t => {
                        if (t.IsCanceled || t.IsFaulted)
                            return;

                        PhotoPickerAppItem.SendPicture (Context, t.Result, Feed.Id);
                    }, TaskContinuationOptions.OnlyOnRanToCompletion).IgnoreExceptions ();
                    break;
                    
                case All.WEB_CAPTURE_REQUEST_CODE:
                    if (resultCode != Result.Ok)
                        return;
                    data.GetMediaFileExtraAsync (Activity).ContinueWith (t => {
                        if (t.IsCanceled || t.IsFaulted)
                            return;
                        PhotoPickerAppItem.SendWebPicture (this, t.Result, Feed.Id);    
                    }, TaskContinuationOptions.OnlyOnRanToCompletion).IgnoreExceptions ();
                    break;
                    
                case All.STICKER_GALLERY_REQUEST_CODE:
                    if (resultCode != Result.Ok)
                        return;

                    data.GetMediaFileExtraAsync (Activity).ContinueWith(t => {
                        if (t.IsCanceled || t.IsFaulted)
                            return;

                        EditorHubActivity.StartLocalPicEditorActivity (Context, t.Result.Path, Feed.Id, 9); 
                    }, TaskScheduler.FromCurrentSynchronizationContext ()).IgnoreExceptions ();
                    break;
                // The intent is stored whatever the resultCode is. A non-null intent switches the
                // drawer to the JiffyGIF app state and marks it open, and OnResume then builds the
                // encoding screen.
                case All.JIFFYGIF_VIDEO_REQUEST_CODE:
                    jifVideo = data;
                    if (jifVideo != null) { 
                        // jiffygif retrieved a file: encode the gif
                        SetDrawerState(FeedFragment.DrawerState.App, Catalog.GetString("JiffyGIF", "Name of an app that makes GIFs from Videos"), false);
                        SetValidJiffyGif (true);
                    }
                    break;
                case All.INVITE_CONTACT_REQUEST_CODE:
                    if (resultCode == Result.Ok)
                    {
                        try
                        {
                            // The new contact is looked up by its identity key, and the toast
                            // appears only if it is found. Any exception in this block is
                            // swallowed.
                            string identString = data.GetStringExtra("Identity");
                            var ident = StorageContextExtensions.Locked<Core.Model.Identity, Core.AppModel.AppStorageContext>(Core.App.Shared.Storage, (sc) =>
                                {
                                    return sc.GetObjectByKey<Core.Model.Identity>(identString);
                                });
                            if (ident != null)
                            {
                                PlatformTasks.Toast(this, Catalog.Format (Catalog.GetString ("Added {0} as a contact."), ident.Name));
                            }
                        }
                        catch
                        {
                        }
                    }
                    break;
                case All.OMLET_APP_RESULT_PICK:
                    if (resultCode == Result.Ok) {
                        // The extra holds an LDItemId serialized to bytes. If the picked app is
                        // JiffyGIF, the drawer stays open on resume so its screen can appear.
                        byte[] appKey = data.GetByteArrayExtra ("AppKeyForClick");
                        if (appKey != null) {
                            LDItemId appId = JsonUtils.DeserializeObject<LDItemId> (appKey);
                            if (appId.GivenId == "omlet.jiffygif")
                            {
                                dismissDrawerOnResume = false;
                            }

                            // Hop runs this later on the dispatcher. It does nothing unless the
                            // fragment is resumed, and it finds the app by comparing the raw
                            // ItemId bytes with appKey across all drawer apps, not only pinned
                            // ones.
                            new DispatchAdapter().Hop(delegate {
                                // No need to do anything if the activity is not resumed
                                if (!IsResumed)
                                    return;

                                var apps = _Factory.ListAllDrawerApps ();

                                ElvoraAppItem app = apps.Find (delegate(ElvoraAppItem x) {
                                    return x.AppItem.ItemId.SequenceEqual(appKey);
                                }); 

                                app.OnClick (this);


                                GA.TrackEvent (GA.Category.AppDrawer, GA.Action.AppClicked, app.GetType().Name);
                            });
                        } else {
                            // A successful result without the key is treated as a launch error and
                            // throws.
                            throw new NullReferenceException ("AppKeyForClick for result code: OmletAppItemFactory.RequestMoreApps is null!  Intent extra AppKeyForClick needs to be passed as a byte[] representation of a LDItemId to properly launch drawer apps");
                        }
                    } else {
                        // A cancelled pick keeps the drawer open on the next resume.
                        dismissDrawerOnResume = false;
                    }
                    // In either outcome OnResume rebuilds the drawer, because picking may have
                    // changed what is pinned.
                    _TryReload = true;
                    break;
            }
        }

        public override void OnResume ()
        {
            base.OnResume ();

            // If resuming after an app has been newly pinned, reload app items
            // We want to handle this in OnResume instead of ReloadAppDrawer to avoid a race condition-ish issue where reading from the database happens on a concurrent thread, which means we're unable to read in the appropriate data if pinned/unpinned actions have not yet completed.
            if (_TryReload) {
                ReloadAppDrawer ();
                _TryReload = false;
            }

            // A fresh video or a restored open state rebuilds the JiffyGIF screen from scratch on
            // each resume, using the progress, thumbnail path and encoded path kept in the fields.
            if (jifVideo != null || ValidJiffyGifState()) {

                JiffyGifView = Activity.LayoutInflater.Inflate(Resource.Layout.JiffyGifLayout, null);
                if (jifVideo != null)
                {
                    _Tracker.RegisterDispose(jifVideo);
                }
                previewImage = JiffyGifView.FindViewById<PureGifImageView>(Resource.Id.previewImage);
                _Tracker.RegisterDispose(previewImage);
                sendButton = JiffyGifView.FindViewById<Button>(Resource.Id.send_button);
                _Tracker.RegisterDispose(sendButton);
                progressText = JiffyGifView.FindViewById<TextView>(Resource.Id.progressText);
                _Tracker.RegisterDispose(progressText);
                encodingOverlay = JiffyGifView.FindViewById<View>(Resource.Id.encodingOverlay);
                _Tracker.RegisterDispose(encodingOverlay);


                // Until encoding finishes, the button is disabled, grey and reads CREATING while
                // the overlay dims the preview. JiffyGifEncodingComplete reverses each of these.
                sendButton.Text = Vernacular.Catalog.GetString("CREATING", "Text that displays while creating a GIF from Video");
                sendButton.Enabled = false;
                int opacity = 200;
                encodingOverlay.SetBackgroundColor(new Color(opacity*0x10000000));
                sendButton.SetBackgroundColor(new Color(192, 192, 192));
                // set image from _CurrentThumbPath
                if (_CurrentThumbPath != null)
                {
                    ReloadPreviewFromImagePath(_CurrentThumbPath);
                }
                // set progress bar from _CurrentProgress
                UpdateProgressBar(_CurrentProgress);

                // put layout into the frame.
                GetFeedFragment().PresentViewInDrawer(JiffyGifView, 1);

                // bind the thumbnail display
                sendButton.Click += OnJiffySendClicked;

                //check for work fragment
                //means that we're already encoding something,
                //don't need to re-encode,
                //just display and finish
                if (_CurrentProgress == 100)
                {
                    JiffyGifEncodingComplete(_DestinationGifPath);
                }
                else
                {
                    // At less than 100%, a worker is started only if none exists and a video is
                    // waiting, so a running encode is not started twice.
                    JiffyGifWorkFragment fragment = (JiffyGifWorkFragment) _FragmentManager.FindFragmentByTag (JIFFYGIF_FRAGMENT_TAG);

                    if (fragment == null && jifVideo != null) {
                        // Once the video path is known, the worker is created on the UI context
                        // with the path in its arguments and targeted at this fragment. jifVideo
                        // is then set to null so later resumes do not launch it again.
                        jifVideo.GetMediaFileExtraAsync (Activity).ContinueWith (t => {
                            if (t.IsCanceled || t.IsFaulted)
                                return;



                            string path = t.Result.Path;

                            Bundle arguments = new Bundle ();
                            arguments.PutString ("JiffyGif_VideoPath", path);

                            // Work fragment that will let jiff run on its own thread
                            fragment = new JiffyGifWorkFragment ();
                            fragment.Arguments = arguments;
                            fragment.SetTargetFragment (this, JIFFYGIF_FRAGMENT);
                            _FragmentManager.BeginTransaction().Add(fragment, JIFFYGIF_FRAGMENT_TAG).Commit();

                            // 	we're done with jifVideo, null is to see if we need to launch again or not
                            jifVideo = null;
                        }, TaskScheduler.FromCurrentSynchronizationContext ());
                    }
                }
            } else if (dismissDrawerOnResume) {
                // Without JiffyGIF, the drawer closes unless the flag was cleared. In that case
                // the flag is set again, so only one resume is skipped.
                DismissAppDrawer();
            } else {
                dismissDrawerOnResume = true;
            }
        }
            
        #region jiffygif

        /// <summary>
        /// Sends the finished GIF and closes the drawer without waiting for the upload. When the
        /// send task ends, any error is logged, the temporary files are deleted and the progress
        /// text is cleared.
        /// </summary>
        void OnJiffySendClicked (object s, EventArgs e)
        {
            sendButton.Enabled = false;
            // The handler is removed as well as the button being disabled, so a second tap cannot
            // start a second send.
            sendButton.Click -= OnJiffySendClicked;//don't encode it at the same time twice
            var fileStream = new FileStream(_DestinationGifPath, FileMode.Open, FileAccess.Read);
            var sendableGif = Sendable<IAnimatedGifObj>.CreateAnimatedGif(fileStream, false);
            sendableGif.SendToFeedAsync(_Feed.Id).ContinueWith(t =>
            {
                if (t.Exception != null)
                {
                    Logger.WriteLine("Jiffy failed to send: {0}", t.Exception);
                }
                DeleteTempFiles();
                progressText.Text = String.Empty;
                
            }).IgnoreExceptions();

            GA.TrackEvent (GA.Category.Sticker, GA.Action.SendJiffyGif);
            // Progress and the open flag are reset, so the next resume neither restores this GIF
            // nor shows the JiffyGIF screen.
            _CurrentProgress = -1;
            SetValidJiffyGif (false);
            DismissAppDrawer ();
        }

        /// <summary>
        /// Deletes every file in the directory that holds PlatformUtils temporary files, which
        /// includes the thumbnail that UpdatePreviewFromImageReference writes, then clears the
        /// encoded path.
        /// </summary>
        void DeleteTempFiles()
        {
            DeleteFilesInDirectory(System.IO.Path.GetDirectoryName(PlatformUtils.TempFilePath("dat")));

            _DestinationGifPath = null;
        }

        void DeleteFilesInDirectory(string directoryPath)
        {
            var files = Directory.GetFiles (directoryPath);
            foreach (var filename in files)
                System.IO.File.Delete (filename);
        }
        #endregion
        #region App Binding

        /// <summary>
        /// Returns the last app in _Apps whose ItemId matches on Creator, GivenId and ItemType. It
        /// returns null when the list is not loaded yet or nothing matches.
        /// </summary>
        ElvoraAppItem ItemWithId (LDItemId itemId)
        {
            if (_Apps == null) {
                return null;
            }
            for (int i = _Apps.Count - 1; i >= 0; i--) {
                ElvoraAppItem item = _Apps [i];
                if (item.ItemId.Creator == itemId.Creator && item.ItemId.GivenId == itemId.GivenId && item.ItemId.ItemType == itemId.ItemType) {
                    return item;
                }
            }

            return null;
        }

        /// <summary>
        /// Same matching rule as ItemWithId, but it returns the index, or -1 when the list is not
        /// loaded or nothing matches.
        /// </summary>
        int IndexForItem (LDItemId searchedItem)
        {
            if (_Apps == null)
                return -1;
            for (int i = _Apps.Count - 1; i >= 0; i--) {
                var item = _Apps [i];
                var itemId = item.ItemId;
                if (itemId.Creator == searchedItem.Creator &&
                    itemId.GivenId == searchedItem.GivenId && itemId.ItemType == searchedItem.ItemType)
                    return i;
            }

            return -1;
        }

        /// <summary>
        /// When the arguments name a newly pinned app, scrolls to its page and shows a one-time
        /// tutorial above its cell.
        /// </summary>
        void HandleNewlyAddedItem()
        {
            var appJson = Arguments.GetString("NewlyAddedItemId");
            if (appJson == null || appJson.Length == 0)
            {
                return;
            }
            var message = Arguments.GetString ("NewlyAddedItemMessage");
            var appId = JsonUtils.DeserializeObject<LDItemId> (appJson);
            var itemIndex = IndexForItem(appId);

            if (itemIndex != -1)
            {
                // Page and cell follow from the index: index 11 with 8 per page lands on page 11 /
                // 8 = 1, cell 11 % 8 = 3.
                int page = itemIndex / _AppAdapter.NumAppsPerPage;
                _AppViewPager.SetCurrentItem(page, true);

                EventHandler handler = null;
                // Waits for a draw in which the pager is visible on the target page, then
                // unsubscribes so the dialog is attempted only once. The page's grid is found
                // through the Id that InstantiateItem set.
                handler = (sender, e) =>  {
                    if (_AppViewPager.Visibility == ViewStates.Visible && _AppViewPager.CurrentItem == page)
                    {
                        _AppViewPager.OnLoaded -= handler;
                        var appGrid = _AppViewPager.FindViewById<GridView>(page);

                        // If the cell has not been laid out yet, GetChildAt returns null and no
                        // dialog is shown.
                        var view = appGrid.GetChildAt(itemIndex % _AppAdapter.NumAppsPerPage);
                        if (view != null)
                        {
                            TutorialDialog dialog = new TutorialDialog (Activity);
                            dialog.ShowDialogForView (TutorialDialog.DialogLocation.AboveView, view, Catalog.GetString ("New Drawer App"), 
                                message, TutorialDialog.OneTimeDialog.Others);
                        }
                    }
                };
                _AppViewPager.OnLoaded += handler;
            }
            // Fragment arguments outlive recreation, so both entries are removed to keep the
            // tutorial from showing again.
            Arguments.Remove("NewlyAddedItemId");
            Arguments.Remove("NewlyAddedItemMessage");
        }

        #endregion
        #region jiffygif

        bool ValidJiffyGifState()
        {
            //If the app has been launched, then this is true
            if (_JiffyGifOpened) {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Sets the open flag, then copies it to the feed fragment if one exists.
        /// </summary>
        void SetValidJiffyGif(bool valid)
        {
            _JiffyGifOpened = valid;
            if (GetFeedFragment () == null)
                return;
            GetFeedFragment ().SetValidJiffyGifState (valid);
        }

        FeedFragment GetFeedFragment()
        {
            // The drawer works only inside an activity that also owns a feed fragment; any other
            // owner gets an InvalidCastException.
            if (!(this.Activity is IFeedFragmentOwner)) {
                throw new InvalidCastException ("AppDrawerFragment::GetFeedFragment:: The owner of this fragment does not implement IFeedFragmentOwner.  This interface should be used to indicate that the activity also owns a feed fragment.  The AppDrawerFragment relies on the existence of a FeedId and a FeedFragment in order to function properly");
            }

            IFeedFragmentOwner owner = (IFeedFragmentOwner) this.Activity;
            return owner.FeedFragment;
        }
            
        public void UpdatePreviewFromImageReference (ImageReference thumbRef)
        {
            new DispatchAdapter ().Invoke (delegate {
                //Write the date out to file
                var path = PlatformUtils.TempFilePath("dat");
                // The stream is rewound first; CopyTo starts at the current position, so without
                // this an already-read stream would produce a partial or empty file.
                thumbRef.Image.Position = 0;
                using (var tempStream = new FileStream(path, FileMode.Create, FileAccess.Write)) {
                    thumbRef.Image.CopyTo(tempStream);
                }

                // The path is recorded before decoding, so it is saved in instance state and
                // reloaded on resume even when the preview view does not exist yet.
                _CurrentThumbPath = path;   
                //Bitmaps failed only for certain images, thus also handling gifs
                Bitmap bitmap = (Bitmap)BitmapFactory.DecodeFile(path);

                // A Handle of IntPtr.Zero means the Java view was already disposed, for instance
                // by the tracker, so the bitmap is not applied.
                if (previewImage == null || bitmap == null || previewImage.Handle == IntPtr.Zero)
                    return;

                previewImage.SetImageBitmap(bitmap);
            });
        }

        string _CurrentThumbPath;
        /// <summary>
        /// Decodes the image file at _CurrentThumbPath on the dispatcher and shows it, as long as
        /// the preview view still exists.
        /// </summary>
        public void ReloadPreviewFromImagePath (string imagePath)
        {
            new DispatchAdapter ().Invoke (delegate {
                //Bitmaps failed only for certain images, thus also handling gifs
                var bitmap = (Bitmap)BitmapFactory.DecodeFile(_CurrentThumbPath);
                
                if (previewImage == null || bitmap == null || previewImage.Handle == IntPtr.Zero)
                    return;

                previewImage.SetImageBitmap(bitmap);
            });
        }

        /// <summary>
        /// Reads the GIF bytes on the loader pool, off the UI thread, then plays them as an
        /// animation on the dispatcher if the preview still exists.
        /// </summary>
        public async void PlayPreviewGifFromPath (string path)
        {
            var bytes = await OmletBitmapTracker.LoaderPool.Run (() => System.IO.File.ReadAllBytes (path));
            new DispatchAdapter().Invoke(delegate
            {
                if (previewImage == null || previewImage.Handle == IntPtr.Zero)
                    return;

                previewImage.SetGifBytes(bytes);
            });
        }

        /// <summary>
        /// The raw percentage is stored even when the views are gone, so saved state and the next
        /// resume see the latest value.
        /// </summary>
        public void UpdateProgressBar (int percentComplete)
        {
            new DispatchAdapter ().Invoke (delegate
            {
                _CurrentProgress = percentComplete;

                if (progressText == null || progressText.Handle == IntPtr.Zero)
                    return;

                // Negative values, including the -1 that means no progress yet, are shown as 0%.
                if (percentComplete < 0)
                    percentComplete = 0;

                progressText.Text = percentComplete + "%";
            });
        }

        //When jiffy is complete, this gets called
        public void JiffyGifEncodingComplete (string destinationGifPath)
        {
            new DispatchAdapter().Invoke(delegate
            {

                // Called by the worker, or by OnResume when progress is already 100. If any of the
                // three views has been disposed, nothing changes, including the stored path.
                if (encodingOverlay.Handle == IntPtr.Zero || progressText.Handle == IntPtr.Zero || sendButton.Handle == IntPtr.Zero)
                    return;

                _DestinationGifPath = destinationGifPath;

                const int opacity = 0;
                encodingOverlay.SetBackgroundColor(new Color(opacity * 0x10000000));
                progressText.Text = String.Empty;
                sendButton.SetBackgroundColor(new Color(46, 172, 212));
                sendButton.Text = Vernacular.Catalog.GetString("SEND", "Text on the button to send a gif in the Jiffy Gif web app");
                sendButton.Enabled = true;

                // The preview switches from the still thumbnail to the animated result.
                PlayPreviewGifFromPath(_DestinationGifPath);

                // The finished worker is removed, so a later resume will not find it and treat
                // encoding as still running.
                JiffyGifWorkFragment worker = (JiffyGifWorkFragment) _FragmentManager.FindFragmentByTag(JIFFYGIF_FRAGMENT_TAG);
                if (worker != null)
                {
                    _FragmentManager.BeginTransaction().Remove(worker).Commit();
                }
            });
        }
        #endregion
    }
}
