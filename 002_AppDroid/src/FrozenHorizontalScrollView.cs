using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace App.Droid
{
	/// <summary>
	/// A horizontal scroll view that only the code scrolls (the chat screen's button bar slides
	/// between its two sets of buttons with SmoothScrollTo): touches go to the buttons inside and
	/// never drag it.
	/// </summary>
	public class FrozenHorizontalScrollView : HorizontalScrollView
	{
		public FrozenHorizontalScrollView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			return false;
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			return false;
		}
	}
}
