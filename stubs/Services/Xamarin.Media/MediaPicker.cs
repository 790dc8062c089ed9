// Stand-in for Xamarin.Mobile's Xamarin.Media.MediaPicker: taking a photo or video with the
// camera, or picking one from the gallery. This machine has no camera: taking ends as if the
// person backed out. The picking screen (MediaPickerActivity) asks the gallery app, and
// PickPhotoAsync ends with what it picked.
using System;
using System.Threading;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Media
{
    public class MediaPicker
    {
        readonly Context _Context;

        public MediaPicker(Context context)
        {
            if (context == null)
                throw new ArgumentNullException("context");
            _Context = context;
        }

        public bool IsCameraAvailable
        {
            get { return false; }
        }

        public bool PhotosSupported
        {
            get { return true; }
        }

        public bool VideosSupported
        {
            get { return true; }
        }

        public Intent GetPickPhotoUI()
        {
            return CreateIntent(Intent.ActionPick, null);
        }

        public Intent GetTakePhotoUI(StoreCameraMediaOptions options)
        {
            if (!IsCameraAvailable)
                throw new NotSupportedException();
            return CreateIntent("android.media.action.IMAGE_CAPTURE", options);
        }

        public Intent GetTakeVideoUI(StoreVideoOptions options)
        {
            if (!IsCameraAvailable)
                throw new NotSupportedException();
            return CreateIntent("android.media.action.VIDEO_CAPTURE", options);
        }

        // The picking screen asks the gallery app; the task ends with the file picked, else cancelled.
        public Task<MediaFile> PickPhotoAsync()
        {
            var id = Interlocked.Increment(ref _LastId);
            var picked = new TaskCompletionSource<MediaFile>();
            Action<int, string> done = null;
            done = (which, path) =>
            {
                if (which != id)
                    return;
                MediaPickerActivity.Picked -= done;
                if (path == null)
                    picked.TrySetCanceled();
                else
                    picked.TrySetResult(new MediaFile(path));
            };
            MediaPickerActivity.Picked += done;
            _Context.StartActivity(GetPickPhotoUI().PutExtra(MediaPickerActivity.ExtraId, id).AddFlags(ActivityFlags.NewTask));
            return picked.Task;
        }

        static int _LastId;

        public Task<MediaFile> TakePhotoAsync(StoreCameraMediaOptions options)
        {
            if (!IsCameraAvailable)
                throw new NotSupportedException();
            return Cancelled();
        }

        Intent CreateIntent(string action, StoreMediaOptions options)
        {
            var intent = new Intent(_Context, typeof(MediaPickerActivity));
            intent.PutExtra(MediaPickerActivity.ExtraAction, action);
            if (options != null)
            {
                intent.PutExtra(MediaPickerActivity.ExtraDirectory, options.Directory);
                intent.PutExtra(MediaPickerActivity.ExtraName, options.Name);
            }
            return intent;
        }

        internal static Task<MediaFile> Cancelled()
        {
            var tcs = new TaskCompletionSource<MediaFile>();
            tcs.SetCanceled();
            return tcs.Task;
        }
    }
}
