/*
 * Grid adapter that binds SimpleImageItem thumbnails into recycled ImojiItem views. A ViewHolder
 * attached to each view records which thumbnail URL it is showing, together with a
 * CancellationTokenSource for the load in progress. When a view is reused for a different URL, the
 * old load is canceled and a new one starts; the same, uncanceled URL is not loaded again. Each
 * view's height is set to the item's DisplayHeight so that cells follow the row heights computed
 * by the search fragment. Views, image views and holders are registered with the
 * OmletBitmapTracker for disposal.
 */
using System;
using Android.App;
using Android.Content;
using Android.Views;
using Android.Widget;

using Android.Graphics;
using Core;
using Core.CoreShared;
using System.Threading;

namespace App.Droid
{
	public class SimpleImageViewAdapter : ViewModelListAdapter<SimpleImageItem>
	{
		/// <summary>
		/// Per-view state kept in View.Tag: the image view, the URL it is bound to, and the token
		/// source for that URL's load.
		/// </summary>
		class ViewHolder : Java.Lang.Object
		{
			public ImageView ThumbnailView;
			public String ThumbnailUrl;
			public CancellationTokenSource CancellationTokenSource;

			protected override void Dispose (bool disposing)
			{
				// The holder drops its reference to the image view when it is disposed.
				ThumbnailView = null;
				base.Dispose (disposing);
			}

			public void RegisterDispose (OmletBitmapTracker tracker)
			{
				tracker.RegisterDispose (ThumbnailView);
			}

		}

        private OmletBitmapTracker _Tracker;
        /// <summary>
        /// When true, cell backgrounds are transparent; otherwise they are light gray behind the
        /// loading thumbnail.
        /// </summary>
        private bool _Transparent;

        public SimpleImageViewAdapter(ViewModelList<SimpleImageItem> items, OmletBitmapTracker tracker, bool transparent) : base(items)
        {
            _Tracker = tracker;
            _Transparent = transparent;
        }

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View view = convertView;

			ViewHolder holder;
			var image = Items[position];
			var same = false;
			if (view == null)
			{
				view = ((Activity)parent.Context).LayoutInflater.Inflate(Resource.Layout.ImojiItem, null);

				holder = new ViewHolder();
				holder.ThumbnailView = (ImageView)view.FindViewById(Resource.Id.fragment_gif_search_imageview);
                holder.ThumbnailView.LayoutParameters.Width = LinearLayout.LayoutParams.MatchParent;
                // Height comes from the item's DisplayHeight, while width fills the column.
                holder.ThumbnailView.LayoutParameters.Height = image.DisplayHeight;
				holder.ThumbnailView.SetScaleType(ImageView.ScaleType.CenterCrop);
                holder.ThumbnailUrl = image.ThumbnailUrl;
				holder.CancellationTokenSource = new CancellationTokenSource ();

				view.Tag = holder;

				// The view, its image view and its holder are all registered with the tracker so
				// their disposal is handled there.
				_Tracker.RegisterDispose (view);
				holder.RegisterDispose (_Tracker);
				_Tracker.RegisterDispose (holder);
			}
			else
			{
				holder = (ViewHolder)view.Tag;
				// The load is skipped only when the recycled view already holds this URL and its
				// load was not canceled.
				if (holder.ThumbnailUrl.Equals(image.ThumbnailUrl) == true &&
					holder.CancellationTokenSource.IsCancellationRequested == false)
					same = true;
				else
				{
					// A binding that changes URL or was canceled cancels the old load, so a late
					// bitmap cannot land in the reused cell.
					holder.CancellationTokenSource.Cancel ();
					holder.CancellationTokenSource = new CancellationTokenSource ();
					holder.ThumbnailUrl = image.ThumbnailUrl;
				}
                // Height is set again on reuse, because recycled views can land in rows of a
                // different height.
                holder.ThumbnailView.LayoutParameters.Width = LinearLayout.LayoutParams.MatchParent;
                holder.ThumbnailView.LayoutParameters.Height = image.DisplayHeight;
			}

			if (same == false)
				LoadImageThumbnail (view, image, holder);

            var color = _Transparent ? Color.Transparent : Color.LightGray;
			holder.ThumbnailView.SetBackgroundColor(color);
			view.SetBackgroundColor(color);

			return view;
		}

        private void LoadImageThumbnail(View view, SimpleImageItem image, ViewHolder holder)
        {
            if (!holder.ThumbnailUrl.Equals(((ViewHolder)view.Tag).ThumbnailUrl))
                return;
			// Loads the thumbnail with the holder's current token. The callback declines the
			// bitmap (returns false) if the holder has since been bound to another URL. The
			// failure callback clears the image.
			_Tracker.GetBitmapFromUrl (image.ThumbnailUrl, image.ThumbnailReferrerUrl, ImageSearchFragment.THUMBNAIL_HEIGHT, BlobFilter.None, holder.CancellationTokenSource.Token, (b, initial) => {

				if (!holder.ThumbnailUrl.Equals (image.ThumbnailUrl))
					return false;

				holder.ThumbnailUrl = image.ThumbnailUrl;
				holder.ThumbnailView.SetImageBitmap (b);

				return true;
			}, () => {
				holder.ThumbnailView.SetImageBitmap (null);
			});
        }
	}
}
