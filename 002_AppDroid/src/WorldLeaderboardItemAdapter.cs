/*
 * Adapts a leaderboard view model's score items to list rows. Ordinary items fill a recycled row
 * with rank, name and score and start an asynchronous profile picture load, while control items
 * get a freshly inflated empty-state layout. Each row keeps a ViewHolder in its Tag with its
 * subviews, the account it shows and a cancellation source for its picture load. Views and holders
 * are registered with the tracker from the constructor, which also supplies the bitmaps.
 */
using System;
using Core;
using Android.Content;
using Android.Views;
using Android.App;
using Android.Util;
using Android.Widget;
using Android.Graphics;

namespace App.Droid
{
	public class WorldLeaderboardItemAdapter : ViewModelListAdapter<LeaderboardScoreItem>
	{
		/// <summary>
		/// Per-row cache stored in the view's Tag, which is why it derives from Java.Lang.Object.
		/// </summary>
		public class ViewHolder : Java.Lang.Object {
            /// <summary>
            /// Account of the score shown; reuse checks compare it with the incoming item.
            /// </summary>
            public string Id;
            /// <summary>
            /// Replaced whenever a new picture load starts; cancelling it abandons the load for
            /// earlier row content.
            /// </summary>
            public System.Threading.CancellationTokenSource CancellationSource;

			public ImageView Icon;
			public TextView Rank;
			public TextView Name;
			public TextView Score;

            public string ProfileLink;
            /// <summary>
            /// True for holders built for the empty layout, which lack row subviews and so cannot
            /// be reused for a score row.
            /// </summary>
            public bool IsMoreEmptyView;

            public void RegisterDispose (OmletBitmapTracker tracker) {
                tracker.RegisterDispose (Rank);
                tracker.RegisterDispose (Icon);
                tracker.RegisterDispose (Name);
                tracker.RegisterDispose (Score);
            }

            /// <summary>
            /// Drops the subview references before base disposal.
            /// </summary>
            protected override void Dispose (bool disposing) {
                Icon = null;
                Name = null;
                Score = null;
                Rank = null;
                base.Dispose (disposing);
            }
		}

		private readonly OmletBitmapTracker _Tracker;
		private Random _Random;
        private Typeface _TypeFace;
        private GameLeaderboardViewModel _ViewModel;

        public WorldLeaderboardItemAdapter(Context context, GameLeaderboardViewModel items, OmletBitmapTracker tracker) : base(items)
		{
			_Tracker = tracker;
			_Random = new Random ();
            // The bundled font is loaded once per adapter and applied to every rank text.
            _TypeFace = Typeface.CreateFromAsset(context.Assets, "Shared/Fonts/PoetsenOne.ttf");
            _ViewModel = items;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			var context = parent.Context;
			var view = convertView;
			ViewHolder viewHolder;
			var item = Items[position];

            bool hasHolded = false;
            // Control items always get a new empty layout instead of the recycled view.
            if (item.IsControlItem) {
                view = ((Activity)context).LayoutInflater.Inflate(Resource.Layout.leaderboard_isempty, null);
                viewHolder = new ViewHolder();
                viewHolder.IsMoreEmptyView = true;
                view.Tag = viewHolder;
                _Tracker.RegisterDispose(view);                    
                _Tracker.RegisterDispose(viewHolder);
                return view;
            }


            // A recycled empty-state view has no row subviews, so a new row is inflated in its
            // place.
            if (view == null || ((ViewHolder)view.Tag).IsMoreEmptyView) {
				view = ((Activity)context).LayoutInflater.Inflate(Resource.Layout.world_item, null);
				viewHolder = new ViewHolder();
				viewHolder.Rank = view.FindViewById<TextView>(Resource.Id.right_text);
                viewHolder.Rank.Typeface = _TypeFace;
				viewHolder.Icon = view.FindViewById<ImageView>(Resource.Id.image);
				viewHolder.Name = view.FindViewById<TextView>(Resource.Id.name);
                viewHolder.Score = view.FindViewById<TextView>(Resource.Id.bottom_text);
                viewHolder.CancellationSource = new System.Threading.CancellationTokenSource();
				view.Tag = viewHolder;
				_Tracker.RegisterDispose(view);
				_Tracker.RegisterDispose(viewHolder);
				viewHolder.RegisterDispose(_Tracker);
			}
			else {
				viewHolder = (ViewHolder)view.Tag;
                // If the account, picture link and an uncancelled load all still match, the row
                // content is unchanged; otherwise the pending load is cancelled and a fresh source
                // is created.
                if (viewHolder.Id == item.ScoreEntry.Account && !viewHolder.CancellationSource.IsCancellationRequested && viewHolder.ProfileLink == item.ScoreEntry.ProfilePictureLink) {
                    hasHolded = true;
				} else {
                    viewHolder.CancellationSource.Cancel();
                    viewHolder.CancellationSource = new System.Threading.CancellationTokenSource();
				}
			}

            viewHolder.IsMoreEmptyView = false;

            viewHolder.Id = item.ScoreEntry.Account;
            viewHolder.Rank.Text = item.DisplayRank;
            viewHolder.Name.Text = item.DisplayName;
            viewHolder.Score.Text = item.DisplayScore;

            viewHolder.ProfileLink = item.ScoreEntry.ProfilePictureLink;

			LoadThumbnail(view, item, viewHolder);

			return view;
		}

		private void LoadThumbnail(View view, LeaderboardScoreItem scoreItem, ViewHolder holder)
		{
			var id = holder.Id;
			if (id != ((ViewHolder)view.Tag).Id) {
				return;
			}


			var hash = scoreItem.ProfileHash;

            // Returns if the current source is already cancelled; otherwise cancels it and starts
            // over, so only the newest load for this holder holds a live token.
            if (holder.CancellationSource.Token.IsCancellationRequested) {
                return;
            }
            holder.CancellationSource.Cancel();
            holder.CancellationSource = new System.Threading.CancellationTokenSource ();

            // A zero or negative width, which includes the match and wrap layout constants, falls
            // back to 50 dp.
            var size = holder.Icon.LayoutParameters.Width;
			if (size <= 0) {
				size = PlatformUtils.ConvertDipToPix(50);
			}
			// On success the bitmap goes onto the holder's icon; the second callback clears the
			// icon.
			_Tracker.GetProfileBitmapFromHash(hash, size, BlobFilter.LongEdge, holder.CancellationSource.Token, (b, initial) => 
				{
                    holder.Icon.SetImageBitmap(b);
					return true;
				}, 
				() => 
				{
                    holder.Icon.SetImageBitmap(null);
				}, false);
		}
	}
}
