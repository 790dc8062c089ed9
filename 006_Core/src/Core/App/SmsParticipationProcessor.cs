/*
 * Keeps the smsOptOut setting in step with messages in this account's features feed: a message
 * stores its optOut flag, and a delete sets the setting back to false. Messages from any other
 * feed are ignored in both paths.
 */
using System;
using System.Text;
using Core.Model;
using Core.Messaging;
using Core.Util;
using System.Runtime.Serialization;
using Gartevia;

namespace Core.App
{
	class SmsParticipationProcessor : IMessageProcessor<AppModel.AppStorageContext>
	{
		public SmsParticipationProcessor ()
		{
		}

		[DataContract]
		private class SmsParticipationObj
		{
			[DataMember(Name="optOut")]
			public bool OptOut { get; set; }
		}

		public void BeginBatch(AppModel.AppStorageContext storage, System.Threading.Tasks.Task commit)
		{

		}

		public object ProcessMessage(AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{
			if (!FeedUtils.IsFeaturesFeed(storage.Messaging.Device.Account, msg.Feed))
				return null;

			var participation = JsonUtils.DeserializeObject<SmsParticipationObj>(msg.Body);
			// smsOptOut is also the key that the delete path reads back.
			AppUtils.SetSetting(storage, "smsOptOut", participation.OptOut);

			return null;
		}

		public void ProcessDeleteMessage(AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{
			if (!FeedUtils.IsFeaturesFeed(storage.Messaging.Device.Account, msg.Feed))
				return;

			var setting = storage.GetObjectByKey<Setting>("smsOptOut");
			if (setting != null)
			{
				// Only an existing setting is reset; if none was ever stored, the delete creates
				// nothing.
				setting.Value = BitConverter.GetBytes(false);
				storage.UpdateObject(setting);
			}
		}

		public void EndBatch(AppModel.AppStorageContext storage)
		{
		}

		public void PostBatch()
		{

		}
	}
}
