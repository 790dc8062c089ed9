/*
 * Shows a video post in a feed as a centred thumbnail with a play button on top, and opens the
 * video in an outside app when it is clicked. SetPost stores the post and the recycler's
 * cancellation token, sizes the thumbnail from the post's stored dimensions and starts loading it
 * through the bitmap tracker. Cancelling the token clears Post, so bitmap callbacks that arrive
 * late are thrown away. OnClick reads the file record from storage and fetches its blob, showing a
 * progress dialog only when the blob is not already local. It then copies the file to a cleaned-up
 * name and hands it to the system with a view intent.
 */
using System;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Text.Format;
using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Core;
using static Core.FeedContentViewModel;
using Core.Html;
using Core.Model;
using Android.Net;
using Java.IO;
using Android.Util;
using System.Runtime.CompilerServices;
using Vernacular;
using Android.Support.V4.Content;

namespace App.Droid.FeedContentViews
{
	public class VideoPostView : FrameLayout, IFeedPostView, IClickable
	{
		/// <summary>
		/// Token for the current binding from the recycler; it is passed to thumbnail loads so they
		/// stop when the view is bound to another post.
		/// </summary>
		private CancellationToken _RecycleCancel;
		private ImageView _PlayButtonView;

		public VideoPostView(Context context)
			: base(context)
		{
			Init();
		}
		
		public VideoPostView(Context context, IAttributeSet attrs)
			: base(context, attrs)
		{
			Init();
		}

		public VideoPostView(Context context, IAttributeSet attrs, int defStyle)
			: base(context, attrs, defStyle)
		{
			Init();
		}

		public FeedPost Post
		{
			get;
			private set;
		}
		
		ImageView _ThumbnailView;

		/// <summary>
		/// Builds the two children once per instance. The play button is added after the thumbnail,
		/// so the FrameLayout draws it on top; its width is fixed at 60 dip and its height wraps.
		/// </summary>
		void Init()
		{
			_ThumbnailView = new ImageView(Context);
			var lp = new FrameLayout.LayoutParams(ViewGroup.LayoutParams.WrapContent, ViewGroup.LayoutParams.WrapContent);
			lp.Gravity = GravityFlags.Center;
			_ThumbnailView.LayoutParameters = lp;
			AddView(_ThumbnailView);

			var playButtonSize = PlatformUtils.ConvertDipToPix(60);
			_PlayButtonView = new ImageView(Context);
			_PlayButtonView.SetImageResource(Resource.Drawable.video_play);
			lp = new FrameLayout.LayoutParams(playButtonSize, ViewGroup.LayoutParams.WrapContent);
			lp.Gravity = GravityFlags.Center;
			_PlayButtonView.LayoutParameters = lp;

			AddView(_PlayButtonView);
		}
		public void OnClick(View clicked)
		{
			// Post.LastObject is cast to DbObj and then read again from storage by id, together
			// with its feed. Both reads happen under the storage lock.
			var objId = ((DbObj)Post.LastObject).Id;
			var ctx = Context as IContextProvider;
			DbObj file;
			Feed feed;
			lock (Core.App.Shared.Storage)
			{
				file = Core.App.Shared.Storage.GetObjectById<DbObj>(objId);
				feed = Core.App.Shared.Storage.GetObjectById<Feed>(file.FeedId);
			}
			var fileMime = file.MimeType;
			var fileHash = file.FileHash;
			var progressTitle = Catalog.GetString("Fetching file");
			var progressDesc = String.IsNullOrEmpty(file.Filename) ?
					Catalog.GetString("Please wait, your file is downloading...") :
					Catalog.Format(
						Catalog.GetString("Please wait, '{0}' is downloading...", "{0} is the name of a file you're downloading"),
							file.Filename);
			
			TaskCompletionSource<bool> dialogSource;
			// When the blob is already local, a bare completion source takes the dialog's place.
			// No progress UI appears, but the continuation below can still use the same
			// cancellation check.
			if (AppSupport.Shared.IsBlobAvailable(fileHash))
			{
				dialogSource = new TaskCompletionSource<Boolean>();
			}
			else
			{
				dialogSource = PlatformTasks.ProgressDialog(ctx, progressTitle, progressDesc, cancellable: true);
			}

			ExceptionSupport.IgnoreExceptions(AppSupport.Shared.GetBlobPath(feed.Identifier, fileHash, true)
				.ContinueWith(t =>
				{
					// If the dialog task was cancelled (the dialog is created cancellable), the
					// fetched file is not opened.
					if (!dialogSource.Task.IsCanceled)
					{

						dialogSource.TrySetResult(true);
						// Opening the file or showing an error touches views and starts
						// activities, so that work goes through DispatchAdapter rather than
						// running inside the continuation.
						new DispatchAdapter().Invoke(() =>
						{
							if (t.Status == TaskStatus.RanToCompletion)
							{

								string openPath = t.Result;
								if (!String.IsNullOrEmpty(file.Filename))
								{
									// HACK: Android (maybe just the video player?) doesn't parse the title very well,
									// so rename the file in case it's got invalid characters
									var safeFilename = Replace(file.Filename, new char[] { '\'', '"', ' ', '?', '/', '*' }, "_");
									// The cleaned name goes into the external temp folder, and an
									// earlier copy with the same name is overwritten. For example,
									// "my clip?.mp4" becomes "my_clip_.mp4".
									var tmpPath = string.Format("{0}/{1}", PlatformUtils.AppDataDirectoryExternalTmp, safeFilename);
									System.IO.File.Copy(openPath, tmpPath, true);
									openPath = tmpPath;
								}

								OpenFile(openPath, fileMime);
							}
							else if (t.Status == TaskStatus.Faulted)
							{
								// A faulted fetch shows an alert; a fetch task that was cancelled
								// falls through with no message.
								ExceptionSupport.DieOnException(
									PlatformTasks.AlertDialog(ctx,
									Catalog.GetString("Couldn't open file"),
									Catalog.GetString("Error opening this file. Are you connected to the internet?"),
									null
									));
							}
						});
					}
				}), true);


		}
		
		private bool _Registered;

		public void RegisterDispose(OmletBitmapTracker tracker)
		{            
			// Stops the same child views from being registered with the tracker again when the
			// view is reused for another post.
			if (_Registered)
				return;
			_Registered = true;
			tracker.RegisterDispose(_ThumbnailView);
			tracker.RegisterDispose(_PlayButtonView);
		}

		public void SetPost(FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler)
		{            
			RegisterDispose(tracker);
			this._RecycleCancel = cancel;
			this.Post = post;
			LayoutView(tracker);
			// Once the recycler cancels this binding, Post is cleared, so the thumbnail callback
			// below rejects bitmaps that arrive afterwards.
			cancel.Register(() => 
			{
				this.Post = null;
			});
		}

		private void LayoutView(OmletBitmapTracker tracker)
		{
			int width, height;
			IVideoObj vid = Post.LastObject;
			// If either stored dimension is zero or negative, the thumbnail fills the frame.
			// Otherwise it takes the stored values as raw pixels, for example 320 by 180.
			if (vid.ThumbnailWidth <= 0 || vid.ThumbnailHeight <= 0)
			{
				width = ViewGroup.LayoutParams.MatchParent;
				height = ViewGroup.LayoutParams.MatchParent;
			}
			else
			{
				width = vid.ThumbnailWidth;
				height = vid.ThumbnailHeight;
				
			}
			var lp = new FrameLayout.LayoutParams(width, height);
			lp.Gravity = GravityFlags.Center;
			_ThumbnailView.LayoutParameters = lp;
			
			LoadThumbnail(tracker);
		}

		private void LoadThumbnail(OmletBitmapTracker tracker)
		{
			IVideoObj vid = Post.LastObject;
			// Without a hash no request is made, and the image view keeps whatever it showed
			// before.
			if (vid.ThumbnailHash != null)
			{
				tracker.GetBitmapFromHash(vid.ThumbnailHash, 0, 0, _RecycleCancel, 
					(b, initial) =>
					{
						// Returns false to refuse the bitmap when the view has been unbound (Post
						// is null) or is now bound to a different object id.
						if (Post == null || ((DbObj)Post.LastObject).Id != vid.Id)
							return false;
						_ThumbnailView.SetImageBitmap(b);
						return true;
					},
					() => 
					{
						// The tracker's second callback empties the image view.
						_ThumbnailView.SetImageBitmap(null);
					});
			}
		}
		
		/// <summary>
		/// Splits on every separator and joins the pieces with newVal. Empty pieces are dropped, so
		/// a run of separators becomes a single replacement and separators at either end vanish: "a
		/// b'" becomes "a_b".
		/// </summary>
		string Replace(string s, char[] separators, string newVal)
		{
			var temp = s.Split(separators, StringSplitOptions.RemoveEmptyEntries);
			return string.Join(newVal, temp);
		}
		
		/// <summary>
		/// Attempt to open the given file, handling any failures gracefully
		/// </summary>
		/// <param name="filepath"></param>
		/// <param name="mimeType"></param>
		private void OpenFile(string filepath, string mimeType)
		{
			try
			{
				// Any exception from building or starting the view intent, such as no app
				// accepting the MIME type, is handled in the catch.
				var intent = new Intent(Intent.ActionView);
				intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(filepath)), mimeType);
				Context.StartActivity(intent);
			}
			catch (Exception)
			{
				// Video types get an offer to install a player from the app store. The install
				// intent is sent only when the confirmation result is true.
				if (mimeType.StartsWith("video/", StringComparison.OrdinalIgnoreCase))
				{
					var title = "Download video player?";
					var description = "No app found to open this video. Would you like to install MX Player to play it?";
					Core.ExceptionSupport.DieOnException
					(
						PlatformTasks.ConfirmationDialog(Context as IContextProvider, title, description, "Cancel", "OK", false).ContinueWith(t =>
						{
							if(t.Result)
							{
								var installIntent = new Intent(Intent.ActionView);
								installIntent.SetData(Android.Net.Uri.Parse("market://details?id=com.mxtech.videoplayer.ad"));
								Context.StartActivity(installIntent);
							}
						})
					);
				}
				else
				{
					// Any other type only gets a short toast.
					Toast.MakeText(Context, Catalog.GetString("No activity found to open this data"), ToastLength.Short).Show();
				}
			}
		}
	}
}
