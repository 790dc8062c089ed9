// Stand-in for Xamarin.Mobile's Xamarin.Media.MediaPickerActivity, the screen that runs the
// camera or the gallery for MediaPicker. Picking asks the gallery app for a picture, as the
// library does, and hands back its file's path (to MediaPicker's task too); there is no camera on
// this machine, so taking a picture finishes at once with Result.Canceled, as when the person
// backs out.
using System;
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
        // The request (MediaPicker's) that Picked tells of the file's path, null when none was picked.
        internal const string ExtraId = "id";
        internal static event Action<int, string> Picked;

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            if (savedInstanceState == null && Intent.GetStringExtra(ExtraAction) == Intent.ActionPick)
            {
                StartActivityForResult(new Intent(Intent.ActionGetContent).SetType("image/*"), 1);
                return;
            }
            Done(null);
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            Done(resultCode == Result.Ok && data != null && data.Data != null ? data.Data.Path : null);
        }

        void Done(string path)
        {
            if (path != null)
                SetResult(Result.Ok, new Intent().PutExtra(ExtraPath, path));
            else
                SetResult(Result.Canceled);
            Picked?.Invoke(Intent.GetIntExtra(ExtraId, 0), path);
            Finish();
        }
    }
}
