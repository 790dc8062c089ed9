// Stand-in for Android.Graphics.Path: an outline to draw; nothing is drawn here, so it keeps only
// where its pen is.
namespace Android.Graphics
{
    public class Path : Java.Lang.Object
    {
        public Path()
        {
        }

        internal PointF Last { get; private set; } = new PointF();

        public void MoveTo(float x, float y) => Last = new PointF(x, y);

        public void LineTo(float x, float y) => Last = new PointF(x, y);

        public void QuadTo(float x1, float y1, float x2, float y2) => Last = new PointF(x2, y2);

        public void Reset() => Last = new PointF();
    }
}
