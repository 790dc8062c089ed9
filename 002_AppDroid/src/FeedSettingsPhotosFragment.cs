/*
 * Shows one feed's photos in a grid and lets the user open a photo, or pick several to save to the
 * device or share. The download and upload buttons record which action is pending in
 * _SelectMultipickMode and switch to a selection bar. Its action button then hands off to the view
 * model's SavePhotos or SharePhotos. The public methods below implement the handler interface the
 * view model is given, so the view model calls back into them. Facebook and Flickr logins leave
 * the app and come back through OnActivityResult and OnResume, using flags to resume the share.
 * The bitmap tracker owns disposal of every view and cell holder and loads thumbnails for the
 * nested grid adapter.
 */
using System;
using System.Collections.Generic;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using System.Threading;
using Android;
using Android.Support.V4.Content;

namespace App.Droid
{
    public class FeedSettingsPhotosFragment : ViewModelFragment, 
    Core.FeedSettingsPhotosViewModel.IFeedSettingsPhotosHandler, 
    IFeedSettingsPhotosContext,
    Core.Html.IContextProvider
    {

        /// <summary>
        /// Created once in OnCreate; because RetainInstance is true it outlives view recreation,
        /// while every view field below is rebuilt in each OnCreateView.
        /// </summary>
        private Core.FeedSettingsPhotosViewModel _ViewModel;

        private GridView _GridView;
        private FeedPhotosAdapter _FeedPhotosAdapter;

        private View _EmptyView;
        private TextView _NoPhotosTitle;
        private TextView _NoPhotosText;

        /// <summary>
        /// Replaced on every OnCreateView; each view and holder is registered with it so its
        /// OnDestroyView can release them, and OnStart/OnStop are forwarded to it.
        /// </summary>
        private OmletBitmapTracker _Tracker;

        private IMenu _Menu;
        private IMenuItem _SelectAllMenuItem;

        // Used for Toolbar with Save & Share
        private LinearLayout _ToolBarContainer;
        private ImageButton _DownloadButton;
        private ImageButton _UploadButton;
        // Used for selection Bar
        private LinearLayout _SelectToolBarContainer;
        private Button _CancelSelect;
        private Button _ActionSelect;

        /// <summary>
        /// Read from the fragment arguments and passed on again when opening the gallery activity.
        /// </summary>
        private long _FeedId;

        public Core.FeedSettingsPhotosViewModel ViewModel { get { return _ViewModel; } }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // Keeps this instance, its view model and its pending login flags when the activity is
            // recreated.
            RetainInstance = true;

            // A Bundle returns 0 when the key is absent, so callers must put the feed id under
            // exactly this key.
            _FeedId = Arguments.GetLong("zaldaria.intent.extra.FEED_ID");
            _ViewModel = new Core.FeedSettingsPhotosViewModel(_FeedId);
            RegisterViewModel(_ViewModel);

            SetHasOptionsMenu(true);

            Activity.Title = _ViewModel.LocalizedClose;

            // On phone layouts from API 16 on, the home icon stays clickable but shows no up
            // arrow.
            if (!Application.Context.Resources.GetBoolean(Resource.Boolean.tablet_ui) && Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBean)
            {
                Activity.ActionBar.SetDisplayHomeAsUpEnabled(false);
                Activity.ActionBar.SetHomeButtonEnabled(true);
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A fresh tracker per view hierarchy, since OnDestroyView tears down the previous one.
            _Tracker = new OmletBitmapTracker();
            View view = inflater.Inflate(Resource.Layout.feed_settings_photo, null);
            _Tracker.RegisterDispose(view);

            _GridView = view.FindViewById<GridView>(Resource.Id.list);
            _Tracker.RegisterDispose(_GridView);
            // The adapter reads the view model's photo list directly and keeps this fragment only
            // through a weak reference, to get the current user's id.
            _FeedPhotosAdapter = new FeedSettingsPhotosFragment.FeedPhotosAdapter(_ViewModel.Photos, _Tracker, this);
            _FeedPhotosAdapter.SelectMode = false;
            _GridView.Adapter = _FeedPhotosAdapter;
            _GridView.ItemClick += OnClickPhoto;

            _EmptyView = view.FindViewById(Resource.Id.empty_view);
            _Tracker.RegisterDispose(_EmptyView);
            // The grid shows this view automatically whenever the adapter has no items.
            _GridView.EmptyView = _EmptyView;
            _NoPhotosTitle = view.FindViewById<TextView>(Resource.Id.tv_no_photo_title);
            _Tracker.RegisterDispose(_NoPhotosTitle);
            _NoPhotosTitle.Text = _ViewModel.LocalizedNoPhoto;
            _NoPhotosText = view.FindViewById<TextView>(Resource.Id.tv_no_photo_recv);
            _Tracker.RegisterDispose(_NoPhotosText);
            _NoPhotosText.Text = _ViewModel.LocalizedSharePhoto;

            _DownloadButton = view.FindViewById<ImageButton>(Resource.Id.download_button);
            _Tracker.RegisterDispose(_DownloadButton);
            _DownloadButton.Click += OnSaveMode;
            _UploadButton = view.FindViewById<ImageButton>(Resource.Id.upload_button);
            _Tracker.RegisterDispose(_UploadButton);
            _UploadButton.Click += SharePhotosMode;

            // Used for Toolbar with Save & Share
            _ToolBarContainer = view.FindViewById<LinearLayout>(Resource.Id.toolbar_container);
            _Tracker.RegisterDispose(_ToolBarContainer);
            // Used for selection Bar
            _CancelSelect = view.FindViewById<Button>(Resource.Id.btn_cancel_select);
            _Tracker.RegisterDispose(_CancelSelect);
            _CancelSelect.Click += OnCancelSelect;
            _CancelSelect.Text = _ViewModel.LocalizedCancel;
            _ActionSelect = view.FindViewById<Button>(Resource.Id.btn_action_select);
            _Tracker.RegisterDispose(_ActionSelect);
            _ActionSelect.Click += OnActionSelect;

            _SelectToolBarContainer = view.FindViewById < LinearLayout>(Resource.Id.toolbar_container_select);
            _Tracker.RegisterDispose(_SelectToolBarContainer);
            // The selection bar starts hidden; SetMultiPickMode and SetSinglePickMode swap it with
            // the save/share bar.
            _SelectToolBarContainer.Visibility = ViewStates.Gone;

            // In this case only the download button remains, so sharing can't be started from the
            // toolbar.
            if (Core.PlatformUtils.IsChina)
            {
                _UploadButton.Visibility = ViewStates.Gone;
            }

            return view;
        }

        public override void OnResume()
        {
            base.OnResume();
            // Subscribed only while resumed, paired with the unsubscribe in OnPause.
            _ViewModel.Photos.OnUpdate += OnPhotosUpdate;
            // The flags are set while another activity is in front (Flickr login, Facebook write
            // permission); acting here runs the follow-up once the fragment is visible again, then
            // clears the flag so it runs once.
            if (_IsFlickrConnected)
            {
                _ViewModel.ConnectedFlickr(this);
                _IsFlickrConnected = false;
            }
            if (_IsFacebookConnected)
            {
                Core.SharedFacebookUtil.ShareAlbum(this, _ViewModel.Feed, _ViewModel.PicturesToUpload);
                _IsFacebookConnected = false;
            }
            // Called directly to sync button state with the list, since updates raised while
            // paused were not received.
            OnPhotosUpdate(null, null);
        }

        public override void OnPause()
        {
            base.OnPause();
            _ViewModel.Photos.OnUpdate -= OnPhotosUpdate;
        }

        /// <summary>
        /// Both buttons are enabled only when at least one photo exists; Alpha is set only from
        /// Honeycomb on because View.Alpha needs API 11.
        /// </summary>
        private void OnPhotosUpdate(object sender, EventArgs e)
        {
            if (_ViewModel.Photos.Items.Count == 0)
            {
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
                {
                    _DownloadButton.Alpha = 0.5f;
                    _UploadButton.Alpha = 0.5f;
                }
                _DownloadButton.Enabled = false;
                _UploadButton.Enabled = false;
            }
            else
            {
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
                {
                    _DownloadButton.Alpha = 1;
                    _UploadButton.Alpha = 1;
                }
                _DownloadButton.Enabled = true;
                _UploadButton.Enabled = true;
            }
        }

        /// <summary>
        /// The Facebook flow runs in two rounds: RequestFacebookRead comes back from LinkFacebook;
        /// on success it registers the token and asks for publish permission with
        /// RequestFacebookWrite, whose result sets _IsFacebookConnected and shares the album.
        /// </summary>
        public override void OnActivityResult(int requestCode, Android.App.Result resultCode, Intent data)
        {
            switch (requestCode)
            {
                case RequestFacebookRead:
                    if (resultCode == Result.Ok)
                    {
                        if (FacebookUtil.DidHandleFacebookConnectResult(Activity, requestCode, Result.Ok, data))
                        {
                            // the fb services have cycled - we can register the new token
                            if (Core.SharedFacebookUtil.AccessToken != null)
                            {
                                Core.AppSupport.Shared.RegisterOauth2Token(Core.AppSupport.Oauth2Service.Facebook, Core.SharedFacebookUtil.AccessToken);
                                // Chains straight into the write-permission request, so a user
                                // without a session goes read login then publish login before
                                // anything is shared.
                                FacebookUtil.RequestPublish(Activity, RequestFacebookWrite);
                            }
                        }
                    }
                    else
                    {
                        FacebookUtil.DidHandleFacebookConnectResult(Activity, requestCode, Result.Ok, data);
                    }
                    break;
                case RequestFacebookWrite:
                    if (resultCode == Result.Ok)
                    {
                        if (FacebookUtil.DidHandleFacebookConnectResult(Activity, requestCode, Result.Ok, data))
                        {
                            _IsFacebookConnected = true;
                        }
                        Core.SharedFacebookUtil.ShareAlbum(this, _ViewModel.Feed, _ViewModel.PicturesToUpload);
                    }
                    else
                    {
                        FacebookUtil.DidHandleFacebookConnectResult(Activity, requestCode, Result.Ok, data);
                    }
                    break;
                // Other request codes, such as the gallery's ViewPictures, go to the base
                // fragment.
                default:
                    base.OnActivityResult(requestCode, resultCode, data);
                    break;
            }
        }

        /// <summary>
        /// Handlers are detached before the tracker disposes the views they hang on.
        /// </summary>
        public override void OnDestroyView()
        {
            _UploadButton.Click -= SharePhotosMode;
            _DownloadButton.Click -= OnSaveMode;
            _CancelSelect.Click -= OnCancelSelect;
            _ActionSelect.Click -= OnActionSelect;
            _GridView.ItemClick -= OnClickPhoto;

            _Tracker.OnDestroyView();

            base.OnDestroyView();
        }

        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();
        }

        public override void OnStop()
        {
            _Tracker.OnStop();
            base.OnStop();
        }

        /// <summary>
        /// Clearing first drops items already in the menu so inflating twice doesn't duplicate
        /// them.
        /// </summary>
        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            menu.Clear();
            _Menu = menu;
            inflater.Inflate(Resource.Menu.toolbar_with_search, menu);

            _SelectAllMenuItem = menu.FindItem(Resource.Id.action_select_all);
            // Made visible by SetMultiPickMode and hidden again by SetSinglePickMode.
            _SelectAllMenuItem.SetVisible(false); // Hidden until in select mode
        }

        /// <summary>
        /// Leaves the grid as drawn; CancelSelectPhotos redraws it before calling this.
        /// </summary>
        private void SetSinglePickMode()
        {
            _IsMultipickMode = false;
            _FeedPhotosAdapter.SelectMode = false;
            _SelectAllMenuItem.SetVisible(false);
            _ToolBarContainer.Visibility = ViewStates.Visible;
            _SelectToolBarContainer.Visibility = ViewStates.Gone;
        }

        private void SetMultiPickMode()
        {
            _IsMultipickMode = true;
            _FeedPhotosAdapter.SelectMode = true;
            // Redraws so every cell shows its selection overlay now that SelectMode is on.
            _GridView.InvalidateViews();
            _SelectAllMenuItem.SetVisible(true);
            _ToolBarContainer.Visibility = ViewStates.Gone;
            _SelectToolBarContainer.Visibility = ViewStates.Visible;
        }

        /// <summary>
        /// Handles select-all and still returns the base result for every item.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Resource.Id.action_select_all:
                    SelectAllPhotos();
                    break;
                default:
                    break;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void OnCancelSelect(object sender, EventArgs e)
        {
            CancelSelectPhotos();
        }

        /// <summary>
        /// Used both by the Cancel button and after a save or share finishes, so a completed action
        /// always leaves no photo marked and the save/share bar back.
        /// </summary>
        private void CancelSelectPhotos()
        {
            _FeedPhotosAdapter.SelectMode = false;
            foreach (var p in _FeedPhotosAdapter.Items)
            {
                p.Selected = false;
            }

            _GridView.InvalidateViews();

            SetSinglePickMode();
        }

        /// <summary>
        /// Entered only from OnSaveMode or SharePhotosMode, which set _SelectMultipickMode first so
        /// the action label matches.
        /// </summary>
        private void SelectPhotos()
        {
            SetMultiPickMode();
            UpdateActionSelectCount();
        }

        /// <summary>
        /// Does nothing outside select mode; the menu item is only visible there anyway.
        /// </summary>
        private void SelectAllPhotos()
        {
            if (_FeedPhotosAdapter.SelectMode)
            {
                foreach (var p in _FeedPhotosAdapter.Items)
                {
                    p.Selected = true;
                }

                _GridView.InvalidateViews();
                UpdateActionSelectCount();
            }
        }

        /// <summary>
        /// The mode chosen by the toolbar button decides the action; the field's default 0 matches
        /// neither value, so nothing happens before a mode was chosen.
        /// </summary>
        private void OnActionSelect(object sender, EventArgs e)
        {
            if (_SelectMultipickMode == MultipickMode.ONSAVE)
            {
                OnSave(sender, e);
            }
            else if (_SelectMultipickMode == MultipickMode.SHAREPHOTOS)
            {
                SharePhotos(sender, e);
            }
        }

        private void SharePhotosMode(object sender, EventArgs e)
        {
            _SelectMultipickMode = MultipickMode.SHAREPHOTOS;
            SelectPhotos();
        }

        private void SharePhotos(object sender, EventArgs e)
        {
            _ViewModel.SharePhotos(this);
        }

        /// <summary>
        /// The extension is looked up from the photo id by the gallery activity's helper.
        /// </summary>
        public string ExtensionForPictureObj(Core.FeedSettingsPhotosViewModel.FeedPhoto obj)
        {
            return SideSwipeGalleryActivity.ExtensionForPictureObj(obj.Id);
        }

        /// <summary>
        /// Each photo's blob is copied into the external temp directory, overwriting any earlier
        /// copy of the same name, and then saved from that file URI.
        /// </summary>
        public void SavePicturesToDevice(List<Core.FeedSettingsPhotosViewModel.FeedPhoto> pictures)
        {
            foreach (var obj in pictures)
            {
                string ext = ExtensionForPictureObj(obj);
                // The name is built from the temp directory, the photo object's string form and
                // the extension, giving share-<object>.<ext>.
                string fileName = string.Format("{0}/share-{1}.{2}", Core.PlatformUtils.AppDataDirectoryExternalTmp, obj, ext);
                System.IO.File.Copy(obj.BlobPath, fileName, true);

                var uri = Android.Net.Uri.Parse(string.Format("file://{0}", fileName));
                // Only the save call is guarded: its exceptions are dropped so the loop moves on,
                // but a failing File.Copy propagates and skips the reset to single-pick mode.
                try
                {
                    SideSwipeGalleryActivity.SavePictureToDevice(this, uri, "jpg");
                }
                catch (Exception) { ; }
            }
            OnCancelSelect(null, null);
        }

        private void OnSaveMode(object sender, EventArgs e)
        {
            _SelectMultipickMode = MultipickMode.ONSAVE;
            SelectPhotos();
        }

        private void OnSave(object o, EventArgs e)
        {
            _ViewModel.SavePhotos(this);
        }

        /// <summary>
        /// In select mode a tap toggles that photo and refreshes the count label; otherwise it
        /// opens the gallery at that photo within this feed.
        /// </summary>
        private void OnClickPhoto(object sender, AdapterView.ItemClickEventArgs e)
        {
            if (_FeedPhotosAdapter.SelectMode)
            {
                // Position indexes the adapter's Items, which are the view model's photo list.
                _FeedPhotosAdapter.Items[e.Position].Selected = !_FeedPhotosAdapter.Items[e.Position].Selected;
                _GridView.InvalidateViews();
                UpdateActionSelectCount();
            }
            else
            {
                var photoObj = _FeedPhotosAdapter.Items[e.Position];

                var intent = new Intent(Activity, typeof(SideSwipeGalleryActivity));

                intent.PutExtra("zaldaria.intent.extra.OBJECT_ID", photoObj.Id);
                intent.PutExtra("zaldaria.intent.extra.FEED_ID", _FeedId);
                StartActivityForResult(intent, (int)ActivityResult.ViewPictures);
            }
        }

        /// <summary>
        /// Values start at 1 so the field's default 0 means no mode chosen yet.
        /// </summary>
        public enum MultipickMode
        {
            SHAREPHOTOS = 1,
            ONSAVE = 2
        }

        MultipickMode _SelectMultipickMode;

        /// <summary>
        /// Labels the action button by mode and dims it to half alpha while the view model's
        /// PicturesToUpload is empty; the button stays clickable in either case.
        /// </summary>
        private void UpdateActionSelectCount()
        {
            if (_SelectMultipickMode == MultipickMode.SHAREPHOTOS)
            {
                _ActionSelect.Text = _ViewModel.LocalizedUpload;
            }
            else if (_SelectMultipickMode == MultipickMode.ONSAVE)
            {
                _ActionSelect.Text = _ViewModel.LocalizedSave;
            }

            if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Honeycomb)
            {
                _ActionSelect.Alpha = _ViewModel.PicturesToUpload.Count > 0 ? 1f : 0.5f;
            }
        }

        /// <summary>
        /// Sends the album URL as plain text through the system chooser, with the feed name in both
        /// subject and body, then leaves selection mode.
        /// </summary>
        public void ShareAlbumUrl(string shareUrl)
        {
            var share = new Intent(Intent.ActionSend);
            share.SetType("text/plain");

            share.PutExtra(Intent.ExtraText, Vernacular.Catalog.Format(Vernacular.Catalog.GetString("View my photo album ({0}): {1}", "{0} is the name of the photo album, {1} is the url of that album"), new object[] { _ViewModel.Feed.Name, shareUrl }));
            share.PutExtra(Intent.ExtraSubject, Vernacular.Catalog.Format(Vernacular.Catalog.GetString("View my photo album: {0}", "{0} is the name of the photo album"), new object[] { _ViewModel.Feed.Name }));

            Activity.StartActivity(Intent.CreateChooser(share, Vernacular.Catalog.GetString("Share", "Share a photo album dialog title")));
            OnCancelSelect(this, EventArgs.Empty);
        }

        /// <summary>
        /// Matched in OnActivityResult; they must differ from the other request codes this fragment
        /// uses.
        /// </summary>
        public const int RequestFacebookRead = 13;
        public const int RequestFacebookWrite = 14;
        /// <summary>
        /// Set by the Flickr success handler and consumed in OnResume.
        /// </summary>
        bool _IsFlickrConnected;
        /// <summary>
        /// Set by a successful write-permission result and consumed in OnResume.
        /// </summary>
        bool _IsFacebookConnected;
        bool _IsMultipickMode;

        /// <summary>
        /// Tries a cached session first. Without a token it starts login and stops;
        /// OnActivityResult continues the flow. With a token but without both permissions it asks
        /// for publish and stops. Only with both it shares at once and leaves selection mode.
        /// </summary>
        public void SharePhotosToFacebook()
        {
            FacebookUtil.CheckAndUseCachedSession(Activity);

            if (Core.SharedFacebookUtil.AccessToken == null)
            {
                FacebookUtil.LinkFacebook(Activity, RequestFacebookRead);
                return;
            }

            if (!Core.SharedFacebookUtil.HasSessionWithPermissions("publish_actions", "user_photos"))
            {
                FacebookUtil.RequestPublish(Activity, RequestFacebookWrite);
                return;
            }

            Core.SharedFacebookUtil.ShareAlbum(this, _ViewModel.Feed, _ViewModel.PicturesToUpload);
            OnCancelSelect(this, EventArgs.Empty);
        }

        /// <summary>
        /// Resets the flag and attaches new handlers to a refreshed authenticator before launching
        /// its login UI. A successful login only sets the flag; OnResume then calls the view
        /// model's ConnectedFlickr. Errors show an alert with the authenticator's message.
        /// </summary>
        public void ConnectFlickr()
        {
            _IsFlickrConnected = false;

            EventHandler<Xamarin.Auth.AuthenticatorCompletedEventArgs> successHandler = delegate (object sender, Xamarin.Auth.AuthenticatorCompletedEventArgs eventArgs)
            {
                // A completed but unauthenticated result, such as a cancelled login, leaves the
                // flag false, so OnResume does nothing.
                if (eventArgs.IsAuthenticated)
                {
                    _IsFlickrConnected = true;
                }
            };

            EventHandler<Xamarin.Auth.AuthenticatorErrorEventArgs> errorHandler = delegate (object sender, Xamarin.Auth.AuthenticatorErrorEventArgs eventArgs)
            {
                Core.PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Authentication Error", "Error authentifying your cloud storage account that you're trying to connect to."), eventArgs.Message, null);
            };
            Core.PhotoStorage.SharedFlickrUtil.RefreshFlickrAuthenticator(successHandler, errorHandler);

            StartActivity(Core.PhotoStorage.SharedFlickrUtil.FlickrAuthenticator.GetUI(Activity));
        }

        /// <summary>
        /// Grid adapter over the view model's photo list that reuses cells through a ViewHolder
        /// kept in each view's Tag.
        /// </summary>
        private class FeedPhotosAdapter : ViewModelListAdapter<Core.FeedSettingsPhotosViewModel.FeedPhoto>
        {
            private OmletBitmapTracker _Tracker;
            private OmletBitmapLoader.YeouijuBitmapCache _Cache = new OmletBitmapLoader.YeouijuBitmapCache(16);

            /// <summary>
            /// Thumbnail size requested from the tracker: 150 dip converted to pixels for the
            /// device density.
            /// </summary>
            private readonly int _ImageSize = Core.PlatformUtils.ConvertDipToPix(150);

            public bool SelectMode;

            /// <summary>
            /// Set by GetView and read by SetIcons, so SetIcons is only correct right after GetView
            /// set it for the same position.
            /// </summary>
            private Core.FeedSettingsPhotosViewModel.FeedPhoto picObj;

            /// <summary>
            /// Weak so the adapter doesn't keep the fragment alive; SetIcons reads the current user
            /// from its view model.
            /// </summary>
            private Core.SafeWeakReference _ParentContext;

            public FeedPhotosAdapter(Core.ViewModelList<Core.FeedSettingsPhotosViewModel.FeedPhoto> photos, OmletBitmapTracker tracker, IFeedSettingsPhotosContext ctx)
                : base(photos)
            {
                _Tracker = tracker;
                _ParentContext = new Core.SafeWeakReference(ctx);
            }

            /// <summary>
            /// A new cell gets a fresh holder with its like/comment icons hidden until a bitmap
            /// arrives. A recycled cell still showing the same photo, with its load not cancelled,
            /// only gets its overlay and icons refreshed. Any other recycled cell cancels its
            /// pending load and starts a new one.
            /// </summary>
            public override View GetView(int position, View convertView, ViewGroup parent)
            {
                var convertView2 = convertView;
                picObj = Items[position];

                ViewHolder holder;
                if (convertView2 == null)
                {
                    convertView2 = ((Activity)parent.Context).LayoutInflater.Inflate(Resource.Layout.feed_photo_item, null);
                    holder = new ViewHolder();
                    holder.Thumbnail = convertView2.FindViewById<SquareImageView>(Resource.Id.image);
                    holder.Thumbnail.SetScaleType(ImageView.ScaleType.CenterCrop);
                    holder.LikeIcon = convertView2.FindViewById<ImageView>(Resource.Id.incoming_object_like_icon);
                    holder.CommentIcon = convertView2.FindViewById<ImageView>(Resource.Id.incoming_object_comment_icon);
                    holder.IconsContainer = convertView2.FindViewById<RelativeLayout>(Resource.Id.like_comment_icons);
                    holder.SelectedIcon = convertView2.FindViewById<SquareImageView>(Resource.Id.image_selected);
                    holder.SelectedContainer = convertView2.FindViewById<RelativeLayout>(Resource.Id.select_photo);
                    holder.IconsContainer.Visibility = ViewStates.Invisible;
                    holder.LikeIcon.Visibility = ViewStates.Invisible;
                    holder.CommentIcon.Visibility = ViewStates.Invisible;
                    convertView2.Tag = holder;

                    // Registered both ways so the tracker disposes the holder, its child views and
                    // the cell itself.
                    _Tracker.RegisterDispose(holder);
                    holder.RegisterDispose(_Tracker);
                    _Tracker.RegisterDispose(convertView2);
                }
                else
                {
                    holder = (ViewHolder)convertView2.Tag;

                    // Example: a recycled cell holding photo 7 asked for photo 7 takes this fast
                    // path; asked for photo 9 it cancels the load of 7 and loads 9.
                    if (holder.Id == picObj.Id && !holder.CancellationTokenSource.IsCancellationRequested)
                    {
                        SetSelectedOverlay(holder, position);
                        SetIcons(holder);
                        return convertView2;
                    }
                    else
                    {
                        holder.CancellationTokenSource.Cancel();
                    }
                }

                // Each load gets its own token so cancelling the old one can't cancel the new one.
                holder.CancellationTokenSource = new System.Threading.CancellationTokenSource();

                holder.Id = picObj.Id;
                LoadImage(convertView2, holder, picObj);
                SetSelectedOverlay(holder, position);
                SetIcons(holder);

                return convertView2;
            }

            /// <summary>
            /// Shows the selected or unselected overlay only while SelectMode is on, and hides it
            /// otherwise.
            /// </summary>
            private void SetSelectedOverlay(ViewHolder holder, int position)
            {
                if (SelectMode)
                {
                    if (Items[position].Selected)
                    {
                        holder.SelectedContainer.SetBackgroundColor(Color.ParseColor("#c02eacd4"));
                        holder.SelectedIcon.SetImageResource(Resource.Drawable.icon_select);
                    }
                    else
                    {
                        holder.SelectedContainer.SetBackgroundColor(Color.Transparent);
                        holder.SelectedIcon.SetImageResource(Resource.Drawable.icon_noselect);
                    }
                    holder.SelectedContainer.Visibility = ViewStates.Visible;
                }
                else
                {
                    holder.SelectedContainer.Visibility = ViewStates.Invisible;
                }
            }

            /// <summary>
            /// The comment icon uses its enabled variant when there is at least one comment. The
            /// like icon is enabled if the current user has a positive count in Likes; otherwise it
            /// depends on LikeCount. Example: Likes {me: 0} with LikeCount 3 gives the off_enabled
            /// icon.
            /// </summary>
            private void SetIcons(ViewHolder holder)
            {
                int commentIcon = picObj.CommentCount == 0 ? Resource.Drawable.ic_comment_indicator_on_dark : Resource.Drawable.ic_comment_indicator_on_enabled_dark;
                holder.CommentIcon.SetImageResource(commentIcon);

                bool meLiked = false;
                var likes = picObj.Likes;
                // Depends on the fragment still being alive behind the weak reference.
                long meId = (_ParentContext.Target as IFeedSettingsPhotosContext).ViewModel.Me.Id;
                if (likes.ContainsKey(meId))
                {
                    if (likes[meId] > 0)
                        meLiked = true;
                }
                int likeIcon = 0;
                if (meLiked)
                    likeIcon = Resource.Drawable.ic_like_indicator_on_enabled_dark;
                else if (picObj.LikeCount == 0)
                    likeIcon = Resource.Drawable.ic_like_indicator_on_dark;
                else
                    likeIcon = Resource.Drawable.ic_like_indicator_off_enabled_dark;
                holder.LikeIcon.SetImageResource(likeIcon);
            }

            /// <summary>
            /// The tracker calls the first callback with the bitmap; it returns false when the cell
            /// has meanwhile been reused for another photo, so a late bitmap never lands on the
            /// wrong cell. The second callback resets the cell to blank with hidden icons.
            /// </summary>
            private void LoadImage(View v, ViewHolder holder, Core.FeedSettingsPhotosViewModel.FeedPhoto pic)
            {
                _Tracker.GetBitmapFromHash(pic.ThumbnailHash, _ImageSize, Core.BlobFilter.LongEdge, holder.CancellationTokenSource.Token, (b, initial) =>
                {
                    // Ensure the view still corresponds to the right photo
                    if (pic.Id != holder.Id)
                        return false;

                    holder.Thumbnail.SetImageBitmap(b);
                    holder.IconsContainer.Visibility = ViewStates.Visible;
                    holder.LikeIcon.Visibility = ViewStates.Visible;
                    holder.CommentIcon.Visibility = ViewStates.Visible;
                    return true;
                }, () =>
                {
                    holder.IconsContainer.Visibility = ViewStates.Invisible;
                    holder.LikeIcon.Visibility = ViewStates.Invisible;
                    holder.CommentIcon.Visibility = ViewStates.Invisible;
                    holder.Thumbnail.SetImageBitmap(null);
                });
            }

            /// <summary>
            /// Derives from Java.Lang.Object so it can be stored in View.Tag.
            /// </summary>
            private class ViewHolder : Java.Lang.Object
            {
                public long Id;
                public System.Threading.CancellationTokenSource CancellationTokenSource;
                public SquareImageView Thumbnail;
                public ImageView LikeIcon;
                public ImageView CommentIcon;
                public RelativeLayout IconsContainer;
                public SquareImageView SelectedIcon;
                public RelativeLayout SelectedContainer; 

                /// <summary>
                /// Drops the view references so the holder no longer keeps the cell's views
                /// reachable.
                /// </summary>
                protected override void Dispose(bool disposing)
                {
                    Thumbnail = null;
                    LikeIcon = null;
                    CommentIcon = null;
                    IconsContainer = null;
                    SelectedIcon = null;
                    SelectedContainer = null;

                    base.Dispose(disposing);
                }

                /// <summary>
                /// Must run after the fields are assigned in GetView, otherwise null views are
                /// registered.
                /// </summary>
                public void RegisterDispose(OmletBitmapTracker tracker)
                {
                    tracker.RegisterDispose(Thumbnail);
                    tracker.RegisterDispose(LikeIcon);
                    tracker.RegisterDispose(CommentIcon);
                    tracker.RegisterDispose(IconsContainer);
                    tracker.RegisterDispose(SelectedIcon);
                    tracker.RegisterDispose(SelectedContainer);
                }
            }
        }
    }
}
