// Stand-in for Android.Views.GestureDetector: turns touch events into gestures for its listener. A
// press and release close together is a single tap; a press, a move and a release is a scroll then
// (when fast) a fling.
using Android.Content;
using Android.Runtime;

namespace Android.Views
{
    public class GestureDetector : Java.Lang.Object
    {
        /// <summary>
        /// OnShowPress and OnLongPress are never called here, unlike Android, which calls them
        /// while a press is held.
        /// </summary>
        readonly IOnGestureListener _Listener;
        MotionEvent _Down;
        MotionEvent _Last;
        bool _Moved;

        public GestureDetector(IOnGestureListener listener)
        {
            _Listener = listener;
        }

        public GestureDetector(Context context, IOnGestureListener listener) : this(listener)
        {
        }

        public virtual bool OnTouchEvent(MotionEvent ev)
        {
            switch (ev.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    _Down = _Last = ev;
                    _Moved = false;
                    return _Listener.OnDown(ev);
                // Every move counts as a scroll here, with no touch slop, unlike Android, which
                // scrolls only after the finger has passed the slop.
                case MotionEventActions.Move:
                    if (_Down == null)
                        return false;
                    var handled = _Listener.OnScroll(_Down, ev, _Last.GetX() - ev.GetX(), _Last.GetY() - ev.GetY());
                    _Last = ev;
                    _Moved = true;
                    return handled;
                case MotionEventActions.Up:
                    if (_Down == null)
                        return false;
                    var down = _Down;
                    _Down = null;
                    if (!_Moved)
                        return _Listener.OnSingleTapUp(ev);
                    // The velocity is the average in pixels per second over the whole gesture,
                    // with no minimum, while Android takes it from the latest motion and flings
                    // only above a minimum velocity.
                    var seconds = (ev.EventTime - down.EventTime) / 1000f;
                    return seconds > 0 && _Listener.OnFling(down, ev, (ev.GetX() - down.GetX()) / seconds, (ev.GetY() - down.GetY()) / seconds);
                default:
                    return false;
            }
        }

        public interface IOnGestureListener : IJavaObject
        {
            bool OnDown(MotionEvent e);
            bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY);
            void OnLongPress(MotionEvent e);
            bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY);
            void OnShowPress(MotionEvent e);
            bool OnSingleTapUp(MotionEvent e);
        }

        public class SimpleOnGestureListener : Java.Lang.Object, IOnGestureListener
        {
            public virtual bool OnDown(MotionEvent e) => false;

            public virtual bool OnFling(MotionEvent e1, MotionEvent e2, float velocityX, float velocityY) => false;

            public virtual void OnLongPress(MotionEvent e)
            {
            }

            public virtual bool OnScroll(MotionEvent e1, MotionEvent e2, float distanceX, float distanceY) => false;

            public virtual void OnShowPress(MotionEvent e)
            {
            }

            public virtual bool OnSingleTapUp(MotionEvent e) => false;
        }
    }
}
