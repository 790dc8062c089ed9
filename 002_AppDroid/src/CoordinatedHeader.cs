/*
 * A RelativeLayout header that moves to remembered vertical positions and intercepts touches only
 * when allowed. storeCoordinate saves a Y value in one of five slots and jumps there with a
 * zero-length animation; restoreCoordinate animates back to a saved slot over a given duration.
 * The header listens to its own animations to keep mAnimating current, and storeCoordinate ignores
 * new values while an animation runs.
 */
using Android.Content;
using Android.Widget;
using Android.Animation;
using Android.Views;
using Android.Graphics;
using Android.Util;

namespace App.Droid
{
	public class CoordinatedHeader : RelativeLayout, Android.Animation.Animator.IAnimatorListener
	{
		public bool mAnimating = false;

		/// <summary>
		/// Only indexes 0 to 4 are valid; any other index throws IndexOutOfRangeException.
		/// </summary>
		private float[] mCoordinates = new float[5];

		private bool _AllowIntercept;

		public CoordinatedHeader (Context context) : base(context)
		{
			Initialize ();
		}

		public CoordinatedHeader (Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize ();
		}

		public CoordinatedHeader (Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize ();
		}

		private void Initialize()
		{
			_AllowIntercept = false;
		}

		/// <summary>
		/// False by default, so touches reach child views until AllowIntercept(true) is called.
		/// </summary>
		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			return _AllowIntercept;
		}

		public void AllowIntercept(bool allow)
		{
			_AllowIntercept = allow;
		}

		public void restoreCoordinate(int index, int duration)
		{
			float y = mCoordinates[index];
			Animate ()
				.Y (y)
				.SetDuration (duration)
				.SetListener (this)
				.Start ();
		}

		public void storeCoordinate(int index, float y)
		{
			if (mAnimating) {
				return;
			}
			mCoordinates[index] = y;
			// Duration 0 moves the header at once, but still through the animator, so the listener
			// callbacks fire.
			restoreCoordinate (index, 0);
		}

		public void OnAnimationCancel (Android.Animation.Animator animation)
		{
			mAnimating = false;
		}

		public void OnAnimationStart (Android.Animation.Animator animation)
		{
			mAnimating = true;
		}

		public void OnAnimationRepeat (Android.Animation.Animator animation)
		{
			mAnimating = true;
		}

		public void OnAnimationEnd (Android.Animation.Animator animation)
		{
			mAnimating = false;
		}
    }
}
