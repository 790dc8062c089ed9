// Stand-in for Android.OS.IBinder and Binder: what a bound service hands its clients. In one
// process a binder is only the object itself; the caller's identity (CallingUid) is another app's
// only while its transaction runs (RestoreCallingIdentity), else this app's.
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

        // The identity of the process whose transaction this thread runs: the uid in the high 32
        // bits, as Android packs it. Outside one (0), it is this app's own.
        [ThreadStatic]
        static long _CallingIdentity;

        public static int CallingUid => _CallingIdentity == 0 ? Process.MyUid() : (int)(_CallingIdentity >> 32);

        // Ends the caller's identity on this thread (its own calls are the app's), answering it.
        public static long ClearCallingIdentity()
        {
            var token = _CallingIdentity;
            _CallingIdentity = 0;
            return token;
        }

        // Puts back an identity: ClearCallingIdentity's answer, or another app's ((long)uid << 32)
        // as its transaction comes in.
        public static void RestoreCallingIdentity(long token) => _CallingIdentity = token;

        public static int CallingPid => System.Environment.ProcessId;
    }
}
