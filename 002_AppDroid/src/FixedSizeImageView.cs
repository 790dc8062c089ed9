/*
 * An ImageView whose layout requests are ignored, so changes to it don't trigger a relayout.
 */
using System;

using Android.Content;
using Android.Widget;
using Android.Util;
using Android.Runtime;

namespace App.Droid
{
	public class FixedSizeImageView : ImageView
	{
		public FixedSizeImageView(Context context) : base(context)
		{
		}

		public FixedSizeImageView (Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public FixedSizeImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public FixedSizeImageView (IntPtr h, JniHandleOwnership o) : base(h, o)
		{
		}

		/// <summary>
		/// Without the base call, no layout pass is requested from this view.
		/// </summary>
		public override void RequestLayout ()
		{
		}
	}
}
