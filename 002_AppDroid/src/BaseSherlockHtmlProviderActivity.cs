/*
 * Base activity for screens that host BenchWebView objects, with the same register, resume, pause
 * and destroy handling as the other HTML provider bases, all routed through HtmlActivityCore.
 * Views added while IsResumed is true get WillShow immediately. Otherwise they are shown by the
 * next OnResume, which runs after base.OnResume, while OnPause handles the views before
 * base.OnPause. OnDestroy destroys every view and clears the list before base.OnDestroy, then
 * forces a garbage collection. It also implements IKillSwitch: the service connection callbacks do
 * nothing, and UserSignupRequired defers to BaseActivityCore with this activity.
 */
using System;
using Android.App;
using Core.Html;
using Android.OS;
using Core;
using Android.Content;
using System.Collections.Generic;

namespace App.Droid
{
    /// <summary>
    /// Base activity for Html providers.
    /// </summary>
    public abstract class BaseSherlockHtmlProviderActivity : BaseSherlockActivity, IKillSwitch
    {      
        /// <summary>
        /// Is this activityy resumed.
        /// </summary>
        protected bool IsResumed;
        
        /// <summary>
        /// Is this activity timing.
        /// </summary>
        protected readonly bool ActivityTiming;

        /// <summary>
        /// Every view here is destroyed by OnDestroy unless removed first through
        /// UnregisterWebView.
        /// </summary>
        readonly List<BenchWebView> _WebViews = new List<BenchWebView>();
        
        protected void RegisterWebView(BenchWebView webView)
        {
            webView.Screen.PreLoad();
            // Covers views added after OnResume has already run, which would otherwise not be
            // shown until the next resume.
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
        
        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
        }

		protected override void OnDestroy()
		{
            foreach (var webView in _WebViews){
                HtmlActivityCore.DestroyWebView(webView);
            }
            _WebViews.Clear();

            base.OnDestroy();
            // Runs after the base destroy so the disposed views and their screens can be
            // reclaimed.
            GC.Collect();
		}

        protected override void OnResume()
        {
            base.OnResume();

            foreach (var webView in _WebViews)
            {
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
            // Cleared after the base pause; any view registered from here on waits for the next
            // OnResume to get WillShow.
            IsResumed = false;
        }
        
        public void OnServiceConnected(ComponentName name, Android.OS.IBinder service)
        {
        }
        
        public void OnServiceDisconnected(ComponentName name)
        {
        }
        
        public bool UserSignupRequired()
        {
            // Passes this activity so the shared check can run against it.
            return BaseActivityCore.UserSignupRequired(this);
        }
    }
}
