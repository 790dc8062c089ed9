/*
 * Adds a GIF search entry to the app drawer. It supplies a localized title and a bundled icon URL.
 * When tapped, it asks the native drawer binding to close the drawer and then open GIF search.
 * Among the drawer apps here, it is the only one pinned by default.
 */
using static Core.AppDrawerHtmlProvider;

namespace Core
{
    class GIFSearchDrawerApp : DrawerApp
    {
        public GIFSearchDrawerApp (INativeBinding binding)
        {
            Binding = new PlatformBinding<INativeBinding> (binding);
        }

        public override string Title 
        {
            get { 
                return Vernacular.Catalog.GetString ("Gif Search", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_1064.jpg");
            }
        }

        public override string Icon 
        {
            get { 
                return PlatformUtils.GetAssetUrl ("Shared/AppDrawer/Icons/gifsearch.png");
            }
        }

        public override void OnClick ()
        {
            Binding.Dispatch ((binding) => {
                binding.DismissAppDrawer ();
                binding.LaunchGifSearch ();
            });
        }

        public override string Key
        {
            get
            {
                // Type.ToString yields the namespace-qualified name, so the key is
                // "Core.GIFSearchDrawerApp", which is distinct for each drawer app class.
                return GetType().ToString();
            }
        }

        public override bool PinnedByDefault
        {
            get { return true; }
        }
    }
}
