/*
 * Shows a feed post about a shared custom sticker pack as a title, a fixed two-line prompt and a
 * thumbnail, and offers to add the pack locally when tapped. SetPost binds a post: it registers
 * the child views with the bitmap tracker once, stores the recycle token, lays out the view, and
 * clears the post and texts when that token is cancelled. OnClick reads the stored object under a
 * lock on shared storage and deserializes the pack info from it. If no matching local pack exists,
 * it asks for confirmation and then creates one, showing a toast on success or an alert on
 * failure; otherwise it shows an "already have" alert.
 */
using System;
using System.Threading;
using System.Text;
using Android.Content;
using Android.Widget;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.App;
using Core;
using Core.Html;
using Core.Model;
using Gartevia;
using static Core.FeedContentViewModel;
using Vernacular;
using App.Droid.FeedContentViews;

namespace App.Droid
{
    [Android.App.ActivityAttribute(Label="CustomPackView")]
    public class CustomPackView : RelativeLayout, IFeedPostView, IClickable 
    {
        /// <summary>
        /// Set by SetPost and reset to null by the cancellation callback; the thumbnail callback
        /// reads it to detect that the view was recycled.
        /// </summary>
        public FeedPost Post { get; private set; }
        /// <summary>
        /// Token for the current binding, handed to the bitmap load so that the load is tied to
        /// this post.
        /// </summary>
        private CancellationToken _RecycleCancel;
        private TextView _Name;
        private TextView _Text;
        private ImageView _Thumbnail;
        /// <summary>
        /// Context held weakly; Target is cast to IContextProvider for dialogs and toasts, and the
        /// cast yields null if the context was collected or does not implement it.
        /// </summary>
        private WeakReference ctx;
        /// <summary>
        /// Keeps registration to a single time, even though SetPost runs again each time a recycled
        /// view is rebound.
        /// </summary>
        private bool _Registered;

        public CustomPackView(Context context) : base(context)
        {
            ctx = new WeakReference(context);
            Init();
        }

        public CustomPackView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            ctx = new WeakReference(context);
            Init();
        }

        public CustomPackView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            ctx = new WeakReference(context);
            Init();
        }

        private void Init()
        {
            // Inflated without a parent and then added as a child, so the layout's views sit
            // inside this RelativeLayout.
            var view = View.Inflate(Context, Resource.Layout.custom_pack_info, null);
            _Name = view.FindViewById<TextView>(Resource.Id.CustomPackName);
            _Text = view.FindViewById<TextView>(Resource.Id.CustomPackText);
            _Thumbnail = view.FindViewById<ImageView>(Resource.Id.CustomPackImage);

            AddView(view);
        }

        public void RegisterDispose(OmletBitmapTracker tracker)
        {
            if (!_Registered)
            {
                _Registered = true;
                tracker.RegisterDispose(_Name);
                tracker.RegisterDispose(_Text);
                tracker.RegisterDispose(_Thumbnail);
            }
        }

        public void SetPost(FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler)
        {
            // Post must be assigned before LayoutView, which reads Post.LastObject.
            RegisterDispose(tracker);
            _RecycleCancel = cancel;
            this.Post = post;
            LayoutView(tracker);

            // A CancellationToken runs a newly registered callback at once if it is already
            // cancelled, so a token that is already cancelled clears the texts straight after
            // layout.
            cancel.Register(() =>
            {
                this.Post = null;
                _Name.Text = string.Empty;
                _Text.Text = string.Empty;
            });
        }

        public async void OnClick(View clicked)
        {
            var id = Post.LastObject.Id;
            DbObj obj = null;
            // The shared storage instance serves as the lock, so this read is serialized with any
            // other code that locks it.
            lock (Core.App.Shared.Storage)
            {
                obj = Core.App.Shared.Storage.GetObjectById<DbObj>(id);
            }                

            LDStickerPackInfo packInfo = JsonUtils.DeserializeObject<LDStickerPackInfo>(obj.EncodedJson);
            var userMutatable = packInfo.UserMutableContainer.StickerPackInfoUserMutable;
            var creator = packInfo.ImmutableContainer.StickerPackInfoImmutable.ItemId.Creator;
            // The local-pack lookup is keyed on the first sticker's id, so the pack info must hold
            // at least one sticker or the index throws.
            if (StickerUtils.GetCustomPack(packInfo, userMutatable.Stickers[0].Id) == null) {                
                var confirmed = await PlatformTasks.ConfirmationDialog(
                    this.ctx.Target as IContextProvider,
                    Catalog.GetString("Download Confirmation"),
                    Catalog.GetString("Are you sure you want to download this custom sticker pack?"),
                    "Cancel",
                    "OK"
                );
                // Declining returns without creating anything.
                if (confirmed) {
                    // Any exception from creating the pack is reported only as a generic alert,
                    // and no toast appears.
                    try {
                        CustomStickerPack localCustomPack = new CustomStickerPack(StickerUtils.CreateNewCustomStickerPack(
                                    userMutatable.Name, userMutatable.Description, userMutatable.Stickers, creator
                        ));
                        PlatformTasks.Toast(
                            this.ctx.Target as IContextProvider,
                            Catalog.GetString("Sticker Pack Added"),
                            false
                        );
                    } catch (Exception e) {
                        await PlatformTasks.AlertDialog(
                            this.ctx.Target as IContextProvider,
                            Catalog.GetString("Error"),
                            Catalog.GetString("There was a problem downloading the sticker pack"),
                            null
                        );
                        return;
                    }
                } else {
                    return;
                }
            } else {
                await PlatformTasks.AlertDialog(
                    this.ctx.Target as IContextProvider,
                    Catalog.GetString("Oops!"),
                    Catalog.GetString("You already have this custom sticker pack."),
                    null
                );
                return;
            }
        }

        /// <summary>
        /// Joins two localized phrases with a line break between them, giving "Download my" and
        /// "sticker pack!" on separate lines.
        /// </summary>
        public string CustomPackText
        {
            get
            {
                var firstSentence = Catalog.GetString("Download my");
                var secondSentence = Catalog.GetString("sticker pack!");
                var sb = new StringBuilder();
                sb.Append(firstSentence);
                sb.AppendLine();
                sb.Append(secondSentence);
                return sb.ToString();
            }
        }

        /// <summary>
        /// Title and text are set at once, but the thumbnail is requested only when a hash exists;
        /// otherwise the image view is left untouched.
        /// </summary>
        private void LayoutView(OmletBitmapTracker tracker)
        {
            var customPack = Post.LastObject;            
            _Name.Text = customPack.DisplayTitle;

            _Text.Text = CustomPackText;

            if (customPack.DisplayThumbnailHash != null)
            {
                var hash = customPack.DisplayThumbnailHash;

                // Captures customPack so the callback can compare its id with the current post. It
                // returns false without drawing if the view was cleared or rebound to another
                // object, which keeps a late bitmap off a reused view.
                tracker.GetBitmapFromHash(hash, 0, BlobFilter.None, _RecycleCancel, (b, initial) => {
                    if (Post == null || (customPack.Id != Post.LastObject.Id))
                    {
                        return false;
                    }

                    _Thumbnail.SetImageBitmap(b);
                    return true;
                },
                () =>
                {
                    // The second callback clears the thumbnail.
                    _Thumbnail.SetImageBitmap(null);
                });
            }
        }
    }
}
