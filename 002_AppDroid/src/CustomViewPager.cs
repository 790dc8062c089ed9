/*
 * A ViewPager whose paging can be switched off, and which raises SwipeOutAtEnd when the user drags
 * left on the last page.
 */
using System;

using Android.Content;
using Android.Util;
using Android.Views;
using Android.Support.V4.View;
using Android.OS;
using Android.Runtime;
using Android.Graphics;

namespace App.Droid {
    public class CustomViewPager : ViewPager {
		private float mStartDragX;

		public delegate void OnSwipeOutAtEnd(object sender, EventArgs e);
		public event OnSwipeOutAtEnd SwipeOutAtEnd = delegate {};

		/// <summary>
		/// _Dead starts true and only the Context constructors clear it. An instance made through
		/// the JNI handle constructor therefore handles touches as a plain ViewPager, although the
		/// paging flag still applies to interception.
		/// </summary>
		bool _Dead = true, _EnablePaging = true;

        public CustomViewPager(Context context) : base(context) {
            Initialize();
        }

        public CustomViewPager(Context context, IAttributeSet attrs) : base(context, attrs) {
             Initialize();
        }

		public CustomViewPager(IntPtr h, JniHandleOwnership o) : base(h, o) { }

        private void Initialize() {
			_Dead = false;
			_EnablePaging = true;
        }

		public override bool OnTouchEvent (MotionEvent ev) {
			if (_Dead) {
				return base.OnTouchEvent (ev);
			}
			if (!_EnablePaging) {
				return false;
			}

			// Example on the last page: down at x=300 and up at x=120 is a left drag, so
			// SwipeOutAtEnd fires. Up at x=350 resets the start point instead.
			if (CurrentItem == Adapter.Count - 1) {
				var action = ev.Action & MotionEventActions.Mask;
				var newX = ev.GetX();
				switch (action) {
				    case MotionEventActions.Down:
						mStartDragX = newX;
					    break;
					case MotionEventActions.Move:
					    break;
					case MotionEventActions.Up:
					    if (newX < mStartDragX && SwipeOutAtEnd != null) {
						    SwipeOutAtEnd (this, null);
					    }
						else {
						    mStartDragX = 0;
						}
					    break;
				}
			}
			else {
				// Off the last page the stored start point is cleared, so a stale value is never
				// compared later.
				mStartDragX = 0;
			}

			return base.OnTouchEvent (ev);
		}

		/// <summary>
		/// Returning false while paging is off lets child views receive drags instead of the pager.
		/// </summary>
		public override bool OnInterceptTouchEvent (MotionEvent e) {
			if (!_EnablePaging) {
				return false;
			}
			return base.OnInterceptTouchEvent (e);
		}

		public void SetPagingEnabled(bool enabled) {
			_EnablePaging = enabled;
		}
    }
}
