/*
 * A TabPageIndicator whose touch and hover handling starts disabled and is switched on with
 * SetEnable(true). While disabled it intercepts every touch and hover event, so children never get
 * them, and OnTouchEvent returns false, leaving the event unhandled. Once enabled, all three
 * overrides defer to the base class.
 */
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Support.V4.View;
using Android.Util;
using Android.Widget;

using SupportFragment = Android.Support.V4.App.Fragment;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.Views;

namespace App.Droid
{
	public class CustomTabPageIndicator : TabPageIndicator
	{
		private bool _Enable;

		public CustomTabPageIndicator (Context context) : base(context)
		{
			Initialize ();
		}

		public CustomTabPageIndicator (Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize ();
		}

		private void Initialize()
		{
			// Disabled from construction, so tabs ignore input until SetEnable(true) is called.
			_Enable = false;
		}

		public override bool OnInterceptHoverEvent (MotionEvent e)
		{
			if (!_Enable) {
				return true;
			}
			return base.OnInterceptHoverEvent (e);
		}

		public override bool OnInterceptTouchEvent (MotionEvent e)
		{
			if (!_Enable) {
				return true;
			}
			return base.OnInterceptTouchEvent (e);
		}

		public override bool OnTouchEvent (MotionEvent e)
		{
			if (!_Enable) {
				return false;
			}
			return base.OnTouchEvent (e);
		}

		public void SetEnable(bool enable)
		{
			_Enable = enable;
		}
	}
}
