using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Core.AppModel;
using Core.Messaging;
using Gartevia;

namespace Core.App
{
	/// <summary>
	/// The pipeline's default processor and the base of the per-type ones: turns a message into a
	/// stored object. ProcessMessage reads the message body into an object, stamps it with the
	/// message's feed, sender, type and server time, and hands it to ProcessObject with the object stored
	/// earlier for the same message, if any. The base ProcessObject stores it (replacing that
	/// earlier one) and moves the feed's latest renderable to it; a subclass adds its own work
	/// around that, or stores nothing by not calling it.
	/// </summary>
	public class ObjectProcessor : IMessageProcessor<AppStorageContext>
	{
		protected Task _Commit;

		/// <summary>
		/// The processor the pipeline hands every object to, when this one was made as part of it.
		/// </summary>
		protected readonly IMessageProcessor<AppStorageContext> _Root;

		/// <summary>
		/// Set when the batch stored or removed an object shown in a feed; the batch then tells
		/// the event coordinator once it is stored.
		/// </summary>
		protected bool _RenderablesUpdated;

		protected static readonly Model.IObj[] NoObjs = new Model.IObj[0];

		/// <summary>
		/// The storage of the batch or object being processed, where delayed messages are kept.
		/// </summary>
		private AppStorageContext _Storage;

		public ObjectProcessor()
		{
		}

		public ObjectProcessor(IMessageProcessor<AppStorageContext> root)
		{
			_Root = root;
		}

		public virtual void BeginBatch(AppStorageContext storage, Task commit)
		{
			_Storage = storage;
			_Commit = commit;
			_RenderablesUpdated = false;
		}

		public virtual void EndBatch(AppStorageContext storage)
		{
		}

		public virtual void PostBatch()
		{
			if (_RenderablesUpdated)
				AppPipelineProvider.Instance.EventCoordinator.NotifyNewRenderables();
			_RenderablesUpdated = false;
			_Commit = null;
		}

		public virtual object ProcessMessage(AppStorageContext storage, Model.Feed feed, LDMessage msg, Model.MMessage reference)
		{
			_Storage = storage;
			var body = msg.Body == null || msg.Body.Length == 0 ? LDMessage.EmptyBody : msg.Body;
			var obj = JsonUtils.DeserializeObject<Model.DbObj>(Encoding.UTF8.GetString(body));
			var existing = storage.GetObjectByKey<Model.DbObj>(reference.Id);

			obj.MessageId = reference.Id;
			obj.FeedId = feed.Id;
			obj.Type = msg.Id.Type;
			// A message still being sent has no server time yet: it stands at the time its sender
			// stamped in its body until the service's copy comes back.
			obj.ServerTimestamp = msg.Timestamp != 0 ? msg.MilliTimestamp : obj.Timestamp;
			if (msg.Owner != null)
				obj.SenderId = SenderFor(storage, msg.Owner).Id;

			var result = ProcessObject(storage, feed, msg, reference, obj, existing);
			// Messages that waited for this object (a like, a comment) go through the pipeline now.
			if (storage.GetObjectByKey<Model.DbObj>(reference.Id) != null)
				foreach (var delayed in storage.App.TakeDelayedObjects(msg.Id.Encoded).Where(d => d.Message != null))
				{
					var waiting = JsonUtils.DeserializeObject<LDMessage>(delayed.Message);
					AppPipelineProvider.Instance.PersistentProcessor.ProcessMessage(storage, feed, waiting, storage.GetObjectByKey<Model.MMessage>(waiting.GetEncodeFeedIdTypedId(feed)));
				}
			return result;
		}

		public virtual void ProcessDeleteMessage(AppStorageContext storage, Model.Feed feed, LDMessage msg, Model.MMessage reference)
		{
			// A processor that keeps no object of its own (a like, a favorite) undoes its work from
			// the message, so it is called with no stored object too.
			var existing = storage.GetObjectByKey<Model.DbObj>(reference.Id);
			ProcessDeleteObject(storage, feed, msg, reference, existing);
		}

		/// <summary>
		/// Stores the object, in place of the one stored earlier for the same message, and makes
		/// it the feed's latest renderable when it is newer. Returns the stored object.
		/// </summary>
		public virtual object ProcessObject(AppStorageContext storage, Model.Feed feed, LDMessage msg, Model.MMessage reference, Model.DbObj obj, Model.DbObj existing)
		{
			_Storage = storage;
			if (existing != null)
			{
				obj.Id = existing.Id;
				storage.UpdateObject(obj, typeof(Model.DbObj));
			}
			else
			{
				storage.InsertObject(obj, typeof(Model.DbObj));
			}
			if (obj.Renderable)
				_RenderablesUpdated = true;
			var changed = new Model.IObj[] { obj };
			AppPipelineProvider.Instance.EventCoordinator.QueueObjInFeedEvent(existing == null ? changed : NoObjs, existing == null ? NoObjs : changed, NoObjs);

			// A new object from someone else, not blocked, newer than the feed was read, counts as
			// unread there (as PictureProcessor counts pictures) and is notified.
			if (existing == null && storage.Messaging.Device.Account != msg.Owner && feed.Id != AppSupport.CurrentFeedId
				&& obj.ServerTimestamp > (feed.LastReadTime ?? AppSupport.InitialInstall) && IsInterestingUpdate(obj))
			{
				var sender = storage.GetObjectById<Model.Identity>(obj.SenderId);
				if (sender != null && !sender.Blocked)
				{
					feed.NumUnread++;
					storage.UpdateObject(feed);
					AppSupport.Shared.SetObjNotification(storage, obj, obj.ServerTimestamp);
				}
			}

			if (obj.Renderable && (feed.RenderableTime ?? 0) < obj.ServerTimestamp && IsInterestingUpdate(obj))
			{
				feed.RenderableTime = obj.ServerTimestamp;
				feed.RenderableObjId = obj.Id;
				storage.UpdateObject(feed);
				AppPipelineProvider.Instance.EventCoordinator.QueueFeedChangedEvent(feed);
			}
			return obj;
		}

		public virtual void ProcessDeleteObject(AppStorageContext storage, Model.Feed feed, LDMessage msg, Model.MMessage reference, Model.DbObj deleted)
		{
			if (deleted != null)
			{
				storage.DeleteObject(deleted, typeof(Model.DbObj));
				AppPipelineProvider.Instance.EventCoordinator.QueueObjInFeedEvent(NoObjs, NoObjs, new Model.IObj[] { deleted });
			}
		}

		/// <summary>
		/// Stores an object the pipeline received, in place of the one stored earlier under the
		/// same universal id.
		/// </summary>
		public virtual void ProcessObject(AppStorageContext storage, InFlightObj obj)
		{
			_Storage = storage;
			var existing = obj.UniversalId == null ? null : storage.GetObjectByKey<DbObj>(obj.UniversalId);
			if (existing != null)
			{
				obj.Id = existing.Id;
				storage.UpdateObject(obj, typeof(DbObj));
			}
			else
			{
				storage.InsertObject(obj, typeof(DbObj));
			}
		}

		/// <summary>
		/// Keeps a message whose object refers to another that has not arrived yet, under that
		/// object's id, to be processed again once it does.
		/// </summary>
		protected void DelayProcessingForDependency(LDMessage msg, byte[] dependency)
		{
			_Storage.InsertObject(new Model.DelayedObj
			{
				Dependency = dependency,
				ShortDependency = CommonUtils.SafeHashCode(dependency),
				DateAdded = JavaMilliTime.Now,
				Message = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(msg)),
			});
		}

		/// <summary>
		/// Records that processing waits on the object with the given id, which has not arrived
		/// yet.
		/// </summary>
		protected void DelayProcessingForDependency(byte[] dependency)
		{
			_Storage.InsertObject(new DelayedObj
			{
				Dependency = dependency,
				ShortDependency = CommonUtils.SafeHashCode(dependency),
				DateAdded = JavaMilliTime.Now,
			});
		}

		/// <summary>
		/// Whether the object should show as the feed's latest activity: it is shown, not hidden,
		/// not silent and not deleted.
		/// </summary>
		public static bool IsInterestingUpdate(Model.DbObj obj)
		{
			return obj.Renderable && !obj.Hidden && !obj.Silent && !obj.Deleted;
		}

		/// <summary>
		/// Whether the object was sent within the last 48 hours, so its blobs are worth fetching
		/// ahead of being shown.
		/// </summary>
		protected static bool IsRecent(Model.IObj obj)
		{
			return obj.ServerTimestamp > JavaMilliTime.Now - 48L * 60 * 60 * 1000;
		}

		/// <summary>
		/// The identity of the account that sent a message, stored on first sight.
		/// </summary>
		private static Model.Identity SenderFor(AppStorageContext storage, string account)
		{
			var principal = RawIdentity.Create(account, RawIdentity.IdentityType.Gartevia).ToString();
			var identity = storage.GetObjectByKey<Model.Identity>(principal);
			if (identity == null)
			{
				identity = new Model.Identity { Principal = principal };
				storage.InsertObject(identity);
			}
			return identity;
		}
	}
}
