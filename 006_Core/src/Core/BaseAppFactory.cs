/*
 * Defines the abstract factory that supplies the app drawer's entries, together with the abstract
 * entry classes they derive from. Building the factory asks the subclass for every app through
 * ListAllApps and hands that list to the AppListManager singleton. ListPinnedApps and IsAppPinned
 * later read that singleton's PinnedApps keys. Each entry is a DrawerApp whose Key is the value
 * compared against PinnedApps, so keys must stay stable and unique. The nested abstract classes
 * fix titles, icons, keys and pinning defaults for built-in tools and for web apps built from
 * AppListManager records. OnClick and any other unimplemented members are left to platform
 * subclasses, and OnClick receives an IPlatformAppBinding. A small view model at the end supplies
 * localized labels for feed settings.
 */
using System;
using System.Collections.Generic;
using Core.AppModel;
using Core.Html;

namespace Core
{
    /// <summary>
    /// This factory creates all the different platform independent apps we have.
    /// </summary>
    public abstract class BaseAppFactory
    {
        /// <summary>
        /// Building the factory immediately lists all apps and seeds AppListManager's pinned and
        /// unpinned lists. ListAllApps is dispatched to the subclass while still inside the base
        /// constructor, so it runs before the subclass constructor body; an override must not rely
        /// on fields that body sets.
        /// </summary>
        public BaseAppFactory()
        {
            var apps = ListAllApps();
            // The singleton holds the pinned keys that ListPinnedApps and IsAppPinned read later,
            // so it has to be initialized before either of them is used.
            AppListManager.Instance.InitializePinAndUnpinnedLists(apps);
        }

        /// <summary>
        /// Lists all apps.
        /// </summary>
        public abstract List<DrawerApp> ListAllApps();

        /// <summary>
        /// Returns a base drawer app entry for the "pin-able" apps"
        /// </summary>
        public abstract List<DrawerApp> ListAllPinnableApps();

        /// <summary>
        /// Not an actual app but a list drawer app for more apps.
        /// </summary>
        public abstract MoreAppsDrawerApp GetMoreAppsDrawerApp();

        /// <summary>
        /// Lists the pinned apps.
        /// </summary>
        public List<DrawerApp> ListPinnedApps()
        {
            // Builds the result in the order of AppListManager.PinnedApps, not the order
            // ListAllApps returns. It looks each pinned key up in a fresh list of all apps.
            // Example: PinnedApps [B, A] with all apps [A, B, C] yields [B, A].
            var allApps = ListAllApps();
            var pinnedApps = new List<DrawerApp>();
            foreach (var pinned in AppListManager.Instance.PinnedApps)
            {
                // Keys are compared with ordinal string equality, and List.Find returns the first
                // match, so if two apps shared a key only the earlier one in ListAllApps would
                // appear.
                var app = allApps.Find((x) => x.Key == pinned);
                pinnedApps.Add(app);
            }
            return pinnedApps;
        }

        /// <summary>
        /// Returns true if an app with a key is pinned.
        /// </summary>
        public bool IsAppPinned(string appKey)
        {
            // Pinned state is a key lookup in the singleton, so the argument must be the app's Key
            // (a web app's Callback or a built-in's key string), not its Title.
            return AppListManager.Instance.PinnedApps.Contains(appKey);
        }

        /// <summary>
        /// Base for every drawer entry. Index and TopMargin are the only settable members, and
        /// Opacity is fixed to "1". Everything else is abstract and read-only, and OnClick receives
        /// the platform binding for acting on the current feed or drawer.
        /// </summary>
        public abstract class DrawerApp
        {
            /// <summary>
            /// Gets or sets the index for this drawer app.
            /// </summary>
            public int Index { get; set; }

            /// <summary>
            /// Gets or sets the top margin.
            /// </summary>
            public string TopMargin { get; set; }

            /// <summary>
            /// Gets the opacity.
            /// </summary>
            public string Opacity { get { return "1"; } }

            /// <summary>
            /// Gets the display title of the app.
            /// </summary>
            public abstract string Title { get; }

            /// <summary>
            /// Gets the icon png url of the app.
            /// </summary>
            public abstract string Icon { get; }

            /// <summary>
            /// Returns true if this drawer is opened within the app drawer.
            /// </summary>
            public abstract bool ShouldOpenInDrawer { get; }

            /// <summary>
            /// Invoked when this app icon is pressed.
            /// </summary>
            public abstract void OnClick(IPlatformAppBinding binding);

            /// <summary>
            /// Returns true if this drawer app is default pinned.
            /// </summary>
            public abstract bool PinnedByDefault { get; }

            /// <summary>
            /// Gets a unique key for this drawer app.
            /// </summary>
            public abstract string Key { get; }

            /// <summary>
            /// Gets the app description.
            /// </summary>
            public abstract string AppDescription { get; }

            /// <summary>
            /// Gets the developer name.
            /// </summary>
            public abstract string DeveloperName { get; }

            /// <summary>
            /// Gets the "likes".
            /// </summary>
            public abstract int Likes { get; }

            /// <summary>
            /// Gets a value indicating if this is a "bundled" app.
            /// </summary>
            public abstract bool IsBundled { get; }

            /// <summary>
            /// Gets the bundle id of our app.
            /// </summary>
            public abstract string BundleID { get; }

            /// <summary>
            /// Gets the developer identity of our app.
            /// </summary>
            public abstract string DeveloperID { get; }
        }

        /// <summary>
        /// Drawer entry for an app described by an AppListManager record rather than built into the
        /// program. Both constructors copy the record into a PrivateAppEntry, and the getters read
        /// from that copy. It is never bundled, and its Key is the record's Callback.
        /// ShouldOpenInDrawer and OnClick are left to subclasses.
        /// </summary>
        public abstract class WebAppDrawerApp : DrawerApp
        {
            /// <summary>
            /// Builds from AppEntry, which supplies only name, icon, bundle id, callback and the
            /// iTunes value. DeveloperID, AppDescription and DeveloperName stay null and Likes
            /// stays 0, so those getters return these defaults for entries made this way.
            /// </summary>
            public WebAppDrawerApp(AppListManager.AppEntry app)
            {
                _App = new PrivateAppEntry();
                _App.Name = app.Name;
                _App.Icon = app.Icon;
                _App.BundleId = app.BundleId;
                _App.Callback = app.Callback;
                _App.ITunes = app.ITunes;
            }

            /// <summary>
            /// Builds from AppEntry2, whose members carry different names (AppName, AppIcon,
            /// DeveloperIdentity, Itunes) and which also holds developer, description, likes and
            /// package data; every PrivateAppEntry property is filled.
            /// </summary>
            public WebAppDrawerApp(AppListManager.AppEntry2 app)
            {
                _App = new PrivateAppEntry();
                _App.Name = app.AppName;
                _App.Icon = app.AppIcon;
                _App.BundleId = app.BundleID;
                _App.DeveloperID = app.DeveloperIdentity;
                _App.Callback = app.Callback;
                _App.ITunes = app.Itunes;
                _App.PackageName = app.PackageName;
                _App.AppDescription = app.AppDescription;
                _App.DeveloperName = app.DeveloperName;
                _App.Likes = app.Likes;
            }

            public override string Title
            {
                get
                {
                    // Six known names are passed through the localization catalog, using the
                    // English name itself as the lookup string. The comparison is exact and
                    // case-sensitive, so "quickpoll" would not match and would be shown as stored.
                    if (_App.Name == "QuickPoll")
                    {
                        return Vernacular.Catalog.GetString("QuickPoll", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_631.jpg");
                    }
                    else if (_App.Name == "Snap")
                    {
                        return Vernacular.Catalog.GetString("Snap", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_633.jpg");
                    }
                    else if(_App.Name == "Tudou Search")
                    {
                        return Vernacular.Catalog.GetString("Tudou Search", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_635.jpg");
                    }
                    else if (_App.Name == "Video Search")
                    {
                        return Vernacular.Catalog.GetString("Video Search", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_637.jpg");
                    }
                    else if (_App.Name == "YouTube Search")
                    {
                        return Vernacular.Catalog.GetString("YouTube Search", null);
                    }
                    else if (_App.Name == "Git Chat")
                    {
                        return Vernacular.Catalog.GetString("Git Chat", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_641.jpg");
                    }
            
                    // Any other name, for example a web app named "Foo", is shown exactly as its
                    // record gives it, without a catalog lookup.
                    return _App.Name;
                }
            }

            public override string Icon
            {
                get { return _App.Icon; }
            }
           
            public override int Likes
            {
                get { return _App.Likes; }
            }

            public override string BundleID
            {
                get { return _App.BundleId; }
            }

            public override string DeveloperID
            {
                get { return _App.DeveloperID; }
            }

            public override bool PinnedByDefault
            {
                get
                {
                    // Only one hard-coded bundle id is pinned by default, and only when
                    // PlatformUtils.IsTaiwan is true; every other web app starts unpinned. The
                    // bundle id must match exactly, case included.
                    if (_App.BundleId == "zaldaria.omlet.webapps.PTTHotPost" && PlatformUtils.IsTaiwan)
                    {
                        return true;
                    }

                    return false;
                }
            }

            /// <summary>
            /// The record's Callback doubles as the pin key, so two records with the same Callback
            /// would be indistinguishable to IsAppPinned and ListPinnedApps.
            /// </summary>
            public override string Key
            {
                get { return _App.Callback; }
            }

            public override bool IsBundled
            {
                get { return false; }
            }

            public override string AppDescription
            {
                get { return _App.AppDescription; }
            }

            public override string DeveloperName
            {
                get { return _App.DeveloperName; }
            }
            /// <summary>
            /// Re-declared abstract so every concrete web-app subclass must supply its own click
            /// behavior using the binding.
            /// </summary>
            public abstract override void OnClick(IPlatformAppBinding binding);

            /// <summary>
            /// Mutable copy of the fields taken from either record type, which lets both
            /// constructors feed the same getters. PackageName and ITunes can be set but have no
            /// getter here.
            /// </summary>
            protected class PrivateAppEntry
            {
                public string Name { get; set; }
                public string Icon { get; set; }
                public string BundleId { get; set; }
                public string DeveloperID { get; set; }
                public string PackageName { set { _packageName = value; } }
                public string Callback { get; set; }
                public string ITunes { set { _iTunes = value; } }
                public string AppDescription { get; set; }
                public string DeveloperName { get; set; }
                public int Likes { get; set; }
                private string _packageName;
                private string _iTunes;
            }

            /// <summary>
            /// Assigned in both constructors and protected, so subclasses can read copied fields
            /// that have no public override, such as Name and Callback.
            /// </summary>
            protected PrivateAppEntry _App;
        }

        /// <summary>
        /// Entry that opens the list of further apps rather than being an app itself; it is bundled
        /// and pinned by default. Likes, BundleID, ShouldOpenInDrawer and OnClick remain for the
        /// concrete subclass.
        /// </summary>
        public abstract class MoreAppsDrawerApp : DrawerApp
        {
            public MoreAppsDrawerApp()
            {
            }

            public override string Title
            {
                get { return Vernacular.Catalog.GetString("More Apps", null); }
            }

            public override string Icon
            {
                // The icon is a shared asset path turned into a URL by PlatformUtils, so the same
                // relative path serves every platform.
                get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/moreapps.png"); }
            }

            public override bool PinnedByDefault
            {
                get { return true; }
            }

            public override string Key
            {
                // GetType() reports the runtime subclass, so the key is the full name of the
                // concrete platform class. For example, class MoreApps in namespace Foo gives
                // "Foo.MoreApps", and a class nested in Outer gives "Foo.Outer+MoreApps". Renaming
                // or moving that class changes the key, which then no longer matches keys already
                // in PinnedApps.
                get { return GetType().ToString(); }
            }

            public override bool IsBundled
            {
                get { return true; }
            }

            public override string AppDescription
            {
                get { return "Find more apps!"; }
            }

            public override string DeveloperName
            {
                get { return Vernacular.Catalog.GetString("Omlet", null); }
            }

            public override string DeveloperID
            {
                get { return AppListManager.INTEGRATED_DEV_ID; }
            }
        }

        /// <summary>
        /// Built-in camera entry, bundled and pinned by default. Likes and ShouldOpenInDrawer
        /// remain for subclasses, and OnClick is re-declared abstract.
        /// </summary>
        public abstract class CameraDrawerApp : DrawerApp
        {
            public CameraDrawerApp()
            {
            }

            public override string Title
            {
                get { return Vernacular.Catalog.GetString("Camera", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_310.jpg"); }
            }

            public override string Icon
            {
                get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/camera.png"); }
            }

            /// <summary>
            /// Unlike the GetType-based keys, this key is a fixed string, so the platform
            /// subclass's name or namespace does not affect whether the camera counts as pinned.
            /// </summary>
            public override string Key
            {
                get { return "Core.CameraDrawerApp"; }
            }

            public override bool PinnedByDefault
            {
                get { return true; }
            }

            public override bool IsBundled
            {
                get { return true; }
            }

            public override string AppDescription
            {
                get { return "Take a picture and send it to the chat!"; }
            }

            public override string DeveloperName
            {
                get { return Vernacular.Catalog.GetString("Omlet", null); }
            }

            public override string BundleID
            {
                get { return "omlet.camera"; }
            }

            public override string DeveloperID
            {
                get { return AppListManager.INTEGRATED_DEV_ID; }
            }


            public abstract override void OnClick(IPlatformAppBinding binding);
        }

        /// <summary>
        /// Built-in photo picker entry, bundled and pinned by default. Subclasses still have to
        /// provide BundleID, Likes, ShouldOpenInDrawer and the inherited abstract OnClick.
        /// </summary>
        public abstract class BasicPhotoPickerDrawerApp : DrawerApp
        {
            public BasicPhotoPickerDrawerApp()
            {
            }

            public override string Title
            {
                get { return Vernacular.Catalog.GetString("Add Picture", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_388.jpg"); }
            }

            public override string Icon
            {
                get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/album.png"); }
            }

            /// <summary>
            /// Fixed key string, so pinning does not depend on the concrete subclass's type name.
            /// </summary>
            public override string Key
            {
                get { return "Core.PhotoPickerDrawerApp"; }
            }

            public override bool PinnedByDefault
            {
                get { return true; }
            }

            public override bool IsBundled
            {
                get { return true; }
            }

            public override string AppDescription
            {
                get { return "Find a photo or image to send to the feed!"; }
            }

            public override string DeveloperName
            {
                get { return Vernacular.Catalog.GetString("Omlet", null); }
            }

            public override string DeveloperID
            {
                get { return AppListManager.INTEGRATED_DEV_ID; }
            }
        }


        /// <summary>
        /// GIF search entry, bundled but not pinned by default. BundleID, Likes and
        /// ShouldOpenInDrawer remain for subclasses.
        /// </summary>
        public abstract class GIFSearchDrawerApp : DrawerApp
        {
            public GIFSearchDrawerApp()
            {
            }

            public override string Title
            {
                get { return Vernacular.Catalog.GetString("Gif Search", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_1064.jpg"); }
            }

            public override string Icon
            {
                get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/gifsearch.png"); }
            }

            /// <summary>
            /// Key comes from the runtime type name, as with the more-apps entry, so the concrete
            /// class name decides the pin key.
            /// </summary>
            public override string Key
            {
                get { return GetType().ToString(); }
            }

            public override bool PinnedByDefault
            {
                get { return false; }
            }

            public override bool IsBundled
            {
                get { return true; }
            }

            public override string AppDescription
            {
                get { return "Find a GIF to send to the feed!"; }
            }

            public override string DeveloperName
            {
                get { return Vernacular.Catalog.GetString("Omlet", null); }
            }

            public override string DeveloperID
            {
                get { return AppListManager.INTEGRATED_DEV_ID; }
            }
            public abstract override void OnClick(IPlatformAppBinding binding);
        }

        /// <summary>
        /// Image web search entry, bundled and not pinned by default. Its key is the runtime type
        /// name, and OnClick, BundleID, Likes and ShouldOpenInDrawer remain abstract.
        /// </summary>
        public abstract class ImageWebSearchDrawerApp : DrawerApp
        {
            public ImageWebSearchDrawerApp()
            {
            }

            public override string Title
            {
                get { return Vernacular.Catalog.GetString("Image Search", null); }
            }

            public override string Icon
            {
                get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/imagewebsearch.png"); }
            }

            public override string Key
            {
                get { return GetType().ToString(); }
            }

            public override bool PinnedByDefault
            {
                get { return false; }
            }

            public override bool IsBundled
            {
                get { return true; }
            }

            public override string AppDescription
            {
                get { return "Search for an image to send to the feed!"; }
            }

            public override string DeveloperName
            {
                get { return Vernacular.Catalog.GetString("Omlet", null); }
            }

            public override string DeveloperID
            {
                get { return AppListManager.INTEGRATED_DEV_ID; }
            }
        }

        /// <summary>
        /// JiffyGIF entry, bundled and not pinned by default, with a key taken from the runtime
        /// type name. BundleID, Likes and ShouldOpenInDrawer remain for subclasses.
        /// </summary>
        public abstract class JiffyGIFDrawerApp : DrawerApp
        {
            public JiffyGIFDrawerApp()
            {
            }

            public override string Title
            {
                get { return Vernacular.Catalog.GetString("JiffyGIF", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_1024.jpg"); }
            }

            public override string Icon
            {
                get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/jiffygif.png"); }
            }

            public override string Key
            {
                get { return GetType().ToString(); }
            }

            public override bool PinnedByDefault
            {
                get { return false; }
            }

            public override bool IsBundled
            {
                get { return true; }
            }

            public override string AppDescription
            {
                get { return "Find a GIF to send to the feed!"; }
            }

            public override string DeveloperName
            {
                get { return Vernacular.Catalog.GetString("Omlet", null); }
            }

            public override string DeveloperID
            {
                get { return AppListManager.INTEGRATED_DEV_ID; }
            }
            public abstract override void OnClick(IPlatformAppBinding binding);
        }

        /// <summary>
        /// QR scanning entry, bundled and not pinned by default, with a key taken from the runtime
        /// type name. OnClick, BundleID, Likes and ShouldOpenInDrawer remain abstract.
        /// </summary>
        public abstract class ZXingScannerApp : DrawerApp
        {
            public ZXingScannerApp()
            {
            }

            public override string Title
            {
                get { return Vernacular.Catalog.GetString("QR", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_1156.jpg"); }
            }

            public override string Icon
            {
                get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/qr.png"); }
            }

            public override string Key
            {
                get { return GetType().ToString(); }
            }

            public override bool PinnedByDefault
            {
                get { return false; }
            }

            public override bool IsBundled
            {
                get { return true; }
            }

            public override string AppDescription
            {
                get { return "Scan a QR code!"; }
            }

            public override string DeveloperName
            {
                get { return Vernacular.Catalog.GetString("Omlet", null); }
            }

            public override string DeveloperID
            {
                get { return AppListManager.INTEGRATED_DEV_ID; }
            }
        }

        /// <summary>
        /// Sticker-making entry, bundled and pinned by default. Its fixed key keeps pinning
        /// independent of the subclass name, and BundleID, Likes and ShouldOpenInDrawer remain for
        /// subclasses.
        /// </summary>
        public abstract class MakeStickerDrawerApp : DrawerApp
        {
            public MakeStickerDrawerApp()
            {
            }

            public override string Title
            {
                get { return Vernacular.Catalog.GetString("Make Sticker", null); }
            }

            public override string Icon
            {
                get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/custom_sticker.png"); }
            }

            public override string Key
            {
                get { return "Core.MakeStickerDrawerApp"; }
            }

            public override bool PinnedByDefault
            {
                get { return true; }
            }

            public override bool IsBundled
            {
                get { return true; }
            }

            public override string AppDescription
            {
                get { return "Make your own custom sticker!"; }
            }

            public override string DeveloperName
            {
                get { return Vernacular.Catalog.GetString("Omlet", null); }
            }

            public override string DeveloperID
            {
                get { return AppListManager.INTEGRATED_DEV_ID; }
            }

            public abstract override void OnClick(IPlatformAppBinding binding);
        }

        /// <summary>
        /// Photo editing entry, bundled and pinned by default, using a fixed key string. BundleID,
        /// Likes and ShouldOpenInDrawer remain for subclasses.
        /// </summary>
        public abstract class EditPhotoDrawerApp : DrawerApp
        {
            public EditPhotoDrawerApp()
            {
            }

            public override string Title
            {
                get { return Vernacular.Catalog.GetString("Edit Photo", "https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_825.jpg"); }
            }

            public override string Icon
            {
                get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/editphoto.png"); }
            }

            public override string Key
            {
                get { return "Core.EditPhotoDrawerApp"; }
            }

            public override bool PinnedByDefault
            {
                get { return true; }
            }

            public override bool IsBundled
            {
                get { return true; }
            }

            public override string AppDescription
            {
                get { return "Draw and edit a photo to send to the feed!"; }
            }

            public override string DeveloperName
            {
                get { return Vernacular.Catalog.GetString("Omlet", null); }
            }

            public override string DeveloperID
            {
                get { return AppListManager.INTEGRATED_DEV_ID; }
            }

            public abstract override void OnClick(IPlatformAppBinding binding);
        }

        /// <summary>
        /// Check-in entry, bundled and pinned by default, with a key taken from the runtime type
        /// name. AppDescription, BundleID, Likes and ShouldOpenInDrawer are not overridden here, so
        /// the concrete subclass must provide them.
        /// </summary>
        public abstract class CheckInDrawerApp : DrawerApp
        {
            public CheckInDrawerApp()
            {
            }

            public override string Title
            {
                get { return Vernacular.Catalog.GetString("Check-In", "Check-In is a feature in our app to send your location to your friends.; https://translations.example/translation/2014_June_V1/AppDrawerHtmlProvider_511.jpg"); }
            }

            public override string Icon
            {
                get { return PlatformUtils.GetAssetUrl("Shared/AppDrawer/Icons/checkin.png"); }
            }

            public override string Key
            {
                get { return GetType().ToString(); }
            }

            public override bool PinnedByDefault
            {
                get { return true; }
            }

            public override bool IsBundled
            {
                get { return true; }
            }

            public override string DeveloperName
            {
                get { return Vernacular.Catalog.GetString("Omlet", null); }
            }

            public override string DeveloperID
            {
                get { return AppListManager.INTEGRATED_DEV_ID; }
            }

            public abstract override void OnClick(IPlatformAppBinding binding);
        }

        /**
         * Interface to the platform's app drawer
         * on Android and iOS.
         */
        public interface IPlatformAppBinding
        {
            /**
             * Returns the current feed.
             */
            Feed Feed { get; }

            /**
             * Dismisses the app drawer.
             */
            void DismissAppDrawer();

            /**
             * Reloads the app drawer.
             */
            void ReloadAppDrawer();

            /**
             * Platform dependent context.
             */
            IContextProvider Context { get; }
        }
    }

    /// <summary>
    /// View model that only exposes localized labels for feed settings. Each getter performs a
    /// fresh catalog lookup on every read, and nothing is cached.
    /// </summary>
    public class FeedSettingsViewModel : ViewModel
    {
        public FeedSettingsViewModel()
        {
        }

        /// <summary>
        /// Each label uses its English text as the catalog lookup string, so changing that text
        /// changes which translation is found.
        /// </summary>
        public string LocalizedGroupDetails
        {
            get { return Vernacular.Catalog.GetString("Group details", "https://translations.example/translation/2014_June_V1/FeedSettingsHtmlProvider_272.jpg"); }
        }

        public string LocalizedPhotos
        {
            get { return Vernacular.Catalog.GetString("Album", "https://translations.example/translation/2014_June_V1/FeedSettingsHtmlProvider_278.jpg"); }
        }

        public string LocalizedShared
        {
            get { return Vernacular.Catalog.GetString("Share", "https://translations.example/translation/2014_June_V1/FeedSettingsHtmlProvider_284.jpg"); }
        }
    }
}
