// Stand-in for Java.Lang.Enum (java.lang.Enum): the base of bound Java enums, whose constants are
// bound as static properties.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public abstract class Enum : Object
    {
        protected Enum(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
