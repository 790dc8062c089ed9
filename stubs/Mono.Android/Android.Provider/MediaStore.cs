// Stand-in for Android.Provider.MediaStore: the names of the device's media provider and camera
// intent, with Android's values.
namespace Android.Provider
{
    public sealed class MediaStore
    {
        MediaStore() { }

        public const string ActionImageCapture = "android.media.action.IMAGE_CAPTURE";
        public const string ExtraOutput = "output";

        public static class MediaColumns
        {
            public const string Data = "_data";
            public const string MimeType = "mime_type";
        }

        public sealed class Images
        {
            Images() { }

            public sealed class Media
            {
                Media() { }
                public static readonly Android.Net.Uri ExternalContentUri = Android.Net.Uri.Parse("content://media/external/images/media");
            }
        }
    }
}
