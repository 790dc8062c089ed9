/*
 * Turns a library image record into a sticker sendable that points at blobs the server already
 * holds. The uuid, name and full size are copied onto the sticker object. Each image part that has
 * a hash is attached by that hash and also stored on the object.
 */
using Core.Model;
using Core.Protocol;

namespace Core
{
    public partial class Sendable<TObject>
    {
        /// <summary>
        /// A sticker of the older sticker library (ActionUtility.SaveSticker): its hosted
        /// thumbnail and full-size blobs are referenced by their hashes, so nothing is uploaded
        /// from local bytes here.
        /// </summary>
        public static Sendable<IStickerObj> Create(YJLibraryImage libraryImage)
        {
            var sendable = Sendable<IStickerObj>.Create();

            sendable.Obj.Uuid = libraryImage.Uuid;
            sendable.Obj.CustomName = libraryImage.Name;
            // A missing width or height becomes 0.
            sendable.Obj.FullSizeWidth = libraryImage.FullSizeWidth ?? 0;
            sendable.Obj.FullSizeHeight = libraryImage.FullSizeHeight ?? 0;

            // A part with no record or no hash is skipped, which leaves that hash field on the
            // sticker unset.
            if (libraryImage.Thumbnail != null && libraryImage.Thumbnail.Hash != null)
            {
                sendable.AttachExistingBlob(
                    libraryImage.Thumbnail.Hash,
                    t => t.ThumbnailHash,
                    "image/png",
                    "sticker",
                    category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
                );
                // The hash is also written on the object directly, besides being named to the
                // attach through the selector.
                sendable.Obj.ThumbnailHash = libraryImage.Thumbnail.Hash;
            }
            if (libraryImage.FullSize != null && libraryImage.FullSize.Hash != null)
            {
                sendable.AttachExistingBlob(
                    libraryImage.FullSize.Hash,
                    t => t.FullSizeHash,
                    "image/png",
                    category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
                );
                sendable.Obj.FullSizeHash = libraryImage.FullSize.Hash;
            }

            return sendable;
        }
    }
}
