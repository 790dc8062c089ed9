// Stand-in for Xamarin.Android's Java.Lang.Object: the base of every bound Java type. There is no
// Java VM here; an object keeps the handle it was given and is otherwise a plain .NET object.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Object : IJavaObject, IDisposable
    {
        public Object() { }

        public Object(IntPtr handle, JniHandleOwnership transfer)
        {
            SetHandle(handle, transfer);
        }

        public IntPtr Handle { get; protected set; }

        public JniHandleOwnership HandleOwnership { get; private set; }

        protected virtual Type ThresholdType => GetType();

        protected virtual IntPtr ThresholdClass => IntPtr.Zero;

        public Class Class => Class.FromType(GetType());

        // A Java reference for an object made in .NET, given when it is first passed to Java.
        internal void EnsureHandle()
        {
            if (Handle == IntPtr.Zero)
                SetHandle(JavaObjects.NewHandle(), JniHandleOwnership.DoNotTransfer);
        }

        public void SetHandle(IntPtr value, JniHandleOwnership transfer)
        {
            Handle = value;
            HandleOwnership = transfer;
            JavaObjects.Register(this);
        }

        /// <summary>
        /// Ignores transfer here, and jnienv in the overload below, where Xamarin.Android acts on
        /// the ownership that transfer names.
        /// </summary>
        public static T GetObject<T>(IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
            => JavaObjects.Get<T>(handle);

        public static T GetObject<T>(IntPtr jnienv, IntPtr handle, JniHandleOwnership transfer) where T : class, IJavaObject
            => JavaObjects.Get<T>(handle);

        public virtual string ToString(int unused) => ToString();

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Empty here, so nothing is released, where Xamarin.Android's Dispose frees the Java
        /// reference.
        /// </summary>
        protected virtual void Dispose(bool disposing) { }

        public static implicit operator Object(string value) => value == null ? null : new Java.Lang.String(value);
        public static implicit operator Object(int value) => new Java.Lang.Integer(value);
        public static implicit operator Object(long value) => new Java.Lang.Long(value);
        public static implicit operator Object(bool value) => new Java.Lang.Boolean(value);
        public static implicit operator Object(double value) => new Java.Lang.Double(value);
        public static implicit operator Object(float value) => new Java.Lang.Float(value);

        public static explicit operator string(Object value) => value?.ToString();
        public static explicit operator int(Object value) => ((Number)value).IntValue();
        public static explicit operator long(Object value) => ((Number)value).LongValue();
        public static explicit operator float(Object value) => ((Number)value).FloatValue();
        public static explicit operator double(Object value) => ((Number)value).DoubleValue();
        public static explicit operator bool(Object value) => ((Boolean)value).BooleanValue();
    }
}
