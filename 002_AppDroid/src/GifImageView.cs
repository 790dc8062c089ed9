using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;
using Android.Util;
using Android.Widget;

namespace App.Droid
{
	/// <summary>
	/// An image view that plays a GIF, from a file (SetGifPath) or from its bytes (SetGifBytes).
	/// The GIF is decoded off the UI thread; the task given back ends once its first frame is
	/// shown, or is cancelled with the token. The frames then follow one another, each for its own
	/// delay, until the token is cancelled, Clear is called or another GIF is set. A null path
	/// clears the view.
	/// </summary>
	public class GifImageView : ImageView
	{
		/// <summary>
		/// Counts the GIFs set and cleared: a playback whose number is no longer the latest stops.
		/// </summary>
		int _Playback;

		public GifImageView(Context context)
			: base(context)
		{
		}

		public GifImageView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
		}

		public Task SetGifPath(string path, CancellationToken cancel = default(CancellationToken))
		{
			if (path == null) {
				Clear();
				return Task.FromResult(true);
			}
			return Play(Interlocked.Increment(ref _Playback), () => File.ReadAllBytes(path), cancel);
		}

		public Task SetGifBytes(byte[] bytes, CancellationToken cancel)
		{
			return Play(Interlocked.Increment(ref _Playback), () => bytes, cancel);
		}

		public void Clear()
		{
			Interlocked.Increment(ref _Playback);
			SetImageBitmap(null);
		}

		async Task Play(int playback, Func<byte[]> read, CancellationToken cancel)
		{
			var decoder = new GifDecoder();
			var first = await Task.Run(() => {
				decoder.Read(read());
				return decoder.GetNextFrame();
			}, cancel);
			cancel.ThrowIfCancellationRequested();
			if (playback != _Playback) {
				decoder.DisposePrevious();
				return;
			}
			SetImageBitmap(first);
			if (decoder.GetFrameCount() > 1)
				Animate(playback, decoder, cancel);
			else
				decoder.DisposePrevious();
		}

		async void Animate(int playback, GifDecoder decoder, CancellationToken cancel)
		{
			try {
				while (true) {
					await Task.Delay(decoder.GetNextDelay(), cancel);
					decoder.Advance();
					var frame = await Task.Run(() => decoder.GetNextFrame(), cancel);
					if (playback != _Playback || cancel.IsCancellationRequested)
						break;
					SetImageBitmap(frame);
				}
			} catch (OperationCanceledException) {
			} finally {
				decoder.DisposePrevious();
			}
		}
	}
}
