/*
 * An Android ImageView that plays GIF bytes. SetGifBytes calls Cleanup, waits for any running loop
 * to finish, reads the bytes into a new GifDecoder and calls PlayAnimation. The loop then runs on
 * a pool thread, stores each decoded frame in tmpBitmap and posts UpdateResults to the UI thread
 * through DispatchAdapter. The shared _Status field controls the loop: any value other than
 * Playing ends it at its next check.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Core;
using System.Threading.Tasks;

namespace App.Droid {
    public class PureGifImageView : ImageView {
        private GifDecoder gifDecoder;
        private byte[] gifBytes;
        private Bitmap tmpBitmap;

        public PureGifImageView(Context context, IAttributeSet attrs)
            : base(context, attrs) { }

        public PureGifImageView(Context context)
            : base(context) {
            Init();
        }

        public long? ImageSize {
            get;
            set;
        }

        private void Init() {
            IsDownloadCompleted = false;
        }

        private enum AnimationStatus {
            None, Paused, Playing, Offscreen
        }

        private AnimationStatus _Status;

        public bool IsDownloadCompleted;

        public void Cleanup() {
            // The view lets go of the picture on the UI thread before its bitmap is recycled, so
            // a redraw never meets a recycled bitmap.
            var bitmap = tmpBitmap;
            new DispatchAdapter().Invoke(() => {
                if(Handle != IntPtr.Zero) SetImageDrawable(null);
                if(bitmap != null && !bitmap.IsRecycled) {
                    bitmap.Recycle();
                }
            });
            // The queued action uses the local copy, so clearing the field here still lets the old
            // bitmap be recycled.
            tmpBitmap = null;
            gifDecoder = null;
            gifBytes = null;
            ImageSize = null;
            // A loop that is still running sees this at its next status check and exits.
            _Status = AnimationStatus.None;
        }

        private void UpdateResults() {
            if(tmpBitmap != null && !tmpBitmap.IsRecycled) {
                SetImageBitmap(tmpBitmap);
            }
        }

        private Task _AnimationLoopTask = null;

        public async void SetGifBytes(byte[] bytes) {
            Cleanup();

            gifBytes = bytes;

            System.Console.WriteLine("SetGifBytes:" + bytes.Length);

            var task = _AnimationLoopTask;

            _Status = AnimationStatus.None;

            // Waiting here lets the old loop finish before a new decoder replaces the field it
            // read.
            if(task != null && !task.IsCompleted)
                await task;
            // The native view may have been released during the await.
            if(Handle == IntPtr.Zero)
                return;

            new DispatchAdapter().Invoke(() => { if(Handle != IntPtr.Zero) SetImageResource(0); });

            gifDecoder = new GifDecoder();

            // Both managed and Java out-of-memory failures drop the decoder and return before
            // PlayAnimation, so no loop starts.
            try {
                gifDecoder.Read(bytes);

            } catch(System.OutOfMemoryException e) {

                gifDecoder.DisposePrevious();
                gifDecoder = null;

                System.Console.WriteLine("Error setting gif {0}", e);
                return;

            } catch(Java.Lang.OutOfMemoryError e) {
                gifDecoder.DisposePrevious();
                gifDecoder = null;

                System.Console.WriteLine("Java error setting gif {0}", e);
                return;
            }

            PlayAnimation();

        }

        public byte[] getGifBytes() {
            return gifBytes;
        }

        public async void PlayAnimation() {
            _Status = AnimationStatus.Playing;
            // The task is kept so the next SetGifBytes can await it before starting over.
            _AnimationLoopTask = Task.Run(async () => await RunAnimationLoop());
        }

        /// <summary>
        /// Half of this value is taken off each frame's wait to allow for the UI post.
        /// </summary>
        private int _FrameDelay = 50;

        private async Task RunAnimationLoop() {
            var gifDecoder = this.gifDecoder;

            if(gifDecoder != null) {
                var n = gifDecoder.GetFrameCount();

                var dispatcher = new DispatchAdapter();

                var safe_this = this;

                // A single-frame image is decoded straight from the raw bytes and shown once, with
                // no loop.
                if(n == 1) {

                    var bytes = gifDecoder.RawBytes;
                    tmpBitmap = BitmapFactory.DecodeByteArray(bytes, 0, bytes.Length);
                    dispatcher.Invoke(() => { if(safe_this.Handle != IntPtr.Zero) safe_this.UpdateResults(); });

                } else {

                    while(true) {

                        for(var i = 0; i < n; i++) {

                            long now, next;
                            int nextDelay;

                            try {
                                tmpBitmap = gifDecoder.GetNextFrame();

                                // The status is checked after decoding but before posting, so a
                                // frame decoded after a stop is never shown.
                                if(_Status != AnimationStatus.Playing)
                                    break;

                                now = CommonUtils.CurrentTimeMillis();
                                dispatcher.Invoke(() => { if(safe_this.Handle != IntPtr.Zero) safe_this.UpdateResults(); });
                            }
                            catch(Exception ex) {
                                System.Console.WriteLine("Gif playback error {0}", ex);
                                // Any error while decoding or posting ends playback for good.
                                _Status = AnimationStatus.None;
                                break;
                            }

                            if(_Status != AnimationStatus.Playing)
                                break;

                            gifDecoder.Advance();

                            next = CommonUtils.CurrentTimeMillis();
                            nextDelay = gifDecoder.GetNextDelay();
                            // For example, a 100 ms delay with 10 ms already spent waits 100 - 10
                            // - 25 = 65 ms. The result never goes below zero.
                            nextDelay = Math.Max(0, nextDelay - (int) (next - now) - _FrameDelay / 2);
                            await Task.Delay(nextDelay);
                        }

                        // The break inside the for loop only leaves that loop, so this check is
                        // what stops the repeat.
                        if(_Status != AnimationStatus.Playing)
                            break;
                    }
                }

                // The decoder's previous frame is released once the loop has ended.
                gifDecoder.DisposePrevious();
            }
        }
    }
}
