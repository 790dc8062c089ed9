using Gartevia;
using Core.Model;

namespace Core.App
{
	/// <summary>
	/// The processor of "!broadcastsettings" objects, a feed's nearby sharing settings: the
	/// object is stored (the latest one is what the chat settings read back) and, once the batch
	/// is stored, the event coordinator tells that nearby sharing changed.
	/// </summary>
	class NearbyProcessor : ObjectProcessor
	{
		public NearbyProcessor()
		{
		}

		public override object ProcessObject(AppModel.AppStorageContext storage, Feed feed, LDMessage msg, MMessage reference, DbObj obj, DbObj existing)
		{
			var return_value = base.ProcessObject(storage, feed, msg, reference, obj, existing);
			_Commit.ContinueWith(t => AppPipelineProvider.Instance.EventCoordinator.NotifyNearbyChanged());
			return return_value;
		}
	}
}
