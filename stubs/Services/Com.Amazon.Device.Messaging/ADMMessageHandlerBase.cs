// Stand-in for Amazon Device Messaging's ADMMessageHandlerBase: the service an app derives to
// hear its messages and registration results, which ADM delivers as intents. (On this
// machine ADM delivers none; see ADM.cs.)
using Android.App;
using Android.Content;

namespace Com.Amazon.Device.Messaging
{
    public abstract class ADMMessageHandlerBase : IntentService
    {
        internal const string ActionReceive = "com.amazon.device.messaging.intent.RECEIVE";
        internal const string ActionRegistration = "com.amazon.device.messaging.intent.REGISTRATION";
        internal const string ExtraRegistrationId = "registration_id";
        internal const string ExtraError = "error";
        internal const string ExtraUnregistered = "unregistered";

        protected ADMMessageHandlerBase(string className)
            : base(className)
        {
        }

        protected abstract void OnMessage(Intent intent);

        protected abstract void OnRegistered(string registrationId);

        protected abstract void OnRegistrationError(string errorId);

        protected abstract void OnUnregistered(string registrationId);

        protected override void OnHandleIntent(Intent intent)
        {
            if (intent == null)
                return;
            if (intent.Action == ActionReceive)
            {
                OnMessage(intent);
            }
            else if (intent.Action == ActionRegistration)
            {
                if (intent.GetStringExtra(ExtraError) != null)
                    OnRegistrationError(intent.GetStringExtra(ExtraError));
                else if (intent.GetStringExtra(ExtraUnregistered) != null)
                    OnUnregistered(intent.GetStringExtra(ExtraUnregistered));
                else if (intent.GetStringExtra(ExtraRegistrationId) != null)
                    OnRegistered(intent.GetStringExtra(ExtraRegistrationId));
            }
        }
    }
}
