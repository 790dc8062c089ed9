// Stand-in for Android.Graphics.PointF: a point of float coordinates.
namespace Android.Graphics
{
    /// <summary>
    /// Only fields and Set, without Android's Offset or Length.
    /// </summary>
    public class PointF : Java.Lang.Object
    {
        public PointF()
        {
        }

        public PointF(float x, float y)
        {
            X = x;
            Y = y;
        }

        public float X;
        public float Y;

        public void Set(float x, float y)
        {
            X = x;
            Y = y;
        }

        public void Set(PointF p)
        {
            Set(p.X, p.Y);
        }
    }
}
