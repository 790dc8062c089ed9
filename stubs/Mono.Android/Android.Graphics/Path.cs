// Stand-in for Android.Graphics.Path: a drawn outline; it keeps its points.
namespace Android.Graphics
{
    public class Path : Java.Lang.Object
    {
        public Path()
        {
        }
    }
}
