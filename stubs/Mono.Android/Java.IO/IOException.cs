// Stand-in for Java.IO.IOException (java.io.IOException) and FileNotFoundException.
using System;
using Android.Runtime;

namespace Java.IO
{
    /// <summary>
    /// FileNotFoundException derives from IOException, so catching IOException also catches it.
    /// </summary>
    public class IOException : Java.Lang.Exception
    {
        public IOException() { }
        public IOException(string message) : base(message) { }
        public IOException(string message, Java.Lang.Throwable cause) : base(message, cause) { }
        public IOException(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class FileNotFoundException : IOException
    {
        public FileNotFoundException() { }
        public FileNotFoundException(string message) : base(message) { }
        public FileNotFoundException(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }
}
