// Stands in for the NGif library's Gif.Components.AnimatedGifEncoder (not served by any
// registry), as the app calls it with its own ImageReference frames (their decoded bitmaps);
// the GIF itself is written by the served SixLabors.ImageSharp package. Frames are gathered from Start on and
// the file is written by Finish.
using System;
using System.Collections.Generic;
using Core;
using SixLabors.ImageSharp;
using SixLabors.ImageSharp.Formats.Gif;
using SixLabors.ImageSharp.PixelFormats;

namespace Gif.Components
{
	public class AnimatedGifEncoder
	{
		readonly List<Image<Rgba32>> _Frames = new List<Image<Rgba32>>();
		string _Path;
		int _Width;
		int _Height;
		int _Repeat = -1;
		// Hundredths of a second each frame is shown.
		int _Delay;
		// NGif's colour sampling interval (1 best .. 20 fastest); ImageSharp picks the palette
		// its own way, so it is only kept.
		int _Quality = 10;

		// 0 loops for ever, n > 0 repeats n times, -1 (the default) plays once.
		public void SetRepeat(int iter)
		{
			if (iter >= 0)
				_Repeat = iter;
		}

		public void SetFrameRate(float fps)
		{
			if (fps != 0f)
				_Delay = (int)Math.Round(100f / fps);
		}

		public void SetQuality(int quality)
		{
			_Quality = quality < 1 ? 1 : quality;
		}

		// Every frame is drawn into this size, from its top left corner.
		public void SetSize(int w, int h)
		{
			_Width = w < 1 ? 320 : w;
			_Height = h < 1 ? 240 : h;
		}

		public bool Start(string file)
		{
			if (string.IsNullOrEmpty(file))
				return false;
			_Path = file;
			_Frames.Clear();
			return true;
		}

		public bool AddFrame(ImageReference im)
		{
			if (im == null || _Path == null)
				return false;
			if (_Width == 0)
				SetSize(im.Width, im.Height);
			var bitmap = im.DirectImage;
			if (bitmap == null)
				return false;
			var frame = new Image<Rgba32>(_Width, _Height);
			for (var y = 0; y < Math.Min(_Height, bitmap.Height); y++)
			{
				for (var x = 0; x < Math.Min(_Width, bitmap.Width); x++)
				{
					var argb = (uint)bitmap.GetPixel(x, y);
					frame[x, y] = new Rgba32((byte)(argb >> 16), (byte)(argb >> 8), (byte)argb, (byte)(argb >> 24));
				}
			}
			_Frames.Add(frame);
			return true;
		}

		// Writes the GIF of the frames added since Start.
		public bool Finish()
		{
			if (_Path == null || _Frames.Count == 0)
				return false;
			try
			{
				var gif = _Frames[0];
				gif.Frames.RootFrame.Metadata.GetGifMetadata().FrameDelay = _Delay;
				for (var i = 1; i < _Frames.Count; i++)
				{
					var added = gif.Frames.AddFrame(_Frames[i].Frames.RootFrame);
					added.Metadata.GetGifMetadata().FrameDelay = _Delay;
				}
				if (_Repeat >= 0)
					gif.Metadata.GetGifMetadata().RepeatCount = (ushort)_Repeat;
				gif.Save(_Path, new GifEncoder());
				return true;
			}
			catch (Exception)
			{
				return false;
			}
			finally
			{
				foreach (var frame in _Frames)
					frame.Dispose();
				_Frames.Clear();
				_Path = null;
			}
		}
	}
}
