/*
 * Plays a feed audio post, with a play/stop button and a progress bar drawn as a bar whose width
 * grows inside a tracker. A click fetches the audio blob on a background task, then plays it with
 * MediaPlayer from an offset taken from the bar's current width, and runs a 50 ms loop that grows
 * the bar until the duration passes or playback is cancelled. One static cancellation source and
 * object id are shared by all instances, so only one clip plays at a time, and a new click or a
 * rebind cancels the old one. Each UI update goes through PostIfValid, which drops it if the view
 * was disposed or now shows a different post.
 */
using System;
using System.Threading;
using Android.Media;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Content;
using Core;
using System.Diagnostics;
using System.Threading.Tasks;
using static Core.FeedContentViewModel;
using Core.Util;
using Core.Messaging;
using Core.Model;
using System.IO;

namespace App.Droid.FeedContentViews
{
	public class IlbcView : RelativeLayout, IFeedPostView, IClickable
	{
		public IlbcView (Context context) : base (context)
		{
			Init ();
		}

		public IlbcView (Context context, IAttributeSet attrs) : base (context, attrs)
		{
			Init ();
		}

		public IlbcView (Context context, IAttributeSet attrs, int defStyle) : base (context, attrs, defStyle)
		{
			Init ();
		}

		public FeedPost Post { get; private set; }

		#region Layout

        private CancellationToken _RecycleCancel;
		private View _PlayButton;
		private ImageView _PlayButtonImage;
		private View _Tracker;
		private View _TrackerProgress;
		/// <summary>
		/// Clip length in milliseconds. It is reset to 0 on each SetPost, seeded from the object's
		/// Duration in seconds on click, and then replaced by the MediaPlayer's own duration once
		/// the clip is prepared.
		/// </summary>
		private double AudioDurationMs = 0;

		private void Init ()
		{
			var container = View.Inflate(Context, Resource.Layout.audio_fragment_feedview, null);
            _PlayButton = container.FindViewById<View>(Resource.Id.FeedAudioPlayStopButton);
            _PlayButtonImage = container.FindViewById<ImageView>(Resource.Id.FeedAudioPlayStopButtonImage);
			_PlayButton.Click += ClickPlay;
            _Tracker = container.FindViewById<View>(Resource.Id.FeedAudioTracker);
            _TrackerProgress = container.FindViewById<View>(Resource.Id.FeedAudioTrackerProgress);

            AddView(container);
		}

        /// <summary>
        /// Runs the action on the dispatcher only while the Java peer still exists and the view
        /// still shows the object with this id. Background loops can therefore outlive recycling
        /// without drawing onto a reused view.
        /// </summary>
        private void PostIfValid(long id, System.Action a)
        {
            var safe_this = this;
            new DispatchAdapter().Invoke(() =>
            {
                if (safe_this.Handle == IntPtr.Zero) return;
                if (safe_this.Post == null || id != safe_this.Post.LastObject.Id) return;
                a();
            });
        }


        #endregion

		private void ClickPlay (object sender, EventArgs e)
		{
			var ctx = Context as Core.Html.IContextProvider;
			var obj = Post.LastObject;
			var objId = obj.Id;
			var feedKey = Post.FeedIdentifier;

			// Duration is in seconds. For example, 3.2 becomes 3200 ms, which bounds the seekbar
			// loop until the player reports its real length.
			if (AudioDurationMs <= 0 && obj.Duration > 0) {
				AudioDurationMs = (int)(obj.Duration * 1000);
			}

			// if playing, stop and keep going unless we're stopping the one playing
			var lastInstanceThreadCancellationTokenSource = _CurrentlyPlayingCancellationSource;
			// Cancelling stops whatever clip is playing in any instance. Clicking the clip that is
			// already playing ends here, so the button works as a stop toggle.
			if (lastInstanceThreadCancellationTokenSource != null) {
				lastInstanceThreadCancellationTokenSource.Cancel ();
                if (objId == _CurrentlyPlayingObj) {
					return;
                }
			}

			var instanceCancellationSource = new CancellationTokenSource ();
			_CurrentlyPlayingCancellationSource = instanceCancellationSource;
            _CurrentlyPlayingObj = objId;

			int msOffset = 0;
			// The bar is read as a resume point. For example, a 10000 ms clip with the bar at 50
			// of 200 px starts 2500 ms in. A full or zero-width tracker gives offset 0, which also
			// avoids dividing by zero.
			if (_TrackerProgress.Width < _Tracker.Width) {
				msOffset = (int)(AudioDurationMs * ((float)_TrackerProgress.Width / (float)_Tracker.Width));
			}

			Task.Run (async delegate {
				await AppSupport.Shared.GarteviaClient.GetBlobPathAndRelease(
					feedKey,
					obj.AudioHash,
					id => {},
					path => {
						PlayAudio (path, obj.MimeType, instanceCancellationSource.Token, msOffset);
						DoSeekbarLoop (objId, instanceCancellationSource.Token);
					},
					e1 => {}
				);
			}).IgnoreExceptions();
		}

        #region Layout

		private void LayoutView ()
		{
            _PlayButtonImage.SetImageResource(Resource.Drawable.audio_play_button);
		}

		#endregion
		
		private bool _Registered;
        private MediaPlayer _ActiveMediaPlayer = null;

		private void DoSeekbarLoop (long objId, CancellationToken cancellationToken)
		{
			var stopWatch = new Stopwatch ();

			Task.Run (async delegate {
				stopWatch.Start ();
                PostIfValid(objId, () => _PlayButtonImage.SetImageResource(Resource.Drawable.audio_stop_button));

				while (true) {
					var elapsed = stopWatch.ElapsedMilliseconds;
					// The loop ends on whichever comes first, cancellation or elapsed time
					// reaching the duration. If AudioDurationMs is still 0, the loop ends on its
					// first pass.
					if (elapsed >= AudioDurationMs || cancellationToken.IsCancellationRequested) {
						stopWatch.Stop ();
						if (!cancellationToken.IsCancellationRequested) {
                            PostIfValid(objId, () =>
                            {
                                _TrackerProgress.LayoutParameters.Width = _Tracker.Width;
                                _TrackerProgress.RequestLayout();
                            });
						} else {
                            PostIfValid(objId, () =>
                            {
                                _TrackerProgress.LayoutParameters.Width = 0;
                                _TrackerProgress.RequestLayout();
                            });
						}
						// After 100 ms the shared playing id is cleared only if it still names
						// this clip, so a clip started meanwhile keeps its marker. The bar and
						// button are then reset.
						DispatchAfter (100, () => {
						    if (objId == _CurrentlyPlayingObj)
                                _CurrentlyPlayingObj = -1; //nothing is playing
                            PostIfValid(objId, () => {
                                _TrackerProgress.LayoutParameters.Width = 0;
                                _TrackerProgress.RequestLayout();
                                _PlayButtonImage.SetImageResource(Resource.Drawable.audio_play_button);
                            });
						});
						break;
					}

					PostIfValid(objId, () => {
						if (AudioDurationMs > 0) {
							// For example, 1500 ms elapsed of 3000 ms gives 0.5, so on a 200 px
							// tracker the bar is 100 px wide. The value is capped at 1 in case the
							// timer overshoots.
							float progress = (float)(elapsed / AudioDurationMs);
							if (progress > 1) {
								progress = 1;
							}
							_TrackerProgress.LayoutParameters.Width = (int)(_Tracker.Width * progress);
							_TrackerProgress.RequestLayout();
						}
					});

					await Task.Delay (50);
				}
			}).IgnoreExceptions();
		}

        public void OnClick (View clicked) {
        }

		public void RegisterDispose (OmletBitmapTracker tracker)
		{
			if (!_Registered) {
                _Registered = true;
                tracker.RegisterDispose(_PlayButton);
                tracker.RegisterDispose(_PlayButtonImage);
				tracker.RegisterDispose (_Tracker);
				tracker.RegisterDispose (_TrackerProgress);
			}
		}

        /// <summary>
        /// The click handler is unhooked first. The shared source is then cancelled, which stops
        /// any clip that is playing, even one started from another instance.
        /// </summary>
        protected override void Dispose (bool disposing)
        {
			_PlayButton.Click -= ClickPlay;

            if (_CurrentlyPlayingCancellationSource != null)
            {
                _CurrentlyPlayingCancellationSource.Cancel();
            }

            base.Dispose(disposing);
        }
       
		public void SetPost(FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker, ViewRecycler recycler) 
		{
			RegisterDispose (tracker);
			_RecycleCancel = cancel;
			Post = post;
			_TrackerProgress.LayoutParameters.Width = 0;
			// The duration is cleared so the next click seeds it again from the newly bound
			// object.
			AudioDurationMs = 0;
			LayoutView ();

			// Binding any instance cancels the shared source, so scrolling a new audio post into
			// place stops the current playback.
			var instanceCancellationSource = _CurrentlyPlayingCancellationSource;
			if (instanceCancellationSource != null) {
				instanceCancellationSource.Cancel ();
			}

			cancel.Register (delegate {
				Post = null;
			});
		}

        private void PlayIlbc(Core.Util.CafAudioFormat caff, CancellationToken cancellationToken, int msOffset) {
            var streamType = Android.Media.Stream.Music;
            var audioManager = (AudioManager)Context.GetSystemService(Context.AudioService);
            var currentVol = audioManager.GetStreamVolume(streamType);
            var maxVol = audioManager.GetStreamMaxVolume(streamType);
            // Below 15% of the music stream's maximum, the volume is set to its own current value
            // with ShowUi, which shows the volume control without changing the level. For example,
            // 2 of 15 is about 13%.
            if ((float)currentVol / maxVol < 0.15)
                audioManager.SetStreamVolume(streamType, currentVol, VolumeNotificationFlags.ShowUi);

            PlatformUtils.PlayIlbc(caff, cancellationToken, msOffset);
        }

        /// <summary>
        /// On cancel the player is stopped if it is still playing, then released. The field
        /// is cleared only if a newer player has not already replaced it.
        /// </summary>
        private void PlayAudio(string filePath, string mimeType, CancellationToken cancellationToken, int msOffset) {
            // The player is stored in the field before its cancel callback is registered, and the
            // callback compares against the field so that it clears only its own player.
            _ActiveMediaPlayer = GetPlayAudioMediaPlayer(filePath, msOffset);
            var mp = _ActiveMediaPlayer;
            if (mp != null) {
                cancellationToken.Register(() =>
                {
                    if (mp.IsPlaying) {
                        mp.Stop();
                    }
                    mp.Release();
                    if (mp == _ActiveMediaPlayer) {
                        _ActiveMediaPlayer = null;
                    }
                });
            }
        }

        private MediaPlayer GetPlayAudioMediaPlayer(string filePath, int msOffset)
        {
            try {
                var streamType = Android.Media.Stream.Music;
                var audioManager = (AudioManager)Context.GetSystemService(Context.AudioService);
                var currentVol = audioManager.GetStreamVolume(streamType);
                var maxVol = audioManager.GetStreamMaxVolume(streamType);
                if ((float)currentVol / maxVol < 0.15)
                    audioManager.SetStreamVolume(streamType, currentVol, VolumeNotificationFlags.ShowUi);

                var fileJava = new Java.IO.File(filePath);
                // The length comes from Available() and the player reads through the stream's
                // descriptor. The stream is closed right after SetDataSource, and Prepare runs
                // synchronously on this background thread.
                var fisJava = new Java.IO.FileInputStream(fileJava);
                long length = fisJava.Available();
                var fileDescrJava = fisJava.FD;

                var mp = new MediaPlayer();
                mp.SetAudioStreamType(streamType);
                mp.SetDataSource(fileDescrJava, 0, length);
                fisJava.Close();
                mp.Prepare();
    			AudioDurationMs = mp.Duration;
                // A negative duration, reported when the length is unknown, is clamped to 0, which
                // makes the seekbar loop end at once.
                if (AudioDurationMs < 0) {
                    AudioDurationMs = 0;
                }
                mp.SeekTo(msOffset);
                mp.Start();
                return mp;
            }
            catch (Exception exc) {
                Logger.WriteLine("Audio playback error: {0}", exc);
            }

            // Any setup failure is logged and turned into null, so PlayAudio registers no cancel
            // callback, although the seekbar loop still starts.
            return null;
        }


        /// <summary>
        /// These fields are static and shared by every instance: the source for the clip playing
        /// now and its object id, with -1 meaning nothing is playing.
        /// </summary>
        private static CancellationTokenSource _CurrentlyPlayingCancellationSource = null;
        private static long _CurrentlyPlayingObj = -1;
        private async void DispatchAfter(int delay, Action action)
        {
            // ConfigureAwait(false) lets the action run on a pool thread, so callers route any
            // view changes through PostIfValid.
            await Task.Delay(delay).ConfigureAwait(false);
            action();
        }
	}
}
