/*
 * A TextView that reveals a string one character at a time. It re-posts a runnable on a Handler
 * every ShowDelay milliseconds, 70 by default.
 */
using System;
using Android.Content;
using Android.OS;
using Android.Support.V4.Content;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Widget;
using Java.Lang;

namespace App.Droid
{

	public class TypewriterTextView : TextView
	{
		private string ShowText;
		private int ShowTextIndex;
		private long ShowDelay = 70;
		private Handler ShowHandler;
		private Runnable CharacterAdder;

		public TypewriterTextView (Context context) : base (context)
		{
			Initialize ();
		}

		public TypewriterTextView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize ();
		}

		public TypewriterTextView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize ();
		}

		private void Initialize ()
		{
			// Bound to the looper of the constructing thread, which for a view is normally the UI
			// thread, so the runnable can set Text.
			ShowHandler = new Handler ();
			CharacterAdder = new Runnable (() => {
				System.Console.WriteLine(string.Empty);
				// Shows the first ShowTextIndex characters, then advances. For "abc" the ticks
				// show "", "a", "ab", "abc", and posting stops once the index reaches 4.
				Text =  ShowText.Substring(0, ShowTextIndex++);

				if(ShowTextIndex <= ShowText.Length)
				{
					ShowHandler.PostDelayed(CharacterAdder, ShowDelay);
				}

			});
		}

		public void animateText(string text)
		{
			ShowText = text;
			ShowTextIndex = 0;

			Text = string.Empty;
			// Removes any pending tick so a new call restarts the animation rather than running
			// two chains; text must be non-null.
			ShowHandler.RemoveCallbacks(CharacterAdder);
			ShowHandler.PostDelayed(CharacterAdder, ShowDelay);
		}

		public void setCharacterDelay(long millis)
		{
			// Applies from the next tick posted, including ticks for text that is already
			// animating.
			ShowDelay = millis;
		}
	}
}
