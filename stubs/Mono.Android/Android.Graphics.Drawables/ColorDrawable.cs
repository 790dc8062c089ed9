// Stand-in for Android.Graphics.Drawables.ColorDrawable: a drawable of one color.
namespace Android.Graphics.Drawables
{
    public class ColorDrawable : Drawable
    {
        public ColorDrawable(Color color)
        {
            Color = color;
        }

        public Color Color { get; set; }

        public override void Draw(Canvas canvas)
        {
        }
    }
}
