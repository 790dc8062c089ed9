/*
 * Extension methods that hand an action to the UI dispatcher from a pool task, so the caller
 * returns at once without waiting.
 */
using System;
using System.Threading.Tasks;

namespace Core
{
    public static class DispatchExtensions
    {
		public static void Hop(this IDispatchOnUIThread dispatch, Action action)
		{
			Task.Run(()=>
				{
					dispatch.Invoke(action);
				}).IgnoreExceptions(true);
		}

		public static void InvokeDelayed(this IDispatchOnUIThread dispatch, int delayMs, Action action)
		{
			Task.Run(async ()=>
				{
					// InvokeDelayed waits delayMs before dispatching, still off the caller's
					// thread.
					await Task.Delay(delayMs);
					dispatch.Invoke(action);
				}).IgnoreExceptions(true);
		}
    }
}
