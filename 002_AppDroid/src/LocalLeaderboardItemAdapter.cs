/*
 * Supplies rows for the local leaderboard list from the view model's LeaderboardScoreItem list.
 * Control items get a placeholder layout; score items get a row with rank, name, score and a
 * circular profile picture. Each score row keeps a ViewHolder in its Tag that records which
 * account and picture link it shows, plus a cancellation source for its picture load, so a
 * recycled row showing the same person can skip reloading. Views and holders are registered with
 * the bitmap tracker shared by the fragment.
 */
using System;
using System.Threading;
using System.Timers;

using Android.App;
using Android.Content;
using Android.Graphics.Drawables;
using Android.Graphics;
using Android.Runtime;
using Android.Views;
using Android.Widget;

using Core;
using Core.Html;
using Xamarin.Auth;
using Core.Model;

namespace App.Droid
{
    public class LocalLeaderboardItemAdapter : ViewModelListAdapter<LeaderboardScoreItem>
    {
        readonly OmletBitmapTracker _Tracker;
        private Random _Random;
        Typeface _TypeFace;
        GameLeaderboardViewModel _ViewModel;

        public LocalLeaderboardItemAdapter(Context context, GameLeaderboardViewModel items, OmletBitmapTracker tracker) : base(items)
        {
            _Tracker = tracker;
            _Random = new Random();
            _TypeFace = Typeface.CreateFromAsset(context.Assets, "Shared/Fonts/PoetsenOne.ttf");
            _ViewModel = items;
        }

        public override View GetView(int position, View convertView, ViewGroup parent)
        {
            var ctx = parent.Context;
            View view = convertView;
            ViewHolder holder;
            var scoreItem = Items[position];

            var updateProfilePicture = false;
            // Control items always inflate a fresh placeholder and ignore convertView. The holder
            // is marked IsMoreEmptyView so that when this view is recycled for a score row, a
            // proper row is inflated instead.
            if (scoreItem.IsControlItem)
            {
                view = ((Activity)ctx).LayoutInflater.Inflate(Resource.Layout.LeaderboardShowMoreEmptyItemLayout, null);
                holder = new ViewHolder();
                holder.IsMoreEmptyView = true;

                view.Tag = holder;
                _Tracker.RegisterDispose(view);
                _Tracker.RegisterDispose(holder);

                return view;
            }
            // A recycled placeholder has no text or image views in its holder, so it cannot be
            // reused as a score row.
            if (view == null || ((ViewHolder)view.Tag).IsMoreEmptyView)
            {
                view = ((Activity)ctx).LayoutInflater.Inflate(Resource.Layout.LeaderboardListItemLayout, null);

                holder = new ViewHolder();

                holder.Rank = view.FindViewById<TextView>(Resource.Id.leaderboard_list_item_rank);
                holder.Rank.Typeface = this._TypeFace;
                holder.Icon = view.FindViewById<ImageView>(Resource.Id.leaderboard_list_item_icon);
                holder.Name = view.FindViewById<TextView>(Resource.Id.leaderboard_list_item_name);
                holder.Score = view.FindViewById<TextView>(Resource.Id.leaderboard_list_item_score);
                holder.CancellationSource = new System.Threading.CancellationTokenSource();
                view.Tag = holder;

                _Tracker.RegisterDispose(view);
                _Tracker.RegisterDispose(holder);
                // Registers the row's child views with the tracker as well, which needs the
                // holder's fields to be assigned first, as they are above.
                holder.RegisterDispose(_Tracker);
            }
            else
            {
                // A recycled row keeps its picture only when it showed the same account with the
                // same link and its load was not cancelled; a true updateProfilePicture then skips
                // LoadThumbnail. Otherwise the pending load is cancelled and a fresh source is
                // set.
                holder = (ViewHolder)view.Tag;
                // only update it when we need it
                if (holder.Id == scoreItem.ScoreEntry.Account && !holder.CancellationSource.IsCancellationRequested && holder.ProfileLink == scoreItem.ScoreEntry.ProfilePictureLink)
                    updateProfilePicture = true;
                else {
                    holder.CancellationSource.Cancel();
                    holder.CancellationSource = new System.Threading.CancellationTokenSource();
                }
            }

            // The holder is reset for this item on every path, so the next recycle compares
            // against the current account and link.
            holder.IsMoreEmptyView = false;
            holder.Id = scoreItem.ScoreEntry.Account;
            string rank = string.Empty;

            holder.Rank.Text = scoreItem.DisplayRank;
            holder.Name.Text = scoreItem.DisplayName;
            holder.Score.Text = scoreItem.DisplayScore;
            holder.ProfileLink = scoreItem.ScoreEntry.ProfilePictureLink;

            if (!updateProfilePicture)
                LoadThumbnail(view, scoreItem, holder);

            return view;
        }

        void LoadThumbnail(View view, LeaderboardScoreItem scoreItem, ViewHolder holder)
        {
            string id = holder.Id;
            if (id != ((ViewHolder)view.Tag).Id)
                // view is for different entity, don't load
                return;
            var thumbnailHash = scoreItem.ProfileHash;
            // A cancelled source means this row has moved on, so no load is started.
            if (holder.CancellationSource.Token.IsCancellationRequested)
                return;
            // Each request gets its own new source, and the replaced one is cancelled so any load
            // still tied to it stops.
            holder.CancellationSource.Cancel();
            holder.CancellationSource = new System.Threading.CancellationTokenSource();

            int w = holder.Icon.LayoutParameters.Width;
            // A non-positive layout width means match_parent or wrap_content, so a fixed 50dp in
            // pixels is requested instead.
            if (w <= 0)
                w = PlatformUtils.ConvertDipToPix(50);

            _Tracker.GetProfileBitmapFromHash(
                thumbnailHash,
                w,
                Core.BlobFilter.Circle,
                holder.CancellationSource.Token,
                (b, initial) =>
                {
                    holder.Icon.SetImageBitmap(b);
                    return true;
                },
                () =>
                {
                    // On failure the icon is cleared so a recycled row does not keep showing the
                    // previous person's picture.
                    holder.Icon.SetImageBitmap(null);
                },
                false);
        }

        /// <summary>
        /// Derives from Java.Lang.Object so it can be stored in View.Tag.
        /// </summary>
        public class ViewHolder : Java.Lang.Object
        {
            public string Id;
            public System.Threading.CancellationTokenSource CancellationSource;
            public ImageView Icon;
            public TextView Rank;
            public TextView Name;
            public TextView Score;
            
            public string ProfileLink;
            public bool IsMoreEmptyView;

            /// <summary>
            /// Drops the view references before base disposal. Id, ProfileLink and
            /// CancellationSource are left as they are.
            /// </summary>
            protected override void Dispose(bool disposing)
            {
                Icon = null;
                Name = null;
                Score = null;
                Rank = null;

                base.Dispose(disposing);
            }

            /// <summary>
            /// Registers each child view with the tracker. Holders of placeholder rows never call
            /// this, since their view fields stay null.
            /// </summary>
            public void RegisterDispose(OmletBitmapTracker tracker)
            {
                tracker.RegisterDispose(this.Rank);
                tracker.RegisterDispose(this.Icon);
                tracker.RegisterDispose(this.Name);
                tracker.RegisterDispose(this.Score);
            }
        }
    }
}
