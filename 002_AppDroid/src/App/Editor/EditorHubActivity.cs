/*
 * Runs an image-editing hub that shows one picture on an EditorCanvasView and routes it through
 * other editors. The picture comes from a stored DbObj, a file URI in the launch intent, or saved
 * instance state, and always ends up as the background ImageEntity of a CanvasData. Toolbar
 * buttons send the serialized canvas to internal editor activities and replace the canvas with the
 * JSON they return. The More button flattens the canvas to a shared temp file and offers external
 * editors in a grid dialog, whose results are re-hashed into a new background image. The
 * _ChangesMade and _WasNotDownloaded flags, updated in OnActivityResult, decide whether back, save
 * and in-place return write anything.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core;
using Core.Editor;
using Core.Html;
using Core.Model;
using Vernacular;
using Debug = System.Diagnostics.Debug;
using Exception = System.Exception;
using Java.Lang;
using Math = System.Math;
using Object = Java.Lang.Object;
using Uri = Android.Net.Uri;
using Resource = App.Droid.Resource;

namespace App.Editor
{
    [Activity(Label = "@string/editor_name", HardwareAccelerated = false, Exported = true, 
        ConfigurationChanges = ConfigChanges.KeyboardHidden)]
    [IntentFilter(new[] {"android.intent.action.EDIT"}, 
        Categories = new[] {
            "zaldaria.intent.category.IN_PLACE", 
            "android.intent.category.DEFAULT"
        }, DataMimeType = "image/*")]
    [IntentFilter(new[] {"android.intent.action.EDIT"},
        Categories = new[] {
            "android.intent.category.DEFAULT"
        }, DataMimeType = "image/*")]
    public class EditorHubActivity : Droid.BaseSherlockActivity, IContextProvider 
    {
        // Serves as the intent extra key for canvas JSON sent to and returned from internal
        // editors, and also as the saved-state key for the same JSON.
        public const string ExtraCanvasJson = "canvasJson";
        // Read from the launching intent as the feed of a newly built picture, and reused as the
        // saved-state key for _FeedId.
        public const string ExtraFeedId = "zaldaria.intent.extra.FEED_ID";

        // Saved-state keys only; they are never read from intents.
        private const string ExtraImageUri = "imageUri";
        private const string ExtraChangesMade = "changesMade";
        // Compared case-insensitively with the start of each package name that resolves an EDIT
        // intent in GetPicsayIntent.
        public const string PicsayPackagePrefix = "com.shinycore.picsay";

        // These request codes are the only way OnActivityResult tells the three result paths
        // apart.
        private const int RequestPickGroupForSharing = 11;
        private const int RequestInternalEditor = 12;
        // The picker fragment starts external editors on the hosting activity, so their results
        // arrive in this activity's OnActivityResult.
        private const int RequestExternalEditor = 13;
        // Set to true when any editor returns Ok and cleared after sharing or saving; it gates the
        // discard prompt, the download item and the in-place write.
        private bool _ChangesMade;
        private EditorCanvasView _EditorCanvasView;
        // Stays -1 when the launch intent has no OBJECT_ID extra, which makes OnCreate load the
        // image from Intent.Data instead of from storage.
        private long _ObjId;
        // Passed with _FeedId when sending to the default recipient; it comes from the picture's
        // ReferenceId or from its message's encoded TypedId.
        private byte[] _ParentReferenceId;
        private long _FeedId;
        // Holds the flattened file handed to external editors, or the URI an external editor
        // returned; it is persisted across recreation.
        private Uri _FlattenedImageUri;

        // _Origin is always (0,0); _Frame is the background image's pixel size and is used as the
        // ImageEntity frame.
        private Vec2 _Origin;
        private Vec2 _Frame;

        private Button _StickerButton;
        private Button _TextButton;
        private Button _MemeButton;
        private Button _DrawButton;
        private Button _MoreButton;
        // Starts true and is reset to true by every editor result; a save to device sets it to
        // false, so a repeated download request only shows a toast.
        private bool _WasNotDownloaded = true;

        // Assigned in OnCreate, and AddToolBarButton depends on it being set first.
        protected LinearLayout _Toolbar
        {
            get; private set;
        }

        #region Media Editor Launch
        // Launches the editor for a stored picture; the object is read from storage by id.
        public static void StartEditorActivity(IContextProvider context, long objId, long feedId, int requestCode)
        {
            StartEditorActivityInternal(context, objId, feedId, requestCode);
        }

        // Launches the editor on a local file. objId is -1, so GetEditorIntent adds no object
        // extra and OnCreate reads the image from Intent.Data.
        public static void StartLocalPicEditorActivity(IContextProvider context, string toEdit, long feedId, int requestCode)
        {
            StartEditorActivityInternal(context, -1, feedId, requestCode, toEdit);            
        }

        // Resolves a file to edit, copies it over EditInPlacePath and starts this activity for a
        // result. For stored objects it prefers the full-size blob, then the thumbnail, and
        // otherwise downloads the full-size blob first.
        private static void StartEditorActivityInternal(IContextProvider context, long objId, long feedId, int requestCode, string toEdit = null)
        {
            if (toEdit == null)
            {
                DbObj obj = null;
                Feed feed = null;
                // Both lookups run under one storage lock; the feed is found through obj.FeedId,
                // so the object lookup must come first.
                Core.App.Shared.Storage.Locked(sc =>
                                                   {
                                                       obj = sc.GetObjectById<DbObj>(objId);
                                                       feed = sc.GetObjectById<Feed>(obj.FeedId);
                                                   }
                    );

                // Accessing .Result blocks the calling thread until the blob path task completes.
                if(AppSupport.Shared.IsBlobAvailable(obj.FullSizeHash))
                {
                    toEdit = AppSupport.Shared.GetBlobPath(feed.Identifier, obj.FullSizeHash, true).Result;
                }
                else if (AppSupport.Shared.IsBlobAvailable(obj.ThumbnailHash))
                {
                    toEdit = AppSupport.Shared.GetBlobPath(feed.Identifier, obj.ThumbnailHash, true).Result;    
                }
                else
                {
                    // Download branch: a progress dialog is shown, and once the blob arrives this
                    // method runs again with the downloaded path, which goes straight to the
                    // copy-and-launch step.
                    var pd = PlatformTasks.ProgressDialog(context, Catalog.GetString("Please wait"), Catalog.GetString("Downloading high-resolution picture"));
                    var getBlobTask = AppSupport.Shared.GetBlobPath(feed.Identifier, obj.FullSizeHash, true);

                    getBlobTask.ContinueWith(t =>
                                          {
                                              // A faulted or cancelled download is only logged and
                                              // the editor is not launched.
                                              if (t.Exception != null || t.IsCanceled)
                                              {
                                                  Logger.WriteLine("GetBlobTask failure!");
                                                  return;
                                              }

                                              // If the user cancelled the progress dialog, the
                                              // downloaded path is dropped and nothing is
                                              // launched.
                                              if(!pd.Task.IsCanceled)
                                              {
                                                  pd.TrySetResult(true);
                                                  StartEditorActivityInternal(context, objId, feedId, requestCode, t.Result);
                                              }
                                          }, TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions();;
                }
            }
            // In the download branch toEdit is still null here, so the launch waits for the
            // continuation.
            if (toEdit != null)
            {
                // The copy runs on a background task and overwrites the single fixed edit path, so
                // every launch replaces the previous edit.jpg. The intent itself is then started
                // through DispatchAdapter.
                OSMTask.Factory.StartNew(() =>
                   {
                       var path = EditInPlacePath;
                       System.IO.File.Copy(toEdit, path, true);
                       
                       var editorUri = Uri.Parse(string.Format("file://{0}", path));
                       new DispatchAdapter().Invoke(() =>
                                                        {
                                                            var a = context.GetContext();
                                                            // The MIME type is always image/jpeg, whatever the
                                                            // source file was.
                                                            var i = GetEditorIntent(a, objId, feedId, editorUri, "image/jpeg");
                                                            context.StartActivityForResult(i, requestCode);
                                                        });
                   }).IgnoreExceptions();
            }
        }

        // Builds an explicit EDIT intent aimed at this activity. Ids are added only when positive,
        // so -1 or 0 are left out and OnCreate falls back to its default of -1 for the object.
        public static Intent GetEditorIntent(Context context, long objId, long feedId, Uri contentUri, string mimeType)
        {
            Intent picIntent = new Intent (Intent.ActionEdit);
            picIntent.SetDataAndType (contentUri, mimeType);
            picIntent.SetClass (context, typeof (EditorHubActivity));

            if(objId > 0)
            {
                picIntent.PutExtra ("zaldaria.intent.extra.OBJECT_ID", objId);
            }
            if (feedId > 0)
            {
                picIntent.PutExtra(ExtraFeedId, feedId);
            }
            return picIntent;
        }

        #endregion
        // OnCreate has three sources: a fresh start with an object id, a fresh start with a data
        // URI, or restored state whose canvas JSON replaces any storage access.
        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            Title = Catalog.GetString("Omlet Editor");
            _ObjId = this.Intent.GetLongExtra("zaldaria.intent.extra.OBJECT_ID", -1);

            SetContentView (Resource.Layout.EditorHub);

            _Origin = new Vec2(0, 0);
            CanvasData canvasData;
            if(savedInstanceState == null)
            {
                IPictureObj obj;
                // There is no object id, so the picture must come from Intent.Data; without it the
                // activity toasts and finishes.
                if(_ObjId == -1)
                {
                    if (Intent.Data == null)
                    {
                        PlatformTasks.Toast (this, Catalog.GetString("No image specified for editing."));
                        Logger.WriteLine ("No image found for editing.");
                        this.Finish();
                        return;
                    }

                    var imagePath = new System.Uri(Intent.Data.ToString());
                    // Two resized copies are produced with bounds 540 and 1920; each is saved as a
                    // blob keyed by its hash. A null thumbnail means the file could not be read.
                    var thumbnailImage = PlatformUtils.ResizeImage(imagePath, 540, false, false);
                    if(thumbnailImage == null)
                    {
                        PlatformTasks.Toast (this, Catalog.GetString("Image not found for editing."));
                        Logger.WriteLine ("Image not found for editing.");
                        this.Finish();
                        return;
                    }

                    var thumbnailHash = AppSupport.Shared.SaveAndHashBlob(thumbnailImage.Image);
                    var fullImage = PlatformUtils.ResizeImage(imagePath, 1920, false, false);

                    var fullImageHash = AppSupport.Shared.SaveAndHashBlob(fullImage.Image);

                    // A picture object is assembled in memory from the new blob hashes rather than
                    // loaded from storage; its feed comes from the launch intent extra, defaulting
                    // to 0.
                    IPictureObj ret = new DbObj
                        {
                            ThumbnailHash = thumbnailHash,
                            FullSizeHash = fullImageHash,
                            FullSizeHeight = fullImage.Height,
                            FullSizeWidth = fullImage.Width,
                            FeedId = Intent.GetLongExtra(ExtraFeedId, 0)
                        };

                    // The frame is the size of the 1920-bounded copy, not of the original file.
                    _Frame = new Vec2(fullImage.Width, fullImage.Height);

                    obj = ret;
                }
                else
                {
                    // Stored-picture path: the DbObj is read under the storage lock.
                    var pic = Core.App.Shared.Storage.Locked(sc =>
                                    sc.GetObjectById<DbObj>(_ObjId));
                    obj = pic;

                    // When ReferenceId is null the parent reference falls back to the message's
                    // encoded TypedId, which requires MessageId to have a value, since .Value
                    // throws otherwise.
                    if(pic.ReferenceId != null)
                    {
                        _ParentReferenceId = pic.ReferenceId;
                    }
                    else
                    {
                        var bytes = Core.App.Shared.Storage.Locked(sc =>
                                                         sc.GetObjectById<MMessage>(pic.MessageId.Value).TypedId.Encoded);
                        _ParentReferenceId = bytes;
                    }

                    // The size is measured from the blob file actually on disk; see GetImageSize.
                    _Frame = GetImageSize(obj);
                }

                _FeedId = obj.FeedId;

                // The picture becomes the canvas background entity, placed at _Origin with size
                // _Frame.
                var imageEntity = new ImageEntity(_Origin, _Frame, 0, obj);

                canvasData = new CanvasData(imageEntity);
            }
            else
            {
                // Restored path: the feed id defaults to -1, and the parent reference is null if
                // it was not saved.
                _FeedId = savedInstanceState.GetLong(ExtraFeedId, -1);
                _ParentReferenceId = savedInstanceState.GetByteArray("parentReferenceId");
                var json = savedInstanceState.GetString(ExtraCanvasJson);
                canvasData = CanvasData.LoadData(json);

                // The frame is rebuilt from the restored canvas's background image dimensions.
                _Frame = new Vec2(canvasData.BackgroundImage.Width, canvasData.BackgroundImage.Height);
                if (savedInstanceState.ContainsKey(ExtraImageUri))
                {
                    _FlattenedImageUri = (Uri) savedInstanceState.GetParcelable(ExtraImageUri);
                }
                if (savedInstanceState.ContainsKey(ExtraChangesMade))
                {
                    _ChangesMade = savedInstanceState.GetBoolean(ExtraChangesMade);
                }
            }
            // The view uses ApplicationContext, pinch zoom is off, and EditMode.None makes the hub
            // display only; editing happens in the launched editor activities.
            _EditorCanvasView = new EditorCanvasView(ApplicationContext, canvasData)
                {
                    AllowPinchZoom = false
                };

            var layoutParams = new FrameLayout.LayoutParams(
                ViewGroup.LayoutParams.MatchParent,
                ViewGroup.LayoutParams.MatchParent);
            layoutParams.Gravity = GravityFlags.Center;
            _EditorCanvasView.LayoutParameters = layoutParams;
            _EditorCanvasView.SetEditingMode(CanvasBaseView.EditMode.None);
            
            var frameLayout = FindViewById<FrameLayout> (Resource.Id.canvasFrame);
            frameLayout.AddView (_EditorCanvasView);

            _Toolbar = FindViewById<LinearLayout> (Resource.Id.editorHubMenu);
            // A leading spacer goes in first; AddToolBarButton appends a spacer after each button,
            // so buttons and spacers alternate.
            _Toolbar.AddView (new Droid.EditorBaseActivity.ButtonSpacerView (this));

            // The demo buttons in the layout are hidden and never wired.
            FindViewById<Button> (Resource.Id.aviaryDemoButton).Visibility = ViewStates.Gone;
            FindViewById<Button> (Resource.Id.picsayDemoButton).Visibility = ViewStates.Gone;

            _StickerButton = new Button (this);
            _StickerButton.Click += StickerClicked;
            _StickerButton.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.edit_options_sticker));
            AddToolBarButton (_StickerButton);

            _TextButton = new Button (this);
            _TextButton.Click += TextClicked;
            _TextButton.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.edit_options_tool_text));
            AddToolBarButton (_TextButton);

            _MemeButton = new Button (this);
            _MemeButton.Click += MemeClicked;
            _MemeButton.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.edit_options_meme));
            AddToolBarButton (_MemeButton);

            _DrawButton = new Button (this);
            _DrawButton.Click += DrawClicked;
            _DrawButton.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.edit_options_tool_draw));
            AddToolBarButton (_DrawButton);

            // The More button gets its handler even when it is not added to the toolbar, which
            // keeps the unhooking in OnDestroy uniform.
            _MoreButton = new Button (this);
            _MoreButton.Click += MoreClicked;
            _MoreButton.SetBackgroundDrawable (Resources.GetDrawable (Resource.Drawable.edit_options_more));
            // Under PlatformUtils.IsChina the external-editor entry point is not shown.
            if(!PlatformUtils.IsChina)
            {
                AddToolBarButton (_MoreButton);
            }
        }

        // When OnCreate finished early because no image was found, _EditorCanvasView is null and
        // the buttons were never created, so the null check also skips unhooking them.
        protected override void OnDestroy()
        {
            base.OnDestroy ();

            if (_EditorCanvasView != null) 
            {
                _EditorCanvasView.Dispose ();
                _EditorCanvasView = null;
                _StickerButton.Click -= StickerClicked;
                _TextButton.Click -= TextClicked;
                _MemeButton.Click -= MemeClicked;
                _DrawButton.Click -= DrawClicked;
                _MoreButton.Click -= MoreClicked;
            }
        }

        // Every button gets the same square size from EditorBaseActivity, followed by a spacer.
        protected void AddToolBarButton(View button)
        {
            button.LayoutParameters = new LinearLayout.LayoutParams(Droid.EditorBaseActivity.ToolbarButtonSize, Droid.EditorBaseActivity.ToolbarButtonSize);
            _Toolbar.AddView(button);
            _Toolbar.AddView(new Droid.EditorBaseActivity.ButtonSpacerView(this));
        }

        // The whole canvas is stored as JSON so OnCreate can rebuild it without touching storage.
        // The parent reference is written only when present; otherwise GetByteArray returns null
        // on restore.
        protected override void OnSaveInstanceState (Bundle outState)
        {
            base.OnSaveInstanceState(outState);
            outState.PutString(ExtraCanvasJson, _EditorCanvasView.CanvasData().SerializeData());
            if(_FlattenedImageUri != null)
            {
                outState.PutParcelable(ExtraImageUri, _FlattenedImageUri);
            }

            outState.PutBoolean(ExtraChangesMade, _ChangesMade);
            outState.PutLong(ExtraFeedId, _FeedId);
            if(_ParentReferenceId != null)
            {
                outState.PutByteArray("parentReferenceId", _ParentReferenceId);
            }
        }

        protected override void OnResume ()
        {
            base.OnResume ();
        }

        protected override void OnPause ()
        {
            base.OnPause ();
        }

        // Each toolbar handler opens one internal editor activity with the current canvas.
        private void StickerClicked(object sender, EventArgs e)
        {
            LaunchEditorApp(typeof (StickerAppActivity));
        }

        private void TextClicked(object sender, EventArgs e)
        {
            LaunchEditorApp(typeof(TextAppActivity));
        }

        private void MemeClicked(object sender, EventArgs e)
        {
            LaunchEditorApp(typeof(MemeAppActivity));
        }

        private void DrawClicked(object sender, EventArgs e)
        {
            LaunchEditorApp(typeof(DrawingAppActivity));
        }

        // Flattens the current canvas to EditInPlacePath and remembers the URI, so the picker's
        // intents and a later external result point at that file.
        private void MoreClicked(object sender, EventArgs e)
        {
            var fileUri = _EditorCanvasView.SaveCanvasToFile(EditInPlacePath);
            _FlattenedImageUri = Uri.Parse(fileUri.AbsoluteUri);

            var intents = GetEditorIntents().ToArray();

            var dialog = IntentPickerGridFragment.GetInstance(intents);
            dialog.Show(FragmentManager, "dialog");
        }

        // The three request-code checks are independent; results other than Ok are ignored.
        protected override void OnActivityResult (int requestCode, Result resultCode, Intent intent)
        {
            if(requestCode == RequestInternalEditor && resultCode == Result.Ok)
            {
                // The internal editor returns a full canvas JSON that replaces the current canvas
                // wholesale.
                var canvasJson = intent.GetStringExtra(ExtraCanvasJson);
                var data = CanvasData.LoadData(canvasJson);
                _EditorCanvasView.SetCanvasData(data);

                _ChangesMade = true;
                // Resetting _WasNotDownloaded lets the download item save the new edit.
                _WasNotDownloaded = true;
            }

            if(requestCode == RequestExternalEditor && resultCode == Result.Ok)
            {
                // An external editor may return no data; the flattened file is then read back from
                // _FlattenedImageUri as if it had been edited in place.
                if(intent != null && intent.Data != null)
                {
                    _FlattenedImageUri = intent.Data;
                }

                // Uses the same resize-and-hash steps as OnCreate. The external result becomes a
                // new flat background, and the previous canvas layers are replaced.
                var imagePath = new System.Uri(_FlattenedImageUri.ToString());
                var thumbnailImage = PlatformUtils.ResizeImage(imagePath, 540, false, false);
                if(thumbnailImage == null)
                {
                    PlatformTasks.Toast (this, Catalog.GetString("Image not found for editing."));
                    return;
                }
                var thumbnailHash = AppSupport.Shared.SaveAndHashBlob(thumbnailImage.Image);
                var fullImage = PlatformUtils.ResizeImage(imagePath, 1920, false, false);
                if(fullImage == null)
                {
                    PlatformTasks.Toast (this, Catalog.GetString("Image not found for editing."));
                    return;
                }
                var fullImageHash = AppSupport.Shared.SaveAndHashBlob(fullImage.Image);

                // The feed again comes from the launching intent's extra, not from _FeedId.
                IPictureObj ret = new DbObj
                    {
                        ThumbnailHash = thumbnailHash,
                        FullSizeHash = fullImageHash,
                        FullSizeHeight = fullImage.Height,
                        FullSizeWidth = fullImage.Width,
                        FeedId = Intent.GetLongExtra(ExtraFeedId, 0)
                    };

                // The frame follows the new image, because an external editor may have changed its
                // size.
                _Frame.X = fullImage.Width;
                _Frame.Y = fullImage.Height;

                var imageEntity = new ImageEntity(_Origin, _Frame, 0, ret);

                var canvasData = new CanvasData(imageEntity);

                _EditorCanvasView.SetCanvasData(canvasData);

                _ChangesMade = true;
                _WasNotDownloaded = true;
            }

            if(requestCode == RequestPickGroupForSharing && resultCode == Result.Ok)
            {
                // The returned data URI is mapped to a feed through OSMContentProvider. The send
                // is started but not awaited, and DieOnException handles its failures.
                var shareUri = intent.Data;
                var feed = Droid.OSMContentProvider.FeedForUri(Core.App.Shared.Storage, shareUri);
                _EditorCanvasView.SendToFeedAsync(feed.Id).DieOnException();

                SetResult(Result.Ok);
                var toast = Catalog.Format(Catalog.GetString("Shared with {0}"), feed.Name);
                PlatformTasks.Toast (this, toast);
                // Cleared so that a following back press does not ask to discard changes.
                _ChangesMade = false;
            }
        }

        /// <summary>
        /// retrieve the actually-stored size on record.
        /// </summary>
        /// <param name="obj">The picture we're editing</param>
        /// <returns>the actual size of the picture we're editing</returns>
        private Vec2 GetImageSize(IPictureObj obj)
        {
            // Prefers the full-size blob and falls back to the thumbnail; if neither exists it
            // goes back to the full-size hash. When only the thumbnail exists, the size returned
            // is the thumbnail's, not the full image's.
            var imageBlobHash = obj.FullSizeHash;
            if(!AppSupport.Shared.IsBlobAvailable(imageBlobHash))
            {
                imageBlobHash = obj.ThumbnailHash;

                if(!AppSupport.Shared.IsBlobAvailable(imageBlobHash))
                {
                    imageBlobHash = obj.FullSizeHash;
                }
            }

            // .Result blocks until the path is known. InJustDecodeBounds reads only the header, so
            // OutWidth and OutHeight are filled without allocating pixels.
            var path = AppSupport.Shared.GetBlobPath(null, imageBlobHash, true).Result;
            var options = new BitmapFactory.Options();
            options.InJustDecodeBounds = true;
            BitmapFactory.DecodeFile(path, options);
            return new Vec2(options.OutWidth, options.OutHeight);
        }

        private void SaveImageToDevice()
        {
            // Flattens with a null path rather than EditInPlacePath, asks the gallery helper to
            // save the picture as jpg, and marks the edit as downloaded.
            new DispatchAdapter().Invoke(() =>
            {
                var savePath = _EditorCanvasView.SaveCanvasToFile(null);
                var saveUri = Uri.Parse(savePath.AbsoluteUri);
                Droid.SideSwipeGalleryActivity.SavePictureToDevice(this, saveUri, "jpg");
                _WasNotDownloaded = false;
                PlatformTasks.Toast(this, Catalog.GetString("Saved picture to device."));
                SetResult(Result.Ok);
            });
        }

        // Offers three send routes, or two when the current feed cannot be found. async void means
        // the caller does not wait and cannot see failures.
        private async void SendEdits()
        {
            var recipientString = string.Empty;
            var picSendToOtherChatFeedString = Catalog.GetString("Send to other chat...");
            var picSendToExternalApp = Catalog.GetString("Open with...");

            // GetCurrentFeed runs under the storage lock with _FeedId; a null result drops the
            // direct-send option.
            var defaultRecipient = Core.App.Shared.Storage.Locked<Feed, Core.AppModel.AppStorageContext>(GetCurrentFeed);

            string[] options;
            if (defaultRecipient == null)
            {
                picSendToOtherChatFeedString = Catalog.GetString("Send to chat...");
                options = new[]
                    {
                        picSendToOtherChatFeedString,
                        picSendToExternalApp
                    };
            }
            else
            {
                recipientString = 
                    Catalog.Format(Catalog.GetString("Send to '{0}'"), defaultRecipient.Name);
                
                options = new[]
                    {
                        recipientString,
                        picSendToOtherChatFeedString,
                        picSendToExternalApp
                    };
            }
            // Any exception from the selection dialog or a branch is caught and discarded here.
            try
            {
                var shareAction = await PlatformTasks.OptionsSelection(this, Catalog.GetString("Send Picture"),
                    options);

                // The branch is chosen by comparing the selected label with the stored strings.
                // For example, with a default recipient named Team, index 1 selects "Send to other
                // chat..." and takes the second branch.
                var action = options[shareAction];

                // The result is set and the changes flag cleared before any branch runs, including
                // the routes that only hand the file to another activity.
                _ChangesMade = false;
                SetResult(Result.Ok);

                if(action == recipientString)
                {
                    // Sends the canvas to the current feed with the parent reference, then closes
                    // without awaiting the send.
                    _EditorCanvasView.SendToFeedAsync(_FeedId, _ParentReferenceId).DieOnException();
                    Finish();
                }
                else if(action == picSendToOtherChatFeedString)
                {
                    var outUri = Uri.Parse(_EditorCanvasView.SaveCanvasToFile(EditInPlacePath).AbsoluteUri);
                    var iSend = new Intent(Intent.ActionSend);
                    iSend.SetType("image/jpeg");
                    iSend.PutExtra(Intent.ExtraStream, outUri);
                    // SetPackage restricts the share intent to this app's own activities.
                    iSend.SetPackage(PackageName);
                    StartActivity(iSend);
                }
                else if(action == picSendToExternalApp)
                {
                    var outUri = Uri.Parse(_EditorCanvasView.SaveCanvasToFile(EditInPlacePath).AbsoluteUri);
                    var iSend = new Intent(Intent.ActionSend);
                    iSend.SetType("image/jpeg");
                    iSend.PutExtra(Intent.ExtraStream, outUri);
                    iSend.PutExtra(Intent.ExtraSubject, Catalog.GetString("Picture from Omlet"));
                    iSend.PutExtra(Intent.ExtraText, Catalog.GetString("Picture sent from Omlet chat."));

                    // The chooser lets the user pick any app that accepts an image/jpeg stream.
                    var share = Intent.CreateChooser(iSend, Catalog.GetString("Share Picture"));
                    StartActivity(share);
                }
            }
            catch 
            {
                
            }
            
        }

        // Starts an internal editor with the serialized canvas; its JSON reply arrives under
        // RequestInternalEditor. Passing (0,0) to OverridePendingTransition turns off the
        // transition animation.
        private void LaunchEditorApp(System.Type activity)
        {
            Intent picsay = new Intent(ApplicationContext, activity);
            picsay.PutExtra(ExtraCanvasJson, _EditorCanvasView.CanvasData().SerializeData());
            StartActivityForResult(picsay, RequestInternalEditor);
            OverridePendingTransition(0, 0);
        }

        // Closing also turns off the transition animation.
        public override void Finish()
        {
            base.Finish ();
            OverridePendingTransition (0, 0);
        }

        // A single fixed file in the external temp directory. The launch copy, MoreClicked and
        // both send routes all overwrite it.
        private static string EditInPlacePath
        {
            get { return string.Format("{0}/edit.jpg", PlatformUtils.AppDataDirectoryExternalTmp); }
        }

        // When launched with IN_PLACE, only the take-picture item is shown; otherwise the send and
        // download items are shown.
        public override bool OnCreateOptionsMenu (Android.Views.IMenu menu)
        {
            MenuInflater.Inflate (Resource.Menu.edit_image_menu, menu);
            var inPlace = Intent.HasCategory("zaldaria.intent.category.IN_PLACE");

            menu.FindItem (Resource.Id.edit_image_take_pic).SetVisible(inPlace);
            menu.FindItem (Resource.Id.edit_image_send_pic).SetVisible(!inPlace);
            menu.FindItem (Resource.Id.edit_image_download).SetVisible(!inPlace);

            return base.OnCreateOptionsMenu (menu);
        }

        public override bool OnOptionsItemSelected(Android.Views.IMenuItem item)
        {
            switch(item.ItemId)
            {
                case Android.Resource.Id.Home:
                OnBackPressed();
                break;
                case Resource.Id.edit_image_download:
                    // Saves only when there are edits that have not been downloaded yet. After a
                    // save, pressing again toasts until an editor result sets both flags back to
                    // true.
                    if (_ChangesMade && _WasNotDownloaded) 
                    {
                        SaveImageToDevice();
                        _ChangesMade = false;
                    } 
                    else 
                    {
                        PlatformTasks.Toast(this, Catalog.GetString("Picture already saved"));
                    }
                break;
                case Resource.Id.edit_image_send_pic:
                    SendEdits();
                    break;
                case Resource.Id.edit_image_take_pic:
                // In-place return: edits are refused when the target path resolves inside the app
                // data directory. Otherwise the flattened canvas is written over Intent.Data.Path
                // and the same URI is returned. Without changes the result is Canceled, and all
                // three cases then finish.
                if (_ChangesMade && IsInsideAppDataDir(Intent.Data.Path)) {
                    Logger.WriteLine("Refusing to write edited image into application data directory.");
                    SetResult(Result.Canceled);
                } else if (_ChangesMade) {
                    var intent = new Intent();
                    _EditorCanvasView.SaveCanvasToFile(Intent.Data.Path);
                    intent.SetData(Intent.Data);
                    SetResult(Result.Ok, intent);
                } else {
                    SetResult(Result.Canceled);
                }
                Finish();
                break;
                default:
                return base.OnOptionsItemSelected (item);
            }
            return true;
        }

        // With unsaved edits, the activity finishes only if the confirmation task completes
        // uncancelled with true; the result is still Ok in that case.
        public override void OnBackPressed()
        {
            if(_ChangesMade)
            {
                var title = Catalog.GetString("Discard changes?");
                var message = Catalog.GetString("Are you sure you want to discard your changes?");

                PlatformTasks.ConfirmationDialog(
                    this, title, message, "Cancel", "OK")
                    .ContinueWith(t =>
                       {
                           if (!t.IsCanceled && t.Result) 
                           {
                               SetResult(Result.Ok);
                               Finish();
                           }
                       }, TaskScheduler.FromCurrentSynchronizationContext()).DieOnException();
            }
            else
            {
                Finish();
            }
        }

        // Collects explicit intents for every other activity handling EDIT with IN_PLACE, then
        // every handler of the custom EDIT action, and finally one intent each from
        // GetPicsayIntent and GetAviaryIntent. Both of those are called with true, so they never
        // add null.
        private List<Intent> GetEditorIntents()
        {
            var intentList = new List<Intent>(RequestInternalEditor);

            Intent editInIntent = new Intent( "android.intent.action.EDIT" );
            editInIntent.AddCategory( "zaldaria.intent.category.IN_PLACE" );
            editInIntent.SetDataAndType( _FlattenedImageUri, "image/jpeg" );

            var activities = PackageManager.QueryIntentActivities(editInIntent, PackageInfoFlags.MatchDefaultOnly);
            foreach(ResolveInfo r in activities)
            {
                var i = new Intent(editInIntent);
                var c = new ComponentName(r.ActivityInfo.ApplicationInfo.PackageName, r.ActivityInfo.Name);

                // This activity also matches its own EDIT filter, so it is skipped by comparing
                // the package name and the Java class name of this type.
                if(c.PackageName == PackageName && c.ClassName == Java.Lang.Class.FromType(typeof(EditorHubActivity)).Name)
                {
                    continue;
                }
                i.SetComponent(c);
                intentList.Add(i);
            }

            // The second query uses the custom action and has no category.
            editInIntent = new Intent( "zaldaria.intent.action.EDIT" );
            editInIntent.SetDataAndType( _FlattenedImageUri, "image/jpeg" );

            activities = PackageManager.QueryIntentActivities(editInIntent, PackageInfoFlags.MatchDefaultOnly);
            foreach(ResolveInfo r in activities)
            {
                var i = new Intent(editInIntent);
                var c = new ComponentName(r.ActivityInfo.ApplicationInfo.PackageName, r.ActivityInfo.Name);

                if(c.PackageName == PackageName && c.ClassName == Java.Lang.Class.FromType(typeof(EditorHubActivity)).Name)
                {
                    continue;
                }
                i.SetComponent(c);
                intentList.Add(i);
            }
            intentList.Add(GetPicsayIntent(true));
            intentList.Add(GetAviaryIntent(true));

            return intentList;
        }

        /// <summary>
        /// Gets the picsay intent.
        /// </summary>
        /// <returns>The picsay edit intent.</returns>
        /// <param name="linkToMarket">If set to <c>true</c> link to market.</param>
        private Intent GetPicsayIntent(bool linkToMarket = false)
        {
            var editInIntent = new Intent("android.intent.action.EDIT");
            editInIntent.SetDataAndType(Uri.Parse("file://" + EditInPlacePath), "image/jpeg");
            var pm = PackageManager;
            var activities = pm.QueryIntentActivities(editInIntent, PackageInfoFlags.MatchDefaultOnly);
            foreach(ResolveInfo r in activities)
            {
                var pName = r.ActivityInfo.PackageName;
                if(pName.StartsWith(PicsayPackagePrefix, StringComparison.OrdinalIgnoreCase))
                {
                    var picSayIntent = new Intent();
                    picSayIntent.SetAction(Intent.ActionEdit);
                    picSayIntent.SetPackage(pName);
                    picSayIntent.SetDataAndType(_FlattenedImageUri, "image/jpeg");
                    return picSayIntent;
                }
            }

            if(linkToMarket)
            {
                var marketIntent = new Intent(Intent.ActionView);
                marketIntent.SetData(Uri.Parse("http://play.google.com/store/apps/details?id=com.shinycore.picsayfree"));
                
                // The store-link fallback is a LabeledIntent carrying this app's label and icon
                // resources, which is how AppIconView can show it.
                return new LabeledIntent(marketIntent, PackageName, Resource.String.picsay_name, Resource.Drawable.ic_menu_picsay);
            }

            return null;
        }

        /// <summary>
        /// Gets the aviary.
        /// </summary>
        /// <returns>The Aviary edit intent.</returns>
        /// <param name="linkToMarket">If set to <c>true</c> link to market.</param>
        private Intent GetAviaryIntent(bool linkToMarket = false)
        {
            // The tool names are passed as a string array extra on the query intent itself.
            string[] tools = { "STICKERS", "MEME", "TEXT", "DRAWING", "BORDERS", "COLOR_SPLASH", "CROP", "ADJUST", "ENHANCE", "EFFECTS", "TILT_SHIFT" };

            var aviaryIntent = new Intent("aviary.intent.action.EDIT");
            aviaryIntent.PutExtra("app-id", PackageName);
            aviaryIntent.SetType("image/*");
            aviaryIntent.PutExtra("tools-list", tools);

            var activities = PackageManager.QueryIntentActivities(aviaryIntent, PackageInfoFlags.MatchDefaultOnly);
            // The first resolved activity's package wins. The query intent is then narrowed to
            // that package and returned, so the loop never runs a second iteration.
            foreach(ResolveInfo r in activities)
            {
                var pName = r.ActivityInfo.PackageName;
                aviaryIntent.SetPackage(pName);
                aviaryIntent.SetDataAndType(_FlattenedImageUri, "image/jpeg");
                return aviaryIntent;
            }

            if(linkToMarket)
            {
                var aviaryMarketIntent = new Intent(Intent.ActionView);
                aviaryMarketIntent.SetData(Uri.Parse("http://play.google.com/store/apps/details?id=com.aviary.android.feather"));
                
                return new LabeledIntent(aviaryMarketIntent, PackageName, "Aviary", Resource.Drawable.ic_menu_aviary);
            }

            return null;
        }

        // Compares canonical paths, which resolves ".." segments and links. For example, with data
        // dir /d/app, the target /d/app/f/x.jpg is inside, while /d/app2/x.jpg is not, because the
        // separator is appended before StartsWith. Any failure counts as inside, so the write is
        // refused.
        private bool IsInsideAppDataDir(string path)
        {
            try
            {
                var target = new Java.IO.File(path).CanonicalPath;
                var dataDir = new Java.IO.File(ApplicationInfo.DataDir).CanonicalPath;
                return target == dataDir || target.StartsWith(dataDir + Java.IO.File.Separator, StringComparison.Ordinal);
            }
            catch (Exception)
            {
                return true;
            }
        }

        // Storage delegate for SendEdits; it returns the feed looked up by _FeedId.
        private Feed GetCurrentFeed(Core.AppModel.AppStorageContext sc)
        {
            return sc.GetObjectById<Feed>(_FeedId);
        }

        // Grid dialog that lists the editor intents as app icons. Its arguments live in a private
        // field and are copied into outState, so a recreated fragment recovers them in OnCreate.
        // The empty constructor lets the framework recreate it.
        private class IntentPickerGridFragment : StateLossDialogFragment, AdapterView.IOnItemClickListener
        {
            const string ExtraIntents = "intents";
            private Bundle _Arguments;
            private List<Intent> _Intents;

            public IntentPickerGridFragment()
            {
                
            }

            /// <summary>
            /// The intents are stored as a parcelable array under ExtraIntents.
            /// </summary>
            public static IntentPickerGridFragment GetInstance(Intent[] intents)
            {               
                var b = new Bundle ();
                b.PutParcelableArray(ExtraIntents, intents);
                return new IntentPickerGridFragment{
                    _Arguments = b,
                };
            }

            public override void OnCreate (Bundle savedInstanceState)
            {
                base.OnCreate (savedInstanceState);
                if(savedInstanceState != null)
                {
                    _Arguments = savedInstanceState;
                }
            }

            /// <summary>
            /// The dialog is dismissed on pause, so it does not survive the host going to the
            /// background.
            /// </summary>
            public override void OnPause ()
            {
                base.OnPause ();
                Dismiss ();
            }


            public override void OnSaveInstanceState(Bundle outState)
            {
                base.OnSaveInstanceState(outState);
                outState.PutAll(_Arguments);
            }
            /// <summary>
            /// Builds a two-column grid; each parcelable is converted back with "as Intent" before
            /// reaching the adapter.
            /// </summary>
            public override Dialog OnCreateDialog(Bundle savedInstanceState)
            {
                var grid = new GridView (Activity);
                grid.NumColumns = 2;
                grid.StretchMode = StretchMode.ColumnWidth;
                grid.OnItemClickListener = this;
                grid.SetPadding (10, 20, 10, 20);
                grid.LayoutParameters = new AbsListView.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);

                var intentObjects = _Arguments.GetParcelableArray(ExtraIntents);
                _Intents = new List<Intent>(intentObjects.Length);
                foreach(var i in intentObjects)
                {
                    _Intents.Add(i as Intent);
                }

                grid.Adapter = new AppIconAdapter(_Intents);

                var builder = new AlertDialog.Builder(Activity).SetView(grid);
                
                return builder.Create();
            }

            /// <summary>
            /// Copies the tapped intent and starts it from the host activity with
            /// RequestExternalEditor, so the edited image returns to
            /// EditorHubActivity.OnActivityResult.
            /// </summary>
            public void OnItemClick(AdapterView parent, View view, int position, long id)
            {
                var i = new Intent(_Intents[position]);
                Activity.StartActivityForResult(i, RequestExternalEditor);
                Dismiss();
            }

            /// <summary>
            /// Recycles cells: it creates an AppIconView when there is no convertView, and
            /// otherwise re-points the existing one at the new intent.
            /// </summary>
            class AppIconAdapter : BaseAdapter
            {
                private readonly List<Intent> _Intents;

                public AppIconAdapter(List<Intent> intents)
                {
                    _Intents = intents;
                }

                public override int Count 
                {
                    get
                    {
                        return _Intents.Count;
                    }
                }

                public override Object GetItem (int position)
                {
                    return _Intents[position];
                }

                public override long GetItemId (int position)
                {
                    return position;
                }

                public override View GetView (int position, View convertView, ViewGroup parent)
                {
                    AppIconView ret;
                    if (convertView == null) 
                    {
                        ret = new AppIconView(parent.Context, _Intents[position]);
                        var pad = PlatformUtils.ConvertDipToPix(EditorHubActivity.RequestInternalEditor);
                        ret.SetPadding(pad, pad, pad, pad);
                    } 
                    else 
                    {
                        ret = (AppIconView)convertView;
                        ret.SetIntent(_Intents[position]);
                    }

                    return ret;
                }
            }
        }

        // Vertical cell showing an app icon above a single-line label.
        private sealed class AppIconView : LinearLayout
        {
            private readonly ImageView _Image;
            private readonly TextView _Label;

            public AppIconView(Context context, Intent app) : base (context)
            {
                Orientation = Orientation.Vertical;
                SetGravity(GravityFlags.CenterHorizontal);

                _Label = new TextView(base.Context);
                _Label.Gravity = GravityFlags.CenterHorizontal;
                _Label.SetTextColor(Color.Black);
                _Label.SetSingleLine(true);
                _Label.SetTextSize(Android.Util.ComplexUnitType.Sp, 14);

                _Image = new ImageView(base.Context);
                var i = PlatformUtils.ConvertDipToPix(60);
                // Creates a 60dp square image with layout weight 1.
                _Image.LayoutParameters = new LayoutParams(i, i, 1);

                AddView(_Image);
                AddView(_Label);
                SetIntent(app);
            }

            /// <summary>
            /// A LabeledIntent supplies its own label and icon. Other intents use the first
            /// resolving activity's label and icon; if none resolves, the label becomes null and
            /// any previous icon on a recycled cell stays.
            /// </summary>
            public void SetIntent(Intent app)
            {
                string packageName = null;
                Drawable icon = null;

                if(app is LabeledIntent)
                {
                    var labeledIntent = (LabeledIntent) app;
                    packageName = labeledIntent.LoadLabel(Context.PackageManager);
                    icon = labeledIntent.LoadIcon(Context.PackageManager);
                }
                else
                {
                    var pm = Context.PackageManager;
                    var activities = pm.QueryIntentActivities(app, PackageInfoFlags.MatchDefaultOnly);
                    foreach(var r in activities)
                    {
                        packageName = r.LoadLabel(pm);
                        icon = r.LoadIcon(pm);
                        break;
                    }

                }
                _Label.Text = packageName;
                if(icon != null)
                {
                    _Image.SetImageDrawable(icon);
                }
            }
        }

    }
}
