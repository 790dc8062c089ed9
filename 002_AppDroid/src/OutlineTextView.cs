/*
 * Shows text in a bundled font with an outline: each OnDraw strokes the text in OutlineColor and
 * then fills it in the current text color, centred horizontally. Outline color and width come from
 * the OutlineTextView styleable attributes when present, otherwise from the defaults.
 */
using Android.Content;
using Android.Graphics;
using Android.Util;
using Android.Widget;
using Android.Runtime;
namespace App.Droid
{
  public class OutlineTextView : TextView
  {
    Paint strokePaint;
    Paint textPaint;

    Color DefaultOutlineColor = Color.ParseColor("#1c6880");
    
    /// <summary>
    /// Used as a pixel width when no outlineSize attribute is given.
    /// </summary>
    int DefaultOutlineSize = 30;
    
    Typeface _TypeFace;

    public Color OutlineColor;
    public int OutlineSize;
    
    public OutlineTextView(Context context) : base(context)
    {
      this.Initialize(context);
    }

    public OutlineTextView(Context context, IAttributeSet attrs) : base(context, attrs)
    {
      this.Initialize(context, attrs);
    }

    public OutlineTextView(Context context, IAttributeSet attrs, int defStyle) : base(context, attrs, defStyle)
    {
      this.Initialize(context, attrs);
    }
    
    /// <summary>
    /// Defaults are set first, so attributes that are absent keep them. The code-only constructor
    /// passes no attributes and gets only the defaults.
    /// </summary>
    private void Initialize(Context context, IAttributeSet attrs = null) {
      SetDefaultValues();

      if(null != attrs)  {
				var styled = this.Context.ObtainStyledAttributes(attrs, Resource.Styleable.OutlineTextView);
		    
				try {
					OutlineColor   = styled.GetColor (Resource.Styleable.OutlineTextView_outlineColor, (int)DefaultOutlineColor);
          OutlineSize    = styled.GetDimensionPixelSize(Resource.Styleable.OutlineTextView_outlineSize, DefaultOutlineSize);
				} finally {
					// Recycled in finally so the styled attributes are returned even when reading
					// one throws.
					styled.Recycle ();
				}
      }
      
     _TypeFace = Typeface.CreateFromAsset(context.Assets, "Shared/Fonts/PoetsenOne.ttf");
     
      this.strokePaint = new Paint();
      this.strokePaint.AntiAlias = true;
      this.strokePaint.Color = OutlineColor;
      // Both paints draw 10 pixels smaller than the view's own TextSize, so the glyphs fit inside
      // the stroke.
      this.strokePaint.TextSize = this.TextSize - 10;
      this.strokePaint.SetTypeface(_TypeFace);
      this.strokePaint.SetStyle(Android.Graphics.Paint.Style.Stroke);
      this.strokePaint.StrokeWidth = OutlineSize;
      this.strokePaint.TextAlign = Android.Graphics.Paint.Align.Center;

      this.textPaint = new Paint();
      this.textPaint.AntiAlias = true;
      this.textPaint.Color = new Color(this.CurrentTextColor);
      this.textPaint.TextSize = this.TextSize - 10;
      this.textPaint.SetTypeface(_TypeFace);
      this.textPaint.TextAlign = Android.Graphics.Paint.Align.Center;
    }
    
    private void SetDefaultValues()
		{
	 		OutlineColor = DefaultOutlineColor;
      OutlineSize = DefaultOutlineSize;
		}

    protected override void OnDraw(Canvas canvas)
    {
      // Only the colors are reread on each draw. Stroke width, font and size stay as set in
      // Initialize.
      strokePaint.Color = OutlineColor;
      textPaint.Color = new Color(this.CurrentTextColor);

      // Base OnDraw is not called, so only these two passes are drawn. x is the canvas centre,
      // used with Align.Center, and TextSize is used as the baseline. The stroke goes first so the
      // fill covers its inner half.
      canvas.DrawText(this.Text, (float)(canvas.Width/2), this.TextSize, strokePaint);
      canvas.DrawText(this.Text, (float)(canvas.Width/2), this.TextSize, textPaint);
    }
  }

}
