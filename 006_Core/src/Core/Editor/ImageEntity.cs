/*
 * An image placed in the editor, holding blob hashes for its full-size and thumbnail versions and
 * resolving them to a local path. The sticker constructor derives each hash from a blob link
 * string only when that string is non-null. The picture constructor copies both hashes as they
 * are. Both truncate size to int Width and Height, so 120.7 becomes 120.
 */
using System;
using System.Drawing;

using Core.Model;

using Gartevia;

namespace Core.Editor
{
	public class ImageEntity : Entity
	{
		public ImageEntity()
		{
		}

		public ImageEntity(Vec2 position, Vec2 size, float rotation, LDSticker sticker)
			: base(position, size, rotation)
		{
			if (sticker.ThumbnailBlobLinkString != null)
			{
				ThumbnailHash = GarteviaBlobProcessor.HashForGarteviaUrl(sticker.ThumbnailBlobLinkString);
			}
			if (sticker.FullsizeBlobLinkString != null)
			{
				FullsizeHash = GarteviaBlobProcessor.HashForGarteviaUrl(sticker.FullsizeBlobLinkString);
			}
			Width = (int)size.X;
			Height = (int)size.Y;
			Type = EntityType.Image;
			Flipped = false;
		}

		public ImageEntity(Vec2 position, Vec2 size, float rotation, IPictureObj picture)
			: base(position, size, rotation)
		{
			ThumbnailHash = picture.ThumbnailHash;
			FullsizeHash = picture.FullSizeHash;
			Width = (int)size.X;
			Height = (int)size.Y;
			Type = EntityType.Image;
			Flipped = false;
		}

		public byte[] ThumbnailHash { get; set; }
		public byte[] FullsizeHash { get; set; }
		public int Width { get; set; }
		public int Height { get; set; }

		public override void Invalidate()
		{
			if (CachedEntity != null)
			{
				CachedEntity.Dispose();
				CachedEntity = null;
			}
		}

		/// <summary>
		/// Prefers the full-size file only when it is already available; otherwise it returns the
		/// thumbnail when available or when blockForThumbnail is true, and null if neither applies.
		/// .Result waits synchronously for GetBlobPath.
		/// </summary>
		public string BestAvailableImage(bool blockForThumbnail = true)
		{
			if (FullsizeHash != null && AppSupport.Shared.IsBlobAvailable(FullsizeHash))
			{
				return AppSupport.Shared.GetBlobPath(null, FullsizeHash, true).Result;
			}
			if (ThumbnailHash != null)
			{
				if (AppSupport.Shared.IsBlobAvailable(ThumbnailHash) || blockForThumbnail)
				{
					return AppSupport.Shared.GetBlobPath(null, ThumbnailHash, true).Result;
				}
			}
			return null;
		}
	}
}
