// Stand-in for Google Play services' Android.Gms.Gcm.GoogleCloudMessaging, the push
// messaging service. With no Google Play services here, registering fails as the service
// does when it cannot be reached.
using System;
using Android.Content;

namespace Android.Gms.Gcm
{
    public class GoogleCloudMessaging : Java.Lang.Object
    {
        public const string MessageTypeDeleted = "deleted_messages";
        public const string MessageTypeMessage = "gcm";
        public const string MessageTypeSendError = "send_error";

        static GoogleCloudMessaging _Instance;

        GoogleCloudMessaging()
        {
        }

        public static GoogleCloudMessaging GetInstance(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            lock (typeof(GoogleCloudMessaging))
            {
                if (_Instance == null)
                    _Instance = new GoogleCloudMessaging();
                return _Instance;
            }
        }

        public string Register(params string[] senderIds)
        {
            if (senderIds == null || senderIds.Length == 0)
                throw new ArgumentException("No senderIds");
            throw new Java.IO.IOException("SERVICE_NOT_AVAILABLE");
        }

        public void Unregister()
        {
        }

        // The kind of a received message: the intent's "message_type" extra, a plain message when absent.
        public string GetMessageType(Intent intent)
        {
            return intent.GetStringExtra("message_type") ?? MessageTypeMessage;
        }
    }
}
