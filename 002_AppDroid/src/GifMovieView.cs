/*
 * Plays an animated GIF decoded as an Android Movie, scaled down to fit the measured space and
 * centered. OnMeasure works out a single scale from the movie size and the measure specs, OnLayout
 * turns the leftover space into centering offsets, and OnDraw draws the frame for the current
 * time. While not paused, each draw advances the time from the uptime clock and schedules the next
 * frame, but only while mVisible is true. The visibility and screen callbacks update that flag and
 * restart the loop. Setting a new movie or path resets the timing and requests a new layout.
 */
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Content;
using Android.OS;
using System;

namespace App.Droid
{
    internal class GifMovieView : View
    {
        /// <summary>
        /// Used when the movie reports a duration of 0, so the modulo in UpdateAnimationTime never
        /// divides by zero.
        /// </summary>
        private const int DEFAULT_MOVIEW_DURATION = 1000;

        private Movie _Movie;
        /// <summary>
        /// The uptime in milliseconds at which the movie's time 0 would have played; 0 means
        /// playback has not started.
        /// </summary>
        private long _MovieStart;
        /// <summary>
        /// The position in the movie, in milliseconds, of the frame to draw.
        /// </summary>
        private int _CurrentAnimationTime;

        /// <summary>
        /// Centering offsets in view pixels, set in OnLayout.
        /// </summary>
        private float _Left;

        private float _Top;
        /// <summary>
        /// The factor applied to the movie, never above 1: large movies shrink and small ones keep
        /// their size.
        /// </summary>
        private float mScale;

        private int mMeasuredMovieWidth;

        private int mMeasuredMovieHeight;

        private volatile bool _Paused;

        public GifMovieView(Context context) : this(context, null)
        {
        }

        public GifMovieView(Context context, IAttributeSet attrs) : this(context, attrs, 0)
        {
        }

        /// True if this view is currently visible to the user, either partially or
        /// completely. This is true when all parents are visible AND the window
        /// itself is not minimized, AND the screen is not locked.
        private bool mVisible = true;

        public GifMovieView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
        {
            SetViewAttributes(context, attrs, defStyle);
        }

        /// <summary>
        /// Movie drawing goes through a software layer on API 11 and later; SetLayerType does not
        /// exist before Honeycomb.
        /// </summary>
        private void SetViewAttributes(Context context, IAttributeSet attrs, int defStyle)
        {

            /**
             * setting the layer type
             * 
             */

            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb)
            {
                SetLayerType(LayerType.Software, null);
            }
        }

        public void Reset()
        {
            _Movie = null;
            _MovieStart = 0;
            _CurrentAnimationTime = 0;
        }

        /// <summary>
        /// Async void, so the caller gets no completion or error. Reset runs at once, so nothing is
        /// drawn until decoding finishes, and a null path leaves no movie and the minimum measured
        /// size.
        /// </summary>
        public async void SetMoviePath(String path)
        {
            Reset();
            if (path != null)
            {
                _Movie = await Movie.DecodeFileAsync(path);
            }
            RequestLayout();
        }

        public Movie Movie
        {
            set
            {
                this.Reset();
                _Movie = value;
                RequestLayout();
            }
            get
            {
                return _Movie;
            }
        }

        /// <summary>
        /// While paused, this shows the given frame; unpausing later continues playback from it.
        /// </summary>
        public void SetMovieTime(int time)
        {
            _CurrentAnimationTime = time;
            Invalidate();
        }

        public bool Paused
        {
            set
            {
                _Paused = value;
                if (!_Paused)
                {
                    // Backdates the start so playback resumes where it stopped: if it paused at
                    // 700 ms, the next draw computes now minus start as 700 plus the time since
                    // resuming.
                    _MovieStart = SystemClock.UptimeMillis() - _CurrentAnimationTime;
                }
                Invalidate();
            }
            get
            {
                return _Paused;
            }
        }

        /// <summary>
        /// Example: a 400x200 movie in an AtMost 200x300 spec gives scaleH 2 and scaleW 1, so
        /// mScale is 1/2 = 0.5 and the view measures 200x100. An Unspecified mode puts no limit on
        /// that axis.
        /// </summary>
        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            if (_Movie != null)
            {
                var movieWidth = _Movie.Width();
                var movieHeight = _Movie.Height();

                /*
                 * Calculate horizontal scaling
                 */
                float scaleH = 1f;
                var measureModeWidth = MeasureSpec.GetMode(widthMeasureSpec);

                if (measureModeWidth != MeasureSpecMode.Unspecified)
                {
                    int maximumWidth = MeasureSpec.GetSize(widthMeasureSpec);
                    if (movieWidth > maximumWidth)
                    {
                        scaleH = (float)movieWidth / (float)maximumWidth;
                    }
                }

                /*
                 * calculate vertical scaling
                 */
                float scaleW = 1f;
                var measureModeHeight = MeasureSpec.GetMode(heightMeasureSpec);

                if (measureModeHeight != MeasureSpecMode.Unspecified)
                {
                    var maximumHeight = MeasureSpec.GetSize(heightMeasureSpec);
                    if (movieHeight > maximumHeight)
                    {
                        scaleW = (float)movieHeight / (float)maximumHeight;
                    }
                }

                /*
                 * calculate overall scale
                 */

                mScale = 1f / System.Math.Max(scaleH, scaleW);

                mMeasuredMovieWidth = (int)(movieWidth * mScale);
                mMeasuredMovieHeight = (int)(movieHeight * mScale);
                SetMeasuredDimension(mMeasuredMovieWidth, mMeasuredMovieHeight);
            }
            else
            {
                /*
                 * No movie set, just set minimum available size.
                 */
                SetMeasuredDimension(SuggestedMinimumWidth, SuggestedMinimumHeight);
            }
        }

        /// <summary>
        /// Example: a view 300 pixels wide holding a measured movie width of 200 gives _Left 50.
        /// </summary>
        protected override void OnLayout(bool changed, int l, int t, int r, int b)
        {
            base.OnLayout(changed, l, t, r, b);
            /*
             * Calculate left and top offsets
             */
            _Left = ((Width - mMeasuredMovieWidth) / 2f);
            _Top = ((Height - mMeasuredMovieHeight) / 2f);

            // Sets the starting visibility; later changes arrive through the visibility callbacks
            // below.
            mVisible = Visibility == ViewStates.Visible;
        }

        protected override void OnDraw(Canvas canvas)
        {
            if (_Movie != null)
            {

                // Only the playing branch schedules another draw, so a paused view redraws only
                // when something else invalidates it, such as Paused or SetMovieTime.
                if (!_Paused)
                {
                    UpdateAnimationTime();
                    DrawMovieFrame(canvas);
                    InvalidateView();
                }
                else
                {
                    DrawMovieFrame(canvas);
                }
            }
        }

        /// <summary>
        /// Stops the frame loop while hidden. On API 16 and later, PostInvalidateOnAnimation ties
        /// the next draw to the display's next frame.
        /// </summary>
        private void InvalidateView()
        {
            if (mVisible)
            {
                if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBean)
                {
                    PostInvalidateOnAnimation();
                }
                else
                {
                    Invalidate();
                }
            }
        }

        private void UpdateAnimationTime()
        {
            var now = SystemClock.UptimeMillis();

            if (_MovieStart == 0)
            {
                /*
                 * first time
                 */
                _MovieStart = now;
            }

            var duration = _Movie.Duration();

            if (duration == 0)
            {
                duration = DEFAULT_MOVIEW_DURATION;
            }

            // Example: a duration of 1000 and 2500 ms since the start give a frame time of 500, so
            // playback loops.
            _CurrentAnimationTime = (int)((now - _MovieStart) % duration);
        }

        private void DrawMovieFrame(Canvas canvas)
        {
            _Movie.SetTime(_CurrentAnimationTime);

            canvas.Save(SaveFlags.Matrix);

            canvas.Scale(mScale, mScale);

            // The offsets are divided by mScale because the canvas is already scaled: with _Left
            // 50 and mScale 0.5, the movie is drawn at 100, which lands at 50 on screen.
            _Movie.Draw(canvas, _Left / mScale, _Top / mScale);

            canvas.Restore();
        }

        public override void OnScreenStateChanged(ScreenState screenState)
        {
            base.OnScreenStateChanged(screenState);
            // Turning the screen off stops the frame loop, and turning it on restarts it through
            // InvalidateView.
            mVisible = screenState == ScreenState.On;
            InvalidateView();
        }

		protected override void OnVisibilityChanged(View changedView, ViewStates visibility)
		{
			base.OnVisibilityChanged(changedView, visibility);
			mVisible = visibility == ViewStates.Visible;
			InvalidateView();
		}

		protected override void OnWindowVisibilityChanged(ViewStates visibility)
		{
			base.OnWindowVisibilityChanged(visibility);
			mVisible = visibility == ViewStates.Visible;
			InvalidateView();
		}
    }
}
