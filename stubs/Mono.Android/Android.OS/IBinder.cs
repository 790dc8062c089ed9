// Stand-in for Android.OS.IBinder and Binder: what a bound service hands its clients. In one
// process a binder is only the object itself.
using System;
using Android.Runtime;

namespace Android.OS
{
    public interface IBinder : IJavaObject
    {
        bool IsBinderAlive { get; }
        IInterface QueryLocalInterface(string descriptor);
    }

    public interface IInterface : IJavaObject
    {
        IBinder AsBinder();
    }

    public class Binder : Java.Lang.Object, IBinder
    {
        IInterface _Owner;
        string _Descriptor;

        public Binder() { }

        public Binder(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }

        public virtual bool IsBinderAlive => true;

        public void AttachInterface(IInterface owner, string descriptor)
        {
            _Owner = owner;
            _Descriptor = descriptor;
        }

        public virtual IInterface QueryLocalInterface(string descriptor) => descriptor == _Descriptor ? _Owner : null;

        // A transaction from another process; none come here.
        protected virtual bool OnTransact(int code, Parcel data, Parcel reply, int flags) => false;

        // Outside a transaction from another process (none come here), Android answers the
        // caller's own uid: this app's.
        public static int CallingUid => Process.MyUid();

        public static int CallingPid => System.Environment.ProcessId;
    }
}
