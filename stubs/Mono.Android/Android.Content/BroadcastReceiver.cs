// Stand-in for Android.Content.BroadcastReceiver: what a broadcast is delivered to (by the host,
// see Android.App.AndroidHost.DeliverBroadcast).
using System;
using Android.Runtime;

namespace Android.Content
{
    public abstract class BroadcastReceiver : Java.Lang.Object
    {
        protected BroadcastReceiver() { }

        protected BroadcastReceiver(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public abstract void OnReceive(Context context, Intent intent);

        // An ordered broadcast's result, kept for the host that delivered it.
        public Android.App.Result ResultCode { get; set; }

        public string ResultData { get; set; }

        public Android.OS.Bundle ResultExtras { get; set; }

        public bool IsOrderedBroadcast { get; set; }

        public bool AbortBroadcastRequested { get; private set; }

        public void AbortBroadcast() => AbortBroadcastRequested = true;

        public void InvokeAbortBroadcast() => AbortBroadcast();

        public void SetResult(Android.App.Result code, string data, Android.OS.Bundle extras)
        {
            ResultCode = code;
            ResultData = data;
            ResultExtras = extras;
        }
    }
}
