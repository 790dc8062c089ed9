/*
 * Submits one game score with the player's location, then turns the server's ranking reply into
 * display strings for a result screen. PrepareAndUpdateView opens a progress dialog, finds the
 * game id, sends the score at a cached or newly fetched location, and hands off to
 * ReadyToUpdateView. ReadyToUpdateView either alerts and leaves, or sets HasLocation and asks the
 * context to redraw. The rank and location properties read _HighScoreItem, so they carry real
 * values only after that reply arrives. SendScoreToFeed uses _Game and _GameId, which are set
 * during preparation.
 */
using System;
using System.Text;
using System.Threading.Tasks;
using Core.Model;
using Gartevia;
using Vernacular;
using Core.Nearby;
using Core.Html;

namespace Core {
	public class GameHighScoreResultViewModel : ViewModel {

		/// <summary>
		/// Handle returned by ProgressDialog; TryCloseFindingDialog sets its result, and the error
		/// paths do so before showing an alert or leaving.
		/// </summary>
		TaskCompletionSource<bool> _FindingDialog;
		string _HighScoreToken;
		long _Score;
		LDItemId _GameId;
		ElvoraAppItem _Game;
		/// <summary>
		/// Server reply to the score submission; it is null until SendHighScore returns, and stays
		/// null when the submission fails.
		/// </summary>
		LDScoreResponse _HighScoreItem;
		bool _HasLocation;

		public GameHighScoreResultViewModel (string highScoreToken, long score)
		{
			_HighScoreToken = highScoreToken;
			_Score = score;
		}

		public long Score { get {
				return _Score;
			}
		}

		public bool HasLocation {
			get{
				return _HasLocation;
			}
		}

		/// <summary>
		/// async void, so callers cannot await it; the outcome reaches the screen only through
		/// ctx.UpdateView or ctx.Leave.
		/// </summary>
		public async void PrepareAndUpdateView(IGameHighScoreResultViewContext ctx, ElvoraAppItemFactory appItemFactory)
		{
			_FindingDialog = PlatformTasks.ProgressDialog(
				ctx,
				Catalog.GetString("Please wait"),
				Catalog.GetString("Let's find out how you did..."),
				false,
				null);
			// A verified token takes the game id from GamesUtil; otherwise the id is parsed from
			// the token with the factory. A missing id, or an id with no local app item, closes
			// the dialog and leaves the screen.
			if(GamesUtil.VerifyHighScoreToken(_HighScoreToken))
			{
				_GameId = GamesUtil.GetGameId();
				_Game = ctx.GetAppItem(_GameId.CreateKey());
			}
			else
			{
				_GameId = GamesUtil.TryGetGameId(_HighScoreToken, appItemFactory);
				if(_GameId == null)
				{
					TryCloseFindingDialog();
					await PlatformTasks.AlertDialog(
						ctx,
						Catalog.GetString("Game Error!"),
						Catalog.GetString("GameId could not be found because the token was not passed back correctly."),
						null
					);
					ctx.Leave();
					return;
				}
				_Game = ctx.GetAppItem(_GameId.CreateKey());
				if (_Game == null)
				{
					Logger.WriteLine("GameLeaderboardFragment::UpdateViewAfterLocation():: Could not find a valid game in the local database given the game's ldItemId");
					TryCloseFindingDialog();
					ctx.Leave();
					return;
				}
			}
			// With no cached location, UpdateCurrentLocation gets two callbacks, one for a fresh
			// location and one for a previous one. Each submits the score and then runs
			// ReadyToUpdateView through DispatchAdapter, whereas the cached path calls it directly
			// after the await.
			var cl = GamesUtil.CurrentLocation;
			if (cl == null) {
				GamesUtil.UpdateCurrentLocation(
					ctx,
					async delegate(Location loc) {
						_HighScoreItem = await GamesUtil.SendHighScore(_GameId, _Score, loc.Lat, loc.Lng);
						new DispatchAdapter().Invoke(() => ReadyToUpdateView(ctx, loc.Lat, loc.Lng));
					},
					async delegate(Location previousLocation) {
						_HighScoreItem = await GamesUtil.SendHighScore(_GameId, _Score, previousLocation.Lat, previousLocation.Lng);
						new DispatchAdapter().Invoke(async () => ReadyToUpdateView(ctx, previousLocation.Lat, previousLocation.Lng));
					}
				);
			} else {
				_HighScoreItem = await GamesUtil.SendHighScore(_GameId, _Score, cl.Lat, cl.Lng);
				ReadyToUpdateView(ctx, cl.Lat, cl.Lng);
			}
		}

		async void ReadyToUpdateView(IGameHighScoreResultViewContext ctx, double latitude, double longitude)
		{
			// A null reply means the submission failed. The screen is left whether or not the
			// alert throws, so it never stays open without data.
			if (_HighScoreItem == null) {
				TryCloseFindingDialog();
				try {
					await PlatformTasks.AlertDialog (
						ctx,
						Catalog.GetString ("Server Error!", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_ReadyToUpdateView1.png"),
						Catalog.GetString ("There was a problem submitting your score, but don't worry, we'll resend it later :)", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_ReadyToUpdateView2.png"),
						null
					);
					ctx.Leave ();
				} catch {
					ctx.Leave ();
				}
				return;
			}

			// A latitude at or below -999 is treated as no location: -999 shows a toast and sets
			// HasLocation false, while 48.2 sets it true. Ranks are still shown either way,
			// because a reply exists.
			if (latitude <= -999) {
				PlatformTasks.Toast(ctx, Catalog.GetString("Unable to find your location", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_ReadyToUpdateView3.png"), false);
				_HasLocation = false;
			} else {
				_HasLocation = true;
			}
			ctx.UpdateView ();
		}

		/// <summary>
		/// Can be called more than once, since TrySetResult returns false instead of throwing after
		/// the first result; a null dialog is skipped.
		/// </summary>
		public void TryCloseFindingDialog() {
			if (_FindingDialog != null)
				_FindingDialog.TrySetResult(true);
		}

		/// <summary>
		/// Saves a bundled pin image into the blob store and fetches it back as a perpetual blob by
		/// that hash. The returned stream is then re-hashed, and the local file path for that hash
		/// is returned.
		/// </summary>
		public async Task<string> GetStaticImageMapBlobPath(IContextProvider ctx)
		{
			var mem = await AppSupport.Shared.GetBlob (
					uri: null,
					hash: AppSupport.Shared.SaveBlob (PlatformUtils.GetAssetStream ("Static/picture_your_pin_on_map.png")),
					perpetual: true
				);
			var hash = GarteviaBlobProcessor.HashForStream (mem);
			var path = await GarteviaBlobProcessor.LocalPathForBlobAsync (hash, BlobFilter.None);
			return path;
		}

		/// <summary>
		/// Reads the feed under the storage lock. If found, builds a high-score message carrying
		/// the game name, encoded id, score and the reply as JSON, attaches the icon as a thumbnail
		/// and sends it in the background; otherwise it shows an error toast.
		/// </summary>
		public void SendScoreToFeed(IContextProvider ctx, long feedId)
		{

			var feed = App.Shared.Storage.Locked((AppModel.AppStorageContext sc) => sc.GetObjectById<Feed>(feedId));

			if (feed != null) {
				var imr = Sendable<IHighScoreObj>.Create();
				imr.Obj.AppName = _Game.Name;
				imr.Obj.EncodedGameId = _GameId.CreateKey ();
				imr.Obj.Score = Score;
				imr.Obj.EncodedJson = JsonUtils.SerializeObject (_HighScoreItem);
				byte[] iconHash = null;
				// For bundled games the asset path is the icon link without its first 22
				// characters. That asset is saved, resized to 640 and saved again, so iconHash
				// ends up as the hash of the resized image.
				if (_Game.IsBundled && _Game.IconBlobLinkString != null) {
					var assetPath = _Game.IconBlobLinkString.Substring (22);
					var assetStream = PlatformUtils.GetAssetStream (assetPath);
					iconHash = AppSupport.Shared.SaveAndHashBlob (assetStream);
					iconHash = AppSupport.Shared.SaveAndHashBlob (PlatformUtils.ResizeImage (new Uri (string.Format ("file://{0}", GarteviaBlobProcessor.LocalPathForBlob (iconHash, BlobFilter.None))), 640, true, true).Image);
				} else {
					iconHash = GarteviaBlobProcessor.HashForGarteviaUrl (_Game.IconBlobLinkString);
				}
				// Runs after the icon blob is fetched, blocking on SendToFeedAsync; the toast
				// appears only after a send completes, and send failures are only logged.
				ExceptionSupport.IgnoreExceptions(AppSupport.Shared.GetBlob(null, iconHash, true).ContinueWith(task =>
				{
					imr.AttachBlob(task.Result, t => t.ThumbnailHash, "image/png", null, GarteviaBlobProcessor.THUMBNAIL_CATEGORY);
					try
					{
						imr.SendToFeedAsync(feedId).Wait();
						PlatformTasks.Toast(ctx, Catalog.Format(Catalog.GetString("Share to {0}", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_SendScoreToFeed1.png"), feed.Name), false);
					}
					catch(Exception e)
					{
						Logger.WriteLine("Checkin failed to send: {0}", e);
					}
				}), true);
			} else {
				PlatformTasks.Toast(ctx, Catalog.GetString("Error creating chat"), false);
			}	
		}
	

		public string DisplayScore { 
			get{ 
				// "n0" groups digits by the current culture without decimals, e.g. 1234567 gives
				// "1,234,567" under en-US.
				return _Score.ToString ("n0");
			}
		}

		/// <summary>
		/// Empty when there is no reply yet or the reply has no global rank.
		/// </summary>
		public string DisplayGlobalRank {
			get {
				if (_HighScoreItem != null) {
					if (_HighScoreItem.GlobalRank.HasValue) {
						return _HighScoreItem.GlobalRank.ToString();
					}
				}
				return string.Empty;
			}
		}

		/// <summary>
		/// Radius in which the score is best. No reply or no distance gives "&amp;lt;50m", and a
		/// negative distance gives "THE WORLD!!". 750 gives "750m", and 2500 becomes 2500/1000f =
		/// 2.5, giving "2.5km".
		/// </summary>
		public string DisplayScoreRange {
			get{
				if (_HighScoreItem != null) {
					var distanceBestFor = _HighScoreItem.DistanceBestFor;
					if (!distanceBestFor.HasValue) {
						return "&lt;50m";
					} else if (distanceBestFor.HasValue && distanceBestFor < 0) {
						return Catalog.GetString("THE WORLD!!");
					} else if (distanceBestFor.HasValue && distanceBestFor < 1000) {
						return distanceBestFor+"m";
					} else {
						var distanceInKm = distanceBestFor.Value/1000f;
						return distanceInKm.ToString("n1")+"km";
					}
				}
				return "&lt;50m";
			}
		}

		public enum LocationLevel{
			Continent,
			Country,
			City
		}

		/// <summary>
		/// Chooses the place name for the level from DisplayLocationLevel, so it stays consistent
		/// with DisplayLocalRank.
		/// </summary>
		public string DisplayLocation{
			get{
				switch (DisplayLocationLevel) {
				case LocationLevel.Continent:
					return _HighScoreItem.Continent;
				case LocationLevel.Country:
					return _HighScoreItem.Country;
				case LocationLevel.City:
					return _HighScoreItem.City;
				default:
					return _HighScoreItem.Continent;
				}
			}
		}

		/// <summary>
		/// Rank at the same level as DisplayLocation, with Continent used by default.
		/// </summary>
		public string DisplayLocalRank {
			get{
				switch (DisplayLocationLevel) {
				case LocationLevel.Continent:
					return _HighScoreItem.ContinentRank.ToString();
				case LocationLevel.Country:
					return _HighScoreItem.CountryRank.ToString();
				case LocationLevel.City:
					return _HighScoreItem.CityRank.ToString();
				default:
					return _HighScoreItem.ContinentRank.ToString();
				}
			}
		}

		/// <summary>
		/// Compares the reply's LocalLevel string with enum names. GLOBAL and CONTINENT map to
		/// Continent, and COUNTRY maps to Country. Any other value, null included, maps to City,
		/// while no reply at all maps to Continent.
		/// </summary>
		public LocationLevel DisplayLocationLevel{
			get{
				if (_HighScoreItem == null) {
					return LocationLevel.Continent;
				} else if (_HighScoreItem.LocalLevel == GamesUtil.LocationType.GLOBAL.ToString ()
				           || _HighScoreItem.LocalLevel == GamesUtil.LocationType.CONTINENT.ToString ()) {
					return LocationLevel.Continent;
				} else if (_HighScoreItem.LocalLevel == GamesUtil.LocationType.COUNTRY.ToString ()) {
					return LocationLevel.Country;
				} else {
					return LocationLevel.City;
				}
			}
		}

		/// <summary>
		/// Each label below is looked up through Catalog on every read, so it follows the current
		/// translation catalog.
		/// </summary>
		public string LocalizedPlayAgain {
			get {
				return Catalog.GetString ("PLAY AGAIN", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_LocalizedPlayAgain.png");
			}
		}

		public string LocalizedShare {
			get {
				return Catalog.GetString ("SHARE", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_LocalizedShare.png");
			}
		}

		public string LocalizedYouAreTheKingOf {
			get { 
				return Catalog.GetString ("YOU ARE THE KING OF", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_LocalizedYouAreTheKingOf.png");
			}
		}

		public string LocalizedYourScore {
			get {
				return Catalog.GetString ("Your score", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_LocalizedYourScore.png");
			}
		}

		public string LocalizedWorldRank {
			get {
				return Catalog.GetString ("World Rank", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_LocalizedWorldRank.png");
			}
		}

		public string LocalizedLocalRank {
			get {
				return Catalog.GetString ("Local Rank", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_LocalizedLocalRank.png");
			}
		}

		public string LocalizedDefaultScoreRange {
			get {
				return Catalog.GetString ("-", "https://translations.example/2015_August_V1/Games/GameHighScoreResultViewModel_LocalizedDefaultScoreRange.png");
			}
		}
	}
}
