/*
 * Wraps a zoomable image in a layout with a centered spinner, and the spinner stays visible until
 * a load reports success. Loads run on the thread pool with one shared cancellation token. Callers
 * register each follow-up task through AddTask, so CancelAllTasksAndWait can cancel the token and
 * return a task that completes when every registered task has completed. After cancellation the
 * view counts as being disposed, and any further load returns an already-canceled task.
 */
using System;
using Android.Content;
using Android.Views;
using Android.Widget;
using System.Threading.Tasks;
using System.Threading;
using System.Collections.Generic;
using Android.Graphics;
using Core;
using Android.Runtime;
using Java.Lang;

namespace App.Droid
{
	public class SideSwipeImageView : RelativeLayout
	{
		private UpscaledTouchImageView _UpscaledImageView;
		private ProgressBar _ProgressBar;
		/// <summary>
		/// Cancelled by CancelAllTasksAndWait and never reset; IsBeingDisposed reads its state.
		/// </summary>
		private readonly CancellationTokenSource _CancellationSource = new CancellationTokenSource();
		private List<Task> _TaskList = new List<Task>();
		private string _FeedKey;
		public long PictureObjId;

		public SideSwipeImageView(Context context, long imageTag, byte[] thumbHash, byte[] fullHash, long pictureObjId, string feedKey) : base(context)
		{
			_FeedKey = feedKey;
			this.LayoutParameters = new ViewGroup.LayoutParams (ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			_UpscaledImageView = new UpscaledTouchImageView (context, imageTag, thumbHash, fullHash, feedKey);
			_UpscaledImageView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
			PictureObjId = pictureObjId;
			_ProgressBar = new ProgressBar(context);
			_ProgressBar.Indeterminate = true;
			AddView(_ProgressBar);

			AddView(_UpscaledImageView);

			this.SetGravity(GravityFlags.Center);

			ShowSpinner();
		}

		/// <summary>
		/// Shares the lock taken by CancelAllTasksAndWait, so a task registered after cancellation
		/// throws; tasks must be added before the view is cancelled.
		/// </summary>
		public void AddTask(Task task)
		{
			lock(_TaskList)
			{
				_TaskList.Add(task);
				if(_CancellationSource.IsCancellationRequested)
					throw new System.Exception("Invalid calling order");
			}
		}

		public Task CancelAllTasksAndWait()
		{
			lock(_TaskList)
			{
				_CancellationSource.Cancel();
				return Task.WhenAll(_TaskList);
			}
		}

		public bool IsBeingDisposed
		{
			get { return _CancellationSource.IsCancellationRequested; }
		}

		public void ShowSpinner()
		{
			_UpscaledImageView.Visibility = ViewStates.Gone;
			_ProgressBar.Visibility = ViewStates.Visible;
		}

		public void HideSpinner()
		{
			_UpscaledImageView.Visibility = ViewStates.Visible;
			_ProgressBar.Visibility = ViewStates.Gone;
		}

		public string CurrentBlobPath
		{
			get { return _UpscaledImageView.BlobPath; }
		}

		/// <summary>
		/// A canceled view returns a canceled task so continuations take their IsCanceled branch,
		/// and the spinner is shown only while nothing is loaded yet.
		/// </summary>
		public Task<bool> LoadImage(UpscaledTouchImageView.ScaleVersion scaleVersion)
		{
			if (_CancellationSource.IsCancellationRequested)
			{
				var completion = new TaskCompletionSource<bool>();
				completion.SetCanceled();
				return completion.Task;
			}
			
			if(_UpscaledImageView.LoadedVersion == UpscaledTouchImageView.ScaleVersion.None)
				ShowSpinner();
			return Task.Run(() => _UpscaledImageView.LoadImage(scaleVersion, _CancellationSource.Token));
		}

		public void SetImageWithVersions(long tag, byte[] thumbnailHash, byte[] fullsizeHash, long pictureObjId, string feedKey)
		{
			PictureObjId = pictureObjId;
			_UpscaledImageView.SetImageWithVersions(tag, thumbnailHash, fullsizeHash, feedKey);
			_FeedKey = feedKey;
		}

		/// <summary>
		/// Clears the task list and releases the inner image's bitmap and hashes; Dispose runs this
		/// too.
		/// </summary>
		public void Recycle()
		{
			_TaskList.Clear();
			_UpscaledImageView.Recycle();
		}

		public void RecycleBitmap()
		{
			_UpscaledImageView.Recycle ();
		}

		protected override void Dispose (bool disposing)
		{
			Recycle();
			
			base.Dispose (disposing);
		}
	}
}
