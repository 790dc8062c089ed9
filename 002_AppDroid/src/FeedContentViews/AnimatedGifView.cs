/*
 * Shows a feed post's GIF in one frame that stacks a thumbnail, a centered play icon, a GIF
 * player, an upload badge and a download spinner. SetPost binds a post and a recycle token, and
 * PrepareGif then sizes the view, hides old content and starts a thumbnail load and a non-forced
 * GIF load. A private state (None, Thumbnail, LoadingGif, Gif) is shared by the thumbnail
 * callback, the GIF loader and OnClick. A thumbnail applies only in None or Thumbnail, a tap while
 * loading is ignored, and a tap while playing opens the full-screen viewer. Cancelling the recycle
 * token clears the post and resets the state.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using static Core.FeedContentViewModel;
using Android.Graphics;
using Core;

using Core.Model;

namespace App.Droid.FeedContentViews
{
	public class AnimatedGifView : FrameLayout, IFeedPostView, IClickable
	{
		public FeedPost Post { get; private set; }

		/// <summary>
		/// Set by SetPost and cancelled when the cell is recycled; it is handed to the download,
		/// the tracker and the player so their work stops on reuse.
		/// </summary>
		CancellationToken _RecycleCancel;

		ImageView _PlayButtonView;
		ImageView _ThumbnailView;
		GifImageView _PlayerView;

		YeouijuDownloadProgressView _DownloadProgress;
		YeouijuUploadProgressView _ProgressView;
		GifState _State;

		OmletBitmapTracker _Tracker;

		/// <summary>
		/// A new source is made on each SetPost so the recycle callback can cancel a pending
		/// thumbnail request for this binding.
		/// </summary>
		CancellationTokenSource _ThumbnailCancel;
		
		public AnimatedGifView (Context context) : base(context) 
		{
			Initialize ();
		}

		public AnimatedGifView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Initialize ();
		}

		public AnimatedGifView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Initialize ();
		}

		/// <summary>
		/// Children are added as thumbnail, play icon, player, upload badge, spinner; later
		/// children draw on top, so the player covers the thumbnail once shown. -1 and -2 are
		/// MatchParent and WrapContent.
		/// </summary>
		void Initialize()
		{
			_ThumbnailView = new ImageView (Context);
			var thumbnailParams = new LayoutParams (-1, -1);
			thumbnailParams.Gravity = GravityFlags.Center;
			_ThumbnailView.LayoutParameters = thumbnailParams;
			AddView (_ThumbnailView);

			_PlayButtonView = new ImageView (Context);
			_PlayButtonView.SetImageResource (Resource.Drawable.icn_play_gif);
			var playButtonParams = new LayoutParams (-2, -2);
			playButtonParams.Gravity = GravityFlags.Center;
			_PlayButtonView.LayoutParameters = playButtonParams;
			AddView (_PlayButtonView);

			_PlayerView = new GifImageView (Context);
			var playerParams = new LayoutParams (-1, -1);
			_PlayerView.LayoutParameters = playerParams;
			AddView (_PlayerView);

			_ProgressView = new YeouijuUploadProgressView(Context);
			_ProgressView.Visibility = ViewStates.Gone;
			var uploadParams = new LayoutParams (-2, -2);
			uploadParams.Gravity = GravityFlags.Bottom | GravityFlags.Right;
			_ProgressView.LayoutParameters = uploadParams;
			AddView (_ProgressView);

			_DownloadProgress = new YeouijuDownloadProgressView(Context);
			var spinnerParams = new LayoutParams(-2, -2);
			spinnerParams.Gravity = GravityFlags.Center;
			_DownloadProgress.LayoutParameters = spinnerParams;
			_DownloadProgress.Visibility = ViewStates.Gone;
			AddView(_DownloadProgress);
		}

		/// <summary>
		/// Only the first tracker is kept, so the child views are registered with it once even
		/// though SetPost calls this on every binding.
		/// </summary>
		public void RegisterDispose (OmletBitmapTracker tracker)
		{
			if (_Tracker == null) {
				_Tracker = tracker;
				_Tracker.RegisterDispose(_ThumbnailView);
				_Tracker.RegisterDispose(_PlayButtonView);
				_Tracker.RegisterDispose(_ProgressView);
				_Tracker.RegisterDispose(_DownloadProgress);
				_Tracker.RegisterDispose(_PlayerView);
			}
		}

		public void SetPost(FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler) 
		{
			RegisterDispose (tracker);
			// Both tokens must exist before PrepareGif, because the thumbnail request and
			// LoadAnimatedGif read them.
			_RecycleCancel = cancel;
			_ThumbnailCancel = new CancellationTokenSource();
			Post = post;
			PrepareGif ();

			cancel.Register(delegate {
				Post = null;
				_ThumbnailCancel.Cancel();
				_State = GifState.None;
			});

		}

		/// <summary>
		/// In None or Thumbnail state a tap forces the load, which downloads the GIF when no local
		/// file exists.
		/// </summary>
		public void OnClick (View clicked)
		{
			if (_State == GifState.LoadingGif)
				return;

			if (_State == GifState.Gif)
			{
				var gif = Post.Objects [0];
				var intent = new Intent (Intent.ActionView);
				intent.SetClass (Context, typeof(GifViewerActivity));
				// The viewer gets a content URI built from the first object's id.
				intent.SetData (OSMContentProvider.UriForItem (OSMContentProvider.Provided.Objects, gif.Id));
				Context.StartActivity (intent);
			}
			else
			{
				LoadAnimatedGif (true);
			}
			
		}

		void PrepareGif()
		{
			// Resetting to None lets the new binding's thumbnail callback apply its bitmap.
			_State = GifState.None;

			var gif = Post.Objects [0];

			var viewW = PlatformUtils.ConvertDipToPix (gif.GifDisplayWidth);
			var viewH = PlatformUtils.ConvertDipToPix (gif.GifDisplayHeight);

			
			// Sized from the GIF's display dips converted to pixels, as list-row parameters.
			this.LayoutParameters = new AbsListView.LayoutParams (viewW, viewH);

			//clear up any old images
			_ThumbnailView.SetImageBitmap (null);
			_PlayerView.SetImageBitmap (null);
			_ThumbnailView.Visibility = ViewStates.Invisible;
			_PlayButtonView.Visibility = ViewStates.Invisible;
			_PlayerView.Visibility = ViewStates.Invisible;
			_DownloadProgress.Visibility = ViewStates.Gone;

			// If the GIF file is already local, the non-forced load sets the state to Gif without
			// awaiting; a thumbnail arriving later is then refused because the state is no longer
			// None or Thumbnail.
			LoadThumbnail ();
			LoadAnimatedGif (false);

			if (gif.HasPendingUpload) {
				_ProgressView.Visibility = ViewStates.Visible;
				_ProgressView.ObjId = gif.Id;
			} else {
				_ProgressView.Visibility = ViewStates.Gone;
			}
		}

		void LoadThumbnail()
		{
			var gif = Post.LastObject;
			// Falls back to the GIF hash when there is no thumbnail hash. Returning false refuses
			// the bitmap when the state has moved on, the post was unbound, or the view now shows
			// another object.
			_Tracker.GetBitmapFromHash (gif.ThumbnailHash ?? gif.GifHash, 0, BlobFilter.None, _ThumbnailCancel.Token, delegate(Bitmap b, bool initial){
				if ((_State != GifState.None && _State != GifState.Thumbnail) ||
				    Post == null || gif.Id != Post.LastObject.Id)
					return false;
				
				_ThumbnailView.SetImageBitmap(b);
				_ThumbnailView.Visibility = ViewStates.Visible;
				_State = GifState.Thumbnail;
				return true;
			}, delegate(){
				_ThumbnailView.SetImageBitmap(null);
			});
		}

		async void LoadAnimatedGif(bool force)
		{
			// Captured before any await, so the catch block tests this binding's token even if the
			// view has been rebound since.
			var cancel = _RecycleCancel;
			try
			{
				var gif = Post.LastObject;
				var path = GarteviaBlobProcessor.LocalPathForBlob(gif.GifHash, BlobFilter.None);
				var exists = File.Exists(path);

				// Without force and without a cached file, only the play icon is shown, so the GIF
				// is downloaded only after a tap.
				if (!force && !exists)
					_PlayButtonView.Visibility = ViewStates.Visible;

				if (!force && !exists)
					return;

				_State = GifState.LoadingGif;

				if (!exists) {
					var blobProcessor = Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor;
					_PlayButtonView.Visibility = ViewStates.Invisible;
					_DownloadProgress.Reset ();
					path = await blobProcessor.PathForHashAsync(Post.FeedIdentifier, gif.GifHash, BlobFilter.None, true, _RecycleCancel);
					// A zero handle means the Java view was disposed during the download, so its
					// child views must not be touched.
					if (Handle == IntPtr.Zero)
						return;
					_DownloadProgress.FinishedLoading ();
				}

				// Set before the player finishes, so from here a tap opens the viewer.
				_State = GifState.Gif;

				// The second delegate clears the player's path when the tracker unloads. The
				// continuation runs only on successful completion, on the UI context, and not
				// after the recycle token is cancelled.
				_Tracker.LoadGeneric(delegate(){
					_PlayerView.SetGifPath(path, _RecycleCancel).ContinueWith(delegate(System.Threading.Tasks.Task t){
						//this part goes in task continuation to prevent setting this stuff after
						//gif view has already been removed (can cause issues)
						if (Handle == IntPtr.Zero)
							return;

						_ThumbnailView.Visibility = ViewStates.Invisible;
						_PlayButtonView.Visibility = ViewStates.Invisible;
						_PlayerView.Visibility = ViewStates.Visible;
					}, _RecycleCancel, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());
				}, delegate(){
					_PlayerView.SetGifPath(null);
				}, _RecycleCancel);
			}catch(OperationCanceledException){
			}catch(Exception e)
			{
				Logger.WriteLine("Error loading gif {0}", e);
				// Let a later tap try again, unless the cell was recycled or its view disposed.
				if (_State == GifState.LoadingGif && !cancel.IsCancellationRequested && Handle != IntPtr.Zero) {
					_State = GifState.None;
					_DownloadProgress.Visibility = ViewStates.Gone;
					_PlayButtonView.Visibility = ViewStates.Visible;
				}
			}
		}

		enum GifState
		{
			None = 0,
			Thumbnail = 1,
			LoadingGif = 2,
			Gif = 3
		}
	}
}
