// Stand-in for Xamarin.Mobile's Xamarin.Media.MediaFile, MediaFileExtensions and the store
// options: a photo or video file the picker handed back, and what to name the one to take.
using System;
using System.IO;
using System.Threading.Tasks;
using Android.Content;

namespace Xamarin.Media
{
    public sealed class MediaFile : IDisposable
    {
        bool _Disposed;

        public MediaFile(string path)
        {
            Path = path;
        }

        public string Path { get; private set; }

        public Stream GetStream()
        {
            if (_Disposed)
                throw new ObjectDisposedException(null);
            return File.OpenRead(Path);
        }

        public void Dispose()
        {
            _Disposed = true;
        }
    }

    public static class MediaFileExtensions
    {
        // Reads the media file out of a picker's result (its path, or a file Uri as the library
        // reads it); a result without one (the picker was cancelled) gives a cancelled task.
        public static Task<MediaFile> GetMediaFileExtraAsync(this Intent self, Context context)
        {
            if (self == null)
                throw new ArgumentNullException("self");
            if (context == null)
                throw new ArgumentNullException("context");
            var path = self.GetStringExtra(MediaPickerActivity.ExtraPath) ?? (self.GetParcelableExtra(MediaPickerActivity.ExtraPath) as Android.Net.Uri)?.Path;
            if (string.IsNullOrEmpty(path))
                return MediaPicker.Cancelled();
            return Task.FromResult(new MediaFile(path));
        }
    }

    public enum CameraDevice
    {
        Rear,
        Front
    }

    public enum VideoQuality
    {
        Low = 0,
        Medium = 1,
        High = 2
    }

    public class StoreMediaOptions
    {
        public string Directory { get; set; }

        public string Name { get; set; }
    }

    public class StoreCameraMediaOptions : StoreMediaOptions
    {
        public CameraDevice DefaultCamera { get; set; }
    }

    public class StoreVideoOptions : StoreCameraMediaOptions
    {
        public StoreVideoOptions()
        {
            Quality = VideoQuality.High;
            DesiredLength = TimeSpan.FromMinutes(10);
        }

        public TimeSpan DesiredLength { get; set; }

        public VideoQuality Quality { get; set; }
    }
}
