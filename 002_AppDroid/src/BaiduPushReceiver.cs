/*
 * Handles Baidu push broadcasts. Message broadcasts carry a JSON payload, which is parsed into an
 * LDMessage and handed to NetworkService. Receive broadcasts report the outcome of bind and unbind
 * calls: a successful bind's user id completes BaiduPushInterface's pending registration, and a
 * failed bind fails it. Every handler first checks the saved pushProvider preference, so nothing
 * happens unless Baidu is the selected provider. The nested data-contract classes mirror the JSON
 * fields of the bind and error responses.
 */
using Android.App;
using Android.Content;
using Gartevia;
using Android.OS;
using System;
using System.Runtime.Serialization;
using System.Text;
using Com.Baidu.Android.Pushservice;
using Core;

namespace App.Droid
{
    /// <summary>
    /// The notification CLICK action is in the filter but has no case in OnReceive. It therefore
    /// reaches the default branch and is only logged.
    /// </summary>
    [BroadcastReceiver]
    [IntentFilter(
        new[] {
            "com.baidu.android.pushservice.action.MESSAGE",
            "com.baidu.android.pushservice.action.RECEIVE",
            "com.baidu.android.pushservice.action.notification.CLICK" }, 
        Priority = 1000)]
    public class BaiduPushReceiver : BroadcastReceiver
    {
        public override void OnReceive(Context context, Intent intent)
        {
            // A result code only has meaning for ordered broadcasts, so it is set only in that
            // case.
            if (IsOrderedBroadcast)
                ResultCode = Result.Ok;

            switch (intent.Action)
            {
                case PushConstants.ActionMessage:
                    OnMessageReceived(context, intent);
                    break;
                case PushConstants.ActionReceive:
                    OnReceiveReceived(context, intent);
                    break;
                default:
                    Logger.WriteLine("Unknown broadcast for BaiduPush {0}", intent);
                    break;
            }
        }

        bool CheckReceiverRegistered(Context context, Intent intent)
        {
            var prefs = AppPreferences.Load();
            // The stored string is compared with the enum name of PushProvider.Baidu. A missing
            // preference reads as null and fails the check.
            if (prefs.Get("pushProvider", (string)null) != PushProvider.Baidu.ToString())
            {
                Logger.WriteLine("BaiduPush receiver not registered {0}.", intent.Action);
                return false;
            }
            return true;
        }

        void OnMessageReceived(Context context, Intent intent)
        {
            if (!CheckReceiverRegistered(context, intent))
                return;

            var message = intent.Extras.GetString("message_string");

            LDMessage obj = null;
            try
            {
                // A missing or empty payload leaves obj null, which is treated below as a blank
                // push. A payload that fails to parse returns before NetworkService is started, so
                // nothing further happens.
                if (!string.IsNullOrEmpty(message))
                    obj = JsonUtils.DeserializeObject<LDMessage>(message);
            }
            catch (Exception e)
            {
                Logger.WriteLine("OnMessageReceived for BaiduPush failed, Exception: {0}", e.Message);
                return;
            }

            // NetworkService is started before either branch below passes the push to it.
            context.StartService(new Intent(context, typeof(NetworkService)));

            // A message with no Id counts as blank and goes to ReceivedBlankPush instead of
            // ReceiveObjectFromPush.
            if (obj == null || obj.Id == null)
                NetworkService.ReceivedBlankPush();
            else
                NetworkService.ReceiveObjectFromPush(context, obj);
        }

        void OnReceiveReceived(Context context, Intent intent)
        {
            if (!CheckReceiverRegistered(context, intent))
                return;

            // http://push.baidu.com/doc/android/api/returnCode
            var method = intent.GetStringExtra(PushConstants.ExtraMethod);
            // The error code defaults to 0 when the extra is absent, and the bind and unbind
            // handlers read 0 as success.
            var error = intent.GetIntExtra(PushConstants.ExtraErrorCode, 0);
            var content = string.Empty;
            // Content arrives as UTF-8 bytes. Without that extra it stays empty, which the
            // handlers treat as no response body.
            if (intent.GetByteArrayExtra(PushConstants.ExtraContent) != null)
                content = Encoding.UTF8.GetString(intent.GetByteArrayExtra(PushConstants.ExtraContent));

            // Methods other than bind and unbind are only written to the console.
            if (method == "method_bind")
                OnMethodBindReceived(method, error, content);
            else if (method == "method_unbind")
                OnMethodUnbindReceived(method, error, content);
            else
                Console.WriteLine(content);
        }

        void OnMethodBindReceived(string method, int error_code, string content)
        {
            // On success the registration completes only if content parsed into a response. An
            // empty body leaves result null and the pending registration is not touched.
            if (error_code == 0)
            {
                ResponseParams_Receive result = null;
                try
                {
                    if (!string.IsNullOrEmpty(content))
                        result = JsonUtils.DeserializeObject<ResponseParams_Receive>(content);
                }
                catch (Exception e)
                {
                    Logger.WriteLine("OnMethodBindReceived (success) for BaiduPush {0} failed, Exception: {1}", content, e.Message);
                    return;
                }
                // The push key is the user_id inside response_params. For example,
                // {"response_params":{"user_id":"u1"}} completes the registration with key u1.
                if (result != null)
                    BaiduPushInterface.SetRegistrationResult(result.ResponseParams.UserId);
            }
            else
            {
                ErrorMsg_Receive result = null;
                try
                {
                    if (!string.IsNullOrEmpty(content))
                        result = JsonUtils.DeserializeObject<ErrorMsg_Receive>(content);
                }
                catch (Exception e)
                {
                    Logger.WriteLine("OnMethodBindReceived (failed) for BaiduPush failed {0}, Exception: {1}", content, e.Message);
                    return;
                }
                // An empty error body still fails the registration, with the message "(null)". A
                // body that fails to parse has already returned above, so the registration stays
                // pending.
                BaiduPushInterface.SetRegistrationFailed(result == null ? "(null)" : result.ErrorMsg);
            }
        }

        void OnMethodUnbindReceived(string method, int error_code, string content)
        {
            // Unbind responses never reach BaiduPushInterface. In both branches the only visible
            // effect is a log line when parsing fails.
            if (error_code == 0)
            {
                BaiduResponse result = null;
                try
                {
                    if (!string.IsNullOrEmpty(content))
                        result = JsonUtils.DeserializeObject<BaiduResponse>(content);
                }
                catch (Exception e)
                {
                    Logger.WriteLine("OnMethodUnbindReceived (success) for BaiduPush failed, Exception: {0}", e.Message);
                }
            }
            else
            {
                ErrorMsg_Receive result = null;
                try
                {
                    if (!string.IsNullOrEmpty(content))
                        result = JsonUtils.DeserializeObject<ErrorMsg_Receive>(content);
                }
                catch (Exception e)
                {
                    Logger.WriteLine("OnMethodUnbindReceived (failed) for BaiduPush failed, Exception: {0}", e.Message);
                }
            }
        }

        // Every Baidu response carries request_id, so the other response classes inherit this
        // field.
        [DataContract]
        class BaiduResponse
        {
            [DataMember(Name = "request_id")]
            public string RequestId;
        }

        // Maps a successful bind body of the form {"request_id":…, "response_params":{"appid":…,
        // "user_id":…, "channel_id":…}}.
        [DataContract]
        class ResponseParams_Receive : BaiduResponse
        {
            [DataContract]
            public class _ResponseParams
            {
                [DataMember(Name = "appid")]
                public string AppId;
                [DataMember(Name = "user_id")]
                public string UserId;
                [DataMember(Name = "channel_id")]
                public string ChannelId;
            }

            [DataMember(Name = "response_params")]
            public _ResponseParams ResponseParams;
        }

        // Maps a failed bind or unbind body, which carries error_msg alongside request_id.
        [DataContract]
        class ErrorMsg_Receive : BaiduResponse
        {
            [DataMember(Name = "error_msg")]
            public string ErrorMsg;
        }
    }
}
