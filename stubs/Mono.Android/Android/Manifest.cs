// Stand-in for Xamarin.Android's Android.Manifest (android.Manifest): the platform's permission
// names the app asks about.
namespace Android
{
    public sealed class Manifest
    {
        Manifest() { }

        public sealed class Permission
        {
            Permission() { }
            public const string RecordAudio = "android.permission.RECORD_AUDIO";
        }
    }
}
