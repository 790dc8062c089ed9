/*
 * Lets the user paint a mask over a bitmap and cut that masked region out, with pinch zoom.
 * EraseLayout is a FrameLayout that holds a full-size EraseView. It sends one-finger touches to
 * EraseView for drawing. Once a second finger lands, it takes over the gesture, feeds it to
 * PinchZoomHelper, and pushes the helper's matrix and scale into EraseView. EraseView maps touches
 * into bitmap pixels and builds a path, which OnDraw paints into a mask bitmap and a border
 * bitmap. eraseBg, getResultBitmap and getCenterResultBitmap combine the source bitmap with those
 * two bitmaps to produce an outlined cut-out.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Graphics.Drawables;
using App.Droid;

namespace App.Editor
{
	public class EraseLayout : FrameLayout
	{
		private PinchZoomHelper _PinchZoomHelper;
		public EraseView _EraseView;
		private Drawable _toEditDrawable;

		public EraseLayout(Context context, IAttributeSet attrs, Drawable toEditDrawable) : base(context, attrs)
		{
			AllowPinchZoom = true;
			_PinchZoomHelper = new PinchZoomHelper (this); 

			// The helper's zoom is bounded between a scale of 0.95 and 8.
			_PinchZoomHelper.MaxScale = 8;
			_PinchZoomHelper.MinScale = 0.95f;

			_toEditDrawable = toEditDrawable;
			// The child gets null attributes and fills this layout. The same drawable is kept in
			// _toEditDrawable so that resizes can pass its intrinsic size to the helper.
			_EraseView = new EraseView (context, null, toEditDrawable);
			_EraseView.LayoutParameters = new LayoutParams (LayoutParams.MatchParent, LayoutParams.MatchParent);
			AddView (_EraseView);
		}

		public bool AllowPinchZoom
		{
			get;
			set;
		}

		/// <summary>
		/// Set once a multi-finger gesture has been taken over, and cleared only on Up or Cancel.
		/// Until then every event, even after fingers lift back to one, stays with the zoom
		/// handling here.
		/// </summary>
		private bool _Zooming;
		public override bool OnInterceptTouchEvent (MotionEvent ev)
		{
			// With zoom off, nothing is intercepted, so every touch reaches EraseView as drawing
			// input.
			if(!AllowPinchZoom)
			{
				return false;
			}

			var action = ev.Action & MotionEventActions.Mask;

			if (action == MotionEventActions.Up || action == MotionEventActions.Cancel) {
				_Zooming = false;
				return false;
			}

			if (_Zooming) {
				return true;
			}

			if (ev.PointerCount > 1) {
				_Zooming = true;
				// The event is relabelled as Down before the detector sees it, so the detector
				// starts a fresh gesture mid-stream. Returning true then routes the rest of the
				// gesture to OnTouchEvent here instead of to EraseView.
				ev.Action = MotionEventActions.Down;
				_PinchZoomHelper.Detector.OnTouchEvent (ev);
				return true;
			}

			// Single-finger events fall through to EraseView.
			return false;
		}

		public override bool OnTouchEvent (MotionEvent e)
		{
			var action = e.Action & MotionEventActions.Mask;

			if (action == MotionEventActions.Up || action == MotionEventActions.Cancel) {
				_Zooming = false;
			}            

			_PinchZoomHelper.Detector.OnTouchEvent (e);
			// After each event, the helper's current matrix and scale go to EraseView, which
			// rescales its brush widths to match before the redraw.
			_EraseView.SetDisplayParameters (_PinchZoomHelper.DisplayMatrix, _PinchZoomHelper.DisplayScale);
			InvalidateCanvas ();
			return true;
		}


		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure (widthMeasureSpec, heightMeasureSpec);

			var width = MeasureSpec.GetSize (widthMeasureSpec);
			var height = MeasureSpec.GetSize (heightMeasureSpec);

			if (width == 0 || height == 0) {
				return;
			}
		}

		protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
			// The helper receives both the view size and the drawable's intrinsic size. Its
			// resulting matrix then replaces the fit matrix EraseView computes for itself.
			_PinchZoomHelper.SetViewSize(w, h, _toEditDrawable.IntrinsicWidth, _toEditDrawable.IntrinsicHeight);

			_EraseView.SetDisplayParameters (_PinchZoomHelper.DisplayMatrix, _PinchZoomHelper.DisplayScale);
		}
		private void SetDimensions()
		{
			_PinchZoomHelper.SetViewSize(Width, Height, _toEditDrawable.IntrinsicWidth, _toEditDrawable.IntrinsicHeight);
			_EraseView.SetDisplayParameters (_PinchZoomHelper.DisplayMatrix, _PinchZoomHelper.DisplayScale);
		}
		private void InvalidateCanvas()
		{
			_EraseView.Invalidate ();
		}


/// <summary>
/// Keeps three same-size bitmaps: bm from the drawable, bmpShow holding the painted mask, and
/// bmpBorder holding a white copy of the same strokes. The two canvases write into the latter two.
/// Because stroke coordinates are in bm's pixel space, one matrix places all three consistently on
/// screen.
/// </summary>
public class EraseView : View 
{

		/// <summary>
		/// The minimum movement on either axis, in bitmap pixels after inverse mapping, before a
		/// move extends the stroke.
		/// </summary>
		private static float TOUCH_TOLERANCE = 4.0f;

		DisplayMetrics metrics;
		private float mX, mY;//Record the local variable of touching points

		/// <summary>
		/// The flag set by eraseBg makes the next OnDraw render the cut-out. The flag set by resume
		/// makes the next draw skip the current path. OnDraw clears each flag after one use.
		/// </summary>
		private int eraseFlag = 0;//Wipe 
		private int resumeFlag = 0;//Recovery work or not

		private Path mPath;
		private Paint mPaintErase;//rubber
		private Paint mPaintShow;
		private Paint mPaintBorder;

		private Bitmap bm;
		private Bitmap bmpShow;
		private Bitmap bmpBorder;

		private Canvas canvasShow;
		private Canvas canvasBorder;

		private RectF src;
		private RectF dst;
		private Matrix fitMatrix;
		private Matrix testMatrix;
		private float scaleX;
		private float scaleY;

		/// <summary>
		/// The bounding box of raw view-coordinate touch positions taken in pen mode. A left and
		/// top of zero both mean unset, and resetBg zeroes all four.
		/// </summary>
		public float eraseLeft = 0f;
		public float eraseTop = 0f;
		public float eraseRight = 0f;
		public float eraseBottom = 0f;


		private string TAG = "EraseView";
		private int _BrushSize;
		/// <summary>
		/// Used as the on-screen inset, the outline radius in make_edge, and the padding in
		/// getShowRect.
		/// </summary>
		private readonly int EDGE_BORDER_SIZE = 5;//The edge size

		private Drawable toEditDrawable;

		//Several common constructor

		public EraseView(Context context) 
			: base(context)
		{
			Initialize();
		}

		public EraseView(Context context, IAttributeSet attrs) 
			: base(context, attrs)
		{
			Initialize();
		}

		public EraseView(Context context, IAttributeSet attrs, int defStyle) 
			: base(context, attrs, defStyle)
		{
			Initialize();
		}

		public EraseView(Context context, IAttributeSet attrs, Drawable toEditDrawable) 
			: base(context, attrs)
		{
			// The drawable must be a BitmapDrawable or the cast below throws. The paints' stroke
			// width here comes from the brushSize field initializer, 100, which C# runs before
			// this body.
			metrics = context.Resources.DisplayMetrics;

			mPath = new Path();
			mPaintShow = new Paint();
			mPaintShow.SetARGB (255, 127, 214, 247);
			mPaintShow.SetStyle (Paint.Style.Stroke);
			mPaintShow.StrokeJoin = Paint.Join.Round;
			mPaintShow.StrokeCap = Paint.Cap.Round;
			mPaintShow.StrokeWidth = brushSize;

			mPaintBorder = new Paint();
			mPaintBorder.Color = Color.White;
			mPaintBorder.SetStyle (Paint.Style.Stroke);
			mPaintBorder.StrokeJoin = Paint.Join.Round;
			mPaintBorder.StrokeCap = Paint.Cap.Round;
			mPaintBorder.StrokeWidth = brushSize;

			mPaintErase = new Paint();
			mPaintErase.Color = Color.White;
			mPaintErase.SetStyle (Paint.Style.Stroke);
			mPaintErase.StrokeJoin = Paint.Join.Round;
			mPaintErase.StrokeCap = Paint.Cap.Round;
			mPaintErase.StrokeWidth = brushSize; 

			this.toEditDrawable = toEditDrawable;
			bm = ((BitmapDrawable)toEditDrawable).Bitmap;
			// Both overlays start fully transparent and match bm's size, so a path in bm
			// coordinates lands at the same pixels in each.
			bmpShow = Bitmap.CreateBitmap (bm.Width, bm.Height, Bitmap.Config.Argb8888);
			bmpBorder = Bitmap.CreateBitmap (bm.Width, bm.Height, Bitmap.Config.Argb8888);

			canvasShow = new Canvas ();
			canvasShow.SetBitmap (bmpShow);

			canvasBorder = new Canvas ();
			canvasBorder.SetBitmap (bmpBorder);
		}

		/// <summary>
		/// 1 selects the pen, which adds to the mask, and 0 the eraser, which removes from it.
		/// </summary>
		private int penFlag = 1;//brush 

		private int brushSize = 100;//Brush side length
		private int borderSize = 40;//The border width of 40


		private void Initialize()
		{
			//Do nothing
		}

		protected override void OnDraw (Canvas canvas)
		{
			// The image is shown with the mask overlaid, but without drawing mPath again.
			if (resumeFlag == 1) {
				canvas.DrawBitmap (bm, fitMatrix, null);
				canvas.SaveLayerAlpha (0, 0, canvas.Width, canvas.Height, 128, SaveFlags.HasAlphaLayer);
				canvas.DrawBitmap (bmpShow, fitMatrix, null);
				canvas.Restore ();
				resumeFlag = 0;
				return;
			}
			if (eraseFlag == 0) {
				if (penFlag == 1) {

					// Each draw paints the current path into both overlays, so strokes persist in
					// those bitmaps. The mask is then shown over bm through a layer at alpha 128,
					// roughly half opacity.
					canvasShow.DrawPath (mPath, mPaintShow);
					canvasBorder.DrawPath (mPath, mPaintBorder);

					canvas.DrawBitmap(bm, fitMatrix, null);
					canvas.SaveLayerAlpha (0, 0, canvas.Width, canvas.Height, 128, SaveFlags.HasAlphaLayer);
					canvas.DrawBitmap (bmpShow, fitMatrix, null);
					canvas.Restore ();

				} else {
					// The first pass makes the stroke area opaque. The SrcOut pass then keeps
					// source times one minus destination alpha, which is zero there, so the stroke
					// area becomes transparent. Without the first pass, areas that were empty
					// would turn white instead of staying clear.
					canvasShow.DrawPath (mPath, mPaintErase);
					mPaintErase.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.SrcOut) );
					canvasShow.DrawPath (mPath, mPaintErase);
					mPaintErase.SetXfermode (null);

					canvasBorder.DrawPath (mPath, mPaintErase);
					mPaintErase.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.SrcOut) );
					canvasBorder.DrawPath (mPath, mPaintErase);
					mPaintErase.SetXfermode (null);

					canvas.DrawBitmap(bm, fitMatrix, null);
					canvas.SaveLayerAlpha (0, 0, canvas.Width, canvas.Height, 128, SaveFlags.HasAlphaLayer);
					canvas.DrawBitmap (bmpShow, fitMatrix, null);
					canvas.Restore ();
				}
			} else {
				// DstIn keeps bm's pixels only where bmpShow is opaque. DstOver then slips the
				// border stamps from make_edge behind that cut-out, forming an outline.
				canvas.DrawBitmap(bm, 
					fitMatrix,
					mPaintShow);
				mPaintShow.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.DstIn) );
				canvas.DrawBitmap(bmpShow, 
					fitMatrix, 
					mPaintShow);
				mPaintShow.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.DstOver) );
				make_edge (canvas, EDGE_BORDER_SIZE);
				mPaintShow.SetXfermode (null);
				eraseFlag = 0;

			}
		}

		private double DegreeToRadian(double angle)  
		{  
			return Math.PI * angle / 180.0;  
		}  

		/// <summary>
		/// Stamps bmpBorder 33 times around a circle of radius r, in 11° steps from 0° to 352°.
		/// Each Translate moves by the difference from the previous point, so the total offset at
		/// step i is r·(cos, sin) of 11i°. For example, with r = 5 the offset at i = 0 is (5, 0).
		/// </summary>
		private void make_edge(Canvas canvas, int r, Matrix mMatrix = null) 
		{
			double angle = 11.0;
			double degree = 0.0;
			double radian = DegreeToRadian (degree);
			double cur_x = 0.0;
			double cur_y = 0.0;
			double prev_x = 0.0;
			double prev_y = 0.0;
			float translate_x = 0.0f;
			float translate_y = 0.0f;

			for (int i = 0; i < 33; i++) {

				degree = angle * i;
				radian = DegreeToRadian (degree);
				prev_x = cur_x;
				prev_y = cur_y;
				cur_x = r * Math.Cos (radian);
				cur_y = r * Math.Sin (radian);
				translate_x = (float)(cur_x - prev_x);
				translate_y = (float)(cur_y - prev_y);
				canvas.Translate (translate_x, translate_y);
				if (mMatrix == null) {
					// When no matrix is passed, the on-screen fitMatrix is used.
					mMatrix = fitMatrix;
				}
				canvas.DrawBitmap (bmpBorder, mMatrix, mPaintShow);

			}  

		}  

		protected override void OnSizeChanged (int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);
			// Fits bm centered, with its aspect ratio kept, into the view inset by 5 px per side.
			// For a 1010×510 view and a 500×500 bitmap, scaleX is 2 and scaleY is 1.
			src = new RectF (0, 0, bm.Width, bm.Height); //original area
			dst = new RectF (EDGE_BORDER_SIZE, EDGE_BORDER_SIZE, w - EDGE_BORDER_SIZE, h - EDGE_BORDER_SIZE);// Target area
			fitMatrix = new Matrix ();
			fitMatrix.SetRectToRect (src, dst, Matrix.ScaleToFit.Center);
			scaleX = (float)(w - EDGE_BORDER_SIZE * 2) / (float)bm.Width; 
			scaleY = (float)(h - EDGE_BORDER_SIZE * 2) / (float)bm.Height; 
		}

		protected override void OnMeasure (int widthMeasureSpec, int heightMeasureSpec)
		{
			base.OnMeasure (widthMeasureSpec, heightMeasureSpec);
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
			// bm is the Bitmap taken from the drawable, so recycling it here also leaves the
			// drawable's bitmap unusable.
			if (bm != null && !bm.IsRecycled) {
				bm.Recycle();
				bm = null;
			}
			if (bmpShow != null && !bmpShow.IsRecycled) {
				bmpShow.Recycle();
				bmpShow = null;
			}
			if (bmpBorder != null && !bmpBorder.IsRecycled) {
				bmpBorder.Recycle();
				bmpBorder = null;
			}
		}

		public float getRatio()
		{
			float ratio;
			// The smaller factor is the uniform scale that Center fitting applies. For a scaleX of
			// 2 and a scaleY of 1, this returns 1.
			if (scaleX < scaleY) {
				ratio = scaleX;
			} else {
				ratio = scaleY;
			}
			return ratio;
		}

		private void touch_start(float x, float y) 
		{
			mPath.Reset();
			mPath.MoveTo(x, y);
			mX = x;
			mY = y;
		}

		private void touch_move(float x, float y) 
		{
			var dx = Math.Abs (x - mX);
			var dy = Math.Abs (y - mY);
			if (dx >= TOUCH_TOLERANCE || dy >= TOUCH_TOLERANCE) 
			{
				// Ends each segment at the midpoint, with the previous point as control, to smooth
				// the curve. For example, going from mX=10 to x=20 ends the segment at 15.
				mPath.QuadTo(mX, mY, (x + mX)/2, (y + mY)/2);	
				mX = x;
				mY = y;
			}
		} 

		private void touch_up() 
		{
			mPath.LineTo(mX, mY);
			// Clearing the path leaves the following draws with nothing new to paint. Earlier
			// draws have already written the stroke into the overlay bitmaps.
			mPath.Reset();
		}

		public override bool OnTouchEvent(MotionEvent e) 
		{

			// Inverting the current display matrix turns screen touches into bm pixel coordinates
			// for the path.
			var inverseM = new Matrix ();
			fitMatrix.Invert (inverseM);

			var pos = new []{ e.GetX (), e.GetY () };
			inverseM.MapPoints (pos);

			float x = pos [0];
			float y = pos [1];

			switch (e.Action) 
			{
			case MotionEventActions.Down:
				touch_start(x, y);
				Invalidate();
				break;
			case MotionEventActions.Move:
				touch_move(x, y);
				Invalidate();
				break;
			case MotionEventActions.Up:
			case MotionEventActions.Cancel:
				touch_up();
				Invalidate();


				break;  
			}  

			if (penFlag == 1) {

				if (eraseLeft == 0f && eraseTop == 0f) {
					eraseLeft = e.GetX ();
					eraseTop = e.GetY ();
				}
				if (e.GetX () > eraseRight) {
					eraseRight = e.GetX ();
				} else if (e.GetX () < eraseLeft) {
					eraseLeft = e.GetX ();
				}
				if (e.GetY () > eraseBottom) {
					eraseBottom = e.GetY ();
				} else if (e.GetY () < eraseTop) {
					eraseTop = e.GetY ();
				}
			}
			return true;
		}

		public RectF getShowRect()
		{
			// Finds the bounds of non-zero mask pixels, pads them by 5 and clamps them to the
			// bitmap. Mask columns 100–200 in a 500-wide bitmap give a left of 95 and a right of
			// 205. With an empty mask, left starts at the width and right at 0, so the result has
			// left greater than right.
			int left = bmpShow.Width;
			int top = bmpShow.Height;
			int right = 0;
			int bottom = 0;
			int[] pxs = new int[bmpShow.Width * bmpShow.Height];
			bmpShow.GetPixels (pxs, 0, bmpShow.Width, 0, 0, bmpShow.Width, bmpShow.Height);
			for (int y = 0; y < bmpShow.Height; y++) {
				for (int x = 0; x < bmpShow.Width; x++) {
					int stride = pxs [x + y * bmpShow.Width];
					if (stride != 0) {
						if (x < left) {
							left = x;
						}
						if (x > right) {
							right = x;
						}
						if (y < top) {
							top = y;
						}
						if (y > bottom) {
							bottom = y;
						}
					}
				}
			} 
			left -= EDGE_BORDER_SIZE;
			if (left < 0) {
				left = 0;
			}
			top -= EDGE_BORDER_SIZE;
			if (top < 0) {
				top = 0;
			}
			right += EDGE_BORDER_SIZE;
			if (right > bmpShow.Width - 1) {
				right = bmpShow.Width - 1;
			}
			bottom += EDGE_BORDER_SIZE;
			if (bottom > bmpShow.Height - 1) {
				bottom = bmpShow.Height - 1;
			}
			RectF rectShow = new RectF (left, top, right, bottom);
			return rectShow;
		}

		/// <summary>
		/// Scales the padded mask bounds uniformly to fill a bm-sized bitmap, centered, by drawing
		/// the output of getResultBitmap through that mapping. The intermediate bitmap is recycled
		/// afterward.
		/// </summary>
		public Bitmap getCenterResultBitmap()
		{
			Bitmap resultBitmap = Bitmap.CreateBitmap (bm.Width, bm.Height, Bitmap.Config.Argb8888);
			Canvas canvas = new Canvas (resultBitmap);
			RectF rectShow = getShowRect ();
			RectF rectEnd = new RectF (0, 0, resultBitmap.Width - 1, resultBitmap.Height - 1);
			Matrix M = new Matrix ();
			M.SetRectToRect (rectShow, rectEnd, Matrix.ScaleToFit.Center);
			Bitmap originalBitmap = getResultBitmap ();
			canvas.DrawBitmap (originalBitmap, M, null);
			if (originalBitmap != null && !originalBitmap.IsRecycled) {
				originalBitmap.Recycle ();
				originalBitmap = null; 
			}
			return resultBitmap;
		}

		public Bitmap getResultBitmap()
		{
			// Builds the same cut-out as OnDraw, but through a matrix that fits bm into itself
			// with a 5 px inset, leaving room for the outline. The output therefore does not
			// depend on the current zoom.
			Bitmap resultBitmap = Bitmap.CreateBitmap (bm.Width, bm.Height, Bitmap.Config.Argb8888);
			RectF fit_src = new RectF (0, 0, bm.Width, bm.Height);
			RectF fit_dst = new RectF (EDGE_BORDER_SIZE, EDGE_BORDER_SIZE, bm.Width - EDGE_BORDER_SIZE, bm.Height - EDGE_BORDER_SIZE);
			Matrix fit_Matrix = new Matrix ();
			fit_Matrix.SetRectToRect (fit_src, fit_dst, Matrix.ScaleToFit.Center);
			Canvas canvas = new Canvas (resultBitmap);
			canvas.DrawBitmap(bm, 
				fit_Matrix,
				mPaintShow);
			mPaintShow.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.DstIn) );
			canvas.DrawBitmap(bmpShow, 
				fit_Matrix, 
				mPaintShow);
			mPaintShow.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.DstOver) );
			make_edge (canvas, EDGE_BORDER_SIZE, fit_Matrix);
			mPaintShow.SetXfermode (null);
			return resultBitmap;
		}

		public void eraseBg()
		{
			// This does not invalidate, so the cut-out appears the next time the view draws.
			eraseFlag = 1;
		}

		public void resetBg()
		{
			eraseFlag = 0;
			// Reloads bm from the drawable's Bitmap, recycling the old one only when it is a
			// different bitmap, so this relies on that property still returning a usable bitmap.
			if (bm != ((BitmapDrawable)toEditDrawable).Bitmap) {
				bm.Recycle();
			}
			bmpShow.Recycle();
			bmpBorder.Recycle();
			bm = ((BitmapDrawable)toEditDrawable).Bitmap;
			bmpShow = Bitmap.CreateBitmap (bm.Width, bm.Height, Bitmap.Config.Argb8888);
			bmpBorder = Bitmap.CreateBitmap (bm.Width, bm.Height, Bitmap.Config.Argb8888);
			canvasShow = new Canvas ();
			canvasShow.SetBitmap (bmpShow);
			canvasBorder = new Canvas ();
			canvasBorder.SetBitmap (bmpBorder);
			Invalidate();
			eraseLeft = 0f;
			eraseTop = 0f;
			eraseRight = 0f;
			eraseBottom = 0f;
		}

		public void setBrushSize(int size_px)
		{
			_BrushSize = size_px;
			// The stroke width in bitmap pixels is double the size divided by the display scale,
			// which keeps the on-screen width fixed. A size of 20 at scale 2 gives a stroke width
			// of 20.
			brushSize = size_px * 2;
			mPaintShow.StrokeWidth = brushSize / _Scale;
			mPaintBorder.StrokeWidth = brushSize / _Scale;
			mPaintErase.StrokeWidth = brushSize / _Scale;
		}

		public void resume()
		{
			resumeFlag = 1;
			Invalidate ();
		}

		public void usePen()
		{
			penFlag = 1;
		}

		public void useEraser()
		{
			penFlag = 0;
		}

		private float _Scale;
		public void SetDisplayParameters(Matrix matrix, float scale)
		{
			// The matrix supplied here replaces fitMatrix for both drawing and touch mapping.
			// Stroke widths are then recomputed for the new scale.
			fitMatrix = matrix;
			_Scale = scale;
			setBrushSize (_BrushSize);
		}


	}
}
}
