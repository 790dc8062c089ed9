// Stand-in for Android.Media.MediaPlayer: plays a media file. The stand-in device has no audio
// output or decoder: a player keeps its source and state, and a started track completes at once
// (Completion is raised on the main looper), as a clip of unknown (zero) length would.
using System;
using Android.Content;
using Android.OS;
using Android.Runtime;

namespace Android.Media
{
    /// <summary>
    /// No state is checked, so calls in any order are accepted, where Android throws
    /// IllegalStateException. Create returns a player even for a source that cannot be opened,
    /// where Android returns null.
    /// </summary>
    public class MediaPlayer : Java.Lang.Object
    {
        public MediaPlayer() { }

        protected MediaPlayer(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public event EventHandler Completion;

        public event EventHandler Prepared;

        public string DataSource { get; private set; }

        public Stream AudioStreamType { get; private set; } = Stream.Music;

        public bool IsPlaying { get; private set; }

        public bool Looping { get; set; }

        /// <summary>
        /// This is always 0, so SeekTo always lands on position 0.
        /// </summary>
        public int Duration => 0;

        public int CurrentPosition { get; private set; }

        public bool IsReleased { get; private set; }

        public static MediaPlayer Create(Context context, Android.Net.Uri uri)
        {
            var mp = new MediaPlayer();
            mp.SetDataSource(context, uri);
            mp.Prepare();
            return mp;
        }

        public void SetAudioStreamType(Stream streamtype) => AudioStreamType = streamtype;

        public void SetDataSource(string path) => DataSource = path;

        public void SetDataSource(Context context, Android.Net.Uri uri) => DataSource = uri?.ToString();

        public void SetDataSource(Java.IO.FileDescriptor fd) => DataSource = fd?.Path;

        public void SetDataSource(Java.IO.FileDescriptor fd, long offset, long length) => DataSource = fd?.Path;

        public void Prepare() { }

        public void PrepareAsync() => new Handler(Looper.MainLooper).Post(() => Prepared?.Invoke(this, EventArgs.Empty));

        public void SeekTo(int msec) => CurrentPosition = Math.Max(0, Math.Min(msec, Duration));

        public void Start()
        {
            IsPlaying = true;
            new Handler(Looper.MainLooper).Post(() =>
            {
                if (!IsPlaying || Looping)
                    return;
                IsPlaying = false;
                Completion?.Invoke(this, EventArgs.Empty);
            });
        }

        public void Pause() => IsPlaying = false;

        public void Stop() => IsPlaying = false;

        public void Reset()
        {
            IsPlaying = false;
            DataSource = null;
            CurrentPosition = 0;
        }

        public void Release()
        {
            Reset();
            IsReleased = true;
        }
    }

    public enum Stream
    {
        VoiceCall = 0,
        System = 1,
        Ring = 2,
        Music = 3,
        Alarm = 4,
        Notification = 5,
    }
}
