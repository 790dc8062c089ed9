/*
 * Keeps the games feature's local state and wraps its server calls: last device location,
 * preference flags, one-game tokens, score and stats requests, profile lookups, challenge
 * create/complete, user blocking and opening a chat feed. Persistent state lives in the "games"
 * preferences store, reloaded on every access through ConfigPreferences, so each getter sees
 * whatever was last saved. Other shared state is the lazily created geolocator, a 20-entry profile
 * cache guarded by its own lock, and one random generator used for tokens. Call order matters for
 * challenges: one of the Token* methods must save game, opponent and challenge keys before
 * UpdateChallenge, GetGameId, GetOpponentId or CheckIfPendingChallenges read them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;

using Core.Messaging;
using Core.Model;
using Core.Nearby;
using Core.Html;

using Newtonsoft.Json;

using Gartevia;
using Xamarin.Geolocation;
using System.Runtime.Serialization;

namespace Core
{
	public static class GamesUtil
	{
		public class GameSettings {
			/// <summary>
			/// Kind of setting reported to NotifyGameSettingsChanged; OptInToGaming passes
			/// ACCEPT_CHALLENGE.
			/// </summary>
			public enum Type { ACCEPT_CHALLENGE, };
		}

		// safety, in case there is a leak we don't want to cause everything else to
		// become a memory hog
		static readonly Lucene.Net.Util.Cache.SimpleLruCache<string, LDContactProfile> _CachedProfiles = new Lucene.Net.Util.Cache.SimpleLruCache<string, LDContactProfile>(20);
		/// <summary>
		/// Every ContainsKey, Get and Put on _CachedProfiles runs under this lock because
		/// GetAccountProfile may be entered by several callers at once; once 20 accounts are cached
		/// the least recently used entry is dropped.
		/// </summary>
		static readonly Object _CachedProfilesLock = new Object ();

		/// <summary>
		/// One generator shared by every token method; NextTokenIndex locks on it around each
		/// GetBytes call.
		/// </summary>
		static readonly System.Security.Cryptography.RandomNumberGenerator _TokenRandom = System.Security.Cryptography.RandomNumberGenerator.Create ();

		public static bool ShouldShowTutorial;

		/// <summary>
		/// Loads the store afresh on each access, so reads never see a stale copy; writes only take
		/// effect after the Edit()...Save() chain reaches Save.
		/// </summary>
		public static AppPreferences ConfigPreferences {
			get {
				return AppPreferences.Load("games");
			}
		}

		/// <summary>
		/// Created from the first context provider passed to UpdateCurrentLocation and reused
		/// afterwards; providers passed on later calls are not consulted.
		/// </summary>
		private static Geolocator _Geolocator;

		/// <summary>
		/// Requests a new fix unless the stored one is under 30 minutes old and forceCache is
		/// false. When the request is skipped neither callback is invoked, so callers cannot rely
		/// on a callback always firing.
		/// </summary>
		public static void CacheLocationIfNeeded(IContextProvider contextProvider, 
            bool forceCache = false, 
            Action<Location> RanToCompletionAction = null,
            Action<Location> NotOnRanToCompletionAction = null) 
        { 
			if (IsCurrentLocationFresh && !forceCache)
				return;
			UpdateCurrentLocation(contextProvider, RanToCompletionAction, NotOnRanToCompletionAction);
		}

		/// <summary>
		/// Returns as soon as the position request is started; the outcome is delivered by one of
		/// two continuations on the same task. The success one is limited to neither faulted nor
		/// canceled, the fallback to anything but ran-to-completion, so exactly one of them runs.
		/// </summary>
		public static void UpdateCurrentLocation(IContextProvider contextProvider,
            Action<Location> RanToCompletionAction = null,
            Action<Location> NotOnRanToCompletionAction = null)
        {
			if (_Geolocator == null)
				_Geolocator = contextProvider.GetGeolocator();
			
			// Asks for 10 metre accuracy, then waits at most 6000 ms for the fix before the task
			// fails.
			_Geolocator.DesiredAccuracy = 10;

            Task<Position> positionTask = _Geolocator.GetPositionAsync(6000);

            positionTask.ContinueWith(t => {
                double lat = t.Result.Latitude;    // grab these now, before calling
                double lon = t.Result.Longitude;  // the next continuewith function, because it switches the thread context and kills AndroidHttpUrlConnection  :-((
                Location loc = new Location {
                    Time = DateTime.Now,
                    Lat = t.Result.Latitude,
                    Lng = t.Result.Longitude,
                };
                // Going through the setter stores the coordinates with the current local time and
                // may send a location update to the server before the success callback runs.
                CurrentLocation = loc;
                if (RanToCompletionAction != null)
                    RanToCompletionAction(loc);
            }, TaskContinuationOptions.NotOnFaulted | TaskContinuationOptions.NotOnCanceled);
            // A timeout, fault or cancellation lands here; the callback receives the stored
            // coordinates with a refreshed time, and gets Lat and Lng of -999 when no location was
            // ever saved.
            positionTask.ContinueWith(t => {
                ExceptionSupport.LogAndIgnore(t);   // just to be sure we didn't miss an exception in the middle
                Location loc = ReusePreviousLocation();
                if (NotOnRanToCompletionAction != null)
                    NotOnRanToCompletionAction(loc);
            }, TaskContinuationOptions.NotOnRanToCompletion); // continuation if the task failed to run to completion one way or another
		}

        #region Location
		/// <summary>
		/// Fresh means a latitude other than the -999 sentinel is stored and its timestamp is under
		/// 30 minutes old. Example: saved at 10:00, checked at 10:29 gives true, at 10:30 gives
		/// false. CurrentLocation uses a 60 minute cutoff, so between 30 and 60 minutes a location
		/// is not fresh yet is still returned.
		/// </summary>
		public static bool IsCurrentLocationFresh {
			get {
				double lat = ConfigPreferences.Get(GamePref.Latitude, -999.0);
				long ticks = ConfigPreferences.Get(GamePref.Ticks, 0L);
				if (lat == -999)
					return false;
		
				DateTime dateTime = new DateTime (ticks);
				return (DateTime.Now.Subtract (dateTime).TotalMinutes < 30) ? true : false;
			}
		}

		/// <summary>
		/// Rebuilt from three stored values on each read. Returns null when no latitude was saved
		/// or the saved time is more than 60 minutes ago; at exactly 60 minutes it is still
		/// returned because the test is a strict greater-than.
		/// </summary>
		public static Location CurrentLocation {
			get {
				double lat = ConfigPreferences.Get(GamePref.Latitude, -999.0);
				double lng = ConfigPreferences.Get(GamePref.Longitude, -999.0);
				long ticks = ConfigPreferences.Get(GamePref.Ticks, 0L);

				if (lat == -999)
					return null;

				DateTime dateTime = new DateTime (ticks);
				var now = DateTime.Now;
				TimeSpan timeSpan = now.Subtract (dateTime);

				//cant use locations after a while 
				if (timeSpan.TotalMinutes > 60)
					return null;

				var loc = new Location {
					Lat = lat,
					Lng = lng,
					Time = dateTime
				};
				return loc;
			}
			// The previous value is read through the getter, so a location older than 60 minutes
			// counts as none and always triggers a server update. The server is told only when
			// there is no previous location or the move exceeds 0.1 km; the new value is saved in
			// every case.
			set {
				Location prevLocation = CurrentLocation;
				if (value != null) {
					// let the server know of the location change if challenge
					// location has actually changed
                    if (prevLocation == null || prevLocation.DistInKm(value) > 0.1) {
						Pipeline.SharedInstance.Client.MessageSender.SendControlMessage(new LDUpdateChallengeLocationRequest {
							Latitude = value.Lat,
							Longitude = value.Lng,
						});
					}
				}

				ConfigPreferences.Edit()
				.Set(GamePref.Latitude, value.Lat)
				.Set(GamePref.Longitude, value.Lng)
				.Set(GamePref.Ticks, value.Time.Ticks)
				.Save();
			}
		}

        /// <summary>
        /// Skips both the sentinel and the age checks: with nothing stored it returns Lat and Lng
        /// of -999 and a Time of zero ticks.
        /// </summary>
        public static Location CurrentLocationIgnoreInvalid {
            get {
                double lat = ConfigPreferences.Get(GamePref.Latitude, -999.0);
                double lng = ConfigPreferences.Get(GamePref.Longitude, -999.0);
                long ticks = ConfigPreferences.Get(GamePref.Ticks, 0L);

                DateTime dateTime = new DateTime(ticks);

                var loc = new Location
                {
                    Lat = lat,
                    Lng = lng,
                    Time = dateTime
                };
                return loc;
            }
        }

        /// <summary>
        /// Fallback used when a position request does not complete; returns the stored coordinates
        /// without checking their age.
        /// </summary>
        public static Location ReusePreviousLocation()
        {
            double lat = ConfigPreferences.Get(GamePref.Latitude, -999.0);
            double lng = ConfigPreferences.Get(GamePref.Longitude, -999.0);
            var loc = new Location
            {
                Lat = lat,
                Lng = lng,
            };
            loc.Time = DateTime.Now;   // even though we are using old location, this is now a new location since the model of fetching is different
            // Going through the setter persists the coordinates and the new time. A -999 latitude
            // is not written here, so it still reads back as "no location".
            if (lat != -999)
                CurrentLocation = loc; // save since we are sliding time
            return loc;
        }
        #endregion


		/// <summary>
		/// The flags below each map to one boolean key that defaults to false when never set.
		/// </summary>
		public static bool IsSidebarChallenges {
			get{ return ConfigPreferences.Get (GamePref.SidebarChallenges, false); }
		}

		public static bool IsUnreadChallenges {
			get{ return ConfigPreferences.Get (GamePref.UnreadChallenges, false); }
		}

		public static bool IsUnreadCompletedChallenges {
			get{ return ConfigPreferences.Get (GamePref.UnreadCompletedChallenges, false); }
		}

		/// <summary>
		/// PendingChallengesWithMy skips challenges whose UpdatedTimestamp is strictly below this
		/// value; the setter saves immediately.
		/// </summary>
		public static long ReadChallengeRequestsTime {
			get { return ConfigPreferences.Get (GamePref.ReadChallengeRequestsTime, 0L);}
			set { ConfigPreferences.Edit().Set (GamePref.ReadChallengeRequestsTime, value).Save ();}
		}

		/// <summary>
		/// Each of these setters writes one flag and saves at once, so the value survives even if
		/// nothing else is saved afterwards.
		/// </summary>
		public static void SetUnreadChallenges(bool visible){
			

			ConfigPreferences.Edit ()
				.Set (GamePref.UnreadChallenges, visible)
				.Save ();
		}

		public static void SetUnreadCompletedChallenges (bool visible){
			

			ConfigPreferences.Edit ()
				.Set (GamePref.UnreadCompletedChallenges, visible)
				.Save ();
		}

		public static void SetSidebarChallenges (bool visible) {
			ConfigPreferences.Edit ()
				.Set (GamePref.SidebarChallenges, visible)
				.Save ();
		}

		public static bool IsGameBetaOptedIn {
			get { return ConfigPreferences.Get (GamePref.GamesBeta, false); }
		}

		public static void OptInToGamesBeta() {
			ConfigPreferences.Edit ()
				.Set (GamePref.GamesBeta, true)
				.Save ();
		}

		/// <summary>
		/// Defaults to true, unlike the other flags, so an install that never stored a choice
		/// counts as opted in.
		/// </summary>
		public static bool IsOptedIn {
			get { return ConfigPreferences.Get (GamePref.GameChallenges, true); }
		}

		/// <summary>
		/// Saves the choice first, then notifies local listeners, then optionally sends a control
		/// message without waiting for a reply. The body contains no await, so the returned task is
		/// already complete when the method returns.
		/// </summary>
		public static async Task OptInToGaming(bool optIn, bool notifyServer = true) {
			ConfigPreferences.Edit ()
				.Set (GamePref.GameChallenges, optIn)
				.Save ();

			App.AppPipelineProvider.Instance.EventCoordinator.NotifyGameSettingsChanged (GameSettings.Type.ACCEPT_CHALLENGE, optIn);

			// if we need to notify server
			if (notifyServer) {
				// no response
				Pipeline.SharedInstance.Client.MessageSender.SendControlMessage (new LDOptInForAllGamesChallengesRequest { OptIn = optIn });
			}
		}

		public static bool AnyGameInteraction {
			get { return ConfigPreferences.Get (GamePref.AnyGameInteraction, false); }
		}

		/// <summary>
		/// Only ever sets the flag to true; nothing here resets it.
		/// </summary>
		public static void SetAnyGameInteractionToTrue() {
			ConfigPreferences.Edit ()
				.Set (GamePref.AnyGameInteraction, true)
				.Save ();
		}

		/**
         * API to report and fetch the high score for a given game.
         */

		[DataContract]
		public class GameScoreObj {
			/// <summary>
			/// DataMember names fix the JSON keys to "gameId" and "score".
			/// </summary>
			[DataMember(Name = "gameId")]
			public LDItemId GameId { get; set; } 
			[DataMember(Name = "score")]
			public long Score { get; set; } 
		}
			
		/// <summary>
		/// Reports one score to the "default" scoreboard and asks for similar scores only at global
		/// and local level. Returns the server response, or null on either caught exception, so
		/// callers must handle null.
		/// </summary>
		public static async Task<LDScoreResponse> SendHighScore(LDItemId gameId, long score, double lat, double lng) {
			var request = new LDReportScoreRequest {
				GameId = gameId,
				GameScoreboard = "default",
				// score is double
				Score = score,
				Latitude = lat,
				Longitude = lng,
				SimilarScoresInCity = false,
				SimilarScoresInCountry = false,
				SimilarScoresInContinent = false,
				SimilarScoresGlobal = true,
				SimilarScoresLocal = true
			};

			try {
				var client = await Pipeline.SharedInstance.Client.MsgClient;
				var response = await client.Call<LDScoreResponse> (request);
				return response;
			}
			catch(ApiException ex) {
				Logger.WriteLine("API Error: {0}", ex);
				return null;
			}
			catch(GarteviaException ex) {
				// Hands the same request to the message sender and discards any error from that
				// attempt; the caller still receives null.
				Pipeline.SharedInstance.Client.MessageSender.SendHighscore (request).IgnoreExceptions(true);
				Logger.WriteLine("LD error: {0}", ex);
				return null;
			}
		}

		public enum LocationType {CITY, COUNTRY, CONTINENT, GLOBAL};
		/// <summary>
		/// locType is always GLOBAL, so the string is "GLOBAL" unless isLocal replaces it with
		/// "LOCAL", which is not a LocationType member. Example: isLocal false sends LocationType
		/// "GLOBAL" and asks for 20 scores from the "default" scoreboard.
		/// </summary>
		public static async Task<LDScoresResponse> GetTopScores(LDItemId gameId, bool isLocal, double lat, double lng) {
			LocationType locType = LocationType.GLOBAL; 
			string locTypeString = locType.ToString();

			if (isLocal)
				locTypeString = "LOCAL";

			var request = new LDGetTopScoresRequest {
				GameId = gameId,
				GameScoreboard = "default",
				Latitude = lat,
				Longitude = lng,
				NumScores = 20,
				LocationType = locTypeString,
			};

			try {
				var client = await Pipeline.SharedInstance.Client.MsgClient;
				var response = await client.Call<LDScoresResponse> (request);
				return response;
			}
			catch(ApiException ex) {
				Logger.WriteLine("API Error: {0}", ex);
				return null;
			}
			catch(GarteviaException ex) {
				Logger.WriteLine("LD error: {0}", ex);
				return null;
			}
		}
			
		/// <summary>
		/// A null account means the current user's account. similarScores sets both the global and
		/// the local similar-score flags to the same value.
		/// </summary>
		public static async Task<LDScoreResponse> GetHighScore(LDItemId gameId, double lat, double lng, string account = null, bool similarScores = false) {
			if (account == null) {
				account = AppSupport.Shared.MyAccount;
			}

			var request = new LDGetHighScoreRequest {
				GameId = gameId,
				GameScoreboard = "default",
				Account = account,
				Latitude = lat,
				Longitude = lng,
				SimilarScoresGlobal = similarScores,
				SimilarScoresLocal = similarScores	// similarScore is used to check the privacy of certain games.
				// such as Bible Buzzer
			};

			try {
				var client = await Pipeline.SharedInstance.Client.MsgClient;
				var response = await client.Call<LDScoreResponse> (request);
				return response;
			}
			catch(ApiException ex) {
				Logger.WriteLine("API Error: {0}", ex);
				return null;
			}
			catch(GarteviaException ex) {
				Logger.WriteLine("LD error: {0}", ex);
				return null;
			}
		}

		/**
         * API to fetching the scoreboard of each game
         */

		[DataContract]
		public class GameChallengeStatsObj {
			/// <summary>
			/// Filled from the JSON body of a "!vsStats" message by the two stats lookups below.
			/// </summary>
			[DataMember(Name = "won")]
			public long Won { get; set; }
			[DataMember(Name = "lost")]
			public long Lost { get; set; }
			[DataMember(Name = "tied")]
			public long Tied { get; set; }
			[DataMember(Name = "theyRanAway")]
			public long TheyRanAway { get; set; }
			[DataMember(Name = "iRanAway")]
			public long IRanAway { get; set; }
			[DataMember(Name = "initiated")]
			public long Initiated { get; set; }
			[DataMember(Name = "received")]
			public long Received { get; set; }
		}

		/// <summary>
		/// Reads one message from the given account's game achievements control feed, addressed by
		/// type "!vsStats" and a key built from gameId. Returns null both when no message exists
		/// and on any exception, including a body that fails to parse, so null does not distinguish
		/// missing stats from errors.
		/// </summary>
		public static async Task<GameChallengeStatsObj> GetGameStats(String account, LDItemId gameId = null) {
			try {
				var client = await Pipeline.SharedInstance.Client.MsgClient;

				LDFeed feed = LDFeed.SpecificControlFeed(account, LDFeed.GAME_ACHIEVEMENTS);

				LDTypedId id = new LDTypedId () {
					Type = "!vsStats",
					Id = LDUtils.CreateKey(gameId)
				};

				LDGetMessageByIdRequest request = new LDGetMessageByIdRequest () {
					Feed = feed,
					Id = id
				};

				var response = await client.Call<LDGetMessageResponse> (request);
				if (response.Message != null) {
					GameChallengeStatsObj result = JsonUtils.DeserializeObject<GameChallengeStatsObj> (response.Message.Body);
					return result;
				} 
				return null;
			} catch (Exception) {
				return null;
			}
		}

		/// <summary>
		/// Builds the message id as gameKey, then a '^' byte, then the UTF-8 opponent name.
		/// Example: a 3-byte key and opponent "bob" give 7 bytes: the key, 0x5E, then 'b', 'o',
		/// 'b'. The lookup uses the current user's own achievements feed; any exception, including
		/// a null argument, yields null.
		/// </summary>
		public static async Task<GameChallengeStatsObj> GetGameStatsForOpponentAndGame(String opponent, byte[] gameKey) {
			try {
				var client = await Pipeline.SharedInstance.Client.MsgClient;

				LDFeed feed = LDFeed.SpecificControlFeed(AppSupport.Shared.MyAccount, LDFeed.GAME_ACHIEVEMENTS);

				byte[] byteOpponent = Encoding.UTF8.GetBytes(opponent);
				byte[] staticStuff = new byte[byteOpponent.Length + gameKey.Length + 1];	// messageId + "^" + opponentAccount
				System.Array.Copy(gameKey, 0, staticStuff, 0, gameKey.Length);
				staticStuff[gameKey.Length] = (byte) '^';
				System.Array.Copy(byteOpponent, 0, staticStuff, gameKey.Length + 1, byteOpponent.Length);

				LDTypedId id = new LDTypedId () {
					Type = "!vsStats",
					Id = staticStuff
				};

				LDGetMessageByIdRequest request = new LDGetMessageByIdRequest () {
					Feed = feed,
					Id = id
				};

				var response = await client.Call<LDGetMessageResponse> (request);
				if (response.Message != null) {
					GameChallengeStatsObj result = JsonUtils.DeserializeObject<GameChallengeStatsObj> (response.Message.Body);
					return result;
				} 
				return null;
			} catch (Exception) {
				return null;
			}
		}
			
		/**
		 * API to get the basic account profile info
		 */
		public static async Task<LDContactProfile> GetAccountProfile(String account) {
			// A cached account returns without a network call; the lock is released before the
			// await because a lock cannot be held across it.
			LDContactProfile cachedProfile = null;
			lock (GamesUtil._CachedProfilesLock) {
				if (GamesUtil._CachedProfiles.ContainsKey(account)) {
					cachedProfile = GamesUtil._CachedProfiles.Get (account);
					return cachedProfile;
				}
			}
			try {
				var response = await (await Pipeline.SharedInstance.Client.MsgClient).Call<LDGetOmletContactProfileResponse> (new LDGetOmletContactProfileRequest { RequestedAccount = account });
				var profileResponse = response;

				lock (GamesUtil._CachedProfilesLock) {
					// Two callers missing the cache for the same account can both fetch; the later
					// Put simply replaces the earlier entry.
					GamesUtil._CachedProfiles.Put(account, profileResponse.ContactProfile);
				}

				if (profileResponse.ContactProfile.ProfilePictureLink != null) {
					// When the profile has a picture link, registers it as a permanent blob source
					// with its hash and an "image/jpeg" type, inside a storage lock.
					App.Shared.Storage.Locked(sc => sc.Blob.EnsurePermanentBlobSource(profileResponse.ContactProfile.ProfilePictureLink, profileResponse.ContactProfile.ProfileDecryptedHash, "image/jpeg"));
				}

				return profileResponse.ContactProfile;
			} catch (ApiException ex) {
				Logger.WriteLine("API Error: {0}", ex);
				return null;
			} catch (GarteviaException ex) {
				Logger.WriteLine("LD error: {0}", ex);
				return null;
			}
		}
			
		/**
		 * API to check if the account is opted into game challenges
		 */
		public static async Task<bool?> IsUserOptedIn(String account) {
			try {
				var client = (await Pipeline.SharedInstance.Client.MsgClient);
				var request = new LDCheckAccountOptedInRequest { Account = account };
				object optIn = await client.Call<object> (request);
				return (optIn is bool) ? (bool?) optIn : null;
			} catch (ApiException ex) {
				Logger.WriteLine("API Error: {0}", ex);
				return null;
			} catch (GarteviaException ex) {
				Logger.WriteLine("LD error: {0}", ex);
				return null;
			}
		}
			
		/// <summary>
		/// Returns the server's list of gamers for the game near the given point, or null on either
		/// caught exception.
		/// </summary>
		public static async Task<LDFindGamersResponse> GetNearbyGamers(LDItemId gameId, double lat, double lng) {
			try {
				var client = await Pipeline.SharedInstance.Client.MsgClient;
				var request = new LDFindGamersRequest { GameId = gameId, Latitude = lat, Longitude = lng };
				var response = await client.Call<LDFindGamersResponse>(request);
				return response;
			} catch (ApiException ex) {
				Logger.WriteLine("API Error: {0}", ex);
				return null;
			} catch (GarteviaException ex) {
				Logger.WriteLine("LD error: {0}", ex);
				return null;
			}
		}



        #region Game Challenges

        /**
        * Challenge creates access and authorizes a successful high score token and
         * match token. Application lifetimes are expected to be short and should not
         * create challenges that span beyond a single game, there is no persistence or
         * recovery mechanism. MatchTokens are currently not semantically differentiated
         * from high scores.
         *
         * HighScoreTokens permit putting high scores.
         * MatchTokens permit putting high scores and getting/creating matches.
         */

        public static string TutorialRobotAccount = "fake elvora account";

		/// <summary>
		/// Takes 4 random bytes under the generator lock, reads them as an unsigned 32-bit value
		/// and reduces it modulo max, giving 0 to max-1. Example: max 62 and value 125 give 125 %
		/// 62 = 1. max must be positive; zero would divide by zero.
		/// </summary>
		private static int NextTokenIndex(int max) {
			byte[] buffer = new byte[4];
			lock (_TokenRandom) {
				_TokenRandom.GetBytes (buffer);
			}
			return (int)(BitConverter.ToUInt32 (buffer, 0) % (uint)max);
		}

		/// <summary>
		/// Makes a 16-character token from the 62-character alphabet. All three Token* methods
		/// overwrite the same six keys, so only the latest token of either kind verifies; this one
		/// also clears the match token, opponent, challenge id and data.
		/// </summary>
		public static String TokenForHighScore(byte[] gameId) {
			string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			var highscoreToken = new string (Enumerable.Repeat (chars, 16)
				.Select (s => s [NextTokenIndex (s.Length)]).ToArray ());

			ConfigPreferences.Edit ()
				.Set<string> (GamePref.HighscoreToken, highscoreToken)
				.Set<string> (GamePref.MatchToken, null)
				.Set<string> (GamePref.GameId, Convert.ToBase64String(gameId))
				.Set<string> (GamePref.OpponentId, null)
				.Set<string> (GamePref.ChallengeId, null)
                .Set<string> (GamePref.ChallengeData, null)
                .Save ();
		
			return highscoreToken;
		}



		/// <summary>
		/// Stores the opponent but a null challenge id, which makes the next UpdateChallenge create
		/// a new challenge rather than complete one.
		/// </summary>
		public static string TokenForNewChallenge(string account, byte[] gameId) {
			string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
            var matchToken = new string(Enumerable.Repeat(chars, 16)
				.Select (s => s [NextTokenIndex (s.Length)]).ToArray ());

			ConfigPreferences.Edit ()
				.Set<string> (GamePref.HighscoreToken, null)
				.Set<string> (GamePref.MatchToken, matchToken)
				.Set<string> (GamePref.GameId, Convert.ToBase64String(gameId))
				.Set<string> (GamePref.OpponentId, account)
				.Set<string> (GamePref.ChallengeId, null)
                .Set<string> (GamePref.ChallengeData, null)
                .Save ();
			
			return matchToken;
		}

		/// <summary>
		/// Stores the challenge id and data, which makes the next UpdateChallenge complete that
		/// challenge; challengeId must be JSON of an LDGameChallengeId because UpdateChallenge
		/// parses it that way.
		/// </summary>
		public static string TokenForExistingChallenge(string account, byte[] gameId, string challengeId, string challengeData) {
			string chars = "ABCDEFGHIJKLMNOPQRSTUVWXYZabcdefghijklmnopqrstuvwxyz0123456789";
			var matchToken = new string (Enumerable.Repeat (chars, 16)
				.Select (s => s [NextTokenIndex (s.Length)]).ToArray ());

            ConfigPreferences.Edit ()
				.Set<string> (GamePref.HighscoreToken, null)
				.Set<string> (GamePref.MatchToken, matchToken)
				.Set<string> (GamePref.GameId, Convert.ToBase64String(gameId))
				.Set<string> (GamePref.OpponentId, account)
				.Set<string> (GamePref.ChallengeId, challengeId)
                .Set<string> (GamePref.ChallengeData, challengeData)
                .Save ();

			return matchToken;
		}

		// don't know if we need it, but its here
        public static bool VerifyHighScoreToken(string token) {
			// A null token never verifies, even when nothing is stored; otherwise the match must
			// be exact, case included.
			if (token != null && token == ConfigPreferences.Get<string> (GamePref.HighscoreToken, null))
				return true;
			return false;
		}

        public static bool VerifyMatchToken(string token) {
			if (token != null && token == ConfigPreferences.Get<string> (GamePref.MatchToken, null))
				return true;
			return false;
		}

        /// <summary>
        /// Returns null before any challenge token was issued and after TokenForHighScore cleared
        /// the opponent.
        /// </summary>
        public static String GetOpponentId()
        {
            return ConfigPreferences.Get<string>(GamePref.OpponentId, null);
        }

		public static string GetChallengeId() {
			return ConfigPreferences.Get<string> (GamePref.ChallengeId, null);
		}

        public static String GetChallengeData() {
            return ConfigPreferences.Get<string>(GamePref.ChallengeData, null);
        }

        /// <summary>
        /// Picks the first game app whose Android package name equals packageName exactly; null
        /// when none matches.
        /// </summary>
        public static LDItemId TryGetGameId(string packageName, ElvoraAppItemFactory appFactory)
        {
            // find game id by app package name
            List<ElvoraAppItem> gameItems = appFactory.ListAllGameApps();
            ElvoraAppItem gameItem = gameItems.Find(x => x.AndroidPackageName == packageName);
            if(gameItem == null)
            {
                return null;
            }
            else
            {
                return gameItem.ItemId;
            }
        }

        /// <summary>
        /// The stored value is Base64 of the bytes given to a Token* method; they are parsed here
        /// as JSON, so those bytes must be a serialized LDItemId. Returns null when no game id was
        /// stored.
        /// </summary>
        public static LDItemId GetGameId()
        {
            String base64string = ConfigPreferences.Get<string>(GamePref.GameId, null);
            if (base64string == null) {
                return null;
            }
            byte[] gameIdBytes = System.Convert.FromBase64String(base64string);
            if (gameIdBytes == null) {
                return null;
            }
            LDItemId gameId = JsonUtils.DeserializeObject<LDItemId>(gameIdBytes);
            return gameId;
        }

		// gameId bytes
		public static byte[] GetEncodedGameId() {
			String base64string = ConfigPreferences.Get<string> (GamePref.GameId, null);
			if (base64string == null) return null;
			byte[] gameIdBytes = System.Convert.FromBase64String (base64string);
			return gameIdBytes;
		}

		public enum UpdateChallengeResult { CreatedNewChallenge, UpdatedExistingChallenge, UserOptedOut, InvalidChallenge, ExpiredChallenge, ServerError }
		/// <summary>
		/// Reads the state a Token* method saved. InvalidChallenge when the game id or opponent is
		/// missing, which always holds after TokenForHighScore. Without a stored challenge id it
		/// creates a challenge carrying score, data and location; with one it completes that
		/// challenge with score and the rejected flag, ignoring data and location. Exception types
		/// other than the two caught ones propagate to the caller.
		/// </summary>
		public static async Task<UpdateChallengeResult> UpdateChallenge(long score, string data, bool rejected, double lat, double lng) {
			String encodedGameId = ConfigPreferences.Get<string> (GamePref.GameId, null);
			byte[] gameIdBytes = encodedGameId == null ? null : Convert.FromBase64String (encodedGameId);
			String opponent = ConfigPreferences.Get<string> (GamePref.OpponentId, null);
			String encodedChallengeId = ConfigPreferences.Get<string> (GamePref.ChallengeId, null);

			if (gameIdBytes == null || opponent == null) {
				return UpdateChallengeResult.InvalidChallenge;
			}

			try {
				var gameId = JsonUtils.DeserializeObject<LDItemId>(gameIdBytes);

				var client = await Pipeline.SharedInstance.Client.MsgClient;
				if (encodedChallengeId == null) {
					var id = new LDGameChallengeId();
					id.Account = AppSupport.Shared.MyAccount;
					// The new challenge id is the current account plus the 8 bytes of the local
					// tick count in the machine's byte order.
					id.Id = BitConverter.GetBytes(DateTime.Now.Ticks);
					LDExtendChallengeRequest request = new LDExtendChallengeRequest() {
						Id = id,
						ReceiverAccount = opponent,
						GameId = gameId,
						Score = score,
						GameState = data,
						Location = new LDGPSLocation() {
							Latitude = lat,
							Longitude = lng
						}
					};
					await client.Call(request);

					return UpdateChallengeResult.CreatedNewChallenge;

				} else {
					var id = JsonUtils.DeserializeObject<LDGameChallengeId>(encodedChallengeId);
					LDGameChallengeCompleteRequest request = new LDGameChallengeCompleteRequest() {
						Id = id,
						Score = score,
						ChallengeRejected = rejected
					};
					await client.Call(request);
					return UpdateChallengeResult.UpdatedExistingChallenge;
				}
			}
			catch(ApiException ex) {
				Logger.WriteLine("API Error: {0}", ex);
				// Two server reason strings map to their own results; any other ApiException
				// becomes ServerError.
				if (ex.Reason == "GameChallengeService_UserNotOptedIn") {
					return UpdateChallengeResult.UserOptedOut;
				}
				else if (ex.Reason == "GameChallengeService_ChallengeExpired") {
					return UpdateChallengeResult.ExpiredChallenge;
				}
				else {
				return UpdateChallengeResult.ServerError;
				}
			}
			catch(GarteviaException ex) {
				Logger.WriteLine("LD error: {0}", ex);
				return UpdateChallengeResult.ServerError;
			}
		}

		/// <summary>
		/// Looks the challenge up by its encoded id inside a storage lock; returns whatever storage
		/// holds for that key.
		/// </summary>
		public static GameChallenge GetChallenge(string encodedChallengeId) {
			return App.Shared.Storage.Locked (sc => sc.GetObjectByKey<GameChallenge> (encodedChallengeId));
		}


		/// <summary>
		/// True when storage lists at least one completed challenge with the account; a null list
		/// counts as none.
		/// </summary>
		public static bool HasCompletedChallenge(string account) {
			List<GameChallenge> challengeList = App.Shared.Storage.Locked (sc => sc.App.ListCompletedChallengesWithUser<GameChallenge> (account));
			if (challengeList == null) {
				return false;
			}
			else {
				return challengeList.Count > 0;
			}
		}

		/// <summary>
		/// A null context throws before any check. The opponent saved by the last token is checked
		/// against a threshold of 3: with 3 or more pending challenges from unblocked senders an
		/// alert is shown and true returned. Example: 2 pending gives false, 3 gives true.
		/// </summary>
		public static bool CheckIfPendingChallenges(IContextProvider context) {
			if (context == null) {
				throw new ArgumentNullException ("GamesUtil::CheckIfPendingChallenges:: A null context is passed in!  Don't do that!");
			}
			if (PendingChallengesWithUserCount (GetOpponentId()) >= 3) {
				ExceptionSupport.DieOnException(new PlatformBinding<IContextProvider>(context).AlertDialog(Vernacular.Catalog.GetString("Oops!"), Vernacular.Catalog.GetString("This gamer already have a lot of unread challenges. Let's go to challenge other gamers!")));
				return true;
			}
			return false;
		}

		/// <summary>
		/// Counts the current user's uncompleted challenges, skipping blocked senders and those
		/// updated before ReadChallengeRequestsTime. Example: read time 1000 and challenges updated
		/// at 900 and 1000 count as 1.
		/// </summary>
		public static int PendingChallengesWithMy() {
			Func<AppModel.AppStorageContext, List<GameChallenge>> fn = (sc => sc.App.ListUncompletedChallengesWithUser<GameChallenge>(AppSupport.Shared.MyAccount));
			List<GameChallenge> challengeList = App.Shared.Storage.Locked (fn);
			if (challengeList == null) {
				return 0;
			}
            else
            {
                int challengeCount = 0;
                foreach (GameChallenge challenge in challengeList) {
                    if (IsGamerBlocked(challenge.SenderId)) continue;
					if (ReadChallengeRequestsTime > challenge.UpdatedTimestamp) continue;
                    challengeCount++;
                }
                return challengeCount;
            }
        }

		/// <summary>
		/// Same count for any account but without the read-time filter, so read challenges still
		/// count toward the limit of 3.
		/// </summary>
		public static int PendingChallengesWithUserCount(String account) {
            Func<AppModel.AppStorageContext, List<GameChallenge>> fn = (sc => sc.App.ListUncompletedChallengesWithUser<GameChallenge>(account));
			List<GameChallenge> challengeList = App.Shared.Storage.Locked (fn);
			if (challengeList == null) {
				return 0;
			} else {
                int challengeCount = 0;
                foreach (GameChallenge challenge in challengeList)
                {
                    if (IsGamerBlocked(challenge.SenderId)) continue;
                    challengeCount++;
                }
                return challengeCount;
			} 
		}
        #endregion


        #region Game users
        /// <summary>
        /// With no local account record it sends the block and flag requests directly and returns
        /// true. A record that is not Real returns false and sends nothing. Otherwise, inside a
        /// processor action, every linked identity is marked blocked and both requests are queued
        /// with the processor's storage and commit handles.
        /// </summary>
        public static async Task<bool> BlockUser(String accountId, string reason)
        {
            Func<AppModel.AppStorageContext, MAccount> fn =  delegate(AppModel.AppStorageContext sc) {
                return sc.GetObjectByKey<MAccount>(accountId);
            };
            MAccount account = App.Shared.Storage.Locked(fn);

            if (account == null)  // block the user without a known identity? okay
            {
                await Pipeline.SharedInstance.Client.MessageSender
                    .SendControlMessage(new LDBlockContactRequest { ContactDetails = new LDContactDetails { Account = accountId } });
                await Pipeline.SharedInstance.Client.MessageSender
                    .SendControlMessage(new LDFlagUserRequest { Account = accountId, Reason = reason });
                return true;
            }

            if (!account.Real) return false;

            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
                // Reads the account again from the processor's storage so the updates apply to
                // that storage's objects.
                account = storage.GetObjectByKey<MAccount>(accountId);

                foreach (string principal in account.LinkedIdentities)
                {
                    Identity identity = storage.GetObjectByKey<Identity>(principal);
                    identity.Blocked = true;
                    storage.UpdateObject(identity);
                }
                Pipeline.SharedInstance.Client.MessageSender
                    .SendControlMessageFromProcessorThread(storage, commit, new LDBlockContactRequest { ContactDetails = new LDContactDetails { Account = accountId } });

                Pipeline.SharedInstance.Client.MessageSender
                    .SendControlMessageFromProcessorThread(storage, commit, new LDFlagUserRequest { Account = accountId, Reason = reason });
            });
            return true;            
		}

        /// <summary>
        /// False when no local account exists or it has no linked identities; otherwise the result
        /// is the Blocked value of the first identity in LinkedIdentities order.
        /// </summary>
        public static bool IsGamerBlocked(String gamerId)
        {
			MAccount account = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<MAccount> (gamerId));

            if (account != null)
            {
				foreach (string principal in account.LinkedIdentities)
                {
					Identity identity = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<Identity> (principal));

					if (identity.Blocked)
						return true;

					return false;
                }
            }
            return false;
        }

        /// <summary>
        /// A stored Identity under the raw identity key counts as a contact; otherwise a completed
        /// challenge decides. Any exception yields false.
        /// </summary>
        public static bool IsContactOrHasCompletedChallenge(String gamerId)
        {
            try
            {
                var identity = RawIdentity.Create(gamerId, RawIdentity.IdentityType.Gartevia);
                var identityFromDb = App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(identity.ToString())); // is contact

                if (identityFromDb != null)
                {
                    return true;
                }
                else   // have they played games with me?
                {
                    return HasCompletedChallenge(gamerId);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }
        #endregion


        #region Feeds
        /// <summary>
        /// The tutorial robot account gets a transient identity and feed. If none is stored, the
        /// profile screen is opened with a completion source, the method waits on it, and an
        /// ApiException is thrown when no account record exists after the dialogue. If one is
        /// stored, the profile is opened and the stored feed returned, or null when it is not a
        /// TransientFeed. Other opponents get the feed keyed by the identity that navigation
        /// returns.
        /// </summary>
        public static async Task<Feed> CreateFeed(IContextProvider ctx, String OpponentId) {
            if (OpponentId == GamesUtil.TutorialRobotAccount) {
                // we have a special message for the robot
                var source = new TaskCompletionSource<bool> ();
                var identity = (await App.Shared.Storage.LockedAsync (sc => sc.GetObjectByKey<Identity> (new RawIdentity (GamesUtil.TutorialRobotAccount, RawIdentity.IdentityType.Gartevia).ToString ()))) as TransientIdentity;
                if (identity == null) {
                    identity = new TransientIdentity (new RawIdentity (GamesUtil.TutorialRobotAccount, RawIdentity.IdentityType.Gartevia));

                    try {
                        await AppSupport.Shared.NavigateProfileFromCreateFeed (ctx, identity, null, source);

                        if (source.Task != null) {
                            await source.Task;
                            // make sure user accepted the contact dialogue.
                            var account = App.Shared.Storage.Locked (sc => sc.GetObjectByKey<MAccount> (GamesUtil.TutorialRobotAccount));
                            if (account == null)
                                throw new ApiException (LDErrorCode.NotAllowed, "Failed to add opponent.");
                        }

                        var feed = new TransientFeed(identity);
                        return feed;
                    } catch (Exception ex) {
                        ex.DieOnException ();
                    }
                } else {
                    // find identity and open chat
                    var transientIdentity = new TransientIdentity (new RawIdentity (GamesUtil.TutorialRobotAccount, RawIdentity.IdentityType.Gartevia));

                    try {
                        await AppSupport.Shared.NavigateProfileFromCreateFeed (ctx, transientIdentity, null, null);
                        var feed = await App.Shared.Storage.LockedAsync (sc => sc.GetObjectByKey<Feed> (Feed.DefaultKeyFromIdentity (transientIdentity)));
                        return feed as TransientFeed;
                    } catch (Exception ex) {
                        ex.DieOnException ();
                    }
                }
            } else {
                RawIdentity rawIdentity = new RawIdentity (OpponentId, RawIdentity.IdentityType.Gartevia);
                Func<AppModel.AppStorageContext, Identity> fn = (sc => sc.GetObjectByKey<Identity> (rawIdentity.ToString ()));
                Identity oppId = await AppSupport.Shared.NavigateProfileFromCreateFeed (ctx, OpponentId);
                Func<AppModel.AppStorageContext, Feed> fn2 = (sc => sc.GetObjectByKey<Feed> (Feed.DefaultKeyFromIdentity (oppId)));
                Feed opponentFeed = App.Shared.Storage.Locked (fn2);
                return opponentFeed;
            }
            // Reached only after a robot-branch exception has been passed to DieOnException.
            return null;
        }
        #endregion
	}
}
