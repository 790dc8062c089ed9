// Stand-in for the CropImage library's CropImageLib.CropImage: the activity that lets the user crop
// the picture at the intent's "image-path". No one crops here: the whole picture is kept, and the
// activity answers at once with the same path.
using Android.App;
using Android.Content;
using Android.OS;

namespace CropImageLib
{
    public class CropImage : Activity
    {
        public const string ImagePath = "image-path";

        protected override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            var path = Intent?.GetStringExtra(ImagePath);
            if (path == null)
            {
                SetResult(Result.Canceled);
            }
            else
            {
                var data = new Intent();
                data.PutExtra(ImagePath, path);
                SetResult(Result.Ok, data);
            }
            Finish();
        }
    }
}
