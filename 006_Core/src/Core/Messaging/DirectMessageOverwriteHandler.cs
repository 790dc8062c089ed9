/*
 * Sends a direct message to a sender and recipient set and keeps the local copy in step.
 * RequestAboutToBeScheduled builds the canonical feed key under the shared storage lock and runs
 * an LDMessage through the persistent pipeline. It saves the resulting message id, the hash and
 * the associated object. Perform sends the request. RequestCompleted applies the response only
 * while the message's last hash still equals HashForSend. It then moves the associated object to
 * the returned feed and updates its delivery state and the feed's renderable pointer.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Runtime.Serialization;
using System.Text;
using System.Threading.Tasks;
using System.Web;

using Newtonsoft.Json;
using Core.Model;
using Core.App;

using Gartevia;

namespace Core.Messaging
{
	[DataContract]
	public class DirectMessageOverwriteHandler : IPersistentMessageRequestHandler
	{
		public static readonly string HandlerType = "DIRECT_OVERWRITE";
		/// <summary>
		/// Cached slice hash, null until Slice is first read.
		/// </summary>
		private long? _Slice = null;

		[DataMember]
		public LDSendDirectMessageRequest Request;
		//Obj who's association with this message we have to update
		[DataMember]
		public long? AssociatedLocalObj;
		//Since we obvserve modifications to an outgoing message, we store a hash of the last version of the message
		//we encoded for sending. Any different from the modified message when we get a result indicates we need to resend
		[DataMember]
		public long HashForSend;

		[DataMember]
		public long LocalMessageId;

		[DataMember]
		public LDFeed GeneratedFeedKey;

		[IgnoreDataMember]
		public String Type { get { return HandlerType; } }

		[IgnoreDataMember]
		public long? PendingMessageId { get { return LocalMessageId; } }

		[IgnoreDataMember]
		public long? PendingHashForSend { get { return HashForSend; } }

		[IgnoreDataMember]
		public long Slice {
			get {
				if (_Slice == null) {
					lock (App.Shared.Storage) {
						// As a side effect this sets GeneratedFeedKey, which pending delete
						// handlers compare against when they abort overwrites of the same message.
						GeneratedFeedKey = FeedUtils.MakeCanonicalFeedKey((YeouijuStorageContext)App.Shared.Storage, Request.Sender, Request.Recipients, Request.FeedKind);
					}
					if(GeneratedFeedKey == null){
						// When there is no canonical feed key, the slice is -1.
						_Slice = (-1);
					}else{
						_Slice = CommonUtils.SafeHashCode(GeneratedFeedKey);
					}
				}
				return _Slice.Value;	
			}
		}

		public virtual void RequestAboutToBeScheduled(GarteviaClient client, MOutgoing outgoing, YeouijuStorageContext storage, Task commit)
		{
			LDFeed feedk = null;
			lock (App.Shared.Storage)
			{
				GeneratedFeedKey = FeedUtils.MakeCanonicalFeedKey((YeouijuStorageContext)App.Shared.Storage, Request.Sender, Request.Recipients, Request.FeedKind);
			}
			if (GeneratedFeedKey != null) {
				feedk = GeneratedFeedKey;
			}

			if (feedk == null) {
				// With no canonical key, a placeholder feed under the user's own account lets the
				// local message still be built.
				feedk = new LDFeed() { Account = AppSupport.Shared.MyAccount, Kind = "c", Key = Encoding.UTF8.GetBytes("fake") };
			}

			LDMessage msg = new LDMessage() { 
				Body = Request.Body,
				Feed = feedk, 
				Deleted = false, 
				Id = Request.Id, 
				Owner = storage.Messaging.Device.Account, 
				Version = Request.Version == 0 ? null : (Int64?)Request.Version 
			};
			// RequestCompleted compares this hash with the message's LastHashForSend, so a later
			// edit makes the response to this send stale.
			HashForSend = msg.HashForSend;
			var record = client.MessageProcessor.ProcessObj(commit, msg, client.MessageProcessor.PersistentPipeline, HashForSend);
			if (record == null)
			{
				Logger.WriteLine("Message not sent!");
				// Throwing here cancels scheduling when the processor returns no record.
				throw new OperationCanceledException();
			}
			if (record.Obj != null)
			{
				var dbobj = (DbObj)record.Obj;
				AssociatedLocalObj = dbobj.Id;
				// Linking the object to the outgoing id keeps it marked pending until
				// RequestCompleted overwrites OutgoingId.
				dbobj.OutgoingId = outgoing.Id;
				dbobj.ServerMetadata = FeedUtils.MakeDirectMessagingMeta(Request.Sender, Request.Recipients);
				storage.UpdateObject(dbobj);
			}
			LocalMessageId = record.Message.Id;
		}

		public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, IEnumerable<OutboundRequest> pending)
		{
		}

		public async Task<Object> Perform(GarteviaClient client)
		{
			var connection = await client.MsgClient;
			return await connection.Call<LDSendDirectMessageResponse>(Request);
		}

		public void RequestCompleted(Object result, YeouijuStorageContext storage, Task commit)
		{
			var msg = storage.GetObjectById<MMessage>(LocalMessageId);
			if (msg == null)
			{
				Logger.WriteLine("Unknown message completed {0}", JsonUtils.SerializeObject(this));
				return;
			}
			if (msg.LastHashForSend != HashForSend)
			{
				// A newer version was encoded after this send, so this response is ignored.
				return;
			}
			var response = result as LDSendDirectMessageResponse;
			// A null response, or a response with no feed, counts as a failed delivery.
			var faileddeliver = (response == null || response.Feed == null);
			if (!faileddeliver)
			{
				msg.Timestamp = response.Timestamp;
			}
			msg.LastHashForSend = null;
			storage.UpdateObject(msg);

			if (AssociatedLocalObj != null)
			{
				var obj = storage.GetObjectById<DbObj>(AssociatedLocalObj.Value);
				if (obj != null)
				{
					var feed = storage.GetObjectById<Feed>(obj.FeedId);
					Feed resultfeed = null;
					if (!faileddeliver)
					{
						// response.Feed is known to be non-null on this branch.
						resultfeed = storage.GetObjectByKey<Feed>(response.Feed.Encoded);
						//Special case for sending outgoing message
						if (resultfeed == null && response.Feed != null)
							resultfeed = storage.Messaging.AddFeed(response.Feed.Encoded);
					}
					if (resultfeed != null)
					{
						obj.FeedId = resultfeed.Id;
					}
					// -2 marks a failed delivery and -1 a completed one.
					obj.OutgoingId = faileddeliver ? -2 : -1;
					// On failure msg.Timestamp keeps its earlier value. The division truncates, so
					// 12345 becomes 12.
					obj.ServerTimestamp = msg.Timestamp / 1000;
					if (!faileddeliver) {
						obj.ServerMetadata = response.Metadata;
					}
					// The pointer moves only forward, and only for renderable, interesting
					// objects. A null RenderableTime counts as 0.
					if (obj.Renderable && (feed.RenderableTime ?? 0) < obj.ServerTimestamp && App.ObjectProcessor.IsInterestingUpdate(obj))
					{
						feed.RenderableTime = obj.ServerTimestamp;
						feed.RenderableObjId = obj.Id;
						storage.UpdateObject(feed);
					}
					storage.UpdateObject(obj);
				}
			}
		}
	}
}
