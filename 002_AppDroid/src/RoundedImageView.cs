/*
 * An ImageView that draws its bitmap through a BitmapShader, either as a circle or as a rounded
 * rectangle. Setting ImageBitmap resets the paint and rebuilds the shader, and a size change
 * rebuilds it as well. When the bitmap's aspect ratio differs from the view's, a centred crop with
 * the view's ratio is cut first. The crop is then scaled to fill the bounds. OnDraw never calls
 * the base class, so only a bitmap that reaches ImageBitmap, directly or through SetImageURI, is
 * drawn.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.Graphics.Drawables;
using Android.Util;
using Android.Widget;
using Android.Runtime;

namespace App.Droid
{
	public class RoundedImageView : ImageView
	{

		#region Constructors

		public RoundedImageView(Context context): base (context)
		{
			Initialize();
		}

		public RoundedImageView(Context context, IAttributeSet attrs): base (context, attrs)
		{
			Initialize();
		}

		public RoundedImageView(Context context, IAttributeSet attrs, int defStyle): base (context, attrs, defStyle)
		{
			Initialize();
		}

		#endregion

		#region Privates

		/// <summary>
		/// Reused by every shader rebuild and released in Dispose.
		/// </summary>
		private Matrix _ShaderMatrix = new Matrix();
		private RectF _BitmapRect = new RectF();
		private RectF _Bounds = new RectF();

		/// <summary>
		/// A negative radius draws a circle; this is the default.
		/// </summary>
		private float _Radius = -1.0f;

		private BitmapShader _BitmapShader;
		private Paint _BitmapPaint;
		private Bitmap _Bitmap;
		/// <summary>
		/// The previous source bitmap is kept so that a crop equal to it is never recycled.
		/// </summary>
		private Bitmap _OldBitmap;
		private Bitmap _CroppedBitmap;

		private void Initialize()
		{
			_BitmapPaint = new Paint();
			_BitmapPaint.SetStyle(Paint.Style.Fill);
			_BitmapPaint.AntiAlias = true;
			// The paint starts fully transparent and has no shader, so nothing shows until a
			// bitmap is set.
			_BitmapPaint.SetARGB (0, 0, 0, 0);
		}

		#endregion

		#region Overriden members

		protected override void OnLayout(bool changed, int left, int top, int right, int bottom)
		{
			base.OnLayout(changed, left, top, right, bottom);
		}

		/// <summary>
		/// Bitmap image to display
		/// </summary>
		public Bitmap ImageBitmap{
			get{
				return _Bitmap;
			}
			set{
				// The old shader is released and the paint is reset. A null value leaves a
				// transparent paint with no shader, because SetBitmapShader returns early when
				// there is no bitmap.
				_OldBitmap = _Bitmap;
				_Bitmap = value;
				if (_BitmapShader != null){
					_BitmapShader.Dispose ();
					_BitmapShader = null;
				}
                _BitmapPaint.Reset ();
                _BitmapPaint.SetStyle(Paint.Style.Fill);
                _BitmapPaint.AntiAlias = true;
                if (value == null)
                {
                    _BitmapPaint.SetARGB(0, 0, 0, 0);
                }
                else
                {
                    _BitmapPaint.Alpha = 255;
                }
				
				SetBitmapShader();
				Invalidate();
			}
		}

		protected override void OnSizeChanged(int w, int h, int oldw, int oldh)
		{
			base.OnSizeChanged(w, h, oldw, oldh);
			SetBitmapShader();
		}

		private void SetBitmapShader()
		{
			// Needs a laid-out size and a bitmap; otherwise the paint stays as it is until
			// OnSizeChanged or the next bitmap.
			if (Width > 0 && Height > 0 && _Bitmap != null)                         
			{
				// Only a crop created by this class is recycled: one still holding a native handle
				// and different from both the current and the previous source bitmap.
				if (_CroppedBitmap != null && _CroppedBitmap.Handle != IntPtr.Zero && _CroppedBitmap != _Bitmap && _CroppedBitmap != _OldBitmap)                                                                           
				{
					_CroppedBitmap.Recycle();
					_CroppedBitmap.Dispose ();
					_CroppedBitmap = null;
				}
				_CroppedBitmap = _Bitmap;                                                           
				var ratiosrc = ((float)_Bitmap.Width) / _Bitmap.Height;             
				var ratiooffset = ((float)Width) / Height;                          
				// Example: a 200x100 bitmap in a 50x50 view gives ratios 2 and 1. The scales are
				// then 4 and 2, and the smaller one, 2, gives a useful area of 100x100. The cut
				// offsets are 50 on the left and 0 on top, so a 100x100 crop starts at x=50.
				if (Math.Abs((ratiosrc - ratiooffset)) > 0.001)                                     
				{
					//crop useful area from the bitmap                              
					var ratiotopsrcx = ((float)_Bitmap.Width) / Width;                              
					var ratiotopsrcy = ((float)_Bitmap.Height) / Height;                            
					var toposrc = Math.Min(ratiotopsrcx, ratiotopsrcy);                             
					var useful_width = Width * toposrc;                                             
					var useful_height = Height * toposrc;                                           
					var cut_border_left = ((_Bitmap.Width - useful_width) / 2);                      
					var cut_border_top = ((_Bitmap.Height - useful_height) / 2);                     
					_CroppedBitmap = Bitmap.CreateBitmap(_Bitmap, (int)cut_border_left,             
					                                    (int)cut_border_top, (int)useful_width,     
					                                    (int)useful_height);                        
				}                                                                                   
				_BitmapShader = new BitmapShader(_CroppedBitmap, Shader.TileMode.Clamp, Shader.TileMode.Clamp);
				_BitmapRect.Set(0, 0, _CroppedBitmap.Width,_CroppedBitmap.Height);
				_Bounds.Set(0, 0, Width, Height);
				// Fill maps the whole crop onto the view bounds. The ratios already match, so this
				// scales without distortion.
				_ShaderMatrix.SetRectToRect(_BitmapRect, _Bounds, Matrix.ScaleToFit.Fill);
				_BitmapShader.SetLocalMatrix(_ShaderMatrix);
				_BitmapPaint.SetShader(_BitmapShader);
			}
		}

		protected override void OnDraw(Canvas canvas)
		{
			if (_Radius < 0)
			{
				// The circle is centred with radius Width/2, computed with integer division.
				canvas.DrawCircle(Width/2, Height/2, Width/2, _BitmapPaint);
			}
			else
			{
				canvas.DrawRoundRect(_Bounds, _Radius, _Radius, _BitmapPaint);
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Releases the crop under the same rule as SetBitmapShader, then the paint, the
			// shader, the rects and the matrix.
			if (_CroppedBitmap != null && _CroppedBitmap.Handle != IntPtr.Zero && _CroppedBitmap != _Bitmap && _CroppedBitmap != _OldBitmap)                                                                           
			{
				_CroppedBitmap.Recycle();
				_CroppedBitmap.Dispose ();
				_CroppedBitmap = null;
			}
			if (_BitmapPaint != null)
			{
				_BitmapPaint.Dispose();
				_BitmapPaint = null;
			}
			if (_BitmapShader != null)
			{
				_BitmapShader.Dispose();
				_BitmapShader = null;
			}
			_Bounds.Dispose();
			_BitmapRect.Dispose();
			_ShaderMatrix.Dispose();
			base.Dispose(disposing);
		}


		public override void SetImageURI(Android.Net.Uri uri)
		{
			base.SetImageURI(uri);
			// A drawable that is not a BitmapDrawable yields null, so nothing is drawn.
			ImageBitmap =  GetBitmapFromDrawable(this.Drawable);
		}

		#endregion

		#region Public methods

		/// <summary>
		/// Sets the radius of the rounded bitmap. If set to -1, it will produce a full circle around the image.
		/// </summary>
		/// <param name="radius">The radius of the circular corners.</param>
		public void SetRadius(float radius)
		{
			// Takes effect on the next draw; no invalidate is requested here.
			_Radius = radius;
		}

		#endregion

		private Bitmap GetBitmapFromDrawable (Drawable drawable) {
			
			if (drawable is BitmapDrawable) {
                return (drawable as BitmapDrawable).Bitmap;
			}

			return null;
		}
	}
}
