/*
 * Sends outbound messages to the Yeouiju service from one in-memory queue drained by a single
 * background loop. Start seeds the queue from stored records still needing sending, and
 * SendProcessed and the control-message methods append to it and set _WorkEvent to wake the loop.
 * Object messages go to the persist endpoint and control messages to their own URL and method.
 * Success marks the message delivered or deletes its record and resets the shared backoff; a 4xx
 * status discards it, other service errors requeue it and wait out the backoff, and any other
 * exception discards it.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Tasks;
using Core.AppModel;
using Core.Protocol;
using Core.Util;
using Core.QuadeliaModel;

namespace Core.Messaging
{
    public class YeouijuMessageSender
    {
        #region Construction
        /// <summary>
        /// The sender opens its own database connection and storage context, used for feed lookups
        /// and for reloading queued records.
        /// </summary>
        public YeouijuMessageSender(YeouijuClient client)
        {
            _YeouijuClient = client;
            _Storage = YeouijuStorageContext.Create(_YeouijuClient.CreateDatabaseConnection(), true);
        }
        #endregion

        #region Sender Processing
        private Task _ProcessingTask;
        private readonly YeouijuClient _YeouijuClient;
        private ProcessorState _ProcessorState;
        private readonly YeouijuStorageContext _Storage;
        private readonly ExponentialBackoff _Backoff = Pipeline.CreateNetworkBackoff();

        /// <summary>
        /// A sender can be started only once: _ProcessingTask serves as the started flag and
        /// nothing clears it, so a second Start throws. Stored records are queued before the loop
        /// starts, so they go ahead of anything queued afterwards.
        /// </summary>
        public void Start()
        {
            lock (this)
            {
                if (_ProcessingTask != null)
                {
                    throw new InvalidProgramException("Message sender was already started");
                }

                _Backoff.Reset();

                lock (_MessagesToSend)
                {
                    foreach (YeouijuOutboundMessage os in GetMessagesNeedingSending())
                    {
                        _MessagesToSend.AddLast(os);
                    }
                }

                _ProcessorState = ProcessorState.Running;
                _ProcessingTask = Task.Run(() => RunProcessor());
            }
        }

        /// <summary>
        /// Only sets the flag; the loop sees it at its next check, after the current send finishes
        /// or once _WorkEvent is next set, and queued messages stay in memory.
        /// </summary>
        public void Stop()
        {
            _ProcessorState = ProcessorState.Cancelled;
        }

        private enum ProcessorState
        {
            Running,
            Cancelled
        }

        /// <summary>
        /// Takes one message at a time from the head, so sends never overlap and a retry's backoff
        /// delay holds up every later message.
        /// </summary>
        async void RunProcessor()
        {
            YeouijuOutboundMessage send = null;

            while (_ProcessorState != ProcessorState.Cancelled)
            {
                while (true)
                {
                    // The queue is rechecked under its lock after each wake-up, so an item added
                    // between the wait returning and the Reset is still seen.
                    lock (_MessagesToSend)
                    {
                        if (_ProcessorState != ProcessorState.Running || _MessagesToSend.Count > 0)
                        {
                            break;
                        }
                    }

                    await _WorkEvent.WaitAsync();
                    _WorkEvent.Reset();
                }

                if (_ProcessorState == ProcessorState.Cancelled)
                {
                    break;
                }

                lock (_MessagesToSend)
                {
                    send = _MessagesToSend.First.Value;
                    _MessagesToSend.RemoveFirst();
                }

                if (send.Obj != null)
                {
                    // If the object's feed is no longer stored, the message is marked delivered
                    // without being sent.
                    Feed feed = _Storage.Locked((sc) => sc.GetObjectByKey<Feed>(send.Obj.FeedKey));
                    if (feed != null)
                    {
                        await SendObjToYeouiju(send);
                    }
                    else
                    {
                        Logger.WriteLine("FEED WAS NULL THIS IS BAD");
                        _YeouijuClient.MessageProcessor.MarkOutboundAsDelivered(send);
                    }
                }
                else
                {
                    await SendControlToYeouiju(send);
                }
            }
        }

        /// <summary>
        /// The returned reference and timestamp are stored as the receipt before the message is
        /// marked delivered, so the receipt travels with it.
        /// </summary>
        async Task SendObjToYeouiju(YeouijuOutboundMessage send)
        {
            bool requeue = false;
            YJPersistRecord record;

            YJClientObjectData obj = new YJClientObjectData()
            {
                Message = send.Obj.Message,
                Feed = send.Obj.FeedKey,
                Type = send.Obj.Type,
                Sender = send.Obj.Sender,
            };

            // Try sending to yeouiju
            try
            {
                record = await _YeouijuClient.PostAsync<YJPersistRecord>("/a/api/0/persist", obj);

                send.Receipt = new MessageSentReceipt()
                {
                    YeouijuReference = record.Reference,
                    Timestamp = record.Timestamp
                };

                _YeouijuClient.MessageProcessor.MarkOutboundAsDelivered(send);
                _Backoff.Reset();
            }
            catch (YeouijuException e)
            {
                // Any 4xx status is treated as an inaccessible feed: after an optional failure
                // toast the message is dropped as delivered.
                if (e.Status >= 400 && e.Status < 500)
                {
                    Logger.WriteLine("Ignoring message for inaccessible feed");

                    if (send.FailureToast != null)
                    {
                        PlatformTasks.Toast(null, send.FailureToast, false);
                    }

                    _YeouijuClient.MessageProcessor.MarkOutboundAsDelivered(send);
                }
                else
                {
                    Logger.WriteLine("WARNING: Failed to persist\n{0}", e);

                    // Retried object messages go to the tail, behind anything queued since; they
                    // are requeued even after Stop, but then the backoff delay is skipped.
                    lock (_MessagesToSend)
                    {
                        _MessagesToSend.AddLast(send);
                    }

                    if (_ProcessorState != ProcessorState.Cancelled)
                    {
                        requeue = true;
                    }
                }
            }
            catch (Exception e)
            {
                // Errors other than service errors are not retried; the message is marked
                // delivered and dropped.
                Logger.WriteLine("Unknown error while sending msg: {0}", e);
                _YeouijuClient.MessageProcessor.MarkOutboundAsDelivered(send);
            }

            if (requeue)
            {
                await _Backoff.DelayAsync();
            }
        }

        async Task SendControlToYeouiju(YeouijuOutboundMessage send)
        {
            bool requeue = false;

            // Try sending to yeouiju
            try
            {
                await _YeouijuClient.WebRequestAsync<object>(send.ControlRelativeUrl, send.ControlMethod, true, send.ControlBody);

                LockConnectionAndDeleteSentMessage(send);

                _Backoff.Reset();
            }
            catch (YeouijuException e)
            {
                // The log includes the HTTP response body when the inner exception is a
                // WebException with an HttpWebResponse; if reading it fails, that error is logged
                // instead.
                string body = "(no body)";

                if (e.InnerException is WebException)
                {
                    var webException = e.InnerException as WebException;
                    var webResponse = webException.Response as HttpWebResponse;
                    if (webResponse != null)
                    {
                        try
                        {
                            using (Stream responseStream = webException.Response.GetResponseStream())
                            {
                                body = CommonUtils.ReadAsString(responseStream);
                            }
                        }
                        catch (Exception strExcept)
                        {
                            body = strExcept.ToString();
                        }
                    }
                }

                Logger.WriteLine("WARNING: Control msg failed: {0}\n{1}", e, body);

                if (400 <= e.Status && e.Status < 500)
                {
                    Logger.WriteLine("Discarding control message!");
                    if (send.FailureToast != null)
                    {
                        PlatformTasks.Toast(null, send.FailureToast, false);
                    }
                    LockConnectionAndDeleteSentMessage(send);
                }
                else
                {
                    // Retried control messages go back to the head, unlike object messages, so the
                    // same request is retried before anything behind it.
                    lock (_MessagesToSend)
                    {
                        _MessagesToSend.AddFirst(send);
                    }

                    if (_ProcessorState != ProcessorState.Cancelled)
                    {
                        requeue = true;
                    }
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine("Unknown error while sending control msg: {0}", e);
                LockConnectionAndDeleteSentMessage(send);
            }

            if (requeue)
            {
                await _Backoff.DelayAsync();
            }
        }

        /// <summary>
        /// Runs on the message processor: deletes the MObjToSend record found by SendId and
        /// completes the caller's task with null. Success and discard both end here, so an awaiting
        /// caller cannot tell them apart, and a retried message leaves its task pending.
        /// </summary>
        private void LockConnectionAndDeleteSentMessage(YeouijuOutboundMessage send)
        {
            _YeouijuClient.MessageProcessor.ProcessAction((storage, commit) =>
            {
                MObjToSend obj = storage.GetObjectById<MObjToSend>(send.SendId);
                storage.DeleteObject(obj);

                if (send.Completion != null)
                {
                    send.Completion.SetResult(null);
                }
            });
        }
        #endregion

        #region Message Queueing
        /// <summary>
        /// Queue of messages awaiting sending, also used as its own lock; every access to it
        /// happens inside lock (_MessagesToSend).
        /// </summary>
        private LinkedList<YeouijuOutboundMessage> _MessagesToSend = new LinkedList<YeouijuOutboundMessage>();
        private readonly AsyncManualResetEvent _WorkEvent = new AsyncManualResetEvent();

        /// <summary>
        /// Each entry gets its stored object state and the send id found for it; _WorkEvent is set
        /// once for the whole list.
        /// </summary>
        public void SendProcessed(List<YJPersistedObjectData> sendables, YeouijuStorageContext storage)
        {
            Pipeline.UserTriedToSendData();
            
            lock (_MessagesToSend)
            {
                foreach (YJPersistedObjectData msg in sendables)
                {
                    var objState = storage.Messaging.GetObjState(msg);
                    _MessagesToSend.AddLast(new YeouijuOutboundMessage()
                    {
                        Obj = objState,
                        SendId = storage.Messaging.GetSendIdForObjState(objState),
                    });
                }

                _WorkEvent.Set();
            }
        }

        /// <summary>
        /// Records with an ObjId become object messages with their MObjState loaded; the rest
        /// become control messages from the stored URL, method and body.
        /// </summary>
        LinkedList<YeouijuOutboundMessage> GetMessagesNeedingSending()
        {
            lock (_Storage)
            {
                List<MObjToSend> toSendList = _Storage.Messaging.GetObjectsNeedingSending();
                LinkedList<YeouijuOutboundMessage> outList = new LinkedList<YeouijuOutboundMessage>();

                foreach (MObjToSend send in toSendList)
                {
                    YeouijuOutboundMessage msg = new YeouijuOutboundMessage()
                    {
                        SendId = send.Id,
                    };

                    if (send.ObjId != null)
                    {
                        msg.Obj = _Storage.DatabaseConnection.Find<MObjState>(send.ObjId);
                    }
                    else
                    {
                        msg.ControlRelativeUrl = send.ControlRelativeUrl;
                        msg.ControlMethod = send.ControlMethod;
                        msg.ControlBody = send.ControlBody;
                    }

                    outList.AddLast(msg);
                }

                return outList;
            }
        }
        #endregion

        /// <summary>
        /// Posts straight to the chatter endpoint without queueing or retry; a failure reaches the
        /// caller, and UserTriedToSendData runs only after a successful post.
        /// </summary>
        public async Task SendRealtime(YJClientObjectData obj)
        {
            await _YeouijuClient.PostAsync("/a/api/0/chatter", obj);
            Pipeline.UserTriedToSendData();
        }

        /// <summary>
        /// Returns at once; a background task waits for pipeline startup, then stores and queues
        /// the message on the processor. The returned task completes when the message's record is
        /// deleted after a successful or discarded send.
        /// </summary>
        public Task SendControlMessage(string endpoint, string method, object data, string failureToast = null)
        {
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();

            Task.Run(async () =>
            {
                await Pipeline.SharedInstance.StartupTask;

                _YeouijuClient.MessageProcessor.ProcessAction((storage, commit) =>
                {
                    SendControlMessageFromProcessorThread(tcs, storage, commit, endpoint, method, data, failureToast);
                });
                
            });

            return tcs.Task;
        }

        /// <summary>
        /// For callers already on the processor with its storage context: stores and queues the
        /// message directly and returns the same kind of completion task.
        /// </summary>
        public Task SendControlMessageFromProcessor(YeouijuStorageContext storage, Task commit, string endpoint, string method, object data, string failureToast = null)
        {
            TaskCompletionSource<object> tcs = new TaskCompletionSource<object>();
            SendControlMessageFromProcessorThread(tcs, storage, commit, endpoint, method, data, failureToast);
            return tcs.Task;
        }

        /// <summary>
        /// A byte array is sent as is, any other non-null value as UTF-8 JSON, and null as no body.
        /// The record is inserted before queueing because its Id becomes the SendId later used to
        /// delete it.
        /// </summary>
        private void SendControlMessageFromProcessorThread(TaskCompletionSource<object> tcs, YeouijuStorageContext storage, Task commit, string endpoint, string method, object data, string failureToast)
        {
            Pipeline.UserTriedToSendData();

            byte[] reqData = null;

            if (data != null)
            {
                if (data is byte[])
                {
                    reqData = data as byte[];
                }
                else
                {
                    string json = JsonUtils.SerializeObject(data);
                    reqData = Encoding.UTF8.GetBytes(json);
                }
            }

            MObjToSend outData = new MObjToSend()
            {
                ControlRelativeUrl = endpoint,
                ControlMethod = method,
                ControlBody = reqData,
                FailureToast = failureToast
            };
            
            storage.InsertObject(outData);

            lock (_MessagesToSend)
            {
                _MessagesToSend.AddLast(new YeouijuOutboundMessage()
                {
                    ControlRelativeUrl = endpoint,
                    ControlMethod = method,
                    ControlBody = reqData,
                    SendId = outData.Id,
                    Completion = tcs,
                    FailureToast = failureToast,
                });

                _WorkEvent.Set();
            }
        }
    }

    /// <summary>
    /// Either Obj is set, for a persisted object, or the control fields are; SendId names the
    /// stored MObjToSend record, and Completion is set only by the control-message methods.
    /// </summary>
    public class YeouijuOutboundMessage
    {
        #region Generic Outbound Message Fields
        public byte[] ControlBody;
        public string ControlMethod;
        public string ControlRelativeUrl;
        #endregion

        #region Yeouiju Outbound Message Fields
        public MObjState Obj;

        #endregion

        public long SendId;
        public TaskCompletionSource<object> Completion;
        public MessageSentReceipt Receipt;
        public string FailureToast;
    }

    /// <summary>
    /// Filled from the persist response after an object message is sent.
    /// </summary>
    public class MessageSentReceipt
    {
        public long? Timestamp { get; set; }
        public YJObjectReference YeouijuReference { get; set; }
    }
}
