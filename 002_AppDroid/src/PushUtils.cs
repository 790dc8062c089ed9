/*
 * Manages push notification registration and chooses between Google and Baidu delivery, storing
 * the choice under the "pushProvider" preference. RegisterForPush caches a single registration
 * task. When that task completes, UpdatePushRegistration awaits it and sends the resulting request
 * through the messaging pipeline, unless the request matches the last one sent. UnregisterForPush
 * clears the cached task and the stored choice. Every write to the cached task happens under a
 * lock on the PushUtils type.
 */
using System;
using System.Linq;
using System.Threading.Tasks;
using Android.Gms.Gcm;
using Android.Preferences;
using Core;
using Core.Messaging;
using Gartevia;
using Android.Content;

using Android.Gms.Common;

using Android.OS;

namespace App.Droid
{
public class PushRegistrationFailedException : Exception
{
	public PushRegistrationFailedException(string error) : base(error)
	{
	}
}

public static class PushUtils
{
	private static Task<LDRegisterPushNotificationKeyRequest> _RegistrationTask;
	private static string _LastRegistration;

	/// <summary>
	/// Builds a new interface object from the stored name on every read. A missing or unparsable
	/// name gives null.
	/// </summary>
	public static IPushInterface CurrentPushInterface
	{
		get
		{
			PushProvider provider;
			if (!System.Enum.TryParse(AppPreferences.Load().Get<string>("pushProvider", null), out provider))
			{
				return null;
			}
			switch (provider)
			{
			case PushProvider.Google:
				return new GooglePushInterface();
			case PushProvider.Baidu:
				return new BaiduPushInterface();
			default:
				return null;
			}
		}
	}

	public static bool IsGcmAvailable(Context context)
	{
		int googlePlayChecker = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(context);
		// A failure the user can resolve also counts as available here. A non-null error intent
		// signals that case.
		return googlePlayChecker == ConnectionResult.Success || GooglePlayServicesUtil.GetErrorPendingIntent(googlePlayChecker, context, 1337) != null;
    }

    public static bool IsBaiduAvailable(Context context)
	{
        if (!PlatformUtils.IsChina)
        {
            // Outside China, x86 devices are reported as unable to use Baidu. In every other case
            // Baidu is treated as available.
            if (Java.Lang.JavaSystem.GetProperty("os.arch").Contains("x86"))
            {
                return false;
            }
        }
		return true;
    }

	public static PushProvider DefaultProvider(Context context)
	{
		if (PlatformUtils.IsChina)
		{
			return PushProvider.Baidu;
		}
		else if (IsGcmAvailable(context))
		{
			return PushProvider.Google;
		}
		// Baidu is the fallback when Google Play services is neither ready nor repairable.
		return PushProvider.Baidu;
	}

	public static void UnregisterForPush()
	{
		lock (typeof(PushUtils))
		{
			DisplayedPushError = false;
			// Dropping the cached task lets the next RegisterForPush start a fresh registration.
			_RegistrationTask = null;

			var pushInterface = CurrentPushInterface;
			if (pushInterface != null)
			{
				pushInterface.Unregister();
			}
			AppPreferences.Load().Edit().Set<string>("pushProvider", null).Save();
		}
	}

	public static bool DisplayedPushError { get; set; }

	public static Task<LDRegisterPushNotificationKeyRequest> RegisterForPush()
    {
        // This check runs without the lock. It is repeated under the lock so that two racing
        // callers cannot both start a registration.
        if (_RegistrationTask != null)
        {
            Logger.WriteLine("Already registering/ed.");
            return _RegistrationTask;
        }

        lock (typeof(PushUtils))
        {
            if (_RegistrationTask != null)
            {
                return _RegistrationTask;
            }
            else
            {
				Logger.WriteLine("Locked PushBroadcastReceiver");

				var pushInterfaceInstance = CurrentPushInterface;
				if (pushInterfaceInstance == null)
				{
					// With no valid stored provider, the default is saved first so that the
					// property read below can build an interface from it.
					AppPreferences.Load().Edit().Set<string>("pushProvider", PushUtils.DefaultProvider(Android.App.Application.Context).ToString()).Save();
				}

				_RegistrationTask = CurrentPushInterface.Register();
                _RegistrationTask.ContinueWith(t =>
                {
                    if (!t.IsFaulted && !t.IsCanceled)
                    {
                        AppPreferences.Load().Edit().Set<bool>("fullyRegisteredForPush", true).Save();
                        Core.Messaging.GarteviaMessageProcessor.OkForExternalChannel = true;
                    }
                    // Runs after failure as well as success, and UpdatePushRegistration awaits
                    // this same task again. A failed task is dropped afterwards so a later call retries.
                    var update = PushUtils.UpdatePushRegistration();
                    if (t.IsFaulted || t.IsCanceled)
                    {
                        update.ContinueWith(_ =>
                        {
                            lock (typeof(PushUtils))
                            {
                                // Clears the task only if it is still this one, so a newer
                                // registration started in the meantime is kept.
                                if (_RegistrationTask == t)
                                {
                                    _RegistrationTask = null;
                                }
                            }
                        });
                    }
                });
                return _RegistrationTask;
            }
        }
    }

	public async static Task UpdatePushRegistration()
    {
		// The message client must be ready before a request can be queued.
		await Pipeline.SharedInstance.Client.MsgClient;

		try
		{
			// Awaits the cached task. When this is called from the continuation in
			// RegisterForPush, it completes at once with the same request or rethrows that task's
			// failure into the catch below.
			LDRegisterPushNotificationKeyRequest request = await PushUtils.RegisterForPush();
			var newRegistration = JsonUtils.SerializeObject(request);

			// Requests are compared by their JSON form, so an identical request is not sent twice.
			if (PushUtils._LastRegistration != null && newRegistration == PushUtils._LastRegistration)
			{
				return;
			}
			PushUtils._LastRegistration = newRegistration;

			// Registers this method so that AppSupport can call it again later.
			AppSupport.UpdatePushRegistrationHandler = PushUtils.UpdatePushRegistration;

			Logger.WriteLine("Queuing push registration request...");

			await Pipeline.SharedInstance.Client.MessageSender.SendControlMessage(request);
		}
        catch (System.Exception ex)
        {
			Logger.WriteLine("error registering for push {0}", ex);
        }
    }

	public static void TryUnregisterForPush()
	{
		try
		{
			PushUtils.UnregisterForPush();
		}
		catch (System.Exception ex)
		{
			Logger.WriteLine("Error unregistering existing push service {0}", ex);
		}
	}
}
}
