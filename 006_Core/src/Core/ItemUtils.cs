/*
 * Helpers for app and sticker-pack items. They remove an app from local storage and check whether
 * the signed-in account created it. They ask the cluster, through the message RPC client, whether
 * an item has a share grant, or to create or delete one. They read a server item-info response to
 * find the item's ID and any matching local AppItem or StickerItem. They also copy per-platform
 * flags from server app info onto a local AppItem. The byte-array overloads turn the ID from JSON
 * into an LDItemId and then wait on the async versions.
 */
using System;
using Gartevia;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System.Net.Http;
using Core.Messaging;
using Core.Model;
using System.IO.Compression;

namespace Core
{
	public class ItemUtils
    {
        /// <summary>
        /// Deletes the stored AppItem keyed by the app's ItemId. Listeners are notified only when a
        /// stored item was found and deleted. A null app or a null ID returns without touching
        /// storage.
        /// </summary>
        public static void RemoveAppFromDatabase(ElvoraAppItem app)
        {
            if (app == null || app.ItemId == null)
            {
                return;
            }
            // The shared storage object itself is the lock, so the lookup and the delete happen as
            // one step for any other code that locks the same object.
            lock (Core.App.Shared.Storage)
            {
                AppItem appItem = Core.App.Shared.Storage.GetObjectByKey<AppItem>(LDUtils.CreateKey(app.ItemId));

                if (appItem != null)
                {
                    Core.App.Shared.Storage.DeleteObject(appItem, null);
                    Core.App.AppPipelineProvider.Instance.EventCoordinator.NotifyAppItemUpdated();
                }
            }
        }

        /// <summary>
        /// True only when the ID's Creator equals AppSupport's current account. A null app, ID or
        /// Creator gives false.
        /// </summary>
        public static bool OwnerOfApp(ElvoraAppItem app)
        { 
            if (app == null || app.ItemId == null || app.ItemId.Creator == null)
            {
                return false;
            }
            else if (app.ItemId.Creator == AppSupport.Shared.MyAccount)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Asks the cluster whether a grant exists for the item. Any exception, whether from
        /// getting the client or from the call, is logged with its message and stack trace and then
        /// turned into false. So false means either no grant or a failed request.
        /// </summary>
        public async static System.Threading.Tasks.Task<bool> HaveShareLink(LDItemId ldItemId)
        {
            try
            {
                WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> msgClient = await Pipeline.SharedInstance.Client.MsgClient;
                LDDoesItemHaveGrantRequest request = new LDDoesItemHaveGrantRequest();
                request.ItemId = ldItemId;
                return await msgClient.Call<bool>(request);
            }
            catch (Exception exception)
            {
                Logger.WriteLine(exception.Message);
                Logger.WriteLine(exception.StackTrace);
            }
            return false;
        }

        /// <summary>
        /// The ID arrives as JSON bytes. This blocks the calling thread on the async version until
        /// the cluster answers.
        /// </summary>
        public static bool HaveShareLink(byte[] ldItemId)
        {
            LDItemId itemId = JsonUtils.DeserializeObject<LDItemId>(ldItemId);
            return HaveShareLink(itemId).Result;
        }

        /// <summary>
        /// Sends a generate-grant request and returns the response's ShareLink. It returns null
        /// when the response is null or when the call throws; only the exception message is logged.
        /// </summary>
        public async static System.Threading.Tasks.Task<string> GetShareLink(LDItemId ldItemId)
        {
            try
            {
                WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> msgClient = await Pipeline.SharedInstance.Client.MsgClient;
                LDGenerateGrantForItemRequest request = new LDGenerateGrantForItemRequest();
                request.ItemId = ldItemId;
                LDGenerateGrantForItemResponse response = await msgClient.Call<LDGenerateGrantForItemResponse>(request);

                if (response != null)
                {
                    return response.ShareLink;
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLine(exception.Message);
            }
            return null;
        }

        /// <summary>
        /// Deserializes the ID from JSON bytes, then blocks on the async GetShareLink for the link
        /// or null.
        /// </summary>
        public static string GetShareLink(byte[] ldItemId)
        {
            LDItemId itemId = JsonUtils.DeserializeObject<LDItemId>(ldItemId);
            return GetShareLink(itemId).Result;
        }
    
        /// <summary>
        /// Sends the same generate-grant request that GetShareLink sends and reads the link the
        /// same way. It returns null on a null response or on an exception.
        /// </summary>
        public async static System.Threading.Tasks.Task<string> EnableShare(LDItemId ldItemId)
        {
            try
            {
                WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> msgClient = await Pipeline.SharedInstance.Client.MsgClient;
                LDGenerateGrantForItemRequest request = new LDGenerateGrantForItemRequest();
                request.ItemId = ldItemId;
                LDGenerateGrantForItemResponse response = await msgClient.Call<LDGenerateGrantForItemResponse>(request);

                if (response != null)
                {
                    return response.ShareLink;
                }
            }
            catch (Exception exception)
            {
                Logger.WriteLine(exception.Message);
            }
            return null;
        }

        /// <summary>
        /// Sends a delete-grant request. Because the method is async void, callers cannot await it
        /// or learn whether it worked. Failures are only logged.
        /// </summary>
        public async static void DisableShare(LDItemId ldItemId)
        {
            try
            {
                WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> msgClient = await Pipeline.SharedInstance.Client.MsgClient;
                LDDeleteGrantForItemRequest request = new LDDeleteGrantForItemRequest();
                request.ItemId = ldItemId;
                await msgClient.Call<LDSimpleResponse>(request);
            }
            catch (Exception exception)
            {
                Logger.WriteLine(exception.Message);
            }
        }
        /// <summary>
        /// True when the response yields an ID and the matching item is in the given storage. The
        /// app path is tried first; if the response is neither an app nor a sticker, the result is
        /// false.
        /// </summary>
        public static bool AlreadyHave(LDGetItemInfoResponse response, YeouijuStorageContext storage)
        {
            LDItemId itemId;

            itemId = GetLDItemIdFromResponse(response);

            if (itemId == null)
            {
                return false;
            }

            if (IsApp(response))
            {
                if (GetAppFromResponse(response, storage) != null)
                {
                    return true;
                }
                return false;
            }

            if (IsSticker(response))
            {
                if (GetStickerFromResponse(response, storage) != null)
                {
                    return true;
                }
                return false;
            }

            return false;
        }

        /// <summary>
        /// Reads ItemInfoContainer without a null check, so both the response and its container
        /// must be non-null.
        /// </summary>
        public static bool IsApp(LDGetItemInfoResponse response)
        {
            if (response.ItemInfoContainer.AppInfo != null)
            {
                return true;
            }
            return false;
        }

        public static bool IsSticker(LDGetItemInfoResponse response)
        {
            if (response.ItemInfoContainer.StickerPackInfo != null)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Looks up an AppItem under the key built from the response's ID. It does not check that
        /// the response is an app, so a sticker response's ID is also looked up as an AppItem.
        /// </summary>
        public static AppItem GetAppFromResponse(LDGetItemInfoResponse response, YeouijuStorageContext storage)
        {
            LDItemId itemId;

            itemId = GetLDItemIdFromResponse(response);

            if (itemId == null)
            {
                return null;
            }
            AppItem appItem = storage.GetObjectByKey<AppItem>(LDUtils.CreateKey(itemId));

            return appItem;
        }

        /// <summary>
        /// Same lookup as GetAppFromResponse, but typed as StickerItem. It returns null when the
        /// response has no ID.
        /// </summary>
        public static StickerItem GetStickerFromResponse(LDGetItemInfoResponse response, YeouijuStorageContext storage)
        {
            LDItemId itemId;
            itemId = GetLDItemIdFromResponse(response);

            if (itemId == null)
            {
                return null;
            }
            StickerItem stickerItem = storage.GetObjectByKey<StickerItem>(LDUtils.CreateKey(itemId));

            return stickerItem;
        }

        /// <summary>
        /// The sticker check runs after the app check, so if a response carried both infos, the
        /// sticker's ID would overwrite the app's. With neither, the result is null.
        /// </summary>
        public static LDItemId GetLDItemIdFromResponse(LDGetItemInfoResponse response)
        {
            LDItemId ldItemId = null;
            if (IsApp(response))
            {
                ldItemId = response.ItemInfoContainer.AppInfo.ImmutableContainer.AppInfoImmutable.ItemId;
            }
            if (IsSticker(response))
            {
                ldItemId = response.ItemInfoContainer.StickerPackInfo.ImmutableContainer.StickerPackInfoImmutable.ItemId;
            }

            return ldItemId;
        }

        /// <summary>
        /// Builds the same key form that the storage lookups use. The ID goes to CreateKey even
        /// when it is null.
        /// </summary>
        public static byte[] GetLDItemIdByteArrayFromResponse(LDGetItemInfoResponse response)
        {
            return LDUtils.CreateKey(GetLDItemIdFromResponse(response));
        }
        
        /// <summary>
        /// The nine flags are written onto the caller's AppItem through ref. Each platform's three
        /// flags can be true only when that platform's enabled value is true. Android flags come
        /// from nullable bools, while iOS and Web flags come from non-empty strings. For example,
        /// IOSEnabled true with IOSGame "" gives IOSGame false. WebEnabled null makes all three Web
        /// flags false, whatever their URLs are.
        /// </summary>
        public static void SetPlatformAppTypeFlags(ref AppItem localApp, LDAppInfo serverApp)
        {
            LDAppInfoUserMutable userMutable = serverApp.UserMutableContainer.AppInfoUserMutable;
            bool wasAndroidEnabled = ParseBoolNullable(userMutable.AndroidEnabled);
            localApp.AndroidDrawer = wasAndroidEnabled && ParseBoolNullable(userMutable.AndroidDrawer);
            localApp.AndroidEditor = wasAndroidEnabled && ParseBoolNullable(userMutable.AndroidEditor);
            localApp.AndroidGame = wasAndroidEnabled && ParseBoolNullable(userMutable.AndroidGame);
            bool wasIOSEnabled = ParseBoolNullable(userMutable.IOSEnabled);
            localApp.IOSDrawer = wasIOSEnabled && SaneIOSMarketUrl(userMutable.IOSDrawer);
            localApp.IOSEditor = wasIOSEnabled && SaneIOSMarketUrl(userMutable.IOSEditor);
            localApp.IOSGame = wasIOSEnabled && SaneIOSMarketUrl(userMutable.IOSGame);
            bool wasWebEnabled = ParseBoolNullable(userMutable.WebEnabled);
            localApp.WebDrawer = wasWebEnabled && SaneWebUrl(userMutable.WebDrawer);
            localApp.WebEditor = wasWebEnabled && SaneWebUrl(userMutable.WebEditor);
            localApp.WebGame = wasWebEnabled && SaneWebUrl(userMutable.WebGame);
        }

        /// <summary>
        /// Null counts as false: null gives false, false gives false, true gives true.
        /// </summary>
        public static bool ParseBoolNullable(bool? b)
        {
            return b == null ? false : b.Value;
        }

        /// <summary>
        /// Checks only that the string is non-null and non-empty. No URL format is checked, so "x"
        /// passes.
        /// </summary>
        public static bool SaneIOSMarketUrl(string url)
        {
            if (url != null && url.Length > 0)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Same non-null, non-empty test as SaneIOSMarketUrl.
        /// </summary>
        public static bool SaneWebUrl(string url)
        {
            if (url != null && url.Length > 0)
            {
                return true;
            }
            return false;
        }
    }
}
