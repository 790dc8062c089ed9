/*
 * Lays out one or more images of a feed post at fixed positions. Each image sits in a frame with a
 * download spinner, an optional upload badge and, for several images, comment and like icons. A
 * single image is sized from its own display size; several use PhotoAggregationHelper rectangles.
 * Image views are reused from the ViewRecycler by object id, and each carries an ImageParameters
 * tag whose id, long edge and cancellation source decide whether a reused view keeps its bitmap.
 * OnTouch records which cell a touch hit so OnClick can open the gallery there, and cancelling the
 * recycle token hands the image views back to the recycler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using Android.App;
using Android.Content;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;

using Android.Util;
using Android.Graphics;


using static Core.FeedContentViewModel;

namespace App.Droid.FeedContentViews
{
	public class ImageFlowView : FixedLayout, IClickable, IFeedPostView, View.IOnTouchListener
	{
		public FeedPost Post { get; private set; }

		PhotoAggregationHelper.AggregationResults _PhotoLayoutParams;

		/// <summary>
		/// One entry per multi-image cell, in Post.Objects order; the refresh path of
		/// LayoutMultipleImages indexes it by position, so its list must match that order and
		/// count.
		/// </summary>
		List<View> CommentaryView;

		/// <summary>
		/// Set by OnTouch and read by OnClick and LastTouchedImageView; each touch clears it first,
		/// and OnClick clears it after use.
		/// </summary>
		View _LastTouchedView;

		OmletBitmapTracker _Tracker;

		CancellationToken _RecycleCancel;
		ViewRecycler _Recycler;
		
		/// <summary>
		/// Recycler key shared by the get call in LayoutImageCell and the recycle call in SetPost's
		/// cancel callback.
		/// </summary>
		const string IMAGE_CELL_TYPE = "feedpostimage";

		/// <summary>
		/// Assigned in CreateCommentaryView so the refresh path can find the icons with
		/// FindViewById.
		/// </summary>
		const int COMMENT_ICON_ID = 1;
		const int LOVE_ICON_ID = 2;

		public ImageFlowView(Context context) : base(context) 
		{
			Init ();

		}

		public ImageFlowView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Init ();
		}

		public ImageFlowView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Init ();
		}

		void Init()
		{
			SetOnTouchListener (this);
		}

		public ImageView LastTouchedImageView
		{
			get {
				return _LastTouchedView == null ? null : ExtractImageView(_LastTouchedView);
			}
		}

		/// <summary>
		/// Only the first tracker is kept; later ones are ignored.
		/// </summary>
		public void RegisterDispose (OmletBitmapTracker tracker)
		{
			if (_Tracker == null) {
				_Tracker = tracker;
			}
		}

		public void SetPost(FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler) 
		{
			_Recycler = recycler;
			RegisterDispose (tracker);
			_RecycleCancel = cancel;
			// Cleared so PhotoLayoutParams is recomputed for the new post.
			_PhotoLayoutParams = null;
			

			Post = post;
			LayoutImages ();

			cancel.Register(delegate{
				Post = null;
				// Each child is a frame from LayoutImageCell whose first child is the image view;
				// the frame is emptied so the image view can later be added to another parent.
				for(Int32 i = ChildCount, j = 0; j < i; j++)
				{
					var child = GetChildAt(j);
					var imageView = child as ImageView;
					if (imageView == null)
					{
						
						var viewGroup = (ViewGroup)child;
						imageView = viewGroup.GetChildAt(0) as ImageView;
						viewGroup.RemoveAllViews();
					}

					if (imageView != null)
					{
						var param = imageView.Tag as ImageParameters;
						// The tag's object id goes with the view, so a later request for the same
						// object can get it back.
						_Recycler.RecycleGenericViewWithType(IMAGE_CELL_TYPE, imageView, param == null ? (long?)null : param.ObjId);
					}
				}
				RemoveAllViews();
			});

		}

		PhotoAggregationHelper.AggregationResults PhotoLayoutParams 
		{
			get {
				// Computed lazily once per binding; entry i matches Post.Objects[i].
				return _PhotoLayoutParams = _PhotoLayoutParams ?? new PhotoAggregationHelper().ComputeLayoutParameters (Post.Objects);
			}
		}

		void LayoutImages()
		{
			// The single-image path adds no comment or like icons.
			if (Post.Objects.Count == 1)
				LayoutSingleImage();
			else
				LayoutMultipleImages();
		}

		void LayoutSingleImage()
		{
			var parameters = Post.Objects [0];
			var cellW = PlatformUtils.ConvertDipToPix((Int32)Math.Round(parameters.ImageDisplayWidth));
			var cellH = PlatformUtils.ConvertDipToPix((Int32)Math.Round(parameters.ImageDisplayHeight));

			LayoutImageCell (parameters, cellW, cellH, 0, 0);
		}

		/// <summary>
		/// With no argument it builds every cell and a new CommentaryView list. With a list it only
		/// updates icon visibility; for example CommentCount 0 and LikeCount 3 hides the bubble and
		/// shows the heart.
		/// </summary>
		public void LayoutMultipleImages(List<FeedItemParameters> Objects = null)
		{
			bool setCommentaryLayout = false;
			if (Objects == null)
			{
				Objects = Post.Objects;
				CommentaryView = new List<View>();
			}else{
				setCommentaryLayout = true;
			}
			

			for(Int32 i = 0; i < Objects.Count; i++)
			{
				var obj = Objects [i];
				if (setCommentaryLayout)
				{
					View view = CommentaryView[i];
					View commentIcon = view.FindViewById(COMMENT_ICON_ID);
					commentIcon.Visibility = obj.CommentCount > 0 ? ViewStates.Visible : ViewStates.Gone;
				
					View loveIcon = view.FindViewById(LOVE_ICON_ID);
					loveIcon.Visibility = obj.LikeCount > 0 ? ViewStates.Visible : ViewStates.Gone;

					continue;
				}
				var param = PhotoLayoutParams.LayoutParameters [i];

				// Rectangle values in dips are rounded before conversion, so an X of 10.6 becomes
				// 11 dips.
				int cellWidth = PlatformUtils.ConvertDipToPix ((Int32)Math.Round (param.Width));
				int cellHeight = PlatformUtils.ConvertDipToPix ((Int32)Math.Round (param.Height));
				int cellX = PlatformUtils.ConvertDipToPix ((Int32)Math.Round (param.X));
				int cellY = PlatformUtils.ConvertDipToPix ((Int32)Math.Round (param.Y));

				var parentView = LayoutImageCell (obj, cellWidth, cellHeight, cellX, cellY);

				// Add the likes and comments icons

				View pictureCommentView = CreateCommentaryView (obj);
				pictureCommentView.LayoutParameters = new FrameLayout.LayoutParams (-2, -2, GravityFlags.Right | GravityFlags.Bottom);
				parentView.AddView (pictureCommentView);

				CommentaryView.Add(pictureCommentView);
				
			}
		}

		ViewGroup LayoutImageCell(FeedItemParameters pic, Int32 width, Int32 height, Int32 x, Int32 y)
		{
			var objId = pic.Id;

			// The recycler is asked by object id, so it may return a view that already shows this
			// object, which lets the tag check below skip a reload.
			var recycled = _Recycler.GetGenericViewForType(IMAGE_CELL_TYPE, objId);
			var imageView = recycled as ImageView;
			if (imageView == null) {
				imageView = new FixedSizeImageView(Context);
				_Tracker.RegisterDispose(imageView);
			}
			
			imageView.SetMaxWidth(width);
			imageView.SetMaxHeight(height);
			imageView.SetScaleType(ImageView.ScaleType.CenterCrop);
			var layout = new LayoutParams(width, height, x, y);
			imageView.LayoutParameters = layout;

			// A new tag starts a load. A tag for the same object, not cancelled and with a stored
			// long edge at least the new one, keeps its bitmap; for example a stored 600 with a
			// 400x300 cell gives 400, so it is kept. Otherwise the old load is cancelled and the
			// tag is retargeted.
			var sameId = false;
			var im = (ImageParameters)imageView.Tag;
			if (im == null)
			{
				im = new ImageParameters{
					ObjId = pic.Id,
					FeedId = pic.FeedId,
					LongEdge = Math.Max(width, height),
					CancellationTokenSource = new System.Threading.CancellationTokenSource()
				};
				imageView.Tag = im;

				im.DownloadProgress = new YeouijuDownloadProgressView (Context);

				im.RegisterDispose (_Tracker);
				_Tracker.RegisterDispose (im);
			} 
			else if (im.ObjId == objId && !im.CancellationTokenSource.IsCancellationRequested
				    && im.LongEdge >= Math.Max (width, height)) {
				sameId = true;
			} 
			else 
			{
				im.CancellationTokenSource.Cancel ();
				im.CancellationTokenSource = new System.Threading.CancellationTokenSource ();
				im.ObjId = pic.Id;
				im.FeedId = pic.FeedId;
				im.LongEdge = Math.Max(width, height);
				im.DownloadProgress.OnRecycle();
			}

			
			// A new frame is made on each layout and takes the cell's position parameters, while
			// the image view fills the frame.
			var parentView = new FrameLayout(Context);
			parentView.LayoutParameters = layout;

			imageView.LayoutParameters = new FrameLayout.LayoutParams (-1, -1);

			parentView.AddView(imageView);

			if (pic.HasPendingUpload) {
				if (im.UploadProgress == null) {
					im.UploadProgress = new YeouijuUploadProgressView (Context);
					_Tracker.RegisterDispose (im.UploadProgress);
				}
				var barWrapper = im.UploadProgress;
				if (!sameId)
					barWrapper.ObjId = objId;
				var barLayout = new FrameLayout.LayoutParams (-2, -2);
				barLayout.Gravity = GravityFlags.Bottom | GravityFlags.Right;
				barWrapper.LayoutParameters = barLayout;
				parentView.AddView(barWrapper);
			} else if (im.UploadProgress != null) {
				// A kept badge is given id -1 when this object has no pending upload.
				im.UploadProgress.ObjId = -1;
			}
			var spinner = im.DownloadProgress;
			var spinnerLayout = new FrameLayout.LayoutParams (-2, -2);
			spinnerLayout.Gravity = GravityFlags.Center;
			spinner.LayoutParameters = spinnerLayout;
			parentView.AddView (spinner);

			AddView(parentView);

			if (!sameId) {
				// The thumbnail is loaded scaled to the cell's long edge. The callback refuses the
				// bitmap when the tag has since moved to another object.
				_Tracker.GetBitmapFromHash(pic.ThumbnailHash, im.LongEdge, BlobFilter.LongEdge, im.CancellationTokenSource.Token, delegate(Bitmap b, bool initial) {
					if (im.ObjId != objId)
						return false;
					
					spinner.FinishedLoading ();
					imageView.SetImageBitmap (b);
					return true;
				}, delegate() {
					imageView.SetImageBitmap (null);
				});
			}
			return parentView;
		}

		View CreateCommentaryView(FeedItemParameters pic)
		{
			var container = new LinearLayout (Context);
			container.LayoutParameters = new FrameLayout.LayoutParams (-2, -2);

			Int32 iconDip = PlatformUtils.ConvertDipToPix (20);

			var commentIv = new ImageView (Context);
			commentIv.SetImageResource (Resource.Drawable.feed_bubble_small);
			commentIv.LayoutParameters = new LinearLayout.LayoutParams (iconDip, iconDip);
			commentIv.Id = COMMENT_ICON_ID;
			container.AddView (commentIv);
			commentIv.Visibility = (pic.CommentCount > 0 ? ViewStates.Visible : ViewStates.Gone);

			var loveIv = new ImageView (Context);
			loveIv.SetImageResource (Resource.Drawable.feed_heart_small);
			loveIv.LayoutParameters = new LinearLayout.LayoutParams (iconDip, iconDip);
			loveIv.Id = LOVE_ICON_ID;
			container.AddView (loveIv);
			loveIv.Visibility = pic.LikeCount > 0 ? ViewStates.Visible : ViewStates.Gone;

			return container;
		}

		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored as a View.Tag.
		/// </summary>
		public class ImageParameters : Java.Lang.Object 
		{
			public Int64 ObjId;
			public Int64 FeedId;
			public CancellationTokenSource CancellationTokenSource;
			public Int32 LongEdge;
			public YeouijuDownloadProgressView DownloadProgress;
			public YeouijuUploadProgressView UploadProgress;

			/// <summary>
			/// Drops the references to the progress views before the base dispose.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				DownloadProgress = null;
				UploadProgress = null;
				base.Dispose (disposing);
			}

			public void RegisterDispose (OmletBitmapTracker tracker)
			{
				// Only the download view is registered here; the upload view is registered when it
				// is created in LayoutImageCell.
				tracker.RegisterDispose (DownloadProgress);
			}
		}


		public bool OnTouch (View v, MotionEvent e)
		{
			_LastTouchedView = null;
			var x = (int)e.GetX ();
			var y = (int)e.GetY ();

			int len = ChildCount;
		
			var reusableRect = new Rect ();

			// Children are scanned from the last added, which is drawn on top, so the topmost cell
			// under the touch wins.
			for (var i = len - 1; i >= 0; i--) {
				var child = GetChildAt (i);
				child.GetHitRect (reusableRect);
				if (reusableRect.Contains(x, y)) {
					_LastTouchedView = ExtractImageView(child);
					break;
				}
			}

			// Returning false lets the touch continue to normal click handling, which calls
			// OnClick.
			return false;
		}

		ImageView ExtractImageView(View view)
		{
			var imageView = view as ImageView;
			if (imageView != null)
				return imageView;

			var viewGroup = view as ViewGroup;
			if (viewGroup != null) {
				return viewGroup.GetChildAt (0) as ImageView;
			}
			
			return null;
		}

		public void OnClick (View clicked)
		{
			if (_LastTouchedView == null)
				return;

			var imageView = _LastTouchedView.Tag as ImageParameters;
			_LastTouchedView = null;
			if (imageView == null)
				return;

			// The context must be an Activity, because the gallery is started for a result.
			var parent = (Activity)Context;
			var intent = new Intent (parent, typeof(SideSwipeGalleryActivity));
			intent.PutExtra ("zaldaria.intent.extra.OBJECT_ID", imageView.ObjId);
			intent.PutExtra ("zaldaria.intent.extra.FEED_ID", imageView.FeedId);
			parent.StartActivityForResult (intent, (Int32)ActivityResult.ViewPictures);
		}

		protected override void Dispose (bool disposing)
		{
			// Drops the touched view and detaches this view as its own touch listener before the
			// base dispose.
			_LastTouchedView = null;
			SetOnTouchListener(null);
			base.Dispose (disposing);
		}
	}
}
