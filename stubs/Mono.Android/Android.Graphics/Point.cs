// Stand-in for Android.Graphics.Point: a point of int coordinates.
namespace Android.Graphics
{
    public class Point : Java.Lang.Object
    {
        public Point()
        {
        }

        public Point(int x, int y)
        {
            X = x;
            Y = y;
        }

        public int X;
        public int Y;
    }
}
