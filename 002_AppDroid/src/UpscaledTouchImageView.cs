/*
 * Loads a thumbnail or full-size bitmap for an image identified by content hashes, replacing
 * whatever version is shown. A load resolves the hash to a local file path through the shared blob
 * processor. It then decodes the file under a static semaphore that lets one decode through at a
 * time, and applies the bitmap through the dispatch adapter. Each stage checks that the view is
 * not disposed and that its tag and requested version still match the ones the load started with.
 * A view reassigned by SetImageWithVersions or Recycle therefore drops stale results.
 */
using System;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Util;
using Core.Model;
using Core;
using Android.Content.Res;
using Android.Widget;
using System.Threading.Tasks;
using System.Threading;
using Android.Support.V4.View;
using Android.Views;
using Android.Runtime;
using Java.Lang;


namespace App.Droid
{
	public class UpscaledTouchImageView : TouchImageView
	{
		public enum ScaleVersion
		{
			None,
			Thumbnail,
			Fullsize
		}

		public ScaleVersion LoadedVersion;
		/// <summary>
		/// The version most recently asked for; volatile because loads compare it from other
		/// threads, and a newer request makes older loads give up.
		/// </summary>
		private volatile ScaleVersion _RequestedVersion;
		byte[] _ThumbnailHash;
		byte[] _FullsizeHash;
		private long _ImageTag;
		public string BlobPath;
		private string _FeedKey;
		DispatchAdapter __DispatchAdapter;

		/// <summary>
		/// Starts with one permit, so decodes across all instances run one at a time; each exit
		/// from LoadImage after WaitAsync releases it once.
		/// </summary>
		static SemaphoreSlim _DecodeSemaphore = new SemaphoreSlim(1, int.MaxValue);



		public UpscaledTouchImageView(Context context, long imageTag, byte[] thumbHash, byte[] fullHash, string feedKey) : base (context)
		{
			LoadedVersion = ScaleVersion.None;
			_ThumbnailHash = thumbHash;
			_FullsizeHash = fullHash;
			_ImageTag = imageTag;
			_FeedKey = feedKey;
		}

		public UpscaledTouchImageView(Context context) : base (context)
		{
			LoadedVersion = ScaleVersion.None;
		}

		public UpscaledTouchImageView(Context context, IAttributeSet attrs) : base (context, attrs)
		{
			LoadedVersion = ScaleVersion.None;
		}

		DispatchAdapter _DispatchAdapter
		{
			get 
			{
				if (__DispatchAdapter == null)
					__DispatchAdapter = new DispatchAdapter ();
				return __DispatchAdapter;
			}
		}

		public void SetImageWithVersions(long tag, byte[] thumbnailHash, byte[] fullsizeHash, string feedKey)
		{
			PurgeCurrentImage();
			_ImageTag = tag;
			_ThumbnailHash = thumbnailHash;
			_FullsizeHash = fullsizeHash;
			_FeedKey = feedKey;
		}

		/// <summary>
		/// Returns true when the version is already shown or None was requested, and false for a
		/// missing hash, path failure, cancellation, stale state or failed decode.
		/// </summary>
		public async Task<bool> LoadImage(ScaleVersion version, CancellationToken cancelToken)
		{
			if (LoadedVersion == version)
				return true;

			_RequestedVersion = version;

			var tag = _ImageTag;
			byte[] hash = null;
			switch(version)
			{
			case (ScaleVersion.Thumbnail):
				hash = _ThumbnailHash;
				break;
			case (ScaleVersion.Fullsize):
				hash = _FullsizeHash;
				break;
			case (ScaleVersion.None):
				PurgeCurrentImage();
				LoadedVersion = ScaleVersion.None;
				return true;
			}
			if (hash == null)
				return false;

			string url;

			try
			{
				// ConfigureAwait(false) lets the rest of the load, including decoding, continue
				// off the caller's context.
				url = await Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(_FeedKey, hash,
					Core.BlobFilter.None, true, cancelToken).ConfigureAwait(false);
				BlobPath = url;
			}
			catch (OperationCanceledException)
			{
				return false;
			}
			catch (System.Exception e)
			{
				Core.Logger.WriteLine("Error downloading blob: {0}", e.Message);
				return false;
			}

			if (IsDisposed || tag != _ImageTag || version != _RequestedVersion || BlobPath == null)
				return false;

			await _DecodeSemaphore.WaitAsync ().ConfigureAwait (false);

			Bitmap bitmap = null;

			var options = new BitmapFactory.Options();
			options.InSampleSize = 1;

			// On OutOfMemoryError the sample size doubles and decoding retries: 1, then 2, then 4,
			// each step halving width and height so a quarter as many pixels are decoded; a null
			// result from DecodeFile ends the loop.
			while(bitmap == null && !IsDisposed && tag == _ImageTag && version == _RequestedVersion)
			{
				try
				{	
					if (cancelToken.IsCancellationRequested) 
					{
						_DecodeSemaphore.Release ();
						return false;
					}
					bitmap = Android.Graphics.BitmapFactory.DecodeFile(url, options);
					if (bitmap == null)
						break;
				}
				catch(Java.Lang.OutOfMemoryError)
				{
					options.InSampleSize <<= 1;
					Logger.WriteLine("OOM! Rescaling image by a factor of " + options.InSampleSize);
				}
			}

			if (bitmap == null)
			{
				_DecodeSemaphore.Release ();
				return false;
			}

			var ui = new TaskCompletionSource<bool>();

			// The semaphore is released inside this delegate, so the next decode waits until this
			// bitmap has been applied or recycled.
			_DispatchAdapter.Invoke(delegate()
				{
					if(cancelToken.IsCancellationRequested || IsDisposed || tag != _ImageTag || version != _RequestedVersion)
					{
						bitmap.Recycle(); 
						bitmap.Dispose();
						ui.SetResult(false);
					}
					else
					{
						PurgeCurrentImage();
						SetImageBitmap(bitmap);
						LoadedVersion = version;
						ui.SetResult(true);
					}
					_DecodeSemaphore.Release ();
				});

			bool success = await ui.Task.ConfigureAwait(false);

			return success;
		}

		public void Recycle()
		{
			PurgeCurrentImage();
			// A tag of -1 makes any load still in flight fail its tag check and discard its
			// bitmap.
			_ImageTag = -1;
			_ThumbnailHash = _FullsizeHash = null;
		}

		/// <summary>
		/// Only a BitmapDrawable is cleared: the view is emptied first, then its bitmap is
		/// recycled, and LoadedVersion returns to None.
		/// </summary>
		private void PurgeCurrentImage()
		{
			if (Handle == IntPtr.Zero) // ImageView subclass is disposed.
				return;
			var priorDrawable = Drawable;
			var disposed = IsDisposed;
			if (!disposed && priorDrawable != null && priorDrawable is BitmapDrawable)
			{
				using (var prior = (priorDrawable as BitmapDrawable))
				{
					SetImageBitmap(null);
					if (prior.Bitmap != null)
					{
						prior.Bitmap.Recycle();
						prior.Bitmap.Dispose();
					}
					LoadedVersion = ScaleVersion.None;
				}
			}
		}

		protected override void Dispose (bool disposing)
		{
			base.Dispose (disposing);
		}
	}

}
