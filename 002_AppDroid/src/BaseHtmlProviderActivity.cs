/*
 * Keeps a list of registered BenchWebView objects and drives each one through this activity's
 * lifecycle using HtmlActivityCore. On resume the views are resumed after the base call, on pause
 * they are paused before it, and on destroy they are destroyed and the list emptied before the
 * base call. IsResumed is true between OnResume and OnPause, so a view registered while the
 * activity is visible gets WillShow at once instead of waiting for the next resume.
 */
using System;
using Core;
using Core.Html;
using Android.OS;
using System.Collections.Generic;

namespace App.Droid
{
    public abstract class BaseHtmlProviderActivity : BaseActivity, IManagedLifecycle
    {
        public bool IsResumed { get; private set; }
        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Owns teardown of every view added here: OnDestroy destroys each one, then clears the
        /// list.
        /// </summary>
        readonly List<BenchWebView> _WebViews = new List<BenchWebView>();

        protected void RegisterWebView(BenchWebView webView)
        {
            webView.Screen.PreLoad();
            // Without this, a view added while resumed would miss the WillShow that OnResume gives
            // every registered view.
            if (IsResumed && webView.Screen != null)
            {
                webView.Screen.WillShow();
            }

            _WebViews.Add(webView);
        }

        protected void RegisterWebView(params BenchWebView[] webViews)
        {
            foreach (var w in webViews)
            {
                RegisterWebView(w);
            }
        }

        protected void UnregisterWebView(BenchWebView webView)
        {
            _WebViews.Remove(webView);
        }

		protected override void OnDestroy()
		{
			BaseActivityCore.NukeInputFocus (this);

            // Set before the views are torn down, so it already reads true while they are being
            // destroyed.
            IsDestroyed = true;
            foreach(var webView in _WebViews){
                HtmlActivityCore.DestroyWebView(webView);
            }
            _WebViews.Clear();

            base.OnDestroy();
            GC.Collect();
		}

        protected override void OnResume()
        {
            base.OnResume();
            foreach (var webView in _WebViews){
                HtmlActivityCore.ResumeWebView(webView);
            }
            IsResumed = true;
        }

        protected override void OnPause()
        {
            foreach (var webView in _WebViews){
                HtmlActivityCore.PauseWebView(webView);
            }

            base.OnPause();
            IsResumed = false;
        }
    }
}
