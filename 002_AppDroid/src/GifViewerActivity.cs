/*
 * Shows one animated GIF, picked by the id parsed from the last path segment of the intent URI,
 * full screen until the user taps it. CreateView stacks a still thumbnail, a GIF player and two
 * progress views in one frame. PrepareGif then starts two async loads that share one cancellation
 * token and one state field. Both loads call FetchGif to read the stored object and its feed. The
 * thumbnail is shown only if nothing else has been shown yet, and the player replaces it once its
 * file is ready. Lifecycle events are passed on to the bitmap tracker, and OnDestroy cancels the
 * token first.
 */
using Android.App;
using Android.Content.PM;
using Android.OS;
using System;
using System.Threading.Tasks;
using System.Threading;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Core.Messaging;
using Android.Graphics.Drawables;
using Android.Media;
using Android.Content;
using Java.Lang;
using Android.Content.Res;
using Core;
using Android.Support.V4.View;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Core.Html;
using Android.Views.Animations;
using ZXing.Common;
using ZXing;
using Android.Util;
using Android.Support.V4.App;

namespace App.Droid
{
	[Activity (
		Label = "@string/GifViewer",
		Icon = "@drawable/ChatsIcon",
		Theme = "@android:style/Theme.NoTitleBar.Fullscreen"
	)]
	public class GifViewerActivity : BaseActivity
	{
		/// <summary>
		/// Cancelled only in OnDestroy, which stops pending downloads and bitmap callbacks in both
		/// loads.
		/// </summary>
		CancellationTokenSource _CancellationSource;

		ViewGroup _Frame;

		GifImageView _PlayerView;
		ImageView _ThumbnailView;
		YeouijuDownloadProgressView _DownloadProgress;
		YeouijuUploadProgressView _ProgressView;

		enum GifState
		{
			None,
			Thumbnail,
			LoadingGif,
			Gif,
		}

		/// <summary>
		/// Decides which image wins: the thumbnail callback acts only while this is None, and
		/// LoadAnimatedGif sets Gif once the file path is known.
		/// </summary>
		GifState _State = GifState.None;

		long _GifId;
		Core.Model.DbObj _Gif;
		Core.Model.Feed _Feed;
		OmletBitmapTracker _Tracker = new OmletBitmapTracker ();

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Title = Vernacular.Catalog.GetString ("Gif Viewer", null);

			_CancellationSource = new CancellationTokenSource ();

			// Intent.Data must be present and end in a decimal long, for example ".../42" gives
			// 42; otherwise Parse throws and OnCreate fails.
			_GifId = long.Parse(Intent.Data.LastPathSegment);
			// Must run before PrepareGif, which uses the views this assigns.
			SetContentView (CreateView ());
			PrepareGif ();
		}

		View CreateView()
		{
			// Order of AddView sets drawing order: the thumbnail sits beneath the player, and both
			// progress views sit above them.
			var root = new FrameLayout (this);

			_ThumbnailView = new ImageView (this);
			var thumbnailLp = new FrameLayout.LayoutParams (
				ViewGroup.LayoutParams.MatchParent,
				ViewGroup.LayoutParams.MatchParent
			) {
				Gravity = GravityFlags.Center
			};
			_ThumbnailView.LayoutParameters = thumbnailLp;
			root.AddView (_ThumbnailView);
			_Tracker.RegisterDispose (_ThumbnailView);

			_PlayerView = new GifImageView (this);
			var lp = new FrameLayout.LayoutParams (
				ViewGroup.LayoutParams.MatchParent,
				ViewGroup.LayoutParams.MatchParent
			);
			_PlayerView.LayoutParameters = lp;
			root.AddView (_PlayerView);
			_Tracker.RegisterDispose (_PlayerView);

			_ProgressView = new YeouijuUploadProgressView (this);
			_ProgressView.Visibility = ViewStates.Gone;
			var plp = new FrameLayout.LayoutParams(
				ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.WrapContent
			);
			plp.Gravity = GravityFlags.Bottom | GravityFlags.Right;
			_ProgressView.LayoutParameters = plp;
			root.AddView (_ProgressView);
			_Tracker.RegisterDispose (_ProgressView);

			_DownloadProgress = new YeouijuDownloadProgressView (this);
			var dlp = new FrameLayout.LayoutParams (
				ViewGroup.LayoutParams.WrapContent,
				ViewGroup.LayoutParams.WrapContent
			);
			dlp.Gravity = GravityFlags.Center;
			_DownloadProgress.LayoutParameters = dlp;
			_DownloadProgress.Visibility = ViewStates.Gone;
			root.AddView (_DownloadProgress);
			_Tracker.RegisterDispose (_DownloadProgress);

			_Frame = root;
			_Tracker.RegisterDispose (_Frame);
			return _Frame;
		}

		protected override void OnResume ()
		{
			base.OnResume ();
			// Attached in OnResume and removed in OnPause, so one tap handler is active while the
			// activity is in the foreground.
			_Frame.Click += OnTouchGif;
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			_Frame.Click -= OnTouchGif;
		}

		void OnTouchGif(object sender, EventArgs e)
		{
			Finish();
		}

		void PrepareGif()
		{
			// Resets to None and blank, hidden views before any load starts, so the thumbnail
			// callback begins from a known state.
			_State = GifState.None;
			_ThumbnailView.SetImageBitmap (null);
			_PlayerView.SetImageBitmap (null);
			_ThumbnailView.Visibility = ViewStates.Invisible;
			_PlayerView.Visibility = ViewStates.Invisible;
			_DownloadProgress.Visibility = ViewStates.Gone;

			var ct = _CancellationSource.Token;
			// Both methods are async void, so they start without being awaited and run side by
			// side.
			LoadThumbnail (ct);
			LoadAnimatedGif (ct);
			_ProgressView.Visibility = ViewStates.Gone;
		}

		protected override void OnDestroy()
		{
			_CancellationSource.Cancel ();
			_Tracker.OnDestroyView ();
			base.OnDestroy ();
		}

		protected override void OnStart()
		{
			base.OnStart();
			_Tracker.OnStart();
		}

		protected override void OnStop()
		{
			_Tracker.OnStop();
			base.OnStop();
		}

		async Task FetchGif()
		{
			// The outer check skips the background task when the object is already loaded. The
			// inner check under the storage lock lets only the first of the two concurrent callers
			// query storage.
			if (_Gif == null)
			{
				await Task.Run(() =>
				{
					lock (Core.App.Shared.Storage)
					{
						if (_Gif == null)
						{
							_Gif = Core.App.Shared.Storage.GetObjectById<Core.Model.DbObj>(_GifId);
							if (_Gif != null)
							{
								// The feed is looked up only when the object exists; a missing
								// feed leaves _Feed null and both loaders finish the activity.
								_Feed = Core.App.Shared.Storage.GetObjectById<Core.Model.Feed>(_Gif.FeedId);
							}
						}
					}
				});
			}
		}

		async void LoadThumbnail(CancellationToken ct)
		{
			try
			{
				await FetchGif();
				if (_Gif == null || _Feed == null)
				{
					Core.PlatformTasks.Toast(this, Vernacular.Catalog.GetString("Chat not available"), false);
					Finish();
					return;
				}
				// The callback returns true when it applied the bitmap and false when the state
				// has moved on, for example when the GIF path was set first. The last lambda
				// clears the thumbnail image.
				_Tracker.GetBitmapFromHash(_Gif.ThumbnailHash, 0, BlobFilter.None, ct,
					(b, initial) => 
				{
					if (_State == GifState.None)
					{
						_ThumbnailView.SetImageBitmap(b);
						_ThumbnailView.Visibility = ViewStates.Visible;
						_State = GifState.Thumbnail;
						return true;
					}
					else
					{
						return false;
					}
				},
					() => _ThumbnailView.SetImageBitmap(null));
			}
			catch (System.Exception)
			{
			}
		}

		/// <summary>
		/// Any exception, including cancellation after OnDestroy, is caught and ignored, which
		/// leaves the views as they are.
		/// </summary>
		async void LoadAnimatedGif(CancellationToken ct)
		{
			try
			{
				await FetchGif();
				if (_Gif == null || _Feed == null)
				{
					if (_Gif == null)
                    {
						Core.PlatformTasks.Toast(this, Vernacular.Catalog.GetString("Chat not available"), false);
                    }
					else
                    {
						Core.PlatformTasks.Toast(this, Vernacular.Catalog.GetString("Gif not available"), false);
					}
					Finish();
					return;
				}
				var path = Core.GarteviaBlobProcessor.LocalPathForBlob (_Gif.GifHash);
				// When the blob file already exists locally, the download and the progress reset
				// are skipped.
				var alreadyFetched = System.IO.File.Exists (path);
				if (!alreadyFetched)
				{
					var processor = Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor;
					_DownloadProgress.Reset ();
					// Downloads by feed identifier and hash; cancelling ct aborts the download.
					path = await processor.PathForHashAsync (_Feed.Identifier, _Gif.GifHash, BlobFilter.None, true, ct);
					_DownloadProgress.FinishedLoading ();
				}

				// Set before the player loads, so a thumbnail bitmap that arrives later is not
				// applied.
				_State = GifState.Gif;
				_Tracker.LoadGeneric (() =>
				{
					// Runs on the UI scheduler, and only if SetGifPath completed without
					// cancellation, so the thumbnail stays visible until the GIF can play.
					_PlayerView.SetGifPath(path, ct).ContinueWith(t =>
					{
						_ThumbnailView.Visibility = ViewStates.Invisible;
						_PlayerView.Visibility = ViewStates.Visible;
					}, ct, TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.NotOnCanceled, TaskScheduler.FromCurrentSynchronizationContext());
				}, () =>
				{
					// The second callback clears the player's path and passes no token.
					_PlayerView.SetGifPath(null, default(CancellationToken));
				}, ct);
			}
			catch (System.Exception)
			{
			}
		}
	}
}
