// Stand-in for Xamarin.Android's Android.Runtime.JValue: one argument of a JNI call.
using System;

namespace Android.Runtime
{
    /// <summary>
    /// Unlike Xamarin.Android, whose JValue is an explicit-layout union passed to JNI, this one
    /// boxes the value in an object.
    /// </summary>
    public struct JValue
    {
        public static readonly JValue Zero = new JValue(IntPtr.Zero);

        internal readonly object Value;

        public JValue(IntPtr value) { Value = value; }
        public JValue(IJavaObject value) { Value = value == null ? IntPtr.Zero : JNIEnv.ToLocalJniHandle(value); }
        public JValue(bool value) { Value = value; }
        public JValue(sbyte value) { Value = value; }
        public JValue(char value) { Value = value; }
        public JValue(short value) { Value = value; }
        public JValue(int value) { Value = value; }
        public JValue(long value) { Value = value; }
        public JValue(float value) { Value = value; }
        public JValue(double value) { Value = value; }

        public override string ToString() => "JValue(" + Value + ")";
    }
}
