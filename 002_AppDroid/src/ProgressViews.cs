/*
 * Two Android views that show blob transfer state: a text label fed by upload progress callbacks,
 * and a download spinner that appears only after a short delay. The upload view subscribes to the
 * shared progress manager whenever ObjId changes and unsubscribes when disposed. The spinner stays
 * hidden for loads that finish within the delay.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;

using Core;
using Android.Text;

namespace App.Droid {
	public class YeouijuUploadProgressView : TextView
	{
		/// <summary>
		/// Sentinel meaning no object is tracked; assigning it to ObjId drops the current
		/// subscription without registering a new one.
		/// </summary>
		public const long None = -1;
		
		long _ObjId = -1;
		
		readonly DispatchAdapter _Dispatcher = new DispatchAdapter();
		
		public YeouijuUploadProgressView(Context context) : base(context)
		{
			Initialize();
		}
		
		public YeouijuUploadProgressView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public YeouijuUploadProgressView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}
		
		/// <summary>
		/// The setter moves the subscription by removing the old id's callback before registering
		/// the new id, so a reused view never gets progress for two objects. Assigning the same id
		/// again unregisters it and then registers it again.
		/// </summary>
		public long ObjId {
			get {
				return _ObjId;
			}
			set {
				if (_ObjId != None) {
					YeouijuBlobProgressManager.Instance.UnregisterForUploadProgress(_ObjId, OnProgressUpdate);
				}
				_ObjId = value;
				if (_ObjId != None) {
					YeouijuBlobProgressManager.Instance.RegisterForUploadProgress(_ObjId, OnProgressUpdate);
				}
			}
		}

		void Initialize()
		{
			this.Text = string.Empty;
			this.SetTextColor(Color.White);
		}
		
		/// <summary>
		/// The text update goes through the dispatcher, and it is skipped once the Java peer handle
		/// has been released, so a late callback does not touch a dead view.
		/// </summary>
		void OnProgressUpdate(object sender, YeouijuBlobProgressManager.UploadProgress progress)
		{
			_Dispatcher.Invoke(() => {
				if (Handle != IntPtr.Zero) {
					this.Text = progress.ProgressString;
				}
			});
		}
		
		/// <summary>
		/// Unregisters after the base dispose so the manager no longer calls back into this view.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
			if (disposing && _ObjId != None) {
				 YeouijuBlobProgressManager.Instance.UnregisterForUploadProgress(_ObjId, OnProgressUpdate);
			}
		}
	}
	
	public class YeouijuDownloadProgressView : ProgressBar, App.Droid.FeedContentViews.IRecyclable
	{
		bool _FinishedLoading;
		bool _ModifiedVisibility;

		public YeouijuDownloadProgressView(Context context) : base(context)
		{
			Initialize();
		}
		
		public YeouijuDownloadProgressView(Context context, IAttributeSet attrs) : base(context, attrs)
		{
			Initialize();
		}

		public YeouijuDownloadProgressView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
		{
			Initialize();
		}

		void Initialize()
		{
            this.Indeterminate = true;
			SlowLoadSpinner();
		}

        /// <summary>
        /// A recycled row restarts the delayed spinner in place of whatever state the previous item
        /// left.
        /// </summary>
        public void OnRecycle()
        {
            SlowLoadSpinner();
        }

        public void FinishedLoading()
        {
            Visibility = ViewStates.Gone;
        }

        public void Reset()
        {
            Initialize();
        }

        /// <summary>
        /// Hides the bar for 100 ms and then shows it only if it is still Invisible. If
        /// FinishedLoading set it to Gone during the delay, it stays Gone, so fast loads never
        /// flash a spinner.
        /// </summary>
        async void SlowLoadSpinner()
        {
            _FinishedLoading = false;
            Visibility = ViewStates.Invisible;
            await System.Threading.Tasks.Task.Delay(100);
            if (Handle == IntPtr.Zero)
            {
                return;
            }
            if (Visibility == ViewStates.Invisible)
            {
                Visibility = ViewStates.Visible;
            }
        }
	}
}
