using System;
using System.Linq;
using System.Threading.Tasks;
using Core.AppModel;
using Core.Messaging;
using Core.Nearby;
using Gartevia;

namespace Core
{
    /// <summary>
    /// The actions the view models call on the service directly (awaiting its answer), where the
    /// rest of ActionUtility queues them through the processor.
    /// </summary>
    public static partial class ActionUtility
    {
        /// <summary>
        /// The key of the playground feed (B64_playground, decoded).
        /// </summary>
        public static readonly byte[] PLAYGROUND_RAW = Convert.FromBase64String(B64_playground);

        /// <summary>
        /// The synchronized preference (set by the service through SynchronizedPreferenceProcessor)
        /// that lets this account manage the official nearby chats.
        /// </summary>
        const string OFFICIAL_NEARBY_PREFERENCE = "officialNearby";

        /// <summary>
        /// The link that adds this account as a contact of whoever opens it.
        /// </summary>
        public static async Task<string> GetAddMeLinkAsync()
        {
            var msg = await Pipeline.SharedInstance.Client.MsgClient;
            return await msg.Call<string>(new LDGetAddMeLinkRequest());
        }

        /// <summary>
        /// Logs this device out: with remoteLaunchUnregister the service forgets the device's push
        /// key first (an empty key removes it); then all user data is marked for deletion, which
        /// DatabaseHelpers carries out when the app next starts.
        /// </summary>
        public static async Task IntitiateLogout(bool remoteLaunchUnregister)
        {
            if (remoteLaunchUnregister)
            {
                var msg = await Pipeline.SharedInstance.Client.MsgClient;
                await msg.Call(new LDRegisterPushNotificationKeyRequest { PushKey = null });
            }
            AppPreferences.Load().Edit().Set("setUpUsTheBomb", true).Save();
        }

        /// <summary>
        /// Whether the service lets this account broadcast and change the official nearby chats.
        /// </summary>
        public static bool HasPermissionOfficialNearby()
        {
            var synchronized = AppPreferences.Load("SynchronizedPreferences");
            return String.Equals(synchronized.Get<string>(OFFICIAL_NEARBY_PREFERENCE, null), "true", StringComparison.OrdinalIgnoreCase);
        }

        /// <summary>
        /// Whether the feed is an official nearby chat: broadcast nearby with no expiry (a chat a
        /// user broadcasts always has one).
        /// </summary>
        public static bool IsOfficialNearbyFeed(string feedIdentifier)
        {
            return LocationMonitor.SharedInstance.NearbyItems.Any(item =>
                item.Feed != null && item.Feed.Encoded == feedIdentifier &&
                item.Broadcasted == true && item.Expiration == null);
        }

        /// <summary>
        /// Names the feed, here and on the service, and ends when the service has taken it; a
        /// refusal is thrown to the caller.
        /// </summary>
        public static async Task SetFeedNameNoBackgrounding(long feedId, string name)
        {
            var feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Model.Feed>(feedId));
            var msg = await Pipeline.SharedInstance.Client.MsgClient;
            await msg.Call(new LDSetFeedNameRequest { Feed = feed.DecodedFeed, Name = name });
            App.Shared.Storage.Locked(sc =>
            {
                var stored = sc.GetObjectById<Model.Feed>(feedId);
                stored.SpecifiedName = name;
                stored.Name = name;
                sc.UpdateObject(stored);
            });
        }

        /// <summary>
        /// Gives the feed the picture of the stored blob: the blob is uploaded to the feed, then
        /// the service sets it; ends when the service has taken it.
        /// </summary>
        public static async Task SetFeedPictureNoBackgrounding(long feedId, byte[] pictureHash)
        {
            var feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Model.Feed>(feedId));
            var upload = await Pipeline.SharedInstance.Client.BlobProcessor.EnsureBlobInFeed(
                pictureHash, "image/jpeg", feed.Identifier, null, GarteviaBlobProcessor.THUMBNAIL_CATEGORY, false);
            var msg = await Pipeline.SharedInstance.Client.MsgClient;
            await msg.Call(new LDSetFeedThumbnailRequest
            {
                Feed = feed.DecodedFeed,
                BlobLinkString = upload.BlobLinkString,
                DecryptedHash = upload.DecryptedHash,
            });
            App.Shared.Storage.Locked(sc =>
            {
                var stored = sc.GetObjectById<Model.Feed>(feedId);
                stored.SpecifiedThumbnail = pictureHash;
                stored.ThumbnailHash = pictureHash;
                sc.UpdateObject(stored);
            });
        }
    }
}
