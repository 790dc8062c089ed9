// Stand-in for Android.Views.Display: the screen: its size and metrics (from the DisplayMetrics it
// is made with) and its rotation.
using Android.Graphics;
using Android.Util;

namespace Android.Views
{
    public enum SurfaceOrientation
    {
        Rotation0 = 0,
        Rotation90 = 1,
        Rotation180 = 2,
        Rotation270 = 3,
    }

    public sealed class Display : Java.Lang.Object
    {
        readonly DisplayMetrics _Metrics;

        internal Display(DisplayMetrics metrics)
        {
            _Metrics = metrics;
        }

        public SurfaceOrientation Rotation { get; internal set; }

        public int Width => _Metrics.WidthPixels;

        public int Height => _Metrics.HeightPixels;

        public void GetMetrics(DisplayMetrics outMetrics)
        {
            outMetrics.SetTo(_Metrics);
        }

        public void GetSize(Point outSize)
        {
            outSize.X = _Metrics.WidthPixels;
            outSize.Y = _Metrics.HeightPixels;
        }
    }
}
