/*
 * Shows a file post as an italic "Click to open file" label and, on click, fetches the file's blob
 * and hands it to another app for viewing. OnClick looks the object and its feed up in shared
 * storage, shows a progress dialog only when the blob isn't stored locally yet, then waits for
 * GetBlobPath. When the blob arrives it may be copied under its own file name, and OpenFile
 * launches a view intent for it. SetPost binds the view to a post, and the recycle token clears
 * Post when the view is reused.
 */
using System;
using System.Threading;
using Android.Content;
using Android.Graphics;
using Android.Media;
using Android.Net;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;
using static Core.FeedContentViewModel;
using Core.Util;
using Java.IO;
using Java.Net;
using System.Threading.Tasks;
using System.IO;
using Vernacular;

namespace App.Droid.FeedContentViews
{
	public class FileView : TextView, IFeedPostView, IClickable
	{
		public FileView (Context context) : base (context)
		{
			Init ();
		}

		public FileView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Init ();
		}

		public FileView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Init ();
		}

		public FeedPost Post { get; private set; }

		private void Init ()
		{
			this.SetBackgroundColor (Color.Transparent);
		}

		public void OnClick (View clicked)
		{
			// Post must still be bound here, because recycle cancellation sets it to null.
			var objId = Post.LastObject.Id;
			var ctx = Context as Core.Html.IContextProvider;
			Core.Model.Feed feed;
			Core.Model.DbObj file;

			// Both lookups run under one lock on the shared storage, so the file object and its
			// feed are read together; the feed supplies the identifier that GetBlobPath needs.
			lock (Core.App.Shared.Storage) {
				file = Core.App.Shared.Storage.GetObjectById<Core.Model.DbObj>(objId);
				feed = Core.App.Shared.Storage.GetObjectById<Core.Model.Feed>(file.FeedId);
			}
			var mimeType = file.MimeType;
			var fileHash = file.FileHash;
			var caption = Catalog.GetString("Fetching file");
			var message = string.IsNullOrEmpty(file.Filename) ? Catalog.GetString("Please wait, your file is downloading...")
				: Catalog.Format(Catalog.GetString("Please wait, '{0}' is downloading..."), file.Filename);
			TaskCompletionSource<bool> dialogSource;
			// A local blob needs no waiting UI, so a plain completion source that no one shows
			// stands in for the dialog, and the code below treats both cases the same way.
			if (AppSupport.Shared.IsBlobAvailable(fileHash)) {
				dialogSource = new TaskCompletionSource<bool>();
			} else {
				dialogSource = PlatformTasks.ProgressDialog(ctx, caption, message, true);
			}
			
			var asyncOps = AppSupport.Shared.GetBlobPath(feed.Identifier, fileHash, true)
				.ContinueWith(t => {
					// If the user cancelled the progress dialog, the result is dropped and nothing
					// opens, even when the download succeeded.
					if (!dialogSource.Task.IsCanceled) {
						dialogSource.TrySetResult(true);
						new DispatchAdapter().Invoke(() => {
							if (t.Status == TaskStatus.RanToCompletion) {
								string filepath = t.Result;
								if (!string.IsNullOrEmpty(file.Filename)) {
									// Each run of quotes, spaces, '?', '/' or '*' becomes one
									// underscore. For example, "my file?.pdf" gives
									// "my_file_.pdf".
									var fileName = Replace(file.Filename, new [] { '\'', '"', ' ', '?', '/', '*'}, "_");
									string nameWithExt = $"{PlatformUtils.AppDataDirectoryExternalTmp}/{fileName}";
									// The blob path carries no readable name or extension, so the
									// file is copied into the external temp directory under its
									// real name, replacing an older copy with that name, and the
									// receiving app opens the copy.
									System.IO.File.Copy(filepath, nameWithExt, overwrite: true);
									filepath = nameWithExt;
								}

								OpenFile(filepath, mimeType);
							} else if (t.Status == TaskStatus.Faulted) {
								// A faulted fetch shows an alert. Any other non-completed status,
								// such as a cancelled task, ends silently.
								PlatformTasks.AlertDialog(ctx, Catalog.GetString("Couldn't open file"),
									Catalog.GetString("Error opening this file. Are you connected to the internet?")).DieOnException();
							}
						});
					}
				});
			asyncOps.IgnoreExceptions();
		}

		private bool _Registered;

		public void RegisterDispose (OmletBitmapTracker tracker)
		{
			if (!_Registered) {
				_Registered = true;
			}
		}

		private CancellationToken _RecycleCancel;

        public void SetPost(FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler) 
		{
			RegisterDispose (tracker);
			_RecycleCancel = cancel;
			Post = post;
			LayoutView (tracker);

			cancel.Register (delegate {
				Post = null;
			});
		}

		private void LayoutView (OmletBitmapTracker tracker)
		{
			Text = Catalog.Format(Catalog.GetString ("Click to open file '{0}'"), Post.LastObject.Filename);
			SetTypeface (null, TypefaceStyle.Italic);
		}

		private string Replace(string s, char[] separators, string newVal)
		{
			string[] temp;

			// RemoveEmptyEntries drops empty pieces, so separators at the start or end vanish and
			// repeated ones collapse. For example, "'a''b'" splits into "a" and "b" and joins as
			// "a_b".
			temp = s.Split(separators, StringSplitOptions.RemoveEmptyEntries);
			return String.Join(newVal, temp);
		}

		/// <summary>
		/// Any exception thrown while starting the view activity falls through to the fallback
		/// below.
		/// </summary>
		private void OpenFile(string filepath, string mimeType) {
			try
			{
                Intent intent = new Intent(Intent.ActionView);
                intent.SetDataAndType(Android.Net.Uri.FromFile(new Java.IO.File(filepath)), mimeType);
                Context.StartActivity(intent);
			} 
			catch (Exception)
			{
				// For video types, the user is offered a store page for a video player. For any
				// other type, a short toast is shown.
				if (mimeType.StartsWith("video/", StringComparison.OrdinalIgnoreCase))
                {
                    string title = "Download video player?";
					string message = "No app found to open this video. Would you like to install MX Player to play it?";
                    PlatformTasks.ConfirmationDialog(Context as Core.Html.IContextProvider, title, message, "Cancel", "OK").ContinueWith((t) =>
                    {
                        if (t.Result)
                        {
                            Intent intent = new Intent(Intent.ActionView);
                            intent.SetData(Android.Net.Uri.Parse("market://details?id=com.mxtech.videoplayer.ad"));
                            Context.StartActivity(intent);
                        }
                    }).DieOnException();
				}
				else 
				{
                    Android.Widget.Toast.MakeText(Context, Catalog.GetString("No activity found to open this data"), Android.Widget.ToastLength.Short).Show();
				}
			}
		}
	}
}
