/*
 * Gives fragments the same web-view lifecycle handling as the activity base: registered
 * BenchWebView objects are kept in a list and resumed, paused and destroyed through
 * HtmlActivityCore as the fragment's own callbacks run. Views are resumed after base.OnResume,
 * paused before base.OnPause, and destroyed and dropped before base.OnDestroy. IsResumed is true
 * between OnResume and OnPause, so RegisterWebView can call WillShow at once on a view added while
 * the fragment is visible.
 */
using System;
using Core;
using Core.Html;
using Android.OS;
using Android.Views;
using System.Collections.Generic;
using Android.App;

namespace App.Droid
{
    public abstract class BaseHtmlProviderFragment : Fragment, IManagedLifecycle
    {
        public bool IsResumed { get; private set; }
        public bool IsDestroyed { get; private set; }

        /// <summary>
        /// Emptied only in OnDestroy; UnregisterWebView removes a view from lifecycle handling
        /// without destroying it.
        /// </summary>
        readonly List<BenchWebView> _WebViews = new List<BenchWebView>();

        protected void RegisterWebView(BenchWebView webView)
        {
            webView.Screen.PreLoad();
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

        public override void OnDestroy()
        {
            IsDestroyed = true;
            foreach(var webView in _WebViews){
                HtmlActivityCore.DestroyWebView(webView);
            }
            _WebViews.Clear();

            base.OnDestroy();
            GC.Collect();
        }

        public override void OnResume()
        {
            base.OnResume();
            foreach (var webView in _WebViews){
                HtmlActivityCore.ResumeWebView(webView);
            }
            // Set only after every registered view has resumed.
            IsResumed = true;
        }

        public override void OnPause()
        {
            foreach (var webView in _WebViews){
                HtmlActivityCore.PauseWebView(webView);
            }

            base.OnPause();
            IsResumed = false;
        }
    }
}
