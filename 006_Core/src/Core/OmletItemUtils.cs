using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Gartevia;
using C5;

using Core.Model;
using Core.Messaging;

namespace Core
{
	public static class OmletItemUtils
	{

		/// <summary>
		/// Set before the fetches start, so later non-forced calls do nothing even if the first
		/// fetch failed.
		/// </summary>
		static bool _UpdatedItems = false;

		/// <summary>
		/// Returns an empty string for any item type other than sticker pack or app.
		/// </summary>
		public static string lastModifiedQuery(string itemType)
		{
			string query = string.Empty;
			if (itemType == LDItemId.ITEM_TYPE_STICKER_PACK)
			{
				query = "SELECT Max(" + nameof(StickerItem.LastModified) + ") FROM " + nameof(StickerItem);
			}
			if (itemType == LDItemId.ITEM_TYPE_APP)
			{
				query = "SELECT Max(" + nameof(AppItem.LastModified) + ") FROM " + nameof(AppItem);
			}
			return query;
		}

		public static string settingsLastModifiedQuery(string itemType)
		{
			string key = getSettingsKey(itemType);
			return "SELECT " + nameof(Setting.Value) + " FROM Settings"
				+ " WHERE " + nameof(Setting.Key) + " = \"" + key + "\"";
		}

		/// <summary>
		/// These keys must match the literal keys passed to updateLastModifiedKVTable in
		/// UpdateAppItems and UpdateStickerItems, or the cursor is read from and written to
		/// different rows.
		/// </summary>
		public static string getSettingsKey(string itemType)
		{
			string key = string.Empty;
			if (itemType == LDItemId.ITEM_TYPE_STICKER_PACK)
			{
				key = "LastModifiedStickerPack";
			}
			if (itemType == LDItemId.ITEM_TYPE_APP)
			{
				key = "LastModifiedApp";
			}
			return key;
		}

		public static List<StickerItem> GetPublishedStickerPacks()
		{
			// The first Where runs as SQL on the stored flags. The published-state check runs in
			// memory after ToList because it reads a property parsed from the stored JSON, which
			// the table query cannot filter on.
			return App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Table<StickerItem>().Where(x => x.Chattable == true || x.Placeable == true).ToList().Where(x => x.StickerPackInfo.SystemMutableContainer.StickerPackInfoSystemMutable.PublishedState == PublishedState.Published.ToString()).ToList());
		}

		public static async void GetItemUpdates(bool force = false)
		{
			if (AppSupport.Shared.MyAccount != null)
			{
				if (!_UpdatedItems || force)
				{
					_UpdatedItems = true;
					// Both fetches start without being awaited and run in parallel, with their
					// exceptions swallowed.
					ExceptionSupport.IgnoreExceptions(OmletItemUtils.GetItemUpdates(LDItemId.ITEM_TYPE_STICKER_PACK), true);
					ExceptionSupport.IgnoreExceptions(OmletItemUtils.GetItemUpdates(LDItemId.ITEM_TYPE_APP), true);
				}
			}
		}

		public static async Task GetItemUpdates(string itemType)
		{
			if (AppSupport.Shared.MyAccount == null)
				return;

			// Determine the most recent timestamp of record for this item type
			long lastModified = await GetLastModifiedItem (itemType);

			var client = await Pipeline.SharedInstance.Client.MsgClient;

			try
			{
				LDListPublishedItemsRequest req = new LDListPublishedItemsRequest();
				req.ItemType = itemType;
				req.LastModified = lastModified;

				LDListItemsResponse res = await client.Call<LDListItemsResponse>(req);

				if (itemType == LDItemId.ITEM_TYPE_APP)
				{
					var items = res.ItemInfoListingContainer.AppInfoList.Items;
					if (items.Count > 0) {
						await OmletItemUtils.UpdateAppItems (items, lastModified);
					}
				}
				else if (itemType == LDItemId.ITEM_TYPE_STICKER_PACK)
				{
					var items = res.ItemInfoListingContainer.StickerPackInfoList.Items;
					if (items.Count > 0) {
						await OmletItemUtils.UpdateStickerItems(items, lastModified);
					}
				}

			}
			catch (ApiException x) {
				Logger.WriteLine("error: {0}", x);
			}
			catch (GarteviaNetworkException y) {
				Logger.WriteLine("error: {0}", y);
			}
		}

		public static async Task DeleteStickerPack(byte [] stickerPackKey) {
			// Recent stickers are updated before the pack record is looked up.
			StickerUtils.UpdateRecentStickersFromDeletedPack(stickerPackKey);

			// remove from pinned list/list
			StickerItem item;
			lock(App.Shared.Storage) {
				item = App.Shared.Storage.GetObjectByKey<StickerItem>(stickerPackKey);
				if ( item != null && item.Pinned == true ) {
					item.Pinned = false;
					App.Shared.Storage.UpdateObject(item);
				}

				// The notification is sent inside the lock whether or not the pack was found or
				// was pinned.
				App.AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(item);
			}

			var client = await Pipeline.SharedInstance.Client.MsgClient;

			List<LDItemId> items = new List<LDItemId>();
			// The pack's key is its item id's JSON, so a pack with no local record is still removed
			// from the profile.
			LDItemId itemId = item != null ? item.StickerPackInfo.ImmutableContainer.StickerPackInfoImmutable.ItemId : JsonUtils.DeserializeObject<LDItemId>(stickerPackKey);
			items.Add(itemId);

			try {
				LDRemoveItemsFromProfileRequest req = new LDRemoveItemsFromProfileRequest();
				req.ItemType = LDItemId.ITEM_TYPE_STICKER_PACK;
				req.Items = items;
				await client.Call(req);

			} catch (ApiException x) {
				Logger.WriteLine("error: {0}", x);
			} catch (GarteviaNetworkException y) {
				Logger.WriteLine("error: {0}", y);
			}
		}

		/// <summary>
		/// Picks the sync cursor for an item type: the larger of the newest LastModified stored on
		/// item rows and the value saved under the Settings key. If the rows are ahead, the Setting
		/// is raised to match. If there is no Setting, it is created from the row maximum. Any
		/// exception leaves the result at 0, so the next request asks for everything since 0.
		/// </summary>
		public static async Task<long> GetLastModifiedItem(string itemType)
		{
			long lastOne = 0L;
			var settingsKey = getSettingsKey(itemType);
			try
			{
				long lastItem = App.Shared.Storage.Locked(sc => sc.DatabaseConnection.ExecuteScalar<long>(OmletItemUtils.lastModifiedQuery(itemType)));
				byte[] settings = App.Shared.Storage.Locked(sc => sc.DatabaseConnection.ExecuteScalar<byte[]>(OmletItemUtils.settingsLastModifiedQuery(itemType)));
				await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
				{
					if (settings != null)
					{
						// Settings values are UTF-8 JSON text, as written by
						// updateLastModifiedKVTable, so the bytes deserialize straight to a long.
						var settingsLastModified = JsonUtils.DeserializeObject<long>(settings);
						// Example: rows max 1500 and Setting 1200 give 1500, and the Setting
						// becomes 1500. Rows max 900 and Setting 1200 give 1200, and nothing is
						// written.
						if (lastItem >= settingsLastModified)
						{
							updateLastModifiedKVTable(settingsKey, lastItem, storage);
							lastOne = lastItem;
						}
						else
						{
							lastOne = settingsLastModified;
						}
					}
					else
					{
						updateLastModifiedKVTable(settingsKey, lastItem, storage);
						lastOne = lastItem;
					}
				});
			}
			catch (Exception e)
			{
				Logger.WriteLine("No results from the DB: {0}", e);
			}
			return lastOne;
		}

		public enum PublishedState
		{
			NotPublished,
			Published,
			InReview,
			Deleted
		}

		/// <summary>
		/// Unknown platforms keep every app.
		/// </summary>
		public static bool filterAppByPlatform (LDAppInfo item) {
			PlatformUtils.PlatformType platformType = PlatformUtils.Platform;
			switch (platformType) {
			case PlatformUtils.PlatformType.IOS:
				return filterIOSApp (item);

			case PlatformUtils.PlatformType.Android:
				return filterAndroidApp (item);

			default:
				return true;
			}
		}

		/// <summary>
		/// The enabled flags are nullable. Only an explicit true counts, so null or false for both
		/// the platform flag and WebEnabled excludes the app. Web-enabled apps pass on every
		/// platform.
		/// </summary>
		public static bool filterIOSApp(LDAppInfo item) {
			var defaultVal = true;
			var props = item.UserMutableContainer.AppInfoUserMutable;
			return (props.IOSEnabled == defaultVal && props.IOSEnabled != null) || (props.WebEnabled == defaultVal && props.WebEnabled != null);
		}

		public static bool filterAndroidApp(LDAppInfo item) {
			var defaultVal = true;
			var props = item.UserMutableContainer.AppInfoUserMutable;
			return (props.AndroidEnabled == defaultVal && props.AndroidEnabled != null) || (props.WebEnabled == defaultVal && props.WebEnabled != null);
		}
			
		public static async Task UpdateAppItems(List<LDAppInfo> items, long recentUpdate)
		{
			//do the item update in a thread so that we don't block the pipeline...
			await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
				// The cursor starts at the value sent in the request and only moves forward.
				long mostRecentOne = recentUpdate;
				foreach (var item in items) 
				{
					//this just ensures we update our most recent modified time...
					var lastModified = item.SystemMutableContainer.AppInfoSystemMutable.LastModifiedTimestamp.Value;
					// The cursor advances before the platform filter and the deleted check, so
					// skipped and deleted items still count as seen and are not fetched again.
					if (lastModified >= mostRecentOne)
						mostRecentOne = lastModified;

					// Filter by platform
					if (!filterAppByPlatform(item)) {
						continue;
					}

					LDItemId itemId = item.ImmutableContainer.AppInfoImmutable.ItemId;
					byte[] itemIdKey = LDUtils.CreateKey(itemId);
					string json = JsonUtils.SerializeObject(item);
						
					//try load the existing app and update the json...
					AppItem exist = storage.GetObjectByKey<AppItem>(itemIdKey); 
					if (exist == null)
					{
						// if the item doesn't exist, but its state ==3, then don't insert it.
						if (item.SystemMutableContainer.AppInfoSystemMutable.PublishedState != PublishedState.Deleted.ToString())
						{
							AppItem i = new AppItem
							{
								ItemId = itemIdKey,
								Json = json,
								Pinned = false,
								IsIntegrated = false,
								LastModified = item.SystemMutableContainer.AppInfoSystemMutable.LastModifiedTimestamp.Value //this just ensures we update our most recent modified time...
							};

							LDAppInfoUserMutable appInfo = item.UserMutableContainer.AppInfoUserMutable;
							//insert it if the item doesn't exist...
							if (appInfo.IconBlobLinkString != null)
							{
								// ensureItemImage returns null when the download fails, so
								// ThumbnailHash can be null on a stored item.
								byte[] thumbnail = ensureItemImage(appInfo.IconBlobLinkString, null, Constants.MIMETYPE_PNG, storage);
								i.ThumbnailHash = thumbnail;
							}

							EnsureAppScreenshots(appInfo);

							// Flags are set from a fresh deserialization of the serialized JSON,
							// not from the live response object.
							ItemUtils.SetPlatformAppTypeFlags(ref i, JsonUtils.DeserializeObject<LDAppInfo>(json));
							storage.InsertObject(i);
						}
					}
					else
					{
						// if PublishedState = 3, always remove it.
						if (item.SystemMutableContainer.AppInfoSystemMutable.PublishedState != PublishedState.Deleted.ToString())
						{
							//exist our just update our lists...
							// The stored icon link is read before the Json below is reassigned.
							string existingIconLink = exist.AppInfo.UserMutableContainer.AppInfoUserMutable.IconBlobLinkString;
							exist.Json = json;
							exist.LastModified = item.SystemMutableContainer.AppInfoSystemMutable.LastModifiedTimestamp.GetValueOrDefault();

							LDAppInfoUserMutable appInfo = item.UserMutableContainer.AppInfoUserMutable;
							// The icon is refetched only when the stored item already had an icon
							// link and the new one differs. A stored item that had no icon keeps
							// its ThumbnailHash as it was.
							if (existingIconLink != null && appInfo.IconBlobLinkString != existingIconLink)
							{
								byte[] thumbnail = ensureItemImage(appInfo.IconBlobLinkString, null, Constants.MIMETYPE_PNG, storage);
								exist.ThumbnailHash = thumbnail;
							}

							EnsureAppScreenshots(appInfo);

							ItemUtils.SetPlatformAppTypeFlags(ref exist, JsonUtils.DeserializeObject<LDAppInfo>(json));
							storage.UpdateObject(exist);
						}
						else
						{
							// delete item.
							if (exist != null)
							{
								storage.DeleteObject(exist);
							}
						}
					}
				}

				// The cursor is written inside the same storage action as the item rows, so it
				// commits together with them.
				if (recentUpdate < mostRecentOne)
					updateLastModifiedKVTable("LastModifiedApp", mostRecentOne, storage); //only update this value after everything is saved in the DB...

				//notify that the item has been updated once the changes are committed
				commit.ContinueWith(t => App.AppPipelineProvider.Instance.EventCoordinator.NotifyAppItemUpdated());
			});
		}

		public static async Task UpdateStickerItems(List<LDStickerPackInfo> items, long recentUpdate)
		{
			//do the sticker update in a thread so that we don't block the pipeline...
			await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
				long mostRecentOne = recentUpdate;
				foreach (var item in items) 
				{
					//this just ensures we update our most recent modified time...
					var lastModified = item.SystemMutableContainer.StickerPackInfoSystemMutable.LastModifiedTimestamp.Value;
					if (lastModified >= mostRecentOne)
						mostRecentOne = lastModified;

					LDItemId itemId = item.ImmutableContainer.StickerPackInfoImmutable.ItemId;
					byte[] itemIdKey = LDUtils.CreateKey(itemId);
					string json = JsonUtils.SerializeObject(item);
						
					//try load the existing sticker pack and update the json...
					StickerItem exist = storage.GetObjectByKey<StickerItem>(itemIdKey); 
					if (exist == null)
					{
						// called every time for insert... this may be a performance problem..
						// if state is deleted, never insert it.
						if (item.SystemMutableContainer.StickerPackInfoSystemMutable.PublishedState != PublishedState.Deleted.ToString())
						{
							// store the tray image...
							var stickers = item.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
							// A new pack is inserted only when its first sticker has a tray
							// thumbnail link. Without one the pack is not stored, but its images
							// are still cached below.
							if (stickers != null && stickers.Count > 0 && stickers[0].ThumbnailBlobLinkString != null)
							{
								byte[] thumbnail = ensureItemImage(stickers[0].ThumbnailBlobLinkString, stickers[0].ThumbnailDecryptedHash, Constants.MIMETYPE_PNG, storage);
								StickerItem i = new StickerItem
								{
									ItemId = itemIdKey,
									Json = json,
									Chattable = StickerUtils.isChatteable(item.UserMutableContainer.StickerPackInfoUserMutable.Tags),
									Placeable = StickerUtils.isPlaceable(item.UserMutableContainer.StickerPackInfoUserMutable.Tags),
									ThumbnailHash = thumbnail,
									LastModified = item.SystemMutableContainer.StickerPackInfoSystemMutable.LastModifiedTimestamp.Value
								};
								storage.InsertObject(i);
							}

							if (stickers != null)
							{
								foreach (var sticker in stickers)
								{
									//cache the image/sticker
									ensureItemImage(sticker.ThumbnailBlobLinkString, sticker.ThumbnailDecryptedHash, Constants.MIMETYPE_PNG, storage);
									ensureItemImage(sticker.FullsizeBlobLinkString, sticker.FullsizeDecryptedHash, Constants.MIMETYPE_PNG, storage);
								}
							}

							LDStickerPackInfoUserMutable info = item.UserMutableContainer.StickerPackInfoUserMutable;
							if (info.PortraitPreviewPackLink != null)
							{
								ensureItemImage(info.PortraitPreviewPackLink, info.PortraitEncryptedPreviewHash, Constants.MIMETYPE_PNG, storage);
							}
							if (info.LandscapePreviewPackLink != null)
							{
								ensureItemImage(info.LandscapePreviewPackLink, info.LandscapeEncryptedPreviewHash, Constants.MIMETYPE_PNG, storage);
							}
						}
					}
					else
					{
						// if state is deleted, always remove it.
						if (item.SystemMutableContainer.StickerPackInfoSystemMutable.PublishedState != PublishedState.Deleted.ToString())
						{
							//exist our just update our lists...
							// The first sticker of the stored pack is read before the Json below is
							// reassigned. The tray image is recached only when its link changes, and
							// the returned hash is stored on the item.
							var existingStickers = exist.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
							string existingThumbnailLink = (existingStickers != null && existingStickers.Count > 0 && existingStickers[0] != null) ? existingStickers[0].ThumbnailBlobLinkString : null;
							exist.Json = json;
							exist.LastModified = item.SystemMutableContainer.StickerPackInfoSystemMutable.LastModifiedTimestamp.GetValueOrDefault();
							//if there is any stickers check if its tray image and main image are up to date
							LDStickerPackInfoUserMutable info = item.UserMutableContainer.StickerPackInfoUserMutable;
							if (info.Stickers.Count > 0 &&
								info.Stickers[0] != null &&
								info.Stickers[0].ThumbnailBlobLinkString != null &&
								info.Stickers[0].ThumbnailBlobLinkString != existingThumbnailLink)
							{
								//store the tray image if its different than the local version
								byte[] thumbnail = ensureItemImage(info.Stickers[0].ThumbnailBlobLinkString, info.Stickers[0].ThumbnailDecryptedHash, Constants.MIMETYPE_PNG, storage);
								exist.ThumbnailHash = thumbnail;
							}
							storage.UpdateObject(exist);
							
							//cache the image/sticker only if an updated version is available & the file doesn't exist
							if (info.Stickers != null)
							{
								foreach (var sticker in info.Stickers)
								{
									ensureItemImage(sticker.ThumbnailBlobLinkString, sticker.ThumbnailDecryptedHash, Constants.MIMETYPE_PNG, storage);
									ensureItemImage(sticker.FullsizeBlobLinkString, sticker.FullsizeDecryptedHash, Constants.MIMETYPE_PNG, storage);
								}
							}
							if (info.PortraitPreviewPackLink != null)
							{
								ensureItemImage(info.PortraitPreviewPackLink, info.PortraitEncryptedPreviewHash, Constants.MIMETYPE_PNG, storage);
							}
							if (info.LandscapePreviewPackLink != null)
							{
								ensureItemImage(info.LandscapePreviewPackLink, info.LandscapeEncryptedPreviewHash, Constants.MIMETYPE_PNG, storage);
							}
						}
						else
						{
							// delete item.
							if (exist != null)
							{
								storage.DeleteObject(exist);
							}
						}
					}
				}

				// Written only when the cursor advanced, and inside the same storage action as the
				// item writes.
				if (recentUpdate < mostRecentOne)
					updateLastModifiedKVTable("LastModifiedStickerPack", mostRecentOne, storage); //only update this value after everything is saved in the DB...
			
				//notify that the sticker item has been updated once the changes are committed
				commit.ContinueWith(t => App.AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(null));
			});
		}

		public static void updateLastModifiedKVTable(string key, long mostRecentOne, YeouijuStorageContext storage)
		{
			// Example: 1500 is stored as the UTF-8 bytes of the JSON text "1500".
			Setting setting = new Setting
			{
				Key = key,
				Value = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(mostRecentOne))
			};

			// The lookup only chooses between update and insert. The new Setting object is what
			// gets written in both cases.
			var obj = storage.GetObjectByKey<Setting>(key);
			if (obj != null) 
			{
				storage.UpdateObject(setting);
			}
			else
			{
				storage.InsertObject(setting);
			}
		}

		/// <summary>
		/// Download failures are logged and return null, so one bad image does not abort a sync
		/// batch.
		/// </summary>
		public static byte[] ensureItemImage(string link, byte[] decryptedHash, string mimeType, YeouijuStorageContext storage)
		{
			try {
				//ensure the image is downloaded
				return storage.Blob.EnsurePermanentBlobSource(link, decryptedHash, mimeType);
			} catch (Exception x) {
				Logger.WriteLine("Failed to ensure item image: " + x);
			}
			return null;
		}

		public static void EnsureAppScreenshots(LDAppInfoUserMutable info) {

			if (info == null)
				return;
		}
	}
}
