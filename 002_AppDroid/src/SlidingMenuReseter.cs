/*
 * Subclasses SlidingMenu so that, on Android versions before Jelly Bean, every SurfaceView under
 * the content view asks its parent to recompute a transparent region while the menu layers are
 * managed.
 */
using Com.Jeremyfeinstein.Slidingmenu.Lib;
using Android.Content;
using Android.Views;

namespace App.Droid
{
    public class SlidingMenuReseter : SlidingMenu
    {
        public SlidingMenuReseter(Android.Content.Context c) : base (c)
		{
		}
		
		public static void ResetSurfaceViews(Android.Views.View current)
		{
			// Recursion reaches nested SurfaceViews, and a view that is not a group ends the walk.
			if (current is SurfaceView) 
			{
				current.Parent.RequestTransparentRegion(current);
			}
			
			var viewGroup = current as ViewGroup;
			
			if (viewGroup == null) {
				return;
			}
			
			var numChildren = viewGroup.ChildCount;
			
			for (var i = 0; i < numChildren; i++) 
			{
				ResetSurfaceViews (viewGroup.GetChildAt (i));
			}
		}

        public override void ManageLayers(float p0)
        {
			Android.App.Activity activity = (Android.App.Activity)this.Context;
			if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.JellyBean) 
			{
				ResetSurfaceViews (this.Content);
			}
        }
    }
}
