using System;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace App.Droid
{
	/// <summary>
	/// A vertical layout the user can swipe sideways off the screen. The content follows the
	/// finger; let go past a third of the width, Dismiss is raised, else it slides back.
	/// </summary>
	public class SwipeableLayout : LinearLayout
	{
		/// <summary>
		/// Sideways movement in pixels before a drag is taken as a swipe, so taps on the children
		/// still reach them.
		/// </summary>
		const int SWIPE_SLOP = 16;

		public event Action Dismiss;

		float _DownX;

		public SwipeableLayout(Context context) : base(context)
		{
			Orientation = Orientation.Vertical;
		}

		public SwipeableLayout(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Orientation = Orientation.Vertical;
		}

		public override bool OnInterceptTouchEvent(MotionEvent ev)
		{
			switch (ev.Action)
			{
			case MotionEventActions.Down:
				_DownX = ev.RawX;
				return false;
			case MotionEventActions.Move:
				return Math.Abs(ev.RawX - _DownX) > SWIPE_SLOP;
			default:
				return false;
			}
		}

		public override bool OnTouchEvent(MotionEvent e)
		{
			switch (e.Action)
			{
			case MotionEventActions.Down:
				_DownX = e.RawX;
				return true;
			case MotionEventActions.Move:
				TranslationX = e.RawX - _DownX;
				return true;
			case MotionEventActions.Up:
			case MotionEventActions.Cancel:
				if (e.Action == MotionEventActions.Up && Math.Abs(TranslationX) > Width / 3f)
				{
					var dismiss = Dismiss;
					if (dismiss != null)
					{
						dismiss();
					}
				}
				else
				{
					TranslationX = 0;
				}
				return true;
			}
			return base.OnTouchEvent(e);
		}
	}
}
