using System;
using Android.App;
using Android.Content;
using Android.Net;
using Android.Util;
using Core;
using Core.Model;

namespace App.Droid
{
    [BroadcastReceiver (Permission="com.google.android.c2dm.permission.SEND", Exported = true)]
    [IntentFilter(new[]{"com.google.android.c2dm.intent.RECEIVE","com.google.android.c2dm.intent.REGISTRATION"}, Categories=new[]{"zaldaria.omlet"})]
    public class PushBroadcastReceiver : BroadcastReceiver
    {
        public PushBroadcastReceiver()
        {
        }

		public override void OnReceive(Context context, Intent intent)
		{
			if(IsOrderedBroadcast) {
				ResultCode = Android.App.Result.Ok;
			}
			if (AppPreferences.Load().Get<string>("pushProvider", null) != PushProvider.Google.ToString())
			{
				Logger.WriteLine("GCM Receiver not registered.");
				return;
			}
			var app = AppSupport.StartupApplicationTask;
			if(intent.Action == "com.google.android.c2dm.intent.REGISTRATION") {
				OnRegistration(context, intent);
			} else if(intent.Action == "com.google.android.c2dm.intent.RECEIVE") {
				OnMessage(context, intent);
			} else {
				Logger.WriteLine("Unknown broadcast recieved by GCM receiver {0}", intent);
			}
		}

		private void OnMessage(Context context, Intent intent)
		{
			var gcm = GooglePushInterface.Instance;
			var messageType = gcm.GetMessageType(intent);
			
			if(Android.Gms.Gcm.GoogleCloudMessaging.MessageTypeSendError == messageType) {
				Logger.WriteLine("GCM message rejected: " + intent.Extras);
				return;
			}
			if(Android.Gms.Gcm.GoogleCloudMessaging.MessageTypeDeleted == messageType) {
				Logger.WriteLine("GCM messages collapsed: " + intent.Extras);
				return;
			}
			
			//
			// Attempt to parse the intent extra data into a message, if we fail,
			// then assume that we have either an empty message (ie. the service couldn't
			// connect and someone is actually sending some data)
			//
			var data = intent.Extras.GetString("o");
			Gartevia.LDMessage msg = null;
			try {
				if(null != data) {
					msg = JsonUtils.DeserializeObject<Gartevia.LDMessage>(data);
				}
			} catch(Exception) {
				return;
			}
			
			if(null == msg) {
				var svcIntent = new Intent(context, typeof(NetworkService));
				context.StartService(svcIntent);
				NetworkService.ReceivedBlankPush();
				return;
			}

			if(null == msg.Feed) {
				Logger.WriteLine("No feed in GCM message, ignoring.");
				return;
			}

			NetworkService.ReceiveObjectFromPush(context, msg);
		}
		
		private void OnRegistration(Context context, Intent intent)
		{	
			string id = intent.GetStringExtra("registration_id");
			string error = intent.GetStringExtra("error");

			if(error != null) {
				GooglePushInterface.SetRegistrationFailed(error);
				return;
			}
			
			if(id != null) {
				GooglePushInterface.SetRegistrationResult(id);
			} else {
				Logger.WriteLine("Unkown GCM registration event {0}", intent);
			}
		}
    }
}
