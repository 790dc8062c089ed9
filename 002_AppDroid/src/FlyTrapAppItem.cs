/*
 * Describes a bundled game entry that supplies its name, description, icon and screenshots from
 * localized strings and packaged asset paths. It overrides properties instead of setting values in
 * the constructor, and it adds no click handling of its own.
 */
using System.Text;
using System.Linq;
using System.Collections.Generic;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Core;
using Core.Model;
using Core.Html;
using Core.MapService;

using Xamarin.Media;
using Xamarin.Geolocation;


using scg = global::System.Collections.Generic;

using Gartevia;
using Xamarin;

namespace App.Droid
{
	public class FlyTrapAppItem : OmletDroidAppItem
	{
		/// <summary>
		/// Cache for ScreenshotsList; it stays null until the first read.
		/// </summary>
		private List<Gartevia.LDAppScreenshot> _ScreenShotsList = null;

		public FlyTrapAppItem(AppItem item) : base(item){}

		public override string DefaultName
		{
			get { return Vernacular.Catalog.GetString("Fly Trap"); }
		}

		public override string Name
		{
			get{ return Vernacular.Catalog.GetString("Fly Trap"); }
		}
				
		public override string Description 
		{ 
			get { return Vernacular.Catalog.GetString("Tap for your life! Keep away from flytraps.");} 
		}

		public override string AndroidPackageName 
		{
			// The value returned is an activity class name, used as this item's package name.
			get { return "app.droid.FlyTrapGameActivity"; }
		}

		public override string IconBlobLinkString 
		{
			get { return PlatformUtils.GetAssetUrl("Shared/FlyTrapGame/icon.png"); }
		}

		public override bool IsBundled
		{
			get { return true; }
		}

		/// <summary>
		/// Returns a new array on each call. The order of these four paths is the order of the
		/// screenshot list.
		/// </summary>
		private string[] _ScreenshotsAssetPath
		{ 
			get
			{ 
				return new string[]{ PlatformUtils.GetAssetUrl("Shared/FlyTrapGame/screenshots/flytrap_0.jpg"),
									 PlatformUtils.GetAssetUrl("Shared/FlyTrapGame/screenshots/flytrap_1.png"),
									 PlatformUtils.GetAssetUrl("Shared/FlyTrapGame/screenshots/flytrap_2.png"),
									 PlatformUtils.GetAssetUrl("Shared/FlyTrapGame/screenshots/flytrap_3.png")
								   };
			} 
		}

		public override List<Gartevia.LDAppScreenshot> ScreenshotsList
		{
			get
			{
				// Built once on first access and then reused, so every read returns the same list
				// instance. It holds one screenshot per asset path, with only the full-size link
				// set.
				if(_ScreenShotsList == null)
				{
					_ScreenShotsList = new List<Gartevia.LDAppScreenshot>();
					foreach(string path in _ScreenshotsAssetPath)
						_ScreenShotsList.Add(new Gartevia.LDAppScreenshot{FullsizeBlobLinkString = path});
				}
				return _ScreenShotsList;
			}
		}
	}
}
