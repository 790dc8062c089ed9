/*
 * EditText whose cut, copy and paste menu actions go to the base first and then to a matching
 * hook. After a paste it reads the first clipboard item as text, and raises PastedPicture when
 * that text is a media-store image content URI.
 */
using System;

using Android.Content;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.App;

namespace App.Droid
{
	public class FeedEditText : EditText
	{
		public delegate void Handler();
		public event Handler PastedAnimatedGif;
		public event Handler PastedPicture;
		public event Handler PastedText;

		/// <summary>
		/// Kept to reach the clipboard service and to convert clip items to text.
		/// </summary>
		Context context;

		public FeedEditText(Context context) : base(context)
		{
			this.context = context;
		}

		public FeedEditText (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			this.context = context;
		}

		public FeedEditText (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			this.context = context;
		}

		/// <summary>
		/// The base call runs first so that the paste has been applied to the field when OnTextPaste
		/// checks the pasted content.
		/// </summary>
		public override bool OnTextContextMenuItem (int id)
		{
			var ret = base.OnTextContextMenuItem (id);
			switch (id) {
			case Android.Resource.Id.Cut:
				OnTextCut ();
				break;
			case Android.Resource.Id.Paste:
				OnTextPaste ();
				break;
			case Android.Resource.Id.Copy:
				OnTextCopy ();
				break;
			};
			return ret;
		}

		public void OnTextCut ()
		{

		}

		public void OnTextPaste ()
		{
			var clipboard = (ClipboardManager)context.GetSystemService (Context.ClipboardService);
			var clip = clipboard != null ? clipboard.PrimaryClip : null;
			// CoerceToText gives the item's text, or for a URI item its string form; pasted stays
			// null when there is no clipboard, no clip or no item.
			var pasted = clip != null && clip.ItemCount > 0 ? clip.GetItemAt (0).CoerceToText (context) : null;
			// A null PastedPicture means no handler is subscribed, so nothing is raised.
			if (pasted != null && pasted.StartsWith("content://media/external/images/media") && PastedPicture != null )
				PastedPicture ();

		}

		public void OnTextCopy ()
		{
		}
		
	}
}
