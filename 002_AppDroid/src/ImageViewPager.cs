/*
 * Extends the pager so it reports scroll and single-tap gestures without changing how it
 * intercepts touches, and so it leaves horizontal drags to a zoomable image that can still pan.
 * TouchMe raises the events, and ImageViewPager forwards subscriptions to it and feeds it every
 * intercepted touch.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Core;

namespace App.Droid
{
	public class TouchMe : GestureDetector.SimpleOnGestureListener
	{
		public event ImageViewPager.MotionHandler Scrolled;
		public event ImageViewPager.MotionHandler Tapped;

		public TouchMe ()
		{
		}

		/// <summary>
		/// Returns false so the gesture is observed but not consumed; OnSingleTapUp does the same.
		/// </summary>
		public override bool OnScroll (MotionEvent e1, MotionEvent e2, float distanceX, float distanceY)
		{
			if(Scrolled != null)
				Scrolled();
			return false;
		}

		public override bool OnSingleTapUp (MotionEvent e)
		{
			if(Tapped != null)
				Tapped();
			return false;
		}
	}


	public class ImageViewPager : ViewPager
	{
		private TouchMe _GestureListener;
		private GestureDetector _GestureDetector;


		public ImageViewPager(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			_GestureListener = new TouchMe ();
			_GestureDetector = new GestureDetector (context, _GestureListener);
		}

		public ImageViewPager(Context context) : base(context)
		{
			_GestureListener = new TouchMe ();
			_GestureDetector = new GestureDetector (context, _GestureListener);
		}

		/// <summary>
		/// Subscriptions go straight to the listener's event, so handlers fire from gesture
		/// detection on intercepted touches.
		/// </summary>
		public event MotionHandler Scrolled {
			add { _GestureListener.Scrolled += value; }
			remove { _GestureListener.Scrolled -= value; }
		}

		public event MotionHandler Tapped {
			add { _GestureListener.Tapped += value; }
			remove { _GestureListener.Tapped -= value; }
		}
		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			bool retVal = base.OnInterceptTouchEvent (ev);
			// The detector's result is ignored, and the base pager's interception decision is
			// returned unchanged.
			if (_GestureDetector.OnTouchEvent (ev))
			{
			}
			return retVal;
		}

		/// <summary>
		/// Sets a TouchImageView's zoom range to 0.85–10 before asking whether it can scroll by dx;
		/// when it can, the pager leaves the drag to the image instead of changing page.
		/// </summary>
		protected override bool CanScroll (Android.Views.View v, bool checkV, int dx, int x, int y)
		{
			if (v is TouchImageView)
			{
				TouchImageView view = (TouchImageView)v;
                view.MaxZoom = 10f;
                view.MinZoom = 0.85f;
				return view.CanScrollHorizontally (dx);
			}
			return base.CanScroll (v, checkV, dx, x, y);
		}

		public delegate void MotionHandler();
	}
}
