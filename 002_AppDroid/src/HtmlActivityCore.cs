/*
 * Holds the shared web-view lifecycle steps used by the HTML provider base classes, so activities
 * and fragments handle their views the same way. Destroy tears a view down in a fixed order:
 * focus, screen, cleanup, optional memory reduction, settings, detaching from its parent, then the
 * native view. Resume and pause guard the screen with null checks because destroy sets it to null.
 * They also guard the view's OnResume and OnPause behind the Honeycomb SDK level.
 */
using Android.App;
using Core.Html;
using Android.Views;
using Android.OS;

namespace App.Droid
{
    public static class HtmlActivityCore
    {
        public static void DestroyWebView(BenchWebView webView)
        {
            webView.View.ClearFocus();
            webView.Screen.Dispose();
            webView.Cleanup();

            // The extra memory reduction runs only when the started-screen count is zero.
            if (BaseActivityCore.StartedScreens == 0)
            {
                webView.ReduceMemoryNotGoingBack();
            }

            // Nulled after disposal so later Resume or Pause calls skip the screen instead of
            // touching a disposed one.
            webView.Screen = null;

            if (webView.View.Settings != null)
            {
                webView.View.Settings.Dispose();
            }
            // Detach from the parent before Destroy, since a WebView is expected to be out of the
            // view hierarchy when destroyed.
            if (webView.View.Parent != null)
            {
                var viewGroup = webView.View.Parent as ViewGroup;
                if (viewGroup != null)
                {
                    viewGroup.RemoveView(webView.View);
                }
            }

            webView.View.Destroy();
            webView.View.Dispose();
        }

        public static void ResumeWebView(BenchWebView webView)
        {
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                webView.PostContentInvalidateAll();
                webView.View.OnResume();
            }
            else
            {
            }

            // Timers resume on every SDK level, unlike the view's OnResume above.
            webView.View.ResumeTimers();

            if (webView.Screen != null)
            {
                webView.Screen.WillShow();
            }
        }

        public static void PauseWebView(BenchWebView webView)
        {
            // Memory is reduced before the screen is told it is hiding.
            webView.ReduceMemory();

            if (webView.Screen != null)
            {
                webView.Screen.WillHide();
            }
            
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                webView.View.OnPause();
            }
            else
            {
            }
        }
    }
}
