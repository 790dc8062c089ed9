// Stand-in for Xamarin.Android's Android.Runtime.InputStreamAdapter/InputStreamInvoker and
// OutputStreamAdapter/OutputStreamInvoker: how a .NET Stream passes to Java as a java.io stream
// and back. With no Java VM the reference simply holds the Stream.
using System;
using System.IO;

namespace Android.Runtime
{
    public static class InputStreamAdapter
    {
        public static IntPtr ToLocalJniHandle(Stream value) => JniRefs.New(value);
    }

    public static class InputStreamInvoker
    {
        public static Stream FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => StreamRefs.Take(handle, transfer);
    }

    public static class OutputStreamAdapter
    {
        public static IntPtr ToLocalJniHandle(Stream value) => JniRefs.New(value);
    }

    public static class OutputStreamInvoker
    {
        public static Stream FromJniHandle(IntPtr handle, JniHandleOwnership transfer) => StreamRefs.Take(handle, transfer);
    }

    static class StreamRefs
    {
        public static Stream Take(IntPtr handle, JniHandleOwnership transfer)
        {
            var s = JniRefs.Resolve(handle) as Stream;
            if ((transfer & JniHandleOwnership.TransferLocalRef) != 0)
                JniRefs.Delete(handle);
            return s;
        }
    }
}
