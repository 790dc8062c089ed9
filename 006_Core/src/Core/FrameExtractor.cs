using System.Collections.Generic;
using Android.Content;
using Android.Media;

namespace Core
{
	/// <summary>
	/// Frames of a video as pictures for PlatformUtils.FramesFromVideoJellybean: every nth frame
	/// (at 30 frames a second), cut and scaled to width × height, at most maxFrames of them,
	/// ending at the end of the video. The retriever gives frames already upright, so the texture
	/// transform the GL path applied is not needed here.
	/// </summary>
	public static class FrameExtractor
	{
		public static IEnumerable<ImageReference> GetNthFrames(Context context, Android.Net.Uri video, int nth, int width, int height, int maxFrames, float[] textureMatrix)
		{
			var retriever = new MediaMetadataRetriever();
			try
			{
				retriever.SetDataSource(context, video);
				for (int frame = 0; frame < maxFrames; frame++)
				{
					var microseconds = (long)frame * nth * 1000000L / 30;
					var bitmap = retriever.GetFrameAtTime(microseconds, Option.Closest);
					if (bitmap == null)
						yield break;
					var picture = PlatformUtils.ScaleCenterCrop(bitmap, height, width);
					bitmap.Recycle();
					yield return PlatformUtils.GetDirectImageReference(picture);
				}
			}
			finally
			{
				retriever.Release();
			}
		}
	}
}
