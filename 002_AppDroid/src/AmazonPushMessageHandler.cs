/*
 * Handles Amazon Device Messaging callbacks as a non-exported Android service. Registration ids
 * and errors go to AmazonPushInterface's static setters, which complete its pending Register task.
 * Incoming messages are processed only when the saved "pushProvider" preference names Amazon. They
 * are then handed to NetworkService.
 */
using System;
using Core;
using Gartevia;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Com.Amazon.Device.Messaging;
using Zaldaria.Elvora;

namespace App.Droid
{
	[Service(Exported=false, Name="zaldaria.omlet.ADMMessageHandler")]
	public class AmazonPushMessageHandler : WrappedADMHandler
	{
		public AmazonPushMessageHandler()
		{ }

		protected override void OnMessage(Intent intent)
		{
			var context = Application.Context;

			// if we're not the chosen push provider, log an error and exit
			if (AppPreferences.Load().Get<string>("pushProvider", null) != PushProvider.Amazon.ToString()) {
				Logger.WriteLine("Amazon receiver not registered.");
				return;
			}

			// The "msg" extra carries JSON for an LDMessage; a missing or empty value leaves push
			// null and is handled as a ping below.
			var unencryptedData = intent.Extras.GetString("msg");

			LDMessage push = null;
			try
			{
				if (!string.IsNullOrEmpty(unencryptedData))
				{
					push = JsonUtils.DeserializeObject<LDMessage>(unencryptedData);
				}
			}
			catch (Exception ex)
			{
				Logger.WriteLine("OnMessageReceived for BaiduPush failed, Exception: {0}", ex.Message);
				// A message that fails to parse is logged and dropped without waking
				// NetworkService.
				return;
			}

			if (push == null)
			{
				// just ping, we'll just update notifications :-)
				var startIntent = new Intent(context, typeof(NetworkService));
				context.StartService(startIntent);
				NetworkService.ReceivedBlankPush();
				return;
			}

			// Only a successfully parsed message reaches this point.
			NetworkService.ReceiveObjectFromPush(context, push);
		}

		protected override void OnRegistered(string newRegistrationId)
		{
			AmazonPushInterface.SetRegistrationResult(newRegistrationId);
		}

		protected override void OnRegistrationError(string errorId)
		{
			AmazonPushInterface.SetRegistrationFailed(errorId);
		}

		/// <summary>
		/// Unregistration needs no further work here because AmazonPushInterface.Unregister has
		/// already cleared the pending registration.
		/// </summary>
		protected override void OnUnregistered(string p0)
		{
			Logger.WriteLine("Amazon receiver unregistered");
		}
	}
}
