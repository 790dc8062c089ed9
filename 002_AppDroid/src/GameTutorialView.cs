/*
 * Draws a full-screen dark overlay with a rounded-rectangle spotlight cut out of it, and caches
 * the result in a bitmap the size of the canvas. OnDraw builds the bitmap only when none exists
 * and then just blits it. Setting SpotLightRect or detaching from the window recycles the bitmap,
 * so the next OnDraw rebuilds it with the current rectangle and radius.
 */
using Android.Content;
using Android.Graphics;
using Android.Views;

namespace App.Droid
{
  public class GameTutorialView : View
  {
    Paint ErasePaint;
    
    RectF _SpotLightRect;
    /// <summary>
    /// Corner radius used for both x and y when the spotlight is drawn; 0 gives square corners.
    /// </summary>
    float radius;
    Bitmap _Bmp;

    public GameTutorialView(Context context, RectF spotLightRect, float radius = 0f) : base(context) {
      this.SpotLightRect = spotLightRect;
      this.radius = radius;
      this.ErasePaint = new Paint();
      this.ErasePaint.Color = Color.White;
      // Under Porter-Duff Multiply the result alpha is source alpha times destination alpha, and
      // source alpha is set to 0 below, so every pixel under the rounded rect becomes fully
      // transparent and the spotlight shows through.
      this.ErasePaint.SetXfermode(new PorterDuffXfermode(PorterDuff.Mode.Multiply));
      this.ErasePaint.Alpha = 0;
      this.ErasePaint.AntiAlias = true;
    }

    public RectF SpotLightRect {
      get { return _SpotLightRect; }
      set {
        _SpotLightRect = value;
        InvalidateBmp();
      }
    }
    
    /// <summary>
    /// Recycle frees the pixel memory and Dispose drops the managed wrapper. Nulling the field is
    /// what makes OnDraw rebuild the bitmap, and an already empty cache is left alone.
    /// </summary>
    private void InvalidateBmp() {
      if(null == _Bmp) {
        return;
      }
      
      _Bmp.Recycle();
      _Bmp.Dispose();
      _Bmp = null;
    }
    
    protected override void OnDetachedFromWindow()
    {
      base.OnDetachedFromWindow();
      InvalidateBmp();
    }
    
  	protected override void OnDraw(Canvas canvas) 
  	{
      // The overlay is drawn once into a bitmap, which is remade
      // after every change of the spotlight.
      if(null == _Bmp) {
      	_Bmp = Bitmap.CreateBitmap(canvas.Width, canvas.Height, Bitmap.Config.Argb8888);
      	Canvas c = new Canvas(_Bmp);
        // Fills the whole bitmap with black at alpha 205 of 255, so the screen behind is dimmed to
        // about 20% brightness.
        c.DrawARGB(205, 0, 0, 0);
        c.DrawRoundRect(SpotLightRect, radius, radius, ErasePaint);
        // Unbinds the bitmap from the temporary canvas before disposing it, so the cached bitmap
        // stays valid for later draws.
        c.SetBitmap(null);
        c.Dispose();
      }
      canvas.DrawBitmap(_Bmp, 0, 0, null);
	  }
  }
}
