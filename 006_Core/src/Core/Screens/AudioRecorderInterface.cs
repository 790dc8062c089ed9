using System;
using System.IO;
using System.Threading.Tasks;
using Android.Media;
using Stream = System.IO.Stream;

namespace Core.Screens
{
	/// <summary>
	/// The microphone for a voice note: 16-bit mono PCM at 8 kHz, the input the iLBC encoder
	/// takes. StartRecording hands out the sound as a stream; a device with no usable microphone
	/// cancels it, which skips the recording.
	/// </summary>
	public class AudioRecorderInterface
	{
		private const int SampleRate = 8000;
		private AudioRecord _Recorder;

		public void StartRecording(TaskCompletionSource<Stream> startedRecording)
		{
			var bufferSize = AudioRecord.GetMinBufferSize(SampleRate, ChannelIn.Mono, Encoding.Pcm16bit);
			if (bufferSize <= 0) {
				startedRecording.TrySetCanceled();
				return;
			}
			_Recorder = new AudioRecord(AudioSource.Mic, SampleRate, ChannelIn.Mono, Encoding.Pcm16bit, bufferSize * 4);
			if (_Recorder.State != State.Initialized) {
				_Recorder.Release();
				_Recorder = null;
				startedRecording.TrySetCanceled();
				return;
			}
			_Recorder.StartRecording();
			startedRecording.TrySetResult(new MicrophoneStream(_Recorder));
		}

		/// <summary>
		/// Stops the microphone whether the note is sent or dropped; what was read so far is the
		/// encoder's to keep or throw away.
		/// </summary>
		public void FinishRecording(bool keep)
		{
			var recorder = _Recorder;
			_Recorder = null;
			if (recorder == null)
				return;
			recorder.Stop();
			recorder.Release();
		}

		private class MicrophoneStream : Stream
		{
			private readonly AudioRecord _Source;

			public MicrophoneStream(AudioRecord source)
			{
				_Source = source;
			}

			/// <summary>
			/// Blocks until the microphone has filled the buffer; once it is stopped, reads give 0.
			/// </summary>
			public override int Read(byte[] buffer, int offset, int count)
			{
				var read = _Source.Read(buffer, offset, count);
				return read < 0 ? 0 : read;
			}

			public override bool CanRead { get { return true; } }
			public override bool CanSeek { get { return false; } }
			public override bool CanWrite { get { return false; } }
			public override long Length { get { throw new NotSupportedException(); } }
			public override long Position {
				get { throw new NotSupportedException(); }
				set { throw new NotSupportedException(); }
			}
			public override void Flush() { }
			public override long Seek(long offset, SeekOrigin origin) { throw new NotSupportedException(); }
			public override void SetLength(long value) { throw new NotSupportedException(); }
			public override void Write(byte[] buffer, int offset, int count) { throw new NotSupportedException(); }
		}
	}
}
