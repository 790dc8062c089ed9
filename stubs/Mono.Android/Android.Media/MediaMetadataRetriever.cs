// Stand-in for Android.Media.MediaMetadataRetriever: reads a media file's metadata and frames.
// The stand-in device has no media decoder, so no metadata or frame is found (null), as for a
// file Android cannot read.
using System;
using Android.Content;
using Android.Graphics;
using Android.Runtime;

namespace Android.Media
{
    public class MediaMetadataRetriever : Java.Lang.Object
    {
        public MediaMetadataRetriever() { }

        protected MediaMetadataRetriever(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public string DataSource { get; private set; }

        public void SetDataSource(string path) => DataSource = path;

        public void SetDataSource(Context context, Android.Net.Uri uri) => DataSource = uri?.ToString();

        public string ExtractMetadata(MetadataKey keyCode) => null;

        public Bitmap GetFrameAtTime(long timeUs, Option option) => null;

        public Bitmap GetFrameAtTime(long timeUs) => null;

        public Bitmap GetFrameAtTime() => null;

        public void Release() => DataSource = null;
    }

    public enum MetadataKey
    {
        CdTrackNumber = 0,
        Album = 1,
        Artist = 2,
        Author = 3,
        Composer = 4,
        Date = 5,
        Genre = 6,
        Title = 7,
        Year = 8,
        Duration = 9,
        NumTracks = 10,
        MimeType = 12,
        HasAudio = 16,
        HasVideo = 17,
        VideoWidth = 18,
        VideoHeight = 19,
        Bitrate = 20,
        VideoRotation = 24,
    }

    public enum Option
    {
        PreviousSync = 0,
        NextSync = 1,
        ClosestSync = 2,
        Closest = 3,
    }
}
