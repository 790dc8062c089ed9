// Stand-in for Android.Views.MotionEvent: one touch event, with its action and the position of each
// pointer (finger) down.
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
        readonly int[] _Ids;
        readonly float[] _Xs;
        readonly float[] _Ys;

        MotionEvent(long downTime, long eventTime, MotionEventActions action, int[] ids, float[] xs, float[] ys)
        {
            DownTime = downTime;
            EventTime = eventTime;
            Action = action;
            _Ids = ids;
            _Xs = xs;
            _Ys = ys;
        }

        public MotionEventActions Action { get; set; }

        public long DownTime { get; }

        public long EventTime { get; }

        public int PointerCount => _Ids.Length;

        public static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, float x, float y, int metaState)
        {
            return new MotionEvent(downTime, eventTime, action, new[] { 0 }, new[] { x }, new[] { y });
        }

        // An event of several pointers (what a touch screen gives for a pinch).
        internal static MotionEvent Obtain(long downTime, long eventTime, MotionEventActions action, int[] pointerIds, float[] xs, float[] ys)
        {
            return new MotionEvent(downTime, eventTime, action, pointerIds, xs, ys);
        }

        public int GetPointerId(int pointerIndex) => _Ids[pointerIndex];

        public int FindPointerIndex(int pointerId) => Array.IndexOf(_Ids, pointerId);

        public float GetX() => _Xs[0];

        public float GetY() => _Ys[0];

        public float GetX(int pointerIndex) => _Xs[pointerIndex];

        public float GetY(int pointerIndex) => _Ys[pointerIndex];

        // The screen has no offset here: raw positions are the event's.
        public float RawX => _Xs[0];

        public float RawY => _Ys[0];
    }
}
