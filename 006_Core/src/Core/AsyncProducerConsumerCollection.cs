/*
 * Passes items from producers to asynchronous consumers in FIFO order under one lock on
 * m_collection. Add hands an item to the oldest waiting Take or queues it. Take returns a queued
 * item at once, or a task that a later Add completes.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core {
	public class AsyncProducerConsumerCollection<T> {
		readonly Queue<T> m_collection = new Queue<T>();
		readonly Queue<TaskCompletionSource<T>> m_waiting = new Queue<TaskCompletionSource<T>>();

		public AsyncProducerConsumerCollection() {}

		public void Add(T item) {
			TaskCompletionSource<T> tcs = null;
			lock (m_collection) {
				if (m_waiting.Count > 0) {
					tcs = m_waiting.Dequeue();
				} else {
					m_collection.Enqueue(item);
				}
			}
			// The waiter is completed after the lock is released, so its continuation never runs
			// while the lock is held.
			if (tcs != null) {
				tcs.TrySetResult(item);
			}
		}

		public bool Empty {
			get { lock(m_collection) { return m_collection.Count == 0; }}
		}

		public Task<T> Take() {
			lock (m_collection) {
				if (m_collection.Count > 0) {
					return Task.FromResult(m_collection.Dequeue());
				} else {
					var tcs = new TaskCompletionSource<T>();
					m_waiting.Enqueue(tcs);
					return tcs.Task.ContinueWith(t => t.Result);
				}
			}
		}
	}
}
