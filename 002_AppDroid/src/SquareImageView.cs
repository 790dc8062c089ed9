/*
 * Image view whose height is forced to equal its measured width, so it stays square at whatever
 * width the layout gives it.
 */
using System;

using Android.Content;
using Android.Media;
using Android.Runtime;
using Android.Util;
using Android.Widget;
using Android.Views;
using Android.Graphics;
using Java.IO;

namespace App.Droid
{
	public class SquareImageView : FixedSizeImageView
	{
		public SquareImageView(Context context) : base(context)
		{
		}
		
		public SquareImageView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
		}

		public SquareImageView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
		}

		public SquareImageView(IntPtr h, Android.Runtime.JniHandleOwnership o) : base(h, o)
		{
		}
		
		/// <summary>
		/// The base pass settles the width first, and the height then copies it. For example, a
		/// width of 320 pixels gives a 320 by 320 view whatever the height spec asked for.
		/// </summary>
		protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            SetMeasuredDimension(MeasuredWidth, MeasuredWidth);
		}
	}

}
