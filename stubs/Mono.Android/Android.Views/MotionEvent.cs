// Stand-in for Android.Views.MotionEvent: one touch event (action and pointer positions).
using System;

namespace Android.Views
{
    [Flags]
    public enum MotionEventActions
    {
        Down = 0,
        Up = 1,
        Move = 2,
        Cancel = 3,
        Outside = 4,
        PointerDown = 5,
        PointerUp = 6,
        Mask = 255,
        PointerIndexMask = 65280,
        PointerIndexShift = 8,
    }

    public sealed class MotionEvent : Java.Lang.Object
    {
        readonly float _X;
        readonly float _Y;

        MotionEvent(long downTime, long eventTime, MotionEventActions action, float x, float y)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            _X = x;
            _Y = y;
        }

        public MotionEventActions Action { get; set; }

        public long DownTime { get; }

        public long EventTime { get; }

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(downTime, eventTime, action, x, y);
        }

        public float GetX() => _X;

        public float GetY() => _Y;
    }
}
