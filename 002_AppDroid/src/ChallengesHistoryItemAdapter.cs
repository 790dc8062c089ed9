/*
 * Fills the rows of a challenge-history list with each match's outcome, the game's icon and both
 * players' names and pictures. GetView either inflates a new row and caches its child views in a
 * ViewHolder stored as the row's Tag, or reuses an old row. When it reuses one, it compares the
 * holder's remembered game id, sender and receiver with the new challenge to decide which image
 * loads it can skip. Each of the three image slots has its own CancellationTokenSource. When a
 * reused row shows different data, that slot's old source is cancelled and replaced, and the new
 * token goes to the loads. Rows, holders and their child views are registered with the bitmap
 * tracker for disposal.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;
using Java.Lang;
using Gartevia;
using Android.Text;
using Android.Util;
using Exception = System.Exception;

namespace App.Droid
{
	class ChallengesHistoryItemAdapter : ViewModelListAdapter<GameChallenge>
	{
		/// <summary>
		/// Shared by every row: it loads the profile bitmaps and collects the views and holders it
		/// later disposes.
		/// </summary>
		private OmletBitmapTracker _Tracker;

		/// <summary>
		/// Loaded once per adapter from the app's assets and applied only when a row is first
		/// inflated, since reused rows keep their typeface.
		/// </summary>
		private Typeface _TypeFace;

		public ChallengesHistoryItemAdapter(Context context, ViewModelList<GameChallenge> model, OmletBitmapTracker tracker) : base(model)
		{
			_Tracker = tracker;
			_TypeFace = Typeface.CreateFromAsset(context.Assets, "Shared/Fonts/PoetsenOne.ttf");
		}

		/// <summary>
		/// An update* flag set to true means the slot already shows this challenge's data, so its
		/// reload is skipped. A flag can become true only for a reused row whose stored id matches
		/// and whose source for that slot has not been cancelled.
		/// </summary>
		public override View GetView(int position, View convertView, ViewGroup parent)
		{
			View vi = convertView;
			ViewHolder holder;
			GameChallenge challenge = Items[position];
			bool updateChallengee = false;
			bool updateChallenger = false;
			bool updateApp = false;

			if (vi == null)
			{
				// Inflates with a null parent, and the cast requires the list's context to be an
				// Activity.
				vi = ((Activity) parent.Context).LayoutInflater.Inflate(Resource.Layout.challenges_history_item, null);

				holder = new ViewHolder();
				holder.MatchResultBackground = vi.FindViewById<RelativeLayout>(Resource.Id.bg_win_lose_drawn);
				holder.MatchResultIcon = vi.FindViewById<ImageView>(Resource.Id.icon_win_lose_drawn);
				holder.GameIcon = vi.FindViewById<ImageView>(Resource.Id.game_icon);
				holder.Status = vi.FindViewById<TextView>(Resource.Id.status);
				holder.ChallengerName = vi.FindViewById<TextView>(Resource.Id.challenger);
				holder.ChallengerIcon = vi.FindViewById<ImageView>(Resource.Id.challenger_icon);
				holder.Versus = vi.FindViewById<TextView>(Resource.Id.versus);
				holder.ChallengeeName = vi.FindViewById<TextView>(Resource.Id.challengee);
				holder.ChallengeeIcon = vi.FindViewById<ImageView>(Resource.Id.challengee_icon);
				holder.ChallengeeLoseIcon = vi.FindViewById<ImageView>(Resource.Id.challengee_lose_icon);
				holder.ChallengerLoseIcon = vi.FindViewById<ImageView>(Resource.Id.challenger_lose_icon);
				holder.ChallengeeLoseBg = vi.FindViewById<View>(Resource.Id.challengee_lose_bg);
				holder.ChallengerLoseBg = vi.FindViewById<View>(Resource.Id.challenger_lose_bg);
				holder.ChallengeeWinIcon = vi.FindViewById<ImageView>(Resource.Id.challengee_win_icon);
				holder.ChallengerWinIcon = vi.FindViewById<ImageView>(Resource.Id.challenger_win_icon);

				holder.Status.Typeface = _TypeFace;
				holder.Versus.Typeface = _TypeFace;

				// Each async image slot gets its own source, so reuse can cancel one slot without
				// disturbing the others.
				holder.ChallengerCancellationSource = new CancellationTokenSource();
				holder.ChallengeeCancellationSource = new CancellationTokenSource();
				holder.AppCancellationSource = new CancellationTokenSource();

				vi.Tag = holder;
				_Tracker.RegisterDispose(vi);
				_Tracker.RegisterDispose(holder);
				// Registers each of the holder's fifteen child views with the tracker as well.
				holder.RegisterDispose(_Tracker);
			}
			else
			{
				holder = (ViewHolder)vi.Tag;
				// With byte[] operands, == is reference equality, so the icon is kept only when
				// the same array instance is stored. For example, a row that showed game A and now
				// gets game B cancels A's source and reloads the icon.
				if (holder.BundleId == challenge.EncodedGameId && !holder.AppCancellationSource.IsCancellationRequested)
				{
					updateApp = true;
				}
				else
				{
					// Cancel before replacing, so a load still holding the old token can tell its
					// row has moved on.
					holder.AppCancellationSource.Cancel();
					holder.AppCancellationSource = new CancellationTokenSource();
				}

				if (holder.SenderId == challenge.SenderId && !holder.ChallengerCancellationSource.IsCancellationRequested)
				{
					updateChallenger = true;
				}
				else
				{
					holder.ChallengerCancellationSource.Cancel();
					holder.ChallengerCancellationSource = new CancellationTokenSource();
				}

				if (holder.ReceiverId == challenge.ReceiverId && !holder.ChallengeeCancellationSource.IsCancellationRequested)
				{
					updateChallengee = true;
				}
				else
				{
					holder.ChallengeeCancellationSource.Cancel();
					holder.ChallengeeCancellationSource = new CancellationTokenSource();
				}
			}

			// These are stored after the comparisons above, so the next reuse compares against
			// this challenge. BundleId is stored only when the game icon is reloaded.
			holder.Id = challenge.Id;
			holder.SenderId = challenge.SenderId;
			holder.ReceiverId = challenge.ReceiverId;

			bool loserIsChallenger = false;
			bool loserIsChallengee = false;
			bool winnerIsChallenger = false;
			bool winnerIsChallengee = false;
			// The outcome is phrased from the local user's side, and IsReceiver says which side
			// that is. For example, Winner Receiver with IsReceiver true gives "You won" with the
			// challengee as winner, while Winner Sender with IsReceiver true falls to the lost
			// branch with the challenger as winner. For any other state, the status text, result
			// icon and background stay as the row last had them.
			if (challenge.State == MatchState.Completed)
			{
				if ((challenge.Winner == MatchWinner.Receiver && challenge.IsReceiver) || (challenge.Winner == MatchWinner.Sender && !challenge.IsReceiver))
				{
					holder.Status.Text = ChallengesListViewModel.LocalizedYouWon;
					holder.MatchResultIcon.SetImageResource(Resource.Drawable.match_win);
					holder.MatchResultBackground.SetBackgroundResource(Resource.Drawable.results_area_win);

					if (challenge.IsReceiver)
					{
						loserIsChallenger = true;
						winnerIsChallengee = true;
					}
					else
					{
						loserIsChallengee = true;
						winnerIsChallenger = true;
					}
				}
				else if (challenge.Winner == MatchWinner.Tie)
				{
					holder.Status.Text = ChallengesListViewModel.LocalizedTie;
					holder.MatchResultIcon.SetImageResource(Resource.Drawable.match_drawn);
					holder.MatchResultBackground.SetBackgroundResource(Resource.Drawable.results_area_drawn);
				}
				else
				{
					holder.Status.Text = ChallengesListViewModel.LocalizedYouLost;
					holder.MatchResultIcon.SetImageResource(Resource.Drawable.match_lose);
					holder.MatchResultBackground.SetBackgroundResource(Resource.Drawable.results_area_lose);

					if (challenge.IsReceiver)
					{
						loserIsChallengee = true;
						winnerIsChallenger = true;
					}
					else
					{
						loserIsChallenger = true;
						winnerIsChallengee = true;
					}
				}
			}
			else if (challenge.State == MatchState.Rejected || challenge.State == MatchState.NoResponse)
			{
				// The run-away text depends on who received the challenge, but both cases use the
				// same icon and background.
				if (challenge.IsReceiver)
				{
					holder.Status.Text = ChallengesListViewModel.LocalizedYouRanAway;
				}
				else
				{
					holder.Status.Text = ChallengesListViewModel.LocalizedTheyRanAway;
				}
				holder.MatchResultIcon.SetImageResource(Resource.Drawable.run_away);
				holder.MatchResultBackground.SetBackgroundResource(Resource.Drawable.results_area_run_away);
			}

			// load game icon
			if (!updateApp)
			{
				ElvoraAppItem appItem = ElvoraDroidAppItemFactory.GetAppItem(challenge.EncodedGameId);
				LoadAppThumbnail(appItem, holder.GameIcon, holder.AppCancellationSource);
				holder.BundleId = challenge.EncodedGameId;
			}

			// The local user's name and thumbnail hash are read under the storage lock on every
			// call.
			byte[] thumbnailHash = Core.App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.ThumbnailHash);
			string userName = Core.App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity.Name);

			// The local user fills the challengee slot when they received the challenge and the
			// challenger slot otherwise. The opponent's slot is filled from their account profile.
			// The local name is set on every call, but the opponent's name only changes when their
			// profile is fetched again.
			if (challenge.IsReceiver)
			{
				holder.ChallengeeName.Text = userName;
				if (!updateChallengee)
				{
					LoadProfilePicture(thumbnailHash, holder.ChallengeeIcon, holder.ChallengeeCancellationSource);
				}

				if (!updateChallenger)
				{
					UpdateContactProfile(challenge.SenderId, holder.ChallengerIcon, holder.ChallengerName, holder.ChallengerCancellationSource);
				}
			}
			else
			{
				holder.ChallengerName.Text = userName;
				if (!updateChallenger)
				{
					LoadProfilePicture(thumbnailHash, holder.ChallengerIcon, holder.ChallengerCancellationSource);
				}

				if (!updateChallengee)
				{
					UpdateContactProfile(challenge.ReceiverId, holder.ChallengeeIcon, holder.ChallengeeName, holder.ChallengeeCancellationSource);
				}
			}

			// Lose markers are hidden on every call, and a win icon appears only on the winner's
			// side, so ties and run-aways show none.
			holder.ChallengerLoseIcon.Visibility = ViewStates.Gone;
			holder.ChallengeeLoseIcon.Visibility = ViewStates.Gone;
			holder.ChallengerLoseBg.Visibility = ViewStates.Gone;
			holder.ChallengeeLoseBg.Visibility = ViewStates.Gone;

			holder.ChallengerWinIcon.Visibility = winnerIsChallenger ? ViewStates.Visible : ViewStates.Gone;
			holder.ChallengeeWinIcon.Visibility = winnerIsChallengee ? ViewStates.Visible : ViewStates.Gone;

			return vi;
		}

		/// <summary>
		/// The name is set as soon as the profile arrives; a null profile, or a row recycled
		/// meanwhile (its token cancelled), leaves both name and picture as they were.
		/// </summary>
		private async void UpdateContactProfile(string accountId, ImageView icon, TextView name, CancellationTokenSource cancellationSource)
		{
			LDContactProfile profile = await GamesUtil.GetAccountProfile(accountId);
			if (profile == null || cancellationSource.IsCancellationRequested)
				return;

			name.Text = profile.Name;
			// The picture link is turned into a blob hash so the opponent's picture goes through
			// the same tracker path as the local user's.
			byte[] thumbnailHash = Core.GarteviaBlobProcessor.HashForGarteviaUrl(profile.ProfilePictureLink);
			LoadProfilePicture(thumbnailHash, icon, cancellationSource);
		}

		private void LoadProfilePicture(byte[] thumbnailHash, ImageView icon, CancellationTokenSource cancellationSource)
		{
			// A layout width of zero or below, as with the negative match-parent and wrap-content
			// constants, falls back to 40 dp converted to pixels.
			int width = icon.LayoutParameters.Width;
			if (width <= 0)
			{
				width = PlatformUtils.ConvertDipToPix(40);
			}

			// On success the bitmap is shown. On failure the icon is cleared so no picture from an
			// earlier challenge stays in a reused row.
			_Tracker.GetProfileBitmapFromHash(thumbnailHash, width, Core.BlobFilter.Circle, cancellationSource.Token, delegate (Bitmap b, bool initial)
			{
				icon.SetImageBitmap(b);
				return true;
			}, delegate
			{
				icon.SetImageBitmap(null);
			}, false);
		}

		/// <summary>
		/// Decodes the game's icon or placeholder and sets it directly on the view. The call in
		/// GetView is not awaited, so the row is returned before the icon appears.
		/// </summary>
		private async Task LoadAppThumbnail(ElvoraAppItem app, ImageView icon, CancellationTokenSource cancellationSource)
		{
			Bitmap bitmap = await BitmapFactory.DecodeStreamAsync((await app.GetIconOrPlaceholder()).GetReadStream());
			OmletBitmapLoader.CachedBitmap loadedBitmap = new OmletBitmapLoader.CachedBitmap(bitmap);
			icon.SetImageBitmap(loadedBitmap.Bitmap);
		}

		// Create a stub class to help with List recycling
		class ViewHolder : Java.Lang.Object
		{
			public RelativeLayout MatchResultBackground { get; set; }

			public ImageView MatchResultIcon { get; set; }

			public ImageView GameIcon { get; set; }

			public TextView Status { get; set; }

			public TextView ChallengerName { get; set; }

			public ImageView ChallengerIcon { get; set; }

			public TextView Versus { get; set; }

			public TextView ChallengeeName { get; set; }

			public ImageView ChallengeeIcon { get; set; }

			public ImageView ChallengeeLoseIcon { get; set; }

			public ImageView ChallengerLoseIcon { get; set; }

			public ImageView ChallengeeWinIcon { get; set; }

			public ImageView ChallengerWinIcon { get; set; }

			public View ChallengeeLoseBg { get; set; }

			public View ChallengerLoseBg { get; set; }

			public long Id { get; set; }

			/// <summary>
			/// BundleId, SenderId and ReceiverId record what the row currently shows, and GetView
			/// compares against them when the row is reused.
			/// </summary>
			public byte[] BundleId { get; set; }

			public string SenderId { get; set; }

			public string ReceiverId { get; set; }

			public CancellationTokenSource ChallengerCancellationSource { get; set; }

			public CancellationTokenSource ChallengeeCancellationSource { get; set; }

			public CancellationTokenSource AppCancellationSource { get; set; }

			/// <summary>
			/// Only the view references are dropped before the base dispose. The ids and
			/// cancellation sources stay set.
			/// </summary>
			protected override void Dispose(bool disposing)
			{
				MatchResultBackground = null;
				MatchResultIcon = null;
				GameIcon = null;
				Status = null;
				ChallengerName = null;
				ChallengerIcon = null;
				Versus = null;
				ChallengeeName = null;
				ChallengeeIcon = null;
				ChallengeeLoseIcon = null;
				ChallengerLoseIcon = null;
				ChallengeeLoseBg = null;
				ChallengerLoseBg = null;
				ChallengeeWinIcon = null;
				ChallengerWinIcon = null;

				base.Dispose(disposing);
			}

			public void RegisterDispose(OmletBitmapTracker tracker)
			{
				tracker.RegisterDispose(MatchResultBackground);
				tracker.RegisterDispose(MatchResultIcon);
				tracker.RegisterDispose(GameIcon);
				tracker.RegisterDispose(Status);
				tracker.RegisterDispose(ChallengerName);
				tracker.RegisterDispose(ChallengerIcon);
				tracker.RegisterDispose(Versus);
				tracker.RegisterDispose(ChallengeeName);
				tracker.RegisterDispose(ChallengeeIcon);
				tracker.RegisterDispose(ChallengeeLoseIcon);
				tracker.RegisterDispose(ChallengerLoseIcon);
				tracker.RegisterDispose(ChallengeeLoseBg);
				tracker.RegisterDispose(ChallengerLoseBg);
				tracker.RegisterDispose(ChallengeeWinIcon);
				tracker.RegisterDispose(ChallengerWinIcon);
			}
		}
	}
}
