using System;

using Android.Views;
using Android.Graphics;

using Core;
using System.Drawing;

namespace App.Droid
{
    /// <summary>
    /// Keeps one matrix that maps content into a view, lets a pinch scale it between MinScale and
    /// MaxScale, and clamps panning so the content stays covering or inside the view.
    /// </summary>
    public class PinchZoomHelper
    {
        private readonly GestureListener Listener;
        /// <summary>
        /// Held weakly so the helper does not keep the view alive after it has been detached.
        /// </summary>
        private readonly SafeWeakReference _ViewHolder;

        public PinchZoomHelper(View view)
        {
            _ViewHolder = new SafeWeakReference(view);
            Parameters = new PinchZoomParameters();
            Listener = new GestureListener(view, Parameters);
            //setup the Detector
            Detector = new PinchZoomGestureDetector(view.Context, Listener);
        }

        public PinchZoomParameters Parameters { get; private set; }
        public  PinchZoomGestureDetector Detector { get; private set;}

        public Matrix DisplayMatrix
        {
            get { return Parameters.Matrix; }
        }

        public float[] DisplayMatrixValues
        {
            get
            {
                Parameters.Matrix.GetValues(Parameters.M);
                return Parameters.M;
            }
        }

        public float DisplayScale
        {
            get
            {
                Parameters.Matrix.GetValues(Parameters.M);
                // Square root of the determinant of the 2x2 part. For a uniform scale s this gives
                // s, even if a rotation has been added; a scale of 2 gives sqrt(2*2 - 0) = 2.
                return (float) Math.Sqrt(Parameters.M[0]*Parameters.M[4] - Parameters.M[1]*Parameters.M[3]);
            }
        }

        public RectangleF Viewport
        {
            get
            {
                Matrix matrix = Parameters.Matrix;
                Matrix inverted = new Matrix();
                // A matrix with zero scale cannot be inverted; in that case the whole view size is
                // returned as the viewport.
                if (matrix.Invert(inverted))
                {
                    var corners = new float[] {
                        0f,0f,
                        Parameters.ViewWidth, Parameters.ViewHeight
                    };

                    // Maps the view's top-left and bottom-right corners back into content
                    // coordinates, so the result is the part of the content that is visible.
                    inverted.MapPoints(corners);

                    var x = corners[0];
                    var y = corners[1];
                    var w = corners[2] - corners[0];
                    var h = corners[3] - corners[1];

                    return new RectangleF(x,y,w,h);
                }
                else
                    return new RectangleF(0f, 0f, Parameters.ViewWidth, Parameters.ViewHeight);

            }
        }

        public float MinScale
        {
            get { return Parameters.MinScale; }
            set { Parameters.MinScale = value; }
        }

        public float MaxScale
        {
            get { return Parameters.MaxScale; }
            set { Parameters.MaxScale = value; }
        }

        public void Reset()
        {
            Parameters.Reset();

            // View could have been disposed by the time this is called.
            var view = _ViewHolder.Target as View;
            if (view != null)
            {
                // Make sure the pinch zoom stuff is setup
                Detector = new PinchZoomGestureDetector(view.Context, Listener);
            }
        }

        public void Reset(int newContentWidth, int newContentHeight)
        {
            // SetViewSize returns false when nothing changed. Only then does this reset the zoom
            // and zero the content size, so the next SetViewSize call sees a change and rebuilds
            // the matrix.
            if (!SetViewSize(Parameters.ViewWidth, Parameters.ViewHeight, newContentWidth, newContentHeight))
            {
                Reset();
                Parameters.ContentWidth = 0;
                Parameters.ContentHeight = 0;
            }
        }

        public bool SetViewSize(int containerWidth, int containerHeight, int contentWidth, int contentHeight)
        {
            //
            // Find the scale factor required to fit the image into the container:
            //
            var scaleByWidth = (float) containerWidth/contentWidth;
            var scaleByHeight = (float) containerHeight/contentHeight;

            // We take the smaller one as the image has two dimensions, so if we would
            // fit in one dimension, but with the other we still wouldn't be inside the
            // container, we have to scale the image further down. So we scale the image
            // by the largest amount that fits in both dimensions.
            var scale = Math.Min(scaleByWidth, scaleByHeight);

            //
            // Now figure out the required translation of the image by computing the
            // dead space based on the above scaling factor.
            //
            var deadSpaceX = containerWidth - scale*contentWidth;
            // Continuing the example: dead space is 1000 - 500 = 500 in X and 0 in Y, so 250 per
            // side in X after halving.
            var deadSpaceY = containerHeight - scale*contentHeight;

            // The dead space is spread evenly on both sides, so we can translate it by
            // half the total amount of pixels in each axis:
            deadSpaceX /= 2;
            deadSpaceY /= 2;

            // Compute the actual amount of pixels that we will cover.
            var coverageWidth = containerWidth - 2f*deadSpaceX;
            var coverageHeight = containerHeight - 2f*deadSpaceY;

            // Check to see if the origin has changed, because if it has then we need to
            // setup a new parameter tuple.
            if (Parameters.ViewWidth == containerWidth &&
                Parameters.ViewHeight == containerHeight &&
                Parameters.ContentWidth == contentWidth &&
                Parameters.ContentHeight == contentHeight)
            {
                // If the origin didn't change...
                // ...then we can just return false, which will indicate that nothing changed.
                return false;
            }

            // Otherwise we need to update our origin and the matrix:
            Parameters.Reset();
            Parameters.ViewWidth = containerWidth;
            Parameters.ViewHeight = containerHeight;

            Parameters.ContentWidth = contentWidth;
            Parameters.ContentHeight = contentHeight;

            Parameters.Matrix.SetScale(scale, scale);
            Parameters.Matrix.PostTranslate(deadSpaceX, deadSpaceY);

            // The orig width is just the newWidth as it has the same effect. But it's more
            // semantically correct to do it this way around.
            Parameters.OrigWidth = coverageWidth;
            Parameters.OrigHeight = coverageHeight;

            return true;
        }


        public static void HandlePan(PinchZoomGestureDetector detector, PinchZoomParameters p)
        {
						// When the content is no wider or taller than the view, the delta on that
						// axis is zeroed, so the content cannot be dragged along it.
						float fixTransX = GetFixDragTransX(detector, p);
						float fixTransY = GetFixDragTransY(detector, p);

						// Post the translation to the matrix:
            p.Matrix.PostTranslate(fixTransX, fixTransY);
						FixTrans(p);
        }

        public static bool HandleScale(ScaleGestureDetector detector, PinchZoomParameters p)
        {
						float mScaleFactor = detector.ScaleFactor;
						var origScale = p.SaveScale;
						p.SaveScale *= mScaleFactor;
						if (p.SaveScale > p.MaxScale)
						{
							p.SaveScale = p.MaxScale;
							// The factor is recomputed so that SaveScale times the factor lands
							// exactly on the limit. Example: SaveScale 2.5, pinch 1.4 and max 3
							// give a factor of 3/2.5 = 1.2.
							mScaleFactor = p.MaxScale / origScale;
						}
						else if (p.SaveScale < p.MinScale)
						{
							p.SaveScale = p.MinScale;
							mScaleFactor = p.MinScale / origScale;
						}

					// While the content does not fill the view on an axis, it is scaled about the
					// view centre so it stays centred. Otherwise it is scaled about the fingers.
					if (p.OrigWidth * p.SaveScale <= p.ViewWidth ||
							p.OrigHeight * p.SaveScale <= p.ViewHeight)
						{
							p.Matrix.PostScale(mScaleFactor, mScaleFactor, p.ViewWidth / 2, p.ViewHeight / 2);
						}
						else
						{
							p.Matrix.PostScale(mScaleFactor, mScaleFactor, detector.FocusX, detector.FocusY);
						}

						// Scaling about a point can push the content past the allowed edges, so
						// the translation is clamped again.
						FixTrans(p);
						return true;
        }
        public void FixTrans()
        {
        	FixTrans(Parameters);
        }

        /// <summary>
        /// Uses the current translation and OrigWidth/OrigHeight times SaveScale, so SaveScale must
        /// track the scale actually held in the matrix.
        /// </summary>
        private static void FixTrans(PinchZoomParameters p)
        {
 	 		p.Matrix.GetValues(p.M);
			
		 	var transX = p.M[Matrix.MtransX];
		 	var transY = p.M[Matrix.MtransY];

		 	var fixTransX = GetFixTrans(transX, p.ViewWidth, p.OrigWidth * p.SaveScale);
		 	var fixTransY = GetFixTrans(transY, p.ViewHeight, p.OrigHeight * p.SaveScale);

		 	if (fixTransX != 0 || fixTransY != 0)
		 	{
		 		p.Matrix.PostTranslate(fixTransX, fixTransY);
		 	}
        }

		/// <summary>
		/// Returns the shift that brings the translation back into range. Content smaller than the
		/// view must stay fully inside it, in [0, view - content]. Larger content must cover the
		/// view, in [view - content, 0].
		/// </summary>
		private static float GetFixTrans(float trans, float viewSize, float contentSize)
		{
			float minTrans, maxTrans;

			if (contentSize <= viewSize)
			{
				minTrans = 0;
				maxTrans = viewSize - contentSize;
			}
			else
			{
				minTrans = viewSize - contentSize;
				maxTrans = 0;
			}

			if (trans < minTrans)
				return -trans + minTrans;
			if (trans > maxTrans)
				return -trans + maxTrans;
			return 0;
		}

		private static float GetFixDragTransX(PinchZoomGestureDetector detector, PinchZoomParameters p)
		{
			return GetFixDragTrans(detector.DeltaX, p.ViewWidth, p.OrigWidth * p.SaveScale);
		}

		private static float GetFixDragTransY(PinchZoomGestureDetector detector, PinchZoomParameters p)
		{
			return GetFixDragTrans(detector.DeltaY, p.ViewHeight, p.OrigHeight * p.SaveScale);
		}

		private static float GetFixDragTrans(float delta, float viewSize, float contentSize)
		{
			if (contentSize <= viewSize)
			{
				return 0;
			}
			return delta;
		}

        #region Parameters

        public class PinchZoomParameters
        {
            /// <summary>
            /// Defaults: zoom from 1x (the fitted size) up to 3x.
            /// </summary>
            public PinchZoomParameters()
            {
                MinScale = 1f;
                MaxScale = 3f;

                Matrix = new Matrix();
                M = new float[9];

                Reset();
            }


            public Matrix Matrix { get; private set; }

            public float SaveScale { get; set; }

            public float MinScale { get; set; }

            public float MaxScale { get; set; }

            /// <summary>
            /// Scratch buffer for Matrix.GetValues, reused so reads do not allocate on every
            /// gesture step.
            /// </summary>
            public float[] M { get; private set; }

            public int ViewWidth { get; set; }

            public int ViewHeight { get; set; }

            public float OrigWidth { get; set; }

            public float OrigHeight { get; set; }

            public int ContentWidth { get; set; }

            public int ContentHeight { get; set; }

            /// Resets the parameters to the initial state. Typically used when
            /// you recycly a view and GL image holder
            public void Reset()
            {
                SaveScale = 1f;

                Matrix.Reset();
            }
        }
        #endregion Parameters

        #region GestureListener

        public class GestureListener : Java.Lang.Object, PinchZoomGestureDetector.IOnPinchZoomGestureListener
        {
            private readonly PinchZoomParameters _Parameters;

            // Avoid memory leaks:
            private readonly SafeWeakReference _ViewHolder;

            public GestureListener(View v, PinchZoomParameters p)
            {
                _ViewHolder = new SafeWeakReference(v);
                _Parameters = p;
            }

            #region IOnPinchZoomGestureListener Members

            public virtual void OnPan(PinchZoomGestureDetector detector)
            {
                HandlePan(detector, _Parameters);
            }

            public virtual void OnClick(PinchZoomGestureDetector detector)
            {
                // Find the view and click it.
                var v = _ViewHolder.Target as View;
                // Only views marked clickable receive the tap. A view that has been collected is
                // ignored.
                if (v != null && v.Clickable)
                {
                    v.PerformClick();
                }
            }

            #endregion IOnPinchZoomGestureListener Members

            #region ScaleGestureDetector.IOnScaleGestureListener Members

            public virtual bool OnScaleBegin(ScaleGestureDetector detector)
            {
                // Returning true is required, or the scale detector ignores the rest of the pinch.
                return true;
            }

            public virtual bool OnScale(ScaleGestureDetector detector)
            {
                return HandleScale(detector, _Parameters);
            }

            public virtual void OnScaleEnd(ScaleGestureDetector detector)
            {
            }

            #endregion ScaleGestureDetector.IOnScaleGestureListener Members
        }

        #endregion GestureListener
    }
}
