// Stand-in for Android.OS.Handler: posts actions and messages to a looper's queue (the main
// looper unless another is given); they run when that looper is pumped.
using System;
using Android.Runtime;

namespace Android.OS
{
    public class Handler : Java.Lang.Object
    {
        public interface ICallback : IJavaObject
        {
            bool HandleMessage(Message msg);
        }

        readonly ICallback _Callback;
        readonly Action<Message> _HandleMessage;

        /// <summary>
        /// On a thread with no looper this falls back to the main looper, where Android throws
        /// because Looper.prepare was never called on that thread.
        /// </summary>
        public Handler() : this(Looper.MyLooper() ?? Looper.MainLooper) { }

        public Handler(Looper looper) { Looper = looper ?? Looper.MainLooper; }

        public Handler(ICallback callback) : this() { _Callback = callback; }

        public Handler(Looper looper, ICallback callback) : this(looper) { _Callback = callback; }

        public Handler(Action<Message> handler) : this() { _HandleMessage = handler; }

        public Handler(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { Looper = Looper.MainLooper; }

        public Looper Looper { get; }

        public bool Post(Action action) => PostDelayed(action, 0);

        public bool Post(Java.Lang.IRunnable runnable) => PostDelayed(runnable, 0);

        public bool PostDelayed(Action action, long delayMillis)
        {
            Looper.Enqueue(action, delayMillis, this, action);
            return true;
        }

        public bool PostDelayed(Java.Lang.IRunnable runnable, long delayMillis)
        {
            if (runnable == null)
                return false;
            Looper.Enqueue(runnable.Run, delayMillis, this, runnable);
            return true;
        }

        /// <summary>
        /// The action goes to the back of the queue like any Post, unlike Android, which runs it
        /// ahead of everything already queued.
        /// </summary>
        public bool PostAtFrontOfQueue(Action action) => Post(action);

        public void RemoveCallbacks(Action action) => Looper.Remove(this, (a, token) => Equals(token, action));

        public void RemoveCallbacks(Java.Lang.IRunnable runnable) => Looper.Remove(this, (a, token) => ReferenceEquals(token, runnable));

        public void RemoveCallbacksAndMessages(Java.Lang.Object token) =>
            Looper.Remove(this, (a, t) => token == null || (t is Message m && ReferenceEquals(m.Obj, token)));

        public void RemoveMessages(int what) => Looper.Remove(this, (a, t) => t is Message m && m.What == what);

        public bool HasMessages(int what) => Looper.Has(this, (a, t) => t is Message m && m.What == what);

        public Message ObtainMessage() => new Message { Target = this };

        public Message ObtainMessage(int what) => new Message { Target = this, What = what };

        public Message ObtainMessage(int what, Java.Lang.Object obj) => new Message { Target = this, What = what, Obj = obj };

        public Message ObtainMessage(int what, int arg1, int arg2) => new Message { Target = this, What = what, Arg1 = arg1, Arg2 = arg2 };

        public bool SendMessage(Message msg) => SendMessageDelayed(msg, 0);

        public bool SendMessageDelayed(Message msg, long delayMillis)
        {
            if (msg == null)
                return false;
            msg.Target = this;
            Looper.Enqueue(() => DispatchMessage(msg), delayMillis, this, msg);
            return true;
        }

        public bool SendEmptyMessage(int what) => SendMessage(ObtainMessage(what));

        public bool SendEmptyMessageDelayed(int what, long delayMillis) => SendMessageDelayed(ObtainMessage(what), delayMillis);

        public virtual void DispatchMessage(Message msg)
        {
            if (msg.Callback != null)
            {
                msg.Callback.Run();
                return;
            }
            if (_Callback != null && _Callback.HandleMessage(msg))
                return;
            if (_HandleMessage != null)
                _HandleMessage(msg);
            else
                HandleMessage(msg);
        }

        public virtual void HandleMessage(Message msg) { }
    }
}
