// Stand-in for Android.Media.AudioTrack: streams PCM audio to the speaker. The stand-in device
// has none: the track takes the data written (and counts it) without sounding it.
using System;
using Android.Runtime;

namespace Android.Media
{
    /// <summary>
    /// Nothing is played here. Write only adds to BytesWritten and returns at once, where a
    /// streaming track on Android blocks until its data is queued. The constructor ignores its
    /// buffer size.
    /// </summary>
    public class AudioTrack : Java.Lang.Object
    {
        public AudioTrack(Stream streamType, int sampleRateInHz, ChannelConfiguration channelConfig, Encoding audioFormat, int bufferSizeInBytes, AudioTrackMode mode)
        {
            StreamType = streamType;
            SampleRate = sampleRateInHz;
            ChannelConfiguration = channelConfig;
            AudioFormat = audioFormat;
            Mode = mode;
        }

        protected AudioTrack(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public Stream StreamType { get; }
        public int SampleRate { get; }
        public ChannelConfiguration ChannelConfiguration { get; }
        public Encoding AudioFormat { get; }
        public AudioTrackMode Mode { get; }
        public PlayState PlayState { get; private set; } = PlayState.Stopped;
        public long BytesWritten { get; private set; }

        /// <summary>
        /// Channel and encoding are ignored here, so 44100 Hz always gives 44100 / 10 * 2 = 8820
        /// bytes, where Android asks the audio hardware.
        /// </summary>
        public static int GetMinBufferSize(int sampleRateInHz, ChannelOut channelConfig, Encoding audioFormat) => sampleRateInHz / 10 * 2;

        public void Play() => PlayState = PlayState.Playing;

        public void Pause() => PlayState = PlayState.Paused;

        public void Stop() => PlayState = PlayState.Stopped;

        public void Flush() { }

        public int Write(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            if (audioData == null || offsetInBytes < 0 || sizeInBytes < 0 || offsetInBytes + sizeInBytes > audioData.Length)
                return -2;
            BytesWritten += sizeInBytes;
            return sizeInBytes;
        }

        public void Release() => PlayState = PlayState.Stopped;
    }

    public enum AudioTrackMode
    {
        Static = 0,
        Stream = 1,
    }

    public enum PlayState
    {
        Stopped = 1,
        Paused = 2,
        Playing = 3,
    }

    public enum Encoding
    {
        Default = 1,
        Pcm16bit = 2,
        Pcm8bit = 3,
    }

    public enum ChannelConfiguration
    {
        Default = 1,
        Mono = 2,
        Stereo = 3,
    }

    public enum ChannelOut
    {
        Default = 1,
        Mono = 4,
        Stereo = 12,
    }
}
