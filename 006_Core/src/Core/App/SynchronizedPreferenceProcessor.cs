/*
 * Copies the key and value pair from each message into the SynchronizedPreferences store, so a
 * later message with the same key overwrites the earlier value. Deletes change nothing, so stored
 * values remain after their message is removed.
 */
using Core.Model;
using System.Runtime.Serialization;
using Gartevia;
using Core.Util;
using Core.Messaging;

namespace Core.App
{
	public class SynchronizedPreferenceProcessor : IMessageProcessor<AppModel.AppStorageContext>
	{
		System.Threading.Tasks.Task _Commit;

		public SynchronizedPreferenceProcessor ()
		{
		}

		[DataContract]
		public class SynchronizedPreferenceObj
		{
			[DataMember(Name="key")]
			public string Key;          

			[DataMember(Name="value")]
			public string Value;        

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
			var syncedPrefsObj = JsonUtils.DeserializeObject<SynchronizedPreferenceObj> (msg.Body);
			var appPreferences = AppPreferences.Load ("SynchronizedPreferences");
			// Each message is edited and saved on its own, and nothing waits for the batch commit.
			appPreferences.Edit ().Set(syncedPrefsObj.Key, syncedPrefsObj.Value).Save ();

			return null;
		}

		public void ProcessDeleteMessage (AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference)
		{
			// do nothing
		}
	}
}
