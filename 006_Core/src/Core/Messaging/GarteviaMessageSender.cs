/*
 * Stores outgoing requests as MOutgoing records and delivers them through one SendQueue per
 * handler Slice, each drained by its own processor loop. Scheduling inserts the record and the
 * serialized handler inside a message-processor storage action, then adds the request to its
 * slice's queue. At Start, Populate rebuilds handlers from saved records so unsent work resumes.
 * Each loop calls Handler.Perform and then either requeues the request at the front with backoff
 * or completes it in a storage action that deletes its record. The queues share _ProcessorState,
 * the _PendingMessages count and the _Pending map, which is guarded by the _SendQueues lock.
 */
using System;
using System.Collections.Generic;
using Android.Content;
using Chaos.NaCl;
using System.Net.Http;
using System.Linq;
using Core.Model;
using Core.Util;
using System.Text;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;

namespace Core.Messaging
{
	public class GarteviaMessageSender
	{
		/// <summary>
		/// Keeps the requests of one slice in order. The _MessagesToSend lock guards both the list
		/// and _MessagesToPurge.
		/// </summary>
		public class SendQueue
		{
			GarteviaMessageSender _Sender;
			long _Slice;

			public SendQueue(GarteviaMessageSender sender, long slice)
			{
				_Sender = sender;
				_Slice = slice;
			}

			/// <summary>
			/// Wakes the processor loop. Enqueue and Cancelled set it, and the loop resets it after
			/// each wait.
			/// </summary>
			AsyncManualResetEvent _WorkEvent = new AsyncManualResetEvent();
			LinkedList<OutboundRequest> _MessagesToSend = new LinkedList<OutboundRequest>();

			/// <summary>
			/// Holds requests aborted while still queued. Their records are deleted later inside a
			/// storage action on the processor, because only there is a storage context available.
			/// </summary>
			List<OutboundRequest> _MessagesToPurge = new List<OutboundRequest>();

			/// <summary>
			/// The handler is notified while the lock is held, so it sees the live list. A handler
			/// exception is logged and swallowed so that the work event is still set.
			/// </summary>
			public void Enqueue(OutboundRequest outbound, bool atFront)
			{
				lock (_MessagesToSend)
				{
					if (atFront)
						_MessagesToSend.AddFirst(outbound);
					else
						_MessagesToSend.AddLast(outbound);

					try
					{
						outbound.Handler.RequestScheduledOnQueue(this, _MessagesToSend);
					}
					catch (Exception ex)
					{
						Logger.WriteLine("Handler has a major error! {0}", ex);
					}

					_WorkEvent.Set();
				}
			}

			/// <summary>
			/// Only a request still in the list is purged. A request the processor has already
			/// taken is in flight and is not affected.
			/// </summary>
			public void Abort(OutboundRequest obr)
			{
				lock(_MessagesToSend)
				{
					if (_MessagesToSend.Remove(obr))
						_MessagesToPurge.Add(obr);
				}
			}

			/// <summary>
			/// This is async void, so no caller can await it or see its exceptions; the outer catch
			/// logs them. Interest on the client is raised once when work appears and dropped once
			/// when the queue is idle, so each queue holds at most one increment.
			/// </summary>
			public async void RunProcessor()
			{
				Logger.WriteLine("starting queue {0}", _Slice);
				WsRpcClient<Gartevia.LDDeviceToClusterRequestContainer, Gartevia.LDDeviceToClusterResponseContainer> Client = await this._Sender._GarteviaClient.MsgClient;

				bool interest = false;

				try
				{
					while (this._Sender._ProcessorState != ProcessorState.Cancelled)
					{
						lock (_MessagesToSend)
						{
							if (_Sender._ProcessorState == ProcessorState.Cancelled)
								break;
						}

						OutboundRequest next = null;
						object result = null;

						// Runs inside a storage action and captures the current next and result;
						// result may be an exception. It clears the pending entry, reports
						// completion, resets backoff, and balances the _PendingMessages increment
						// made at scheduling. It then deletes the stored record and purges aborted
						// requests.
						Action<YeouijuStorageContext, Task> TryDeliver = delegate (YeouijuStorageContext Storage, Task Commit)
						{
							Logger.WriteLine("completing queue {0} job {1}", _Slice, next.Handler.GetType());
							var q = next.Handler as IPersistentMessageRequestHandler;
							if (q != null && q.PendingMessageId.HasValue && q.PendingHashForSend.HasValue)
							{
								_Sender.RemovePending(q.PendingMessageId.Value, q.PendingHashForSend.Value);
							}
							next.Handler.RequestCompleted(result, Storage, Commit);
							next.Backoff.Reset();
							Interlocked.Decrement(ref _Sender._PendingMessages);
							Storage.DeleteObject(next.Record);

							Logger.WriteLine("completed queue {0} job {1}", _Slice, next.Handler.GetType());
							PurgeAbortedRequestsOnProcessor(Storage);
						};

						// The count is checked under the lock before waiting. An Enqueue that sets
						// the event between the wait finishing and Reset still leaves a non-empty
						// list, which the next check sees, so that request is not missed.
						while (true)
						{
							lock (_MessagesToSend)
							{
								if (this._Sender._ProcessorState != ProcessorState.Running || _MessagesToSend.Count > 0)
								{
									break;
								}
							}

							// The interest is released only when this queue has nothing left to
							// send.
							if (interest == true && _MessagesToSend.Count == 0)
							{
								interest = false;
								Client.DecrementInterest();
							}

							await _WorkEvent.WaitAsync();
							_WorkEvent.Reset();
						}

						// Interest is taken before the send and held across retries until the
						// queue drains.
						if (interest == false)
						{
							interest = true;
							Client.IncrementInterest();
						}

						if (this._Sender._ProcessorState == ProcessorState.Cancelled)
							break;

						// Take the first item from the queue.
						lock (_MessagesToSend)
						{
							// Abort may have emptied the list since the wait loop saw work.
							if (_MessagesToSend.Count == 0)
								continue;
							next = _MessagesToSend.First.Value;
							_MessagesToSend.RemoveFirst();
						}

						try
						{
							Logger.WriteLine("perform queue {0} job {1}", _Slice, next.Handler.GetType());
							// Any exception from Perform is kept as the result, so classifying it
							// below decides whether the request is retried.
							object r = await next.Handler.Perform(this._Sender._GarteviaClient);
							result = r;

							Logger.WriteLine("success queue {0} job {1}", _Slice, next.Handler.GetType());
						}
						catch (Exception ex)
						{
							result = ex;
						}

						// Only a non-permanent GarteviaException is retried. Success, a permanent
						// GarteviaException and any other exception all go through TryDeliver,
						// which deletes the stored record, so a failing request is dropped rather
						// than retried forever.
						if (result is GarteviaException && !((GarteviaException)result).IsPermanent)
						{
							// The send failed, put it back on the queue.
							lock (_MessagesToSend)
							{
								// The request goes back to the head of the queue, so later
								// requests in this slice wait behind it until it succeeds or fails
								// for good.
								_MessagesToSend.AddFirst(next);
							}

							Logger.WriteLine("failure queue {0} job {1} writing message, backing off {2}", _Slice, next.Handler.GetType(), result);

							// Aborted requests are purged before the delay. The re-added request
							// normally makes the count non-zero, so the purge runs here.
							await PurgeAbortedRequests();

							// The backoff belongs to the request, so its delay grows across that
							// request's retries. It is reset on completion or when the request is
							// enqueued at the front.
							ExponentialBackoff Backoff = next.Backoff;
							await Backoff.DelayAsync();
						}
						else
						{
							if (result is Exception)
							{
								Logger.WriteLine("fatal queue {0} job {1} failure writing message, aborting {2}", _Slice, next.Handler.GetType(), result);
							}

							// If success, go on the transactional process.
							await this._Sender._GarteviaClient.MessageProcessor.ProcessActionAsync(TryDeliver);
						}
					}
				}
				catch (System.Exception ex)
				{
					Logger.WriteLine("warning: processor died {0}", ex);
				}

				Logger.WriteLine("exit queue {0}", _Slice);
			}

			/// <summary>
			/// Enters a storage action only when the queue has items, and then deletes the records
			/// of aborted requests.
			/// </summary>
			async Task PurgeAbortedRequests()
			{
				if (_MessagesToSend.Count > 0)
				{
					await this._Sender._GarteviaClient.MessageProcessor.ProcessActionAsync(delegate (YeouijuStorageContext storage, Task commit)
					{
						PurgeAbortedRequestsOnProcessor(storage);
					});
				}
			}

			/// <summary>
			/// The purge list is swapped out under the lock, so deleting records does not hold the
			/// queue lock. Each purged request decrements _PendingMessages once, matching its
			/// increment at scheduling.
			/// </summary>
			void PurgeAbortedRequestsOnProcessor(YeouijuStorageContext storage)
			{
				List<OutboundRequest> PurgeList = null;
				lock (_MessagesToSend)
				{
					if (_MessagesToPurge.Count > 0)
					{
						PurgeList = _MessagesToPurge;
						_MessagesToPurge = new List<OutboundRequest>();
					}
				}

				if (PurgeList != null)
				{
					foreach (OutboundRequest outbound in PurgeList)
					{
						Interlocked.Decrement(ref _Sender._PendingMessages);
						storage.DeleteObject(outbound.Record);
					}
				}
			}

			/// <summary>
			/// Wakes the loop so it re-reads _ProcessorState and exits.
			/// </summary>
			public void Cancelled()
			{
				_WorkEvent.Set();
			}
		}

		enum ProcessorState
		{
			Running = 0,
			Cancelled = 1,
		}

		#region Set Background Service
		/// <summary>
		/// The timer re-evaluates whether background startup is needed, based only on whether
		/// _PendingMessages is above zero.
		/// </summary>
		System.Timers.Timer _BootBackgroundTimer;
		/*A background service is needed when
		 * - there are pending messages
		*/
		void OnTimeoutCheckBackgroundService(Object sender, ElapsedEventArgs e)
		{
			PlatformUtils.SetBackgroundStartup((_PendingMessages > 0));
		}
		#endregion

		/// <summary>
		/// Completed by Stop once the tasks in _ProcessingTasks finish.
		/// </summary>
		TaskCompletionSource<Object> _ProcessingDone = new TaskCompletionSource<Object>();
		/// <summary>
		/// Queues keyed by handler Slice. The dictionary is also the lock for Enqueue, Stop and the
		/// _Pending map.
		/// </summary>
		Dictionary<long, SendQueue> _SendQueues = new Dictionary<long, SendQueue>();
		/// <summary>
		/// Stays null until Start. Once it is set, Enqueue starts a processor for each new slice
		/// immediately.
		/// </summary>
		List<Task> _ProcessingTasks;
		ProcessorState _ProcessorState;
		GarteviaClient _GarteviaClient;

		public GarteviaMessageSender(GarteviaClient client)
		{
			_GarteviaClient = client;
			// Setting Interval on a running System.Timers.Timer restarts its count. The first
			// check therefore comes 120000 ms (two minutes) after construction, and with the
			// default AutoReset it repeats every two minutes.
			_BootBackgroundTimer = new System.Timers.Timer();
			_BootBackgroundTimer.Start();
			//Initial check is after 2 mins.
			_BootBackgroundTimer.Interval = 120000;
			_BootBackgroundTimer.Elapsed += OnTimeoutCheckBackgroundService;
			_BootBackgroundTimer.Enabled = true;
		}

		/// <summary>
		/// Add a message to be sent to the queue.
		/// </summary>
		public async Task ScheduleMessage(IPersistentRequestHandler handler, bool atFront = false)
		{
			var outbound = new OutboundRequest() { Handler = handler };

			await this._GarteviaClient.MessageProcessor.ProcessActionAsync(delegate (YeouijuStorageContext storage, Task Commit)
			{
				var storedRequest = new MOutgoing
				{
					DataType = handler.Type
				};

				Interlocked.Increment(ref _PendingMessages);

				storage.InsertObject(storedRequest);

				handler.RequestAboutToBeScheduled(this._GarteviaClient, storedRequest, storage, Commit);

				var q = handler as IPersistentMessageRequestHandler;
				if (q != null && q.PendingMessageId.HasValue && q.PendingHashForSend.HasValue)
				{
					AddPending(q.PendingMessageId.Value, q.PendingHashForSend.Value);
				}

				// Serialization happens after RequestAboutToBeScheduled, so any state the handler
				// sets there is saved with the record.
				storedRequest.Data = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(handler));
				outbound.Record = storedRequest;
			});

			Enqueue(outbound, atFront);
		}

		/// <summary>
		/// Maps the stored DataType to a concrete handler class. An unknown type throws, and
		/// Populate then deletes the record as corrupt. A new handler type must be added here, or
		/// its saved records are deleted on the next start.
		/// </summary>
		OutboundRequest ReconstituteRequest(MOutgoing Record)
		{
			OutboundRequest outbound = new OutboundRequest() { Record = Record };
			if (Record.DataType == MessageOverwriteHandler.HANDLER_TYPE)
			{
				outbound.Handler = JsonUtils.DeserializeObject<MessageOverwriteHandler>(Record.Data);
			}
			else if(Record.DataType == DirectMessageOverwriteHandler.HandlerType)
			{
				outbound.Handler = JsonUtils.DeserializeObject<DirectMessageOverwriteHandler>(Record.Data);
			}
			else if (Record.DataType == ControlMessageHandler.HANDLER_TYPE)
			{
				outbound.Handler = JsonUtils.DeserializeObject<ControlMessageHandler>(Record.Data);
			}
			else if (Record.DataType == MessageDeleteHandler.HANDLER_TYPE)
			{
				outbound.Handler = JsonUtils.DeserializeObject<MessageDeleteHandler>(Record.Data);
			}
			else if (Record.DataType == BlobUploadHandler.HANDLER_TYPE)
			{
				outbound.Handler = JsonUtils.DeserializeObject<BlobUploadHandler>(Record.Data);
			}
			else if (Record.DataType == DirectBlobUploadHandler.HandlerType)
			{
				outbound.Handler = JsonUtils.DeserializeObject<DirectBlobUploadHandler>(Record.Data);
			}
			else if (Record.DataType == StoreItemHandler.HANDLER_TYPE)
			{
				outbound.Handler = JsonUtils.DeserializeObject<StoreItemHandler>(Record.Data);
			}
			else if (Record.DataType == SendHighscoreHandler.HANDLER_TYPE)
			{
				outbound.Handler = JsonUtils.DeserializeObject<SendHighscoreHandler>(Record.Data);
			}
			else if (Record.DataType == StickerUtils.CreateCustomStickerHandler.HandlerType)
			{
				outbound.Handler = JsonUtils.DeserializeObject<StickerUtils.CreateCustomStickerHandler>(Record.Data);
			}
			else if (Record.DataType == StickerUtils.UpdateCustomStickerPackHandler.HandlerType)
			{
				outbound.Handler = JsonUtils.DeserializeObject<StickerUtils.UpdateCustomStickerPackHandler>(Record.Data);
			}
			else if (Record.DataType == AppItemUtils.AddIntegratedHandler.HandlerType)
			{
				outbound.Handler = JsonUtils.DeserializeObject<AppItemUtils.AddIntegratedHandler>(Record.Data);
			}
			else if (Record.DataType == OobUtils.SetSmsParticipationHandler.HandlerType)
			{
				outbound.Handler = JsonUtils.DeserializeObject<OobUtils.SetSmsParticipationHandler>(Record.Data);
			}
			else if (Record.DataType == AddSharedItemHandler.HANDLER_TYPE)
			{
				outbound.Handler = JsonUtils.DeserializeObject<AddSharedItemHandler>(Record.Data);
			}
			else
				throw new System.Exception("Unknown scheduled outbound object " + JsonUtils.SerializeObject(Record));

			return outbound;
		}

		/// <summary>
		/// Loads every saved MOutgoing by ascending Id and rebuilds the handlers. It restores the
		/// pending map and the count, then enqueues the requests at the back in Id order. Records
		/// that fail to rebuild are deleted and skipped.
		/// </summary>
		void Populate()
		{
			List<MOutgoing> items = App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Table<MOutgoing>().OrderBy(x => x.Id).ToList());

			var outstanding = new List<OutboundRequest>(items.Count);
			foreach (MOutgoing record in items)
			{
				try
				{
					OutboundRequest outbound = ReconstituteRequest(record);
					outstanding.Add(outbound);

					var q = outbound.Handler as IPersistentMessageRequestHandler;
					if (q != null && q.PendingMessageId.HasValue && q.PendingHashForSend.HasValue)
					{
						AddPending(q.PendingMessageId.Value, q.PendingHashForSend.Value);
					}

					Interlocked.Increment(ref _PendingMessages);
				}
				catch (System.Exception ex)
				{
					Logger.WriteLine("Corrupted item being sent {0}", ex);

					App.Shared.Storage.Locked(delegate (AppModel.AppStorageContext sc)
					{
						sc.DeleteObject(record);
					});
				}
			}

			// Requests are enqueued in Id order, so each slice resumes in the order the requests
			// were stored.
			var outstandingInOrder = new List<OutboundRequest>(outstanding.OrderBy(x => x.Record.Id).ToList());

			foreach (OutboundRequest x in outstandingInOrder)
			{
				try
				{
					this.Enqueue(x, false);
				}
				catch (Exception ex)
				{
					Logger.WriteLine("Corrupted item being enqueued {0}", ex);

					App.Shared.Storage.Locked(delegate (AppModel.AppStorageContext sc)
					{
						sc.DeleteObject(x.Record);
					});

					// The rethrow leaves Start. Requests after this one are not enqueued, and
					// _ProcessingTasks is still unset.
					throw;
				}
			}
		}

		/// <summary>
		/// Incremented for each stored request and decremented on completion or purge. The
		/// background timer reads it.
		/// </summary>
		public int _PendingMessages;

		/// <summary>
		/// Repeat calls return the same task. Populate runs before _ProcessingTasks is set, so its
		/// Enqueue calls only create queues, and the loop below then starts one processor per
		/// queue.
		/// </summary>
		public Task Start()
		{
			lock (this)
			{
				if (this._ProcessingTasks != null)
					return _ProcessingDone.Task;

				this.Populate();

				this._ProcessorState = ProcessorState.Running;

				this._ProcessingTasks = new List<Task>();
				foreach (var queue in _SendQueues.Values)
				{
					var x = queue;
					Task.Run(delegate
					{
						x.RunProcessor();
					});
				}

				return _ProcessingDone.Task;
			}
		}

		/// <summary>
		/// Marks the state Cancelled and wakes every queue. From then on, Enqueue returns without
		/// queuing, and the stored record of such a request stays in place.
		/// </summary>
		public void Stop()
		{
			lock (this)
			{
				this._ProcessorState = ProcessorState.Cancelled;

				Task.Run(async delegate
				{
					await Task.WhenAll(_ProcessingTasks);
					this._ProcessingDone.TrySetResult(null);
				});

				lock (_SendQueues)
				{
					foreach (var queue in _SendQueues.Values)
					{
						queue.Cancelled();
					}
				}
			}
		}

		#region Pending status
		/// <summary>
		/// Maps a message id to the hashes still waiting to be sent. The list may hold repeats, and
		/// each RemovePending call removes one occurrence.
		/// </summary>
		Dictionary<long, List<long>> _Pending = new Dictionary<long, List<long>>();

		void AddPending(long messageId, long hashToSend)
		{
			lock (_SendQueues)
			{
				List<long> pending;
				if (!_Pending.TryGetValue(messageId, out pending))
				{
					pending = new List<long>();
					_Pending[messageId] = pending;
				}

				pending.Add(hashToSend);
			}
		}

		/// <summary>
		/// Returns true when nothing remains pending for the message, including a message never
		/// tracked, and false while other hashes remain. Example: after AddPending(7,a) and
		/// AddPending(7,b), RemovePending(7,a) returns false, and then RemovePending(7,b) returns
		/// true and drops the entry.
		/// </summary>
		bool RemovePending(long messageId, long hashToSend)
		{
			lock (_SendQueues)
			{
				List<long> pending;
				if (!_Pending.TryGetValue(messageId, out pending))
				{
					return true;
				}

				pending.Remove(hashToSend);
				if (pending.Count > 0)
				{
					return false;
				}

				this._Pending.Remove(messageId);

				return true;
			}
		}

		/// <summary>
		/// True only while this exact hash is still queued for the message.
		/// </summary>
		public bool CheckPending(long messageId, long hashToSend)
		{
			lock (_SendQueues)
			{
				List<long> pending;
				if (!_Pending.TryGetValue(messageId, out pending))
				{
					return false;
				}

				return pending.Contains(hashToSend);
			}
		}
		#endregion

		/// <summary>
		/// Bypasses storage and the queues. It is a single direct call whose result is cast to the
		/// returned message id, with no retry.
		/// </summary>
		public async Task<long> SendRealtime(Gartevia.LDFeed feed, string type, byte[] body)
		{
			WsRpcClient<Gartevia.LDDeviceToClusterRequestContainer, Gartevia.LDDeviceToClusterResponseContainer> Client = await this._GarteviaClient.MsgClient;
			var msg = new Gartevia.LDSendRealtimeRequest
			{
				Body = body,
				Feed = feed,
				Type = type,
			};
			long messageId = (long)await Client.Call(msg);
			Pipeline.UserTriedToSendData();
			return messageId;
		}

		/// <summary>
		/// Creates a slice's queue on first use. Its processor starts only if Start has already
		/// run; otherwise Start launches it. An atFront request has its backoff reset, so it is
		/// retried without the accumulated delay.
		/// </summary>
		void Enqueue(OutboundRequest outbound, bool atFront)
		{
			lock (_SendQueues)
			{
				if (_ProcessorState == ProcessorState.Cancelled)
					return;

				long slice = outbound.Handler.Slice;
				SendQueue queue;
				if (!_SendQueues.TryGetValue(slice, out queue))
				{
					_SendQueues[slice] = queue = new SendQueue(this, slice);
					if (_ProcessingTasks != null)
					{
						_ProcessingTasks.Add(Task.Run(delegate
						{
							queue.RunProcessor();
						}));
					}
				}

				queue.Enqueue(outbound, atFront);

				if (atFront)
					outbound.Backoff.Reset();
			}
		}

		/// <summary>
		/// For callers already inside a storage action. The request is enqueued only after the
		/// commit task completes, so the processor does not pick up a request before its record is
		/// committed.
		/// </summary>
		public void ScheduleMessageFromProcessorThread(YeouijuStorageContext storage, Task commit, IPersistentRequestHandler handler, bool atFront = false)
		{
			var outbound = new OutboundRequest() { Handler = handler };

			var storedRequest = new MOutgoing
			{
				DataType = handler.Type
			};

			Interlocked.Increment(ref _PendingMessages);

			storage.InsertObject(storedRequest);

			handler.RequestAboutToBeScheduled(this._GarteviaClient, storedRequest, storage, commit);

			var q = handler as IPersistentMessageRequestHandler;
			if (q != null && q.PendingMessageId.HasValue && q.PendingHashForSend.HasValue)
			{
				AddPending(q.PendingMessageId.Value, q.PendingHashForSend.Value);
			}

			storedRequest.Data = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(handler));
			outbound.Record = storedRequest;

			commit.ContinueWith(delegate
			{
				Enqueue(outbound, atFront);
			});
		}

		#region Shortcuts
		// Shortcuts for sending messages
		public async Task SendControlMessage(object request, Gartevia.LDFeed slice = null)
		{
            Gartevia.LDDeviceToClusterRequestContainer container = this._GarteviaClient.MsgEncoder.EncodeCall(request);
            var handle = ControlMessageHandler.Create(container, slice);
			await ScheduleMessage(handle);            
		}

		public void SendControlMessageFromProcessorThread(YeouijuStorageContext storage, Task commit, object request, Gartevia.LDFeed slice = null)
		{
            Gartevia.LDDeviceToClusterRequestContainer container = this._GarteviaClient.MsgEncoder.EncodeCall(request);
			var handle = ControlMessageHandler.Create(container, slice);
			ScheduleMessageFromProcessorThread(storage, commit, handle);
		}

		public void SendControlMessageFromProcessorThread(YeouijuStorageContext storage, Task commit, object request, 
			TaskCompletionSource<Object> notifyResult, Gartevia.LDFeed slice = null)
		{
            Gartevia.LDDeviceToClusterRequestContainer container = this._GarteviaClient.MsgEncoder.EncodeCall(request);
			var handle = ControlMessageHandler.Create(container, slice);
			// Sets NotifyResult on the handler before scheduling, so the handler holds the given
			// completion source.
			handle.NotifyResult = notifyResult;
			ScheduleMessageFromProcessorThread(storage, commit, handle);
		}

		/// <summary>
		/// A control request in the plain HTTP form (endpoint and method): sent once the batch is
		/// committed and retried while the service cannot be reached; a refusal shows
		/// failureToast and fails the task.
		/// </summary>
		public Task SendControlMessageFromProcessor(YeouijuStorageContext storage, Task commit, string endpoint, string method, object data, string failureToast = null)
		{
			Pipeline.UserTriedToSendData();
			// Waits for the commit, then sends. Unwrap returns the inner task, so the caller sees
			// the send outcome. Network errors are retried with backoff for as long as they occur,
			// while any other YeouijuException shows the toast and faults the task.
			return commit.ContinueWith(async delegate
			{
				var backoff = Pipeline.CreateNetworkBackoff();
				while (true)
				{
					try
					{
						await _GarteviaClient.WebRequestAsync<object>(endpoint, method, true, data);
						return;
					}
					catch (YeouijuException e) when (e.IsNetworkError)
					{
						await backoff.DelayAsync();
					}
					catch (YeouijuException)
					{
						if (failureToast != null)
							PlatformTasks.Toast(null, failureToast, false);
						throw;
					}
				}
			}).Unwrap();
		}

		/// <summary>
		/// The plain HTTP control request from outside the processor thread: handed to the
		/// processor once the pipeline has started, then sent as SendControlMessageFromProcessor
		/// sends it; the task ends when the request is sent or refused.
		/// </summary>
		public Task SendControlMessage(string endpoint, string method, object data, string failureToast = null)
		{
			// The completion source carries the outcome out of the processor action, which itself
			// returns nothing to await.
			var tcs = new TaskCompletionSource<object>();
			Task.Run(async () =>
			{
				// Nothing is handed to the message processor before pipeline startup has finished.
				await Pipeline.SharedInstance.StartupTask;
				_GarteviaClient.MessageProcessor.ProcessAction((storage, commit) =>
				{
					SendControlMessageFromProcessor(storage, commit, endpoint, method, data, failureToast).ContinueWith(t =>
					{
						// InnerExceptions is forwarded so the returned task faults with the
						// original exceptions rather than a nested AggregateException.
						if (t.IsFaulted)
							tcs.TrySetException(t.Exception.InnerExceptions);
						else if (t.IsCanceled)
							tcs.TrySetCanceled();
						else
							tcs.TrySetResult(null);
					});
				});
			});
			return tcs.Task;
		}

		/// <summary>
		/// Each shortcut wraps a request in its handler type and schedules it. The handler's Slice
		/// then picks the queue.
		/// </summary>
		public async Task SendMessage(Gartevia.LDOverwriteMessageRequest message)
		{
			var handle = new MessageOverwriteHandler { Request = message };
			await ScheduleMessage(handle);
		}

		public void SendMessageFromProcessorThread(YeouijuStorageContext storage, Task commit, Gartevia.LDOverwriteMessageRequest message)
		{
			var outbound = new MessageOverwriteHandler { Request = message };
			ScheduleMessageFromProcessorThread(storage, commit, outbound);
		}

		public async Task SendDelete(Gartevia.LDDeleteMessageRequest delete)
		{
			var handle = new MessageDeleteHandler { Request = delete };
			await ScheduleMessage(handle);
		}

		public void SendDeleteFromProcessorThread(YeouijuStorageContext storage, Task commit, Gartevia.LDDeleteMessageRequest delete)
		{
			var outbound = new MessageDeleteHandler { Request = delete };
			ScheduleMessageFromProcessorThread(storage, commit, outbound);
		}

		public async Task SendHighscore(Gartevia.LDReportScoreRequest highscore)
		{
			var handle = new SendHighscoreHandler { Request = highscore };
			await ScheduleMessage(handle);
		}
		#endregion
	}
}
