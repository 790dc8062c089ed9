/*
 * Holds two message processors. GameChallengeSettingsProcessor applies the games beta opt-in and
 * the challenge opt-in flag from a settings message. CloudConfigProcessor replaces the
 * process-wide cloud configuration with one sent to this account's own config feed, and clears it
 * on delete.
 */
using System.Threading.Tasks;
using Core.Model;
using Core.Messaging;
using System.Runtime.Serialization;
using Core.Util;
using Gartevia;
using SQLite;

namespace Core.App
{	
	class GameChallengeSettingsProcessor : IMessageProcessor<AppModel.AppStorageContext>
	{
		System.Threading.Tasks.Task _Commit;

		public GameChallengeSettingsProcessor ()
		{			
		}

		[DataContract]
		public class GameChallengeSettingsObj
		{
			[DataMember(Name="optInForAllGamesChallenges")]
			public string OptInForAllGamesChallenges { get; set; }

			[DataMember(Name="location")]
			public string Location { get; set; }

			[DataMember(Name="serverKickedOutOfAllGamesChallenges")]
			public bool ServerKicked { get; set; }
		}

		public void BeginBatch (AppModel.AppStorageContext storage, System.Threading.Tasks.Task commit)
		{
			_Commit = commit;
		}

		public void PostBatch()
		{
			// do nothing
		}

		public void EndBatch (AppModel.AppStorageContext storage)
		{
			_Commit = null;
		}

		public object ProcessMessage (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{
			var game_settings = JsonUtils.DeserializeObject<GameChallengeSettingsObj> (msg.Body);
			// The beta opt-in runs for every settings message, before the challenge flag is read
			// and whatever that flag holds.
			GamesUtil.OptInToGamesBeta ();
			// A flag that is null or not "true"/"false" skips the call.
			// Failures from the opt-in call itself are ignored.
			bool opt_in;
			if (bool.TryParse (game_settings.OptInForAllGamesChallenges, out opt_in))
				ExceptionSupport.IgnoreExceptions (GamesUtil.OptInToGaming (opt_in, false), true);

			return null;
		}

		//We don't really want to process delete messages in this case
		public void ProcessDeleteMessage (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{
			// do nothing
		}
	}

	/// <summary>
	/// Keeps no batch state, and its batch methods do nothing.
	/// </summary>
	class CloudConfigProcessor : IMessageProcessor<AppModel.AppStorageContext>
	{
		public CloudConfigProcessor ()
		{
		}

		public void BeginBatch (AppModel.AppStorageContext storage, System.Threading.Tasks.Task commit)
		{
		}

		public object ProcessMessage (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{
			// All three checks must pass: the feed belongs to this account, has kind c and has the
			// ME key. Any other message is ignored.
			if (msg.Feed.Account != storage.Messaging.Device.Account)
				return null;
			if (msg.Feed.Kind != "c")
				return null;
			if (!CommonUtils.ByteArraysEqual (msg.Feed.Key, LDFeed.ME))
				return null;

			var config = JsonUtils.DeserializeObject<LDCloudConfig> (msg.Body);
			// Replaces the shared configuration outright; no fields are merged with the previous
			// value.
			CloudProvider.Configuration = config;

			return null;
		}

		public void ProcessDeleteMessage (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{
			// Clears the configuration for any delete routed here, without the feed checks that
			// ProcessMessage applies.
			CloudProvider.Configuration = null;
		}

		public void EndBatch(AppModel.AppStorageContext storage)
		{
		}

		public void PostBatch ()
		{
		}
	}
}
