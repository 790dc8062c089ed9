using System;
using System.IO;
using Android.Content;
using Android.Graphics;

namespace Core
{
	/// <summary>
	/// One picture read from a content or file URI, from which PlatformUtils makes the
	/// ImageReference it hands out: cut to a square or a circle when asked, scaled down to fit
	/// the given size, and encoded as JPEG when opaque or PNG when it keeps transparency.
	/// </summary>
	public class DroidPlatformImage : IDisposable
	{
		readonly Bitmap _Source;
		readonly string _SourceMimeType;

		public DroidPlatformImage(Context context, Android.Net.Uri uri)
		{
			byte[] data;
			using (var stream = context.ContentResolver.OpenInputStream(uri))
			using (var buffer = new MemoryStream())
			{
				stream.CopyTo(buffer);
				data = buffer.ToArray();
			}
			var bounds = new BitmapFactory.Options { InJustDecodeBounds = true };
			BitmapFactory.DecodeByteArray(data, 0, data.Length, bounds);
			_SourceMimeType = bounds.OutMimeType;
			_Source = BitmapFactory.DecodeByteArray(data, 0, data.Length);
			if (_Source == null)
				throw new ArgumentException(string.Format("Not a picture: {0}", uri));
		}

		public ImageReference GetImageReference(int maxWidth, int maxHeight, PlatformUtils.ImageShape shape, PlatformUtils.ImageOpacity opacity)
		{
			var image = _Source;
			if (shape != PlatformUtils.ImageShape.Input)
			{
				// The largest centred square, no bigger than the smaller of the two limits.
				var edge = Math.Min(Math.Min(image.Width, image.Height), Math.Min(maxWidth, maxHeight));
				image = Replace(image, PlatformUtils.ScaleCenterCrop(image, edge, edge));
			}
			else
			{
				var scale = Math.Min(1f, Math.Min((float)maxWidth / image.Width, (float)maxHeight / image.Height));
				if (scale < 1f)
					image = Replace(image, Bitmap.CreateScaledBitmap(image, Math.Max(1, (int)(image.Width * scale)), Math.Max(1, (int)(image.Height * scale)), true));
			}
			if (shape == PlatformUtils.ImageShape.Circle)
				image = Replace(image, CutCircle(image));

			var transparent = opacity == PlatformUtils.ImageOpacity.Transparent
				|| (opacity == PlatformUtils.ImageOpacity.Input && _SourceMimeType == "image/png");
			if (!transparent)
				image = Replace(image, OnWhite(image));

			var encoded = new MemoryStream();
			image.Compress(transparent ? Bitmap.CompressFormat.Png : Bitmap.CompressFormat.Jpeg, 90, encoded);
			encoded.Position = 0;
			var result = new ImageReference {
				Image = encoded,
				Width = image.Width,
				Height = image.Height,
				MimeType = transparent ? "image/png" : "image/jpeg",
			};
			Replace(image, null);
			return result;
		}

		/// <summary>
		/// Recycles a working copy (never the source) once the next step has been made from it.
		/// </summary>
		Bitmap Replace(Bitmap previous, Bitmap next)
		{
			if (previous != _Source && previous != next)
				previous.Recycle();
			return next;
		}

		static Bitmap CutCircle(Bitmap square)
		{
			var circle = Bitmap.CreateBitmap(square.Width, square.Height, Bitmap.Config.Argb8888);
			var canvas = new Canvas(circle);
			var paint = new Paint(PaintFlags.AntiAlias);
			var radius = square.Width / 2f;
			canvas.DrawCircle(radius, radius, radius, paint);
			paint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.SrcIn));
			canvas.DrawBitmap(square, 0, 0, paint);
			canvas.SetBitmap(null);
			return circle;
		}

		static Bitmap OnWhite(Bitmap image)
		{
			var opaque = Bitmap.CreateBitmap(image.Width, image.Height, Bitmap.Config.Argb8888);
			var canvas = new Canvas(opaque);
			canvas.DrawARGB(255, 255, 255, 255);
			canvas.DrawBitmap(image, 0, 0, null);
			canvas.SetBitmap(null);
			return opaque;
		}

		public void Dispose()
		{
			_Source.Recycle();
		}
	}
}
