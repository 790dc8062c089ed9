/*
 * Backs the side-swipe gallery pager over the picture list in the handler's view model, creating
 * one SideSwipeImageView per instantiated page and tracking it in _LoadedImages by position.
 * Non-current pages load only their thumbnail. The current page loads its thumbnail and then
 * upgrades to full size, and when the selection moves the previously active page is asked for its
 * thumbnail again. Every load is a continuation chain on the current synchronization context that
 * is registered with its view through AddTask, so DestroyItem can cancel and await it before the
 * view is recycled. The view model's CurrentIndex records which page is selected.
 */
using System;
using System.Collections.Generic;
using Android.Graphics.Drawables;
using Android.Graphics;
using Core.Model;
using Core;
using Android.Content.Res;
using Android.Widget;
using System.Threading.Tasks;
using System.Linq;
using Android.Support.V4.View;
using Android.Views;
using Android.Runtime;

namespace App.Droid
{
	/// <summary>
	/// Immutable holder for a sender's name, profile URL and already-formatted date, stored exactly
	/// as passed in.
	/// </summary>
	internal class SenderInfo
	{
		private string _Name;
		private string _ProfileUrl;
		private string _FormattedDate;

		public SenderInfo(string name, string profileUrl, string formattedDate)
		{
			_Name = name;
			_ProfileUrl = profileUrl;
			_FormattedDate = formattedDate;
		}

		public string FormattedDate
		{
			get { return _FormattedDate; }
		}

		public string SenderName
		{
			get { return _Name; }
		}

		public string SenderProfileUrl
		{
			get { return _ProfileUrl; }
		}
	}

	public class ImagePagerAdapter : PagerAdapter, Android.Support.V4.View.ViewPager.IOnPageChangeListener
	{
		public delegate void PageSelectedHandler(int position, Core.PictureItemParameters item);

		public event PageSelectedHandler PageSelected = (a, b) => { };

		/// <summary>
		/// Read back through _Context on each access, and every ViewModel read and write in this
		/// class goes through it.
		/// </summary>
		private SafeWeakReference _ParentReference;
		private readonly Queue<SideSwipeImageView> _RecycledViews = new Queue<SideSwipeImageView>();
		/// <summary>
		/// Views attached to the pager, keyed by page position; an entry is added in
		/// InstantiateItem and removed in DestroyItem.
		/// </summary>
		private readonly Dictionary<int, SideSwipeImageView> _LoadedImages = new Dictionary<int, SideSwipeImageView>(5);
		/// <summary>
		/// The page that gets the full-size upgrade; set in InstantiateItem for the current index
		/// and in OnPageSelected, and null when the selected page has no loaded view.
		/// </summary>
		private SideSwipeImageView _ActiveImage;
		private string _FeedKey;

		/// <summary>
		/// If selectedPictureId is not in the list the last picture is chosen, e.g. three pictures
		/// and an unknown id give InitialIndex 2, and an empty list gives -1; the result also seeds
		/// the view model's CurrentIndex.
		/// </summary>
		public ImagePagerAdapter(ISideSwipeGalleryHandler parent, long selectedPictureId, string feedKey)
		{
			_ParentReference = new SafeWeakReference(parent);
			_FeedKey = feedKey;
			Pictures = _Context.ViewModel.Pictures.Items;
			InitialIndex = Pictures.FindIndex(p => p.Id == selectedPictureId);
			if(InitialIndex < 0)
			{
				InitialIndex = Pictures.Count - 1;
			}
			_Context.ViewModel.CurrentIndex = InitialIndex;
		}

		private ISideSwipeGalleryHandler _Context
		{
			get { return _ParentReference.Target as ISideSwipeGalleryHandler; }
		}
		private List<Core.PictureItemParameters> Pictures { get; set; }
		public int InitialIndex { get; private set; }
		/// <summary>
		/// Throws until a page has become active, so it is only valid once the current page's view
		/// exists.
		/// </summary>
		public string CurrentImagePath
		{
			get 
			{
				if(_ActiveImage == null)
					throw new Exception("Active image isn't set correctly");
				return _ActiveImage.CurrentBlobPath;
			}
		}

		public override int Count
		{
			get { return Pictures.Count; }
		}

		/// <summary>
		/// InstantiateItem returns the view itself as the page key, so matching is by identity with
		/// that view.
		/// </summary>
		public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
		{
			return view == (SideSwipeImageView)@object;
		}

		/// <summary>
		/// Reuses the view already mapped to position; otherwise refills a queued view or builds a
		/// new full-screen one, inserts it at child index 0 and records it before any load starts.
		/// </summary>
		public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
		{
			SideSwipeImageView imageView;
			if (!_LoadedImages.TryGetValue(position, out imageView))
			{
				var thumbHash = Pictures[position].ThumbnailHash;
				var fullHash = Pictures[position].FullSizeHash;
				var objId = Pictures[position].Id;
				if (_RecycledViews.Count > 0)
				{
					imageView = _RecycledViews.Dequeue();
					imageView.SetImageWithVersions(position, thumbHash, fullHash, objId, _FeedKey);
				}
				else
				{
					imageView = new SideSwipeImageView(container.Context, position, thumbHash, fullHash, objId, _FeedKey);
					imageView.SetPadding(0, 0, 0, 0);
					imageView.LayoutParameters = new ViewGroup.LayoutParams(ViewGroup.LayoutParams.MatchParent, ViewGroup.LayoutParams.MatchParent);
				}
				((ImageViewPager)container).AddView(imageView, 0);
				_LoadedImages[position] = imageView;
			}
			
			// First make sure we at least have a thumbnail loaded, then load the full size for the image that is currently visible.
			if (_Context.ViewModel.CurrentIndex == position)
			{
				var loadTask = imageView.LoadImage(UpscaledTouchImageView.ScaleVersion.Thumbnail);

				var finishUpdateTask = loadTask.ContinueWith(t =>
				{
					// A canceled or disposing view is left untouched; a thumbnail that failed to
					// load leaves the spinner showing.
					if (t.IsCanceled || imageView.IsBeingDisposed)
						return;

					if (t.Result)
						imageView.HideSpinner();

					// Skips the full-size upgrade if another page became current while the
					// thumbnail was loading.
					if (_Context.ViewModel.CurrentIndex != position)
						return;

					var upgradeTask = imageView.LoadImage(UpscaledTouchImageView.ScaleVersion.Fullsize).ContinueWith(t2 =>
					{
						if (t2.IsCanceled || imageView.IsBeingDisposed)
							return;

						if (t2.Result)
							imageView.HideSpinner();
					}, TaskScheduler.FromCurrentSynchronizationContext());

					ExceptionSupport.DieOnException(upgradeTask);

					// Registering the inner task as well lets DestroyItem cancel and wait on the
					// upgrade along with the outer chain.
					imageView.AddTask(upgradeTask);
				}, TaskScheduler.FromCurrentSynchronizationContext());

				ExceptionSupport.DieOnException(finishUpdateTask);

				imageView.AddTask(finishUpdateTask);

				_ActiveImage = imageView;
			}
			else
			{
				var loadTask = imageView.LoadImage(UpscaledTouchImageView.ScaleVersion.Thumbnail).ContinueWith(t =>
				{
					if (t.IsCanceled || imageView.IsBeingDisposed)
						return;

					if (t.Result)
						imageView.HideSpinner();
				}, TaskScheduler.FromCurrentSynchronizationContext());

				ExceptionSupport.DieOnException(loadTask);

				imageView.AddTask(loadTask);
			}

			return imageView;
		}

		/// <summary>
		/// The view leaves the map and the container, its bitmap is released at once, and only
		/// after all registered tasks finish (they see IsBeingDisposed once cancelled) is it
		/// recycled, which clears its task list.
		/// </summary>
		public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
		{
			_LoadedImages.Remove(position);
			var obj = @object as SideSwipeImageView;
			((ImageViewPager)container).RemoveView(obj);
			// Get rid of the bitmap we were using
			obj.RecycleBitmap ();
			obj.CancelAllTasksAndWait ().ContinueWith (t =>
			{
				obj.Recycle ();
			});
		}
		/// <summary>
		/// Disposes every view waiting in the reuse queue until the queue is empty.
		/// </summary>
		public void ClearCache()
		{
			while (_RecycledViews.Any ())
				_RecycledViews.Dequeue ().Dispose();
		}
		#region IOnPageChangeListener implementation
		public void OnPageScrollStateChanged(int state)
		{
		}
		public void OnPageSelected(int position)
		{
			SideSwipeImageView image;
			_LoadedImages.TryGetValue(position, out image);

			// Same image? Nothing more to do.
			if (image != null && (_ActiveImage == image))
				return;

			// The previously active page is asked for its thumbnail again; if it was showing full
			// size, a successful load replaces that bitmap with the smaller one.
			if (_ActiveImage != null) 
			{
				if(!_ActiveImage.IsBeingDisposed)
				{
					var previous_image = _ActiveImage;
					var unloadTask = previous_image.LoadImage(UpscaledTouchImageView.ScaleVersion.Thumbnail).ContinueWith(t2 =>
						{
							if (t2.IsCanceled || previous_image.IsBeingDisposed)
								return;

							if (t2.Result)
								previous_image.HideSpinner();
						}, TaskScheduler.FromCurrentSynchronizationContext());
					ExceptionSupport.DieOnException(unloadTask);
					previous_image.AddTask(unloadTask);
				}
			}

			_ActiveImage = image;

			// In case we've loaded the previous and the next images, then scrolled another. We can't control when 
			// it finishes scrolling, so this is a problem that has to wait for another page scroll to solve.
			if (_ActiveImage == null)
				return;

			var loadTask = image.LoadImage(UpscaledTouchImageView.ScaleVersion.Thumbnail);
			var finishUpdateTask = loadTask.ContinueWith(t =>
				{
					if (t.IsCanceled || image.IsBeingDisposed)
						return;

					if (t.Result)
						image.HideSpinner();
					// The full-size upgrade starts as soon as the thumbnail step completes without
					// cancellation, whether or not that step succeeded.
					var upgradeTask = image.LoadImage(UpscaledTouchImageView.ScaleVersion.Fullsize).ContinueWith(t2 =>
						{
							if (t2.IsCanceled || image.IsBeingDisposed)
								return;

							if (t2.Result)
								image.HideSpinner();
						}, TaskScheduler.FromCurrentSynchronizationContext());
					ExceptionSupport.DieOnException(upgradeTask);
					image.AddTask(upgradeTask);
				}, TaskScheduler.FromCurrentSynchronizationContext());

			ExceptionSupport.DieOnException(finishUpdateTask);

			image.AddTask(finishUpdateTask);

			// CurrentIndex changes only once a loaded view is found, and PageSelected then
			// receives the picture at the new position.
			_Context.ViewModel.CurrentIndex = position;

			PageSelected(position, Pictures[_Context.ViewModel.CurrentIndex]);
		}

		public void OnPageScrolled(int position, float positionOffset, int positionOffsetPixels)
		{
		}
		#endregion

		/// <summary>
		/// When disposing is true, after the base dispose the queued views and then the attached
		/// views are disposed and the map is emptied.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);

			if (disposing)
			{
				ClearCache();
				foreach(var v in _LoadedImages.Values)
				{
					v.Dispose();
				}
				_LoadedImages.Clear();
			}
		}
	}

}
