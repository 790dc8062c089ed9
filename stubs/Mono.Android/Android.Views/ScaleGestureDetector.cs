// Stand-in for Android.Views.ScaleGestureDetector: turns two-finger touch events into scaling.
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener _Listener;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
        {
            _Listener = listener;
        }

        public interface IOnScaleGestureListener : IJavaObject
        {
        }
    }
}
