/*
 * Adds a colour button to the drawing editor's toolbar; tapping it opens the colour picker, and
 * the chosen colour becomes the canvas's active colour.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.OS;
using Android.Widget;
using App.Droid;
using Core;
using Core.Editor;
using Vernacular;
using Resource = App.Droid.Resource;

namespace App.Editor
{
    /// <summary>
    /// The picture editor's drawing tool: every touch on the canvas draws a stroke in the chosen
    /// colour; undo and redo come from the base.
    /// </summary>
    [Activity (Label = "Drawing")]
    public class DrawingAppActivity : EditorBaseActivity
    {
        Button _SetColorButton;

        /// <summary>
        /// Fixes the base editor in CanvasBaseView.EditMode.Draw for this activity.
        /// </summary>
        public DrawingAppActivity () : base (CanvasBaseView.EditMode.Draw)
        {
        }

        protected override void OnCreate (Bundle savedInstanceState)
        {
            base.OnCreate (savedInstanceState);
            Title = Catalog.GetString ("Drawing");

            // The pressed state is added before the enabled state because a StateListDrawable uses
            // the first entry that matches. In the other order, a pressed button would show the
            // off image.
            var selector = new Android.Graphics.Drawables.StateListDrawable ();
            selector.AddState (new int[] { Android.Resource.Attribute.StatePressed }, Resources.GetDrawable (Resource.Drawable.btn_edit_color_on));
            selector.AddState (new int[] { Android.Resource.Attribute.StateEnabled }, Resources.GetDrawable (Resource.Drawable.btn_edit_color_off));
            _SetColorButton = new Button (this);
            _SetColorButton.SetBackgroundDrawable (selector);
            // This subscription is paired with the unsubscribe in OnDestroy.
            _SetColorButton.Click += SetColor;
            AddToolBarButton (_SetColorButton);
        }

        protected override void OnDestroy ()
        {
            base.OnDestroy ();
            _SetColorButton.Click -= SetColor;
        }

        void SetColor (object sender, EventArgs args)
        {
            // The continuation runs on the current synchronization context, so the canvas is
            // updated on the UI thread. The whole chain is handed to
            // ExceptionSupport.IgnoreExceptions.
            ExceptionSupport.IgnoreExceptions (ColorPicker.ChooseColor (this).ContinueWith (t => {
                // A cancelled or faulted pick leaves the colour unchanged. Nothing is set if
                // _EditorCanvasView is null when the pick finishes.
                if (!t.IsCanceled && !t.IsFaulted && _EditorCanvasView != null) {
                    _EditorCanvasView.CanvasBase.ActiveColor = t.Result;
                }
            }, TaskScheduler.FromCurrentSynchronizationContext ()), true);
        }
    }
}
