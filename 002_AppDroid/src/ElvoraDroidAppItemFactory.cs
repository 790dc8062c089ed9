/*
 * Builds the app item lists for the Android drawers, the pinned list and the game list. It mixes
 * rows from the AppItem table in shared storage, items built in code under creator "omlet", and
 * installed activities that answer the "zaldaria.intent.action.LAUNCH" intent. Constructing the
 * factory runs Initialization. Initialization queues the built-in and intent items for
 * registration, guarded by a static flag, so only the first instance in a process schedules that
 * message. GetServerPublishedGames pulls published app listings from the server into storage and
 * raises one app-item-updated event if any row was inserted or had its JSON changed. GetAppItem
 * turns an encoded item id back into the matching item.
 */
using System;
using Core;
using Core.Model;
using Gartevia;
using Android.App;
using Android.Content;
using Android.Content.PM;
using System.Collections.Generic;
using Core.Messaging;
using System.Threading.Tasks;
using Android.Text;
using Android.Text.Method;
using Android.Text.Style;

namespace App.Droid
{
	public class ElvoraDroidAppItemFactory : ElvoraAppItemFactory
	{
		public ElvoraDroidAppItemFactory()
		{
			// Initialization is async void and is not awaited. The item list is built before the
			// constructor returns, but the constructor may return before the scheduled message
			// completes.
			Initialization();
		}

		/// <summary>
		/// Returns every stored row in SortOrder, followed by the nine integrated drawer items.
		/// This list gets no localization filter and no de-duplication.
		/// </summary>
		public override List<ElvoraAppItem> ListAllAppItems()
		{

			List<ElvoraAppItem> ret = new List<ElvoraAppItem>();
            ret.AddRange(ListAllGarteviaApps());
            ret.AddRange(ListAllIntegratedDrawerApps());
			return ret;
		}

        public List<ElvoraAppItem> ListAllGarteviaApps()
        {
            string allAppsQuery = "SELECT * FROM AppItem ORDER BY SortOrder";
            // The query runs inside the lambda passed to Storage.Locked, and that call's return
            // value becomes the row list. Each row is wrapped as a plain ElvoraAppItem.
            var apps = Core.App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Query<AppItem>(allAppsQuery));
            var ret = new List<ElvoraAppItem>();
            foreach (var app in apps)
            {
                ret.Add(new ElvoraAppItem(app));
            }
            return ret;
        }

		/// <summary>
		/// Pinned rows that are not Android games are each re-resolved through GetAppItem by
		/// ItemId. That way built-in items come back as their code-built types instead of raw rows.
		/// Bundled items come first, then the qualifying server items, both in query order. The
		/// More Apps entry is appended and the combined list is localization-filtered.
		/// </summary>
		public override List<ElvoraAppItem> ListPinnedApps()
		{
			string pinnedAppsQuery = "SELECT * FROM AppItem WHERE Pinned =1 AND AndroidGame=0";
			var apps = Core.App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Query<AppItem>(pinnedAppsQuery));
			var ret = new List<ElvoraAppItem>();
			var serverApps = new List<ElvoraAppItem>();
			foreach (var app in apps)
			{
				var item = GetAppItem(app.ItemId);
				if (item.IsBundled)
				{
					ret.Add(item);
				} 
                else if (item.WebGame == "false" && ((item.IsIntegrated && (item.WebDrawer == "true")) || app.AppInfo.SystemMutableContainer.AppInfoSystemMutable.PublishedState == "Published"))
                {
                    serverApps.Add(item);
                }
			}
            ret.AddRange(serverApps);
            // More Apps is always the last entry before filtering and wraps a new empty AppItem.
            ret.Add(MoreAppsApp());
            FilterLocalizedApps(ret);
			return ret;
		}

        /// <summary>
        /// Removes non-localized items from the caller's list in place, and callers use the same
        /// list afterwards. Bundled, integrated and intent-drawer items are always kept.
        /// </summary>
        public void FilterLocalizedApps(List<ElvoraAppItem> apps)
        {
            for (var i = 0; i < apps.Count; i++)
            {
                var app = apps[i];
                if (app.IsBundled || app.IsIntegrated || app is OmletIntentDrawerAppItem)
                {
                    continue;
                }
                if (!app.IsLocalized())
                {
                    // After a removal the next item shifts into slot i, so i is stepped back.
                    // Example: [A, B, C] with B not localized: B is removed at i=1, i becomes 0,
                    // then the loop moves to 1 and checks C.
                    apps.Remove(app);
                    i--;
                }
            }
        }

		/// <summary>
		/// Static, so it is shared by every factory instance, including the throwaway ones
		/// GetAppItem creates. It is never reset.
		/// </summary>
		private static bool _Initialized = false;
		/// <summary>
		/// Returns false when the call or processing throws ApiException or
		/// GarteviaNetworkException, and true otherwise. Getting MsgClient happens outside the try,
		/// so a failure there is not caught here, and other exception types propagate.
		/// </summary>
		public async Task<bool> GetServerPublishedGames()
		{
			var msgClient = await Pipeline.SharedInstance.Client.MsgClient;
            try
            {
                var list = await msgClient.Call<Gartevia.LDListItemsResponse>(new Gartevia.LDListPublishedItemsRequest { ItemType = Gartevia.LDItemId.ITEM_TYPE_APP });
                var items = list.ItemInfoListingContainer.AppInfoList.Items;
                var dirty = false;
                foreach(var app in items)
                {
                    var Id = app.ImmutableContainer.AppInfoImmutable.ItemId;
                    // The key built from the server item id serves both as the storage lookup key
                    // and as ItemId on a new row.
                    var serializedId = LDUtils.CreateKey(Id);
                    var item = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<AppItem>(serializedId));

                    // This serialized server record is what gets stored as Json, and it is what
                    // the update branch compares against the previous Json.
                    var serializedezz = JsonUtils.SerializeObject(app);

                    if (item == null)
                    {
                        // Create the item
                        var newItem = new AppItem();
                        newItem.ItemId = serializedId;
                        newItem.Json = serializedezz;
                        newItem.Pinned = false;
                        newItem.IsIntegrated = false;

                        // Icon and screenshot blob failures are only logged. The row is still
                        // inserted, possibly without a ThumbnailHash.
                        try {
                            var info = app.UserMutableContainer.AppInfoUserMutable;
                            if (info.IconBlobLinkString != null)
                            {
                                var blobHash = Core.App.Shared.Storage.Locked(sc =>
                                    sc.Blob.EnsurePermanentBlobSource(info.IconBlobLinkString, mimeType:"image/png"));
                                newItem.ThumbnailHash = blobHash;
                            }

                            // Screenshot blob results are discarded; the calls only make sure
                            // those blobs are registered. Screenshots are handled for new rows
                            // only, while the update branch refreshes just the icon.
                            foreach (var screenshot in info.ScreenShotsList)
                            {
                                if (screenshot.ThumbnailBlobLinkString != null)
                                {
                                    Core.App.Shared.Storage.Locked(sc =>
                                        sc.Blob.EnsurePermanentBlobSource(screenshot.ThumbnailBlobLinkString, mimeType: "image/png"));
                                }
                                if (screenshot.FullsizeBlobLinkString != null)
                                {
                                    Core.App.Shared.Storage.Locked(sc =>
                                        sc.Blob.EnsurePermanentBlobSource(screenshot.FullsizeBlobLinkString, mimeType:"image/png"));
                                }
                            }
                        }
                        catch (Exception exc)
                        {
                            Core.Logger.WriteLine("Failed to get app icon: " + exc);
                        }

                        // The type flags are set from a copy deserialized from the serialized
                        // JSON, not from the server object itself.
                        ItemUtils.SetPlatformAppTypeFlags(ref newItem, JsonUtils.DeserializeObject<LDAppInfo>(serializedezz));
                        Core.App.Shared.Storage.Locked(sc => sc.InsertObject(newItem));
                        // Every insert marks the batch dirty.
                        dirty = true;
                    }
                    else
                    {
                        var oldJson = item.Json;
                        item.Json = serializedezz;
                        
                        // An icon failure on update is logged and the rest of the update still
                        // runs.
                        try {
                            var info = app.UserMutableContainer.AppInfoUserMutable;
                            if (info.IconBlobLinkString != null)
                            {
                                var blobHash = Core.App.Shared.Storage.Locked(sc =>
                                    sc.Blob.EnsurePermanentBlobSource(info.IconBlobLinkString, mimeType:"image/png"));
                                item.ThumbnailHash = blobHash;
                            }
                        }
                        catch (Exception exc)
                        {
                            Core.Logger.WriteLine("Failed to get app icon: " + exc);
                        }

                        ItemUtils.SetPlatformAppTypeFlags(ref item, JsonUtils.DeserializeObject<LDAppInfo>(serializedezz));

                        Core.App.Shared.Storage.Locked(sc => sc.UpdateObject(item));

                        // Now check against brevity-critical fields to see if we need to update dashboard
                        var updatedItem = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<AppItem>(serializedId));
                        var newJson = updatedItem.Json;
                        if (!oldJson.Equals(newJson))
                        {
                            dirty = true;
                        }
                    }
                }
                // At most one notification is raised per call, after all items have been
                // processed.
                if (dirty)
                {
                    Core.App.AppPipelineProvider.Instance.EventCoordinator.NotifyAppItemUpdated();
                }
            }
            catch (ApiException ex)
            {
                Core.Logger.WriteLine("error: {0}", ex);
                return false;
            }
            catch (GarteviaNetworkException ex)
            {
                Core.Logger.WriteLine("error: {0}", ex);
                return false;
            }
            return true;
		}

		/// <summary>
		/// Collects the nine built-in items, in the same order as ListAllIntegratedDrawerApps, plus
		/// every intent-drawer item, and hands them to the message sender. The flag is set before
		/// the await, so calls made while scheduling is pending return at the guard.
		/// </summary>
		public async void Initialization()
		{
			if (_Initialized)
			{
				return;
			}

			var msgSender = Pipeline.SharedInstance.Client.MessageSender;

			List<AppItem> appItems = new List<AppItem>();
			// PhotoPickerApp picks one of four picker types for this device, so the registered
			// item depends on the device.
			appItems.Add(CameraApp().AppItem);
			appItems.Add(PhotoPickerApp().AppItem);
			appItems.Add(GifSearchApp().AppItem);
			appItems.Add(ImageWebSearchApp().AppItem);
			appItems.Add(MakeStickerApp().AppItem);
			appItems.Add(EditPhotoApp().AppItem);
			appItems.Add(CheckInApp().AppItem);
			appItems.Add(JiffyGIFApp().AppItem);
			appItems.Add(ZXingScannerApp().AppItem);

			var intents = ListAllIntentDrawerApps();
			foreach(ElvoraAppItem intent in intents)
			{
				appItems.Add(intent.AppItem);
			}
			
			_Initialized = true;

			// Queued like any scheduled message: the sender keeps it until it is sent.
			await msgSender.ScheduleMessage(new Core.AppItemUtils.AddIntegratedHandler {Apps = appItems});
		}

        /// <summary>
        /// Order is integrated, web, Android, then intent items. The filter can only drop entries
        /// that are neither bundled, integrated nor intent items.
        /// </summary>
        public override List<ElvoraAppItem> ListAllDrawerApps()
        {
			List<ElvoraAppItem> ret = new List<ElvoraAppItem>();

			// integrated
			ret.AddRange(ListAllIntegratedDrawerApps());

			// web
            ret.AddRange(ListAllWebDrawerApps());

            // android
            ret.AddRange(ListAllAndroidDrawerApps());

			// intent
            ret.AddRange(ListAllIntentDrawerApps());

            FilterLocalizedApps(ret);
			return ret;
        }

        public override List<ElvoraAppItem> ListAllEditorApps()
        {
            throw new NotImplementedException();
        }

        public override List<ElvoraAppItem> ListAllGameApps()
        {
			// The item-update task is handed to ExceptionSupport.IgnoreExceptions and not awaited.
			// The lists below therefore read storage as it is now, before that update lands.
			ExceptionSupport.IgnoreExceptions(OmletItemUtils.GetItemUpdates(Gartevia.LDItemId.ITEM_TYPE_APP), true);

            List<ElvoraAppItem> ret = new List<ElvoraAppItem>();

			// integrated
			ret.AddRange(ListAllIntegratedGameApps());

			// android
            ret.AddRange(ListAllAndroidGameApps());

            // Game lists skip FilterLocalizedApps.
            return ret;
        }

		public List<ElvoraAppItem> ListAllWebDrawerApps()
		{
            string allAppsQuery = "SELECT * FROM AppItem WHERE WebDrawer=1";
            var apps = Core.App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Query<AppItem>(allAppsQuery));
            var ret = new List<ElvoraAppItem>();
            foreach (var app in apps)
            {
                // Integrated web-drawer rows are kept whatever their published state. Other rows
                // are kept only when their state is "Published".
                if (app.IsIntegrated || app.AppInfo.SystemMutableContainer.AppInfoSystemMutable.PublishedState == "Published")
                {
                    ret.Add(new OmletWebDrawerAppItem(app));
                }
            }
            return ret;
		}

		public List<ElvoraAppItem> ListAllAndroidDrawerApps()
		{
			var allAppsQuery = "SELECT * FROM AppItem WHERE AndroidDrawer=1";
			var apps = Core.App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Query<AppItem>(allAppsQuery));
			var ret = new List<ElvoraAppItem>();
			foreach (var app in apps)
			{
				var item = new ElvoraAppItem(app);
				// Unlike the web list, integrated rows are excluded here, and the rest must be
				// "Published".
				if (!item.IsIntegrated && (app.AppInfo.SystemMutableContainer.AppInfoSystemMutable.PublishedState == "Published"))
				{
                    ret.Add(item);
				}
			}
			return ret;
		}

		public List<ElvoraAppItem> ListAllIntegratedDrawerApps()
		{
			// This could just as easily be a query but we want the db json to match the constructor in case it's used elsewhere
			var ret = new List<ElvoraAppItem>();
			// Each call returns new instances. The PackageManager is not consulted, unlike the
			// intent list.
			ret.Add(CameraApp());
			ret.Add(PhotoPickerApp());
			ret.Add(GifSearchApp());
			ret.Add(ImageWebSearchApp());
			ret.Add(MakeStickerApp());
			ret.Add(EditPhotoApp());
			ret.Add(CheckInApp());
			ret.Add(JiffyGIFApp());
			ret.Add(ZXingScannerApp());
			return ret;
		}

		public List<ElvoraAppItem> ListAllIntentDrawerApps()
		{
			var ret = new List<ElvoraAppItem>();

			var intent = new Android.Content.Intent("zaldaria.intent.action.LAUNCH");
            // Asks the PackageManager for every activity that handles the custom launch action,
            // with no query flags.
            IList<ResolveInfo> res = Application.Context.PackageManager.QueryIntentActivities(intent, 0);
            foreach (ResolveInfo resolveInfo in res)
            {            
                // The check is applied to the query intent, which has the same categories on every
                // pass.
                if (!IsDrawerWorthy(intent)) 
                    continue;
                // Each match gets its own copy of the intent, pinned to the resolved package and
                // activity, so launching it opens exactly that activity.
                var launchIntent = new Intent(intent);
                var launchComponent = new ComponentName(resolveInfo.ActivityInfo.ApplicationInfo.PackageName, resolveInfo.ActivityInfo.Name);
                launchIntent.SetComponent(launchComponent);
                ret.Add(OmletIntentDrawerAppItem.Builder(launchIntent, resolveInfo.ActivityInfo));
            }

			return ret;
		}

		public List<ElvoraAppItem> ListAllAndroidGameApps()
		{
            var allAppsQuery = "SELECT * FROM AppItem WHERE AndroidGame=1";
			var apps = Core.App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Query<AppItem>(allAppsQuery));
			var ret = new List<ElvoraAppItem>();
			foreach (var app in apps)
			{
                // Android game rows are kept when published or when pinned. Example: an
                // unpublished row with Pinned true still appears.
                if (app.AppInfo.SystemMutableContainer.AppInfoSystemMutable.PublishedState == "Published" || app.Pinned)
                {
    				ret.Add(new ElvoraAppItem(app));
                }
			}
			return ret;
		}

		public List<ElvoraAppItem> ListAllWebGameApps()
		{
			// Returns every WebGame row, with no published or localization check.
			var allAppsQuery = "SELECT * FROM AppItem WHERE WebGame=1";
			var apps = Core.App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Query<AppItem>(allAppsQuery));
			var ret = new List<ElvoraAppItem>();
			foreach (var app in apps)
			{
				ret.Add(new ElvoraAppItem(app));
			}
			return ret;
		}

		public List<ElvoraAppItem> ListAllIntegratedGameApps()
		{
			var ret = new List<ElvoraAppItem>();
			// Only these two built-in games are listed. RiseOfTheBlobApp is reachable only through
			// GetAppItem.
			ret.Add(SuperElvoraApp());
			ret.Add(FlyTrapApp());
			return ret;
		}

		MoreAppsAppItem MoreAppsApp()
		{
			// The More Apps item wraps a new AppItem with no id or Json set.
			var app = new MoreAppsAppItem(new AppItem());
			return app;
		}

		public ElvoraAppItem PhotoPickerApp()
		{
			// Picks the first supported option: the Briveria multi-picker, then the older Briveria
			// multi-picker, then the KitKat-and-later multi-picker, else the basic picker.
			// Example: a KitKat device that supports neither Briveria picker gets MultiPickerApp.
			if (BriveriaPhotoPickerAppItem.SupportsBriveriaMultiPicker())
			{
				return BriveriaPhotoPickerApp();
			}
			if (OldBriveriaPhotoPickerAppItem.SupportsMultiPicker())
			{
				return OldBriveriaPhotoPickerApp();
			}
			if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.Kitkat)
			{
				return MultiPickerApp();
			}
			return BasicPhotoPickerApp();
		}

        public CameraAppItem CameraApp()
        {
			// This and the other drawer factories below each wrap a new empty AppItem and return a
			// new instance on every call.
			var app = new CameraAppItem(new AppItem());
			return app;
        }

		public PhotoPickerAppItem BasicPhotoPickerApp()
		{
			var app = new PhotoPickerAppItem(new AppItem());
			return app;
		}

        public MultiPickerAppItem MultiPickerApp()
        {
			var app = new MultiPickerAppItem(new AppItem());
			return app;
        }

		public BriveriaPhotoPickerAppItem BriveriaPhotoPickerApp()
		{
			var app = new BriveriaPhotoPickerAppItem(new AppItem());
			return app;
		}

		public OldBriveriaPhotoPickerAppItem OldBriveriaPhotoPickerApp()
		{
			var app = new OldBriveriaPhotoPickerAppItem(new AppItem());
			return app;
		}

        public GifSearchAppItem GifSearchApp()
        {
			var app = new GifSearchAppItem(new AppItem());
			return app;
        }

		public ImageWebSearchAppItem ImageWebSearchApp()
		{
			var app = new ImageWebSearchAppItem(new AppItem());
			return app;
		}

		public MakeStickerAppItem MakeStickerApp()
		{
			var app = new MakeStickerAppItem(new AppItem());
			return app;
		}

		public EditPhotoAppItem EditPhotoApp()
		{
			var app = new EditPhotoAppItem(new AppItem());
			return app;
		}

        public CheckInAppItem CheckInApp()
        {
			var app = new CheckInAppItem(new AppItem());
			return app;
        }

		public JiffyGIFAppItem JiffyGIFApp()
		{
			var app = new JiffyGIFAppItem(new AppItem());
			return app;
		}

		public ZXingScannerAppItem ZXingScannerApp()
		{
			var app = new ZXingScannerAppItem(new AppItem());
			return app;
		}

		public FlyTrapAppItem FlyTrapApp()
		{
			var appItem = new AppItem();
			// The key is built from creator "omlet" and a GivenId that GetAppItem matches, so the
			// id round-trips to this method.
			appItem.ItemId = LDUtils.CreateKey(new LDItemId{ItemType = LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.flytrap"});
			// Json holds an LDAppInfo whose only set part is an empty user-mutable container.
			appItem.Json = JsonUtils.SerializeObject(new LDAppInfo{ UserMutableContainer = new LDItemInfoUserMutableContainer(){ AppInfoUserMutable = new LDAppInfoUserMutable() } });
			var app = new FlyTrapAppItem(appItem);
			return app;
		}

		public RiseOfTheBlobAppItem RiseOfTheBlobApp()
		{
			var appItem = new AppItem();
			// Same pattern as FlyTrapApp, under GivenId "omlet.riseofblob".
			appItem.ItemId = LDUtils.CreateKey(new LDItemId{ItemType = LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.riseofblob"});
			appItem.Json = JsonUtils.SerializeObject(new LDAppInfo{ UserMutableContainer = new LDItemInfoUserMutableContainer(){ AppInfoUserMutable = new LDAppInfoUserMutable() } });
			var app = new RiseOfTheBlobAppItem(appItem);
			return app;
		}

		public SuperOmletAppItem SuperElvoraApp()
		{
			var appItem = new AppItem();
			// Same pattern as FlyTrapApp, under GivenId "omlet.superomlet".
			appItem.ItemId = LDUtils.CreateKey(new LDItemId{ItemType = LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.superomlet"});
			appItem.Json = JsonUtils.SerializeObject(new LDAppInfo{ UserMutableContainer = new LDItemInfoUserMutableContainer(){ AppInfoUserMutable = new LDAppInfoUserMutable() } });
			var app = new SuperOmletAppItem(appItem);
			return app;
		}

        /// <summary>
        /// Static and declared new, so it hides the base GetAppItem only when called through this
        /// type. The id bytes are decoded as JSON for the creator and GivenId checks.
        /// </summary>
        public static new ElvoraAppItem GetAppItem(byte[] encodedItemId)
        {
            var decodedId = JsonUtils.DeserializeObject<Gartevia.LDItemId>(encodedItemId);
            // Creating this instance runs the constructor and therefore Initialization. After the
            // first instance in a process, Initialization returns at its flag.
            var us = new ElvoraDroidAppItemFactory();
            // Items created by "omlet" are always rebuilt from code and never read from
            // storage; an unknown GivenId under that creator returns null.
            if (decodedId.Creator == "omlet")
            {
                if (decodedId.GivenId == "omlet.flytrap")
                {
                    return us.FlyTrapApp();
                }
                if (decodedId.GivenId == "omlet.riseofblob")
                {
                    return us.RiseOfTheBlobApp();
                }
                if (decodedId.GivenId == "omlet.superomlet")
                {
                    return us.SuperElvoraApp();
                }
                if (decodedId.GivenId == "omlet.camera")
                {
                    return us.CameraApp();
                }
                if (decodedId.GivenId == "omlet.photopicker")
                {
                    return us.PhotoPickerApp();
                }
                if (decodedId.GivenId == "omlet.gifsearch")
                {
                    return us.GifSearchApp();
                }
                if (decodedId.GivenId == "omlet.imagewebsearch")
                {
                    return us.ImageWebSearchApp();
                }
                if (decodedId.GivenId == "omlet.makesticker")
                {
                    return us.MakeStickerApp();
                }
                if (decodedId.GivenId == "omlet.editphoto")
                {
                    return us.EditPhotoApp();
                }
                if (decodedId.GivenId == "omlet.checkin")
                {
                    return us.CheckInApp();
                }
                if (decodedId.GivenId == "omlet.jiffygif")
                {
                    return us.JiffyGIFApp();
                }
                if (decodedId.GivenId == "omlet.zxscanner")
                {
                    return us.ZXingScannerApp();
                }
                return null;
            }

            // Non-omlet ids are looked up with the undecoded bytes as the storage key. An unknown
            // key returns null.
            var item = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<AppItem>(encodedItemId));
            if (item == null)
            {
                return null;
            }
            // Rows flagged WebDrawer take priority over the intent-drawer scan.
            if (item.WebDrawer)
            {
                return new OmletWebDrawerAppItem(item);
            }

            // Is there a way to do this with a query?
            // I don't think so: in order to get the json out of the database you
            // need to deserialize the blob into a json string.  We trust that any json
            // stored in the database is the result of the drawer apps constructor, maybe
            // there should be a Validation for that, but for now I chose resolving at boot
            // over at-run-time startup of something unexpected.
            var intentDrawerApps = us.ListAllIntentDrawerApps();
            foreach (var app in intentDrawerApps)
            {
                // Installed-app items are matched by Android package name against GivenId; with no
                // match the stored item is returned as a plain ElvoraAppItem.
                if (app.AndroidPackageName == decodedId.GivenId)
                {
                    return app;
                }
            }
            return new ElvoraAppItem(item);
        }

        /// <summary>
        /// True when the intent has the DRAWER category, has no categories, or has only DEFAULT.
        /// Example: {DEFAULT} returns true, while {DEFAULT, BROWSABLE} returns false.
        /// </summary>
        public static bool IsDrawerWorthy(Intent intent)
        {
            if (intent.HasCategory("zaldaria.intent.category.DRAWER"))
            {
                return true;
            }
            var categories = intent.Categories;
            if (categories == null || categories.Count == 0 || categories.Count == 1 && intent.HasCategory("android.intent.category.DEFAULT"))
            {
                // other applications may not want to put categories on their intent handling
                // (and therefore avoid polluting the app list).
                // Idea: this is convenient for apps that want to just add benefit by (say)
                //       acting as a drawer/trigger/stream provider, but don't
                //       want to clutter the shares lists etc.
                return true;
            }
            return false;
        }
    }
}
