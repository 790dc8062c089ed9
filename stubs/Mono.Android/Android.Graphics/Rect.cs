// Stand-in for Android.Graphics.Rect: a rectangle of int coordinates.
namespace Android.Graphics
{
    /// <summary>
    /// Only some of Android's Rect methods, with no Intersect or Union; those shown follow
    /// Android's edge rules.
    /// </summary>
    public sealed class Rect : Java.Lang.Object
    {
        public Rect()
        {
        }

        public Rect(int left, int top, int right, int bottom)
        {
            Set(left, top, right, bottom);
        }

        public int Left;
        public int Top;
        public int Right;
        public int Bottom;

        public int Width() => Right - Left;

        public bool Contains(int x, int y) => Left < Right && Top < Bottom && x >= Left && x < Right && y >= Top && y < Bottom;

        public int Height() => Bottom - Top;

        public void Offset(int dx, int dy)
        {
            Left += dx;
            Top += dy;
            Right += dx;
            Bottom += dy;
        }

        public void Set(int left, int top, int right, int bottom)
        {
            Left = left;
            Top = top;
            Right = right;
            Bottom = bottom;
        }

        // Whether r lies wholly inside this (non-empty) rectangle, edges included.
        public bool Contains(Rect r) => Left < Right && Top < Bottom && Left <= r.Left && Top <= r.Top && Right >= r.Right && Bottom >= r.Bottom;
    }
}
