// Stand-in for Android.OS.Message: what a Handler queues and handles.
using System;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Message : Java.Lang.Object
    {
        public Message() { }

        public int What { get; set; }
        public int Arg1 { get; set; }
        public int Arg2 { get; set; }
        public Java.Lang.Object Obj { get; set; }
        public Bundle Data { get; set; } = new Bundle();
        public Handler Target { get; set; }
        public Java.Lang.IRunnable Callback { get; set; }

        public static Message Obtain() => new Message();

        public static Message Obtain(Handler h) => new Message { Target = h };

        public static Message Obtain(Handler h, int what) => new Message { Target = h, What = what };

        public static Message Obtain(Message orig) => orig == null ? new Message() : new Message
        {
            What = orig.What, Arg1 = orig.Arg1, Arg2 = orig.Arg2, Obj = orig.Obj, Data = new Bundle(orig.Data), Target = orig.Target, Callback = orig.Callback,
        };

        /// <summary>
        /// With no Target this does nothing, where Android throws a NullPointerException.
        /// </summary>
        public void SendToTarget() => Target?.SendMessage(this);
    }
}
