// Stand-in for Android.Views.GestureDetector: turns touch events into gestures for its listener.
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public class GestureDetector : Java.Lang.Object
    {
        readonly IOnGestureListener _Listener;

        public GestureDetector(IOnGestureListener listener)
        {
            _Listener = listener;
        }

        public GestureDetector(Context context, IOnGestureListener listener) : this(listener)
        {
        }

        public interface IOnGestureListener : IJavaObject
        {
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
        }
    }
}
