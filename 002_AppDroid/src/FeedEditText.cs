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
		/// The base call runs first so that Text already holds the pasted content when OnTextPaste
		/// checks it.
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
			// Only a paste whose text starts with the external media images URI counts as a
			// picture; other pastes raise no event.
			if (Text.StartsWith("content://media/external/images/media") && PastedPicture != null )
				PastedPicture ();

		}

		public void OnTextCopy ()
		{
		}
		
	}
}
