using System;
using Android.Graphics;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.PixelFormats;

namespace App.Droid
{
	/// <summary>
	/// The frames of a GIF, one at a time: Read takes the file's bytes, GetNextFrame gives the
	/// current frame as a bitmap, Advance moves on to the next one (after the last, back to the
	/// first) and GetNextDelay is how long the frame last given stays on screen, in milliseconds.
	/// Bytes that are no GIF give no frames. The SixLabors.ImageSharp package decodes the file and
	/// draws each frame onto the whole canvas, the earlier frames' disposal applied.
	/// </summary>
	public class GifDecoder
	{
		/// <summary>
		/// A frame whose delay is under two hundredths of a second is shown this long instead, as
		/// browsers do.
		/// </summary>
		const int DefaultDelay = 100;

		Image<Rgba32> _Image;
		int _FramePointer;
		int _ShownFrame;

		public byte[] RawBytes { get; private set; }

		public void Read(byte[] bytes)
		{
			DisposePrevious();
			RawBytes = bytes;
			_FramePointer = 0;
			_ShownFrame = 0;
			try {
				_Image = Image.Load<Rgba32>(bytes);
			} catch (UnknownImageFormatException) {
			} catch (InvalidImageContentException) {
			}
		}

		public int GetFrameCount()
		{
			var image = _Image;
			return image == null ? 0 : image.Frames.Count;
		}

		public Bitmap GetNextFrame()
		{
			var image = _Image;
			if (image == null || _FramePointer >= image.Frames.Count)
				return null;
			var frame = image.Frames[_FramePointer];
			var pixels = new Rgba32[frame.Width * frame.Height];
			frame.CopyPixelDataTo(pixels);
			var bitmap = Bitmap.CreateBitmap(frame.Width, frame.Height, Bitmap.Config.Argb8888);
			for (var y = 0; y < frame.Height; y++) {
				for (var x = 0; x < frame.Width; x++) {
					var p = pixels[y * frame.Width + x];
					bitmap.SetPixel(x, y, (p.A << 24) | (p.R << 16) | (p.G << 8) | p.B);
				}
			}
			_ShownFrame = _FramePointer;
			return bitmap;
		}

		public void Advance()
		{
			var count = GetFrameCount();
			if (count > 0)
				_FramePointer = (_FramePointer + 1) % count;
		}

		public int GetNextDelay()
		{
			var image = _Image;
			if (image == null || _ShownFrame >= image.Frames.Count)
				return 0;
			var hundredths = image.Frames[_ShownFrame].Metadata.GetGifMetadata().FrameDelay;
			return hundredths < 2 ? DefaultDelay : hundredths * 10;
		}

		/// <summary>
		/// Lets go of the decoded frames; the decoder gives no frames until the next Read.
		/// </summary>
		public void DisposePrevious()
		{
			var image = _Image;
			_Image = null;
			if (image != null)
				image.Dispose();
		}
	}
}
