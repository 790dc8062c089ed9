/*
 * Throttles repeated actions by tag: each tag has at most one queued run, and while calls keep
 * coming the delay grows from 30 ms by doubling up to the caller's limit. Perform and Invalidate
 * place State entries in a heap ordered by due time. One one-shot timer fires NextTask at the
 * earliest due time, and NextTask passes due actions to the task pool. A single lock on _States
 * guards all shared state, including inside the timer callback.
 */
using System;
using System.Threading;
using System.Collections.Generic;
using C5;
using Core.Model;

namespace Core.Util
{
	public class TimeLimitedActionRunner
	{
		/// <summary>
		/// Per-tag schedule: Last is when the action last ran, Next is when the queued run is due,
		/// Delay is the current backoff, and Scheduled is the heap handle while a run is queued.
		/// </summary>
		class State {
			public string Tag;
			public SafeWeakReference Context;
			public IPriorityQueueHandle<State> Scheduled;
			public Action Function;
			public bool DontUpdateLast;
			public DateTime Last = DateTime.MinValue;
			public DateTime Next = DateTime.MinValue;
			public TimeSpan Delay = TimeSpan.FromMilliseconds (30);
		}

		class StateComparer : IComparer<State> {
			public int Compare (State x, State y)
			{
				if (x.Next < y.Next)
					return -1;
				if (x.Next > y.Next)
					return 1;
				return 0;
			}
		}

		static public readonly TimeSpan DefaultLimit = TimeSpan.FromMilliseconds (5000.0);

		static Dictionary<string, State> _States = new Dictionary<string, State> ();
		static TaskPool _Scheduler = new TaskPool (2);
		static IntervalHeap<State> _Queue = new IntervalHeap<State> (new StateComparer ());
		static readonly System.Threading.Timer _Timer = new System.Threading.Timer (NextTask);

		/// <summary>
		/// Returns false when either reference or its target is null, so a null or collected
		/// context never matches and always resets the tag's state in Perform.
		/// </summary>
		public static bool CompareSafeWeakReferences (SafeWeakReference a, SafeWeakReference b)
		{
			if (a == null || b == null)
				return false;
			
			var a_target = a.Target;
			var b_target = b.Target;
			if (a_target == null || b_target == null)
				return false;

			return a_target == b_target;
		}

		public static void Perform (string tag, object context, TimeSpan limit, Action function)
		{
			lock (_States) {
				State state = null;
				_States.TryGetValue (tag, out state);

				if (state == null)
					_States.Add (tag, state = new State () { Tag = tag });

				// Set before any early return, so a run that is already queued executes the newest
				// action.
				state.Function = function;

				var new_context = new SafeWeakReference (context);
				if (!CompareSafeWeakReferences (state.Context, new_context)) {
					// The function on the context has changed. Discard any existing calls.
					state.Context = new_context;
					state.Next = DateTime.MinValue;
					state.Last = DateTime.MinValue;
					state.Delay = TimeSpan.FromMilliseconds (30);
					if (state.Scheduled != null) {
						_Queue.Delete (state.Scheduled);
						state.Scheduled = null;
					}
				}

				// Due times count from the last run, not from now: with Last 1 s ago and a 60 ms
				// delay, the new Next is already past, so the timer fires at once.
				var now = state.Last;
				if (state.Scheduled != null) {
					now += state.Delay;
					state.Delay += state.Delay;
					if (state.Delay > limit)
						state.Delay = limit;

					if (state.Next > now) {
						// If the callback is evaulated, it will be on or after the requested time. 
						_Queue.Delete (state.Scheduled);
						state.Scheduled = null;
					} else {
						// quit early -- the existing request will do.
						return;
					}
				} else {
					// Calls made within limit of the last run double the delay, for example 30 to
					// 60 to 120 ms, capped at limit. A quiet period longer than limit resets it to
					// 30 ms.
					if (DateTime.Now - state.Last < limit) {
						state.Delay += state.Delay;
						if (state.Delay > limit)
							state.Delay = limit;
					} else {
						state.Delay = TimeSpan.FromMilliseconds (30);
					}
					now += state.Delay;
				}

				state.Next = now;
				// A zero limit leaves Last unchanged after runs.
				state.DontUpdateLast = (limit == TimeSpan.Zero);
				_Queue.Add (ref state.Scheduled, state);

				var next = _Queue.FindMin ();
				var changein = (long)(next.Next - DateTime.Now).TotalMilliseconds;
				changein = changein >= 0 ? changein : 0;
				_Timer.Change (changein, Timeout.Infinite);
			}
		}

		/// <summary>
		/// Runs every due entry in order, clearing its handle and action first, then sets the timer
		/// for the first entry that is not yet due.
		/// </summary>
		static void NextTask (object nothing)
		{
			lock (_States) {
				while (_Queue.Count > 0) {
					var state = _Queue.FindMin ();

					if (state.Next > DateTime.Now) {
						var changein = (long)(state.Next - DateTime.Now).TotalMilliseconds;
						changein = changein >= 0 ? changein : 0;
						_Timer.Change (changein, Timeout.Infinite);
						break;
					}

					_Queue.DeleteMin ();

					state.Scheduled = null;
					state.Next = DateTime.MinValue;

					if (!state.DontUpdateLast)
						state.Last = DateTime.Now;

					var function = state.Function;
					state.Function = null;
					_Scheduler.Run (function);
				}
			}
		}

		public static void Invalidate (string tag)
		{
			lock (_States) {
				State state = null;
				_States.TryGetValue (tag, out state);
				if (state == null)
					return;

				// If nothing is queued, clearing Last makes the next Perform count as coming after
				// a quiet period. If a run is queued, that run is moved to now.
				if (state.Scheduled == null) {
					state.Last = DateTime.MinValue;
				} else {
					_Queue.Delete (state.Scheduled);
					state.Scheduled = null;
					state.Next = DateTime.Now;
					_Queue.Add (ref state.Scheduled, state);

					var next = _Queue.FindMin ();
					var changein = (long)(next.Next - DateTime.Now).TotalMilliseconds;
					changein = changein >= 0 ? changein : 0;
					_Timer.Change (changein, Timeout.Infinite);
				}
			}
		}
	}
}
