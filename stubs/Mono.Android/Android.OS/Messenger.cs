// Stand-in for Android.OS.Messenger: a reference to a Handler that others can send messages to.
using System;
using Android.Runtime;

namespace Android.OS
{
    public sealed class Messenger : Java.Lang.Object, IParcelable
    {
        readonly Handler _Target;

        public Messenger(Handler target) { _Target = target; }

        /// <summary>
        /// Any binder that did not come from Binder below leaves no target, so Send drops every
        /// message.
        /// </summary>
        public Messenger(IBinder target) { _Target = (target as MessengerBinder)?.Target; }

        public Messenger(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public void Send(Message message) => _Target?.SendMessage(message);

        public IBinder Binder => new MessengerBinder(_Target);

        sealed class MessengerBinder : Binder
        {
            public MessengerBinder(Handler target) { Target = target; }
            public Handler Target { get; }
        }
    }
}
