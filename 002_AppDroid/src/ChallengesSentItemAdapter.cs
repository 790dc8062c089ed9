/*
 * Builds each row of the sent-challenges list from a GameChallenge. GetView recycles rows through
 * a ViewHolder stored in the view's Tag. If a recycled row still shows the same challenge id and
 * opponent and its loads were not cancelled, only the timestamp is refreshed. Otherwise the
 * holder's CancellationTokenSource is cancelled and replaced, and LoadAppThumbnail and
 * LoadProfileInfo start new loads through the shared OmletBitmapTracker using the new token.
 * LoadProfileInfo checks its captured source after awaiting, so a profile that arrives after the
 * row has moved on is not written into it.
 */
using System;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Views;
using Android.Graphics;
using Android.Widget;
using Android.Text;
using Android.Text.Style;
using Android.Media;
using Android.Provider;

using Core;
using Android.Database;
using Core.Model;
using Android.Content;

namespace App.Droid
{
	internal class ChallengesSentItemAdapter : ViewModelListAdapter<GameChallenge>
    {
        /// <summary>
        /// The same tracker the fragment owns; it receives disposal registrations for row views and
        /// serves every bitmap load.
        /// </summary>
        private OmletBitmapTracker _Tracker;
		public ChallengesSentItemAdapter (ViewModelList<GameChallenge> model, OmletBitmapTracker tracker) : base (model)
		{
            _Tracker = tracker;
		}

		public override View GetView(int position, View convertView, ViewGroup parent)
		{
            View v = convertView;
            ViewHolder holder;
            bool sameChallenge = false;
            
            var item = Items[position];
            // The row shows the other party: the sender if the user received the challenge,
            // otherwise the receiver. For example, a sent challenge with ReceiverId "b" shows
            // account "b".
            string challengerAccount;
            if (item.IsReceiver) challengerAccount = item.SenderId;
            else challengerAccount= item.ReceiverId;

			if (v == null)
			{
				v = ((Activity)parent.Context).LayoutInflater.Inflate (Resource.Layout.challenge_item, null);
				holder = new ViewHolder ();
				holder.GameIcon = v.FindViewById<ImageView> (Resource.Id.app_icon);
				holder.ChallengerName = v.FindViewById<TextView> (Resource.Id.notifications_challenger_name);
				holder.ChallengerIcon = v.FindViewById<ImageView> (Resource.Id.notifications_challenger_icon);
				holder.GameName = v.FindViewById<TextView> (Resource.Id.challenge_text);
				holder.TimeStamp = v.FindViewById<TextView> (Resource.Id.notifications_timestamp);
				// Each new holder gets its own source, and reuse for a different challenge cancels
				// and replaces it.
				holder.CancellationSource = new CancellationTokenSource ();
				v.Tag = holder;
                // The row view, its holder and, through holder.RegisterDispose, each cached child
                // view are all registered with the tracker.
                _Tracker.RegisterDispose(v);
                _Tracker.RegisterDispose(holder);
                holder.RegisterDispose(_Tracker);
			}
			else
			{
				holder = (ViewHolder)v.Tag;
				// A reused row skips reloading only if the id and account both match and its
				// source is still live. A source cancelled earlier, for example by Dispose, forces
				// a reload.
				if (holder.Id == item.Id &&
                    holder.ChallengerAccount == challengerAccount &&
					!holder.CancellationSource.IsCancellationRequested)
				{
                    sameChallenge = true;
				}
				else
				{

					// The old source is cancelled before it is replaced, so loads still running
					// for the previous challenge see cancellation.
					holder.CancellationSource.Cancel ();
					holder.CancellationSource = new CancellationTokenSource ();
				}
			}

			// These fields are written on every call so the next GetView for this view compares
			// against the current item.
			holder.Id = item.Id;
            holder.ChallengerAccount = challengerAccount;
			holder.IsReceiver = item.IsReceiver;
			// The timestamp is refreshed even when sameChallenge is true, so relative times stay
			// current on rebinding.
			holder.TimeStamp.Text = CommonUtils.FormatTimestampPretty(item.UpdatedTimestamp);

            if (!sameChallenge)
            {
                var app = ElvoraDroidAppItemFactory.GetAppItem (item.EncodedGameId);
                // The game icon and the waiting text are set only when an app item is found for
                // the encoded game id.
                if (app != null) {
                    LoadAppThumbnail (app, holder.GameIcon, holder.CancellationSource);
                    holder.GameName.TextFormatted = Html.FromHtml(ChallengesListViewModel.LocalizedWaitingFor (app.Name));
                }
                // Runs asynchronously, and GetView returns the row without waiting for the
                // profile.
                LoadProfileInfo (holder);
            }

			return v;
		}

		async Task LoadProfileInfo(ViewHolder holder)
		{
			// Captures the source in use now. If GetView replaces holder.CancellationSource for
			// another challenge, this captured source has been cancelled and the check after the
			// await stops.
			var cancellationSource = holder.CancellationSource;
			Gartevia.LDContactProfile senderToView = await GamesUtil.GetAccountProfile (holder.ChallengerAccount);
			if (cancellationSource.IsCancellationRequested) return;

            // With no profile, the name and icon are left as they are.
            if (senderToView == null) return;

            holder.ChallengerName.Text = senderToView.Name;

            var hash = GarteviaBlobProcessor.HashForGarteviaUrl (senderToView.ProfilePictureLink);
            // Falls back to 80 dip when the layout width isn't a positive pixel count, such as
            // MatchParent (-1) or WrapContent (-2).
            var size = holder.ChallengerIcon.LayoutParameters.Width;
            if (size <= 0)
            {
                size = PlatformUtils.ConvertDipToPix(80);
            }
            // On success the bitmap is set and true is returned; on failure the icon is cleared.
            _Tracker.GetProfileBitmapFromHash(
                hash,
                size,
                BlobFilter.None,
                holder.CancellationSource.Token,
                (b, initial) =>
                {
                    holder.ChallengerIcon.SetImageBitmap(b);
                    return true;
                },
                () => {
                    holder.ChallengerIcon.SetImageBitmap(null);
                },
                false);
		}

		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in View.Tag.
		/// </summary>
		class ViewHolder : Java.Lang.Object
		{
			public ImageView GameIcon { get; set; }
			public TextView ChallengerName { get; set; }
            public ImageView ChallengerIcon;
			public TextView GameName { get; set; }
			public TextView TimeStamp { get; set; }

            public long Id { get; set; }
			public CancellationTokenSource CancellationSource { get; set; }
			public string ChallengerAccount { get; set; }

            public string BundleId;
            public byte[] ChallengerThumbnailHash;
			public bool IsReceiver { get; set; }

			/// <summary>
			/// Cancels the holder's pending loads and drops its view references before the base
			/// dispose.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				CancellationSource.Cancel ();
				GameIcon = null;
				ChallengerName = null;
				ChallengerIcon = null;
				GameName = null;
				TimeStamp = null;
				base.Dispose (disposing);
			}

            public void RegisterDispose(OmletBitmapTracker tracker)
            {
                tracker.RegisterDispose(GameIcon);
                tracker.RegisterDispose(ChallengerName);
                tracker.RegisterDispose(ChallengerIcon);
                tracker.RegisterDispose(GameName);
                tracker.RegisterDispose(TimeStamp);
            }
		}

        async Task LoadAppThumbnail(Core.ElvoraAppItem app, ImageView icon, CancellationTokenSource cancellationSource)
        {
            // Width is 0 before the icon has been laid out, so a fresh row uses 120 dip instead.
            var thumbnailSize = icon.Width;
            if (thumbnailSize == 0) thumbnailSize = PlatformUtils.ConvertDipToPix(120);
            // Bundled apps load their icon from assets, using the link string with its first 22
            // characters removed as the path; other apps load it by ThumbnailHash.
            if (app.IsBundled)
            {
                string path = app.IconBlobLinkString.Substring(22);
                _Tracker.GetBitmapFromAsset(
                    path,
                    thumbnailSize,
                    BlobFilter.None,
                    cancellationSource.Token,
                    (b, initial) =>
                    {
                        icon.SetImageBitmap (b);
                        return true;
                    },
                    () => {
                        icon.SetImageBitmap(null);
                    });
            } 
            else
            {
                _Tracker.GetProfileBitmapFromHash(
                    app.ThumbnailHash,
                    thumbnailSize,
                    BlobFilter.None,
                    cancellationSource.Token,
                    (b, initial) =>
                    {
                        icon.SetImageBitmap (b);
                        return true;
                    },
                    () => {
                        icon.SetImageBitmap(null);
                    },
                    false);
            }
        }

	}
}
