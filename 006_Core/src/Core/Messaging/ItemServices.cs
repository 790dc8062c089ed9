/*
 * Defines two serializable handlers for queued server requests. Each one supplies a Slice and a
 * Type key, scheduling hooks, Perform for the network call and RequestCompleted for the result.
 * The shared-item handler takes a grant from the "pin" query parameter of a share link and asks
 * the server for the item. On completion it either re-pins an app or sticker pack already in the
 * store, or inserts or refreshes its record, and then shows a success or failure toast. Store
 * writes happen at once, while UI notifications are chained onto the commit task so they run after
 * it finishes.
 */
using Core.App;
using Core.Model;
using Gartevia;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;

namespace Core.Messaging
{
    /// <summary>
    /// Only DataMember members are serialized with the handler, so Request, ShareLink and Grant are
    /// saved, while Slice and Type are computed again from them.
    /// </summary>
    [DataContract]
    public class AddSharedItemHandler : IPersistentRequestHandler
    {

        public static readonly string HANDLER_TYPE = "ADD_SHARED_ITEM";

        [DataMember]
        public LDGetItemUsingGrantRequest Request;

        [DataMember]
        public string ShareLink { get; set; }

        [DataMember]
        private string Grant { get; set; }

        /// <summary>
        /// Requests built from the same share link get the same slice value; the int string hash is
        /// widened to long.
        /// </summary>
        public long Slice => ShareLink.GetHashCode();

        public string Type => HANDLER_TYPE;

        public AddSharedItemHandler()
        {
        }

        public async Task<object> Perform(GarteviaClient client)
        {
            var msgClient = await client.MsgClient;

            // The Uri constructor throws UriFormatException for a ShareLink that is not an
            // absolute URI, before any request is built.
            Uri shareUri = new Uri(ShareLink);
            var queryStringAttributes = CommonUtils.ParseQueryString(shareUri.Query);

            // Only the first "pin" entry is used. With no "pin" parameter, Perform returns null
            // without calling the server, and RequestCompleted then does nothing.
            var giftLinkGrantValue = queryStringAttributes.Where(x => x.Key == "pin").Select(x => x.Value).FirstOrDefault();
            if (giftLinkGrantValue == null)
            {
                return null;
            }
            Request = new LDGetItemUsingGrantRequest
            {
                Grant = giftLinkGrantValue
            };
            Grant = giftLinkGrantValue;
            try
            {
                // Any call failure is logged and passed on to the queue so the request can be
                // retried.
                var response = await msgClient.Call<LDGetItemInfoResponse>(Request);
                return response;
            }
            catch (Exception execption)
            {
                Console.WriteLine("some gartevia exception error: " + execption.Message);
                throw;
            }
            return null;

        }

        /// <summary>
        /// Returns the value of the share link's first "url" query parameter, or null when there is
        /// none. This value, not the pin, is what items store as ShareLinkGrant.
        /// </summary>
        public string GetShareUrl()
        {
            Uri shareUri = new Uri(ShareLink);
            var queryStringAttributes = CommonUtils.ParseQueryString(shareUri.Query);
            string url = queryStringAttributes.Where(x => x.Key == "url").Select(x => x.Value).FirstOrDefault();
            return url;
        }

        public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext store, Task commit)
        { }

        public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> lockedQueuedHandlers)
        { }

        /// <summary>
        /// Only a non-null LDGetItemInfoResponse reaches the store; a refused claim (an exception)
        /// shows the failure toast, and any other result is dropped silently.
        /// </summary>
        public void RequestCompleted(object result, YeouijuStorageContext store, Task commit)
        {

            // A null result, such as from a link without a pin, shows no toast at all.
            if (result == null)
            { return; }

            if (!(result is LDGetItemInfoResponse) && !(result is Exception))
            {
                return;
            }

            // For an Exception result this cast yields null, so neither branch below runs and
            // commitChange stays false.
            LDGetItemInfoResponse response = result as LDGetItemInfoResponse;

            bool alreadyHave = response != null && ItemUtils.AlreadyHave(response, store);
            bool commitChange = false;
            // A known item is only re-pinned. Any other response goes to InsertIntoDatabase, which
            // can still find and refresh an existing record by itself.
            if (alreadyHave)
            {
                commitChange = EnableIfInDatabase(response, store, commit);
            }
            else if (response != null)
            {
                commitChange = InsertIntoDatabase(response, store, commit);

            }
            if (commitChange)
            {
                // faux toast message here
                string success_text = Vernacular.Catalog.GetString(
                    "Item added!",
                    "Message displayed to user upon successful item adds.");
                AppPipelineProvider.Instance.EventCoordinator.SendToastRequest(success_text, false);
            }
            else
            {
                string fail_text = Vernacular.Catalog.GetString(
                    "Failure: Item not added!",
                    "Message displayed to user upon failure to add item.");
                AppPipelineProvider.Instance.EventCoordinator.SendToastRequest(fail_text, false);
            }
        }

        /// <summary>
        /// Pins an existing app or sticker pack and records the share URL, returning true so the
        /// success toast shows. A response that is neither type returns false. Listeners are
        /// notified only once the commit task has completed.
        /// </summary>
        private bool EnableIfInDatabase(LDGetItemInfoResponse response, YeouijuStorageContext storage, Task commit)
        {

            if (ItemUtils.IsApp(response))
            {
                var appItem = ItemUtils.GetAppFromResponse(response, storage);
                appItem.Pinned = true;
                appItem.ShareLinkGrant = this.GetShareUrl();
                storage.UpdateObject(appItem);
                commit.ContinueWith((t) =>
                {
                    AppPipelineProvider.Instance.EventCoordinator.NotifyAppItemUpdated();
                });

                return true;
            }
            else if (ItemUtils.IsSticker(response))
            {
                var item = ItemUtils.GetStickerFromResponse(response, storage);
                item.Pinned = true;
                item.ShareLinkGrant = this.GetShareUrl();
                storage.UpdateObject(item);
                commit.ContinueWith((t) =>
                {
                    AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(item);
                });
                return true;
            }
            return false;
        }



        private bool InsertIntoDatabase(LDGetItemInfoResponse response, YeouijuStorageContext storage, Task commit)
        {

            if (ItemUtils.IsApp(response))
            {
                bool flagForDataBaseUpdate = false;
                // A null item means no app record exists yet, so a new AppItem is built; otherwise
                // the existing record is refreshed in place.
                var item = ItemUtils.GetAppFromResponse(response, storage);
                // The serialized AppInfo is both stored as Json and compared with the previous
                // Json to decide whether anything changed.
                var responseString = JsonUtils.SerializeObject(response.ItemInfoContainer.AppInfo);
                if (item == null)
                {
                    AppItem newAppItem = new AppItem();
                    newAppItem.ItemId = ItemUtils.GetLDItemIdByteArrayFromResponse(response);
                    newAppItem.Json = responseString;
                    newAppItem.IsIntegrated = true;
                    newAppItem.ShareLinkGrant = GetShareUrl();


                    // Icon and screenshot failures are only logged and do not stop the insert, so
                    // an app can be stored without a ThumbnailHash.
                    try
                    {
                        var appInfo = response.ItemInfoContainer.AppInfo;
                        var AppInfoUserMutable = appInfo.UserMutableContainer.AppInfoUserMutable;
                        if (AppInfoUserMutable.IconBlobLinkString != null)
                        {
                            var hash = storage.Blob.EnsurePermanentBlobSource(AppInfoUserMutable.IconBlobLinkString);
                            newAppItem.ThumbnailHash = hash;
                        }

                        OmletItemUtils.EnsureAppScreenshots(AppInfoUserMutable);
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine("Failed to get app icon: " + e);
                    }


                    // Platform flags are set from an LDAppInfo deserialized back from the stored
                    // JSON, and AndroidGame is read right after to decide pinning.
                    ItemUtils.SetPlatformAppTypeFlags(ref newAppItem, JsonUtils.DeserializeObject<LDAppInfo>(responseString));

                    if (newAppItem.AndroidGame)
                    {
                        newAppItem.Pinned = true;
                    }

                    storage.InsertObject(newAppItem);
                    flagForDataBaseUpdate = true;
                }
                else
                {
                    var oldNadaAppStuff = item.Json;
                    item.Json = responseString;

                    if (item.AndroidGame)
                    {
                        item.Pinned = true;
                    }
                    item.ShareLinkGrant = GetShareUrl();
                    try
                    {
                        var appInfo = response.ItemInfoContainer.AppInfo;
                        var AppInfoUserMutable = appInfo.UserMutableContainer.AppInfoUserMutable;
                        if (AppInfoUserMutable.IconBlobLinkString != null)
                        {
                            var hash = storage.Blob.EnsurePermanentBlobSource(AppInfoUserMutable.IconBlobLinkString);
                            item.ThumbnailHash = hash;
                        }

                        OmletItemUtils.EnsureAppScreenshots(AppInfoUserMutable);
                    }
                    catch (Exception e)
                    {
                        Logger.WriteLine("Failed to get app icon: " + e);
                    }

                    ItemUtils.SetPlatformAppTypeFlags(ref item, JsonUtils.DeserializeObject<LDAppInfo>(responseString));

                    storage.UpdateObject(item);
                    // Only a JSON change counts as an update. Re-adding an app whose info is
                    // unchanged still saves the pin and share URL, but returns false, so the
                    // caller shows the failure toast.
                    if (!oldNadaAppStuff.Equals(responseString))
                    {
                        flagForDataBaseUpdate = true;
                    }
                }
                if (flagForDataBaseUpdate)
                {
                    commit.ContinueWith((t) =>
                    {
                        AppPipelineProvider.Instance.EventCoordinator.NotifyAppItemUpdated();
                    });
                    return true;
                }
                return false;
            }
            else if (ItemUtils.IsSticker(response))
            {
                bool flagForDataBaseUpdate = false;

                var item = ItemUtils.GetStickerFromResponse(response, storage);
                // This JSON is compared with item.Json below to detect a changed pack.
                var responseString = JsonUtils.SerializeObject(response.ItemInfoContainer.StickerPackInfo);

                byte[] thumbnailHash;
                try
                {
                    var info = response.ItemInfoContainer.StickerPackInfo;
                    var mutable = info.UserMutableContainer.StickerPackInfoUserMutable;
                    // The first sticker's thumbnail becomes the pack thumbnail. An empty Stickers
                    // list throws here and, like any blob failure, makes the method return false
                    // before the store is touched.
                    var sticker = mutable.Stickers[0];

                    thumbnailHash = storage.Blob.EnsurePermanentBlobSource(sticker.ThumbnailBlobLinkString, sticker.ThumbnailDecryptedHash);

                    // Every sticker's thumbnail and full-size blob are made permanent; null links
                    // are skipped.
                    foreach (var s in mutable.Stickers)
                    {
                        if (s.ThumbnailBlobLinkString != null)
                            storage.Blob.EnsurePermanentBlobSource(s.ThumbnailBlobLinkString, s.ThumbnailDecryptedHash);

                        if (s.FullsizeBlobLinkString != null)
                            storage.Blob.EnsurePermanentBlobSource(s.FullsizeBlobLinkString, s.FullsizeDecryptedHash);
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Failed to get sticker for pack {0}", e);
                    return false;
                }

                // New packs are always pinned. An existing pack is rewritten only when its
                // thumbnail hash or serialized info differs; otherwise it is left as is and no
                // update is flagged.
                if (item == null)
                {
                    StickerItem newStickerItem = new StickerItem();
                    newStickerItem.ItemId = ItemUtils.GetLDItemIdByteArrayFromResponse(response);
                    newStickerItem.StickerPackInfo = response.ItemInfoContainer.StickerPackInfo;
                    newStickerItem.ThumbnailHash = thumbnailHash;
                    newStickerItem.Pinned = true;
                    newStickerItem.ShareLinkGrant = GetShareUrl();
                    storage.InsertObject(newStickerItem);
                    flagForDataBaseUpdate = true;
                    item = newStickerItem;
                }
                else if (!CommonUtils.ByteArraysEqual(thumbnailHash, item.ThumbnailHash) ||
                         !responseString.Equals(item.Json))
                {
                    item.StickerPackInfo = response.ItemInfoContainer.StickerPackInfo;
                    item.ThumbnailHash = thumbnailHash;
                    item.ShareLinkGrant = GetShareUrl();

                    item.Pinned = true;
                    storage.UpdateObject(item);
                    flagForDataBaseUpdate = true;
                }


                // An unchanged existing pack reaches this block only if it was already pinned. For
                // pinned packs, the local path of each sticker thumbnail is requested after the
                // commit, with exceptions ignored.
                if (item.Pinned)
                {
                    commit.ContinueWith((t) =>
                    {
                        try
                        {
                            var stickers = item.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
                            foreach (var garteviaSticker in stickers)
                            {
                                var hash = GarteviaBlobProcessor.HashForGarteviaUrl(garteviaSticker.ThumbnailBlobLinkString);

                                // Thumbnail URLs that HashForGarteviaUrl maps to no hash are
                                // skipped.
                                if (hash != null)
                                    ExceptionSupport.IgnoreExceptions(Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, hash,
                                                           BlobFilter.None, false, System.Threading.CancellationToken.None), true);
                            }
                        }
                        catch (Exception e)
                        {
                            Logger.WriteLine("Corrupt sticker pack is likely {0}", e);
                        }
                    });
                }

                // Returns true only for an insert or an actual change, so an identical re-add
                // leads the caller to show the failure toast.
                if (flagForDataBaseUpdate)
                {
                    commit.ContinueWith((t) =>
                    {
                        AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(item);
                    });
                    return true;
                }

                return false;
            }
            return false;
        }
    }

    [DataContract]
    public class SendHighscoreHandler : IPersistentRequestHandler
    {
        public static readonly string HANDLER_TYPE = "HIGH_SCORE";

        [DataMember]
        public LDReportScoreRequest Request;

        public SendHighscoreHandler()
        {
        }

        /// <summary>
        /// Score reports for the same game item type share a slice.
        /// </summary>
        public long Slice => Request.GameId.ItemType.GetHashCode();

        public string Type => HANDLER_TYPE;

        public async Task<object> Perform(GarteviaClient client)
        {
            var msgClient = await client.MsgClient;

            var response = await msgClient.Call<LDScoreResponse>(Request);
            return response;
        }

        public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext storage, Task commit)
        { }

        public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> pending)
        { }

        /// <summary>
        /// The LDScoreResponse returned by Perform is discarded and nothing is stored.
        /// </summary>
        public void RequestCompleted(object result, YeouijuStorageContext storage, Task commit)
        { }
    }
}
