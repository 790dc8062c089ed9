/*
 * Serves nearby opponents for one game, one at a time, and handles reporting a player. NextGamer
 * pulls from a private queue and calls LoadMoreGamers when the queue is empty or short.
 * LoadMoreGamers asks GamesUtil for nearby candidate accounts and passes them one by one to
 * QueueGamer until one is queued. QueueGamer builds a NearbyGamerProfile from the account's
 * profile, stats and ranks, and starts a picture prefetch. Reporting runs ReportGamer, then
 * ReportGamerConfirmation, then FlagUser, which hands control back to the context if it implements
 * INearbyGameChallengeHandler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using System.Threading.Tasks;

using Gartevia;

using Newtonsoft.Json;

using Vernacular;

using Core.Html;
using Core.Messaging;
using Core.Model;

namespace Core
{
	public class NearbyGameChallengeViewModel : ViewModel
	{
		/// <summary>
		/// English reason codes sent with a report, picked by index. The order must match the
		/// localized options array built in ReportGamer, or a choice maps to the wrong reason.
		/// </summary>
		public string [] ReportReason= new string [] { "Porn", "Scam", "Harassment", "Spam", "Copyright", "Others" };
		/// <summary>
		/// The context is kept only through a weak reference, so this view model does not keep it
		/// alive. Identity is read from storage through App.Shared.Storage.Locked at construction.
		/// </summary>
		public NearbyGameChallengeViewModel (IContextProvider context, LDItemId gameId)
		{
			_ContextReference = new SafeWeakReference (context);
			_GameId = gameId;
			Identity = App.Shared.Storage.Locked (sc => sc.App.DefaultIdentity);
		}

		/// <summary>
		/// Resolves the weak reference on each use. It yields null once the target has been
		/// collected or is not an IContextProvider.
		/// </summary>
		IContextProvider _Context {
			get {
				return _ContextReference.Target as IContextProvider;
			}
		}

		/// <summary>
		/// FIFO queue of prepared opponents. QueueGamer appends to the end and NextGamer removes
		/// from index 0.
		/// </summary>
		List<NearbyGamerProfile> _NearbyGamers = new List<NearbyGamerProfile> ();

		LDItemId _GameId;

		SafeWeakReference _ContextReference;
		public Identity Identity {
			get;
			private set;
		}

		/// <summary>
		/// Queues at most one gamer per call, because the loop stops at the first candidate
		/// QueueGamer accepts. Nothing is queued if the response or its Candidates list is null.
		/// Only the first candidate in the list gets first = true. If candidate 1 has no picture
		/// and candidate 2 is queued, candidate 2's picture prefetch is not awaited.
		/// </summary>
		async Task LoadMoreGamers (double lat, double lng)
		{
			var resp = await GamesUtil.GetNearbyGamers (_GameId, lat, lng);
			if (resp != null && resp.Candidates != null) {
				int n = 0;
				foreach (var account in resp.Candidates) {
					n++;
					bool added = await QueueGamer (account, lat, lng, n==1); 
					if (added)
						break;
				}
			}
		}
		string _Location;
		/// <summary>
		/// Falls back to the localized "World" while _Location is null.
		/// </summary>
		public string Location {
			get {
				return _Location ?? Catalog.GetString ("World");
			}
		}
		/// <summary>
		/// Returns false only for a profile without a usable picture, which makes LoadMoreGamers
		/// try the next candidate. A null profile is still queued, as an item whose Profile is null
		/// and whose Account is unset, and it returns true.
		/// </summary>
		async Task<bool> QueueGamer (string account, double lat, double lng, bool first)
		{
			var profile = await GamesUtil.GetAccountProfile (account);
			if (profile == null) {
				var item = new NearbyGamerProfile ();
				item.Profile = null;
				_NearbyGamers.Add (item);
				return true;
			} else {
				if (profile.ProfilePictureLink == null || profile.ProfilePictureLink == "no profile image") {
					return false;
				} else {
					GamesUtil.GameChallengeStatsObj gameStats;
					gameStats = await GamesUtil.GetGameStats (account, _GameId);

					var win = await GamesUtil.GetHighScore (_GameId, lat, lng, account);

					// Stats and rank lookups may return null. Each shown value then stays at its
					// default: 0 wins or "-".
					long winCount = 0;
					if (gameStats != null) {
						winCount = gameStats.Won;
					}
					var global = "-";
					var local = "-";
					var rankLocal = "-";
					if (win != null) {
						if (win.GlobalRank != null) {
							global = win.GlobalRank.ToString ();
						}

						// Picks one local rank. Continent is used when LocalLevel is GLOBAL or
						// CONTINENT and both LocalRank and ContinentRank are set. Country is used
						// when LocalLevel is COUNTRY and CountryRank is set. Otherwise City is
						// used if CityRank and City are set. For example, LocalLevel "COUNTRY"
						// with CountryRank 12 gives local "12" and the country name.
						if (win.LocalRank != null && win.ContinentRank != null && (win.LocalLevel == GamesUtil.LocationType.GLOBAL.ToString () || win.LocalLevel == GamesUtil.LocationType.CONTINENT.ToString ())) {
							rankLocal = win.Continent;
							local = win.ContinentRank.ToString ();
						} else if (win.CountryRank != null && (win.LocalLevel == GamesUtil.LocationType.COUNTRY.ToString ())) {
							rankLocal = win.Country;
							local = win.CountryRank.ToString ();
						}  else if (win.CityRank != null && win.City != null) {
							rankLocal = win.City;
							local = win.CityRank.ToString ();
						}
					}

					var item = new NearbyGamerProfile ();
					item.Profile = profile;
					item.Account = account;
					item.WinCount = winCount;
					item.GlobalRank = global;
					item.LocalRank = local;
					// Upper-cased for display. The "-" default is unchanged by this.
					item.LocationName = rankLocal.ToUpper();

					// For the first candidate the download completes before the item is queued, so
					// the picture is likely on disk when NextGamer returns it.
					if (first) {
						await PrefetchPicture (profile);
					} else {
						PrefetchPicture (profile);
					}
					_NearbyGamers.Add (item);
					return true;
				}
			}
		}
		/// <summary>
		/// Skips the download when the blob for the picture's hash already exists at its local
		/// path. Otherwise it asks the shared pipeline's blob processor to fetch it by hash.
		/// Exceptions are caught here, so awaiting callers complete either way.
		/// </summary>
		public async Task PrefetchPicture (Gartevia.LDContactProfile profile)
		{
			try {
				byte[] hash = GarteviaBlobProcessor.HashForGarteviaUrl (profile.ProfilePictureLink);
				string localPath = GarteviaBlobProcessor.LocalPathForBlob (hash, BlobFilter.None);
				bool local = System.IO.File.Exists (localPath);
				if (!local) {
					GarteviaBlobProcessor processor = Pipeline.SharedInstance.Client.BlobProcessor;
					CancellationTokenSource cts = new CancellationTokenSource ();

					try {
						await Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync (null, hash, BlobFilter.None, true, cts.Token);
					} catch (Exception ex2) {

					}
				}
			} catch (Exception ex) {
			}
		}
		/// <summary>
		/// When the queue is empty, it optionally shows a toast and waits for one load. With fewer
		/// than 5 queued it starts another load. It returns null only if the queue is still empty,
		/// otherwise it removes and returns the head. For example, starting empty with a load that
		/// queues one gamer gives Count 1, so a second load starts and that gamer is returned.
		/// </summary>
		public async Task<NearbyGamerProfile> NextGamer (double lat, double lng, bool ShowAwaitToast = false)
		{
			if (_NearbyGamers.Count == 0) {
				if (ShowAwaitToast) PlatformTasks.Toast (_Context, LocalizedLookingForNearbyPlayers, false);
				await LoadMoreGamers (lat, lng);
			}

			if (_NearbyGamers.Count < 5) {
				LoadMoreGamers (lat, lng);
			}
			NearbyGamerProfile gamer;

			if (_NearbyGamers.Count == 0) {
				return null;
			}

			gamer = _NearbyGamers[0];
			_NearbyGamers.Remove (gamer);

			return gamer;
		}
		/// <summary>
		/// The selection task's integer result indexes both the localized options and ReportReason.
		/// Choosing the third option (index 2) reports "Harassment". The continuation runs only if
		/// the selection completed normally, and it runs on the current synchronization context.
		/// </summary>
		public void ReportGamer (string account)
		{
			var options = new string[]{ LocalizedReportPorn, LocalizedReportScam, LocalizedReportHarassment, LocalizedReportSpam, LocalizedReportCopyright, LocalizedReportOthers };

			var reasonSelection = PlatformTasks.OptionsSelection (_Context, LocalizedReportTitle, options);
			ExceptionSupport.DieOnException (reasonSelection.ContinueWith (t=> {
				ReportGamerConfirmation (account, ReportReason [t.Result]);
			}, System.Threading.CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion | TaskContinuationOptions.AttachedToParent, TaskScheduler.FromCurrentSynchronizationContext ()));
		}
		/// <summary>
		/// The dialog buttons are No then Yes. A true result flags the user and records a
		/// "FlagUser" UI event through GA. Any exception is caught inside this method.
		/// </summary>
		public async void ReportGamerConfirmation (string account, string reason)
		{
			try {
				var result = await PlatformTasks.ConfirmationDialog (_Context, LocalizedNotice, LocalizedNoticeReport, Catalog.GetString ("No", "Yes/No"), Catalog.GetString ("Yes", "Yes/No")); 
				if (result) {
					FlagUser (account, reason);
					GA.TrackEvent (GA.Category.UI, GA.Action.GamerProfileAction, "FlagUser");
				}
			} catch (Exception ex) {
			}
		}
		/// <summary>
		/// Calls GamesUtil.BlockUser, then shows the thank-you alert. After the alert, the context
		/// is given the chance to move on if it implements INearbyGameChallengeHandler. If the
		/// context has been collected, that step is skipped.
		/// </summary>
		public async void FlagUser (string account, string reason)
		{
			GamesUtil.BlockUser (account, reason);
			await PlatformTasks.AlertDialog (_Context, LocalizedReportedTitle, LocalizedReported);
			var t = _ContextReference.Target as INearbyGameChallengeHandler;
			if (t != null)
				t.ReportAndNextGamer ();
		}
		/// <summary>
		/// Counts challenges both initiated and received for this game, for example 3 + 4 = 7. It
		/// returns 0 when no stats come back.
		/// </summary>
		public async Task<long> GetChallengesCount (string account)
		{
			//Get For Challenging
			var gameStatsForChallenging = await GamesUtil.GetGameStats(account, _GameId);
			long countForChallenging;
			if(gameStatsForChallenging != null)
			{
				countForChallenging = gameStatsForChallenging.Initiated + gameStatsForChallenging.Received;
				return countForChallenging;
			}

			return 0;
		}

		/// <summary>
		/// Localized UI strings. Each getter looks up its text from Catalog on every read, with an
		/// optional translator note as the second argument.
		/// </summary>
		public string LocalizedTitle {
			get {
				return Catalog.GetString ("Challenge", "Title of the challenge screen ; https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedTitle.png");
			}
		}

		public string LocalizedNoChallengersTitle {
			get {
				return Catalog.GetString ("No Challengers!");
			}
		}

		public string LocalizedNoChallengers {
			get {
				return Catalog.GetString ("WOW! You're the last person on Earth! There is nobody to challenge!");
			}
		}

		public string LocalizedBadNetworkTitle {
			get {
				return Catalog.GetString ("Server Error!", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedBadNetworkTitle.png");
			}
		}

		public string LocalizedBadNetwork {
			get {
				return Catalog.GetString ("There was a problem retreiving nearby players, please try again!", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedBadNetwork.png");
			}
		}

		public string LocalizedNoLocationTitle {
			get {
				return Catalog.GetString ("No Location!", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedNoLocationTitle.png");
			}
		}

		public string LocalizedNoLocation {
			get {
				return Catalog.GetString ("We couldn't find your location. Please try again when your device can find its location.", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedNoLocation.png");
			}
		}
		public string LocalizedNext {
			get {
				return Catalog.GetString ("NEXT", "when the user wants to pass on a potential challenger ; https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedNext.png");
			}
		}

		public string LocalizedChallenge {
			get {
				return Catalog.GetString ("CHALLENGE", "when the user wants to challenge someone ; https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedChallenge.png");
			}
		}
		public string LocalizedReportedTitle {
			get {
				return Catalog.GetString ("Thank you", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedReportedTitle.png");
			}
		}

		public string LocalizedReported {
			get {
				return Catalog.GetString ("This user has been reported.", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedReported.png");
			}
		}

		public string LocalizedBack {
			get {
				return Catalog.GetString ("BACK", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedBack.png");
			}
		}

		public string LocalizedMenuReport {
			get {
				return Catalog.GetString ("Report", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedMenuReport.png");
			}
		}

		public string LocalizedReportTitle {
			get {
				return Catalog.GetString ("Report User", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedReportTitle.png");
			}
		}

		public string LocalizedReportPorn {
			get {
				return Catalog.GetString ("Porn Pictures", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedReportPorn.png");
			}
		}

		public string LocalizedReportScam {
			get {
				return Catalog.GetString ("Scam or Prostitution", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedReportScam.png");
			}
		}

		public string LocalizedReportHarassment {
			get {
				return Catalog.GetString ("Harassment", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedReportHarassment.png");
			}
		}

		public string LocalizedReportSpam {
			get {
				return Catalog.GetString ("Spam Advertisement", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedReportSpam.png");
			}
		}

		public string LocalizedReportCopyright {
			get {
				return Catalog.GetString ("Copyright infringment", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedReportCopyright.png");
			}
		}

		public string LocalizedReportOthers {
			get {
				return Catalog.GetString ("Others", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedReportOthers.png");
			}
		}

		public string LocalizedNotice {
			get {
				return Catalog.GetString ("Do not receive request from this person", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedNotice.png");
			}
		}

		public string LocalizedNoticeReport {
			get {
				return Catalog.GetString ("When you report this person, you will NEVER receive challenges from this person. Are you sure want to report this person?", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedNoticeReport.png");
			}
		}
		/// <summary>
		/// Shown as a hint tied to the BACK action, which the text limits to one use after NEXT.
		/// </summary>
		public string LocalizedHintBack {
			get {
				return Catalog.GetString ("Only one chance to back when you click next!", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedHintBack.png");
			}
		}
		/// <summary>
		/// Chooses the singular or plural form by count cast to int, then inserts count. A count of
		/// 1 gives "Challenge 1 time" and 5 gives "Challenge 5 times".
		/// </summary>
		public string GetLocalizedChallengeCount (long count)
		{
			return Catalog.Format (Catalog.GetPluralString ("Challenge {0} time", "Challenge {0} times", (int)count, "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_GetLocalizedChallengeCount.png"), count);
		}
		public string LocalizedPleaseWait
		{
			get {
				return Catalog.GetString ("Please wait", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedPleaseWait.png");
			}
		}
		/// <summary>
		/// Toast text that NextGamer shows while it waits on an empty queue, if ShowAwaitToast is
		/// set.
		/// </summary>
		public string LocalizedLookingForNearbyPlayers {
			get {
				return Catalog.GetString ("Looking for nearby players...", "https://assets.example/translation/2015_August_V1/Games/NearbyGameChallengeViewModel_LocalizedLookingForNearbyPlayers.png");
			}
		}
	}
}
