// Stand-in for Android.Media.AudioRecord: reads PCM audio from the microphone. The stand-in device's
// microphone plays the WAV file the setting APP_MICROPHONE names (16-bit PCM; its first channel, at
// the rate asked for), then silence, as fast as a microphone records. Without the setting there is
// none: it reports no usable buffer size (ERROR, -1) and a recorder made anyway stays
// uninitialized: it cannot start, and reading gives ERROR_INVALID_OPERATION.
using System;
using System.Diagnostics;
using System.IO;
using Android.Runtime;

namespace Android.Media
{
    public class AudioRecord : Java.Lang.Object
    {
        public const int Error = -1;
        public const int ErrorInvalidOperation = -3;

        // The setting that names the WAV file the microphone hears.
        public const string RecordingVariable = "APP_MICROPHONE";

        readonly int _Rate;
        readonly short[] _Samples;
        Stopwatch _Clock;
        long _Read;

        public AudioRecord(AudioSource audioSource, int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat, int bufferSizeInBytes)
        {
            _Rate = sampleRateInHz;
            if (Recording == null)
                return;
            _Samples = ReadWave(Recording, sampleRateInHz);
            State = State.Initialized;
        }

        protected AudioRecord(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) { }

        static string Recording
        {
            get
            {
                var path = System.Environment.GetEnvironmentVariable(RecordingVariable);
                return string.IsNullOrEmpty(path) || !File.Exists(path) ? null : path;
            }
        }

        public State State { get; private set; } = State.Uninitialized;

        // A tenth of a second of 16-bit mono sound.
        public static int GetMinBufferSize(int sampleRateInHz, ChannelIn channelConfig, Encoding audioFormat) => Recording == null ? Error : sampleRateInHz / 10 * 2;

        public void StartRecording()
        {
            if (State != State.Initialized)
                throw new Java.Lang.IllegalStateException("startRecording() called on an uninitialized AudioRecord.");
            _Read = 0;
            _Clock = Stopwatch.StartNew();
        }

        public void Stop() => _Clock = null;

        // Waits until the microphone has heard that much, then gives it (once stopped, nothing).
        public int Read(byte[] audioData, int offsetInBytes, int sizeInBytes)
        {
            if (State != State.Initialized)
                return ErrorInvalidOperation;
            var clock = _Clock;
            if (clock == null)
                return 0;
            var count = sizeInBytes / 2;
            var wait = (_Read + count) * 1000 / _Rate - clock.ElapsedMilliseconds;
            if (wait > 0)
                System.Threading.Thread.Sleep((int)wait);
            for (var i = 0; i < count; i++)
            {
                var sample = _Read + i < _Samples.Length ? _Samples[_Read + i] : (short)0;
                audioData[offsetInBytes + 2 * i] = (byte)sample;
                audioData[offsetInBytes + 2 * i + 1] = (byte)(sample >> 8);
            }
            _Read += count;
            return count * 2;
        }

        public void Release() => State = State.Uninitialized;

        // The first channel of a 16-bit PCM WAV file, taken at the given rate (none for another format).
        static short[] ReadWave(string path, int rate)
        {
            var bytes = File.ReadAllBytes(path);
            int channels = 0, sourceRate = 0, bits = 0;
            for (var at = 12; at + 8 <= bytes.Length;)
            {
                var id = System.Text.Encoding.ASCII.GetString(bytes, at, 4);
                var size = Math.Min(BitConverter.ToInt32(bytes, at + 4), bytes.Length - at - 8);
                if (id == "fmt ")
                {
                    channels = BitConverter.ToInt16(bytes, at + 10);
                    sourceRate = BitConverter.ToInt32(bytes, at + 12);
                    bits = BitConverter.ToInt16(bytes, at + 22);
                }
                else if (id == "data" && bits == 16 && channels > 0)
                {
                    var frames = size / 2 / channels;
                    var samples = new short[(long)frames * rate / sourceRate];
                    for (var i = 0; i < samples.Length; i++)
                        samples[i] = BitConverter.ToInt16(bytes, at + 8 + (int)((long)i * sourceRate / rate) * channels * 2);
                    return samples;
                }
                at += 8 + size + (size & 1);
            }
            return new short[0];
        }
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
