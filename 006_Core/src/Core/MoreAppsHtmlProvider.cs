/*
 * Renders the apps that are not pinned to the drawer as HTML and passes taps and long-presses on
 * them to the native binding. The app list is fetched once, in the constructor. After the base
 * layout task finishes, Load fills the app template for each app and sends the markup to the UI as
 * "Replace". The click handlers look apps up in that same list, using the index that Load
 * assigned.
 */
using Core.Html;
using System;
using System.Collections.Generic;
using System.Text;
using Vernacular;

namespace Core
{
	public class MoreAppsHtmlProvider : SimpleHtmlProvider<AppDrawerHtmlProvider.INativeBinding>
	{
		List<DrawerApp> _Apps;
		float _AppIconHeight = 68;

		public MoreAppsHtmlProvider (AppDrawerHtmlProvider.INativeBinding binding)
			: base("MoreApps", null)
		{
			Binding = new PlatformBinding<AppDrawerHtmlProvider.INativeBinding>(binding);
			_Apps = AppFactory.SharedInstance.ListUnpinnedApps (binding);
		}

		public override PlatformBinding<AppDrawerHtmlProvider.INativeBinding> Binding { get; set; }

		public override void PreLoad()
		{
			base.PreLoad();

			// Load waits for the layout task to complete, and the continuation is wrapped in
			// IgnoreExceptions.
			ExceptionSupport.IgnoreExceptions (LayoutTask.ContinueWith (t => {
				Load ();
			}), true);
		}

		public override void WillShow()
		{
		}

		public override void WillHide()
		{
		}

		public void Load()
		{
			float h = _AppIconHeight;
			StringBuilder sb = new StringBuilder ();

			int i = 0;
			foreach (DrawerApp app in _Apps) {
				// Every app gets the same margin, the icon height formatted with the English
				// culture, so 68 becomes "68" whatever the device locale.
				app.TopMargin = string.Format (AppSupport.EnglishCulture, "{0}", h);
				app.Index = i++;
				_AppTemplate.Value.ApplyAndWriteTo (sb, app);
			}

			ToUi.Invoke (this, "Replace", sb.ToString ());
		}

		public string LocalizedTapIcon
		{
			get {
				return Catalog.GetString ("Tap an icon to launch that app. Long-press an icon to pin it to the App Drawer.", "Tap an icon to launch  app. Long-press an icon to add to the main app page instead of the More App page ; https://translations.example/translation/2014_June_V1/MoreAppsHtmlProvider_89.jpg");
			}
		}

		[DdxBridged]
		public void ClickedApp(int index)
		{
			// The index must be a position assigned by Load; an out-of-range index throws.
			DrawerApp app = _Apps [index];
			Binding.Dispatch (b => b.ClickedApp (app.Key));
		}

		[DdxBridged]
		public void LongPressedApp(int index)
		{
			DrawerApp app = _Apps [index];
			Binding.Dispatch (b => b.LongPressedApp (app.Key));
		}

		static readonly Lazy<TextTemplate> _AppTemplate = new Lazy<TextTemplate> (() => TextTemplate.FromResource ("MoreApps/App.html", false));
	}
}
