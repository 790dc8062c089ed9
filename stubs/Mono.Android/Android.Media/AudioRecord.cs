// Stand-in for Android.Media.AudioRecord: reads PCM audio from the microphone. The stand-in device
// has none, so it reports no usable buffer size (ERROR, -1) and a recorder made anyway stays
// uninitialized: it cannot start, and reading gives ERROR_INVALID_OPERATION.
using System;
using Android.Runtime;

namespace Android.Media
{
    public class AudioRecord : Java.Lang.Object
    {
        public const int Error = -1;
        public const int ErrorInvalidOperation = -3;

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
        }

        protected AudioRecord(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        public State State { get; private set; } = State.Uninitialized;

        public static int GetMinBufferSize(int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat) => Error;

        public void StartRecording()
        {
            if (State != State.Initialized)
                throw new Java.Lang.IllegalStateException("startRecording() called on an uninitialized AudioRecord.");
        }

        public void Stop() { }

        public int Read(byte[] audioData, int offsetInBytes, int sizeInBytes) => ErrorInvalidOperation;

        public void Release() => State = State.Uninitialized;
    }

    public enum AudioSource
    {
        Default = 0,
        Mic = 1,
    }

    public enum ChannelIn
    {
        Default = 1,
        Mono = 16,
    }

    public enum State
    {
        Uninitialized = 0,
        Initialized = 1,
    }
}
