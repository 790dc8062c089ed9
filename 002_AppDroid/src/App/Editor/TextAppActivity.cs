/*
 * Hosts the text editing screen, with toolbar buttons to add text, choose font and color, reorder
 * layers and delete, whose enabled state follows the canvas selection. Font and color come from
 * asynchronous pickers. Each result is kept as the current style and, when a text entity is
 * selected, applied to it at once. Buttons are built lazily by properties whose backing fields
 * OnCanvasUpdated and OnDestroy read directly, so OnCreate must read each property first. A fresh
 * start opens the text prompt right away.
 */
using System;
using System.Threading.Tasks;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.Editor;
using Core.Html;
using Vernacular;
using Xamarin.Media;
using App.Droid;
using Android.App;
using Android.Content.PM;
using Resource = App.Droid.Resource;

namespace App.Editor
{
    [Activity (Label = "Text")]
    public class TextAppActivity : EditorBaseActivity, IEditorTextApp
	{
		public TextAppActivity () : base( CanvasBaseView.EditMode.Discrete )
		{
		}

		/// <summary>
		/// The style is held for the life of the activity; the pickers overwrite it and OnCreate
		/// resets it.
		/// </summary>
		public Vec4 CurrentColor { get; set; }
		public string CurrentFont { get; set; }

		protected override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			Title = Catalog.GetString ("Text");
            // These defaults are set on every OnCreate, before any picker result can replace them.
            CurrentFont = "Shared/Fonts/impact.ttf";
            CurrentColor = new Vec4 () { W = 0, X = 0, Y = 0, Z = 255};

			// Reading each property creates its button, filling the fields used by OnDestroy and
			// OnCanvasUpdated.
			AddToolBarButton (AddTextButton);
			AddTextButton.Click += TextPopup;

			AddToolBarButton (SetFontButton);
			SetFontButton.Click += SetFont;

			AddToolBarButton (SetColorButton);
			SetColorButton.Click += SetColor;

			AddToolBarButton (MoveLayerDownButton);
			MoveLayerDownButton.Click += MoveLayerDown;

			AddToolBarButton (MoveLayerUpButton);
			MoveLayerUpButton.Click += MoveLayerUp;

			AddToolBarButton (DeleteButton);
			DeleteButton.Click += DeleteObject;

			// Opens the prompt only on a fresh launch; after a restore it is not reopened.
			if (savedInstanceState == null) {
				new DispatchAdapter().Hop( () => {
                    // The callback does nothing unless the activity is still resumed when it runs.
                    if (!IsResumed) {
					    return;
                    } 
                    TextPopup(null, null);
				});
			}
		}

		protected override void OnDestroy ()
		{
			base.OnDestroy ();

			// Unsubscribes through the backing fields, which assumes OnCreate created all six
			// buttons.
			_AddTextButton.Click -= TextPopup;

			_SetFontButton.Click -= SetFont;
			_SetColorButton.Click -= SetColor;

			_MoveLayerDownButton.Click -= MoveLayerDown;
			_MoveLayerUpButton.Click -= MoveLayerUp;
			_DeleteButton.Click -= DeleteObject;
		}

        protected override void OnCanvasUpdated (object o, CanvasBaseView.CanvasUpdateEventArgs e)
        {
            base.OnCanvasUpdated (o, e);
            var isSelected = _EditorCanvasView.CanvasBase.SelectedEntity != null;
            var entityCount = _EditorCanvasView.CanvasBase.Entities().Count;

            // Only the delete and layer buttons follow the selection, and layer moves also need at
            // least two entities. For example, one selected entity enables delete only. Add, font
            // and color are never disabled here.
            _DeleteButton.Enabled = isSelected;
            _MoveLayerDownButton.Enabled = isSelected && entityCount > 1;
            _MoveLayerUpButton.Enabled = isSelected && entityCount > 1;
        }

        void SetFont (object sender, EventArgs args) {
			// The continuation is scheduled on the UI synchronization context, so FontSelected can
			// work with the canvas and views.
			ExceptionSupport.IgnoreExceptions( FontPicker.ChooseFont (this).ContinueWith( FontSelected, TaskScheduler.FromCurrentSynchronizationContext() ), true );
		}

		void FontSelected (System.Threading.Tasks.Task<string> task) {
			// A canceled pick keeps the previous font. Otherwise the font becomes the default for
			// later text and, if the selection is a TextEntity, is applied to it with null in the
			// other two positions.
			if (!task.IsCanceled) {
				CurrentFont = task.Result;
                var selectedText = _EditorCanvasView.CanvasBase.SelectedEntity as TextEntity;
                if (selectedText != null) {
                    this.UpdateSelectedTextEntity (null, CurrentFont, null);
                }
			}
		}

		void SetColor (object sender, EventArgs args) {
			ExceptionSupport.IgnoreExceptions( ColorPicker.ChooseColor (this).ContinueWith( ColorSelected, TaskScheduler.FromCurrentSynchronizationContext() ), true );
		}

		void ColorSelected (System.Threading.Tasks.Task<Vec4> task) {
			// A canceled pick keeps the previous color. Otherwise, as with fonts, the color is
			// kept for later text and passed in the third position when a TextEntity is selected.
			if (!task.IsCanceled) {
				CurrentColor = task.Result;
                var selectedText = _EditorCanvasView.CanvasBase.SelectedEntity as TextEntity;
                if (selectedText != null) {
                    this.UpdateSelectedTextEntity (null, null, CurrentColor);
                }
			}
		}

		void TextPopup (object sender, EventArgs args) {
			// Also reached from OnCreate with null arguments on a fresh launch.
			this.PromptForText();
		}

		void DeleteObject (object sender, EventArgs args)
		{
			this.DeleteSelectedEntity ();
		}

		void MoveLayerUp (object sender, EventArgs args)
		{
			// The parameterless call binds to another MoveLayerUp, not to this handler, because
			// the signatures differ.
			this.MoveLayerUp ();
		}

		void MoveLayerDown (object sender, EventArgs args)
		{
			this.MoveLayerDown ();
		}

		#region Button Setup

        /// <summary>
        /// Each backing field stays null until its property is first read; the property then builds
        /// the button once and returns the same instance afterwards.
        /// </summary>
        Button _AddTextButton;
		Button AddTextButton {
			get {
				if (_AddTextButton == null) {
					var addPhotoSelector = new Android.Graphics.Drawables.StateListDrawable ();
					// Pressed is added before enabled because the first matching state wins;
					// otherwise a pressed, enabled button would show the idle image.
					addPhotoSelector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_add_text_on));
					addPhotoSelector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_add_text_off));

					_AddTextButton = new Button (this);
					// WrapContent with weight 0 sizes the button to its background and gives it no
					// share of spare toolbar width.
					_AddTextButton.LayoutParameters = new LinearLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0);
					_AddTextButton.SetBackgroundDrawable (addPhotoSelector);
				}
				return _AddTextButton;
			}
		}

		Button _SetFontButton;
		Button SetFontButton {
			get {
				if (_SetFontButton == null) {
					var selector = new Android.Graphics.Drawables.StateListDrawable ();
					selector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_edit_font_on));
					selector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_edit_font_off));

					_SetFontButton = new Button (this);
					_SetFontButton.LayoutParameters = new LinearLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0);
					_SetFontButton.SetBackgroundDrawable (selector);
				}
				return _SetFontButton;
			}
		}

		Button _SetColorButton;
		Button SetColorButton {
			get {
				if (_SetColorButton == null) {
					var selector = new Android.Graphics.Drawables.StateListDrawable ();
					selector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_edit_color_on));
					selector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_edit_color_off));

					_SetColorButton = new Button (this);
					_SetColorButton.LayoutParameters = new LinearLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0);
					_SetColorButton.SetBackgroundDrawable (selector);
				}
				return _SetColorButton;
			}
		}

		Button _MoveLayerUpButton;
		Button MoveLayerUpButton {
			get {
				if (_MoveLayerUpButton == null) {
					var moveLayerSelector = new Android.Graphics.Drawables.StateListDrawable ();
					moveLayerSelector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_layer_up_on));
					moveLayerSelector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_layer_up_off));
					// A negated attribute matches when that state is absent, so this image appears
					// when OnCanvasUpdated disables the button.
					moveLayerSelector.AddState (new int[] { -Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable(Resource.Drawable.btn_layer_up_disabled));

					_MoveLayerUpButton = new Button (this);
					_MoveLayerUpButton.LayoutParameters = new LinearLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0);
					_MoveLayerUpButton.SetBackgroundDrawable (moveLayerSelector);
				}
				return _MoveLayerUpButton;
			}
		}

		Button _MoveLayerDownButton;
		Button MoveLayerDownButton {
			get {
				if (_MoveLayerDownButton == null) {
					var moveLayerSelector = new Android.Graphics.Drawables.StateListDrawable ();
					moveLayerSelector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_layer_down_on));
					moveLayerSelector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_layer_down_off));
					moveLayerSelector.AddState (new int[] { -Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable(Resource.Drawable.btn_layer_down_disabled));

					_MoveLayerDownButton = new Button (this);
					_MoveLayerDownButton.LayoutParameters = new LinearLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0);
					_MoveLayerDownButton.SetBackgroundDrawable (moveLayerSelector);
				}
				return _MoveLayerDownButton;
			}
		} 

		Button _DeleteButton;
		Button DeleteButton {
			get {
				if (_DeleteButton == null) {
					var deleteSelector = new Android.Graphics.Drawables.StateListDrawable ();
					deleteSelector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_delete_on));
					deleteSelector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_delete_off));
					deleteSelector.AddState (new int[] { -Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_delete_disabled));

					_DeleteButton = new Button (this);
					_DeleteButton.LayoutParameters = new LinearLayout.LayoutParams (ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent, 0);
					_DeleteButton.SetBackgroundDrawable (deleteSelector);
				}
				return _DeleteButton;
			}
		}

		#endregion
		
	}
}
