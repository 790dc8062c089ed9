// Stand-in for Xamarin.Mobile's Xamarin.Media.MediaPickerActivity, the screen that runs the
// camera or the gallery for MediaPicker. Picking asks the gallery app for a picture, as the
// library does, and hands back its file's path; there is no camera on this machine, so taking a
// picture finishes at once with Result.Canceled, as when the person backs out.
using Android.App;
using Android.Content;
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
            if (savedInstanceState == null && Intent.GetStringExtra(ExtraAction) == Intent.ActionPick)
            {
                StartActivityForResult(new Intent(Intent.ActionGetContent).SetType("image/*"), 1);
                return;
            }
            SetResult(Result.Canceled);
            Finish();
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            if (resultCode == Result.Ok && data != null && data.Data != null)
                SetResult(Result.Ok, new Intent().PutExtra(ExtraPath, data.Data.Path));
            else
                SetResult(Result.Canceled);
            Finish();
        }
    }
}
