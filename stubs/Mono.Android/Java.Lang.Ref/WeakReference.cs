// Stand-in for Java.Lang.Ref.WeakReference (java.lang.ref.WeakReference): a reference that does
// not keep its object alive.
using System;
using Android.Runtime;

namespace Java.Lang.Ref
{
    public class WeakReference : Java.Lang.Object
    {
        readonly System.WeakReference<Java.Lang.Object> _Target;

        // Made in .NET, it has its Java peer (a handle) at once, as on Android.
        public WeakReference(Java.Lang.Object referent)
        {
            _Target = new System.WeakReference<Java.Lang.Object>(referent);
            EnsureHandle();
        }

        protected WeakReference(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
            _Target = new System.WeakReference<Java.Lang.Object>(null);
        }

        public Java.Lang.Object Get() => _Target.TryGetTarget(out var t) ? t : null;

        public void Clear() => _Target.SetTarget(null);
    }
}
