// Stand-in for the Baidu push SDK (Com.Baidu.Android.Pushservice): PushManager and the
// PushConstants the app reads its broadcasts with. This machine reaches no Baidu push
// service: starting work binds nothing, so no bind broadcast ever comes.
using System;
using Android.Content;

namespace Com.Baidu.Android.Pushservice
{
    public static class PushManager
    {
        public static void StartWork(Context context, int loginType, string loginValue)
        {
            if (context == null)
                throw new ArgumentNullException("context");
        }

        public static void StopWork(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
        }
    }

    public static class PushConstants
    {
        public const int LoginTypeApiKey = 0;

        // The broadcasts the push service sends: a pushed message, and the result of a call
        // (bind, unbind) named by ExtraMethod.
        public const string ActionMessage = "com.baidu.android.pushservice.action.MESSAGE";
        public const string ActionReceive = "com.baidu.android.pushservice.action.RECEIVE";

        public const string ExtraMethod = "method";
        public const string ExtraErrorCode = "error_msg";
        public const string ExtraContent = "content";
    }
}
