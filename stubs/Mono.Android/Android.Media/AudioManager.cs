// Stand-in for Android.Media.AudioManager: the device's volumes, kept per stream (each starts at
// half of Android's usual maximum of 15).
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Media
{
    /// <summary>
    /// Every stream reports a maximum of 15 in this stub, where Android's maximum varies by stream
    /// and device, and SetStreamVolume ignores its flags.
    /// </summary>
    public class AudioManager : Java.Lang.Object
    {
        const int MaxVolume = 15;
        readonly Dictionary<Stream, int> _Volumes = new Dictionary<Stream, int>();

        internal AudioManager() { }

        public RingerMode RingerMode { get; set; } = RingerMode.Normal;

        public int GetStreamMaxVolume(Stream streamType) => MaxVolume;

        public int GetStreamVolume(Stream streamType)
        {
            lock (_Volumes)
                return _Volumes.TryGetValue(streamType, out var v) ? v : MaxVolume / 2;
        }

        public void SetStreamVolume(Stream streamType, int index, VolumeNotificationFlags flags)
        {
            lock (_Volumes)
                _Volumes[streamType] = Math.Max(0, Math.Min(MaxVolume, index));
        }
    }

    public enum RingerMode
    {
        Silent = 0,
        Vibrate = 1,
        Normal = 2,
    }

    [Flags]
    public enum VolumeNotificationFlags
    {
        ShowUi = 1,
        AllowRingerModes = 2,
        PlaySound = 4,
        RemoveSoundAndVibrate = 8,
        Vibrate = 16,
    }
}
