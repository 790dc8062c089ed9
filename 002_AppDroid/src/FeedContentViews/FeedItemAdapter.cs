/*
 * Binds a list of feed posts to Android list rows. GetView picks a row layout from the post's
 * alignment and keeps the row's child views in a ViewHolder stored on the row's Tag. When a
 * recycled row still shows the same post, it keeps the row as it is. Otherwise it cancels the
 * holder's pending loads, returns the old inner body to the ViewRecycler and builds a new body
 * with a per-type Get...View helper. Each helper first asks the recycler for a view of its type
 * and creates one only when none comes back, registering new views with the bitmap tracker for
 * disposal. Like, long-press and avatar clicks find the holder through the clicked view's parents
 * and act on the fragment, which is reached through a weak reference.
 */
namespace App.Droid.FeedContentViews
{
	/// <summary>
	/// Its items are the fragment view model's Posts list, and Items[position] is read directly by
	/// GetView, GetItemViewType and GetPost.
	/// </summary>
	class FeedItemAdapter : ViewModelListAdapter<Core.FeedContentViewModel.FeedPost>
	{
		/// <summary>
		/// Pool of inner body views keyed by post type. GetView fills it when a row is rebound to a
		/// different post, and the Get...View helpers draw from it.
		/// </summary>
		private readonly ViewRecycler _Recycler;
		/// <summary>
		/// Held weakly so the adapter does not keep the fragment reachable. Context returns null
		/// once the fragment has been collected.
		/// </summary>
		private readonly Core.SafeWeakReference _ContextReference;
		/// <summary>
		/// Gives one view type per alignment name. Android requires every value from
		/// GetItemViewType to be below this count, and that method casts the alignment to int, so
		/// the enum values must run from 0 to count minus 1.
		/// </summary>
		static int _ViewTypeCount = System.Enum.GetNames(typeof(Core.FeedContentViewModel.FeedItemAlignment)).Length;
		/// <summary>
		/// Loads avatar bitmaps and is handed every created view, row and holder through
		/// RegisterDispose. It is also passed on to each inner view's SetPost.
		/// </summary>
		private OmletBitmapTracker _Tracker;

		/// <summary>
		/// AutoLink starts as true. A caller can turn it off before rows are drawn, and each
		/// GetView reads it again.
		/// </summary>
		public FeedItemAdapter(FeedContentFragment context, OmletBitmapTracker tracker)
			: base(context.ViewModel.Posts)
		{
			_Recycler = new ViewRecycler();
			_Tracker = tracker;
			_ContextReference = new Core.SafeWeakReference(context);
			AutoLink = true;
		}
		
		/// <summary>
		/// When true, text and comment bodies get AutoLinkMask All and a Linkify pass. When false,
		/// the mask is set to None so that recycled views drop links from earlier bindings.
		/// </summary>
		public bool AutoLink {get; set;}
		public bool IsPlaygroundFeed;
		
		/// <summary>
		/// Yields null after the fragment has been collected, because the weak reference's target
		/// is gone and the as cast then gives null.
		/// </summary>
		private FeedContentFragment Context { get { return _ContextReference.Target as FeedContentFragment; } }
		
		/// <summary>
		/// Per-row cache stored in the row's Tag, which is why it derives from Java.Lang.Object.
		/// PostId, ObjectCount and the token source decide whether a recycled row can be kept
		/// unchanged. LikeCount, SelfLikeCount, SelfLiked and SenderNameText mirror what the views
		/// last showed, so equal values skip the view updates.
		/// </summary>
		private class ViewHolder : Java.Lang.Object
		{
			/// <summary>
			/// Set to 0 while a row is being rebound and then to the new post's id. The avatar
			/// callback compares against this value to drop stale bitmaps.
			/// </summary>
			public long PostId;
			/// <summary>
			/// List position of the bound post, used by the long-click handler to fetch the post
			/// through GetPost.
			/// </summary>
			public int Position;
			public long Timestamp;
			public string ObjType;
			public int ObjectCount;
			public Android.Widget.ImageView Avatar;
			public Android.Widget.TextView SenderName;
			public long SenderId;
			public Android.Widget.TextView Time;
			public Android.Views.ViewGroup Content;
			public Android.Views.View InnerContent;
			public LikeButtonView LikeButton;
			public Android.Widget.TextView LikeText;
			/// <summary>
			/// Cancelled and replaced whenever the row switches to another post, so avatar and body
			/// loads started for the old post see cancellation. A cancelled source also blocks the
			/// reuse shortcut.
			/// </summary>
			public System.Threading.CancellationTokenSource CancellationTokenSource;
			public Android.Views.Animations.AlphaAnimation Fade;
			public bool AutoLink;
			public int LikeCount;
			public int SelfLikeCount;
			public bool SelfLiked;
			public string SenderNameText;

			/// <summary>
			/// Drops the references to the child views and the fade animation. Disposing the views
			/// themselves goes through the tracker registrations made in RegisterDispose.
			/// </summary>
			protected override void Dispose (bool disposing)
			{
				Avatar = null;
				SenderName = null;
				Time = null;
				Content = null;
				LikeButton = null;
				LikeText = null;
				Fade = null;
				
				base.Dispose (disposing);
			}
			
			/// <summary>
			/// Called once, right after a row is inflated and its fields are filled, so every
			/// cached child and the fade animation is registered with the tracker a single time.
			/// </summary>
			public void RegisterDispose(OmletBitmapTracker tracker)
			{
				tracker.RegisterDispose(Avatar);
				tracker.RegisterDispose(SenderName);
				tracker.RegisterDispose(Time);
				tracker.RegisterDispose(Content);
				tracker.RegisterDispose(LikeButton);
				tracker.RegisterDispose(LikeText);
				tracker.RegisterDispose(Fade);
			}
		}
		
		public override int ViewTypeCount {
			get {
				return _ViewTypeCount;
			}
		}
		
		/// <summary>
		/// The row type is the alignment, so Android hands back as convertView only rows that were
		/// inflated for the same alignment value.
		/// </summary>
		public override int GetItemViewType (int position)
		{
			var item = Items[position];

			return (int)item.Alignment;
		}
		
		/// <summary>
		/// Returning false makes the list ask IsEnabled for each position instead of treating every
		/// row as clickable.
		/// </summary>
		public override bool AreAllItemsEnabled ()
		{
			return false;
		}
		
		public override bool IsEnabled (int position)
		{
			return base.IsEnabled (position);
		}
		
		/// <summary>
		/// Rows are built in a fixed order: obtain or inflate the row and holder, decide on reuse,
		/// bind like and sender state, set backgrounds, try the cheap reuse path, and otherwise
		/// load the avatar and attach a freshly built body for the post type.
		/// </summary>
		public override Android.Views.View GetView (int position, Android.Views.View convertView, Android.Views.ViewGroup parent)
		{
			Android.Views.ViewGroup layout;
			ViewHolder holder;
			var reuse = false;
			var item = Items[position];

			// Casting a null convertView gives null without an exception. A view that is not a
			// ViewGroup is logged and treated like null, so a new row is inflated.
			try
			{
				layout = (Android.Views.ViewGroup)convertView;
			}
			catch (System.Exception e)
			{
				Core.Logger.WriteLine("convertView is of the wrong type {0} -- {1}", convertView, e);
				layout = null;
			}

			if (layout == null)
			{
				// Right and RightTransparent share the right-hand layout, Left and LeftTransparent
				// share the named filler layout, and the two centre alignments use separate
				// layouts. Any other value throws.
				switch(item.Alignment)
				{
				case Core.FeedContentViewModel.FeedItemAlignment.Right:
				case Core.FeedContentViewModel.FeedItemAlignment.RightTransparent:
					// The parent's Context is cast to Activity to reach its LayoutInflater.
					// Inflating with a null root leaves the list to attach the row.
					layout = (Android.Views.ViewGroup)((Android.App.Activity)((Android.Views.View)parent).Context).LayoutInflater.Inflate(Resource.Layout.apk_feed_item_right, null);
					break;

				case Core.FeedContentViewModel.FeedItemAlignment.Left:
				case Core.FeedContentViewModel.FeedItemAlignment.LeftTransparent:
					layout = (Android.Views.ViewGroup)((Android.App.Activity)((Android.Views.View)parent).Context).LayoutInflater.Inflate(Resource.Layout.apk_feed_item_named_filler, null);
					break;

				case Core.FeedContentViewModel.FeedItemAlignment.Center:
					layout = (Android.Views.ViewGroup)((Android.App.Activity)((Android.Views.View)parent).Context).LayoutInflater.Inflate(Resource.Layout.apk_feed_item_header, null);
					break;
					
				case Core.FeedContentViewModel.FeedItemAlignment.CenterTransparent:
					layout = (Android.Views.ViewGroup)((Android.App.Activity)((Android.Views.View)parent).Context).LayoutInflater.Inflate(Resource.Layout.apk_feed_item_named, null);
					break;
					
				default:
					throw new System.InvalidProgramException("Unhandled post alignment " + item.Alignment);
				}

				holder = new ViewHolder();

				// All child lookups happen in one block. If any of them fails, the error is logged
				// and rethrown, so GetView never returns a half-filled holder.
				try
				{
					holder.Avatar = layout.FindViewById<Android.Widget.ImageView>(Resource.Id.img_sender_thumbnail);
					holder.SenderName = layout.FindViewById<Android.Widget.TextView>(Resource.Id.txt_sender_name);
					holder.Time = layout.FindViewById<Android.Widget.TextView>(Resource.Id.txt_timestamp);
					holder.Content = layout.FindViewById<Android.Views.ViewGroup>(Resource.Id.feed_item_body);

					holder.LikeButton = layout.FindViewById<LikeButtonView>(Resource.Id.foc_like_image);
					// The like handlers are attached only here, once per inflated row, so
					// rebinding a recycled row does not stack subscriptions.
					holder.LikeButton.Click += OnClickLike;
					holder.LikeButton.LongClick += OnLongClickLike;
					holder.LikeText = layout.FindViewById<Android.Widget.TextView>(Resource.Id.foc_like_text);

					holder.AutoLink = AutoLink;
				}
				catch (System.Exception e)
				{
					Core.Logger.WriteLine("Failed to load fields from layout inflation! {0}", e);
					throw e;
				}

				// Storing the holder in Tag lets later GetView calls and the click handlers find
				// it from the row or from its children.
				layout.Tag = holder;
				
				holder.CancellationTokenSource = new System.Threading.CancellationTokenSource();
				// A 90 ms fade from fully transparent to opaque that keeps its final state.
				// LoadSenderImage plays it when an avatar arrives on its first load.
				holder.Fade = new Android.Views.Animations.AlphaAnimation(0, 1) { Duration = 90, FillAfter = true };
				// make sure that we clear any grey overlay on the avatar image
				holder.Avatar.StartAnimation(Core.PlatformUtils.ClearAlphaAnimation);

				// The row, each cached child and the holder itself are all handed to the tracker
				// for disposal.
				_Tracker.RegisterDispose(layout);
				holder.RegisterDispose(_Tracker);
				_Tracker.RegisterDispose(holder);
			}
			else
			{
				try
				{
					// A recycled row's Tag must hold the ViewHolder set when it was inflated.
					// Anything else is logged and rethrown.
					holder = (ViewHolder)layout.Tag;
				}
				catch (System.Exception e)
				{
					Core.Logger.WriteLine("ViewHolder not valid! {0}", e);
					throw e;
				}

				// The row is kept as it is only if it shows the same post with the same object
				// count and no pending load was cancelled. For example, post 7 growing from 1 to 3
				// pictures fails the count check and gets a new body.
				if (holder.PostId == item.Id && holder.ObjectCount == item.Objects.Count && !holder.CancellationTokenSource.IsCancellationRequested)
				{
					reuse = true;
				}
				else
				{
					// make sure that we clear any grey overlay on the avatar image
					holder.Avatar.StartAnimation(Core.PlatformUtils.ClearAlphaAnimation);
					// Clearing the ids and swapping the token source cancels loads for the
					// previous post. The new source serves the post about to be bound.
					holder.SenderId = 0;
					holder.PostId =  0;
					holder.CancellationTokenSource.Cancel();
					holder.CancellationTokenSource = new System.Threading.CancellationTokenSource();
					
					// The old body is the first child of Content. It goes back to the recycler
					// under the old post's type, and the pool is chosen by what it implements:
					// IFeedPostView, then IRecyclable, otherwise the generic pool.
					var child = holder.Content.GetChildAt(0);
					var postViewProvider = child as IFeedPostView;
					
					if (postViewProvider != null)
						_Recycler.RecyclePostViewWithType(holder.ObjType, postViewProvider);
					else
					{
						var recyclable = child as IRecyclable;
						
						if (recyclable != null)
							_Recycler.RecycleCustomViewWithType(holder.ObjType, recyclable);
						else
							_Recycler.RecycleGenericViewWithType(holder.ObjType, child);
					}
					
					// Content is emptied so that the new body becomes child 0, where the reuse
					// path and the next recycle step expect it.
					holder.Content.RemoveAllViews();
				}
			}

			// The holder takes the new post's identity before the reuse checks below, which read
			// ObjType and ObjectCount from it.
			holder.Position = position;
			holder.PostId = item.Id;
			holder.ObjType = item.Type;
			holder.ObjectCount = item.Objects.Count;

			// Like views are touched only when the button's object id or any count or flag
			// differs. For example, a row showing post 5 with 2 likes that is bound to post 5 with
			// 3 likes updates the count and the text.
			if(holder.LikeButton.ObjectId != item.Id || holder.LikeCount != item.LikeCount || holder.SelfLikeCount != item.SelfLikeCount || holder.SelfLiked != item.SelfLiked)
			{
				holder.LikeButton.ObjectId = item.Id;
				holder.LikeCount = item.LikeCount;
				holder.SelfLikeCount = item.SelfLikeCount;
				holder.SelfLiked = item.SelfLiked;
				holder.LikeButton.LikeCount = item.LikeCount;
				holder.LikeButton.SelfLiked = item.SelfLiked;
				holder.LikeText.Text = item.LikeText;
			}
			
			holder.SenderId = item.SenderId;
			
			// The sender name is written only when it changed, which avoids needless text
			// relayouts on rebinding.
			if(holder.SenderNameText != item.SenderName)
			{
				holder.SenderNameText = item.SenderName;
				holder.SenderName.Text = item.SenderName;
			}
			
			holder.Time.Text = item.DisplayDate;
			holder.AutoLink = AutoLink;

			// don't show a background on these minimal layouts
			var view = layout.FindViewById<Android.Views.View>(Resource.Id.arrow);
			// The arrow is cleared on every bind. The branches below give it a drawable only for
			// left and right alignments, so centre rows always keep a transparent arrow.
			view.SetBackgroundColor(Android.Graphics.Color.Transparent);
			_Tracker.RegisterDispose(view);
			
			// Setting a background resource can replace the view's padding with the drawable's own
			// padding, so layout params and padding are saved here and put back after the
			// background switch.
			var layoutParams = holder.Content.LayoutParameters;
			var paddingTop = holder.Content.PaddingTop;
			var paddingLeft = holder.Content.PaddingLeft;
			var paddingRight = holder.Content.PaddingRight;
			var paddingBottom = holder.Content.PaddingBottom;

			// A deleted post shows the deletion label in the like text and uses shadowless
			// bubbles, including for transparent alignments. The like button is hidden with
			// Invisible only when it was Visible, so other states are left alone.
			if (item.Deleted)
			{
				// make sure the like text is forced visible when the content is deleted
				holder.LikeText.Text = Vernacular.Catalog.GetString("Deleted by someone.");
				holder.LikeText.Visibility = Android.Views.ViewStates.Visible;
				if(holder.LikeButton.Visibility == Android.Views.ViewStates.Visible)
				{
					// but we don't want to hide a super-like indicator that might be there
					holder.LikeButton.Visibility = Android.Views.ViewStates.Invisible;
				}

				switch(item.Alignment)
				{
				case Core.FeedContentViewModel.FeedItemAlignment.Right:
				case Core.FeedContentViewModel.FeedItemAlignment.RightTransparent:
					holder.Content.SetBackgroundResource(Resource.Drawable.red3756_message_right_shadowless);
					view.SetBackgroundResource(Resource.Drawable.red3756_arrow_right_shadowless);
					break;
				case Core.FeedContentViewModel.FeedItemAlignment.Left:
				case Core.FeedContentViewModel.FeedItemAlignment.LeftTransparent:
					holder.Content.SetBackgroundResource(Resource.Drawable.grey2636_message_left_shadowless);
					view.SetBackgroundResource(Resource.Drawable.grey2636_arrow_left_shadowless);
					break;
				case Core.FeedContentViewModel.FeedItemAlignment.Center:
				case Core.FeedContentViewModel.FeedItemAlignment.CenterTransparent:
					holder.Content.SetBackgroundResource(Resource.Drawable.green1161_message_center_shadowless);
					break;
					
				default:
					throw new System.InvalidProgramException("Unhandled post alignment " + item.Alignment);
				}
			}
			else
			{
				// This undoes the Invisible set by the deleted branch when a row that showed a
				// deleted post is rebound to a live one.
				if (holder.LikeButton.Visibility == Android.Views.ViewStates.Invisible)
					holder.LikeButton.Visibility = Android.Views.ViewStates.Visible;
				
				switch(item.Alignment)
				{
				case Core.FeedContentViewModel.FeedItemAlignment.Right:
					holder.Content.SetBackgroundResource(Resource.Drawable.red3756_message_right);
					view.SetBackgroundResource(Resource.Drawable.red3756_arrow_right);
					break;
				case Core.FeedContentViewModel.FeedItemAlignment.Left:
					holder.Content.SetBackgroundResource(Resource.Drawable.grey2636_message_left);
					view.SetBackgroundResource(Resource.Drawable.grey2636_arrow_left);
					break;
				case Core.FeedContentViewModel.FeedItemAlignment.Center:
					holder.Content.SetBackgroundResource(Resource.Drawable.green1161_message_center);
					// Centre rows hide the like text entirely on live posts.
					holder.LikeText.Visibility = Android.Views.ViewStates.Gone;
					break;
				case Core.FeedContentViewModel.FeedItemAlignment.LeftTransparent:
				case Core.FeedContentViewModel.FeedItemAlignment.RightTransparent:
				case Core.FeedContentViewModel.FeedItemAlignment.CenterTransparent:
					// Transparent alignments get no bubble and no arrow background.
					holder.Content.SetBackgroundColor(Android.Graphics.Color.Transparent);
					view.SetBackgroundColor(Android.Graphics.Color.Transparent);
					break;
				default:
					throw new System.InvalidProgramException("Unhandled post alignment " + item.Alignment);
				}
			}

			// Restores the saved params and padding, so the bubble background does not change how
			// the body sits inside Content.
			holder.Content.LayoutParameters = layoutParams;
			holder.Content.SetPadding(paddingLeft, paddingTop, paddingRight, paddingBottom);
			
			// On the reuse path, the existing body stays in place and only cheap refreshes run. A
			// failed cast, a missing image flow, or membership text without the current sender
			// name clears reuse, and the body is then rebuilt below.
			if (reuse)
			{
				// change some stuff here on the inner post view

				try
				{
					// A text row's body is a TextView, and a comment row's body is a CommentView.
					// Linkify is run again only when AutoLink is on.
					if(holder.ObjType == "text")
					{
						var tv = (Android.Widget.TextView)holder.Content.GetChildAt(0);
						if (AutoLink) Android.Text.Util.Linkify.AddLinks(tv, Android.Text.Util.MatchOptions.All);
					}
					else if(holder.ObjType == "comment")
					{
						var cv = (CommentView)holder.Content.GetChildAt(0);
						if (AutoLink) Android.Text.Util.Linkify.AddLinks(cv._Text, Android.Text.Util.MatchOptions.All);
					}
					// Multi-picture posts lay out their images again from the current objects,
					// because the same post id can come with changed objects.
					if(holder.ObjectCount > 1 && item.Type == "picture")
					{
						var f = holder.InnerContent as ImageFlowView;
						if(f != null)
							f.LayoutMultipleImages(item.Objects);
						else
						{
							Core.Logger.WriteLine("Not reusing imageFlowView");
							reuse = false;
						}
					}
					// Membership rows are rebuilt when their text no longer contains the sender's
					// name, for example after the sender was renamed.
					if(item.Type == "member_added" || item.Type == "member_removed" || item.Type == "!member"){
						Android.Widget.TextView theT = holder.InnerContent as Android.Widget.TextView;
						if(!theT.Text.Contains(item.SenderName))
							reuse = false;
					}

				}
				catch (System.Exception e)
				{
					Core.Logger.WriteLine("Failed to reuse view with mismatched type {0}", e);
					reuse = false;
				}
			
				if (reuse)
					return layout;
					
				// The reuse attempt failed, so the old body is removed before a new one is built.
				holder.Content.RemoveAllViews();
			}

			// Only the Center alignment skips the avatar.
			if (item.Alignment != Core.FeedContentViewModel.FeedItemAlignment.Center)
				LoadSenderImage(layout, holder, item);
			
			Android.Views.View body = null;
				
			// Bodies are chosen by post type. canvas shares the picture view, app and rdl share
			// the app view, ilbc and audio share the ilbc view, and the three membership types
			// share one text view. Unknown types get a stub.
			switch (item.Type)
			{
			case "text":
				body = GetInnerTextView(holder.Content, item);
				break;
				
			case "comment":
				body = GetInnerCommentView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;

			case "picture":
				body = GetInnerPictureView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;
				
			case "canvas":
				body = GetInnerPictureView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;
				
			case "sticker":
				body = GetInnerStickerView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;

			case "animated_gif":
				body = GetInnerAnimatedGifView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;
			case "app":
			case "rdl":
				body = GetInnerAppView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;
				
			case "highScore":
				body = GetHighScoreView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;
				
			case "custom_pack":
				body = GetCustomPackView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;

			case "location":
				body = GetInnerLocationView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;
				
			case "!member":
			case "member_added":
			case "member_removed":
				body = GetMembershipView(holder.Content, item);
				break;

			case "!invitation":
				body = GetInviteView(holder.Content, item);
				break;

			case "!broadcastsettings":
				body = GetNearbySharingView(holder.Content, item);
				break;

			case "ilbc":
			case "audio":
				body = GetInnerIlbcView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;

			case "file":
				body = GetInnerFileView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;

			case "video":
				body = GetInnerVideoView(holder.Content, item, holder.CancellationTokenSource.Token);
				break;

			default:
				body = GetInnerStubView(holder.Content, item);
				break;
			}

		    // InnerContent keeps the body for the reuse checks on later binds of this row.
		    var contentView = holder.Content;
		    contentView.AddView(body);
			holder.InnerContent = body;
			
			return layout;
		}
		
		public Core.FeedContentViewModel.FeedPost GetPost (int pos)
		{
			return Items[pos];
		}

		/// <summary>
		/// The like button sits two levels below the view that holds the ViewHolder Tag, so a
		/// layout change must keep that depth. A post with several objects sends an aggregate like,
		/// and any other post sends null. The special heart check receives the self-like count this
		/// click would produce.
		/// </summary>
		void OnClickLike(object sender, System.EventArgs e)
		{
			var context = Context;
			var holder = (ViewHolder)(((Android.Views.View)((Android.Views.View)sender).Parent.Parent)).Tag;
			
			bool? aggregateLike = null;

			if(holder.ObjectCount > 1)
				aggregateLike = true;
			context.ViewModel.SendLike(context, holder.PostId, aggregateLike);
			if(Core.SpecialHeartViewModel.HasSpecialEvent())
			{
				Core.App.AppPipelineProvider.Instance.EventCoordinator.NotifySpecialHeartNeedCheck("SpecialHeart Label", holder.SelfLikeCount+1);
			}
		}

		/// <summary>
		/// The post is looked up again from the holder's Position, and -1 is passed through as
		/// given to ShowItemOptions.
		/// </summary>
		void OnLongClickLike(object sender, Android.Views.View.LongClickEventArgs e)
		{
			var context = Context;
			var holder = (ViewHolder)(((Android.Views.View)((Android.Views.View)sender).Parent.Parent)).Tag;
			context.ViewModel.ShowItemOptions(context, GetPost(holder.Position), -1);
		}
		
		/// <summary>
		/// The avatar's direct parent holds the Tag. The identity is read under the storage lock,
		/// and nothing happens when it is unknown or its principal does not allow viewing the
		/// profile. Otherwise an ACTION_VIEW intent for the identity URI is started, limited to
		/// this app's package.
		/// </summary>
		void OnClickSender(object sender, System.EventArgs e)
		{
			var holder = (ViewHolder)((Android.Views.View)((Android.Views.View)sender).Parent).Tag;
			var id = holder.SenderId;
			var user = Core.Model.StorageContextExtensions.Locked(Core.App.Shared.Storage, (sc) => sc.GetObjectById<Core.Model.Identity>(id));
			if(user == null || !user.ParsedPrincipal.AllowsViewProfile(Core.App.Shared.Storage)){
				return;
			}

			var activity = this.Context.Activity;

			var uri = OSMContentProvider.UriForItem(OSMContentProvider.Provided.IdentityWithId, id);
			
			var intent = new Android.Content.Intent(Android.Content.Intent.ActionView);
			intent.SetDataAndType(uri, "vnd.zaldaria/identity");
			intent.SetPackage(activity.PackageName);
			activity.StartActivity(intent);
			activity.OverridePendingTransition(Resource.Animation.zoom_enter, Resource.Animation.abc_fade_out);
		}

		/// <summary>
		/// Avatar width comes from the layout params and falls back to 42 dip when it is not a
		/// positive size, such as wrap or match values. The bitmap is fetched with a circle filter
		/// and tied to the holder's current token.
		/// </summary>
		void LoadSenderImage(Android.Views.View view, ViewHolder holder, Core.FeedContentViewModel.FeedPost post)
		{
			var tag = holder.PostId;
			var bitmapWidth = holder.Avatar.LayoutParameters.Width;
			
			if(bitmapWidth <= 0)
				bitmapWidth = Core.PlatformUtils.ConvertDipToPix(42);
			
			_Tracker.GetProfileBitmapFromHash(post.SenderThumbnailHash, bitmapWidth, Core.BlobFilter.Circle, holder.CancellationTokenSource.Token, (b, initial) => {
				// The id captured when the load starts is compared with the row's current PostId.
				// For example, if a row loading the avatar for post 10 has been rebound to post
				// 11, the callback returns false and the new avatar is left alone.
				if (tag != ((ViewHolder)view.Tag).PostId) return false;

				holder.Avatar.SetImageBitmap(b);
				if(initial){
					holder.Avatar.StartAnimation(holder.Fade);
				}else{
					holder.Avatar.StartAnimation(Core.PlatformUtils.ClearAlphaAnimationOn);
				}
				// The profile click is attached only once an avatar has been shown. The second
				// callback detaches it, cancels the fade and clears the bitmap.
				holder.Avatar.Click += OnClickSender;
				return true;
			}, () => {
				holder.Fade.Cancel();
				holder.Avatar.Click -= OnClickSender;
				holder.Avatar.SetImageBitmap(null);
			}, false);
		}
		
		/// <summary>
		/// Joins the Text of every object with a blank line between them. ToString(0, Length-2)
		/// drops the final separator, so "a" and "b" give "a\n\nb". With no objects, Length-2 is
		/// negative and ToString throws.
		/// </summary>
		Android.Views.View GetInnerTextView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post)
		{
			var tv = (Android.Widget.TextView)_Recycler.GetGenericViewForType("text");
			
			if (tv == null)
			{
				tv = new Android.Widget.TextView(parent.Context);
				_Tracker.RegisterDispose(tv);
			}

			// The mask is set in both directions because a recycled TextView may still carry the
			// mask from an earlier binding.
			tv.AutoLinkMask = AutoLink ? Android.Text.Util.MatchOptions.All : Android.Text.Util.MatchOptions.None;
			if (AutoLink) Android.Text.Util.Linkify.AddLinks(tv, Android.Text.Util.MatchOptions.All);

			var sb = new System.Text.StringBuilder();
			foreach (var obj in post.Objects)
			{
				sb.Append(obj.Text).Append("\n\n");
			}
			var s = sb.ToString(0, sb.Length-2);
			// handle /me
			if(s !=null && s.StartsWith("/me ", System.StringComparison.OrdinalIgnoreCase))
			{
				// A leading "/me " in any letter case is replaced by the sender name. For example,
				// "/me waves" from sender X becomes "X waves".
				s = string.Format("{0} {1}", post.SenderName, s.Substring(4));
			}
			
			tv.Text = s;
			
			return tv;
		}

		Android.Views.View GetNearbySharingView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post)
		{
			var tv = (Android.Widget.TextView)_Recycler.GetGenericViewForType("text");
			
			if (tv == null)
			{
				tv = new Android.Widget.TextView(parent.Context);
				_Tracker.RegisterDispose(tv);
			}

			// The text comes from HTML, so it is set as Spannable to keep the bold PIN span.
			tv.SetText(NearbySharingText(post), Android.Widget.TextView.BufferType.Spannable);
			return tv;
		}

		/// <summary>
		/// The last object's sender is looked up by principal under the storage lock. Owned
		/// identities get the "You" wording, others get their name. A non-empty PIN selects the
		/// variant that shows it in bold, and Html.FromHtml turns the b tags into spans.
		/// </summary>
		Android.Text.ISpanned NearbySharingText(Core.FeedContentViewModel.FeedPost post)
		{
			var po =  post.LastObject;
			string SenderPrincipal = po.Sender.Principal;
			var sender = Core.Model.StorageContextExtensions.Locked(Core.App.Shared.Storage, (sc) => sc.GetObjectByKey<Core.Model.Identity>(SenderPrincipal));
			string result = string.Empty;
			if (sender.Owned)
			{
				if(!string.IsNullOrEmpty(po.Pin))
				{
					result = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("You started broadcasting this chat nearby with PIN: <b>{0}</b>.", "<b>{0}</b> is the PIN number in bold text"), po.Pin);
				}
				else
				{
					result = Vernacular.Catalog.GetString("You started broadcasting this chat nearby.");
				}
			}
			else
			{
				var name = sender.Name;
				if(!string.IsNullOrEmpty(po.Pin))
				{
					result = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} started broadcasting this chat nearby with PIN: <b>{1}</b>.", "{0} is a person, <b>{1}</b> is the PIN number in bold text. Make sure that the brackets are accurate and that <b></b> goes around the {1} is very important. It's part of our code. ; https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_2115.jpg"), name, po.Pin);
				}
				else
				{
					result = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} started broadcasting this chat nearby.", "{0} is a person. ; https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_2117.jpg"), name);
				}
			}

			return Android.Text.Html.FromHtml(result);

		}
		
		/// <summary>
		/// Membership notices are shown in italics and come from the generic "text" pool like plain
		/// text rows.
		/// </summary>
		Android.Views.View GetMembershipView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post)
		{
			var tv = (Android.Widget.TextView)_Recycler.GetGenericViewForType("text");
			
			if (tv == null)
			{
				tv = new Android.Widget.TextView(parent.Context);
				_Tracker.RegisterDispose(tv);
			}

			tv.Text = MembershipText(post);
			tv.SetTypeface(tv.Typeface, Android.Graphics.TypefaceStyle.Italic);
			return tv;
		}

		/// <summary>
		/// The adder account, or this device's own account when there is none, becomes a principal.
		/// A sender equal to it joined by themselves, and any other sender was added. Removals read
		/// "left" when the sender removed themselves or the feed's account is not this device's
		/// account. Otherwise they name the remover, or "you" when the remover is owned.
		/// </summary>
		string MembershipText(Core.FeedContentViewModel.FeedPost post)
		{
			var item = post.LastObject;
			var serverAccount = item.AdderAccount ?? Core.AppSupport.Shared.MyAccount;
			// Builds the principal string in the same form as identity.Principal, so the two can
			// be compared directly below.
			var serverPrincipal = Core.RawIdentity.Create(serverAccount, Core.RawIdentity.IdentityType.Gartevia).ToString();

			var identity = item.Sender;
			string membershipText;
			if (identity.Owned)
			{
				if (item.Type == "member_added")
				{
					if (identity.Principal == serverPrincipal)
					{
						membershipText = Vernacular.Catalog.GetString("You joined.", "https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_1702.jpg");
					}
					else
					{
						membershipText = Vernacular.Catalog.GetString("You were added.", "https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_1704.jpg");
					}
				}
				else if (item.Type == "member_removed")
					membershipText = Vernacular.Catalog.GetString("You were removed.", "https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_1709.jpg");
				else
					membershipText =  Vernacular.Catalog.GetString("You left.", "https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_1709.jpg");
			}
			else
			{
				if (item.Type == "member_added")
				{
					if (identity.Principal == serverPrincipal)
					{
						membershipText = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} joined.", "{0} is the person who joined the chat ; https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_1719.jpg"), identity.Name);
					}
					else
					{
						membershipText = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} was added.", "{0} is the person who was added to the chat ; https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_1721.jpg"), identity.Name);
					}
				}
				else
				{
					// The feed is read under the storage lock to learn which account it belongs
					// to.
					var feed = Core.Model.StorageContextExtensions.Locked(Core.App.Shared.Storage, (sc) => sc.GetObjectById<Core.Model.Feed>(item.FeedId));
					if (item.RemoverId == item.SenderId || feed.DecodedFeed.Account != Core.AppSupport.Shared.MyAccount)
						membershipText = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} left.", "{0} is the person who left or was removed from the chat ; https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_1730.jpg"), identity.Name);
					else
					{
						if(item.Remover.Owned)
							membershipText = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} was removed by you.", "{0} is the person who was removed from the chat"), identity.Name);
						else
							membershipText = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} was removed by {1}.", "{0} is the person who was removed from the chat ; {1} is the person who removed {0} from the chat"), identity.Name, item.Remover.Name);
					}
				}
			}
			return membershipText;
		}

		Android.Views.View GetInviteView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post)
		{
			var tv = (Android.Widget.TextView)_Recycler.GetGenericViewForType("text");
			
			if (tv == null)
			{
				tv = new Android.Widget.TextView(parent.Context);
				_Tracker.RegisterDispose(tv);
			}

			tv.Text = InviteText(post);
			return tv;
		}

		/// <summary>
		/// A deleted invitation object reads as "uninvited", and any other reads as "invited",
		/// using the last object's sender name.
		/// </summary>
		string InviteText(Core.FeedContentViewModel.FeedPost post)
		{

			string inviteText;
			var item = post.LastObject;
			var identity = item.Sender;
			if (!item.Deleted)
				inviteText = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} was invited.", "{0} is the person who was invited to the chat ; https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_1723.jpg"), identity.Name);
			else
				inviteText =  Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} was uninvited.", "{0} is the person who was removed from the chat ; https://screenshots.example/translation/2014_June_V1/FeedHtmlProvider_1730.jpg"), identity.Name);

			return inviteText;
		}

		/// <summary>
		/// Fallback for unknown types that shows the type in brackets, with a count when there is
		/// more than one object. For example, type foo with 3 objects gives "[foo] x3".
		/// </summary>
		Android.Views.View GetInnerStubView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post)
		{
			var tv = (Android.Widget.TextView)_Recycler.GetPostViewForType("text");
			
			if (tv == null)
			{
				tv = new Android.Widget.TextView(parent.Context);
				_Tracker.RegisterDispose(tv);
			}
			if(post.Objects.Count > 1)
			{
				tv.Text = string.Format("[{0}] x{1}", post.Type, post.Objects.Count);
			}
			else
			{
				tv.Text = string.Format("[{0}]", post.Type);
			}
			
			return tv;
		}

		/// <summary>
		/// The as cast turns a recycled view of another class into null, so a fresh AnimatedGifView
		/// is created in that case.
		/// </summary>
		Android.Views.View GetInnerAnimatedGifView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			var ip = _Recycler.GetPostViewForType("animated_gif") as AnimatedGifView;
			
			if (ip == null)
			{
				ip = new AnimatedGifView(parent.Context);
				_Tracker.RegisterDispose(ip);
			}

			ip.SetPost(post, cancellation, _Tracker, _Recycler);
			
			return ip;
		}

		/// <summary>
		/// Serves both picture and canvas posts and always draws from the "picture" pool. The
		/// ImageFlowView is what the reuse path later finds in InnerContent for multi-image posts.
		/// </summary>
		Android.Views.View GetInnerPictureView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			// use recycled view if possible
			var ip = (ImageFlowView)_Recycler.GetPostViewForType("picture");
			
			if (ip == null)
			{
				ip = new ImageFlowView(parent.Context);
				_Tracker.RegisterDispose(ip);
			}

			ip.SetPost(post, cancellation, _Tracker, _Recycler);
			
			return ip;
		}

		/// <summary>
		/// Wrap-content layout params are set only on creation, so recycled stickers keep the
		/// params they already carry.
		/// </summary>
		Android.Views.View GetInnerStickerView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			// use recycled view if possible
			var ip = (StickerView)_Recycler.GetPostViewForType("sticker");
			
			if (ip == null)
			{
				ip = new StickerView(parent.Context);
				ip.LayoutParameters = new Android.Widget.AbsListView.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
				_Tracker.RegisterDispose(ip);
			}

			ip.SetPost(post, cancellation, _Tracker, _Recycler);
			
			return ip;
		}

		/// <summary>
		/// Location bodies follow the same recycle-or-create pattern, with wrap-content params
		/// given only to new views.
		/// </summary>
		Android.Views.View GetInnerLocationView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			// use recycled view if possible
			var ip = (LocationView)_Recycler.GetPostViewForType("location");
			
			if (ip == null)
			{
				ip = new LocationView(parent.Context);
				ip.LayoutParameters = new Android.Widget.AbsListView.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
				_Tracker.RegisterDispose(ip);
			}

			ip.SetPost(post, cancellation, _Tracker, _Recycler);
			
			return ip;
		}

		/// <summary>
		/// Serves both app and rdl posts, drawing from the "app" pool.
		/// </summary>
		Android.Views.View GetInnerAppView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			// use recycled view if possible
			var ip = (AppView)_Recycler.GetPostViewForType("app");
			
			if (ip == null)
			{
				ip = new AppView(parent.Context);
				ip.LayoutParameters = new Android.Widget.AbsListView.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
				_Tracker.RegisterDispose(ip);
			}
			
			ip.SetPost(post, cancellation, _Tracker, _Recycler);
			
			return ip;
		}
		
		/// <summary>
		/// High score bodies come from the "highScore" pool, and a new view is created when that
		/// pool gives nothing back.
		/// </summary>
		Android.Views.View GetHighScoreView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			// use recycled view if possible
			var ip = (HighScoreView)_Recycler.GetPostViewForType("highScore");
			
			if (ip == null)
			{
				ip = new HighScoreView(parent.Context);
				ip.LayoutParameters = new Android.Widget.AbsListView.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
				_Tracker.RegisterDispose(ip);
			}
			
			ip.SetPost(post, cancellation, _Tracker, _Recycler);
			
			return ip;
		}
		/// <summary>
		/// Custom pack bodies come from the "custom_pack" pool and are created with wrap-content
		/// params when the pool is empty.
		/// </summary>
		Android.Views.View GetCustomPackView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			// use recycled view if possible
			var ip = (CustomPackView)_Recycler.GetPostViewForType("custom_pack");
			
			if (ip == null)
			{
				ip = new CustomPackView(parent.Context);
				ip.LayoutParameters = new Android.Widget.AbsListView.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
				_Tracker.RegisterDispose(ip);
			}
			
			ip.SetPost(post, cancellation, _Tracker, _Recycler);
			
			return ip;
		}

		/// <summary>
		/// The last object's DisplayText is set to its raw Text before SetPost runs. The comment's
		/// inner text view gets the same AutoLink handling as plain text rows.
		/// </summary>
		Android.Views.View GetInnerCommentView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			var obj = post.LastObject;
			obj.DisplayText = obj.Text;
			// use recycled view if possible
			var cView = (CommentView)_Recycler.GetPostViewForType("comment");
			
			if (cView == null)
			{
				cView = new CommentView (parent.Context);
				cView.LayoutParameters = new Android.Widget.AbsListView.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
				_Tracker.RegisterDispose(cView);
			}

			cView._Text.AutoLinkMask = AutoLink ? Android.Text.Util.MatchOptions.All : Android.Text.Util.MatchOptions.None;
			if (AutoLink) Android.Text.Util.Linkify.AddLinks(cView._Text, Android.Text.Util.MatchOptions.All);

			cView.SetPost(post, cancellation, _Tracker, _Recycler);
			
			return cView;
		}

		/// <summary>
		/// Serves both ilbc and audio posts, drawing from the "ilbc" pool.
		/// </summary>
		Android.Views.View GetInnerIlbcView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			// use recycled view if possible
			var aView = (IlbcView)_Recycler.GetPostViewForType("ilbc");
			
			if (aView == null)
			{
				aView = new IlbcView(parent.Context);
				aView.LayoutParameters = new Android.Widget.AbsListView.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
				_Tracker.RegisterDispose(aView);
			}

			aView.SetPost(post, cancellation, _Tracker, _Recycler);
			
			return aView;
		}

		/// <summary>
		/// File bodies come from the "file" pool and are bound through SetPost with the row's
		/// cancellation token.
		/// </summary>
		Android.Views.View GetInnerFileView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			// use recycled view if possible
			var fView = (FileView)_Recycler.GetPostViewForType("file");
			
			if (fView == null)
			{
				fView = new FileView(parent.Context);
				fView.LayoutParameters = new Android.Widget.AbsListView.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
				_Tracker.RegisterDispose(fView);
			}

			fView.SetPost(post, cancellation, _Tracker, _Recycler);

			return fView;
		}

		/// <summary>
		/// Video bodies come from the "video" pool. New views get wrap-content params and are
		/// registered with the tracker.
		/// </summary>
		Android.Views.View GetInnerVideoView(Android.Views.ViewGroup parent, Core.FeedContentViewModel.FeedPost post, System.Threading.CancellationToken cancellation)
		{
			// use recycled view if possible
			var vView = (VideoPostView)_Recycler.GetPostViewForType("video");
			
			if (vView == null)
			{
				vView = new VideoPostView(parent.Context);
				vView.LayoutParameters = new Android.Widget.AbsListView.LayoutParams(Android.Views.ViewGroup.LayoutParams.WrapContent, Android.Views.ViewGroup.LayoutParams.WrapContent);
				_Tracker.RegisterDispose(vView);
			}

			vView.SetPost(post, cancellation, _Tracker, _Recycler);

			return vView;
		}

	}
}
