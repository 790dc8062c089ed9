/*
 * Renderable animated image with GIF and thumbnail hashes, pixel size, a copy permission and an
 * emote flag.
 */
using Core.Model;
using Gartevia;

namespace Core.Model
{
	public interface IAnimatedGifObj : IRenderableObj, IObj
	{
		bool AllowsCopy { get; set; }
		byte[] GifHash { get; set; }
		int Height { get; set; }
		int Width { get; set; }
		byte[] ThumbnailHash { get; set; }
		bool Emote { get; set; }
	}
}
