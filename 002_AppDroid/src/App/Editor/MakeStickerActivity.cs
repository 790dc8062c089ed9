/*
 * Runs a screen where the user paints the part of a picture to keep as a sticker, then passes the
 * result to a preview screen. The static starters first get the picture: either a stored object's
 * full-size blob, downloaded if needed, or a downsized local file that can be imported directly
 * when it already has transparency. They copy it to a fixed temp file and launch this activity
 * with that file as the intent data. OnCreate builds the brush-size buttons, loads the picture
 * into an EraseLayout and selects a brush, and the pen, eraser and size buttons then drive that
 * layout's erase view. Saving reads the painted bitmap on a background task, rejects a fully
 * transparent result, writes a PNG and opens MakeStickerPreview, whose Ok result finishes this
 * activity with Ok.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Views;
using Android.Widget;
using Core;
using Core.Html;
using Core.Model;
using Android.Media;
using Android.Content.Res;
using App.Droid;
using CropImageLib;
using Uri = Android.Net.Uri;
using Resource = App.Droid.Resource;

namespace App.Editor {

    /// <summary>
    /// ConfigurationChanges lists orientation, screen size, screen layout and keyboard changes, so
    /// Android delivers them to OnConfigurationChanged instead of recreating the activity. The
    /// erase layout, brush bitmaps and tooltip state therefore survive a rotation.
    /// </summary>
    [Activity (Label = "@string/make_sticker", HardwareAccelerated=false, Exported=false, ConfigurationChanges=Android.Content.PM.ConfigChanges.KeyboardHidden|Android.Content.PM.ConfigChanges.Keyboard|Android.Content.PM.ConfigChanges.ScreenSize|Android.Content.PM.ConfigChanges.ScreenLayout|Android.Content.PM.ConfigChanges.Orientation)]
    public class MakeStickerActivity : BaseSherlockActivity,
        IContextProvider
    {
        /// <summary>
        /// Keys for the extras passed to MakeStickerPreview: the path of the PNG written by
        /// createCustomSticker, and its pixel width and height.
        /// </summary>
        public static string CUSTOM_STICKER_TEMP_PATH = "CUSTOM_STICKER_TEMP_PATH";
        public static string CUSTOM_STICKER_WIDTH = "CUSTOM_STICKER_WIDTH";
        public static string CUSTOM_STICKER_HEIGHT = "CUSTOM_STICKER_HEIGHT";

        /// <summary>
        /// Current editing surface, created by addEraseLayout and replaced there when a new image
        /// arrives. setSizePicker and the pen and eraser handlers reach through it to _EraseView,
        /// so it must be non-null before they run.
        /// </summary>
        private EraseLayout _EraseLayout;

        /// <summary>
        /// Request codes that OnActivityResult uses to tell the crop screen's result from the
        /// sticker preview's result.
        /// </summary>
        public const int REQUEST_CODE_CROP_IMAGE = 1;
        public const int REQUEST_CODE_PREVIEW_IMAGE = 2;

        private ImageButton _PenButton;
        private ImageButton _EraserButton;

        /// <summary>
        /// Parallel arrays indexed by size-button position 0 to 5: the brush radius in pixels, the
        /// button, and a normal and a highlighted circle bitmap, each with the Canvas that drew it.
        /// </summary>
        private int[] _pickerRadiusPxSizes;
        private ImageButton[] _sizePickers;
        private Bitmap[] _bmpBrushs;
        private Bitmap[] _bmpSelectedBrushs;
        private Canvas[] _canvasBrushs;
        private Canvas[] _canvasSelectedBrushs;

        /// <summary>
        /// When true, the picture goes through CropImage before the erase layout is built, and
        /// OnBackPressed reopens the crop screen instead of leaving. OnCreate assigns false before
        /// reading it.
        /// </summary>
        public bool doCropFirst
        {
            get;
            set;
        }

        private FrameLayout _PaintTipFrameLayout;
        private FrameLayout _GestureTipFrameLayout;

        /// <summary>
        /// Preference store holding "isShowSelectTip", which decides in OnCreate whether the
        /// gesture and paint tooltips appear.
        /// </summary>
        private AppPreferences _MakeStickerPrefs;

        private LinearLayout _Toolbar;

        public string LocalizedSelectTip {
            get {
                return Vernacular.Catalog.GetString ("Paint your desired sticker region.", "Make the part of the photo you want to make into a sticker ; https://translations.example/translation/2014_June_V1/MakeStickerActivity_49.jpg");
            }
        }

        public string LocalizedMoveTip {
            get {
                return Vernacular.Catalog.GetString ("Move", "Drag the photo around when making a sticker ; https://translations.example/translation/2014_June_V1/MakeStickerActivity_55.jpg");
            }
        }

        public string LocalizedZoomTip {
            get {
                return Vernacular.Catalog.GetString ("Zoom in/out", "Zoom in/out when making a sticker ; https://translations.example/translation/2014_June_V1/MakeStickerActivity_61.jpg");
            }
        }

        public string LocalizedSelectTitle {
            get {
                return Vernacular.Catalog.GetString ("Select region", "https://translations.example/translation/2014_June_V1/MakeStickerActivity_67.jpg");
            }
        }

        /// <summary>
        /// Starts editing a stored object's picture. It passes no path, so the full-size blob is
        /// located or downloaded first.
        /// </summary>
        public static void StartEditorActivity(IContextProvider context, long objId, int requestCode)
        {
            StartStickerActivityInternal(context, objId, requestCode);
        }

        /// <summary>
        /// Because the method is async void, the caller cannot await it or observe its failures.
        /// When the image has no transparency there is no await, and the whole method runs
        /// synchronously.
        /// </summary>
        public static async void StartLocalPicEditorActivity(IContextProvider context, string toEdit, int requestCode)
        {
            // The local file is downsized (2400 is passed to ResizeImage) and saved again; from
            // here on, toEdit names the saved copy, not the caller's file.
            toEdit = PlatformUtils.ResizeImage(new System.Uri(string.Format("file://{0}", toEdit)), 2400, false, false).SaveAsFile();
            var imageRef = PlatformUtils.GetDirectImageReference(BitmapFactory.DecodeFile(toEdit));
            // An image with transparent pixels may already be a finished sticker, so the user is
            // asked whether to import it as is. Cancelling the dialog throws
            // OperationCanceledException, which abandons the import without opening the editor.
            if(imageRef.HasAnyTransparency())
            {
                bool directImport;
                try {
                    directImport = await PlatformTasks.ConfirmationDialog(context,
                    Vernacular.Catalog.GetString("Import Sticker"),
                    Vernacular.Catalog.GetString("This image already has transparency, import it directly as a sticker?"),
                    Vernacular.Catalog.GetString("No", "Yes/No"),
                    Vernacular.Catalog.GetString("Yes", "Yes/No"));
                }
                catch(OperationCanceledException) {
                    return;
                }
                if(directImport) {
                    // Direct import skips the editor entirely. When the caller is the stickers
                    // fragment, its custom sticker picker is reopened.
                    MakeStickerPreview.SaveCustomSticker(context, toEdit);
                    imageRef.Cleanup();
                    var stickersFragment = context as StickersFragment;
                    if(stickersFragment != null)
                        stickersFragment.OpenCustomStickerPicker();
                    return;
                }
            }
            imageRef.Cleanup();
            // The editor always works on a copy at EditInPlacePath, and the source path is kept in
            // the static _toEdit for OnBackPressed. Object id 0 is sent because the picture
            // belongs to no stored object.
            File.Copy(toEdit, EditInPlacePath, true);
            Uri contentUri = Uri.Parse(string.Format("file://{0}", EditInPlacePath));
            _toEdit = toEdit;
            var context1 = context.GetContext();
            var sticker_intent = GetStickerIntent(context1, 0, contentUri, "image/jpeg");

            context1.StartActivityForResult(sticker_intent, requestCode);
        }

        /// <summary>
        /// Path of the most recent source picture. It is static because the starters set it before
        /// the activity exists, and each new edit overwrites it.
        /// </summary>
        static string _toEdit = string.Empty;

        /// <summary>
        /// Works in up to two passes. With no path, it reads the object and its feed under the
        /// storage lock. If the full-size blob is local, it takes the path directly and falls
        /// through to the launch. Otherwise it shows a cancellable progress dialog, waits for the
        /// download and calls itself again with the path.
        /// </summary>
        private static void StartStickerActivityInternal(IContextProvider context, long objId, int requestCode, string toEdit = null)
        {
            if(toEdit == null) {
                DbObj obj = null;
                Feed feed = null;
                Core.App.Shared.Storage.Locked(sc => { obj = sc.GetObjectById<DbObj>(objId); feed = sc.GetObjectById<Feed>(obj.FeedId); });

                // When the blob is available, .Result blocks the calling thread until GetBlobPath
                // returns the path.
                if(AppSupport.Shared.IsBlobAvailable(obj.FullSizeHash))
                    toEdit = AppSupport.Shared.GetBlobPath(feed.Identifier, obj.FullSizeHash, true).Result;
                else {
                    var tcs = PlatformTasks.ProgressDialog(
                        context,
                        Vernacular.Catalog.GetString("Please wait", "https://translations.example/translation/2014_June_V1/MakeStickerActivity_145.jpg"),
                        Vernacular.Catalog.GetString("Downloading high-resolution picture"),
                        true);
                    var blobTask = AppSupport.Shared.GetBlobPath(feed.Identifier, obj.FullSizeHash, true);
                    // The continuation runs on the current synchronization context, so the dialog
                    // and the activity launch happen there. A failed or cancelled download is only
                    // logged, and a progress dialog the user cancelled stops the launch; otherwise
                    // the dialog is closed and the second pass starts.
                    blobTask.ContinueWith(t => {
                        if(t.Exception != null || t.IsCanceled) {
                            Logger.WriteLine("GetBlobTask failure!");
                            return;
                        }
                        if(tcs.Task.IsCanceled) return;
                        tcs.TrySetResult(true);
                        StartStickerActivityInternal(context, objId, requestCode, t.Result);
                    }, TaskScheduler.FromCurrentSynchronizationContext()).IgnoreExceptions(true);
                }
            }

            // Reached at once with a given or locally available path, or on the recursive pass. It
            // is skipped on the first pass while a download is pending, because toEdit is still
            // null then.
            if(toEdit != null) {
                File.Copy(toEdit, EditInPlacePath, true);
                Uri contentUri = Uri.Parse(string.Format("file://{0}", EditInPlacePath));
                _toEdit = toEdit;
                var context1 = context.GetContext();
                var sticker_intent = GetStickerIntent(context1, objId, contentUri, "image/jpeg");
                context.StartActivityForResult(sticker_intent, requestCode);
            }
        }

        /// <summary>
        /// An ActionEdit intent with an explicit class targets this activity only, and OnCreate
        /// reads the image path back from its data URI.
        /// </summary>
        public static Intent GetStickerIntent(Context context, long objId, Uri contentUri, string mimeType)
        {
            Intent sticker_intent = new Intent(Intent.ActionEdit);
            sticker_intent.SetDataAndType(contentUri, mimeType);
            sticker_intent.SetClass(context, typeof(App.Editor.MakeStickerActivity));
            sticker_intent.PutExtra("zaldaria.intent.extra.OBJECT_ID", objId);
            return sticker_intent;
        }

        /// <summary>
        /// Both paths have fixed names in the external temp directory, so each edit overwrites the
        /// previous edit.jpg and each saved sticker overwrites custom_sticker_tmp.png.
        /// </summary>
        private static string EditInPlacePath {
            get { return string.Format("{0}/edit.jpg", PlatformUtils.AppDataDirectoryExternalTmp); }
        }

        private static string CustomStickerTempPath {
            get { return string.Format("{0}/custom_sticker_tmp.png", PlatformUtils.AppDataDirectoryExternalTmp); }
        }

        /// <summary>
        /// Order matters. drawSizePicker fills the picker arrays before setSizePicker reads them,
        /// and addEraseLayout creates _EraseLayout before setSizePicker(2) hands it a brush size;
        /// swapping either pair would dereference null.
        /// </summary>
        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            this.Title = LocalizedSelectTitle;
            ActionBar.Title = LocalizedSelectTitle;
            SetContentView(Resource.Layout.MakeSticker);
            drawSizePicker();
            _PenButton = (ImageButton)FindViewById(Resource.Id.pen_button);
            _PenButton.Click += usePen;
            _EraserButton = (ImageButton)FindViewById(Resource.Id.eraser_button);
            _EraserButton.Click += useEraser;
            // if doCropFirst is true, start CropImage.
            doCropFirst = false;
            // Intent.Data is expected to be a file URI as built by GetStickerIntent, and its Path
            // is used as a plain file path.
            string filePath = Intent.Data.Path;
            if(doCropFirst) {
                startCropImage(filePath);
            }
            else {
                addEraseLayout(filePath);
            }

            _MakeStickerPrefs = AppPreferences.Load("make_sticker_prefs");
            // The default is true, so the tips keep appearing until the user dismisses the paint
            // tip once.
            var isShowSelectTip = _MakeStickerPrefs.Get("isShowSelectTip", true);
            if(isShowSelectTip)
            {
                _Toolbar = FindViewById<LinearLayout>(Resource.Id.top_btns);
                _PaintTipFrameLayout = FindViewById<FrameLayout>(Resource.Id.paint_tip_layout);
                _GestureTipFrameLayout = FindViewById<FrameLayout>(Resource.Id.gesture_tip_layout);
                // Views report zero Width and Height until their first layout pass, so ShowToolTip
                // runs 400 ms later to read the toolbar's real size.
                new DispatchAdapter().InvokeDelayed(400, new Action(ShowToolTip));
            }
            // Index 2 preselects the middle-sized 21 dp brush.
            setSizePicker(2);
        }

        /// <summary>
        /// Sizes every tooltip view from the toolbar's measured size. For a 600x100 px toolbar, the
        /// paint image is 60 px tall, with a bottom margin of 60 and a left margin of 200. The text
        /// bubble is 360 px wide, with a bottom margin of 60+36=96 and a left margin of 100, and
        /// the gesture tip is 480x400, centred.
        /// </summary>
        void ShowToolTip()
        {
            int iconWidth = _Toolbar.Width;
            int iconHeight = _Toolbar.Height;

            int textLayoutHeight = iconHeight*3/5;

            FrameLayout.LayoutParams paramsTitleLayout = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.WrapContent, textLayoutHeight);
            paramsTitleLayout.Gravity = GravityFlags.Left | GravityFlags.Bottom;
            paramsTitleLayout.BottomMargin = iconHeight*3/5;
            paramsTitleLayout.LeftMargin = iconWidth/3;

            ImageView paintSelectView = new ImageView(this);
            paintSelectView.SetScaleType(ImageView.ScaleType.FitCenter);
            paintSelectView.SetBackgroundResource(Resource.Drawable.tooltip_paint);

            _PaintTipFrameLayout.AddView(paintSelectView, paramsTitleLayout);

            int indicatorWidth = iconWidth*3/5;
            int indicatorHeight = textLayoutHeight*3/5;
            paramsTitleLayout = new FrameLayout.LayoutParams(indicatorWidth, FrameLayout.LayoutParams.WrapContent);

            paramsTitleLayout.Gravity = GravityFlags.Left | GravityFlags.Bottom;
            paramsTitleLayout.BottomMargin = iconHeight*3/5 + indicatorHeight;
            paramsTitleLayout.LeftMargin = iconWidth/6;

            var tvIndicator = new TextView(this);
            tvIndicator.SetBackgroundResource(Resource.Drawable.tooltips_indicator);
            tvIndicator.Text = LocalizedSelectTip;
            tvIndicator.SetTextColor(Color.White);
            _PaintTipFrameLayout.AddView(tvIndicator, paramsTitleLayout);

            _PaintTipFrameLayout.Click += OnPaintTipFrameLayoutOnClick;
            // The paint tip starts hidden; the gesture tip comes first, and clicking it reveals
            // the paint tip.
            _PaintTipFrameLayout.Visibility = ViewStates.Gone;

            LayoutInflater inflater = (LayoutInflater) GetSystemService(Context.LayoutInflaterService);
            View gestureTipView = inflater.Inflate(Resource.Layout.MakeStickerGestureTip, null);

            paramsTitleLayout = new FrameLayout.LayoutParams(iconWidth*4/5, iconHeight*4);
            paramsTitleLayout.Gravity = GravityFlags.Center;
            _GestureTipFrameLayout.AddView(gestureTipView, paramsTitleLayout);

            ((TextView)FindViewById(Resource.Id.move_text)).Text = LocalizedMoveTip;
            ((TextView)FindViewById(Resource.Id.zoom_text)).Text = LocalizedZoomTip;
            _GestureTipFrameLayout.Click += OnGestureTipFrameLayoutOnClick;
        }

        /// <summary>
        /// Each tip handler detaches itself after one click, so later taps on the emptied frame do
        /// nothing.
        /// </summary>
        void OnGestureTipFrameLayoutOnClick(object sender, EventArgs e)
        {
            _GestureTipFrameLayout.Visibility = ViewStates.Gone;
            _GestureTipFrameLayout.Click -= OnGestureTipFrameLayoutOnClick;
            _PaintTipFrameLayout.Visibility = ViewStates.Visible;
        }

        void OnPaintTipFrameLayoutOnClick(object sender, EventArgs e)
        {
            // Persisting false is what stops both tips on later launches; dismissing only the
            // gesture tip does not.
            _MakeStickerPrefs.Edit().Set("isShowSelectTip", false).Save();
            _PaintTipFrameLayout.Visibility = ViewStates.Gone;
            _PaintTipFrameLayout.Click -= OnPaintTipFrameLayoutOnClick;
        }

        /// <summary>
        /// Builds the six brush-size buttons. Each circle's diameter is its dp value times the
        /// screen density, floored, and the stored radius is half of that by integer division. At
        /// density 1.5, the third entry gives 21*1.5=31.5, which floors to a 31 px circle with a 15
        /// px radius.
        /// </summary>
        private void drawSizePicker()
        {
            var resources = this.Resources;

            var radiusDeps = new int[] { 7, 14, 21, 28, 35, 42 };
            int numCircleTypes = 6;
            _sizePickers = new ImageButton[numCircleTypes];
            _sizePickers[0] = (ImageButton)FindViewById(Resource.Id.btn_stroke_0);
            _sizePickers[1] = (ImageButton)FindViewById(Resource.Id.btn_stroke_1);
            _sizePickers[2] = (ImageButton)FindViewById(Resource.Id.btn_stroke_2);
            _sizePickers[3] = (ImageButton)FindViewById(Resource.Id.btn_stroke_3);
            _sizePickers[4] = (ImageButton)FindViewById(Resource.Id.btn_stroke_4);
            _sizePickers[5] = (ImageButton)FindViewById(Resource.Id.btn_stroke_5);
            _bmpBrushs = new Bitmap[numCircleTypes];
            _canvasBrushs = new Canvas[numCircleTypes];
            Paint paint = new Paint();
            paint.AntiAlias = true;
            paint.FilterBitmap = true;
            // Unselected circles are a semi-transparent grey (alpha 153 of 255); selected ones are
            // an opaque blue.
            paint.Color = Color.Argb(153, 86, 86, 86);

            _bmpSelectedBrushs = new Bitmap[numCircleTypes];
            _canvasSelectedBrushs = new Canvas[numCircleTypes];
            Paint selectedPaint = new Paint();
            selectedPaint.AntiAlias = true;
            selectedPaint.FilterBitmap = true;
            selectedPaint.Color = Color.Argb(255, 56, 166, 203);
            int intervalSizeInDpToPx = 0;

            _pickerRadiusPxSizes = new int[numCircleTypes];
            for(var i = 0; i < numCircleTypes; i++) {
                _sizePickers[i].Click += selectSizePicker;
                intervalSizeInDpToPx = (int)Math.Floor(radiusDeps[i] * resources.DisplayMetrics.Density);
                _pickerRadiusPxSizes[i] = intervalSizeInDpToPx / 2;

                _bmpBrushs[i] = Bitmap.CreateBitmap(intervalSizeInDpToPx, intervalSizeInDpToPx, Bitmap.Config.Argb8888);
                _canvasBrushs[i] = new Canvas(_bmpBrushs[i]);
                // EraseColor clears the new bitmap to transparent, so only the drawn circle shows
                // on the button.
                _bmpBrushs[i].EraseColor(Color.Transparent);
                _canvasBrushs[i].DrawCircle(intervalSizeInDpToPx / 2, intervalSizeInDpToPx / 2, intervalSizeInDpToPx / 2, paint);
                // Buttons start with the unselected bitmap, and setSizePicker later swaps in the
                // highlighted one.
                _sizePickers[i].SetImageBitmap(_bmpBrushs[i]);

                _bmpSelectedBrushs[i] = Bitmap.CreateBitmap(intervalSizeInDpToPx, intervalSizeInDpToPx, Bitmap.Config.Argb8888);
                _canvasSelectedBrushs[i] = new Canvas(_bmpSelectedBrushs[i]);
                _bmpSelectedBrushs[i].EraseColor(Color.Transparent);
                _canvasSelectedBrushs[i].DrawCircle(intervalSizeInDpToPx / 2, intervalSizeInDpToPx / 2, intervalSizeInDpToPx / 2, selectedPaint);
            }
        }

        /// <summary>
        /// The erase view is resumed only once a layout exists; before addEraseLayout it is null.
        /// </summary>
        protected override void OnResume()
        {
            base.OnResume();
            if(_EraseLayout != null)
                _EraseLayout._EraseView.resume();
        }

        /// <summary>
        /// Releases the brush bitmaps' pixel memory and unhooks the click handlers. Bitmaps that
        /// are already recycled or null are skipped.
        /// </summary>
        protected override void OnDestroy()
        {
            base.OnDestroy();
            _PenButton.Click -= usePen;
            _EraserButton.Click -= useEraser;

            for (int i = 0; i < _sizePickers.Length; i++) {
                _sizePickers[i].Click -= selectSizePicker;
                if (_bmpBrushs[i] != null && !_bmpBrushs[i].IsRecycled) {
                    _bmpBrushs[i].Recycle();
                    _bmpBrushs[i] = null;
                }
                if (_bmpSelectedBrushs[i] != null && !_bmpSelectedBrushs[i].IsRecycled) {
                    _bmpSelectedBrushs[i].Recycle ();
                    _bmpSelectedBrushs[i] = null;
                }
            }
        }

        /// <summary>
        /// Hands the file to CropImage, asking for output scaled to 1024x768 without scaling up.
        /// The result returns to OnActivityResult under REQUEST_CODE_CROP_IMAGE, with the cropped
        /// file in the "image-path" extra.
        /// </summary>
        private void startCropImage(string filePath)
        {
            Intent intent = new Intent(this, typeof(CropImage));
            intent.PutExtra("image-path", filePath);
            intent.PutExtra("aspectX", 0);
            intent.PutExtra("aspectY", 0);
            intent.PutExtra("outputX", 1024);
            intent.PutExtra("outputY", 768);
            intent.PutExtra("scale", true);
            intent.PutExtra("scaleUpIfNeeded", false);
            StartActivityForResult(intent, REQUEST_CODE_CROP_IMAGE);
        }

        /// <summary>
        /// Highlights only the chosen button, sends its pixel radius to the erase view and reverts
        /// all other buttons. An index outside 0 to 5 highlights nothing and leaves the brush size
        /// unchanged.
        /// </summary>
        private void setSizePicker(int index)
        {
            for(var i = 0; i < _sizePickers.Length; i++) {
                if(i == index) {
                    _sizePickers[i].SetImageBitmap(_bmpSelectedBrushs[i]);
                    var brushSize = _pickerRadiusPxSizes[i];
                    _EraseLayout._EraseView.setBrushSize(brushSize);
                }
                else {
                    _sizePickers[i].SetImageBitmap(_bmpBrushs[i]);
                }
            }
        }

        private void selectSizePicker(object sender, System.EventArgs args)
        {
            // The index comes from the button's Tag text; a non-numeric Tag makes Convert.ToInt32
            // throw FormatException.
            string sizeTag = (string)((ImageView)sender).Tag;
            setSizePicker(Convert.ToInt32(sizeTag));
        }

        /// <summary>
        /// The pen and eraser handlers swap the two buttons' highlight icons and switch the erase
        /// view's mode to match.
        /// </summary>
        private void usePen(object sender, System.EventArgs args)
        {
            _PenButton.SetImageResource(Resource.Drawable.brush_highlight);
            _EraserButton.SetImageResource(Resource.Drawable.eraser_normal);
            _EraseLayout._EraseView.usePen();
        }

        private void useEraser(object sender, System.EventArgs args)
        {
            _PenButton.SetImageResource(Resource.Drawable.brush_normal);
            _EraserButton.SetImageResource(Resource.Drawable.eraser_highlight);
            _EraseLayout._EraseView.useEraser();
        }

        /// <summary>
        /// Shows a progress dialog, then does the pixel work in a task. The outer catch sees only
        /// exceptions raised while starting the task; failures inside the task reach the
        /// continuation instead.
        /// </summary>
        private void createCustomSticker()
        {
            try{
                var progressDialog = PlatformTasks.ProgressDialog(this,
                        Vernacular.Catalog.GetString("Please wait"),
                        Vernacular.Catalog.GetString("Producing the sticker...", "https://translations.example/translation/2014_June_V1/MakeStickerActivity_428.jpg"));
                OSMTask.Factory.StartNew(() => {
                        var stickerImage = _EraseLayout._EraseView.getCenterResultBitmap();
                        var pixels = new int[stickerImage.Width * stickerImage.Height];
                        stickerImage.GetPixels(pixels, 0, stickerImage.Width, 0, 0, stickerImage.Width, stickerImage.Height);

                        var allZeroAlpha = true;
                        foreach (var pixel in pixels) {
                            // pixel is an int and the mask is a uint, so C# widens both to long
                            // and the masked value stays non-negative. For example, pixel
                            // 0x80FF0000 (negative as an int) gives 0x80000000 >> 24 = 128. The
                            // scan stops at the first pixel that is not fully transparent.
                            var alpha = (pixel & 0xFF000000) >> 24;
                            if (alpha != 0) {
                                allZeroAlpha = false;
                                break;
                            }
                        }

                        // A fully transparent result means nothing was painted, so the user is
                        // asked to select a region and no file is written.
                        if (allZeroAlpha) {
                            progressDialog.TrySetResult(true);
                            PlatformTasks.AlertDialog(this,
                                Vernacular.Catalog.GetString("Couldn't make sticker"),
                                Vernacular.Catalog.GetString("Please select any region first."))
                                    .DieOnException();
                            if (stickerImage != null && !stickerImage.IsRecycled) {
                                stickerImage.Recycle();
                                stickerImage = null;
                            }
                            return;
                        }

                        // PNG keeps the alpha channel the sticker depends on. Being lossless, it
                        // ignores the quality value of 100.
                        var stream = new BufferedStream (File.OpenWrite(CustomStickerTempPath));
                        stickerImage.Compress(Bitmap.CompressFormat.Png, 100, stream);
                        stream.Flush();
                        stream.Close();
                        progressDialog.TrySetResult(true);
                        Intent retIntent = new Intent();
                        retIntent.PutExtra(CUSTOM_STICKER_TEMP_PATH, CustomStickerTempPath);
                        retIntent.PutExtra(CUSTOM_STICKER_WIDTH, stickerImage.Width);
                        retIntent.PutExtra(CUSTOM_STICKER_HEIGHT, stickerImage.Height);
                        retIntent.SetClass(this, typeof(MakeStickerPreview));
                        // The preview's answer returns under REQUEST_CODE_PREVIEW_IMAGE; the width
                        // and height extras describe the written PNG.
                        StartActivityForResult(retIntent, REQUEST_CODE_PREVIEW_IMAGE);
                        if (stickerImage != null && !stickerImage.IsRecycled) {
                            stickerImage.Recycle();
                            stickerImage = null;
                        }
                    }).ContinueWith(t => {
                        // This continuation runs on the UI context, so the dialog can be closed
                        // and the alert shown there.
                        if (t.Exception != null) {
                            Console.WriteLine(t.Exception);
                            progressDialog.TrySetResult(true);
                            PlatformTasks.AlertDialog(this,
                                Vernacular.Catalog.GetString("Couldn't make sticker"),
                                Vernacular.Catalog.GetString("Please try again."))
                                    .DieOnException();
                        }
                    }, TaskScheduler.FromCurrentSynchronizationContext());
            }
            catch(Exception e) {
                Console.WriteLine(e.StackTrace);
            }
        }

        /// <summary>
        /// Builds or replaces the erase surface from a file. getBitmap decodes the picture
        /// down-sampled, and it is rotated per EXIF unless it came through CropImage. It is then
        /// wrapped as a drawable and inserted at index 0 of the root frame.
        /// </summary>
        private void addEraseLayout(string path)
        {
            var rootLayout = (FrameLayout)FindViewById(Resource.Id.iv_bg);

            // Declaring Erase Layout
            var layout = new FrameLayout.LayoutParams(FrameLayout.LayoutParams.FillParent, FrameLayout.LayoutParams.FillParent);
            var background = getBitmap(path);

            if(!doCropFirst)
            {
                var exif = new ExifInterface(path);
                int orientation = exif.GetAttributeInt(ExifInterface.TagOrientation, 1);
                // EXIF orientations 6, 3 and 8 mean the stored pixels must turn 90, 180 and -90
                // degrees to appear upright; any other value leaves the bitmap as decoded.
                if(orientation == 6)
                    background = CropImageLib.Util.rotateImage(background, 90);
                else if(orientation == 3)
                    background = CropImageLib.Util.rotateImage(background, 180);
                else if(orientation == 8)
                    background = CropImageLib.Util.rotateImage(background, -90);
            }

            Drawable drawable = new BitmapDrawable(Resources, background);
            if(_EraseLayout != null)
            {
                // The erase layout always sits at index 0 of the root frame. An existing one is
                // removed from that index first, so the new one takes its place below any other
                // children.
                rootLayout.RemoveViewAt(0);
            }
            _EraseLayout = new EraseLayout(this, null, drawable);
            rootLayout.AddView(_EraseLayout, 0, layout);
        }

        /// <summary>
        /// For the crop screen, a cancelled result or a missing path ends this activity with
        /// Canceled, and success rebuilds the erase layout from the cropped file. For the preview,
        /// Ok finishes with Ok; any other result keeps the editor open for more painting.
        /// </summary>
        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            switch(requestCode) {
            case REQUEST_CODE_CROP_IMAGE:
                if(resultCode != Result.Ok) {
                    this.SetResult(Result.Canceled);
                    this.Finish();
                    return;
                }
                var filePath = data.GetStringExtra("image-path");
                if(filePath == null) {
                    this.SetResult(Result.Canceled);
                    this.Finish();
                    return;
                }
                addEraseLayout(filePath);
                break;
            case REQUEST_CODE_PREVIEW_IMAGE:
                if(resultCode == Result.Ok) {
                    this.SetResult(Result.Ok);
                    this.Finish();
                    return;
                }
                break;
            }
            base.OnActivityResult (requestCode, resultCode, data);
        }

        /// <summary>
        /// Decodes in two passes: bounds only, then the real decode with a power-of-two sample
        /// size, scale = 2^round(log2(longest side / 1024)). For 4000x3000, 1024/4000=0.256 gives
        /// log2 about 1.97, which rounds to 2, so the scale is 4 and the result is about 1000x750.
        /// A 1500 px side gives about 0.55, rounding to 1, so the scale is 2. Sides up to 1024 keep
        /// a scale of 1. Returns null when the file cannot be opened.
        /// </summary>
        public static Bitmap getBitmap(string path) {
            var requiredSize = 1024;
            FileStream inputStream = null;
            try {
                inputStream = new FileStream(path, FileMode.Open);
                BitmapFactory.Options opts = new BitmapFactory.Options();
                opts.InJustDecodeBounds = true;
                BitmapFactory.DecodeStream(inputStream, null, opts);
                // The bounds-only pass consumes the stream, so it is closed and reopened for the
                // real decode.
                inputStream.Close();
                int scale = 1;
                if (opts.OutHeight > requiredSize || opts.OutWidth > requiredSize) {
                    scale = (int)Math.Pow(2, (int)Math.Round(Math.Log(requiredSize /
                        (double)Math.Max(opts.OutHeight, opts.OutWidth)) / Math.Log(0.5)));
                }

                BitmapFactory.Options options = new BitmapFactory.Options();
                options.InSampleSize = scale;
                inputStream = new FileStream(path, FileMode.Open);
                Bitmap b = BitmapFactory.DecodeStream(inputStream, null, options);
                inputStream.Close();
                return b;
            }
            catch (FileNotFoundException) {
                Console.WriteLine("file " + path + " not found");
            }
            catch (IOException) {
                Console.WriteLine("file " + path + " not found");
            }

            return null;
        }

        /// <summary>
        /// The menu resource supplies the menu_save item handled in OnOptionsItemSelected.
        /// </summary>
        public override bool OnCreateOptionsMenu(Android.Views.IMenu menu) {
            this.MenuInflater.Inflate(Resource.Menu.scan_menu, menu);
            return base.OnCreateOptionsMenu(menu);
        }

        /// <summary>
        /// Home acts like the back key, and save starts sticker creation; both return true as
        /// handled, and any other item goes to the base class.
        /// </summary>
        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch (item.ItemId) {
            case Android.Resource.Id.Home:
                OnBackPressed();
                break;
            case Resource.Id.menu_save:
                createCustomSticker();
                break;
            default:
                return base.OnOptionsItemSelected(item);
            }

            return true;
        }

        /// <summary>
        /// In crop mode, copies the original source from _toEdit back over the edit file and
        /// reopens the crop screen instead of leaving. Otherwise the activity ends with Canceled.
        /// </summary>
        public override void OnBackPressed()
        {
            if(doCropFirst) {
                File.Copy(_toEdit, EditInPlacePath, true);
                startCropImage(EditInPlacePath);
            }
            else {
                SetResult(Result.Canceled);
                Finish();
            }
        }

        /// <summary>
        /// Because the attribute declares these changes, Android calls this instead of restarting
        /// the activity. Only the base behaviour runs, so the current views and bitmaps are kept.
        /// </summary>
        public override void OnConfigurationChanged(Android.Content.Res.Configuration newConfig) {
            base.OnConfigurationChanged(newConfig);
        }
    }
}
