/* The work fragment is not connected to any UI and it's there only to track the progress of encoding a GIF. 
 * The reason it's used is because the indicator has to stay active even after the application enters background mode or the orientation changes.
*/

using System;

using Android.App;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Content;
using Android.Views;
using Android.Widget;
using Android.Graphics;

using System.IO;
using System.Linq;

using Gif.Components;
using Core;

namespace App.Droid
{
	public class JiffyGifWorkFragment : Android.App.Fragment
	{
		string _VideoPath;
		string _DestinationGifPath;

		// Because the JiffyGif encoder can take a long time, it's worthwhile to make the square dimension of the gif small so the number of pixels is smaller.	
		const int _JiffyGIFSquareEdge = 400;

		public JiffyGifWorkFragment ()
		{
		}

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			// This calls prevents Fragment.onDestroy() from being called when the orientation changes. 
			// The caveat here is that you still need to handle the screen rotation state yourself,
			// otherwise you'll end up with a bunch of fragments stacked on top of each other.
			this.RetainInstance = true;
		
			// Get the original video URL.
			if (this.Arguments != null) {
				_VideoPath = this.Arguments.GetString ("JiffyGif_VideoPath");
			}

			// START the background task.
			if (_VideoPath != null) {
				System.Console.WriteLine ("Video Path: {0}", _VideoPath);
				// Encoding runs off the UI thread. Progress and previews reach the screen only
				// through the target fragment.
				OSMTask.Factory.StartNew (() => this.EncodeGifFromVideo ());
			}
		}

		public void EncodeGifFromVideo() {
			_DestinationGifPath = PlatformUtils.TempFilePath("gif");

			var uri = new Uri(_VideoPath);
			int framesPerSecond = 6;

			AnimatedGifEncoder gifEncoder = new AnimatedGifEncoder ();
			// Repeat 0 makes the GIF loop indefinitely.
			gifEncoder.SetRepeat (0);
			gifEncoder.SetFrameRate (framesPerSecond);
			gifEncoder.SetQuality (12); // 12 = Everything looks acceptable, granted some quality because it's JiffyGIF after all.

			gifEncoder.Start (_DestinationGifPath);

			int currFrame = 0;

			// Example: a 10.5 s video at 6 fps gives floor(63) = 63 frames for the progress math.
			int numberOfFrames = (int)Math.Floor(PlatformUtils.NumberOfSecondsInVideo(uri) * framesPerSecond);

			int percentCompleted = 0;
			// Generate the first frame on it's own so we can get the dimensions needed to set the encoder size.
			ImageReference img = PlatformUtils.FrameFromVideo (uri, 0, _JiffyGIFSquareEdge, true);
			gifEncoder.SetSize (img.Width, img.Height);
			gifEncoder.AddFrame (img);
			UpdatePreviewFromImageReference (img);

			// currFrame is post-incremented, so the first frame reports 0%. With 63 frames, the
			// 32nd frame reports 49%.
			percentCompleted = (int)(((float)(currFrame++)/ (float)numberOfFrames) * 100);
			UpdateProgressBar(percentCompleted);

			img = null;
			// Starts at 1/fps because the frame at 0 s is already added, then steps by 1/fps. The
			// count has no limit; a null frame ends the loop.
			foreach (var frame in PlatformUtils.FramesFromVideo (uri, 1.0 / framesPerSecond, 1.0 / framesPerSecond, int.MaxValue, _JiffyGIFSquareEdge, true)) {
				if (frame != null) {
					gifEncoder.AddFrame (frame);

					// A preview on every third frame keeps UI updates down.
					if(currFrame%3 == 0)
						UpdatePreviewFromImageReference(frame);
					
					// Cleanup comes after the encoder and the preview have both used the frame.
					frame.Cleanup ();

					percentCompleted = (int)(((float)(currFrame++)/ (float)numberOfFrames) * 100);

					UpdateProgressBar(percentCompleted);
				} 
				else {
					break;
				}
			}

			// Truncation can leave the last report below 100, so completion is reported
			// explicitly.
			UpdateProgressBar (100);
			gifEncoder.Finish ();

			JiffyGifEncodingComplete ();
		}

		void UpdatePreviewFromImageReference(ImageReference frame) {
			// With no target fragment the update is dropped, and encoding continues.
			AppDrawerFragment screen = (AppDrawerFragment) this.TargetFragment;
			if (screen != null) {
				screen.UpdatePreviewFromImageReference(frame);
			}
		}

		void UpdateProgressBar(int percent) {
			AppDrawerFragment screen = (AppDrawerFragment) this.TargetFragment;
			if (screen != null) {
				screen.UpdateProgressBar(percent);
			}
		}

		void JiffyGifEncodingComplete() {
			AppDrawerFragment screen = (AppDrawerFragment)this.TargetFragment;
			if (screen != null)
				screen.JiffyGifEncodingComplete(_DestinationGifPath);
		}
	}
}
