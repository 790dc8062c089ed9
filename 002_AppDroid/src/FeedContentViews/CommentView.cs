/*
 * Shows one comment feed post as a recyclable row: the comment text, a "re:" line and a thumbnail,
 * with a click opening the commented picture in the gallery. Init builds the views once per
 * instance. Each SetPost then registers the child views with the bitmap tracker, stores the
 * recycle token and the post, and fills the views through LayoutView. OnClick reads the same post
 * to find the parent picture.
 */
using System.Threading;

using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

using Core;
using Core.Html;
using Core.Model;
using static Core.FeedContentViewModel;

namespace App.Droid.FeedContentViews
{
    public class CommentView : RelativeLayout, IFeedPostView, IClickable
    {
        readonly int WrapMarginWidth = PlatformUtils.ConvertDipToPix(5);
        readonly int WrapMarginHeight = PlatformUtils.ConvertDipToPix(5);

        private Drawable _StubImage;
        private CancellationToken _RecycleCancel;
        private TextView _Title;
        private TextView _ReText;
        private ImageView _Thumbnail;
        private LinearLayout _CommentContent;
        private const int IdTitle = 1;
        private const int IdThumbnail = 2;
        private bool _Registered = false;
        public CommentView(Context context) : base(context) { Init(); }
        public CommentView(Context context, IAttributeSet attrs) : base(context, attrs) { Init(); }
        public CommentView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle) { Init(); }
        public FeedPost Post { get; private set; }
        public TextView _Text { get; set; }
        /// <summary>
        /// The layout is inflated without a parent and added as this view's child, so the lookups
        /// below search that inflated tree.
        /// </summary>
        private void Init()
        {
            View view = Inflate(Context, Resource.Layout.feed_content_comment, null);

            _CommentContent = view.FindViewById<LinearLayout>(Resource.Id.comment_frame);
            _ReText = view.FindViewById<TextView>(Resource.Id.comment_re_line);
            _Text = view.FindViewById<TextView>(Resource.Id.comment_text);
            _Thumbnail = view.FindViewById<ImageView>(Resource.Id.comment_thumbnail);
            _StubImage = Resources.GetDrawable(Resource.Drawable.stub_img);
            _ReText.Text = Vernacular.Catalog.GetString("re: ");
            AddView(view);
        }
		/// <summary>
		/// The flag keeps registration to once per view, although SetPost calls this on every
		/// rebind of a recycled row.
		/// </summary>
		public void RegisterDispose(OmletBitmapTracker tracker)
		{
			if (!_Registered)
			{
				_Registered = true;
				tracker.RegisterDispose(_Thumbnail);
				tracker.RegisterDispose(_Text);
			}
		}
        /// <summary>
        /// LayoutView reads Post and hands _RecycleCancel to the bitmap request, so both must be
        /// set before it runs. Cancelling the token nulls Post and empties the text.
        /// </summary>
        public void SetPost(FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler)
        {
            RegisterDispose(tracker);
            _RecycleCancel = cancel;
            Post = post;

            LayoutView(tracker);
            cancel.Register(() =>
            {
                Post = null;
                _Text.Text = string.Empty;
            });
        }

        public void OnClick(View clicked)
        {
            FeedItemParameters last = Post.LastObject;
            // A missing ParentId becomes -1, and then the click does nothing.
            long parentId = last.ParentId ?? -1;
            if (parentId >= 0)
            {
                Activity a = (Activity)Context;
                DbObj obj = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<DbObj>(parentId));
                // A parent that is absent from storage or marked deleted only produces a toast,
                // and no activity starts.
                if (obj == null || obj.Deleted)
                {
					PlatformTasks.Toast((IContextProvider)a, Vernacular.Catalog.GetString("This picture has been deleted."), false);
                    return;
                }

                Intent photoIntent = new Intent(a, typeof(SideSwipeGalleryActivity));
                photoIntent.PutExtra("zaldaria.intent.extra.OBJECT_ID", parentId);
                photoIntent.PutExtra("zaldaria.intent.extra.FEED_ID", last.FeedId);
                photoIntent.PutExtra("zaldaria.intent.extra.COMMENTS", true);
                a.StartActivityForResult(photoIntent, (int)ActivityResult.ViewPictures);
            }
        }

        /// <summary>
        /// With a thumbnail hash, the bitmap loads asynchronously at 60 dip on the long edge and is
        /// cancelled by the recycle token. The first callback shows it and the second clears the
        /// image. Without a hash, the stub drawable shows.
        /// </summary>
        private void LayoutView(OmletBitmapTracker tracker)
        {
            FeedItemParameters last = Post.LastObject;
            _Text.Text = last.DisplayText.Trim();
            if (last.DisplayThumbnailHash != null)
            {
                tracker.GetBitmapFromHash(last.DisplayThumbnailHash, PlatformUtils.ConvertDipToPix(60)
                    , BlobFilter.LongEdge, _RecycleCancel, (Bitmap b, bool initial) => { 
                    _Thumbnail.SetImageBitmap(b);
                    return true;
                }, () => { _Thumbnail.SetImageBitmap(null); });
            }
            else
            {
                _Thumbnail.SetImageDrawable(_StubImage);
            }
        }
    }
}
