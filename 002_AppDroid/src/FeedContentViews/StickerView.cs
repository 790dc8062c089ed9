/*
 * Shows a sticker image sized from the post's last object and loads its bitmap through the tracker
 * by thumbnail hash, scaled to the longer side. SetPost stores the recycle token and lays out the
 * view. The token's callback clears Post so that a bitmap arriving late is refused.
 */
using System;
using System.Threading;
using Android.Content;
using Android.Util;
using Android.Graphics;
using Core;
using static Core.FeedContentViewModel;



namespace App.Droid.FeedContentViews
{
	public class StickerView : FixedSizeImageView, IFeedPostView
	{
		public FeedPost Post { get; private set; }

		CancellationToken _RecycleCancel;
		

		bool _Registered;

		public StickerView (Context context) : base(context) 
		{
			Init ();
		}

		public StickerView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Init ();
		}

		public StickerView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Init ();
		}

		void Init()
		{
			SetBackgroundColor (Color.Transparent);
		}

		public void RegisterDispose(OmletBitmapTracker tracker)
		{
			if (!_Registered) {
				_Registered = true;
			}
		}

		public void SetPost(FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler)
		{
			RegisterDispose (tracker);
			_RecycleCancel = cancel;
			Post = post;
			LayoutView (tracker);

			cancel.Register(delegate{
				Post = null;
			});
		}

		void LayoutView(OmletBitmapTracker tracker)
		{
			var sticker = Post.LastObject;

			var bytes = sticker.ThumbnailHash;

			var w = PlatformUtils.ConvertDipToPix (sticker.StickerDisplayWidth);
			var h = PlatformUtils.ConvertDipToPix (sticker.StickerDisplayHeight);
			
			// The existing layout parameters are changed in place, so the view needs parameters
			// before SetPost is called.
			var layoutParams = LayoutParameters;
			layoutParams.Width = w;
			layoutParams.Height = h;
			LayoutParameters = layoutParams;
		
			// The recycle token cancels the request. The callback refuses the bitmap once the post
			// is unbound or now holds another sticker, and the second delegate clears the image.
			tracker.GetBitmapFromHash(bytes, Math.Max(w, h), BlobFilter.LongEdge, _RecycleCancel, delegate(Bitmap b, bool initial){
				if (Post == null || sticker.Id != Post.LastObject.Id)
					return false;
				SetImageBitmap(b);
				return true;
			}, delegate() {
				SetImageBitmap (null);	
			});
		}
	}
}
