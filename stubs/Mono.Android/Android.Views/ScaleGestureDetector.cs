// Stand-in for Android.Views.ScaleGestureDetector: turns two-finger touch events into scaling for
// its listener: the span between the first two pointers, its change since the last event (the
// scale factor) and its middle (the focus).
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public class ScaleGestureDetector : Java.Lang.Object
    {
        readonly IOnScaleGestureListener _Listener;
        bool _InProgress;
        float _PreviousSpan;

        public ScaleGestureDetector(Context context, IOnScaleGestureListener listener)
        {
            _Listener = listener;
        }

        public float FocusX { get; private set; }

        public float FocusY { get; private set; }

        public float ScaleFactor { get; private set; } = 1f;

        public bool IsInProgress => _InProgress;

        public virtual bool OnTouchEvent(MotionEvent ev)
        {
            var action = ev.Action & MotionEventActions.Mask;
            var ending = action == MotionEventActions.Up || action == MotionEventActions.Cancel
                || action == MotionEventActions.PointerUp && ev.PointerCount <= 2;
            if (ending || ev.PointerCount < 2)
            {
                if (_InProgress)
                {
                    _InProgress = false;
                    _Listener.OnScaleEnd(this);
                }
                return true;
            }
            // Only pointers 0 and 1 count here, while Android averages over every pointer that is
            // down and begins a scale only once the span passes a minimum and a slop.
            float dx = ev.GetX(1) - ev.GetX(0), dy = ev.GetY(1) - ev.GetY(0);
            var span = (float)System.Math.Sqrt(dx * dx + dy * dy);
            FocusX = (ev.GetX(0) + ev.GetX(1)) / 2;
            FocusY = (ev.GetY(0) + ev.GetY(1)) / 2;
            if (!_InProgress)
            {
                ScaleFactor = 1f;
                _PreviousSpan = span;
                _InProgress = _Listener.OnScaleBegin(this);
            }
            else if (action == MotionEventActions.Move && _PreviousSpan > 0)
            {
                ScaleFactor = span / _PreviousSpan;
                if (_Listener.OnScale(this))
                    _PreviousSpan = span;
            }
            return true;
        }

        public interface IOnScaleGestureListener : IJavaObject
        {
            bool OnScale(ScaleGestureDetector detector);
            bool OnScaleBegin(ScaleGestureDetector detector);
            void OnScaleEnd(ScaleGestureDetector detector);
        }
    }
}
