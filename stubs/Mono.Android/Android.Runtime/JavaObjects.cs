// Part of the stand-in for Xamarin.Android's runtime: the table of managed peers by JNI handle.
// Handles here are numbers handed out by JNIEnv; a handle with no peer yet gets one of the asked
// type (or of its "Invoker" class for an interface or abstract class), built through the
// (IntPtr, JniHandleOwnership) constructor as Xamarin.Android does.
using System;
using System.Collections.Generic;
using System.Reflection;

namespace Android.Runtime
{
    static class JavaObjects
    {
        static readonly object Gate = new object();
        static readonly Dictionary<IntPtr, WeakReference<IJavaObject>> Peers = new Dictionary<IntPtr, WeakReference<IJavaObject>>();
        static long _LastHandle = 0x1000;

        public static IntPtr NewHandle() => new IntPtr(System.Threading.Interlocked.Increment(ref _LastHandle));

        public static void Register(IJavaObject peer)
        {
            if (peer == null || peer.Handle == IntPtr.Zero)
                return;
            lock (Gate)
                Peers[peer.Handle] = new WeakReference<IJavaObject>(peer);
        }

        public static IJavaObject Peek(IntPtr handle)
        {
            if (handle == IntPtr.Zero)
                return null;
            lock (Gate)
                return Peers.TryGetValue(handle, out var r) && r.TryGetTarget(out var peer) ? peer : null;
        }

        public static T Get<T>(IntPtr handle) where T : class
        {
            return Get(handle, typeof(T)) as T;
        }

        public static object Get(IntPtr handle, Type type)
        {
            if (handle == IntPtr.Zero)
                return null;
            var known = Peek(handle);
            if (known != null && (type == null || type.IsInstanceOfType(known)))
                return known;
            if (JniRefs.Resolve(handle) is string s)
                return type == null || type.IsAssignableFrom(typeof(Java.Lang.String)) ? new Java.Lang.String(s) : null;
            var peerType = PeerType(type ?? typeof(Java.Lang.Object));
            var ctor = peerType?.GetConstructor(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance, null,
                new[] { typeof(IntPtr), typeof(JniHandleOwnership) }, null);
            if (ctor == null)
                return known;
            var peer = (IJavaObject)ctor.Invoke(new object[] { handle, JniHandleOwnership.DoNotTransfer });
            Register(peer);
            return peer;
        }

        static Type PeerType(Type type)
        {
            if (!type.IsInterface && !type.IsAbstract)
                return type;
            var name = type.FullName + "Invoker";
            return type.Assembly.GetType(name) ?? (type.DeclaringType == null ? null : type.Assembly.GetType(type.DeclaringType.FullName + "+" + type.Name + "Invoker"));
        }
    }
}
