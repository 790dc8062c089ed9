/*
 * Adds an unpinned JiffyGIF entry to the app drawer, with a localized title and a bundled icon
 * URL. Its key is the full type name. A tap only asks the native binding to start recording a
 * JiffyGIF.
 */
using static Core.AppDrawerHtmlProvider;

namespace Core
{
    class JiffyGIFDrawerApp : DrawerApp
    {
        public JiffyGIFDrawerApp (INativeBinding binding)
        {
            Binding = new PlatformBinding<INativeBinding> (binding);
        }

        public override string Title 
        {
            get { 
                // The second argument to GetString is context for translators; the first string is
                // the one that is looked up and shown.
                return Vernacular.Catalog.GetString ("JiffyGIF", "This is a feature in our app where you can record a short video clip and it turns it into a GIF. Jiffy in English means quick (as in length of time).; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_1024.jpg");
            }
        }

        public override string Icon 
        {
            get { 
                return PlatformUtils.GetAssetUrl ("Shared/AppDrawer/Icons/jiffygif.png");
            }
        }

        public override void OnClick ()
        {
             // Unlike the other drawer apps here, this handler does not call DismissAppDrawer, so
             // the drawer is left to the native side.
             Binding.Dispatch ((binding) => {
                binding.RecordJiffyGIF();
            });
        }

        public override string Key {
            get {
                return GetType().ToString();
            }
        }

        public override bool PinnedByDefault {
            get { return false; }
        }
    }
}
