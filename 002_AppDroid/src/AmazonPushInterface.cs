/*
 * Turns Amazon Device Messaging's callback-style registration into a Task. Register creates a
 * shared pending completion source, starts ADM registration on a background task, and returns a
 * task. That task completes later, when the message handler reports the registration id or error
 * through SetRegistrationResult or SetRegistrationFailed. All reads and writes of the pending
 * source and the lazily created ADM instance happen under a lock on the type object.
 */
using System;
using System.Threading.Tasks;
using Core;
using Gartevia;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Com.Amazon.Device.Messaging;

namespace App.Droid
{
	public class AmazonPushInterface : IPushInterface
	{
		static ADM adm;

		public AmazonPushInterface()
		{ }

		#region implemented abstract members of PushInterface
		static TaskCompletionSource<LDRegisterPushNotificationKeyRequest> _PendingRegistration;

		public Task<LDRegisterPushNotificationKeyRequest> Register()
		{
			lock (typeof(AmazonPushInterface))
			{
				if (_PendingRegistration != null)
				{
					// Only the newest caller waits for the callback, so an earlier caller's task
					// is canceled here.
					_PendingRegistration.TrySetCanceled();
				}

				_PendingRegistration = new TaskCompletionSource<LDRegisterPushNotificationKeyRequest>();

				if (adm == null) {
					adm = new ADM (Application.Context);
				}
				// The request returned by this lambda is discarded; the continuation runs only if
				// StartRegister throws or the task is canceled.
				Core.OSMTask.Factory.StartNew(() => {
					adm.StartRegister();
					return new global::Gartevia.LDRegisterPushNotificationKeyRequest();
				}).ContinueWith(t => _PendingRegistration.TrySetErrorsFromTask(t),
					TaskContinuationOptions.NotOnRanToCompletion);

				// If the pending source was canceled, reading Result throws, so a superseded
				// caller sees a faulted task rather than a canceled one.
				return _PendingRegistration.Task.ContinueWith(t => { if (t.Exception != null) throw t.Exception; return t.Result; });
			}
		}

		public void Unregister()
		{
			lock (typeof(AmazonPushInterface))
			{
				if (adm != null) {
					adm.StartUnregister();
				}

				// Any registration callback that arrives after this finds no pending source and is
				// only logged.
				_PendingRegistration = null;
			}
		}
		#endregion

		public static void SetRegistrationFailed(string error)
		{
			lock (typeof(AmazonPushInterface))
			{
				if (_PendingRegistration == null)
				{
					Logger.WriteLine("No pending Amazon Push registration, but we received a registration failure broadcast");
					return;
				}


				_PendingRegistration.TrySetException(new PushRegistrationFailedException(error));
			}
		}

		public static void SetRegistrationResult(string key)
		{
			lock (typeof(AmazonPushInterface))
			{
				if (_PendingRegistration == null)
				{
					Logger.WriteLine("No pending Amazon registration, but we received a registration broadcast");
					return;
				}

				_PendingRegistration.TrySetResult(new LDRegisterPushNotificationKeyRequest{ PushKey = new LDPushKey{ Key = key, Type = "Amazon" } });
			}
		}
	}
}
