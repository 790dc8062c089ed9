/*
 * Adds an unpinned image web search entry to the app drawer, with a localized title and a bundled
 * icon URL. A tap closes the drawer and then launches image web search through the native binding.
 * Its key is the class's full type name.
 */
using static Core.AppDrawerHtmlProvider;

namespace Core
{
    class ImageWebSearchDrawerApp : DrawerApp
    {
        public ImageWebSearchDrawerApp (INativeBinding binding)
        {
            Binding = new PlatformBinding<INativeBinding> (binding);
        }

        public override string Title 
        {
            get { 
                return Vernacular.Catalog.GetString ("Image Search");
            }
        }

        public override string Icon 
        {
            get { 
                return PlatformUtils.GetAssetUrl ("Shared/AppDrawer/Icons/imagewebsearch.png");
            }
        }

        public override void OnClick ()
        {
            Binding.Dispatch ((binding) => {
                // The drawer is dismissed before the search is launched, and both calls run inside
                // the same dispatched action.
                binding.DismissAppDrawer ();
                binding.LaunchImageWebSearchDrawerApp ();
            });
        }

        public override string Key
        {
            get
            {
                return GetType().ToString();
            }
        }

        public override bool PinnedByDefault
        {
            get { return false; }
        }
    }
}
