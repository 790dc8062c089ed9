/*
 * Records a voice note for one feed and sends it. BeginRecording runs once layout completes; it
 * starts the platform microphone and announces "recording audio" activity. When the microphone
 * hands over its PCM stream, IlbcRecordingThread encodes it to iLBC in a temp file. Send or cancel
 * from the HTML page stops the thread once. On a send, the file is read, wrapped in a CAF
 * container and posted to the feed; on a cancel, the file is deleted and the task is cancelled.
 */
using System;
using Core.Html;
using Core.App;
using Core.Model;
using System.Threading;
using System.Threading.Tasks;
using Core.Util;
using System.IO;

namespace Core.Screens
{
	using Catalog = Vernacular.Catalog;
	public class AudioRecorderHtmlProvider : SimpleHtmlProvider<AudioRecorderHtmlProvider.INativeBinding>
	{

		private readonly IlbcRecordingThread _Recorder;
		private readonly long _FeedId;
		private readonly string _FeedKey;
		private readonly string _FeedIdentity;
		public IContextProvider _Context;
		/// <summary>
		/// Completed by the audio interface with the microphone stream. The continuation in the
		/// constructor then starts the encoder thread on it.
		/// </summary>
		private readonly TaskCompletionSource<Stream> _StartedRecording;
		private readonly AudioRecorderInterface _AudioInterface;
		private bool _FinishedRecording;

		public AudioRecorderHtmlProvider (AudioRecorderHtmlProvider.INativeBinding binding, long feedId, IContextProvider context)
			: base ("AudioRecorder", _SimpleHtmlProvider.FeedKeyForId (feedId))
		{
			Binding = new PlatformBinding<AudioRecorderHtmlProvider.INativeBinding>(binding);
			_AudioInterface = new AudioRecorderInterface ();
			_Context = context;
			var currentFeed = Shared.Storage.Locked (delegate(AppModel.AppStorageContext sc) { return sc.GetObjectById<Feed>(feedId); });
			_FeedId = feedId;
			_FeedKey = currentFeed.Identifier;
			_FeedIdentity = AppSupport.Shared.MyAccountPrincipal;
			_Recorder = new IlbcRecordingThread ();
			_StartedRecording = new TaskCompletionSource<Stream> ();

			ExceptionSupport.DieOnException (
				
				_StartedRecording.Task.ContinueWith((micRecorder) => 
				{
				    Stream stream = micRecorder.Result;
					ExceptionSupport.DieOnException(_Recorder.Start(stream).ContinueWith(OnRecordingComplete));
				},TaskContinuationOptions.NotOnCanceled)
			);
		}

		public override PlatformBinding<AudioRecorderHtmlProvider.INativeBinding> Binding { get; set; }

		public override void PreLoad ()
		{
			base.PreLoad ();
			// Recording waits for the layout task, so the HTML page exists before StartedRecording
			// is dispatched to it.
			ExceptionSupport.DieOnException (LayoutTask.ContinueWith ((Task t) => {
				BeginRecording ();
			}));
		}
		/// <summary>
		/// Receives the temp file path from the encoder thread. A cancelled recording returns early
		/// and sends nothing.
		/// </summary>
		public void OnRecordingComplete(Task<string> task)
		{
			if (task.IsCanceled) {
				return;
			}
			ExceptionSupport.DieOnException(OSMTask.Factory.StartNew(() => {
				// Read in audio from file, write caf header, embed audio size and send!
				byte[] rawAudio = new FileStream(task.Result, FileMode.Open, FileAccess.Read).ReadAsByteArray ();
				File.Delete (task.Result);

				short numIlbcFramesPerIlbcPacket = 30;
				int sampleRate = 8000;
				int format = 0x696C6263; // 'ilbc'
				int channelConfig = 0;
				int ilbcFrameSize = 240;
				int mode = 1;
				int audioSourceType = 0;
				int bufferSize = 50;
				// Each 30 ms iLBC frame is 50 bytes. For example, 5000 bytes gives 100 frames, and
				// 100 * 30 = 3000 is passed as the frame count.
				int numIlbcFramesPerBufferIntro = rawAudio.Length / bufferSize;
				int totalNumberFramesWritten = numIlbcFramesPerBufferIntro * numIlbcFramesPerIlbcPacket;

				byte[] caf = CafAudioFormat.CreateCaf(rawAudio, sampleRate, format, channelConfig, bufferSize, ilbcFrameSize, mode, audioSourceType);
				// An empty file means no audio was captured, so an alert is shown instead of
				// sending.
				if (totalNumberFramesWritten == 0 || rawAudio.Length == 0)
				{
					PlatformTasks.AlertDialog(_Context, Catalog.GetString("No sound was recorded"), Catalog.GetString("Please check Omlet has permission to use microphone and try again"));
					return;
				}

				var sendInfo = Sendable<IILBCObj>.Create(caf, totalNumberFramesWritten);

				GA.TrackEvent(GA.Category.Send, GA.Action.VoiceNote);
				ExceptionSupport.IgnoreExceptions (sendInfo.SendToFeedAsync (_FeedId), true);
			}));
		}

		public override void WillShow ()
		{
		}

		public override void WillHide ()
		{
		}

		public void BeginRecording ()
		{
			// Set recording status.
			AppPipelineProvider.Instance.EventCoordinator.FeedActivity.ShareFeedActivity("recording audio", _FeedKey, 15);
			_AudioInterface.StartRecording(_StartedRecording);

			// Notify HTML to display recording UI
			Binding.Dispatch ((binding) => { binding.StartedRecording (); });
		}

		[DdxBridged]
		public void SendRecording()
		{
			FinishRecording (false);
		}

		[DdxBridged]
		public void CancelRecording()
		{
			FinishRecording (true);
		}

		/// <summary>
		/// The flag makes send and cancel act only once; any later call does nothing. Clearing the
		/// activity text with the same key ends the earlier status.
		/// </summary>
		private void FinishRecording(bool cancelled)
		{
			if (!_FinishedRecording) {
				_FinishedRecording = true;

				if (!cancelled) {
					_Recorder.RequestStop (false);
					_AudioInterface.FinishRecording (true);
				}
				else {
					_Recorder.RequestStop (true);
					_AudioInterface.FinishRecording (false);
				}

				// Set recording activity timeout.
				AppPipelineProvider.Instance.EventCoordinator.FeedActivity.ShareFeedActivity(string.Empty, _FeedKey, 15);

				// Notify HTML recording ended.
				Binding.Dispatch ((binding) => {binding.FinishedRecording (!cancelled);});
			}
		}
	
		public string LocalizedRecording { get { return Catalog.GetString ("Recording"); } }

	    public interface INativeBinding : IContextProvider
		{
			void StartedRecording ();
			void FinishedRecording (bool success);
		}
	}

	/// <summary>
	/// Encodes PCM to iLBC on its own thread and writes it to a temp file. Start returns a task
	/// that yields the file path, or is cancelled if RequestStop(true) was called.
	/// </summary>
	class IlbcRecordingThread {
		private Thread _Thread;
		private volatile bool _StopRequested;
		private volatile bool _Cancelled;
		private readonly TaskCompletionSource<string> _TaskCompletionSource;
		private Stream _PcmSource;
		private readonly iLBC.ilbc_encoder _Encoder;
		private readonly string _FilePath;
		private readonly FileStream _FileOutStream;


		public IlbcRecordingThread ()
		{
			_Thread = new Thread (Record);
			_Thread.Name = "AudioRecorder";
			_TaskCompletionSource = new TaskCompletionSource<string> ();
			// Temp file with path and unique enough file name
			_FilePath = PlatformUtils.AppDataDirectoryExternalTmp +"/"+ "rec-" + CommonUtils.CurrentTimeMillis () + ".tmp";
			_FileOutStream = new FileStream (_FilePath, FileMode.OpenOrCreate, FileAccess.Write);
			// 30 selects the 30 ms frame mode, matching the 240-sample blocks and 50-byte frames
			// used by the sender.
			_Encoder = new iLBC.ilbc_encoder (30);
		}

		public Task<string> Start(Stream pcmSource)
		{
			_PcmSource = pcmSource;
			_Thread.Start ();
			return _TaskCompletionSource.Task;
		}

		public void RequestStop(bool cancelling)
		{
			// _Cancelled is set before _StopRequested, so the loop never exits without the cancel
			// choice already visible. Both fields are volatile.
			_Cancelled = cancelling;
			_StopRequested = true;
		}
		
		private void Record ()
		{

			// Two bytes per 16-bit sample. At 240 samples per 30 ms frame, each block is 480
			// bytes.
			int pcmBufferSizeBytes = _Encoder.ULP_inst.blockl * 2; 
			// Every 2 bytes represents a pcm sample. ULP_inst.blockl = number of samples per ilbc frame, (For 30ms, blocklen = 240samples)
			byte[] pcmBuffer = new byte[pcmBufferSizeBytes];
			short[] pcmShortsIn = new short[_Encoder.ULP_inst.blockl];
			short[] ilbcShortsOut = new short[_Encoder.ULP_inst.no_of_bytes/2];
			byte[] ilbcBytesOut = new byte[_Encoder.ULP_inst.no_of_bytes];
			int bytesFilled = 0;

			// The stop flag is checked only between reads, so stopping waits for the current Read
			// to return. A partly filled block is discarded.
			while (!_StopRequested) {
				var bytesRead = _PcmSource.Read(pcmBuffer, bytesFilled, pcmBuffer.Length - bytesFilled);
				bytesFilled += bytesRead;
				// Short reads are buffered until a full block is collected; frames are
				// only encoded from full blocks.
				if (bytesFilled < pcmBufferSizeBytes) {
					continue;
				}
				bytesFilled = 0;

				PlatformUtils.ByteToShortArray(pcmBuffer, 0, pcmBufferSizeBytes, true, pcmShortsIn); // to convert to raw input format that ilbc can interpret. (Shorts)
				_Encoder.encode(ilbcShortsOut, pcmShortsIn); // ilbcShortsOut now contains the encoded ilbc data			
				PlatformUtils.ShortArrToByteArr(ilbcShortsOut, ilbcBytesOut, true); // again - to convert into byte format that can be written to file.
				_FileOutStream.Write(ilbcBytesOut, 0, ilbcBytesOut.Length);
			}
			// The stream is closed before the task completes, so the reader in OnRecordingComplete
			// opens a finished file.
			_FileOutStream.Flush();
			_FileOutStream.Close();
			_FileOutStream.Dispose();
			if (_Cancelled)
			{
				File.Delete(_FilePath);
				_TaskCompletionSource.SetCanceled();
			}
			else
			{
				_TaskCompletionSource.SetResult(_FilePath);
			}
		}

	}
}
