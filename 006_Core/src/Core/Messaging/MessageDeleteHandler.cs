using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Threading.Tasks;
using System.Web;

using Newtonsoft.Json;
using Core.Model;

using Gartevia;

namespace Core.Messaging
{
	/// <summary>
	/// Queued delete of a message, tied to the local message record so a later change to that
	/// message supersedes it.
	/// </summary>
	[DataContract]
	internal class MessageDeleteHandler : IPersistentMessageRequestHandler
	{
		public static readonly string HANDLER_TYPE = "DELETE";

		[DataMember]
		public LDDeleteMessageRequest Request;
		[DataMember]
		public long HashForSend;
		//Since this persistent request is tied to a message, we ensure we clean it up if we no longer need to send the corresponding message
		[DataMember]
		public long LocalMessageId;
		private long? _Slice;

		[IgnoreDataMember]
		public long? PendingMessageId { get { return LocalMessageId; } }

		[IgnoreDataMember]
		public long? PendingHashForSend { get { return HashForSend; } }


		[IgnoreDataMember]
		public String Type { get { return HANDLER_TYPE; } }

		[IgnoreDataMember]
		public long Slice {
			get {
				if (_Slice == null) {
					// Slices by the feed's encoded key, the same way the overwrite requests for
					// this feed are sliced, so deletes and sends for one feed share an order.
					_Slice = CommonUtils.SafeHashCode(Request.Feed.Encoded);
				}
				return _Slice.Value;
			}
		}

		public void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext storage, Task commit)
		{
			// The deletion is first applied locally as a tombstone message carrying only feed, id
			// and the deleted flag.
			var msgObj = new LDMessage() {
				Feed = Request.Feed,
				Deleted = true,
				Id = Request.Id,
			};
			HashForSend = msgObj.HashForSend;
			var record = client.MessageProcessor.ProcessObj(commit, msgObj, client.MessageProcessor.PersistentPipeline, HashForSend);
			if (record == null)
			{
				Logger.WriteLine("Message not sent!");
				throw new OperationCanceledException();
			}
			LocalMessageId = record.Message.Id;
		}

		//If we receive another update that deletes that message, we want to eliminate the pending upload immediately, to reduce load
		public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> pending)
		{
			var feedKey = Request.Feed.Encoded;
			var id = Request.Id.Encoded;
			//It doesn't make any sense for this to show up more than once, but we will be agnostic
			foreach (var item in pending)
			{
				if (item.Handler is MessageOverwriteHandler)
				{
					var handler = (MessageOverwriteHandler)item.Handler;
					if (feedKey == handler.Request.Feed.Encoded && CommonUtils.ByteArraysEqual(id, handler.Request.Id.Encoded))
					{
						queue.Abort(item);
					}
				}else if(item.Handler is DirectMessageOverwriteHandler){
					var handler = (DirectMessageOverwriteHandler)item.Handler;
					// A direct send whose canonical feed key never resolved cannot match any feed
					// and is left alone.
					if (handler.GeneratedFeedKey != null && feedKey == handler.GeneratedFeedKey.Encoded && CommonUtils.ByteArraysEqual(id, handler.Request.Id.Encoded))
					{
						queue.Abort(item);
					}
				}
			}
		}

		public async Task<Object> Perform(GarteviaClient client)
		{
			var connection = await client.MsgClient;
			return await connection.Call(Request);
		}

		public void RequestCompleted(Object result, YeouijuStorageContext storage, Task commit)
		{
			var msg = storage.GetObjectById<MMessage>(LocalMessageId);
			if (msg == null)
			{
				Logger.WriteLine("Unknown message completed {0}", JsonUtils.SerializeObject(this));
				return;
			}
			// A newer local change replaced this delete, so its result is ignored.
			if (msg.LastHashForSend != HashForSend)
			{
				return;
			}
			if (!(result is Exception))
			{
				// A non-exception result is assumed to be the server timestamp as an Int64.
				msg.Timestamp = (Int64)result;
			}
			msg.LastHashForSend = null;
			storage.UpdateObject(msg);
		}
	}
}
