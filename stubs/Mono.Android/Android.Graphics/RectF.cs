// Stand-in for Android.Graphics.RectF: a rectangle of float coordinates.
namespace Android.Graphics
{
    /// <summary>
    /// Like Rect, has only part of Android's RectF, lacking for example Intersect, Union and
    /// Offset.
    /// </summary>
    public class RectF : Java.Lang.Object
    {
        public RectF()
        {
        }

        public RectF(float left, float top, float right, float bottom)
        {
            Set(left, top, right, bottom);
        }

        public RectF(RectF r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public RectF(Rect r) : this(r.Left, r.Top, r.Right, r.Bottom)
        {
        }

        public bool Contains(float x, float y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public float Left;
        public float Top;
        public float Right;
        public float Bottom;

        public float Width() => Right - Left;

        public float Height() => Bottom - Top;

        public void Set(float left, float top, float right, float bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        // Whether r lies wholly inside this (non-empty) rectangle, edges included.
        public bool Contains(RectF r) => Left < Right && Top < Bottom && Left <= r.Left && Top <= r.Top && Right >= r.Right && Bottom >= r.Bottom;
    }
}
