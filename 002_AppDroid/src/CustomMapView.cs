/*
 * A map view that stops parent scrolling containers from taking over its touch gestures while a
 * finger is down.
 */
using System;

using Android.Widget;
using Android.Graphics.Drawables;
using Android.Gms.Maps;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.OS;

namespace App.Droid {
    public class CustomMapView : MapView {
        public CustomMapView(Context context) : base(context) {
            Initialize();
        }

        public CustomMapView(Context context, IAttributeSet attrs) : base(context, attrs) {
             Initialize();
        }

        public CustomMapView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) {
            Initialize();
        }
        private void Initialize() {
        }
        public override bool DispatchTouchEvent (MotionEvent e)
		{
			switch (e.Action) {
			case MotionEventActions.Down:
				// On touch down, ancestors are told not to intercept, so a drag over the map pans
				// the map instead of scrolling the surrounding view. Up or Cancel hands
				// interception back, and moves leave it as it is.
				RequestDisallowInterceptTouchEvent (true);
				break;
			case MotionEventActions.Cancel:
			case MotionEventActions.Up:
				RequestDisallowInterceptTouchEvent (false);
				break;
			}
			return base.DispatchTouchEvent (e);
		}
    }
}
