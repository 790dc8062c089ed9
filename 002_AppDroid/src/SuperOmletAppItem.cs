/*
 * Describes the bundled game as an app item: a localized name and description, the game activity's
 * registered Java name as its package name, and an icon and three screenshots taken from app
 * assets.
 */
using System.Collections.Generic;
using System.Text;
using Core;
using Core.Model;

namespace App.Droid
{
	public class SuperOmletAppItem : OmletDroidAppItem
	{
		public SuperOmletAppItem(AppItem item) : base(item) { }
		
		public override string DefaultName {
      get {
      	return Vernacular.Catalog.GetString("Super Omlet");
      }
    }
    
    public override string Name {
      get {
      	return Vernacular.Catalog.GetString("Super Omlet");
      }
    }
    
    public override string Description {
			get {
				return Vernacular.Catalog.GetString("You have to navigate our super omlet past the obstacles by tap tap!");
			}
		}
    
    public override string AndroidPackageName {
      get {
				// Matches the Register name given to SuperOmletGameActivity.
				return "app.droid.SuperOmletGameActivity";
			}
    }
    
    public override string IconBlobLinkString {
      get {
      	return PlatformUtils.GetAssetUrl("Shared/SuperOmlet/assets/icon.png");
      }
    }
    
    public override bool IsBundled {
      get { return true; }
    }
    
    /// <summary>
    /// Builds a new array on every read. ScreenshotsList reads it only once.
    /// </summary>
    string[] _ScreenshotsAssetPath {
      get {
        return new[] {
          PlatformUtils.GetAssetUrl("Shared/SuperOmlet/screenshots/superomlet_0.jpg"),
          PlatformUtils.GetAssetUrl("Shared/SuperOmlet/screenshots/superomlet_1.jpg"),
          PlatformUtils.GetAssetUrl("Shared/SuperOmlet/screenshots/superomlet_2.jpg")
        };
      }
    }
    
    List<Gartevia.LDAppScreenshot> _ScreenShotsList;
    public override List<Gartevia.LDAppScreenshot> ScreenshotsList {
      get {
      	// The list is built on first access and then reused; each entry carries only its full-size
      	// link.
      	if(null == _ScreenShotsList) {
          _ScreenShotsList = new List<Gartevia.LDAppScreenshot>();
          foreach(var p in _ScreenshotsAssetPath) {
            _ScreenShotsList.Add(new Gartevia.LDAppScreenshot() { FullsizeBlobLinkString = p });
          }
        }
        return _ScreenShotsList;
      }
    }
	}
}
