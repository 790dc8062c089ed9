/*
 * Binds FeedListItemParameters rows to Android list item views, reusing recycled views through a
 * ViewHolder kept in each view's Tag. GetView either inflates a fresh nearby-shortcut row or fills
 * a feed row. For a feed row it highlights the row whose FeedId equals SelectionId, remembers that
 * row in SelectedView, and starts a thumbnail load through the OmletBitmapTracker. Each holder
 * carries an Id and a CancellationTokenSource. When a view is rebound to another row, its pending
 * load is cancelled and the load callbacks compare the view's current Id with the requested one,
 * so late bitmaps are dropped. Created views and holders are passed to the tracker's
 * RegisterDispose.
 */
using System;

using Android.Views;
using Android.Views.Animations;
using Android.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Graphics;
using Android.Runtime;
using Android.App;
using System.Threading;
using Android.Util;

using Android.Graphics.Drawables;

using Core.Model;
using static Core.AppModel.AppStorageContext;
using static Core.FeedsViewModelList;
using Core;

namespace App.Droid
{	
	public class FeedListItemAdapter: ViewModelListAdapter<Core.FeedsViewModelList.FeedListItemParameters>
	{
		/// <summary>
		/// Shared bitmap loader; the views, holders and child widgets created here are handed to
		/// its RegisterDispose.
		/// </summary>
		private readonly OmletBitmapTracker _Tracker;

		public FeedListItemAdapter(ViewModelList<FeedListItemParameters> items, OmletBitmapTracker tracker, long selectedId = -1)
			:base(items)
		{
			_Tracker = tracker;
			// -1 is the default when no selected feed is passed in.
			this.SelectionId = selectedId;
		}
			
		public long SelectionId { get; set; }
		public View SelectedView { get; set; }

		/// <summary>
		/// Setting a background resource can replace the view's padding with the drawable's own
		/// padding, so the four values are saved first and restored after the swap.
		/// </summary>
		public void SetBackgroundResourcePreservePadding(View view, int resId)
		{
			int left = view.PaddingLeft;
			int right = view.PaddingRight;
			int top = view.PaddingTop;
			int bottom = view.PaddingBottom;

			view.SetBackgroundResource(resId);
			view.SetPadding(left, top, right, bottom);
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var activity = (Activity)parent.Context;

			var view = convertView;
			ViewHolder holder;
			var feed = Items[position];

			bool skipSetThumbail = false;

			// Shortcut rows ignore convertView and are always inflated anew; IsNearbyShortcut
			// marks the holder so the feed path below will not reuse this view.
			if (feed.IsNearbyShortcut)
			{
				view = ((Activity)parent.Context).LayoutInflater.Inflate(Resource.Layout.listitem_nearby_shortcut, null); 

				holder = new ViewHolder();
				holder.IsNearbyShortcut = true;

				var title = view.FindViewById<TextView>(Resource.Id.feed_title);
				title.Text = feed.SafeFeedName;

				var content = view.FindViewById<TextView>(Resource.Id.content);
				content.Text = feed.ObjMessage;

				var go = view.FindViewById<TextView>(Resource.Id.go);
				go.Text = feed.Go;

				_Tracker.RegisterDispose(view);
				_Tracker.RegisterDispose(title);
				_Tracker.RegisterDispose(content);
				_Tracker.RegisterDispose(go);
				_Tracker.RegisterDispose(holder);

				view.Tag = holder;
				return view;
			}

			// A null convertView, or one left over from a shortcut row, lacks the feed row's
			// children, so a full feed layout is inflated and its holder built.
			if (view == null || ((ViewHolder)view.Tag).IsNearbyShortcut)
			{
				view = activity.LayoutInflater.Inflate(Resource.Layout.listitem_feed, null);
				holder = new ViewHolder();
				holder.Icon = view.FindViewById<ImageView>(Resource.Id.feed_icon);
				holder.Content = view.FindViewById<TextView>(Resource.Id.content);
				holder.Unread = view.FindViewById<TextView>(Resource.Id.unread_count);
				holder.Favorite = view.FindViewById(Resource.Id.favorite_icon);
				holder.Time = view.FindViewById<TextView>(Resource.Id.time_text);
				holder.Title = view.FindViewById<TextView>(Resource.Id.feed_title);
				holder.PeopleCount = view.FindViewById<PeopleCountView>(Resource.Id.feed_people_count);
				holder.MuteIcon = view.FindViewById<ImageView>(Resource.Id.mute_icon);
				holder.BroadcastIcon = view.FindViewById<ImageView>(Resource.Id.broadcast_icon);
				holder.IconWrapper = view.FindViewById<RelativeLayout>(Resource.Id.feed_icon_wrapper);
				// 90 ms fade-in, played by the thumbnail callbacks the first time an icon appears.
				holder.Fade = new AlphaAnimation(0f, 1f) { Duration = 90, FillAfter = true };
				view.Tag = holder;
				holder.CancellationTokenSource = new CancellationTokenSource();
				// The icon wrapper starts cleared and stays hidden until a thumbnail callback
				// runs.
				holder.IconWrapper.StartAnimation(Core.PlatformUtils.ClearAlphaAnimation);
				holder.RegisterDispose(_Tracker);
				_Tracker.RegisterDispose(holder);
				_Tracker.RegisterDispose(view);
			}
			else
			{
				holder = (ViewHolder)view.Tag;

				// The reload is skipped only when the recycled view already shows this feed with
				// the same thumbnail hash and its load was not cancelled. Otherwise the icon is
				// cleared and the old load is cancelled. A new token source is then created for
				// the next request.
				if (holder.Id == feed.FeedId 
					&& CommonUtils.ByteArraysEqual(holder.ThumbnailHash, feed.FeedThumbnail)
					&& !holder.CancellationTokenSource.IsCancellationRequested)
					skipSetThumbail = true;
				else
				{
					holder.IconWrapper.StartAnimation(Core.PlatformUtils.ClearAlphaAnimation);
					holder.CancellationTokenSource.Cancel();
					holder.CancellationTokenSource = new CancellationTokenSource();
				}
			}

			holder.IsNearbyShortcut = false;

			//Selection appearance.
			if (feed.FeedId == this.SelectionId)
			{
				// The previously selected row is reset to the normal background before this view
				// takes the selection.
				if (this.SelectedView != null)
					this.SelectedView.SetBackgroundResource(Resource.Drawable.bgd_arena_background);
				this.SelectedView = view;
				view.SetBackgroundResource(Resource.Drawable.listitem_feed_selected);
			}
			else
			{
				view.SetBackgroundResource(Resource.Drawable.bgd_arena_background);
			}
				
            // Suggested chats store the negated member id, which is the tag LoadContactThumbnail
            // compares against (-contact.Id).
            holder.Id = feed.IsSuggestedChat ? -feed.SuggestedChatMember.Id : feed.FeedId;
			holder.Timestamp = feed.RenderableTime.HasValue ? feed.RenderableTime.Value : 0;
			holder.Title.Text = feed.SafeFeedName;
			holder.Time.Text = feed.DisplayDate;

			if (feed.IsSuggestedChat || feed.MemberCount == 0)
			{
				holder.PeopleCount.Visibility = ViewStates.Gone;
			}
			else
			{
				holder.PeopleCount.PeopleCount = feed.MemberCount;
				holder.PeopleCount.Visibility = ViewStates.Visible;
			}

			//Show mute flag appropriately.
			if (!Feed.IsPushEnabledValue(feed.Acceptance))
			{
				holder.MuteIcon.Visibility = ViewStates.Visible;
			}
			else
			{
				holder.MuteIcon.Visibility = ViewStates.Gone;
			}

			//Show broadcast flag appropriately.
			if (feed.Broadcasting)
			{
				holder.BroadcastIcon.Visibility = ViewStates.Visible;
			}
			else
			{
				holder.BroadcastIcon.Visibility = ViewStates.Gone;
			}

			// ObjMessage may contain the sender name wrapped in <b> tags. The tags are stripped
			// and a bold span is laid over the name instead. Example: sender "Ann" and message
			// "<b>Ann</b>: hi" give index 0, the text "Ann: hi", and bold over characters 0 to 3.
			// The index is taken before the replace, which stays valid because the text before the
			// first match does not change.
			var senderPrefix = string.Format("<b>{0}</b>", feed.SenderName);
			var newMsg = feed.ObjMessage;
			var senderNameIndex = newMsg.IndexOf(senderPrefix);
			if (senderNameIndex >= 0)
			{
				newMsg = newMsg.Replace(senderPrefix, feed.SenderName);
				var str = new SpannableString(newMsg);
				var bss = new StyleSpan(TypefaceStyle.Bold);
				str.SetSpan(bss, senderNameIndex, senderNameIndex + feed.SenderName.Length, 0);
				bss.Dispose();
				holder.Content.SetText(str, TextView.BufferType.Spannable);
				str.Dispose();
			}
			else
			{
				var str = new SpannableString(newMsg);
				holder.Content.SetText(str, TextView.BufferType.Spannable);
				str.Dispose();
			}

			// Favorite rows show the favorite icon and use the favorite badge background. Padding
			// is preserved so the unread count text keeps its place.
			if (holder.IsFavorite == null || holder.IsFavorite != feed.Favorite)
			{
				if (feed.Favorite)
				{
					holder.Favorite.Visibility = ViewStates.Visible;
					SetBackgroundResourcePreservePadding(holder.Unread, Resource.Drawable.listitem_feed_unread_count_favorite);
				}
				else
				{
					holder.Favorite.Visibility = ViewStates.Gone;
					SetBackgroundResourcePreservePadding(holder.Unread, Resource.Drawable.listitem_feed_unread_count);
				}
			}

			if (feed.UnreadCount > 0)
			{
				holder.Unread.Text = feed.UnreadCount.ToString();
				holder.Unread.Visibility = ViewStates.Visible;
			}
			else
			{
				holder.Unread.Visibility = ViewStates.Gone;
			}

			// Contact thumbnails are requested on every bind. Feed thumbnails honour
			// skipSetThumbail.
			if (feed.IsSuggestedChat)
			{
				holder.ThumbnailHash = feed.SuggestedChatMember.ThumbnailHash;
				LoadContactThumbnail(view, holder, feed.SuggestedChatMember);
			}
			else
			{
				holder.ThumbnailHash = feed.FeedThumbnail;
				if (!skipSetThumbail)
					LoadFeedThumbnail(view, holder, feed);
			}

			return view;
		}

		/// <summary>
		/// The requested width comes from the icon's layout width. A non-positive value, such as
		/// MATCH_PARENT or WRAP_CONTENT, falls back to 60 dp. Exceptions thrown by the request are
		/// swallowed, which leaves the icon cleared.
		/// </summary>
		private void LoadFeedThumbnail(View v, ViewHolder holder, FeedListItemParameters feed)
		{           
            var tag = feed.FeedId;
            var width = holder.Icon.LayoutParameters.Width;
			if (width <= 0)
				width = Core.PlatformUtils.ConvertDipToPix (60);
            try
            {
                _Tracker.GetFeedIconBitmapFromHash(feed.Identifier, feed.FeedThumbnail, width, Core.BlobFilter.LongEdge, holder.CancellationTokenSource.Token, 
                    (b, initial) =>
                {
					// tag was captured when the request was made. If the view has since been
					// rebound to another row, returning false leaves the bitmap unused.
					if (((ViewHolder)v.Tag).Id != tag)
                        return false;

                    holder.Icon.SetImageBitmap(b);
                    // When initial is true the fade plays; otherwise ClearAlphaAnimationOn is
                    // started instead.
                    if (initial)
                        holder.IconWrapper.StartAnimation(holder.Fade);
                    else
                        holder.IconWrapper.StartAnimation(Core.PlatformUtils.ClearAlphaAnimationOn);
                    return true;
                },
                () =>
                {
                    // The second callback stops any running fade and blanks the icon.
                    holder.Fade.Cancel();
                    holder.Icon.SetImageBitmap(null);
                });
            }
            catch (Exception)
            {
			}
		}

		/// <summary>
		/// Works like LoadFeedThumbnail, but loads a profile bitmap with the Circle filter and
		/// checks against -contact.Id.
		/// </summary>
		private void LoadContactThumbnail(View v, ViewHolder holder, ContactItemParameters contact)
		{            
            var tag = -contact.Id;
            var width = holder.Icon.LayoutParameters.Width;
			if (width <= 0)
				width = Core.PlatformUtils.ConvertDipToPix (60);
            try
            {
			_Tracker.GetProfileBitmapFromHash(contact.ThumbnailHash, width, BlobFilter.Circle, holder.CancellationTokenSource.Token, (b, initial) =>
			{
				if (((ViewHolder)v.Tag).Id != tag)
                    return false;

                holder.Icon.SetImageBitmap(b);
                if (initial)
                    holder.IconWrapper.StartAnimation(holder.Fade);
                else
                    holder.IconWrapper.StartAnimation(Core.PlatformUtils.ClearAlphaAnimationOn);
                    return true;
			}, () =>
			{
				holder.Fade.Cancel();
				holder.Icon.SetImageBitmap(null);
			}, false);
            }
            catch (Exception)
            {
            }
		}

		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in View.Tag.
		/// </summary>
		class ViewHolder: Java.Lang.Object
		{
			/// <summary>
			/// Row identity used for the skip check and by the thumbnail callbacks: the FeedId, or
			/// the negated member id for suggested chats.
			/// </summary>
			public long Id;
			public long Timestamp;
			public ImageView Icon;
			public byte[] ThumbnailHash;
			public TextView Title, Time;
			public ImageView MuteIcon;
			public ImageView BroadcastIcon;
			public PeopleCountView PeopleCount { get; set; }
			public TextView Content, Unread;
			public View Favorite;
			public CancellationTokenSource CancellationTokenSource;
			public bool? IsFavorite;
			public AlphaAnimation Fade;
			public RelativeLayout IconWrapper;
			public bool IsNearbyShortcut;

			/// <summary>
			/// Drops the references to child views and the fade before the base disposal.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				Icon = null;
				Title = null;
				Time = null;
				Content = null;
				Unread = null;
				Favorite = null;
				Fade = null;
				IconWrapper = null;
				base.Dispose(disposing);
			}

			public void RegisterDispose(OmletBitmapTracker tracker)
			{
				tracker.RegisterDispose(Icon);
				tracker.RegisterDispose(Title);
				tracker.RegisterDispose(Content);
				tracker.RegisterDispose(Unread);
				tracker.RegisterDispose(Favorite);
				tracker.RegisterDispose(Fade);
				tracker.RegisterDispose(IconWrapper);
			}
		}
	}
}
