/*
 * Hosts the sticker editing screen: it builds toolbar buttons, keeps their enabled state in step
 * with the canvas selection, and routes clicks to editor operations invoked on this activity.
 * Adding a sticker goes out to another activity through an intent and comes back in
 * OnActivityResult as JSON, which is deserialized and added to the canvas. A picked photo's path
 * is instead forwarded to the sticker-making editor. Buttons are created lazily by properties
 * whose backing fields OnCanvasUpdated and OnDestroy read directly, so OnCreate must read each
 * property before those run.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;
using Core.Editor;
using Core.Html;
using Vernacular;
using Xamarin.Media;
using App.Droid;
using Point = Android.Graphics.Point;
using Resource = App.Droid.Resource;

namespace App.Editor
{
    [Activity (Label = "@string/stickers")]
    public class StickerAppActivity : EditorBaseActivity, IEditorStickerApp
    {
        /// <summary>
        /// These request codes tell results apart in OnActivityResult, so each value must stay
        /// distinct from the other two.
        /// </summary>
        private const int RequestPickSticker = 9;
        private const int RequestMakeSticker = 10;
        private const int RequestPickPictureForCustomSticker = 11;

        /// <summary>
        /// Discrete edit mode is passed to the shared editor base.
        /// </summary>
        public StickerAppActivity () : base( CanvasBaseView.EditMode.Discrete )
        {
        }

        /// <summary>
        /// These backing fields are filled by the lazy properties below and stay null until a
        /// property is first read.
        /// </summary>
        Button _AddStickerButton;

        Button _VerticalFlipButton;
        Button _HorizontalFlipButton;

        Button _MoveLayerUpButton;
        Button _MoveLayerDownButton;

        Button _DeleteButton;

        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            Title = Catalog.GetString ("Stickers");

            // Each property read here builds its button, so these calls fill the fields that
            // OnCanvasUpdated and OnDestroy use.
            AddToolBarButton (AddStickerButton);
            AddStickerButton.Click += PickSticker;

            AddToolBarButton (VerticalFlipButton);
            VerticalFlipButton.Click += FlipSticker;

            AddToolBarButton (HorizontalFlipButton);
            HorizontalFlipButton.Click += FlipStickerHorizontal;

            AddToolBarButton (MoveLayerDownButton);
            MoveLayerDownButton.Click += MoveLayerDown;

            AddToolBarButton (MoveLayerUpButton);
            MoveLayerUpButton.Click += MoveLayerUp;

            AddToolBarButton (DeleteButton);
            DeleteButton.Click += DeleteObject;

            // Runs once with null arguments after all buttons exist, so their enabled state
            // matches the canvas before any user action.
            OnCanvasUpdated (this, null);

            // Opens the picker only on a fresh launch, not on restore, so a recreated screen does
            // not open it again.
            if (savedInstanceState == null) {
                new DispatchAdapter ().Hop (() => {
                    // If the activity is no longer resumed when the callback runs, the picker is
                    // skipped rather than started over a paused screen.
                    if (!IsResumed) {
                        return;
                    }
                    PickSticker(null, null);
                });
            }
        }

        protected override void OnCanvasUpdated (object o, CanvasBaseView.CanvasUpdateEventArgs e)
        {
            base.OnCanvasUpdated (o, e);
            // Flip and delete need a selection, and layer moves also need another entity to move
            // past. For example, a single selected sticker enables flip and delete but leaves both
            // layer buttons disabled.
            var isSelected = _EditorCanvasView.CanvasBase.SelectedEntity != null;
            var entityCount = _EditorCanvasView.CanvasBase.Entities().Count;

            _VerticalFlipButton.Enabled = isSelected;
            _HorizontalFlipButton.Enabled = isSelected;
            _MoveLayerDownButton.Enabled = isSelected && entityCount > 1;
            _MoveLayerUpButton.Enabled = isSelected && entityCount > 1;
            _DeleteButton.Enabled = isSelected;
        }

        #region Button Setup

        Button AddStickerButton {
            get {
                if (_AddStickerButton == null) {
                    // States are matched in the order added, so pressed must come first; otherwise
                    // a pressed, enabled button would show the idle image. This button has no
                    // disabled image, and OnCanvasUpdated never changes its Enabled flag.
                    var addStickerSelector = new Android.Graphics.Drawables.StateListDrawable ();
                    addStickerSelector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_add_sticker_pressed));
                    addStickerSelector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_add_sticker));

                    _AddStickerButton = new Button (this);
                    _AddStickerButton.SetBackgroundDrawable (addStickerSelector);
                }
                return _AddStickerButton;
            }
        }

        Button VerticalFlipButton {
            get {
                if (_VerticalFlipButton == null) {
                    var flipSelector = new Android.Graphics.Drawables.StateListDrawable ();
                    flipSelector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_flip_vertical_on));
                    flipSelector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_flip_vertical_off));
                    // A negated attribute matches when that state is absent, so this image shows
                    // when OnCanvasUpdated disables the button.
                    flipSelector.AddState (new int[] { -Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_flip_vertical_disabled));

                    _VerticalFlipButton = new Button (this);
                    _VerticalFlipButton.SetBackgroundDrawable (flipSelector);
                }
                return _VerticalFlipButton;
            }
        }

        Button HorizontalFlipButton {
            get {
                if (_HorizontalFlipButton == null) {
                    var flipSelector = new Android.Graphics.Drawables.StateListDrawable ();
                    flipSelector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_flip_horizontal_on));
                    flipSelector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_flip_horizontal_off));
                    flipSelector.AddState (new int[] { -Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_flip_horizontal_disabled));

                    _HorizontalFlipButton = new Button (this);
                    _HorizontalFlipButton.SetBackgroundDrawable (flipSelector);
                }
                return _HorizontalFlipButton;
            }
        }

        #region Move layer up/down

        Button MoveLayerUpButton {
            get {
                if (_MoveLayerUpButton == null) {
                    var moveLayerSelector = new Android.Graphics.Drawables.StateListDrawable ();
                    moveLayerSelector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_layer_up_on));
                    moveLayerSelector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_layer_up_off));
                    moveLayerSelector.AddState (new int[] { -Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_layer_up_disabled));

                    _MoveLayerUpButton = new Button (this);
                    _MoveLayerUpButton.SetBackgroundDrawable (moveLayerSelector);
                }
                return _MoveLayerUpButton;
            }
        }

        Button MoveLayerDownButton {
            get {
                if (_MoveLayerDownButton == null) {
                    var moveLayerSelector = new Android.Graphics.Drawables.StateListDrawable ();
                    moveLayerSelector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_layer_down_on));
                    moveLayerSelector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_layer_down_off));
                    moveLayerSelector.AddState (new int[] { -Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable(Resource.Drawable.btn_layer_down_disabled));

                    _MoveLayerDownButton = new Button (this);
                    _MoveLayerDownButton.SetBackgroundDrawable (moveLayerSelector);
                }
                return _MoveLayerDownButton;
            }
        }

        #endregion

        Button DeleteButton {
            get {
                if (_DeleteButton == null) {
                    var deleteSelector = new Android.Graphics.Drawables.StateListDrawable ();
                    deleteSelector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_delete_on));
                    deleteSelector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_delete_off));
                    deleteSelector.AddState (new int[] { -Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_delete_disabled));

                    _DeleteButton = new Button (this);
                    _DeleteButton.SetBackgroundDrawable (deleteSelector);
                }
                return _DeleteButton;
            }
        }

        #endregion

        protected override void OnDestroy ()
        {
            base.OnDestroy ();

            // Handlers are removed through the backing fields, which assumes OnCreate created
            // every button.
            _AddStickerButton.Click -= PickSticker;

            _VerticalFlipButton.Click -= FlipSticker;
            _HorizontalFlipButton.Click -= FlipStickerHorizontal;

            _MoveLayerUpButton.Click -= MoveLayerUp;
            _MoveLayerDownButton.Click -= MoveLayerDown;

            _DeleteButton.Click -= DeleteObject;
        }

        protected override void OnActivityResult (int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // The picker returns the sticker as a JSON string extra named "sticker". A result
            // other than Ok adds nothing.
            if (requestCode == RequestPickSticker) {
                if (resultCode == Result.Ok) {
                    var stickerJson = data.GetStringExtra ("sticker");
                    var sticker = JsonUtils.DeserializeObject<Gartevia.LDSticker> (stickerJson);

                    this.AddSticker(sticker);
                }
            } else if (requestCode == RequestPickPictureForCustomSticker && resultCode == Result.Ok) {
                // Reading the media file is asynchronous. The continuation runs on the UI
                // synchronization context so it can start an activity, and a canceled or faulted
                // lookup produces no sticker.
                ExceptionSupport.IgnoreExceptions (Xamarin.Media.MediaFileExtensions.GetMediaFileExtraAsync (data, this).ContinueWith (t => {
                    if (t.IsCanceled || t.IsFaulted) {
                        return;
                    }
                    MakeLocalPicSticker (t.Result.Path);
                }, TaskScheduler.FromCurrentSynchronizationContext ()), true);
            }
        }

        void PickSticker (object sender, EventArgs args)
        {
            // GET_CONTENT with a custom MIME type and this app's own package name limits the
            // handlers to activities in this app. The answer arrives in OnActivityResult under
            // RequestPickSticker.
            var stickerPickIntent = new Intent (Intent.ActionGetContent);
            stickerPickIntent.SetType ("vnd.zaldaria/sticker");
            stickerPickIntent.SetPackage (PackageName);
            StartActivityForResult (stickerPickIntent, RequestPickSticker);
        }

        void MakeSticker ()
        {
            // The photo comes back under RequestPickPictureForCustomSticker, where
            // OnActivityResult passes the chosen file's path to MakeLocalPicSticker.
            PhotoSelectionUtil.GetPicture (this, RequestPickPictureForCustomSticker, true, "PhotoPickerTitle", true);
        }

        void FlipSticker (object sender, EventArgs args)
        {
            this.FlipSelectedSticker ();
        }

        void FlipStickerHorizontal (object sender, EventArgs args)
        {
            this.FlipSelectedStickerHorizontal ();
        }

        void MoveLayerUp (object sender, EventArgs args)
        {
            // The call without arguments binds to another, parameterless MoveLayerUp, not back to
            // this handler, because the signatures differ; MoveLayerDown below works the same way.
            this.MoveLayerUp ();
        }

        void MoveLayerDown (object sender, EventArgs args)
        {
            this.MoveLayerDown ();
        }

        void BringToFront (object sender, EventArgs args)
        {
            this.BringSelectedEntityToFront ();
        }

        void DeleteObject (object sender, EventArgs args)
        {
            this.DeleteSelectedEntity ();
        }

        public void MakeLocalPicSticker (string filepath)
        {
            // Opens the sticker editor for the file and tags its result with RequestMakeSticker.
            MakeStickerActivity.StartLocalPicEditorActivity (this, filepath, RequestMakeSticker);
        }
    }
}
