/*
 * Runs the shared editor as a meme maker with edit mode None and history off, and adds a toolbar
 * button that opens a dialog for the top and bottom captions. The dialog previews every keystroke
 * on the canvas with SetMemeText(..., false) and commits with true when OK is pressed. If OK was
 * not pressed, OnDismiss restores the captions saved when the dialog opened. Every dismissal ends
 * with SendEdits. The dialog also opens once on its own shortly after creation.
 */
using App.Droid;
using Android.Widget;
using Vernacular;
using Android.Graphics;
using Android.Runtime;
using Android.Content;
using Android.OS;
using Core;
using Android.Views;
using Android.Text;
using Core.Editor;
using Android.Util;
using Android.Content.Res;
using Android.App;
using Resource = App.Droid.Resource;

namespace App.Editor
{
	[Activity (Label = "Meme")]				
	public class MemeAppActivity : EditorBaseActivity, IDialogInterfaceOnDismissListener
	{
		private Button _MemeTextButton;
		private bool _SetMemeText;
		private string _OriginalTopText;
		private string _OriginalBottomText;
                
		private const bool HasSweetUI = false;

		public MemeAppActivity ()
			: base (CanvasBaseView.EditMode.None)
		{
		}

		protected override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);                               
			Title = Catalog.GetString ("Meme");
            
			HistoryEnabled = false;

            _MemeTextButton = new Button(this);
		    _MemeTextButton.Click += EditMemePopup;
            _MemeTextButton.SetBackgroundDrawable(Resources.GetDrawable(Resource.Drawable.bkg_meme));                                                    

		    AddToolBarButton(_MemeTextButton);
            // The automatic popup is deferred through DispatchAdapter.Hop and dropped if the
            // activity is no longer resumed when it runs.
            new DispatchAdapter().Hop(delegate {
                if (!this.IsResumed) {
                    return;
                }
                EditMemePopup (null, null);
            });
		}

        protected override void OnDestroy()
        {
            base.OnDestroy();
            _MemeTextButton.Click -= EditMemePopup;
        }

		private void EditMemePopup (object sender, System.EventArgs args)
		{   
			// The current captions are captured before any preview changes them, so a dismissal
			// without OK can put them back.
			_OriginalTopText = _EditorCanvasView.CanvasBase.GetTopMemeText ();
			_OriginalBottomText = _EditorCanvasView.CanvasBase.GetBottomMemeText ();
                       
			// The flag is reset on each opening so an OK from an earlier dialog cannot stop this
			// one from reverting.
			_SetMemeText = false;

			var dialogBuilder = new AlertDialog.Builder (this);
            var topInput = new EditText(this) 
            {
                Hint = Catalog.GetString("Top text...", "This is the photo editor feature that makes a MEME (fox icon) where you have bolded white text appear on the top and bottom of the image.  This will appear at the top. ; https://translations.example/translation/2014_June_V1/MemeAppActivity_68.jpg")
            };
            var bottomInput = new EditText(this) 
            {
                Hint = Catalog.GetString("Bottom text...", "This is the photo editor feature that makes a MEME (fox icon) where you have bolded white text appear on the top and bottom of the image.  This will appear at the bottom. ; https://translations.example/translation/2014_June_V1/MemeAppActivity_70.jpg")
            };          
			// The typeface is loaded once per popup and shared by both inputs.
			var typeface = Typeface.CreateFromAsset (_EditorCanvasView.Context.Assets, "Shared/Fonts/impact.ttf");
			topInput.SetTypeface (typeface, TypefaceStyle.Normal);                       
			// A change in either field sends both current texts, because SetMemeText takes the
			// pair. It passes false, unlike the OK button's true.
			topInput.TextChanged += (object s, TextChangedEventArgs e) =>
			{   
				_EditorCanvasView.SetMemeText (topInput.Text, bottomInput.Text, false);                     
			};                       
			bottomInput.TextChanged += (object s, TextChangedEventArgs e) =>
			{     
				_EditorCanvasView.SetMemeText (topInput.Text, bottomInput.Text, false);                      
			};    
			bottomInput.SetTypeface (typeface, TypefaceStyle.Normal);         
			// The change handlers are already attached, so these assignments push previews too.
			// After the second assignment both fields again match the canvas's current captions.
			topInput.Text = _EditorCanvasView.CanvasBase.GetTopMemeText ();
			bottomInput.Text = _EditorCanvasView.CanvasBase.GetBottomMemeText ();
                       
			var layout = new LinearLayout (this) 
			{
				Orientation = Android.Widget.Orientation.Vertical
			};
            layout.SetGravity(GravityFlags.Center);
			layout.AddView (topInput);
			layout.AddView (bottomInput);
                       
			dialogBuilder.SetView (layout);
            dialogBuilder.SetPositiveButton(Catalog.GetString("Ok", "https://translations.example/translation/2014_June_V1/MemeAppActivity_88.jpg"), (a, b) =>
			{                                                            
				// The flag is set inside the OK handler, ahead of dismissal, so OnDismiss sees it
				// and keeps the committed text instead of reverting.
				_SetMemeText = true;                                                        
				_EditorCanvasView.SetMemeText (topInput.Text, bottomInput.Text, true);
			});
            var dialog = dialogBuilder.Create();                       
            // With this activity as the dismiss listener, OK, back and outside taps all end in
            // OnDismiss.
            dialog.SetOnDismissListener(this);
            dialog.Show();
		}

        public void OnDismiss(IDialogInterface dialog) 
		{
		    // For example, opening with top "A" and bottom "B", typing "C" on top and pressing
		    // back previews "C"/"B", but this branch reverts the captions to "A"/"B".
		    if (!_SetMemeText) 
			{
				_EditorCanvasView.SetMemeText (_OriginalTopText, _OriginalBottomText, false);                            
			}

			// SendEdits runs on every dismissal, including after a revert.
			SendEdits ();
            
		}
	}
}
