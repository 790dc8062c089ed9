/*
 * Fetches one store item's info from the server and writes it into local storage as an app or
 * sticker-pack record. Perform sends the request and returns either the response or the exception
 * it caught, and RequestCompleted expects that value as its result. On an exception,
 * RequestCompleted logs and stops. Otherwise it inserts or updates the stored entry, applies
 * SetPinned and any share link, makes the item's blobs permanent, and queues change notifications
 * that run once the commit task finishes. ItemId and SetPinned are data members, so they persist
 * with the pending request.
 */
using System;
using System.Threading.Tasks;
using System.Runtime.Serialization;
using System.Collections.Generic;

using Core.App;
using Core.Model;

using Gartevia;

namespace Core.Messaging {

    [DataContract]
    public class StoreItemHandler: IPersistentRequestHandler {

        /// <summary>
        /// Returned by Type, so every instance reports this same handler kind.
        /// </summary>
        public static readonly string HANDLER_TYPE = "STORE_ITEM";

        // state serialized into the database for resuming the operation

        [DataMember]
        public LDGetItemInfoRequest Request;

        // state that is passed in to set state for the database

        [DataMember]
        public LDItemId ItemId { get; set; }
        /// <summary>
        /// Recomputed from ItemId on every read and not a data member, so it is rebuilt after
        /// deserialization rather than stored; it is the storage key for lookups and inserts.
        /// </summary>
        public byte[] ItemIdKey { get { return LDUtils.CreateKey(ItemId); } }
        public string ItemType { get { return ItemId.ItemType; } }
        [DataMember]
        public bool? SetPinned { get; set; }

        /// <summary>
        /// Never throws for a failed call: the exception is returned as a value, which
        /// RequestCompleted detects with an is-Exception check.
        /// </summary>
        public async Task<object> Perform(GarteviaClient client) {
            var lmc = await client.MsgClient;

            // Request is rebuilt from ItemId on every run, so only ItemId has to be set before
            // Perform.
            Request = new LDGetItemInfoRequest();
            Request.ItemId = ItemId;

            try {
                var resp = await lmc.Call<LDGetItemInfoResponse>(Request);
                return resp;
            } catch(Exception e) {
                return e;
            }
        }

        /// <summary>
        /// No work is needed before scheduling or when queued, so both hooks are empty.
        /// </summary>
        public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext storage, Task commit) {
        }

        public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> pending) {
        }

        /// <summary>
        /// Handles the result of Perform in two stages: first it sorts out errors, then it stores
        /// the item by type. Item types other than app and sticker pack fall through with nothing
        /// stored.
        /// </summary>
        public void RequestCompleted(object result, YeouijuStorageContext storage, Task commit) {
            LDGetItemInfoResponse resp = null;
            try {
                if(result is Exception) {
                    // Only an ApiException carries a Reason. Any other exception is logged by its
                    // Message. In either case nothing is stored.
                    var ae = result as ApiException;
                    if(ae != null && ae.Reason == "OmletItemStore_ItemInfoNotFound") {
                        Logger.WriteLine("GarteviaMessageSender::StoreItemhandler::RequestCompleted::result::OmletItemStore_ItemInfoNotFound");
                    } else {
                        Logger.WriteLine("Unhandled Api Exception: Reason: {0}", ae != null ? ae.Reason : ((Exception)result).Message);
                    }
                    return;
                } else resp = (LDGetItemInfoResponse)result;
            } catch(Exception e) {
                Logger.WriteLine("Unhandled Exception Response Type: {0}", result.GetType().ToString());
                Logger.WriteLine(e);
                return;
            }

            try {
                if(ItemType == LDItemId.ITEM_TYPE_APP) {
                    var changed = false;
                    var entry = storage.GetObjectByKey<AppItem>(ItemIdKey);
                    // The serialized app info becomes the stored Json and is also what change
                    // detection compares for existing entries.
                    var json = JsonUtils.SerializeObject(resp.ItemInfoContainer.AppInfo);
                    if(entry == null) {
                        var item = new AppItem();
                        item.ItemId = ItemIdKey;
                        item.Json = json;
                        // New app entries default to integrated; SetPinned below can override
                        // this.
                        item.IsIntegrated = true;

                        if (ItemUtils.HaveShareLink(ItemIdKey)){
                            var shareLink = ItemUtils.GetShareLink(ItemIdKey);
                            if (shareLink != null)
                                item.ShareLinkGrant = shareLink;
                        }
                        // Icon and screenshot failures are only logged, so the entry is still
                        // inserted without a thumbnail.
                        try {
                            var iconInfo = resp.ItemInfoContainer.AppInfo.UserMutableContainer.AppInfoUserMutable;
                            if (iconInfo.IconBlobLinkString != null) {
                                var hash = storage.Blob.EnsurePermanentBlobSource(iconInfo.IconBlobLinkString, null, "image/png");
                                item.ThumbnailHash = hash;
                            }
                            OmletItemUtils.EnsureAppScreenshots(iconInfo);
                        } catch(Exception e) {
                            Logger.WriteLine("Failed to get app icon: " + e);
                        }
                        // Receives a fresh copy deserialized from json rather than the response
                        // object itself.
                        ItemUtils.SetPlatformAppTypeFlags(ref item, JsonUtils.DeserializeObject<LDAppInfo>(json));

                        // With SetPinned false, a new item is stored unpinned and not integrated.
                        // With SetPinned null, it keeps the integrated default and the pinned
                        // default.
                        if(SetPinned.HasValue) {
                            item.Pinned = SetPinned.Value;
                            item.IsIntegrated = SetPinned.Value ? true : false;
                        }

                        storage.InsertObject(item);
                        changed = true;
                    } else {
                        // The previous Json is kept so a content change can be detected after it
                        // is overwritten.
                        var oldJson = entry.Json;
                        entry.Json = json;

                        // Example: the entry is pinned and SetPinned is false, so changed becomes
                        // true and Pinned and IsIntegrated both become false. With SetPinned null,
                        // both fields keep their stored values.
                        if(SetPinned.HasValue) {
                            if(entry.Pinned != SetPinned.Value) changed = true;
                            entry.Pinned = SetPinned.Value;
                            if(SetPinned.Value) {
                                entry.IsIntegrated = true;
                            } else {
                                entry.IsIntegrated = false;
                            }
                        }

                        if (ItemUtils.HaveShareLink(ItemIdKey)) {
                            var shareLink = ItemUtils.GetShareLink(ItemIdKey);
                            if (shareLink != null)
                                entry.ShareLinkGrant = shareLink;
                        }

                        try {
                            var iconInfo = resp.ItemInfoContainer.AppInfo.UserMutableContainer.AppInfoUserMutable;
                            if (iconInfo.IconBlobLinkString != null) {
                                var hash = storage.Blob.EnsurePermanentBlobSource(iconInfo.IconBlobLinkString, null, "image/png");
                                entry.ThumbnailHash = hash;
                            }
                            OmletItemUtils.EnsureAppScreenshots(iconInfo);
                        } catch(Exception e) {
                            Logger.WriteLine("Failed to get app icon: " + e);
                        }
                        ItemUtils.SetPlatformAppTypeFlags(ref entry, JsonUtils.DeserializeObject<LDAppInfo>(json));

                        storage.UpdateObject(entry);
                        // For an existing app, changed is set only by a pin change or different
                        // serialized info; share-link and thumbnail updates alone don't trigger a
                        // notification.
                        if(!oldJson.Equals(json)) changed = true;
                    }

                    if(changed) {
                        // ContinueWith runs after commit finishes, whether it completed or
                        // faulted, so listeners hear of the update only once the commit task is
                        // done.
                        commit.ContinueWith(t => {
                            AppPipelineProvider.Instance.EventCoordinator.NotifyAppItemUpdated();
                        });
                    }

                } else if(ItemType == LDItemId.ITEM_TYPE_STICKER_PACK) {
                    var changed = false;
                    var entry = storage.GetObjectByKey<StickerItem>(ItemIdKey);
                    var json = JsonUtils.SerializeObject(resp.ItemInfoContainer.StickerPackInfo);
                    byte[] thumb = null;
                    // Any failure in this block, including an empty sticker list at index 0, logs
                    // and returns before the entry is inserted or updated.
                    try {
                        var stickers = resp.ItemInfoContainer.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable;

                        // get the thumbnail URL (first sticker by convention)
                        var firstSticker = stickers.Stickers[0];
                        // The first sticker's thumbnail hash becomes the pack's thumbnail and is
                        // compared later to detect changes.
                        thumb = storage.Blob.EnsurePermanentBlobSource(firstSticker.ThumbnailBlobLinkString,
                                                                    firstSticker.ThumbnailDecryptedHash,
                                                                    "image/png");

                        // sticker store item portrait and landscape urls should have the same hashes. so instead of looking
                        // through the stickers at the client side, we can check if there are any of them set, and then used
                        // the packs hash data
                        var packInfoProcessed = resp.ItemInfoContainer.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable;
                        if (packInfoProcessed.PortraitPreviewPackLink != null)
                            storage.Blob.EnsurePermanentBlobSource(packInfoProcessed.PortraitPreviewPackLink, packInfoProcessed.PortraitEncryptedPreviewHash, "image/png");

                        if (packInfoProcessed.LandscapePreviewPackLink != null)
                            storage.Blob.EnsurePermanentBlobSource(packInfoProcessed.LandscapePreviewPackLink, packInfoProcessed.LandscapeEncryptedPreviewHash, "image/png");

                        // Each sticker's thumbnail and full-size blobs are made permanent; null
                        // links are skipped.
                        foreach(var sticker in stickers.Stickers) {
                            if(sticker.ThumbnailBlobLinkString != null) {
                                storage.Blob.EnsurePermanentBlobSource(sticker.ThumbnailBlobLinkString,
                                                                    sticker.ThumbnailDecryptedHash,
                                                                    "image/png");
                            }

                            if(sticker.FullsizeBlobLinkString != null) {
                                storage.Blob.EnsurePermanentBlobSource(sticker.FullsizeBlobLinkString,
                                                                    sticker.FullsizeDecryptedHash,
                                                                    "image/png");
                            }
                        }
                    } catch(Exception e) {
                        Logger.WriteLine("Failed to get sticker for pack {0}", e);
                        return;
                    }
                    if(entry == null) {
                        var item = new StickerItem();
                        item.ItemId = ItemIdKey;
                        item.StickerPackInfo = resp.ItemInfoContainer.StickerPackInfo;
                        item.ThumbnailHash = thumb;
                        // New sticker entries take a pinned value only when SetPinned is given.
                        if(SetPinned.HasValue) item.Pinned = SetPinned.Value;
                        if (ItemUtils.HaveShareLink(ItemIdKey)) {
                            var shareLink = ItemUtils.GetShareLink(ItemIdKey);
                            if (shareLink != null )
                                item.ShareLinkGrant = shareLink;
                        }
                        storage.InsertObject(item);
                        changed = true;
                        // entry is pointed at the new item so that the pinned check and the
                        // notification below work the same for both paths.
                        entry = item;
                    } else {
                        // The entry is updated and marked changed only when the requested pin
                        // state differs from the stored one.
                        if(SetPinned.HasValue) {
                            if(entry.Pinned != SetPinned.Value) {
                                entry.Pinned = SetPinned.Value;
                                storage.UpdateObject(entry);
                                changed = true;
                            }
                        }

                        // A share link updates the stored entry but does not by itself mark it
                        // changed.
                        if (ItemUtils.HaveShareLink(ItemIdKey)) {
                            var shareLink = ItemUtils.GetShareLink(ItemIdKey);
                            if (shareLink != null) {
                                entry.ShareLinkGrant = shareLink;
                                storage.UpdateObject(entry);
                            }
                        }

                        // A different thumbnail hash, or serialized info differing from
                        // entry.Json, replaces the stored pack info and marks the entry changed.
                        if(!CommonUtils.ByteArraysEqual(thumb, entry.ThumbnailHash) || !json.Equals(entry.Json)) {
                            entry.StickerPackInfo = resp.ItemInfoContainer.StickerPackInfo;
                            entry.ThumbnailHash = thumb;
                            changed = true;
                            storage.UpdateObject(entry);
                        }
                    }

                    // if the user pinned this pack, we ensure their stickers are available
                    if(entry.Pinned) {
                        // For pinned packs, after commit, the local path of each sticker thumbnail
                        // is requested with its exceptions ignored. Stickers whose link yields no
                        // hash are skipped, and an error while walking the pack is only logged.
                        commit.ContinueWith(t => {
                            try {
                                var stickers = entry.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
                                foreach(var sticker in stickers) {
                                    var h = GarteviaBlobProcessor.HashForGarteviaUrl(sticker.ThumbnailBlobLinkString);
                                    if(h == null) continue;
                                    ExceptionSupport.IgnoreExceptions(Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, h, BlobFilter.None, false, System.Threading.CancellationToken.None), true);
                                }
                            } catch(Exception e) {
                                Logger.WriteLine("Corrupt sticker pack is likely {0}", e);
                            }
                        });
                    }

                    if(changed) {
                        commit.ContinueWith(t => {
                            // The lambda captures entry, so listeners receive the inserted or
                            // updated sticker item.
                            AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(entry);
                        });
                    }
                }
            } catch(Exception e) {
                // Any failure while storing is rethrown as a new Exception that carries only the
                // original message.
                throw new Exception("Dying here: " + e.Message);
            }
        }
        /// <summary>
        /// Derived only from the item type string, so every handler for the same item type reports
        /// the same Slice.
        /// </summary>
        public long Slice { get { return ItemId.ItemType.GetHashCode(); } }
        public string Type { get { return HANDLER_TYPE; } }
    }

}
