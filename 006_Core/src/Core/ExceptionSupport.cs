/*
 * Turns a task's fault into a log line, or into a report followed by process termination, by
 * attaching continuations that run only when the task faults. ReportAndExit logs first, then
 * passes the exception to UncaughtTaskExceptionHandler and calls PlatformUtils.Terminate, but only
 * when a handler has been assigned. HandleExceptions and DieOnException route task faults to
 * ReportAndExit, while the Ignore helpers only log. The extension overloads for Exception give
 * caught exceptions the same report-and-exit path.
 */
using System;
using System.Threading.Tasks;

namespace Core
{
	public static class ExceptionSupport
	{
		/// <summary>
		/// Shared by both ReportAndExit overloads: while it is null, a fault is only logged and the
		/// process keeps running.
		/// </summary>
		public static Action<object> UncaughtTaskExceptionHandler;

		public static void LogAndIgnore(Task task)
		{
			Logger.WriteLine("Task failed: {0}", task.Exception);
		}

		public static void LogAndIgnoreNoTrace(Task task, string tag)
		{
			// Logs the tag and one message without a stack trace, taking the first inner
			// exception's message when the AggregateException wraps one.
			Logger.WriteLine("Task failed: {0} : {1}", tag, task.Exception.InnerException == null ? task.Exception.Message : task.Exception.InnerException.Message);
		}

		public static void ReportAndExit(Task task)
		{
			Logger.WriteLine("Task failed: {0}", task.Exception);
			if (UncaughtTaskExceptionHandler != null)
			{
				UncaughtTaskExceptionHandler(task.Exception);
				PlatformUtils.Terminate();
			}
		}

		public static void ReportAndExit(this Exception exception)
		{
			Logger.WriteLine("Task failed: {0}", exception);
			if (UncaughtTaskExceptionHandler != null)
			{
				UncaughtTaskExceptionHandler(exception);
				PlatformUtils.Terminate();
			}
		}

		public static Task HandleExceptions(this Task task)
		{
			return task.HandleExceptions(ReportAndExit);
		}

		public static Task HandleExceptions(this Task task, Action<Task> handler)
		{
			// The returned task is the continuation, not the original, and it runs inline on the
			// thread that completes the faulted task; when the task does not fault, the
			// continuation is cancelled instead.
			return task.ContinueWith(handler, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
		}

		public static void IgnoreExceptions(this Task task, bool warnEx = true)
		{
			// With warnEx false, no continuation is attached, so a fault is neither logged nor
			// observed.
			if (warnEx)
				task.ContinueWith(LogAndIgnore, TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
		}

		public static void IgnoreExceptionsNoTrace(this Task task, string tag)
		{
			// The lambda reads the captured task rather than its parameter, which refers to the
			// same task.
			task.ContinueWith(t => LogAndIgnoreNoTrace(task, tag), TaskContinuationOptions.OnlyOnFaulted | TaskContinuationOptions.NotOnRanToCompletion | TaskContinuationOptions.NotOnCanceled | TaskContinuationOptions.ExecuteSynchronously);
		}

		public static void DieOnException(this Task task)
		{
			task.HandleExceptions(ReportAndExit);
		}

		/// <summary>
		/// A caught exception that the app cannot go on after: reported as a faulted task is.
		/// </summary>
		public static void DieOnException(this Exception exception)
		{
			ReportAndExit(exception);
		}
	}
}
