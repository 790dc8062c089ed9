/*
 * A sliding menu that, on each layer update, tells every BenchWebView in its content that the
 * sliding state changed. On platform versions below Honeycomb, or when the window is hardware
 * accelerated, it also asks each SurfaceView's parent to recompute its transparent region. Both
 * helpers walk the view tree depth-first from the view they are given.
 */
using Android;

using Com.Jeremyfeinstein.Slidingmenu.Lib;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Util;

using Core;
using Core.Html;
using Core.Screens;

namespace App.Droid
{
    public class SlidingMenuWithWebViews : SlidingMenu
    {
        public SlidingMenuWithWebViews(Context c)
            : base(c)
        {
            
        }

        /// <summary>
        /// Recursive: any SurfaceView found below the given view requests a transparent region on
        /// its parent. A view that is not a ViewGroup ends that branch of the walk.
        /// </summary>
        public static void ResetSurfaceViews(View current)
        {
            if (current is SurfaceView)
            {
                current.Parent.RequestTransparentRegion(current);
            }

            ViewGroup cg = current as ViewGroup;
            if (cg == null)
            {
                return;
            }

            for (var i = 0; i < cg.ChildCount; i++)
            {
                ResetSurfaceViews(cg.GetChildAt(i));
            }
        }

        /// <summary>
        /// Sends SlidingStateChanged with no data to the screen of each BenchWebView that has one.
        /// The walk still descends into the web view itself if it is a ViewGroup.
        /// </summary>
        public static void NotifySlidingStateChange(View current)
        {
            if (current is BenchWebView)
            {
                var wv = current as BenchWebView;
                if (wv.Screen != null)
                {
                    wv.Screen.ToUi(wv.Screen, "SlidingStateChanged", null);
                }
            }

            ViewGroup cg = current as ViewGroup;
            if (cg == null)
            {
                return;
            }

            for (var i = 0; i < cg.ChildCount; i++)
            {
                NotifySlidingStateChange(cg.GetChildAt(i));
            }
        }

        public override void ManageLayers(float p0)
        {
            NotifySlidingStateChange(Content);

            // XXX: see https://android.googlesource.com/platform/frameworks/base/+/3783464b008797349495f4257c9b553e43b641fe
            // not upstream until jellybean.
            Activity activity = (Activity) Context;
            // The cast requires the menu's Context to be an Activity. The reset runs below
            // Honeycomb, or when the decor view is hardware accelerated.
            if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Honeycomb
                    || activity.Window.DecorView.IsHardwareAccelerated) {
                ResetSurfaceViews(Content);
            }
        }
    }
}
