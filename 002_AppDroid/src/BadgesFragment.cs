/*
 * Shows a BadgesHtmlProvider screen in a BenchWebView and registers it with the base fragment.
 * OnCreate rejects a host activity that lacks INativeBinding, so the cast in OnCreateView cannot
 * fail.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;


using Core;
using System.IO;
using Core.Screens;

namespace App.Droid
{
	public class BadgesFragment : BaseHtmlProviderFragment
	{
		private BadgesHtmlProvider _HtmlProvider;
		private Core.Html.BenchWebView _WebView;

		public BadgesFragment() : base()
		{
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// This fails early, at creation, rather than later when the provider is built.
			if (!(Activity is BadgesHtmlProvider.INativeBinding)) {
				// Throw
				throw new System.InvalidProgramException("Parent activity must implement INativeBinding interface");
			}
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			// A new provider and web view are made for every view creation.
			_HtmlProvider = new BadgesHtmlProvider ((BadgesHtmlProvider.INativeBinding)Activity);
			_WebView = Core.Html.BenchWebView.Create (Activity);
			_WebView.Screen = _HtmlProvider;
			RegisterWebView (_WebView);
			return _WebView.View;
		}
	}
}
