/*
 * Turns game challenge messages into stored GameChallenge rows and user notifications.
 * ProcessMessage inserts a challenge the first time its id is seen, and later moves it once from
 * Pending to a final state. Notifications that need the other player's profile run in
 * NotifyChallenge, chained onto the commit task that BeginBatch saves and EndBatch clears.
 */
using System;
using Core.Model;
using System.Runtime.Serialization;
using Gartevia;
using Core.Util;
using SQLite;
using System.Linq;
using Core.Messaging;

namespace Core.App
{
	public class ChallengeProcessor : IMessageProcessor<AppModel.AppStorageContext>
	{
		static ChallengeProcessor _Instance;
		System.Threading.Tasks.Task _Commit;

		public ChallengeProcessor ()
		{
		}

		/// <summary>
		/// Created on first access and reused after that; the constructor is public, so other
		/// instances can still be made.
		/// </summary>
		public static ChallengeProcessor Instance {
			get {
				if (_Instance == null)
					_Instance = new ChallengeProcessor ();
				return _Instance;
			}
		}

		[DataContract]
		public class GameChallengeMessage
		{
			[DataMember(Name="state")]
			public String State { get; set; }

			[DataMember(Name="initiator")]
			public string Initiator { get; set; }

			[DataMember(Name="receiver")]
			public string Receiver { get; set; }

			[DataMember(Name="gameState")]
			public string Data { get; set; }

			[DataMember(Name="gameId")]
			public LDItemId GameId { get; set; }

			/// <summary>
			/// Byte key form of GameId, compared with the stored challenge's game so that updates
			/// for a different game are rejected.
			/// </summary>
			[IgnoreColumn]
			public byte[] EncodedGameId { get { return LDUtils.CreateKey(GameId); } }

			[DataMember(Name="initiatorScore")]
			public long InitiatorScore { get; set; }

			[DataMember(Name="receiverScore")]
			public long ReceiverScore { get; set; }

			[DataMember(Name="expiration")]
			public long Expiration { get; set; }

			[DataMember(Name="initiatorLocation")]
			public string InitiatorLocation { get; set; }

			[DataMember(Name="receiverLocation")]
			public string ReceiverLocation { get; set; }
		}

		public void BeginBatch (AppModel.AppStorageContext storage, System.Threading.Tasks.Task commit)
		{
			_Commit = commit;
		}

		public void PostBatch ()
		{
			// do nothing
		}

		public  void EndBatch(AppModel.AppStorageContext storage)
		{
			_Commit = null;
		}

		public object ProcessMessage (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{
			// The message id bytes are parsed as a challenge id and then serialized again, giving
			// the string key used to look up and store the challenge.
			var id = JsonUtils.DeserializeObject<LDGameChallengeId> (msg.Id.Id);
			var key = JsonUtils.SerializeObject (id);

			var challenge = storage.GetObjectByKey<GameChallenge> (key);
			var me = storage.Messaging.Device.Account;

			GameChallengeMessage challengeMessage = JsonUtils.DeserializeObject<GameChallengeMessage> (msg.Body);

			// Any state text other than Complete, Rejected or NoResponse leaves the challenge
			// Pending with no winner.
			var state = MatchState.Pending;
			var winner = MatchWinner.None;
			if (challengeMessage.State == "Complete") {
				state = MatchState.Completed;
				// The higher score wins: initiator 12 and receiver 9 gives Sender, and equal
				// scores give Tie.
				if (challengeMessage.InitiatorScore > challengeMessage.ReceiverScore)
					winner = MatchWinner.Sender;
				else if (challengeMessage.InitiatorScore < challengeMessage.ReceiverScore)
					winner = MatchWinner.Receiver;
				else
					winner = MatchWinner.Tie;
			} else if (challengeMessage.State == "Rejected") {
				state = MatchState.Rejected;
			} else if (challengeMessage.State == "NoResponse") {
				state = MatchState.NoResponse;
			}

			// If this account is not the receiver, it is taken as the initiator, and the receiver
			// becomes the other person.
			var isReceiver = false;
			if (me == challengeMessage.Receiver)
				isReceiver = true;

			var otherPersonAcctId = string.Empty;	
			if (isReceiver)
				otherPersonAcctId = challengeMessage.Initiator;
			else
				otherPersonAcctId = challengeMessage.Receiver;

			var otherPersonAcct = storage.GetObjectByKey<MAccount> (otherPersonAcctId);
			if (otherPersonAcct != null) {
				// If any identity linked to the other person's account is blocked, the message is
				// dropped and nothing is stored.
				foreach (var otherIdentityId in otherPersonAcct.LinkedIdentities) {
					Identity storageIdentity = storage.GetObjectByKey<Identity> (otherIdentityId);
					if (storageIdentity.Blocked)
						return null;
				}
			}

			bool notify = false;

			if (challenge == null) {
				challenge = new GameChallenge () {
					EncodedChallengeId = key,
					EncodedGameId = challengeMessage.EncodedGameId,
					State = state,
					Winner = winner,
					SenderId = challengeMessage.Initiator,
					SenderScore = challengeMessage.InitiatorScore,
					ReceiverId = challengeMessage.Receiver,
					ReceiverScore = challengeMessage.ReceiverScore,
					IsReceiver = isReceiver,
					Data = challengeMessage.Data,
					UpdatedTimestamp = msg.MilliTimestamp,
					Expiration = challengeMessage.Expiration,
					InitiatorLocation = challengeMessage.InitiatorLocation,
					ReceiverLocation = challengeMessage.ReceiverLocation
				};
				storage.InsertObject (challenge);

				// 86,400,000 ms; only messages less than a day old notify, and older ones are
				// stored silently.
				long msPerDay = 1000 * 60 * 60 * 24;
				if (JavaMilliTime.Now - msg.MilliTimestamp < msPerDay) {
					notify = true;
				}

				//check if self: if self, do not notify update
				if (isReceiver) {
					//if message is new challenge, notify
					if (notify && state == MatchState.Pending)
						_Commit.ContinueWith(t => NotifyChallenge(challenge, notify));
				} else {
					// As initiator, the coordinator is told at once, without waiting for the
					// commit and without creating a Notification row.
					if (notify) {
						AppPipelineProvider.Instance.EventCoordinator.NotifyChallengeUpdated (challenge);
					}
				}

			} else {
				// An existing challenge changes only once: the game must match, the stored copy
				// must still be Pending with no winner, and the incoming state must be final;
				// anything else is ignored.
				if (!CommonUtils.ByteArraysEqual (challenge.EncodedGameId, challengeMessage.EncodedGameId)
					|| challenge.State != MatchState.Pending
					|| challenge.Winner != MatchWinner.None
					|| state == MatchState.Pending)
					return null;

				challenge.State = state;
				challenge.Winner = winner;
				challenge.SenderScore = challengeMessage.InitiatorScore;
				challenge.ReceiverScore = challengeMessage.ReceiverScore;
				challenge.InitiatorLocation = challengeMessage.InitiatorLocation;
				challenge.ReceiverLocation = challengeMessage.ReceiverLocation;
				// A new insert uses the message timestamp, but an update is stamped with the local
				// current time.
				challenge.UpdatedTimestamp = JavaMilliTime.Now;

				storage.UpdateObject (challenge);

				//check if self: if self, do not notify update
				if (!isReceiver) {
					notify = true;
					_Commit.ContinueWith(t => NotifyChallenge(challenge, notify));
				}			
			}

			return null;
		}


		/// <summary>
		/// Does nothing unless the user has opted into games. Otherwise it tries up to three times
		/// to fetch the other player's profile; on the first success it queues a Notification
		/// insert and, if notify is set, tells the event coordinator. If all three fetches return
		/// null, no notification is created.
		/// </summary>
		async System.Threading.Tasks.Task NotifyChallenge(GameChallenge challenge, bool notify = false) {

			if (GamesUtil.IsOptedIn) {

				// Joins the notification type and the challenge id with a dash, giving one key per
				// challenge.
				string key = string.Format ("{0}-{1}", NotificationType.Challenge, challenge.Id);
				string body = string.Empty;
				string purePeople = string.Empty;
				var getContactProfileSucceeded = false;

				for (var i=0; i<3; i++)
				{
					Gartevia.LDContactProfile contact = null;

					//me
					if (challenge.IsReceiver)
						contact = await GamesUtil.GetAccountProfile (challenge.SenderId);
					else
						contact = await GamesUtil.GetAccountProfile (challenge.ReceiverId);

					if (contact != null)
					{
						purePeople = contact.Name;
						body = string.Format ("<b>{0}</b>", contact.Name);

						// Builds two texts: one with the name in bold markup for display, and one
						// with the plain name.
						var notificationString = GetChallengeString (challenge, body);
						var pureNotificationString = GetChallengeString (challenge, purePeople);
					
						Pipeline.SharedInstance.Client.MessageProcessor.ProcessAction (delegate (YeouijuStorageContext storage, System.Threading.Tasks.Task commit) {

							//Insert new notification for challenge, whether I initiated the challenge or was challenged
							var notification = new Notification () {
								Key = key,
								ReferenceId = challenge.Id,
								UpdatedTime = challenge.UpdatedTimestamp,
								Type = NotificationType.Challenge,
								DisplayText = notificationString,
								DisplayPureName = purePeople,
								DisplayPureText = pureNotificationString,
								IconHash = GarteviaBlobProcessor.HashForGarteviaUrl (contact.ProfilePictureLink),
								TotalCount = 1,
								UnreadCount = 1,
								Unseen = true
							};

							storage.InsertObject (notification);
						});

						getContactProfileSucceeded = true;
						break;
					}
				}

				if (getContactProfileSucceeded) {
					//notify event coordinator
					//if this was not a backfill notification
					if (notify) {
						AppPipelineProvider.Instance.EventCoordinator.NotifyChallengeUpdated (challenge);
					}
				}

			}
		}

		/// <summary>
		/// Pending gives the challenged-you text, Completed gives the completed text, and every
		/// other state, such as Rejected or NoResponse, gives the ran-away text.
		/// </summary>
		public string GetChallengeString(GameChallenge challenge, string people) {
			string ret;
			if (challenge.State == MatchState.Pending)
				ret = string.Format (Vernacular.Catalog.GetString ("{0} challenged you! Will you accept?", "{0} is the person who sent the game challenge."), people);
			else if (challenge.State == MatchState.Completed)
				ret = string.Format (Vernacular.Catalog.GetString ("{0} completed your challenge. Find out who won!", "{0} is the person who you sent a game challenge to."), people);
			else
				ret = string.Format (Vernacular.Catalog.GetString ("{0} ran away from your challenge!", "{0} is the person who you sent a game challenge to."), people);
			return ret;
		}	

		public void ProcessDeleteMessage (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{			
			// do nothing
		}
	}
}
