/*
 * Sends an edit that overwrites an existing message and keeps the local copy in step. At
 * scheduling time, a local LDMessage is built from the request and run through the persistent
 * message pipeline. The local message id, its send hash and any linked object id are saved on the
 * handler so they are serialized with it. Perform sends the request. On completion the server
 * timestamp is applied only if the local message still carries the same send hash; the linked
 * object is then released and its feed's renderable time may advance. RequestCompleted depends on
 * the fields set by RequestAboutToBeScheduled.
 */
using Core.App;
using Core.Model;
using Gartevia;
using System;
using System.Linq;
using System.Runtime.Serialization;
using System.Threading.Tasks;

namespace Core.Messaging
{
    [DataContract]
    public class MessageOverwriteHandler : IPersistentMessageRequestHandler
    {
        public static readonly string HANDLER_TYPE = "OVERWRITE";

        [DataMember]
        public LDOverwriteMessageRequest Request;

        /// <summary>
        /// Id of the local object produced by the pipeline, or null when the pipeline returned
        /// none.
        /// </summary>
        [DataMember]
        public long? AssociatedLocalObj;

        /// <summary>
        /// Hash of the locally applied message, compared in RequestCompleted with the message's
        /// LastHashForSend.
        /// </summary>
        [DataMember]
        public long HashForSend;

        [DataMember]
        public long LocalMessageId;

        public MessageOverwriteHandler()
        {
        }

        [IgnoreDataMember]
        public string Type => HANDLER_TYPE;

        [IgnoreDataMember]
        public long? PendingMessageId => LocalMessageId;

        [IgnoreDataMember]
        public long? PendingHashForSend => HashForSend;

        private string _CachedEncodedFeed;
        private long _Slice;

        [IgnoreDataMember]
        public virtual long Slice
        {
            // The feed hash is recomputed only when the encoded feed string changes, so all
            // overwrites in one feed share a slice.
            get
            {
                if (Request.Feed.Encoded == _CachedEncodedFeed)
                    return _Slice;

                _CachedEncodedFeed = Request.Feed.Encoded;
                _Slice = CommonUtils.SafeHashCode(Request.Feed.Encoded);
                return _Slice;
            }
        }

        public virtual void RequestAboutToBeScheduled(
            GarteviaClient client,
            MOutgoing outgoing,
            YeouijuStorageContext storage,
            Task commit)
        {
            // Builds the message as it will look after the overwrite, owned by this device's
            // account, with a request Version of 0 mapped to null.
            var message = new Gartevia.LDMessage()
            {
                Body = Request.Body,
                Feed = Request.Feed,
                Deleted = false,
                Id = Request.Id,
                Owner = storage.Messaging.Device.Account,
                Version = Request.Version == 0 ? (long?)null : Request.Version,
            };

            this.HashForSend = message.HashForSend;

            var r = client.MessageProcessor.ProcessObj(commit, message, client.MessageProcessor.PersistentPipeline, HashForSend);

            if (r == null)
            {
                Logger.WriteLine("Message not sent!");

                // Throwing cancels scheduling when the pipeline produces no result.
                throw new OperationCanceledException();
            }

            // Try to find the owner object if possible.
            if (r.Obj != null)
            {
                var obj = (DbObj)r.Obj;

                this.AssociatedLocalObj = obj.Id;
                // Links the object to this outgoing request until RequestCompleted resets
                // OutgoingId to -1.
                obj.OutgoingId = outgoing.Id;

                storage.UpdateObject(obj);
            }

            this.LocalMessageId = r.Message.Id;
        }

        public void RequestScheduledOnQueue(GarteviaMessageSender.SendQueue queue, System.Collections.Generic.IEnumerable<OutboundRequest> pending)
        { }

        public async Task<Object> Perform(GarteviaClient client)
        {
            var msgClient = await client.MsgClient;

            return await msgClient.Call(Request);
        }

        public void RequestCompleted(object result, YeouijuStorageContext storage, Task commit)
        {
            var msg = storage.GetObjectById<MMessage>(LocalMessageId);

            // This happens when a message that no longer exists gets updated.
            // An example would be when we delete and undo and then get the
            // response from the server.
            // The message was deleted after we scheduled the handler. However, the object
            // itself exists locally, but is no longer associated with the message.
            // That's why we try to resolve the object here first.
            if (msg == null)
            {
                Logger.WriteLine("Unknown message completed {0}", JsonUtils.SerializeObject(this));

                return;
            }

            // When LastHashForSend no longer equals this handler's hash, the pending send belongs
            // to a different edit, so this reply is ignored.
            if (this.HashForSend != msg.LastHashForSend)
                return;

            // A non-exception result is the server timestamp. On failure the old timestamp stays,
            // but the pending hash is still cleared.
            if (!(result is Exception))
                msg.Timestamp = (long)result;

            msg.LastHashForSend = null;
            storage.UpdateObject(msg);

            // Fix the saved ephemeral object
            if (AssociatedLocalObj != null)
            {
                var obj = storage.GetObjectById<DbObj>(AssociatedLocalObj.Value);

                if (obj != null)
                {
                    obj.OutgoingId = -1;
                    // Integer division truncates: for example, a timestamp of 123456 becomes 123.
                    obj.ServerTimestamp = msg.Timestamp / 1000;

                    // Update the feed if necessary.
                    if (obj.Renderable)
                    {
                        var feed = storage.GetObjectById<Feed>(obj.FeedId);

                        // A feed without a RenderableTime counts as 0, so any interesting object
                        // with a positive server timestamp takes it over.
                        if ((feed.RenderableTime ?? 0) < obj.ServerTimestamp && ObjectProcessor.IsInterestingUpdate(obj))
                        {
                            feed.RenderableTime = obj.ServerTimestamp;
                            feed.RenderableObjId = obj.Id;

                            storage.UpdateObject(feed);
                        }
                    }

                    storage.UpdateObject(obj);
                }
            }
        }
    }
}
