/*
 * Builds the video message only when it is sent. Each send calls Build, which makes a new
 * Sendable<IVideoObj> with a thumbnail blob, the video stream, the thumbnail size, the MIME type
 * and the source app. It then hands off to that sendable's own send.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using Android.Graphics;
using Core.Model;

namespace Core
{
	/// <summary>
	/// A video file ready to send: the video itself and a thumbnail, the one given or else the
	/// video's first frame, sent as a video message (Sendable&lt;IVideoObj&gt;).
	/// </summary>
	public class SendableVideo : ISendable
	{
		readonly Uri _Video;
		readonly string _MimeType;
		readonly ImageReference _Thumbnail;
		/// <summary>
		/// Not readonly, because the write-only SourceAppId sets it after construction; only sends
		/// made after it is set carry it.
		/// </summary>
		string _SourceAppId;

		public SendableVideo(Uri video, string mimeType, ImageReference thumbnail)
		{
			_Video = video;
			_MimeType = mimeType;
			_Thumbnail = thumbnail;
		}

		public string SourceAppId
		{
			set { _SourceAppId = value; }
		}

		public Task SendToFeedAsync(long feedId)
		{
			return Build().SendToFeedAsync(feedId);
		}

		public Task SendDirectAsync(RawIdentity sender, IEnumerable<RawIdentity> recipients, string feedKind = null)
		{
			return Build().SendDirectAsync(sender, recipients, feedKind);
		}

		Sendable<IVideoObj> Build()
		{
			var video = Sendable<IVideoObj>.Create();
			// With no thumbnail given, a frame is taken from the video again on every Build call.
			var thumbnail = _Thumbnail ?? PlatformUtils.FrameFromVideo(_Video, 0, 540);
			var thumbnailImage = thumbnail.Image;
			// A thumbnail with no stream is encoded from its bitmap as JPEG at quality 90, then
			// rewound so the blob is read from its start.
			if (thumbnailImage == null)
			{
				thumbnailImage = new MemoryStream();
				thumbnail.DirectImage.Compress(Bitmap.CompressFormat.Jpeg, 90, thumbnailImage);
				thumbnailImage.Position = 0;
			}
			video.AttachBlob(thumbnailImage, t => t.ThumbnailHash, thumbnail.MimeType ?? "image/jpeg", category: GarteviaBlobProcessor.THUMBNAIL_CATEGORY);
			video.AttachBlob(PlatformUtils.GetReadableStream(_Video), t => t.FileHash, _MimeType, "video");
			video.Obj.ThumbnailWidth = thumbnail.Width;
			video.Obj.ThumbnailHeight = thumbnail.Height;
			video.Obj.MimeType = _MimeType;
			video.SourceAppId = _SourceAppId;
			return video;
		}
	}
}
