// Stand-in for Java.IO.InputStream and FilterInputStream (java.io): the bases of bound Java
// input streams.
using System;
using Android.Runtime;

namespace Java.IO
{
    public abstract class InputStream : Java.Lang.Object
    {
        protected InputStream() { }

        protected InputStream(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }

    public class FilterInputStream : InputStream
    {
        protected FilterInputStream(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }
    }
}
