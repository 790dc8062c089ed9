/*
 * Keeps the user's sticker packs in local storage and syncs them to the server through queued,
 * persistent request handlers. Public helpers first edit the stored StickerItem, either under a
 * lock on App.Shared.Storage or inside MessageProcessor.ProcessActionAsync. They then schedule a
 * handler on the message sender, and its Perform later talks to the server. Creating a custom
 * sticker chains two handlers: CreateCustomStickerHandler uploads resized images, and its
 * completion adds the sticker locally and schedules UpdateCustomStickerPackHandler. Store
 * downloads grant the pack to the profile, fetch every sticker's blobs and then pin the pack,
 * recording progress in a caller-owned dictionary keyed by pack id so an interrupted download can
 * resume.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Collections;
using System.Runtime.Serialization.Json;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using Core.Messaging;
using Core;
using System.Collections.Concurrent;
using System.Resources;
using Gartevia;
using Core.Model;
using Core.Html;

namespace Core
{
    /// <summary>
    /// Stateless helpers; every piece of shared state lives in App.Shared.Storage or in the message
    /// sender's queue.
    /// </summary>
    public static class StickerUtils
    {
        /// <summary>
        /// Built fresh on each read from the current account and a fixed given id, so it always
        /// names the recent-stickers pack of whoever is signed in at the moment of the call.
        /// </summary>
        public static byte[] ItemKeyRecentStickers
        {
            get
            {
                String myAccount = AppSupport.Shared.MyAccount;
                LDItemId id = new LDItemId
                {
                    Creator = myAccount,
                    ItemType = LDItemId.ITEM_TYPE_STICKER_PACK,
                    GivenId = "my_recent_stickers"
                };
                return LDUtils.CreateKey(id);
            }
        }

        /// <summary>
        /// Same construction as the recent-stickers key but with the custom-stickers given id.
        /// UpdateCustomStickerPackHandler falls back to this key when it has no Pack.
        /// </summary>
        public static byte[] ItemKeyCustomStickers
        {
            get
            {
                String myAccount = AppSupport.Shared.MyAccount;
                LDItemId id = new LDItemId
                {
                    Creator = myAccount,
                    ItemType = LDItemId.ITEM_TYPE_STICKER_PACK,
                    GivenId = "my_custom_stickers"
                };
                return LDUtils.CreateKey(id);
            }
        }

        /// <summary>
        /// Returns true once the create request is queued, not when the sticker exists. It returns
        /// false, and logs, when the thumbnail blob is missing on disk or scheduling throws. The
        /// local blob must already be present because the handler rereads it by hash.
        /// </summary>
        public static async Task<bool> AddCustomSticker(IStickerObj obj)
        {
            try
            {
                var path = GarteviaBlobProcessor.LocalPathForBlob(obj.ThumbnailHash, BlobFilter.None);

                if (!File.Exists(path))
                {
                    // Thrown only to reach the catch below, which turns a missing file into a
                    // false result.
                    throw new FileNotFoundException("Sticker blob file not found");
                }

                byte[] hash = obj.ThumbnailHash;

                // Only the thumbnail hash is sent; the handler derives both the small and the
                // large image from that one local file.
                await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new CreateCustomStickerHandler { ImageHash = hash });

                return true;
            }
            catch (Exception ex)
            {
                Logger.WriteLine("Sticker file not found - Trying to save sticker! {0}", ex);

                return false;
            }
        }

        /// <summary>
        /// Persisted with the queue, so only ImageHash survives between runs. Perform builds an
        /// LDSticker, and the message sender hands that result to RequestCompleted.
        /// </summary>
        [DataContract]
        public class CreateCustomStickerHandler : IPersistentRequestHandler
        {
            public static readonly string HandlerType = "CREATE_CUSTOM_STICKER";

            [DataMember]
            public byte[] ImageHash { get; set; }

            public async Task<object> Perform(GarteviaClient client)
            {
                // A null result makes RequestCompleted do nothing, so the request ends without
                // touching any pack.
                if (ImageHash == null)
                {
                    Console.WriteLine("No hash for sticker image!");
                    return null;
                }

                var blobProcessor = client.BlobProcessor;
                var path = GarteviaBlobProcessor.LocalPathForBlob(ImageHash, BlobFilter.None);

                // The image is read from local storage, so the blob must still be on disk when the
                // queued request runs, not only when it was scheduled.
                if (!File.Exists(path))
                {
                    Console.WriteLine("Sticker data not found!");
                    return null;
                }

                var uri = new Uri(path);

                // Two PNG renditions are made from the same source: 180 for the thumbnail and 540
                // for the full size. Cleanup runs after each upload because the upload still needs
                // the resized image.
                var thumbnail = PlatformUtils.ResizeImage(uri, 180, false, false);
                var thumbnailBlob = await blobProcessor.EnsureBlob(thumbnail.Image, "image/png");
                thumbnail.Cleanup();

                var fullsize = PlatformUtils.ResizeImage(uri, 540, false, false);
                // Width and height are taken before Cleanup so they still describe the uploaded
                // full-size image.
                int width = fullsize.Width;
                int height = fullsize.Height;
                var fullsizeBlob = await blobProcessor.EnsureBlob(fullsize.Image, "image/png");
                fullsize.Cleanup();

                // The Id is the hex text of the image hash; two bytes 0x0A, 0xFF give "0AFF".
                // IsItAlreadyInMyCustomStickers matches on this same text.
                return new LDSticker
                {
                    Name = "Custom Sticker",
                    Id = new SoapHexBinary(ImageHash).ToString(),
                    FullsizeBlobLinkString = fullsizeBlob.BlobLinkString,
                    FullsizeDecryptedHash = fullsizeBlob.DecryptedHash,
                    ThumbnailBlobLinkString = thumbnailBlob.BlobLinkString,
                    ThumbnailDecryptedHash = thumbnailBlob.DecryptedHash,
                    Width = width,
                    Height = height
                };
            }

            /// <summary>
            /// Runs after Perform. A non-sticker or null result is ignored. The sticker is added to
            /// the front of the local custom pack, and the server update also inserts at the
            /// beginning, so both lists keep the newest sticker first.
            /// </summary>
            public async void RequestCompleted(object result, YeouijuStorageContext store, Task commit)
            {
                var sticker = result as LDSticker;
                if (sticker != null)
                {
                    AddStickerToLocalPack(StickerUtils.ItemKeyCustomStickers, sticker);
                    BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.StickerMaker);
                    await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new UpdateCustomStickerPackHandler { Stickers = new List<LDSticker>{ sticker }, InsertAtBeginning = true });
                }
            }

            /// <summary>
            /// For a byte array, GetHashCode depends on the instance and not on its contents.
            /// </summary>
            public long Slice { get { return ImageHash.GetHashCode(); } }

            public string Type { get { return HandlerType; } }

            /// <summary>
            /// Empty hook required by IPersistentRequestHandler; this handler needs no work before
            /// it is scheduled.
            /// </summary>
            public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext store, Task commit)
            {
            }

            public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> pending)
            {
            }
        }

        /// <summary>
        /// A sticker counts as present when any stored Id equals the hex of its thumbnail hash, the
        /// hex of its full-size hash, or its Uuid. The result is false when the custom pack has
        /// never been stored.
        /// </summary>
        public static bool IsItAlreadyInMyCustomStickers(IStickerObj obj)
        {
            bool found = false;
            string thumbnailId = new SoapHexBinary(obj.ThumbnailHash).ToString();
            string fullsizeId = new SoapHexBinary(obj.FullSizeHash).ToString();
            string uuid = obj.Uuid;

            lock (App.Shared.Storage)
            {
                var pack = App.Shared.Storage.GetObjectByKey<Model.StickerItem>(ItemKeyCustomStickers);
                if (pack != null)
                {
                    foreach (LDSticker sticker in pack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers)
                    {
                        if (sticker.Id == thumbnailId || sticker.Id == fullsizeId || sticker.Id == uuid)
                        {
                            found = true;
                            break;
                        }
                    }
                }
            }

            return found;
        }

        /// <summary>
        /// Looks for a pinned custom pack, other than the default custom pack, whose stickers all
        /// appear in stickerPackInfo by thumbnail link and whose count is the same. The first such
        /// pack is returned. If none matches, match is still null and null is returned.
        /// </summary>
        public static CustomStickerPack GetCustomPack(LDStickerPackInfo stickerPackInfo, string packId)
        {
            CustomStickerPack match = null;
            List<LDSticker> stickersInfo = stickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
            // Only pinned rows are read, inside the storage lock; the Custom filter is applied
            // afterwards in memory.
            List<Model.StickerItem> customPacks = App.Shared.Storage.Locked((AppModel.AppStorageContext sc) => sc.DatabaseConnection.Table<Model.StickerItem>().Where(x => x.Pinned == true).ToList());

            List<CustomStickerPack> custom = new List<CustomStickerPack>();
            foreach (var pack in customPacks)
            {
                if (pack.Custom)
                {
                    // The default "my custom stickers" pack is skipped, so only packs the user
                    // created separately can match.
                    if (!ItemKeyCustomStickers.SequenceEqual(pack.ItemId))
                        custom.Add(new CustomStickerPack(pack));
                }
            }
            int count = 0;
            foreach (CustomStickerPack pack in custom)
            {
                List<Gartevia.LDSticker> col = pack.Stickers;
                // Equal counts plus a match for every sticker gives the "whole set" test. Lookups
                // do not have to hit distinct entries, so repeated thumbnails on one side can
                // still match.
                if(col.Count != stickersInfo.Count)
                    continue;

                foreach (var sticker in col)
                {
                    // A linear scan for each sticker, so the work grows with the product of the
                    // two list sizes.
                    var obj = stickersInfo.FirstOrDefault((x) => { return x.ThumbnailBlobLinkString == sticker.ThumbnailBlobLinkString; });

                    if (obj != null)
                        count++;
                    else
                        break;
                }

                // count reaches col.Count only when the inner loop ran to the end without a break.
                // For example, 3 stickers all found gives count 3 and a match.
                if (count == col.Count)
                {
                    // We found a whole set
                    return pack;
                }

                // Reset so the next candidate pack starts counting from zero.
                count = 0;
            }

            return match;
        }

        /// <summary>
        /// Returns the info of a published pack that holds a sticker with this Id. The break leaves
        /// only the inner loop, so when several packs hold the Id, the last one wins. The result is
        /// null when nothing matches.
        /// </summary>
        public static LDStickerPackInfo GetStoreStickerItem(string uuid)
        {
            LDStickerPackInfo itemInfo = null;
            List<Model.StickerItem> packs = OmletItemUtils.GetPublishedStickerPacks();
            foreach (Model.StickerItem pack in packs)
            {
                var stickersInfo = pack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
                foreach (var sticker in stickersInfo)
                {
                    if (sticker.Id == uuid)
                    {
                        itemInfo = pack.StickerPackInfo;
                        break;
                    }
                }
            }
            return itemInfo;
        }

        /// <summary>
        /// Stream variant: the blob is saved and hashed first, then creation is queued. Unlike the
        /// IStickerObj overload, any exception reaches the caller.
        /// </summary>
        public static async Task AddCustomSticker(Stream imageSource)
        {
            var hash = AppSupport.Shared.SaveAndHashBlob(imageSource);
            await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new CreateCustomStickerHandler { ImageHash = hash });
        }

        public static bool AddRecentlyUsedSticker(LDSticker recent)
        {
            // Recents keep at most 20 entries and change without raising an update event.
            return AddStickerToLocalPack(ItemKeyRecentStickers, recent, maxSize: 20, notify: false);
        }

        /// <summary>
        /// Appends or prepends only stickers that share no Id, thumbnail link or full-size link
        /// with originalList, and returns just those. originalList is changed in place. A null
        /// argument returns an empty list and changes nothing.
        /// </summary>
        public static List<LDSticker> AddNewStickersToList(List<LDSticker> newStickers, List<LDSticker> originalList, bool insertAtBeginning = false)
        {
            if (originalList == null || newStickers == null)
            {
                return new List<LDSticker>();
            }

            // The sets are built only from originalList, so two new stickers that duplicate each
            // other are both added.
            HashSet<string> oldStickerIds = new HashSet<string>();
            HashSet<string> oldThumbnailHashes = new HashSet<string>();
            HashSet<string> oldFullsizeHashes = new HashSet<string>();

            foreach (LDSticker sticker in originalList)
            {
                oldStickerIds.Add(sticker.Id);
                oldThumbnailHashes.Add(sticker.ThumbnailBlobLinkString);
                oldFullsizeHashes.Add(sticker.FullsizeBlobLinkString);
            }

            List<LDSticker> addedStickers = new List<LDSticker>();
            foreach (LDSticker newSticker in newStickers)
            {
                // Any single overlap rejects the sticker. For example, a new sticker with a fresh
                // Id but an existing thumbnail link is not added.
                if (!oldThumbnailHashes.Contains(newSticker.ThumbnailBlobLinkString) && !oldStickerIds.Contains(newSticker.Id) && !oldFullsizeHashes.Contains(newSticker.FullsizeBlobLinkString))
                {
                    addedStickers.Add(newSticker);
                }
            }

            if (insertAtBeginning)
            {
                originalList.InsertRange(0, addedStickers);
            }
            else
            {
                originalList.AddRange(addedStickers);
            }

            return addedStickers;
        }

        /// <summary>
        /// Removes every entry whose Id equals one in stickersToRemove and counts each removal.
        /// Matching is by Id only, unlike AddNewStickersToList.
        /// </summary>
        public static int RemoveStickersFromList(List<LDSticker> stickersToRemove, List<LDSticker> originalList)
        {
            int numRemoved = 0;
            HashSet<string> stickerIdsToRemove = new HashSet<string>();
            foreach (LDSticker sticker in stickersToRemove)
            {
                stickerIdsToRemove.Add(sticker.Id);
            }
            // Walking backwards keeps RemoveAt from shifting entries that have not been checked
            // yet.
            for (int index = originalList.Count - 1; index >= 0; index--)
            {
                LDSticker oldSticker = originalList[index];
                if (stickerIdsToRemove.Contains(oldSticker.Id))
                {
                    originalList.RemoveAt(index);
                    numRemoved++;
                }
            }

            return numRemoved;
        }

        /// <summary>
        /// async void, so callers cannot await it or see its errors. The stored pack is updated
        /// under the storage lock first, then the server update is queued. If the pack is not
        /// stored, it returns before anything is queued.
        /// </summary>
        public async static void AddStickersToPack(CustomStickerPack customPack, List<LDSticker> stickersToAdd, int maxSize = int.MaxValue, bool notify = true)
        {
            lock (App.Shared.Storage)
            {
                var pack = App.Shared.Storage.GetObjectByKey<Model.StickerItem>(customPack.PackKey);
                if (pack == null)
                {
                    return;
                }

                LDStickerPackInfo itemInfo = pack.StickerPackInfo;
                List<LDSticker> stickerList = itemInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;

                // New stickers go to the end of the stored list, after a duplicate check against
                // it.
                StickerUtils.AddNewStickersToList(stickersToAdd, stickerList, false);
                if (stickerList.Count > maxSize)
                {
                    stickerList = stickerList.GetRange(stickerList.Count - maxSize, maxSize);
                }
                // The stored name is overwritten from customPack, so a rename on the
                // CustomStickerPack takes effect here.
                pack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Name = customPack.Name;
                pack.StickerPackInfo.SystemMutableContainer.StickerPackInfoSystemMutable.LastModifiedTimestamp = JavaMilliTime.Now;

                if (stickerList != null && stickerList.Count > 0)
                {
                    // The pack thumbnail follows the first sticker in the list.
                    pack.ThumbnailHash = GarteviaBlobProcessor.HashForGarteviaUrl(stickerList[0].ThumbnailBlobLinkString);
                }

                App.Shared.Storage.UpdateObject(pack, null);
                if (notify)
                    App.AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(pack);
            }

            // The await sits outside the lock because C# does not allow await inside a lock block.
            await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new UpdateCustomStickerPackHandler{Pack=customPack, Stickers=stickersToAdd});
        }

        /// <summary>
        /// Adds a sticker to the front of a stored pack and creates the pack if the key has no row
        /// yet. It returns true only when the sticker was new; then the pack is saved and, if
        /// notify is set, an update event is raised. If an equal sticker was already present, it
        /// returns false without UpdateObject or an event.
        /// </summary>
        public static bool AddStickerToLocalPack(byte[] packKey, LDSticker sticker, int maxSize = int.MaxValue, bool notify = true)
        {
            lock (App.Shared.Storage)
            {
                var pack = App.Shared.Storage.GetObjectByKey<Model.StickerItem>(packKey);

                if (pack == null)
                {
                    // A key that is neither the recent nor the custom key gives a pack with an
                    // empty name.
                    string packName = String.Empty;

                    if (CommonUtils.ByteArraysEqual(StickerUtils.ItemKeyRecentStickers, packKey))
                    {
                        packName = "My Recent Stickers";
                    }
                    else if (CommonUtils.ByteArraysEqual(StickerUtils.ItemKeyCustomStickers, packKey))
                    {
                        packName = "My Custom Stickers";
                    }

                    // New local packs start unpublished with an empty sticker list, and their info
                    // is stored as JSON in the Json field.
                    Model.StickerItem recents = new Model.StickerItem
                    {
                        ItemId = packKey,
                        Chattable = true,
                        Placeable = true,
                        Json = JsonUtils.SerializeObject(new LDStickerPackInfo
                                {
                                    SystemMutableContainer = new LDItemInfoSystemMutableContainer
                                    {
                                        StickerPackInfoSystemMutable = new LDStickerPackInfoSystemMutable
                                        {
                                            PublishedState = OmletItemUtils.PublishedState.NotPublished.ToString(),
                                            CreationTimestamp = JavaMilliTime.Now,
                                            LastModifiedTimestamp = JavaMilliTime.Now,
                                            Price = new LDPrice
                                            {
                                                Free = false,
                                                Usd = 0
                                            },
                                            WasEverPublished = false
                                        }
                                    },
                                    UserMutableContainer = new LDItemInfoUserMutableContainer
                                    {
                                        StickerPackInfoUserMutable = new LDStickerPackInfoUserMutable
                                        {
                                            Stickers = new List<LDSticker>(),
                                            Name = packName
                                        }
                                    }
                                })
                    };
                    pack = recents;

                    // Inserted before the sticker is added, so the UpdateObject further down has a
                    // row to update.
                    App.Shared.Storage.InsertObject(pack);
                }

                LDStickerPackInfo itemInfo = pack.StickerPackInfo;
                List<LDSticker> stickerList = itemInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;

                bool existsAlready = false;
                // Goes backwards so that every entry equal under StickersEqual is removed, not
                // only the first.
                for (int ind = stickerList.Count - 1; ind >= 0; ind--)
                {
                    if (StickersEqual(stickerList[ind], sticker))
                    {
                        stickerList.RemoveAt(ind);
                        existsAlready = true;
                    }
                }

                if (!existsAlready)
                {
                    stickerList.Insert(0, sticker);

                    // With maxSize 20 and 20 stored stickers, the insert makes 21 and GetRange(0,
                    // 20) keeps the newest 20, dropping the last, oldest one.
                    if (stickerList.Count > maxSize)
                    {
                        // GetRange returns a new list, so it has to be assigned back into the pack
                        // info to take effect.
                        itemInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers = stickerList.GetRange(0, maxSize);
                    }
                    pack.StickerPackInfo = itemInfo;
                    // Index 0 is the sticker just inserted, so the pack thumbnail always shows the
                    // newest sticker.
                    pack.ThumbnailHash = GarteviaBlobProcessor.HashForGarteviaUrl(stickerList[0].ThumbnailBlobLinkString);

                    App.Shared.Storage.UpdateObject(pack, null);
                    if (notify)
                        App.AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(pack);

                    return true;
                }
                else
                {
                    return false;
                }
            }
        }

        /// <summary>
        /// Creates and stores a new custom pack, then queues its upload. Creator is always the
        /// current account; originalCreator only changes OriginalPublisher. The upload is started
        /// with Task.Run and not awaited, so the stored item is returned at once.
        /// </summary>
        public static Model.StickerItem CreateNewCustomStickerPack(string packName, string creatorName, List<LDSticker> stickers, string originalCreator = null)
        {
            String pubAccount = (originalCreator == null) ? AppSupport.Shared.MyAccount : originalCreator;
            var random = new Random();
            LDItemId id = new LDItemId
            {
                Creator = AppSupport.Shared.MyAccount,
                ItemType = LDItemId.ITEM_TYPE_STICKER_PACK,
                GivenId = new string(Enumerable.Repeat("0123456789abcdef", 24).Select(s => s[random.Next(s.Length)]).ToArray())
            };

            var timestamp = JavaMilliTime.Now;

            Model.StickerItem stickerPack = new Model.StickerItem
            {
                ItemId = LDUtils.CreateKey(id),
                Chattable = true,
                Placeable = true,
                LastModified = timestamp,
                Json = JsonUtils.SerializeObject(new LDStickerPackInfo
                {
                    ImmutableContainer = new LDItemInfoImmutableContainer {
                            StickerPackInfoImmutable = new LDStickerPackInfoImmutable {
                                ItemId = id,
                            }
                        },
                        SystemMutableContainer = new LDItemInfoSystemMutableContainer
                        {
                            StickerPackInfoSystemMutable = new LDStickerPackInfoSystemMutable
                            {
                                PublishedState = OmletItemUtils.PublishedState.NotPublished.ToString(),
                                CreationTimestamp = timestamp,
                                LastModifiedTimestamp = timestamp,
                                Price = new LDPrice
                                {
                                    Free =  true,
                                    Usd = 0
                                },
                                WasEverPublished = false
                            }
                        },
                        UserMutableContainer = new LDItemInfoUserMutableContainer
                        {
                            StickerPackInfoUserMutable = new LDStickerPackInfoUserMutable
                            {
                                Stickers = stickers,
                                Name = packName,
                                Description= creatorName,
                                OriginalPublisher = pubAccount
                            }
                        }
                    }),
            };
            // Packs created with no stickers keep a null thumbnail hash.
            if (stickers != null && stickers.Count > 0)
            {
                stickerPack.ThumbnailHash = GarteviaBlobProcessor.HashForGarteviaUrl(stickers[0].ThumbnailBlobLinkString);
            }
            var pack = stickerPack;
            lock (App.Shared.Storage)
            {
                App.Shared.Storage.InsertObject(pack);
            }

            Task.Run(() => { Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new UpdateCustomStickerPackHandler { Pack = new CustomStickerPack(pack), Stickers = stickers }); });

            return pack;
        }

        /// <summary>
        /// Removes every sticker of the given pack from recents by Id. The pack must still be
        /// stored, so this has to run before the pack row is deleted; otherwise it returns without
        /// doing anything.
        /// </summary>
        public static void UpdateRecentStickersFromDeletedPack(byte[] deletedPack)
        {
            lock (App.Shared.Storage)
            {
                var pack = App.Shared.Storage.GetObjectByKey<Model.StickerItem>(deletedPack);

                if (pack == null)
                {
                    return;
                }

                var pList = pack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
                // DeleteStickersFromLocalPack is async void and is not awaited, so the removal can
                // finish after this method returns.
                DeleteStickersFromLocalPack(ItemKeyRecentStickers, pList);
            }

        }

        /// <summary>
        /// Two stickers are equal when both blob links match, or when their Ids match even if the
        /// links differ.
        /// </summary>
        private static bool StickersEqual(LDSticker a, LDSticker b)
        {
            return (a.FullsizeBlobLinkString == b.FullsizeBlobLinkString && a.ThumbnailBlobLinkString == b.ThumbnailBlobLinkString)
                || a.Id == b.Id;
        }

        /// <summary>
        /// A pack counts as downloaded only when a row exists under its immutable item id and that
        /// row is pinned. A null pack gives false.
        /// </summary>
        public static bool PackAlreadyDowloaded(LDStickerPackInfo stickerPack)
        {
            if (stickerPack == null)
            {
                return false;
            }

            return App.Shared.Storage.Locked((sc) =>
            {
                var itemKey = LDUtils.CreateKey(stickerPack.ImmutableContainer.StickerPackInfoImmutable.ItemId);
                var pack = sc.GetObjectByKey<Model.StickerItem>(itemKey);
                return pack != null && pack.Pinned == true;
            });
        }

        /// <summary>
        /// Converts a 0–1 fraction into 0–100; for example, 0.25 becomes 25.
        /// </summary>
        public class DownloadProgress
        {
            public float ProgressPercent;
            public DownloadProgress(float percent)
            {
                ProgressPercent = percent * 100;
            }
        }

        /// <summary>
        /// One entry of the progress dictionary. ProgressValue is 0–100 while downloading, 100 when
        /// done and -1 when the user declined.
        /// </summary>
        public class StickerDownloadProgress{
            public Progress<DownloadProgress> Progress;
            public int ProgressValue;

            public StickerDownloadProgress()
            {
                Progress = new Progress<DownloadProgress>();
                ProgressValue = 0;
            }
            public StickerDownloadProgress(Progress<DownloadProgress> Progress, int ProgressValue)
            {
                this.Progress = Progress;
                this.ProgressValue = ProgressValue;
            }
        }

        /// <summary>
        /// A pinned pack is left alone. When alreadyDownloading is true, the dialog is skipped and
        /// the flow goes straight to the grant. If the user declines, the pack's entry is set to -1
        /// and progress is reset to zero. A failed grant or download shows an error dialog, and
        /// OperationCanceledException is swallowed.
        /// </summary>
        public static async Task LaunchFreePurchaseFlow(IContextProvider context, bool alreadyDownloading, StickerItem stickerPack, Progress<DownloadProgress> progress, IDictionary StickerProgress)
        {
            try
            {
                if (stickerPack.Pinned)
                    return;

                bool confirms;
                if (alreadyDownloading == true)
                {
                    confirms = true;
                }
                else
                {
                    confirms = await PlatformTasks.ConfirmationDialog(context,
                        Vernacular.Catalog.GetString("Confirm Download", "https://translations.example/2014_June_V1/StickerStoreHtmlProvider_120_2.jpg"),
                        Vernacular.Catalog.GetString("Are you sure you want to download this FREE sticker pack?", "https://translations.example/2014_June_V1/StickerStoreHtmlProvider_120.jpg"),
                        Vernacular.Catalog.GetString("Cancel"),
                        Vernacular.Catalog.GetString("Download", "https://translations.example/2014_June_V1/StickerStoreHtmlProvider_120_3.jpg"));
                }

                if (confirms == false)
                {
                    StickerProgress[stickerPack.Id] = new StickerDownloadProgress(progress, -1);
                    progress.Report(new DownloadProgress (0f));
                    return;
                }

                Exception downloadException = null;
                // The pack is added to the user's profile first, and the blobs are fetched only
                // after the server accepts it.
                if (await VerifyPurchaseAndGrantAccessAsync(stickerPack.StickerPackInfo.ImmutableContainer.StickerPackInfoImmutable))
                {
                    try
                    {
                        DownloadStickerPack(stickerPack, progress, StickerProgress, context);
                    }
                    catch (Exception ex)
                    {
                        downloadException = ex;
                    }

                    if (downloadException != null)
                    {
                        await PlatformTasks.AlertDialog(context, Vernacular.Catalog.GetString("Error", "https://translations.example/2014_June_V1/StickerStoreHtmlProvider_131.jpg"),
                            Vernacular.Catalog.GetString("There was a problem purchasing the sticker pack."));
                    }
                }
                else
                {
                    await PlatformTasks.AlertDialog(context, Vernacular.Catalog.GetString("Error", "https://translations.example/2014_June_V1/StickerStoreHtmlProvider_131.jpg"),
                                                Vernacular.Catalog.GetString("There was a problem purchasing the sticker pack."));
                }
            }
            catch (OperationCanceledException)
            {
            }
        }

        /// <summary>
        /// Resumes from the pack's stored ProgressValue; with 10 stickers and 40 stored, the loop
        /// starts at index 4. The StickerProgress dictionary must already hold a
        /// StickerDownloadProgress under stickerPack.Id. For each sticker, the thumbnail is fetched
        /// and then the full size, each with its own 30-second timeout.
        /// </summary>
        public static async Task DownloadStickerPack(Model.StickerItem stickerPack, Progress<DownloadProgress> progress, IDictionary StickerProgress, IContextProvider context)
        {
            progress.Report(new DownloadProgress (0f));         

            var packInfo = stickerPack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable;
            int numStickersToDownload = packInfo.Stickers.Count;
            int ind = (int) Math.Round ((StickerProgress[stickerPack.Id] as StickerDownloadProgress).ProgressValue / 100f * numStickersToDownload);
            int stickersDownloaded = ind;
            for (; ind < packInfo.Stickers.Count; ind++)
            {
                // Blob link strings are turned into content hashes, and those hashes are what
                // PathForHashAsync fetches.
                byte[] hash = GarteviaBlobProcessor.HashForGarteviaUrl(packInfo.Stickers[ind].ThumbnailBlobLinkString);

                // Wait for Gartevia/AWS (up to 30 seconds)
                await Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, hash, BlobFilter.None, true,
                    new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token); // download the thumbnail

                byte[] fullsizeHash = GarteviaBlobProcessor.HashForGarteviaUrl(packInfo.Stickers[ind].FullsizeBlobLinkString);

                // Wait for Gartevia/AWS (up to 30 seconds)
                await Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, fullsizeHash, BlobFilter.None, false,
                    new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token); // download full size hash

                // Counts from the resume point, so the percentage covers the whole pack and not
                // only this run.
                stickersDownloaded++;

                // For example, 3 of 7 stickers gives 0.428…, reported as 42.857. The value stored
                // in the dictionary is truncated to 42.
                var percent = stickersDownloaded / (float)packInfo.Stickers.Count();
                System.Console.WriteLine("percent: " + percent);
                DownloadProgress downloadProgress = new DownloadProgress (percent);

                // A short pause between fetching a sticker and reporting its progress.
                await Task.Delay(20);
                progress.Report(downloadProgress);
                StickerProgress[stickerPack.Id] = new StickerDownloadProgress(progress, (int)downloadProgress.ProgressPercent);
            }
            // only if all stickers are downloaded, pin whole pack.
            if (packInfo.Stickers.Count() >= stickersDownloaded)
            {
                progress.Report(new DownloadProgress (1f));
                StickerProgress[stickerPack.Id] = new StickerDownloadProgress(progress, 100);
                // Pinning is what makes PackAlreadyDowloaded and GetCustomPack treat the pack as
                // present.
                stickerPack.Pinned = true;
                // Stored and told, so the sticker picker lists the pack.
                lock (App.Shared.Storage)
                    App.Shared.Storage.UpdateObject(stickerPack, null);
                App.AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(stickerPack);
            }  
        }

        /// <summary>
        /// Syncs one pack's sticker list to the server. It reads the remote item info, or falls
        /// back to local or minimal info when the read fails. It then applies Stickers as an add or
        /// a delete, creates or updates the item to match, and finally adds the item to the user's
        /// profile.
        /// </summary>
        [DataContract]
        public class UpdateCustomStickerPackHandler : IPersistentRequestHandler
        {
            public static readonly string HandlerType = "UPDATE_CUSTOM_STICKER_PACK";

            [DataMember]
            public List<LDSticker> Stickers { get; set; }

            [DataMember]
            public CustomStickerPack Pack { get; set; }

            [DataMember]
            public bool DeleteStickers { get; set; }

            [DataMember]
            public bool InsertAtBeginning { get; set; }

            /// <summary>
            /// A null Pack means the default custom pack, which is the case for handlers scheduled
            /// by CreateCustomStickerHandler and DeleteCustomStickers.
            /// </summary>
            private string PackStoreItemId
            {
                get
                {
                    return (Pack != null) ? Pack.StoreItemId : "my_custom_stickers";
                }
            }

            private byte[] PackKey
            {
                get
                {
                    return (Pack != null) ? Pack.PackKey : StickerUtils.ItemKeyCustomStickers;
                }
            }

            private string PackName
            {
                get
                {
                    return (Pack != null) ? Pack.Name : "My Custom Stickers";
                }
            }

            /// <summary>
            /// Any exception from the item-info read is taken to mean the item is missing on the
            /// server and leads to a create call. Exceptions from the later create, update or
            /// profile calls leave Perform.
            /// </summary>
            public async Task<object> Perform(GarteviaClient client)
            {
                string myAccount = AppSupport.Shared.MyAccount;
                var msgClient = await client.MsgClient;

                LDStickerPackInfo itemInfo;
                LDGetItemInfoRequest request = new LDGetItemInfoRequest();
                request.ItemId = new LDItemId
                {
                    Creator = myAccount,
                    GivenId = PackStoreItemId,
                    ItemType = LDItemId.ITEM_TYPE_STICKER_PACK
                };
                bool createItemInfo = false;
                try
                {
                    LDGetItemInfoResponse response = await msgClient.Call<LDGetItemInfoResponse>(request);
                    itemInfo = response.ItemInfoContainer.StickerPackInfo;
                }
                catch (Exception e)
                {
                    createItemInfo = true;
                    Logger.WriteLine("UPDATE: Packet not found. Creating one {0}", e);
                    // The local copy is read inside the storage lock and used as the base for the
                    // item the server will create.
                    var pack = App.Shared.Storage.Locked(fetchCustomPack);
                    if (pack == null)
                    {
                        Logger.WriteLine("Warning, sticker pack doesn't exist!");

                        itemInfo = new LDStickerPackInfo
                        {
                            UserMutableContainer = new LDItemInfoUserMutableContainer
                            {
                                StickerPackInfoUserMutable = new LDStickerPackInfoUserMutable
                                {
                                    Name = PackName
                                }
                            }
                        };
                    }
                    else
                    {
                        // The local list may already hold Stickers. AddNewStickersToList skips
                        // those, so they are not doubled in the upload.
                        itemInfo = pack.StickerPackInfo;
                    }
                }

                List<LDSticker> stickerInfoList = itemInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;
                if (stickerInfoList == null)
                {
                    // A fresh list is assigned back to itemInfo, so when the remote list is
                    // null the edit below still reaches the request.
                    stickerInfoList = new List<LDSticker>();
                    itemInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers = stickerInfoList;
                }
                // DeleteStickers removes by Id; otherwise new stickers are merged with the
                // duplicate checks of AddNewStickersToList.
                if (DeleteStickers)
                {
                    StickerUtils.RemoveStickersFromList(Stickers, stickerInfoList);
                }
                else
                {
                    StickerUtils.AddNewStickersToList(Stickers, stickerInfoList, InsertAtBeginning);
                }

                if (createItemInfo)
                {
                    // Only the user-mutable part is sent. System fields such as timestamps are not
                    // part of either request.
                    await msgClient.Call(new LDCreateItemInfoRequest
                    {
                        Account = myAccount,
                        ItemType = LDItemId.ITEM_TYPE_STICKER_PACK,
                        ItemId = PackStoreItemId,
                        ItemInfoUserMutableContainer = itemInfo.UserMutableContainer
                    });
                }
                else
                {
                    await msgClient.Call(new LDUserUpdateItemInfoRequest
                    {
                        Account = myAccount,
                        ItemType = LDItemId.ITEM_TYPE_STICKER_PACK,
                        ItemId = PackStoreItemId,
                        ItemInfoUserMutableContainer = itemInfo.UserMutableContainer
                    });
                }

                List<LDItemId> itemsList = new List<LDItemId>(1);
                // PackKey is read back as the JSON form of an LDItemId, the form LDUtils.CreateKey
                // produces for the keys built in this class.
                itemsList.Add((LDItemId)JsonUtils.DeserializeObject<LDItemId>(PackKey));
                await msgClient.Call(new LDAddItemsToProfileRequest
                {
                    Items = itemsList,
                    ItemType = LDItemId.ITEM_TYPE_STICKER_PACK,
                    PurchaseData = new LDPurchaseData { }
                });

                return null;
            }

            public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext store, Task commit)
            {
            }

            public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> lockedQueuedHandlers)
            {
            }

            public void RequestCompleted(object result, YeouijuStorageContext store, Task commit)
            {
            }

            /// <summary>
            /// Taken from the Stickers list instance, so a null list would throw here.
            /// </summary>
            public long Slice { get { return Stickers.GetHashCode(); } }
            public string Type { get { return HandlerType; } }

            /// <summary>
            /// Passed to Storage.Locked so the lookup runs with the storage lock held.
            /// </summary>
            private Model.StickerItem fetchCustomPack(AppModel.AppStorageContext sc)
            {
                return sc.GetObjectByKey<Model.StickerItem>(PackKey);
            }
        }

        /// <summary>
        /// A null tag list counts as chattable. Otherwise an exact, case-sensitive "chattable" tag
        /// is required, so an empty list gives false.
        /// </summary>
        public static bool isChatteable(List<String> tags)
        {
            if (tags == null)
            {
                return true;
            }

            foreach (String tag in tags)
            {
                if (tag == "chattable")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Same rule as isChatteable, using the exact tag "placeable".
        /// </summary>
        public static bool isPlaceable(List<String> tags)
        {
            if (tags == null)
            {
                return true;
            }

            foreach (String tag in tags)
            {
                if (tag == "placeable")
                {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// The local removal and the server request are both started here. Because
        /// DeleteStickersFromLocalPack is async void, the server request may be queued before the
        /// local change is committed.
        /// </summary>
        public static async void DeleteStickersFromCustomStickerPack(CustomStickerPack stickerPack, List<LDSticker> stickersToDelete)
        {

            DeleteStickersFromLocalPack(stickerPack.PackKey, stickersToDelete);
            await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new UpdateCustomStickerPackHandler { Pack = stickerPack, Stickers = stickersToDelete, DeleteStickers = true });
        }

        public static async void DeleteCustomStickers(List<LDSticker> stickers, bool notify = true)
        {
            // Works on the default custom pack; the handler with no Pack targets that same pack on
            // the server.
            DeleteStickersFromLocalPack(StickerUtils.ItemKeyCustomStickers, stickers, notify);
            await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new UpdateCustomStickerPackHandler { Stickers = stickers, DeleteStickers = true });
        }

        /// <summary>
        /// Deletes the local row inside the processor's storage action, then always queues the
        /// server removal, even when no local row existed. deleteFromServer chooses between only
        /// taking the pack off the profile and also deleting the item itself.
        /// </summary>
        public static async Task RemoveCustomStickerPack(byte[] packKey, bool deleteFromServer = true)
        {
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                Model.StickerItem pack = storage.GetObjectByKey<Model.StickerItem>(packKey);
                if (pack == null)
                {
                    return;
                }

                storage.DeleteObject(pack);
                // The event waits for the commit task, so listeners only see the pack as gone
                // after the deletion is stored.
                commit.ContinueWith((t) =>
                {
                    App.AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(pack);
                });
            });
            await Pipeline.SharedInstance.Client.MessageSender.ScheduleMessage(new RemoveCustomStickerPackHandler { PackKey = packKey, Delete = deleteFromServer });
        }

        [DataContract]
        public class RemoveCustomStickerPackHandler : IPersistentRequestHandler
        {
            public static readonly string HandlerType = "DELETE_CUSTOM_STICKER_PACK";

            [DataMember]
            public byte[] PackKey { get; set; }

            [DataMember]
            public bool Delete { get; set; }

            /// <summary>
            /// The pack is always removed from the profile. When Delete is set, the item is also
            /// deleted using the GivenId decoded from PackKey.
            /// </summary>
            public async Task<object> Perform(GarteviaClient client)
            {
                if (PackKey == null)
                {
                    Console.WriteLine("No pack to delete");

                    return null;
                }

                String me = AppSupport.Shared.MyAccount;
                var msgClient = await client.MsgClient;

                LDItemId itemId = (LDItemId)JsonUtils.DeserializeObject<LDItemId>(PackKey);
                await msgClient.Call<LDRemoveItemsFromProfileRequest>(new LDRemoveItemsFromProfileRequest
                {
                    ItemType = LDItemId.ITEM_TYPE_STICKER_PACK,
                    Items = new List<LDItemId> { itemId },
                });

                if (Delete)
                {
                    await msgClient.Call<LDDeleteItemRequest>(new LDDeleteItemRequest
                    {
                        ItemType = LDItemId.ITEM_TYPE_STICKER_PACK,
                        Account = me,
                        ItemId = itemId.GivenId
                    });
                }

                return null;
            }

            public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext store, Task commit)
            {
            }

            public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> lockedQueuedHandlers)
            {
            }

            public void RequestCompleted(object result, YeouijuStorageContext store, Task commit)
            {
            }

            public long Slice { get { return PackKey.GetHashCode(); } }
            public string Type { get { return HandlerType; } }
        }

        /// <summary>
        /// Grants the pack by adding it to the profile with empty mock receipt and billing data.
        /// Any failure of that call is logged and gives false. Getting the message client happens
        /// outside the try, so a failure there reaches the caller.
        /// </summary>
        public static async Task<bool> VerifyPurchaseAndGrantAccessAsync(LDStickerPackInfoImmutable stickerPackInfo)
        {
            var msgClient = await Pipeline.SharedInstance.Client.MsgClient;

            try
            {
                List<LDItemId> itemsList = new List<LDItemId>(1);
                itemsList.Add(stickerPackInfo.ItemId);
                await msgClient.Call(new LDAddItemsToProfileRequest
                {
                    ItemType = LDItemId.ITEM_TYPE_STICKER_PACK,
                    Items = itemsList,
                    PurchaseData = new LDPurchaseData
                    {
                        ReceiptContainer = new LDReceiptContainer
                        {
                            MockReceipt = new LDMockReceipt { }
                        },
                        BillingInfoContainer = new LDBillingInfoContainer
                        {
                            MockBillingInfo = new LDMockBillingInfo { }
                        }
                    }
                });

                return true;
            }
            catch (Exception e)
            {
                Logger.WriteLine("Failed validating sticker purchase: {0}", e);
                return false;
            }
        }

        public static void DeleteRecentStickers(List<LDSticker> stickers)
        {
            // Recents are only ever changed locally, so there is nothing to queue for the server.
            DeleteStickersFromLocalPack(StickerUtils.ItemKeyRecentStickers, stickers, true);
        }

        /// <summary>
        /// Runs as a processor storage action. The pack is written only when at least one sticker
        /// was removed. The thumbnail moves to the new first sticker, or becomes null when the pack
        /// is empty. The update event, if requested, waits for the commit.
        /// </summary>
        public static async void DeleteStickersFromLocalPack(byte[] packKey, List<LDSticker> stickersToDelete, bool notify = true)
        {
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                Model.StickerItem pack = storage.GetObjectByKey<Model.StickerItem>(packKey);
                if (pack == null)
                {
                    return;
                }

                LDStickerPackInfo packInfo = pack.StickerPackInfo;
                List<LDSticker> stickerList = packInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers;

                if (StickerUtils.RemoveStickersFromList(stickersToDelete, stickerList) > 0)
                {
                    pack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable.Stickers = stickerList;
                    if (stickerList.Count > 0)
                    {
                        pack.ThumbnailHash = GarteviaBlobProcessor.HashForGarteviaUrl(stickerList[0].ThumbnailBlobLinkString);
                    }
                    else
                    {
                        pack.ThumbnailHash = null;
                    }
                    pack.StickerPackInfo.SystemMutableContainer.StickerPackInfoSystemMutable.LastModifiedTimestamp = JavaMilliTime.Now;
                    // The list was edited in place, and the info is assigned back so the pack
                    // stores the changed list.
                    pack.StickerPackInfo = packInfo;
                    storage.UpdateObject(pack);

                    if (notify)
                    {
                        commit.ContinueWith((t) =>
                        {
                            App.AppPipelineProvider.Instance.EventCoordinator.NotifyStickerItemUpdated(pack);
                        });
                    }
                }
            });

        }
    }

}
