// Stand-in for Xamarin.Mobile's Xamarin.Media.MediaPickerActivity, the screen that runs the
// camera or the gallery for MediaPicker. With neither on this machine it finishes at once
// with Result.Canceled, as when the person backs out.
using Android.App;
using Android.OS;

namespace Xamarin.Media
{
    [Activity]
    public class MediaPickerActivity : Activity
    {
        internal const string ExtraAction = "action";
        internal const string ExtraDirectory = "directory";
        internal const string ExtraName = "name";
        // Set on a result that carries a media file: the file's path.
        internal const string ExtraPath = "path";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            SetResult(Result.Canceled);
            Finish();
        }
    }
}
