// Stand-in for Xamarin.Android's Android.Runtime.JniHandleOwnership: how a peer takes a JNI handle.
namespace Android.Runtime
{
    public enum JniHandleOwnership
    {
        DoNotTransfer = 0,
        TransferLocalRef = 1,
        TransferGlobalRef = 2,
        DoNotRegister = 16,
    }
}
