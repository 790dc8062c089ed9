/*
 * Lets the user paint a mask over a bitmap from a BitmapDrawable and then cut the bitmap out along
 * that mask with a white outline. Touches are mapped into bitmap coordinates and gathered in
 * mPath, and OnDraw strokes that path into two bitmap-sized layers: bmpShow as the mask and
 * bmpBorder as the outline source. eraseBg, resume, usePen and useEraser only set flags that the
 * next OnDraw reads. getResultBitmap builds the same cut-out off screen from the same layers.
 */
using System;
using Android.Content;
using Android.Util;
using Android.Runtime;
using Android.Views;
using Android.Graphics;
using Android.Graphics.Drawables;

namespace App.Editor
{
	public class EraseView : View
	{
		/// <summary>
		/// A move shorter than this on both axes, in bitmap coordinates, adds no segment to the
		/// path.
		/// </summary>
		private static readonly float TOUCH_TOLERANCE = 4;
		private readonly string TAG = "EraseView"; 
		/// <summary>
		/// Pixels of inset between the view edge and the fitted bitmap, the outline radius used by
		/// make_edge, and the padding added around the mask bounds.
		/// </summary>
		private readonly int EDGE_BORDER_SIZE = 5;

		private DisplayMetrics metrics;

		private float mX, mY;
		/// <summary>
		/// Modes read by OnDraw: penFlag 1 paints the mask and 0 erases it. eraseFlag 1 shows the
		/// cut-out and resumeFlag 1 repaints without stroking the path, each for one draw only,
		/// since OnDraw clears them.
		/// </summary>
		int penFlag = 1;
		private int eraseFlag = 0;
		private int resumeFlag = 0;

		private Path mPath;
		private Paint mPaintErase;
		private RectF src;
		private RectF dst;
		private Android.Graphics.Matrix fitMatrix;
		private Android.Graphics.Matrix testMatrix ;
		private float scaleX ;
		private float scaleY ;
		private int brushSize = 100;
		
		private Paint mPaintShow;
		private Bitmap bmpShow;
		private Bitmap bm;
		private Canvas canvasShow;

		private int borderSize=40;
		private Paint mPaintBorder;
		private Bitmap bmpBorder;
		private Canvas canvasBorder;
		/// <summary>
		/// Pen touch bounds in view coordinates. Left and top both 0 means nothing is recorded yet,
		/// so the next touch seeds them.
		/// </summary>
		public float eraseLeft=0;
		public float eraseTop=0;
		public float eraseRight=0;
		public float eraseBottom=0;

		Drawable toEditDrawable ;

		#region constructor
		public EraseView( Context context ) :
			base( context )
		{
			Initialize();
		}
		public EraseView( Context context, IAttributeSet attrs ) :
			base( context, attrs )
		{
			Initialize();
		}
		public EraseView( Context context, IAttributeSet attrs, int defStyle ) :
			base( context, attrs, defStyle )
		{
			Initialize();
		}
		/// <summary>
		/// Only this constructor creates the paints and layers. The layers match the source
		/// bitmap's size, so paths in bitmap coordinates hit the same pixels in the image and in
		/// both layers.
		/// </summary>
		public EraseView( Context context, IAttributeSet attrs ,Drawable toEditDrawable) :
			base( context, attrs )
		{
			this.toEditDrawable = toEditDrawable;
			metrics = context.Resources.DisplayMetrics;

			mPath 		= new Path();

			mPaintShow = new Paint();
			mPaintShow.SetARGB(255, 127, 214, 247);
			mPaintShow.SetStyle(Paint.Style.Stroke);
			mPaintShow.StrokeJoin = Paint.Join.Round;
			mPaintShow.StrokeCap = Paint.Cap.Round;
			mPaintShow.StrokeWidth = brushSize;

			mPaintBorder = new Paint();
			mPaintBorder.Color = Color.White;
			mPaintBorder.SetStyle(Paint.Style.Stroke);
			mPaintBorder.StrokeJoin = Paint.Join.Round;
			mPaintBorder.StrokeCap = Paint.Cap.Round;
			mPaintBorder.StrokeWidth = brushSize;

			mPaintErase = new Paint();
			mPaintErase.Color=Color.White;
			mPaintErase.SetStyle( Paint.Style.Stroke );
			mPaintErase.StrokeJoin = Paint.Join.Round;
			mPaintErase.StrokeCap = Paint.Cap.Round;
			mPaintErase.StrokeWidth = brushSize;

			bm = ((BitmapDrawable)toEditDrawable).Bitmap;
			bmpShow=Bitmap.CreateBitmap( bm.Width, bm.Height, Bitmap.Config.Argb8888 );
			bmpBorder=Bitmap.CreateBitmap( bm.Width, bm.Height, Bitmap.Config.Argb8888 );
			canvasShow=new Canvas();
			canvasShow.SetBitmap( bmpShow );
			canvasBorder=new Canvas();
			canvasBorder.SetBitmap( bmpBorder );
		}

		#endregion constructor

		void Initialize()
		{


		}

		protected override void OnDraw( Canvas canvas )
		{
			if ( resumeFlag == 1 )
			{
				canvas.DrawBitmap( bm,fitMatrix , null );
				// The mask is drawn through a layer at alpha 0x80 so the image stays visible under
				// it; Restore composites the layer onto the canvas.
				canvas.SaveLayerAlpha( 0, 0, canvas.Width, canvas.Height, 0x80, SaveFlags.HasAlphaLayer );
				canvas.DrawBitmap( bmpShow, fitMatrix, null );
				canvas.Restore();
				resumeFlag = 0;
			}
			else
			{
				if ( eraseFlag==0 )
				{
					if ( penFlag==1 )
					{
						// The path is stroked into both layers so the outline source covers the
						// same area as the mask.
						canvasShow.DrawPath( mPath, mPaintShow );
						canvasBorder.DrawPath( mPath, mPaintBorder );

						canvas.DrawBitmap( bm,fitMatrix , null );
						canvas.SaveLayerAlpha( 0, 0, canvas.Width, canvas.Height, 0x80, SaveFlags.HasAlphaLayer );
						canvas.DrawBitmap( bmpShow, fitMatrix, null );
						canvas.Restore();
					}
					else
					{
						// Stroking in white first makes the pixels under the path opaque. SrcOut
						// with the same path then keeps the source only where the destination was
						// transparent, so those pixels end with zero alpha and the stroke clears
						// the mask there.
						canvasShow.DrawPath( mPath, mPaintErase );
 
						mPaintErase.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.SrcOut ) );
						canvasShow.DrawPath( mPath, mPaintErase );
						mPaintErase.SetXfermode( null );

						canvasBorder.DrawPath( mPath, mPaintErase );

						mPaintErase.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.SrcOut ) );
						canvasBorder.DrawPath( mPath, mPaintErase );
						mPaintErase.SetXfermode( null );

						canvas.DrawBitmap( bm,fitMatrix , null );
						canvas.SaveLayerAlpha( 0, 0, canvas.Width, canvas.Height, 0x80, SaveFlags.HasAlphaLayer );
						canvas.DrawBitmap( bmpShow, fitMatrix, null );
						canvas.Restore();
					}
				}
				else
				{
					// DstIn keeps the image only where bmpShow has alpha. DstOver then draws
					// bmpBorder behind it at offsets around a circle, which leaves an outline
					// about EDGE_BORDER_SIZE wide.
					canvas.DrawBitmap( bm,fitMatrix ,mPaintShow);

					mPaintShow.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.DstIn ) );
					canvas.DrawBitmap( bmpShow, fitMatrix ,mPaintShow);
					mPaintShow.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.DstOver ) );
					make_edge(canvas, EDGE_BORDER_SIZE);

					// mPaintShow is also the pen stroke paint, so its xfermode must be cleared
					// before the next pen draw.
					mPaintShow.SetXfermode( null );

					eraseFlag=0;
				}
			}

		}

		private double DegreeToRadian( double angle )
		{
			
			return Math.PI * angle / 180.0;
		}

		//make edge
		private void make_edge(Canvas canvas, int r, Android.Graphics.Matrix mMatrix=null)
		{
			// 33 steps of 11 degrees walk from 0 to 352 degrees. Each translation is the
			// difference between consecutive circle points, so the total offset equals the current
			// point; for r 5, step 0 moves (5, 0) and step 1 about (-0.09, 0.95).
			var degree = 11.0;

			var angle = (double)0.0;
			var radian = DegreeToRadian(angle);

			double x = 0.0, y = 0.0, prevX = 0.0, prevY = 0.0;
			float dx, dy;

			for (int i = 0; i <= 32; i++) {

				angle = degree * (double)i;
				radian = DegreeToRadian(angle);

				prevX = x;
				x = r * Math.Cos(radian);

				prevY = y;
				y = r * Math.Sin(radian);

				dx = (float)(x - prevX);
				dy = (float)(y - prevY);

				canvas.Translate(dx, dy);
				if(mMatrix==null)
					mMatrix= fitMatrix;
				canvas.DrawBitmap(bmpBorder,mMatrix, mPaintShow);
			}

		}

		#region View overrides

		protected override void OnSizeChanged( int w, int h, int oldw, int oldh )
		{
			base.OnSizeChanged( w, h, oldw, oldh );

			// Fits the bitmap, keeping its aspect, centered inside the view less a 5-pixel inset.
			// A 1000x500 bitmap in a 510x510 view gets scale 0.5 and spans y 130 to 380.
			src = new RectF( 0, 0, bm.Width, bm.Height );
			dst = new RectF( EDGE_BORDER_SIZE, EDGE_BORDER_SIZE, w - EDGE_BORDER_SIZE, h - EDGE_BORDER_SIZE );
			fitMatrix = new Android.Graphics.Matrix();
			fitMatrix.SetRectToRect( src, dst, Android.Graphics.Matrix.ScaleToFit.Center );

			// getRatio returns the smaller of these two scales, 0.5 in the example above, which
			// matches the scale fitMatrix applies.
			scaleX =(float)(w - EDGE_BORDER_SIZE * 2) /(float) (bm.Width);
			scaleY = (float)(h - EDGE_BORDER_SIZE * 2) / (float)(bm.Height);
		}

		protected override void OnMeasure( int widthMeasureSpec, int heightMeasureSpec )
		{
			base.OnMeasure( widthMeasureSpec, heightMeasureSpec );
		}

		protected override void OnDetachedFromWindow()
		{
			base.OnDetachedFromWindow();
		}

		#endregion

		public float getRatio()
		{
			float ratio = (scaleX < scaleY) ? scaleX : scaleY;
			return ratio;
		}

		#region TouchDetector

		private void touch_start( float x, float y )
		{
			mPath.Reset();
			mPath.MoveTo( x, y );
			mX = x;
			mY = y;
		}

		private void touch_move( float x, float y )
		{
			// Each accepted move adds a quadratic curve with the previous point as control and the
			// midpoint as end; from (10,10) to (20,10) the curve ends at (15,10).
			float dx =Java.Lang.Math.Abs( x - mX );
			float dy = Java.Lang.Math.Abs( y - mY );
			if ( ( dx >= TOUCH_TOLERANCE ) || ( dy >= TOUCH_TOLERANCE ) )
			{
				mPath.QuadTo( mX, mY, ( x + mX ) / 2, ( y + mY ) / 2 );
				mX = x;
				mY = y;
			}
		}

		private void touch_up()
		{
			// Clearing the path here means the redraw queued on Up strokes nothing new; the layers
			// keep what the moves drew.
			mPath.LineTo( mX, mY );
			mPath.Reset();
		}

		#endregion

		public override bool OnTouchEvent( MotionEvent e )
		{
			// The inverse of fitMatrix maps the touch into bitmap coordinates to match the layers.
			// fitMatrix is only set in OnSizeChanged.
			Android.Graphics.Matrix mi = new Android.Graphics.Matrix();
			fitMatrix.Invert( mi );
			float[] dd = { e.GetX(), e.GetY() };
			mi.MapPoints( dd );
			float x = dd[0];
			float y = dd[1];
			switch ( e.Action )
			{
				case MotionEventActions.Down:
					touch_start( x, y );
					Invalidate();
					break;
				case MotionEventActions.Move:
					touch_move( x, y );
					Invalidate();
					break;
				case MotionEventActions.Up:
					touch_up();
					Invalidate();
					break;
			}
			if (penFlag == 1) {
				if(eraseLeft==0&&eraseTop==0){
					eraseLeft = e.GetX();
					eraseTop = e.GetY();
				}
			
				if ( e.GetX() > eraseRight )
				{
					eraseRight = e.GetX();
				}
				else if ( e.GetX() < eraseLeft )
				{
					eraseLeft = e.GetX();
				}
				if ( e.GetY() > eraseBottom )
				{
					eraseBottom = e.GetY();
				}
				else if ( e.GetY() < eraseTop )
				{
					eraseTop = e.GetY();
				}
				
			}

			return true;
		}

		    public RectF getShowRect()
		    {
		        // Finds the bounding box of every non-zero mask pixel, pads it by EDGE_BORDER_SIZE
		        // and clamps it to the bitmap. With an empty mask the box stays inverted: for
		        // width 100, minX becomes 95 and maxX becomes 5.
		        int minX = bmpShow.Width;
		        int minY = bmpShow.Height;
		        int maxX = 0;
		        int maxY = 0;

		        int[] bmpPixels = new int[bmpShow.Width * bmpShow.Height];
		        bmpShow.GetPixels(bmpPixels, 0, bmpShow.Width, 0, 0, bmpShow.Width, bmpShow.Height);
		        for (int j = 0; j < bmpShow.Height; j++)
		        {
		            for (int i = 0; i < bmpShow.Width; i++)
		            {
		                int pix = bmpPixels[i + (j * bmpShow.Width)];
		                if (pix != 0)
		                {
		                    if (i < minX)
		                    {
		                        minX = i;
		                    }
                    if ( i > maxX ) 
                    {
                        maxX = i;
                    }
                    if ( j < minY ) 
                    {
                        minY = j;
                    }
                    if ( j > maxY ) 
                    {
                        maxY = j;
                    }
                }
            }
        }

        minX -= EDGE_BORDER_SIZE;
		if ( minX < 0 )
		{
			minX = 0;
		}
        minY -= EDGE_BORDER_SIZE;
		if ( minY < 0 )
		{
			minY = 0;
		}
        maxX += EDGE_BORDER_SIZE;
		if ( maxX > bmpShow.Width - 1 )
		{
			maxX = bmpShow.Width - 1;
		}
        maxY += EDGE_BORDER_SIZE;
		if ( maxY > bmpShow.Height - 1 )
		{
			maxY = bmpShow.Height - 1;
		}

        RectF r= new RectF(minX, minY, maxX, maxY);
		
	     return r;   
    }


		//to put bitmap in center.
		public Bitmap getCenterResultBitmap()
		{
			// Scales the mask bounds, keeping aspect, to fill a frame the size of the source. The
			// intermediate cut-out is recycled once drawn.
			Bitmap tbmp = Bitmap.CreateBitmap( bm.Width, bm.Height, Bitmap.Config.Argb8888 );
			Canvas tca = new Canvas( tbmp );

			RectF tsrc = getShowRect();
			RectF tdst = new RectF( 0, 0, tbmp.Width - 1, tbmp.Height - 1 );
			Android.Graphics.Matrix tmatrix= new Android.Graphics.Matrix();
			tmatrix.SetRectToRect( tsrc, tdst, Android.Graphics.Matrix.ScaleToFit.Center );

			var tr = getResultBitmap();

			tca.DrawBitmap(tr, tmatrix, null);

			if( tr != null && !tr.IsRecycled )
			{
				tr.Recycle(); tr = null;
			}

			return tbmp;
		}

		public Bitmap getResultBitmap()
		{
			// rmatrix shrinks the image by EDGE_BORDER_SIZE on each side to leave room for the
			// outline; a 100x100 bitmap lands at 90x90 from (5,5).
			Bitmap rbmp = Bitmap.CreateBitmap( bm.Width, bm.Height, Bitmap.Config.Argb8888 );
			RectF rsrc = new RectF( 0, 0, bm.Width, bm.Height );
			RectF rdst = new RectF( EDGE_BORDER_SIZE, EDGE_BORDER_SIZE, bm.Width - EDGE_BORDER_SIZE, bm.Height - EDGE_BORDER_SIZE );
			Android.Graphics.Matrix rmatrix = new Android.Graphics.Matrix();
			rmatrix.SetRectToRect( rsrc, rdst, Android.Graphics.Matrix.ScaleToFit.Center );
			Canvas rca = new Canvas( rbmp );

			rca.DrawBitmap( bm, rmatrix, mPaintShow );

			mPaintShow.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.DstIn ) );
			rca.DrawBitmap( bmpShow, rmatrix, mPaintShow );
			mPaintShow.SetXfermode( new PorterDuffXfermode( PorterDuff.Mode.DstOver ) );
			make_edge( rca, EDGE_BORDER_SIZE, rmatrix );
			mPaintShow.SetXfermode( null );

			return rbmp;
		}

		#region IViewMethods

		public void eraseBg()
		{
			eraseFlag = 1;
		}

		public void resetBg()
		{
			eraseFlag = 0;
			
			// Blank replacement layers clear both the mask and the outline, and the erase bounds
			// are zeroed as well.
			bmpShow.Recycle();
			bmpBorder.Recycle();
			
			bm=((BitmapDrawable)toEditDrawable).Bitmap;
			bmpShow = Bitmap.CreateBitmap( bm.Width, bm.Height, Bitmap.Config.Argb8888 );
			bmpBorder = Bitmap.CreateBitmap( bm.Width, bm.Height, Bitmap.Config.Argb8888 );
			canvasShow = new Canvas();
			canvasShow.SetBitmap( bmpShow );
			canvasBorder = new Canvas();
			canvasBorder.SetBitmap( bmpBorder );
			Invalidate();
			eraseLeft = 0;
			eraseTop = 0;
			eraseRight = 0;
			eraseBottom = 0;
		}

		public void setBrushSize( int size )
		{

			// The width applies in bitmap coordinates, where paths are drawn; size 50 gives the
			// default 100.
			brushSize = size*2;
			mPaintShow.StrokeWidth = brushSize;
			mPaintBorder.StrokeWidth = brushSize;
			mPaintErase.StrokeWidth = brushSize;
		}

		public void resume()
		{
			resumeFlag = 1;
			Invalidate();
		}

		public void usePen()
		{
			penFlag = 1;
		}

		public void useEraser()
		{
			penFlag = 0;
		}

		#endregion
	}
}
