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

        public int ResultCode { get; set; }

        public string ResultData { get; set; }

        public bool IsOrderedBroadcast => false;

        public void AbortBroadcast() { }

        public void SetResult(int code, string data, Android.OS.Bundle extras)
        {
            ResultCode = code;
            ResultData = data;
        }
    }
}
