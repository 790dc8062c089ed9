/*
 * Adds an unpinned QR scanning entry to the app drawer, with a localized title and a bundled icon
 * URL. A tap closes the drawer and then starts a barcode scan through the native binding. Its key
 * is the full type name.
 */
using static Core.AppDrawerHtmlProvider;

namespace Core
{
    class ZXingScannerApp : DrawerApp
    {
        public ZXingScannerApp (INativeBinding binding)
        {
            Binding = new PlatformBinding<INativeBinding> (binding);
        }

        public override string Title 
        {
            get { 
                return Vernacular.Catalog.GetString ("QR", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_1156.jpg");
            }
        }

        public override string Icon 
        {
            get { 
                return PlatformUtils.GetAssetUrl ("Shared/AppDrawer/Icons/qr.png");
            }
        }

        public override void OnClick ()
        {
            Binding.Dispatch ((binding) => {
                // The drawer is dismissed before scanning starts, and both calls run in one
                // dispatched action on the native binding.
                binding.DismissAppDrawer();
                binding.ScanBarcode ();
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
