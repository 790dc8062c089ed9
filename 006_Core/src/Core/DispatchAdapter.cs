/*
 * Runs actions on the Android main thread: inline when the caller is already on it, otherwise
 * posted to a Handler bound to the main looper, so a posted action runs later and Invoke returns
 * at once. A watchdog timer armed for 6000 ms around an action can report overruns, but with the
 * response set to None in the constructor no timer is created and actions run unmonitored.
 */
using System;
using Android.OS;

namespace Core
{
	public class DispatchAdapter : Core.IDispatchOnUIThread
	{
		static readonly Handler _MainHandler = new Handler(Looper.MainLooper);
		readonly TimeoutResponseType _TimeoutResponse;
		readonly System.Threading.Timer _Watchdog;
		string _StackTrace;

		public DispatchAdapter()
		{
			_TimeoutResponse = TimeoutResponseType.None;
			if (_TimeoutResponse != TimeoutResponseType.None)
			{
				_Watchdog = new System.Threading.Timer(TimeoutExceeded, null, -1, -1);
			}
			else
			{
				_Watchdog = null;
			}
		}
			
		public static bool IsMainThread
		{
			get
			{
				// Compares the calling thread's looper with the main looper; a thread without a
				// looper gets null and so counts as off the main thread.
				return Looper.MyLooper() == Looper.MainLooper;
			}
		}

		public void Invoke(Action action)
		{
			if (IsMainThread)
			{
				if (_TimeoutResponse == TimeoutResponseType.None)
				{
					action();
				}
				else
				{
					_StackTrace = System.Environment.StackTrace;
					MonitorAction(action);
				}
			}
			else
			{
				if (_TimeoutResponse == TimeoutResponseType.None)
				{
					_MainHandler.Post(action);
				}
				else
				{
					_StackTrace = System.Environment.StackTrace;
					_MainHandler.Post(() => { MonitorAction(action); });
				}
			}
		}

		void MonitorAction(Action action)
		{
			_Watchdog.Change(6000, -1);
			action();
			_Watchdog.Change(-1, -1);
		}

		void TimeoutExceeded(object arg)
		{
			var errorMessage = String.Format("Dispatched action ran too long! \n{0}", _StackTrace);
			switch (_TimeoutResponse)
			{
				case TimeoutResponseType.Log:
					Logger.WriteLine(errorMessage);
					break;
				case TimeoutResponseType.Abort:
					throw new InvalidProgramException(errorMessage);
				default:
					throw new InvalidProgramException("Who watches the watchmen?");
			}
		}

		enum TimeoutResponseType
		{
			None,
			Log,
			Abort
		}

	}
}
