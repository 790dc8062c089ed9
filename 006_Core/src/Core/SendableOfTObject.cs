/*
 * Builds outgoing message objects of many kinds (pictures, canvases, GIFs, stickers, sticker
 * packs, locations, scores, voice clips, audio, video, files, app cards) and sends them to a feed
 * or directly to identities. Each factory fills one backing DbObj, seen through the TObject
 * interface, and records blobs either as streams to save or as hashes already stored, each tied to
 * the obj property it fills. A send first runs any deferred pre-send work, then saves and queues
 * each blob while writing its hash into the obj, then serializes the obj to UTF-8 JSON as the
 * message body under a typed id, and finally awards a badge by type. The processor-thread send
 * skips the pre-send, blob and badge steps and only builds and hands off the message.
 */
using Core.Messaging;
using Core.Model;
using Gartevia;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;
using Xamarin.Media;

namespace Core
{
    public partial class Sendable<TObject> : ISendable
        where TObject : IObj
    {
        public Sendable()
        {
        }

        /// <summary>
        /// Backing record shared by every view of this sendable: Obj, the blob hash properties set
        /// during upload and the JSON body all read or write this one instance.
        /// </summary>
        private readonly DbObj _RealObj = new DbObj();

        public TObject Obj
        {
            get
            {
                // Casting through object lets the DbObj be viewed as any TObject; the cast throws
                // InvalidCastException at runtime if DbObj does not implement that interface.
                return (TObject)(object)_RealObj;
            }
        }

        /// <summary>
        /// Write-only; the value lands in the obj's AppIdentifier and so travels in the serialized
        /// body.
        /// </summary>
        public string SourceAppId
        {
            set
            {
                _RealObj.AppIdentifier = value;
            }
        }

        /// <summary>
        /// When set, used as the message id in place of a fresh random 32-byte id, so repeated
        /// sends share one id; when null, each send gets a new id.
        /// </summary>
        public byte[] ExplicitId
        {
            get;
            set;
        }

        /// <summary>
        /// Makes two resized copies of the image: a 540 thumbnail that always goes to the thumbnail
        /// category with push type "canvas", and a 1920 full-size copy that uses the thumbnail
        /// category only when forceAuxiliaryBlobFolder is set. Dimensions, location and mime type
        /// come from the full-size result, and a missing mime type falls back to "image/jpeg". The
        /// blobs are only saved when the sendable is sent.
        /// </summary>
        public static Sendable<ICanvasObj> CreateCanvas(Uri mediaUri, bool forceAuxiliaryBlobFolder = false)
        {
            var canvas = Sendable<ICanvasObj>.Create();

            // 540
            var thumbImage = PlatformUtils.ResizeImage(mediaUri, 540, false, false);
            canvas.AttachBlob(
                thumbImage.Image,
                t => t.ThumbnailHash,
                thumbImage.MimeType ?? "image/jpeg",
                "canvas",
                category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );

            // 1920
            var fullSize = PlatformUtils.ResizeImage(mediaUri, 1920, false, false);
            // Kept in a variable so the blob and the obj's MimeType get the same fallback value
            // and cannot disagree.
            var fullSizeMimeType = fullSize.MimeType ?? "image/jpeg";
            canvas.AttachBlob(
                fullSize.Image,
                t => t.FullSizeHash,
                fullSizeMimeType,
                null,
                category: forceAuxiliaryBlobFolder ? GarteviaBlobProcessor.THUMBNAIL_CATEGORY : null
            );

            // Metadata
            canvas.Obj.FullSizeHeight = fullSize.Height;
            canvas.Obj.FullSizeWidth = fullSize.Width;
            // Copies the optional coordinates, keeping null when the image has none rather than
            // writing zero.
            canvas.Obj.NullableLatitude = fullSize.Latitude.HasValue ? (double?)fullSize.Latitude.Value : null;
            canvas.Obj.NullableLongitude = fullSize.Longitude.HasValue ? (double?)fullSize.Longitude.Value : null;
            canvas.Obj.MimeType = fullSizeMimeType;

            return canvas;
        }

        /// <summary>
        /// Same two-size flow as CreateCanvas, but for a picture obj and with push type "picture"
        /// on the thumbnail.
        /// </summary>
        public static Sendable<IPictureObj> Create(Uri mediaUri, bool forceAuxiliaryBlobFolder = false)
        {
            var pic = Sendable<IPictureObj>.Create();

            var thumbImage = PlatformUtils.ResizeImage(mediaUri, 540, false, false);
            pic.AttachBlob(
                thumbImage.Image,
                t => t.ThumbnailHash,
                thumbImage.MimeType ?? "image/jpeg",
                "picture",
                category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );

            var fullSize = PlatformUtils.ResizeImage(mediaUri, 1920, false, false);
            var fullSizeMimeType = fullSize.MimeType ?? "image/jpeg";
            pic.AttachBlob(
                fullSize.Image,
                t => t.FullSizeHash,
                fullSizeMimeType,
                null,
                category: forceAuxiliaryBlobFolder ? GarteviaBlobProcessor.THUMBNAIL_CATEGORY : null
            );
            pic.Obj.FullSizeHeight = fullSize.Height;
            pic.Obj.FullSizeWidth = fullSize.Width;
            pic.Obj.NullableLatitude = fullSize.Latitude.HasValue ? (double?)fullSize.Latitude.Value : null;
            pic.Obj.NullableLongitude = fullSize.Longitude.HasValue ? (double?)fullSize.Longitude.Value : null;
            pic.Obj.MimeType = fullSizeMimeType;

            return pic;
        }

        public static Sendable<IPictureObj> Create(MediaFile mediaFile)
        {
            var uri = new Uri(string.Format("file://{0}", mediaFile.Path));
            // Calls the URI overload through Sendable<TObject>; that static method yields a
            // picture sendable whatever TObject is, with forceAuxiliaryBlobFolder left false.
            return Sendable<TObject>.Create(uri);
        }

        public static Sendable<IPictureObj> Create(byte[] image, bool forceAuxiliaryBlobFolder = false)
        {
            // The bytes go to a temporary .jpg file because the picture factory only takes a URI.
            var tempFile = PlatformUtils.TempFilePath("jpg");
            using (var fs = new FileStream(tempFile, FileMode.Create, FileAccess.Write))
                fs.Write(image, 0, image.Length);

            var uri = new Uri(string.Format("file://{0}", tempFile));
            var sendable = Sendable<TObject>.Create(uri, forceAuxiliaryBlobFolder);
            // The temporary file is removed as soon as the picture sendable is built, before any
            // send takes place.
            File.Delete(tempFile);
            return sendable;
        }

        /// <summary>
        /// Re-sends an existing picture by referring to its stored blob hashes instead of
        /// re-encoding it.
        /// </summary>
        public static Sendable<IPictureObj> Create(IPictureObj picture)
        {
            var pic = Sendable<IPictureObj>.Create();

            // Reads the stored sources of the thumbnail blob under the storage lock and takes the
            // first non-null mime type; if none has one, null is passed on, which replaces the
            // attach method's octet-stream default.
            var thumbMimeType = (from t in App.Shared.Storage.Locked(sc => sc.Blob.GetBlobSources(picture.ThumbnailHash))
                                 where t.MimeType != null
                                 select t.MimeType).FirstOrDefault();

            // The full-size blob reuses the thumbnail's mime type, since only the thumbnail's
            // sources are looked up.
            pic.AttachExistingBlob(
                picture.FullSizeHash,
                t => t.FullSizeHash,
                thumbMimeType
            );

            pic.AttachExistingBlob(
                picture.ThumbnailHash,
                t => t.ThumbnailHash,
                thumbMimeType,
                category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );

            pic.Obj.FullSizeWidth = picture.FullSizeWidth;
            pic.Obj.FullSizeHeight = picture.FullSizeHeight;
            pic.Obj.NullableLatitude = picture.NullableLatitude;
            pic.Obj.NullableLongitude = picture.NullableLongitude;
            pic.Obj.MimeType = picture.MimeType;

            return pic;
        }

        /// <summary>
        /// Re-sends an existing GIF; the GIF blob is always attached, the thumbnail only when the
        /// source has one.
        /// </summary>
        public static Sendable<IAnimatedGifObj> Create(IAnimatedGifObj gif)
        {
            var sendable = Sendable<IAnimatedGifObj>.Create();

            sendable.AttachExistingBlob(
                gif.GifHash,
                t => t.GifHash,
                "image/gif"
            );
            if (gif.ThumbnailHash != null)
            {
                sendable.AttachExistingBlob(
                    gif.ThumbnailHash,
                    t => t.ThumbnailHash,
                    "image/gif",
                    "animated_gif",
                    GarteviaBlobProcessor.THUMBNAIL_CATEGORY
                );
            }

            sendable.Obj.Width = gif.Width;
            sendable.Obj.Height = gif.Height;
            sendable.Obj.Emote = gif.Emote;

            return sendable;
        }

        public static Sendable<IAnimatedGifObj> CreateAnimatedGif(byte[] data, bool forceAuxiliaryBlobFolder = false)
        {
            // The memory stream is not marked as owned, so it is not disposed after saving.
            return Sendable<TObject>.CreateAnimatedGif(new MemoryStream(data), forceAuxiliaryBlobFolder);
        }
        /// <summary>
        /// Unlike the other factories, all blob work here is deferred: the stream is not read until
        /// the send's pre-flight step runs the stored action on a background task.
        /// </summary>
        public static Sendable<IAnimatedGifObj> CreateAnimatedGif(Stream s, bool forceAuxiliaryBlobFolder = false, bool owned = false)
        {
            var sendable = Sendable<IAnimatedGifObj>.Create();

            sendable._PreSendAction = delegate(Sendable<IAnimatedGifObj> obj)
            {
                // Saving happens when the send starts, so the caller must keep the stream open
                // until then; with owned set it is disposed right after this save.
                var hash = Pipeline.SharedInstance.Client.BlobProcessor.SaveAndHashBlob(s, false);
                // An owned stream is the sendable's to close once it is saved.
                if (owned)
                    s.Dispose();
                // Tracks whether the GIF itself must carry the "animated_gif" push type because no
                // separate thumbnail was made.
                bool forceAsImageBlob = true;

                // Also save a copy with a gartevia thumbnail.
                var path = GarteviaBlobProcessor.LocalPathForBlob(hash, BlobFilter.None);
                var fileInfo = new FileInfo(path);
                // Only saved GIFs over 20 KiB (20480 bytes) get a separate 540 PNG thumbnail: a 15
                // KB GIF is pushed as itself with type "animated_gif", while for a 50 KB GIF the
                // thumbnail carries that push type and the GIF carries none.
                if (fileInfo.Length > (20 * 1024))
                {
                    var uri = new Uri(path);
                    var thumbImage = PlatformUtils.ResizeImage(uri, 540, false, false);
                    // Attachments added here still upload in the same send, because pre-flight
                    // finishes before blobs are uploaded.
                    obj.AttachBlob(
                        thumbImage.Image,
                        t => t.ThumbnailHash,
                        "image/png",
                        "animated_gif",
                        GarteviaBlobProcessor.THUMBNAIL_CATEGORY
                    );
                    forceAsImageBlob = false;
                }

                // The GIF is already saved, so it is attached by hash; its category is the
                // thumbnail category only when forceAuxiliaryBlobFolder is set.
                obj.AttachExistingBlob(
                    hash,
                    t => t.GifHash,
                    "image/gif",
                    forceAsImageBlob ? "animated_gif" : null,
                    forceAuxiliaryBlobFolder ? GarteviaBlobProcessor.THUMBNAIL_CATEGORY : null
                );

                // Width and height are read back from the saved blob by hash, so they are filled
                // in only during pre-flight.
                var info = PlatformUtils.GetImageReferenceByHash(hash);
                obj.Obj.Width = info.Width;
                obj.Obj.Height = info.Height;
            };

            return sendable;
        }

        /// <summary>
        /// Re-sends an existing sticker by hash, with the same thumbnail mime type lookup as the
        /// picture copy.
        /// </summary>
        public static Sendable<IStickerObj> Create(IStickerObj sticker)
        {
            var pic = Sendable<IStickerObj>.Create();

            var thumbMimeType = (from t in App.Shared.Storage.Locked(sc => sc.Blob.GetBlobSources(sticker.ThumbnailHash))
                                 where t.MimeType != null
                                 select t.MimeType).FirstOrDefault();

            pic.AttachExistingBlob(
                sticker.FullSizeHash,
                t => t.FullSizeHash,
                thumbMimeType
            );

            pic.AttachExistingBlob(
                sticker.ThumbnailHash,
                t => t.ThumbnailHash,
                thumbMimeType,
                category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );

            pic.Obj.FullSizeWidth = sticker.FullSizeWidth;
            pic.Obj.FullSizeHeight = sticker.FullSizeHeight;
            // FullSizeHash is written directly here and written again from the attached hash
            // during upload.
            pic.Obj.FullSizeHash = sticker.FullSizeHash;
            pic.Obj.CustomName = sticker.CustomName;
            pic.Obj.Uuid = sticker.Uuid;

            return pic;
        }

        /// <summary>
        /// Builds a sticker from a library entry: id, size and name are copied, and both blobs are
        /// attached by hashes derived from their link strings.
        /// </summary>
        public static Sendable<IStickerObj> Create(LDSticker libraryImage)
        {
            var sendable = Sendable<IStickerObj>.Create();

            sendable.Obj.Uuid = libraryImage.Id;
            sendable.Obj.FullSizeHeight = libraryImage.Height;
            sendable.Obj.FullSizeWidth = libraryImage.Width;
            sendable.Obj.CustomName = libraryImage.Name;

            // Library stickers are referenced by hash of their Gartevia URL, so nothing is uploaded
            // from local bytes here.
            var preHashedThumbnail = GarteviaBlobProcessor.HashForGarteviaUrl(libraryImage.ThumbnailBlobLinkString);
            var preHashedBlob = GarteviaBlobProcessor.HashForGarteviaUrl(libraryImage.FullsizeBlobLinkString);

            sendable.AttachExistingBlob(
                preHashedThumbnail,
                t => t.ThumbnailHash,
                "image/png",
                "sticker",
                category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );
            sendable.AttachExistingBlob(
                preHashedBlob,
                t => t.FullSizeHash,
                "image/png",
                category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );
            // Setting the hashes now puts them in the obj even on the processor-thread path, which
            // skips upload; upload writes the same values again.
            sendable.Obj.FullSizeHash = preHashedBlob;
            sendable.Obj.ThumbnailHash = preHashedThumbnail;

            return sendable;
        }

        /// <summary>
        /// Makes a custom sticker from raw image bytes; both copies are stored as PNG in the
        /// thumbnail category without resizing, and only the thumbnail carries push type "sticker".
        /// </summary>
        public static Sendable<IStickerObj> CreateSticker(byte[] sticker)
        {
            var pic = Sendable<IStickerObj>.Create();

            // Two references are taken from the same bytes so that each attachment gets the Image
            // of its own call rather than sharing one.
            var info1 = PlatformUtils.GetImageReference(sticker);
            var info2 = PlatformUtils.GetImageReference(sticker);

            // Thumbnail.
            pic.AttachBlob(
                info2.Image,
                t => t.ThumbnailHash,
                "image/png",
                "sticker",
                category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );

            // Fullsize.
            pic.AttachBlob(
                info1.Image,
                t => t.FullSizeHash,
                "image/png",
                category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );

            pic.Obj.FullSizeHeight = info1.Height;
            pic.Obj.FullSizeWidth = info1.Width;
            // Custom stickers get a fixed name and the fixed Uuid "CUSTOM" rather than a library
            // id.
            pic.Obj.Name = "Custom Sticker";
            pic.Obj.Uuid = "CUSTOM";

            return pic;
        }

        /// <summary>
        /// Turns a sticker pack item into a custom-pack obj: the pack info is stored as JSON and
        /// the display thumbnail comes from the pack's first sticker.
        /// </summary>
        public static Sendable<ICustomPackObj> Create(StickerItem pack)
        {
            var pic = new Sendable<ICustomPackObj>();

            pic.Obj.Id = pack.Id;
            var userInfo = pack.StickerPackInfo.UserMutableContainer.StickerPackInfoUserMutable;
            pic.Obj.DisplayTitle = userInfo.Name;
            // Needs at least one sticker; prefers the first sticker's decrypted thumbnail hash and
            // falls back to the hash of its thumbnail link when that is null.
            var displayThumbnail = userInfo.Stickers[0].ThumbnailDecryptedHash ?? GarteviaBlobProcessor.HashForGarteviaUrl(userInfo.Stickers[0].ThumbnailBlobLinkString);
            pic.Obj.EncodedJson = JsonUtils.SerializeObject(pack.StickerPackInfo);

            pic.AttachExistingBlob(displayThumbnail, t => t.DisplayThumbnailHash, "image/png", "custom_pack", GarteviaBlobProcessor.THUMBNAIL_CATEGORY);
            pic.Obj.DisplayThumbnailHash = displayThumbnail;

            return pic;
        }

        /// <summary>
        /// Copies an existing custom pack field by field and re-attaches its display thumbnail by
        /// hash.
        /// </summary>
        public static Sendable<ICustomPackObj> Create(ICustomPackObj pack)
        {
            var pic = Sendable<ICustomPackObj>.Create();

            pic.Obj.Id = pack.Id;
            pic.Obj.DisplayTitle = pack.DisplayTitle;
            pic.Obj.DisplayThumbnailHash = pack.DisplayThumbnailHash;
            pic.Obj.EncodedJson = pack.EncodedJson;

            pic.AttachExistingBlob(pack.DisplayThumbnailHash, t => t.DisplayThumbnailHash, "image/png", "custom_pack", GarteviaBlobProcessor.THUMBNAIL_CATEGORY);

            return pic;
        }

        /// <summary>
        /// Copies a location's names and coordinates and attaches its thumbnail by hash with push
        /// type "location".
        /// </summary>
        public static Sendable<ILocationObj> Create(ILocationObj location)
        {
            var pic = Sendable<ILocationObj>.Create();

            pic.Obj.CustomName = location.CustomName;
            pic.Obj.PlaceName = location.PlaceName;
            pic.Obj.Latitude = location.Latitude;
            pic.Obj.Longitude = location.Longitude;

            pic.AttachExistingBlob(
                location.ThumbnailHash,
                t => t.ThumbnailHash,
                "image/png",
                "location",
                GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );

            return pic;
        }

        /// <summary>
        /// Copies a high score and attaches its thumbnail by hash with push type "highScore".
        /// </summary>
        public static Sendable<IHighScoreObj> Create(IHighScoreObj highScore)
        {
            var pic = Sendable<IHighScoreObj>.Create();

            pic.Obj.AppName = highScore.AppName;
            pic.Obj.Score = highScore.Score;
            pic.Obj.EncodedGameId = highScore.EncodedGameId;

            pic.AttachExistingBlob(
                highScore.ThumbnailHash,
                t => t.ThumbnailHash,
                "image/png",
                "highScore",
                GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );

            return pic;
        }

        public static Sendable<IILBCObj> Create(byte[] ilbcCaf, int durationMs)
        {
            return Sendable<IILBCObj>.Create(new MemoryStream(ilbcCaf), durationMs);
        }

        /// <summary>
        /// The stream is saved and hashed only during send, so it must stay readable until then.
        /// </summary>
        public static Sendable<IILBCObj> Create(Stream stream, int durationMs)
        {
            var ilbc = Sendable<IILBCObj>.Create();

            ilbc.AttachBlob(
                stream,
                t => t.AudioHash ,
                "audio/x-caf",
                "ilbc"
            );


            // Integer division truncates to whole seconds: 2500 ms becomes 2, and anything under
            // 1000 ms becomes 0.
            ilbc.Obj.Duration = durationMs / 1000;
            return ilbc;
        }

        /// <summary>
        /// Re-sends an existing voice clip by hash; the duration is copied unchanged, with no unit
        /// conversion.
        /// </summary>
        public static Sendable<IILBCObj> Create(IILBCObj ilbcCaf)
        {
            var ilbc = Sendable<IILBCObj>.Create();

            ilbc.AttachExistingBlob(
                ilbcCaf.AudioHash,
                t => t.AudioHash,
                "audio/x-caf",
                "ilbc"
            );


            ilbc.Obj.Duration = ilbcCaf.Duration;
            return ilbc;
        }

        /// <summary>
        /// Re-sends existing audio by hash, keeping the source's own mime type and duration.
        /// </summary>
        public static Sendable<IAudioObj> Create(IAudioObj audio)
        {
            var ilbc = Sendable<IAudioObj>.Create();

            ilbc.AttachExistingBlob(
                audio.AudioHash,
                t => t.AudioHash,
                audio.MimeType,
                "audio"
            );

            ilbc.Obj.Duration = audio.Duration;

            return ilbc;
        }

        /// <summary>
        /// Re-sends an existing video: the thumbnail goes to the thumbnail category as JPEG, and
        /// the file blob carries push type "video" in the default category.
        /// </summary>
        public static Sendable<IVideoObj> Create(IVideoObj video)
        {
            var obj = Sendable<IVideoObj>.Create();

            obj.AttachExistingBlob(
                video.ThumbnailHash,
                t => t.ThumbnailHash,
                "image/jpeg",
                category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
            );

            obj.AttachExistingBlob(
                video.FileHash,
                t => t.FileHash,
                video.MimeType,
                "video",
                null
            );

            obj.Obj.ThumbnailHeight = video.ThumbnailHeight;
            obj.Obj.ThumbnailWidth = video.ThumbnailWidth;
            obj.Obj.MimeType = video.MimeType;

            return obj;
        }

        /// <summary>
        /// Re-sends an existing file by hash with its own name and mime type.
        /// </summary>
        public static Sendable<IFileObj> Create(IFileObj file)
        {
            var obj = new Sendable<IFileObj>();

            obj.AttachExistingBlob(
                file.FileHash,
                t => t.FileHash,
                file.MimeType,
                "file",
                null
            );

            obj.Obj.Filename = file.Filename;
            obj.Obj.MimeType = file.MimeType;

            return obj;
        }

        /// <summary>
        /// Wraps a new file stream, which is saved and hashed only when sent, so it must stay open
        /// until then.
        /// </summary>
        public static Sendable<IFileObj> CreateFile(string fileName, Stream fileStream, string mimeType)
        {
            var obj = new Sendable<IFileObj>();

            obj.AttachBlob(
                fileStream,
                t => t.FileHash,
                mimeType,
                "file",
                null
            );

            obj.Obj.Filename = fileName;
            obj.Obj.MimeType = mimeType;

            return obj;
        }

        /// <summary>
        /// Copies an app card; thumbnail hash and size are copied only when a display thumbnail
        /// exists.
        /// </summary>
        public static Sendable<IAppObj> Create(IAppObj app)
        {
            var sendable = Sendable<IAppObj>.Create();

            if (app.DisplayThumbnailHash != null)
            {
                sendable.AttachExistingBlob(
                    app.DisplayThumbnailHash,
                    t => t.DisplayThumbnailHash,
                    "image/jpeg",
                    category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY
                );

                sendable.Obj.ThumbnailHeight = app.ThumbnailHeight;
                sendable.Obj.ThumbnailWidth = app.ThumbnailWidth;
            }

            // Marking the obj type "rdl" makes ObjType report "rdl" instead of "app" for this
            // sendable.
            if (app is IRDLObj)
            {
                sendable.Obj.Type = "rdl";
            }

            sendable.Obj.AppName = app.AppName;
            sendable.Obj.Callback = app.Callback;
            sendable.Obj.DisplayCaption = app.DisplayCaption;
            sendable.Obj.DisplayText = app.DisplayText;
            sendable.Obj.DisplayTitle = app.DisplayTitle;
            sendable.Obj.DisplayHtmlSmall = app.DisplayHtmlSmall;
            sendable.Obj.Json = app.Json;
            sendable.Obj.Noun = app.Noun;
            sendable.Obj.WebCallback = app.WebCallback;

            return sendable;
        }

        /// <summary>
        /// Returns a sendable with an empty backing obj and no blobs or pre-send action.
        /// </summary>
        public static Sendable<TObject> Create()
        {
            return new Sendable<TObject>();
        }

        /// <summary>
        /// Records an already stored blob to be written into the selected property and queued at
        /// send time. The selector must be a plain property access such as t =&gt; t.ThumbnailHash:
        /// any other body throws InvalidOperationException, and a field access fails the
        /// PropertyInfo cast. An explicit null mimeType replaces the octet-stream default.
        /// </summary>
        public void AttachExistingBlob<TValue>(byte[] hash, Expression<Func<TObject, TValue>> selector, string mimeType = "application/octet-stream", string pushType = null, string category = null)
        {
            Expression body = selector;
            if (body is LambdaExpression)
                body = ((LambdaExpression)body).Body;
            if (body.NodeType != ExpressionType.MemberAccess)
                throw new InvalidOperationException();

            var member = ((MemberExpression)body).Member;
            var property = (System.Reflection.PropertyInfo)member;

            // Entries are kept in call order and never merged; attaching the same property twice
            // queues both blobs and the later hash ends up in the property.
            _ExistingBlobs.Add(new KeyValuePair<System.Reflection.PropertyInfo, ExistingBlobParts>(property, new ExistingBlobParts
            {
                Hash = hash,
                MimeType = mimeType,
                PushType = pushType,
                Category = category,
            }));
        }

        /// <summary>
        /// Records a stream to be saved and hashed at send time, with the resulting hash going into
        /// the selected property; selector rules match AttachExistingBlob.
        /// </summary>
        public void AttachBlob<TValue>(Stream stream, Expression<Func<TObject, TValue>> selector, string mimeType = "application/octet-stream", string pushType = null, string category = null)
        {
            Expression body = selector;
            if (body is LambdaExpression)
                body = ((LambdaExpression)body).Body;
            if (body.NodeType != ExpressionType.MemberAccess)
                throw new InvalidOperationException();

            var member = ((MemberExpression)body).Member;
            var property = (System.Reflection.PropertyInfo)member;

            _AttachedBlobs.Add(new KeyValuePair<System.Reflection.PropertyInfo, BlobParts>(property, new BlobParts
            {
                Stream = stream,
                MimeType = mimeType,
                PushType = pushType,
                Category = category,
            }));
        }

        /// <summary>
        /// Streams waiting to be saved, each paired with the obj property that receives its hash;
        /// handled before the existing-hash list during upload.
        /// </summary>
        private readonly List<KeyValuePair<System.Reflection.PropertyInfo, BlobParts>> _AttachedBlobs = new List<KeyValuePair<System.Reflection.PropertyInfo, BlobParts>>();
        /// <summary>
        /// Hashes already stored, each paired with the property they fill; handled after the
        /// streams.
        /// </summary>
        private readonly List<KeyValuePair<System.Reflection.PropertyInfo, ExistingBlobParts>> _ExistingBlobs = new List<KeyValuePair<System.Reflection.PropertyInfo, ExistingBlobParts>>();
        /// <summary>
        /// Optional work run on a background task at the start of a send, before upload; only the
        /// animated GIF stream factory sets it.
        /// </summary>
        private Action<Sendable<TObject>> _PreSendAction;

        /// <summary>
        /// Shape of the per-blob callback each send path supplies to queue a blob for its kind of
        /// destination.
        /// </summary>
        private delegate void UploadBlob(byte[] hash, string mimeType, string pushType, string category);

        /// <summary>
        /// Sends the obj as a direct message. Order matters: pre-flight may add attachments and
        /// dimensions, upload writes blob hashes into the obj, and only then is the body
        /// serialized, so the message carries every hash.
        /// </summary>
        public async Task SendDirectAsync(RawIdentity sender, IEnumerable<RawIdentity> recipients, string feedKind = null)
        {
            await preFlight();

            var ldSender = LDIdentity.Create(sender);
            // The recipient list is materialized once so the blob queue and the message request
            // use the same identities.
            var ldRecipients = recipients.Select(LDIdentity.Create).ToList();

            await UploadBlobs(async delegate(byte[] hash, string mimeType, string pushType, string category)
            {
                var service = Pipeline.SharedInstance.Client.BlobProcessor;
                await service.EnsureBlobQueuedForDirect(hash, mimeType, ldSender, ldRecipients, feedKind, pushType, category, false);
            });

            var messageSender = Pipeline.SharedInstance.Client.MessageSender;
            await messageSender.ScheduleMessage(
                new DirectMessageOverwriteHandler
                {
                    Request = new LDSendDirectMessageRequest
                    {
                        Sender = ldSender,
                        Recipients = ldRecipients,
                        Id = GetObjTypedId(),
                        Body = GetObjBody(App.Shared.Storage),
                        FeedKind = feedKind,
                    }
                },
                false
            );

            // Badges are only considered once scheduling has returned without an exception.
            postFlight();
        }

        /// <summary>
        /// Sends the obj into a stored feed with the same pre-flight, upload, body and badge order
        /// as the direct path.
        /// </summary>
        public async Task SendToFeedAsync(long feedId)
        {
            var feed = App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
            // The lookup comes before pre-flight, so a missing feed throws ArgumentException
            // without touching blobs or streams.
            if (feed == null)
                throw new ArgumentException(string.Format("feed not found (id={0}", feedId));

            await preFlight();

            await UploadBlobs(async delegate(byte[] hash, string mimeType, string pushType, string category)
            {
                var service = Pipeline.SharedInstance.Client.BlobProcessor;
                await service.EnsureBlobQueuedInFeed(hash, mimeType, feed.Identifier, pushType, category, false);
            });

            // Id and Body are built here, after upload, so the serialized obj includes the blob
            // hashes.
            var request = new LDOverwriteMessageRequest
            {
                Feed = LDFeed.Decode(feed.Identifier),
                Id = GetObjTypedId(),
                Body = GetObjBody(App.Shared.Storage),
            };

            var sender = Pipeline.SharedInstance.Client.MessageSender;
            await sender.SendMessage(request);

            postFlight();
        }

        /// <summary>
        /// Wire type of this obj as TypeOfObj gives it, except that an app obj whose Type is "rdl"
        /// is reported as "rdl".
        /// </summary>
        private string ObjType
        {
            get
            {
                var objType = TypeOfObj(typeof(TObject), _RealObj);

                // Disambiguation.
                if ((objType == "app") && (_RealObj.Type == "rdl"))
                    objType = "rdl";
                return objType;
            }
        }

        /// <summary>
        /// Stamps the default identity's profile version and the current time onto the obj, then
        /// serializes it to UTF-8 JSON; each call refreshes the timestamp.
        /// </summary>
        private byte[] GetObjBody(AppModel.AppStorageContext storage)
        {
            _RealObj.ProfileVersion = storage.Locked(sc => sc.App.DefaultIdentity.ProfileVersion);
            _RealObj.Timestamp = JavaMilliTime.Now;
            return System.Text.Encoding.UTF8.GetBytes(Core.JsonUtils.SerializeObject(_RealObj));
        }

        /// <summary>
        /// Without ExplicitId every call generates a new random 32-byte id.
        /// </summary>
        private LDTypedId GetObjTypedId()
        {
            return new LDTypedId
            {
                Type = ObjType,
                Id = ExplicitId ?? Core.CommonUtils.RandomBytes(32),
            };
        }

        /// <summary>
        /// Runs the pre-send action off the calling thread and waits for it; with no action it
        /// completes at once.
        /// </summary>
        private async Task preFlight()
        {
            if (_PreSendAction != null)
            {
                await Task.Run(delegate(){
                    _PreSendAction(this);
                });
            }
        }

        /// <summary>
        /// Awards a badge by wire type after a send; an app or rdl obj counts only when it has a
        /// web callback and no callback, and types not listed award nothing.
        /// </summary>
        private void postFlight()
        {
            switch (ObjType)
            {
                case "animated_gif":
                    BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.GifGiver);
                    break;
                case "sticker":
                    BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.StickyFingers);
                    break;
                case "picture":
                    BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.Photographer);
                    break;
                case "canvas":
                    BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.Shopped);
                    break;
                case "ilbc":
                case "audio":
                    BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.ListenUp);
                    break;
                case "app":
                case "rdl":
                    if ((_RealObj.Callback == null) && (_RealObj.WebCallback != null))
                        BadgeManager.Instance.TrySetBadgeAccomplished(BadgeManager.BadgeType.WebSurfer);
                    break;
            }
        }

        /// <summary>
        /// Saves each attached stream to get its hash, then handles the stored hashes; each hash is
        /// first written into its mapped obj property and then passed with its mime type, push type
        /// and category to the given uploader.
        /// </summary>
        private async Task UploadBlobs(UploadBlob blobUploader)
        {
            var storage = Pipeline.SharedInstance.Client.BlobProcessor;

            foreach (var pair in _AttachedBlobs)
            {
                var property = pair.Key;
                var dataContainer = pair.Value;

                // The returned hash both goes into the obj and to the uploader, so the body built
                // after this step refers to the saved blob.
                var data = storage.SaveAndHashBlob(dataContainer.Stream);
                property.SetValue(_RealObj, data);

                blobUploader(
                    data,
                    dataContainer.MimeType,
                    dataContainer.PushType,
                    dataContainer.Category
                );
            }

            foreach (var pair in _ExistingBlobs)
            {
                var property = pair.Key;
                var dataContainer = pair.Value;
                property.SetValue(_RealObj, dataContainer.Hash);

                blobUploader(
                    dataContainer.Hash,
                    dataContainer.MimeType,
                    dataContainer.PushType,
                    dataContainer.Category
                );
            }
        }

        /// <summary>
        /// Sends the obj into a feed from the message processor thread with the given storage
        /// context and commit task. It skips pre-flight, upload and badges, so only hashes already
        /// set in the obj are sent, and it uses TypeOfObj directly, without the app-to-rdl mapping
        /// of ObjType.
        /// </summary>
        public void SendToFeedFromProcessorThread(YeouijuStorageContext storage, Task commit, Feed feed)
        {
            var objType = TypeOfObj(typeof(TObject), _RealObj);

            var request = new LDOverwriteMessageRequest
            {
                Id = new LDTypedId
                {
                    Type = objType,
                    Id = ExplicitId ?? Core.CommonUtils.RandomBytes(32),
                },
                Feed = LDFeed.Decode(feed.Identifier),
            };

            // The storage context is cast to the app storage context inside the lock to read the
            // default identity's profile version.
            _RealObj.ProfileVersion = storage.Locked(sc => ((AppModel.AppStorageContext)sc).App.DefaultIdentity.ProfileVersion);
            _RealObj.Timestamp = JavaMilliTime.Now;
            request.Body = System.Text.Encoding.UTF8.GetBytes(Core.JsonUtils.SerializeObject(_RealObj));

            Pipeline.SharedInstance.Client.MessageSender.SendMessageFromProcessorThread(storage, commit, request);
        }

        /// <summary>
        /// Maps the exact TObject interface to its wire type string by type equality, so a derived
        /// interface does not match its base. IDataObj takes its type from the obj's Type field,
        /// and any unlisted type throws InvalidProgramException.
        /// </summary>
        public static string TypeOfObj(Type o, DbObj obj)
        {
            if (o == typeof(ITextObj))
                return "text";
            if (o == typeof(IPictureObj))
                return "picture";
            if (o == typeof(ILikeObj))
                return "like";
            if (o == typeof(IAppObj))
                return "app";
            if (o == typeof(ICustomPackObj))
                return "custom_pack";
            if (o == typeof(IRDLObj))
                return "rdl";
            if (o == typeof(IAnimatedGifObj))
                return "animated_gif";
            if (o == typeof(IRequestDeleteObj))
                return "delete";
            if (o == typeof(IILBCObj))
                return "ilbc";
            if (o == typeof(IAudioObj))
                return "audio";
            if (o == typeof(ILocationObj))
                return "location";
            if (o == typeof(ICanvasObj))
                return "canvas";
            if (o == typeof(IFavoriteFeedObj))
                return "!ffeed";
            if (o == typeof(IFavoritePersonObj))
                return "!fperson";
            if (o == typeof(IFileObj))
                return "file";
            if (o == typeof(IVideoObj))
                return "video";
            if (o == typeof(IStickerObj))
                return "sticker";
            if (o == typeof(ICommentObj))
                return "comment";
            if (o == typeof(ILastReadObj))
                return "lastRead";
            if (o == typeof(INotificationReadObj))
                return "notificationRead";
            if (o == typeof(IDataObj))
                return obj.Type;
            if (o == typeof(IAckObj))
                return "ack";
            if (o == typeof(IHighScoreObj))
                return "highScore";

            throw new System.InvalidProgramException("Unsupported obj " + o);
        }
    }
}
