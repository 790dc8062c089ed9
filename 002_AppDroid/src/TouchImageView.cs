/*
 * Shows an image the user can pinch-zoom and pan. All gesture math lives in a PinchZoomHelper, and
 * the view copies the helper's DisplayMatrix into ImageMatrix after each touch, new bitmap or
 * fitting measure pass. CanScrollHorizontally reports whether the zoomed image still has room to
 * pan, so a scrolling parent can take horizontal drags at the edges.
 */
using System;

using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Views;
using Android.Widget;

namespace App.Droid
{
    public class TouchImageView : ImageView, View.IOnTouchListener
    {
        /// <summary>
        /// Set only after base disposal completes, and exposed through IsDisposed so callers can
        /// check it.
        /// </summary>
        bool _Disposed;

        PinchZoomHelper _PinchZoomHelper;
        readonly Matrix _TempMatrix = new Matrix();

        public TouchImageView(Context context) : base(context)
        {
            Initialize();
        }

        public TouchImageView(Context context, IAttributeSet attrs) : base(context, attrs)
        {
            Initialize();
        }

        void Initialize()
        {
            Clickable = true;
            _PinchZoomHelper = new PinchZoomHelper(this);
            ImageMatrix = _PinchZoomHelper.DisplayMatrix;
            // Without the Matrix scale type, ImageView ignores ImageMatrix and no zoom or pan
            // would show.
            SetScaleType(ScaleType.Matrix);
            SetOnTouchListener(this);
        }

        public override void SetImageBitmap(Bitmap bm)
        {
            if (bm != null)
            {
                // The helper is reset to the new bitmap's size before the base call, so the first
                // draw uses a matching matrix. A null bitmap keeps the old matrix and leaves the
                // view not clickable.
                _PinchZoomHelper.Reset(bm.Width, bm.Height);
                ImageMatrix = _PinchZoomHelper.DisplayMatrix;
            }
            base.SetImageBitmap(bm);
            Clickable = bm != null;
        }

        protected override void Dispose(bool disposing)
        {
            base.Dispose(disposing);
            _Disposed = true;
        }

        #region Properties

        public bool IsDisposed{get{ return _Disposed;}}


        public float MaxZoom
        {
            get
            {
                return _PinchZoomHelper.MaxScale;
            }
            set
            {
                _PinchZoomHelper.MaxScale = value;
            }
        }

        public float MinZoom
        {
            get
            {
                return _PinchZoomHelper.MinScale;
            }
            set
            {
                _PinchZoomHelper.MinScale = value;
            }
        }

        #endregion


        #region Events, overrides

        /// <summary>
        /// Returning true claims the whole gesture, so later move and up events keep reaching the
        /// detector.
        /// </summary>
        public bool OnTouch(View v, MotionEvent ev)
        {
            _PinchZoomHelper.Detector.OnTouchEvent(ev);
            ImageMatrix = _PinchZoomHelper.DisplayMatrix;
            Invalidate();
            return true;
        }

        public override bool CanScrollHorizontally(int direction)
        {
            
            var mtx = _PinchZoomHelper.DisplayMatrixValues;
            var x = Math.Abs(mtx[Matrix.MtransX]);

            // This is the displayed image width in pixels. For example, an original width of 400
            // at scale 2.5 gives 1000. In a 600-wide view with an offset of 200 and a direction of
            // 1, neither edge test fires, so the result is true.
            var scale = Math.Round(_PinchZoomHelper.Parameters.OrigWidth * _PinchZoomHelper.Parameters.SaveScale); 
            var width = _PinchZoomHelper.Parameters.ViewWidth;

            // An image narrower than the view has nothing to pan, so the parent may take the drag.
            if (scale < width) {
                return false;
            }
            if (x - direction <= 0) {   // left
                return false;
            }
            if (x + width - direction >= scale) {  // right
                return false;
            }
            return true;
        }

        protected override void OnMeasure(int widthMeasureSpec, int heightMeasureSpec)
        {
            base.OnMeasure(widthMeasureSpec, heightMeasureSpec);
            int w = MeasureSpec.GetSize(widthMeasureSpec);
            int h = MeasureSpec.GetSize(heightMeasureSpec);

            // A zero size in either direction cannot produce a useful fit, so the current matrix
            // is left as it is.
            if (w == 0 || h == 0)
            {
                // We have nothing to do
                return;
            }

            // Only the unzoomed state is refitted, so a layout pass never throws away the user's
            // current zoom.
            if (_PinchZoomHelper.Parameters.SaveScale == 1)
            {
                // If the current zoom level is the same as 'fit to screen', then we calculate the display matrix.
                Drawable d = Drawable;
                if (d == null || d.IntrinsicWidth == 0 || d.IntrinsicHeight == 0)
                {
                    // Can't do much, the view doesn't have content (yet)
                    return;
                }

                int imageWidth = d.IntrinsicWidth;
                int imageHeight = d.IntrinsicHeight;

                // The helper recomputes the fit from both view and image sizes, and the result
                // must be copied back into ImageMatrix to take effect.
                _PinchZoomHelper.SetViewSize(w, h, imageWidth, imageHeight);
                ImageMatrix = _PinchZoomHelper.DisplayMatrix;
            }
        }

        #endregion
    }
}
