/*
 * Registers with Google Cloud Messaging and reports the token through the same pending-task
 * pattern as the Baidu interface. Register cancels any earlier pending source, runs
 * DoGcmRegistration on the thread pool and returns a task that finishes when SetRegistrationResult
 * or SetRegistrationFailed completes the shared source. DoGcmRegistration fails at once if Play
 * services are unavailable. Otherwise it repeats the blocking GCM register call with backoff until
 * the call returns. The type lock guards the static source across Register, the setters and
 * Unregister.
 */
using Android.Gms.Gcm;
using Android.Util;
using System;
using System.Threading.Tasks;

using Core;
using Core.Util;

using Android.Gms.Common;

using Gartevia;

namespace App.Droid
{
    public class GooglePushInterface : IPushInterface
    {
        private const string SenderId = "YOUR_GCM_SENDER_ID";

        /// <summary>
        /// The instance is looked up again from the application context every time this property is
        /// read.
        /// </summary>
        public static GoogleCloudMessaging Instance => GoogleCloudMessaging.GetInstance(Android.App.Application.Context);

        private static TaskCompletionSource<LDRegisterPushNotificationKeyRequest> _PendingRegistration;

        public GooglePushInterface()
        {
        }

        public Task<LDRegisterPushNotificationKeyRequest> Register()
        {
            lock (typeof(GooglePushInterface))
            {
                if (_PendingRegistration != null)
                    _PendingRegistration.TrySetCanceled();

                _PendingRegistration = new TaskCompletionSource<LDRegisterPushNotificationKeyRequest>();

                var t = Task.Run(DoGcmRegistration);
                // Only a faulted or cancelled registration task is copied onto the source. The
                // retry loop catches every exception from the register call, so the Play-services
                // check is the failure that reaches callers this way.
                ExceptionSupport.IgnoreExceptions(t.ContinueWith(x => _PendingRegistration.TrySetErrorsFromTask(x), TaskContinuationOptions.NotOnRanToCompletion), true);

                return _PendingRegistration.Task.ContinueWith(x => { if (x.Exception != null) throw x.Exception; return x.Result; });
            }
        }

        async static Task DoGcmRegistration()
        {
            var gplay = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(Android.App.Application.Context);
            // Throwing here, rather than returning, makes the Register caller's task fault with
            // PushRegistrationFailedException.
            if (gplay != ConnectionResult.Success)
            {
                Logger.WriteLine("Skipping push, no gcm... {0}", gplay);
                throw new PushRegistrationFailedException("Play services unavailable");
            }

            // retry.
            var backoff = new ExponentialBackoff(TimeSpan.FromSeconds(5), TimeSpan.FromMinutes(5));
            // There is no limit on attempts. Each failed attempt waits on the backoff, built from
            // 5 seconds and 5 minutes, before trying again.
            while (true)
            {
                try
                {
                    var result = Instance.Register(SenderId);
                    // A null token ends the loop without completing the source, so the caller's
                    // task stays pending.
                    if (result != null)
                        SetRegistrationResult(result);
                    break;
                }
                catch (Java.IO.IOException e)
                {
                    // Both branches only log, so every IOException, including
                    // SERVICE_NOT_AVAILABLE, is retried.
                    if (e.Message == "SERVICE_NOT_AVAILABLE")
                    {
                        Logger.WriteLine("GCM not available: {0}", e.Message);
                    }
                    else
                    {
                        Logger.WriteLine("Unhandled GCM exception {0}", e.Message);
                    }
                }
                catch (Exception e)
                {
                    // Try again, this seems to be a very flakey call that can throw exceptions
                    Logger.WriteLine("WTF error during GCM registration: {0}", e.StackTrace);
                }

                // Reached only after a caught exception, because a successful call breaks out of
                // the loop.
                await backoff.DelayAsync();
            }
        }

        public static void SetRegistrationFailed(string error)
        {
            lock (typeof(GooglePushInterface))
            {
                if (_PendingRegistration == null)
                {
                    Logger.WriteLine("No pending GCM registration, but we received a registration failure broadcast");
                    return;
                }

                // TrySetException does nothing if the source already holds a token, so a late
                // failure cannot replace it.
                _PendingRegistration.TrySetException(new PushRegistrationFailedException(error));
            }
        }

        public static void SetRegistrationResult(string key)
        {
            lock (typeof(GooglePushInterface))
            {
                if (_PendingRegistration == null)
                {
                    Logger.WriteLine("No pending GCM registration, but we received a registration broadcast");
                    return;
                }

                _PendingRegistration.TrySetResult(new LDRegisterPushNotificationKeyRequest()
                {
                    PushKey = new LDPushKey()
                    {
                        Key = key,
                        Type = "GCM",
                    }
                });
            }
        }

        public void Unregister()
        {
            lock (typeof(GooglePushInterface))
            {
                // The GCM unregister call runs while the lock is held, so Register and the setters
                // wait until it returns.
                Instance.Unregister();
                _PendingRegistration = null;
            }
        }
    }
}
