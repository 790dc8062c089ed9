// Stand-in for Android.Graphics.PathEffect and DashPathEffect: how a stroked path is broken up.
namespace Android.Graphics
{
    public class PathEffect : Java.Lang.Object
    {
    }

    public class DashPathEffect : PathEffect
    {
        public DashPathEffect(float[] intervals, float phase)
        {
            Intervals = intervals;
            Phase = phase;
        }

        internal float[] Intervals { get; }

        internal float Phase { get; }
    }
}
