/*
 * Registers the app with Baidu's push service and returns the resulting push key to callers
 * through a task. Register turns on the Baidu components and starts the push manager on a
 * background task, then returns a task backed by a shared static TaskCompletionSource. The key
 * itself arrives later, when BaiduPushReceiver calls SetRegistrationResult or
 * SetRegistrationFailed. Every static and instance member locks on the type object, so the pending
 * source and the started flag are only touched under one lock. Unregister stops the service, drops
 * the pending source and turns the components off again.
 */
using System;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;

using Com.Baidu.Android.Pushservice;

using Core;

using Gartevia;

namespace App.Droid
{
    public class BaiduPushInterface : IPushInterface
    {
        /// <summary>
        /// Set true once StartWork returns and false after StopWork. It is only written while
        /// holding the type lock.
        /// </summary>
        private static bool Initialized = false;
        private const string BaiduPushKey = "YOUR_BAIDU_PUSH_API_KEY";

        /// <summary>
        /// Only one registration can be outstanding at a time. It is null before the first Register
        /// and after Unregister, and while it is null any incoming result or failure is logged and
        /// dropped.
        /// </summary>
        private static TaskCompletionSource<LDRegisterPushNotificationKeyRequest> _PendingRegistration;

        /// <summary>
        /// These are the class names of the Baidu SDK's services and receivers. EnableComponents
        /// and DisableComponents switch them on and off in the package manager.
        /// </summary>
        private static readonly string[] SERVICES = new string[] {
            "com.baidu.android.pushservice.PushService",
            "com.baidu.android.pushservice.PushServiceReceiver",
            "com.baidu.android.pushservice.RegistrationReceiver",
            "com.baidu.android.pushservice.CommandService",
        };


        public BaiduPushInterface()
        {
        }

        public static void StartBaiduPush()
        {
            lock (typeof(BaiduPushInterface))
            {
                // StartWork only begins binding. Its outcome arrives later as a method_bind
                // broadcast, which BaiduPushReceiver passes to SetRegistrationResult or
                // SetRegistrationFailed.
                PushManager.StartWork(Application.Context, PushConstants.LoginTypeApiKey, BaiduPushKey);
                Initialized = true;
            }
        }

        public static void StopBaiduPush()
        {
            lock (typeof(BaiduPushInterface))
            {
                PushManager.StopWork(Application.Context);
                Initialized = false;
            }
        }

        public Task<LDRegisterPushNotificationKeyRequest> Register()
        {
            lock (typeof(BaiduPushInterface))
            {
                // Cancelling the previous source makes an earlier caller's task end as cancelled
                // instead of waiting for a key that now belongs to the new request.
                if (_PendingRegistration != null)
                    _PendingRegistration.TrySetCanceled();

                _PendingRegistration = new TaskCompletionSource<LDRegisterPushNotificationKeyRequest>();

                // The task below completes when StartWork returns, not when the key arrives. A
                // successful start leaves the pending source waiting for the broadcast.
                var t = OSMTask.Factory.StartNew(
                    delegate
                    {
                        try
                        {
                            EnableComponents();
                            StartBaiduPush();
                        }
                        catch (Exception)
                        {
                            // EnableComponents swallows its own errors, so this rollback runs when
                            // StartBaiduPush throws. The components are turned back off and the
                            // exception is rethrown so the continuation below sees a faulted task.
                            DisableComponents();
                            throw;
                        }
                    });
                // Only a faulted or cancelled start is copied onto the pending source. The lambda
                // reads the field when it runs, so the error lands on whichever source is current
                // at that moment.
                t.ContinueWith(x => _PendingRegistration.TrySetErrorsFromTask(x), TaskContinuationOptions.NotOnRanToCompletion);
                // A failed source rethrows its AggregateException, so callers get a faulted task.
                // A cancelled source has no Exception, so reading x.Result throws and the returned
                // task faults as well.
                return _PendingRegistration.Task.ContinueWith(x => { if (x.Exception != null) throw x.Exception; return x.Result; });
            }
        }

        public static void SetRegistrationFailed(string error)
        {
            lock (typeof(BaiduPushInterface))
            {
                if (_PendingRegistration == null)
                {
                    Logger.WriteLine("No pending Baidu Push registration, but we received a registration failure broadcast");
                    return;
                }

                // TrySetException does nothing if the source has already finished, so a late
                // failure cannot replace a key that was already delivered.
                _PendingRegistration.TrySetException(new PushRegistrationFailedException(error));
            }
        }

        public static void SetRegistrationResult(string key)
        {
            lock (typeof(BaiduPushInterface))
            {
                if (_PendingRegistration == null)
                {
                    Logger.WriteLine("No pending BaiduPush registration, but we received a registration broadcast");
                    return;
                }

                // The key is the Baidu user id passed in by the receiver, and it is tagged with
                // the type "Baidu".
                _PendingRegistration.TrySetResult(new LDRegisterPushNotificationKeyRequest()
                {
                    PushKey = new LDPushKey()
                    {
                        Key = key,
                        Type = "Baidu",
                    }
                });
            }
        }

        private static void EnableComponents()
        {
            try
            {
                var pm = Android.App.Application.Context.PackageManager;
                foreach (var serviceName in SERVICES)
                {
                    var serviceComponent = new ComponentName(Android.App.Application.Context, serviceName);
                    // Components that are already enabled are skipped, so only the disabled ones
                    // get a package-manager write.
                    if (pm.GetComponentEnabledSetting(serviceComponent) == ComponentEnabledState.Enabled)
                        continue;
                    // DontKillApp changes the component state without stopping the running
                    // process.
                    pm.SetComponentEnabledSetting(serviceComponent, ComponentEnabledState.Enabled, ComponentEnableOption.DontKillApp);
                }
            }
            catch (Exception e)
            {
                // Failures are only logged. Register still goes on to StartWork even if some
                // components could not be enabled.
                Logger.WriteLine("BaiduPush EnableComponents failed, {0}.", e.Message);
            }
        }

        private static void DisableComponents()
        {
            try
            {
                var pm = Android.App.Application.Context.PackageManager;
                foreach (var serviceName in SERVICES)
                {
                    var serviceComponent = new ComponentName(Android.App.Application.Context, serviceName);
                    // Unlike EnableComponents, this sets Disabled on every component without first
                    // checking its current state.
                    pm.SetComponentEnabledSetting(serviceComponent, ComponentEnabledState.Disabled, ComponentEnableOption.DontKillApp);
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine("BaiduPush DisableComponents failed, {0}.", e.Message);
            }
        }

        public void Unregister()
        {
            // The finally block turns the components off even if StopWork throws. Clearing the
            // source means later bind broadcasts are logged and ignored.
            try
            {
                lock (typeof(BaiduPushInterface))
                {
                    StopBaiduPush();
                    _PendingRegistration = null;
                }
            }
            finally
            {
                DisableComponents();
            }
        }
    }
}
