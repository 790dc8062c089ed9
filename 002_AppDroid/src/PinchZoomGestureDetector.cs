/*
 * Extends the platform scale detector with single-finger pan and click detection. Each event goes
 * first to the base detector for pinch handling. The tracked pointer's movement between Move
 * events is then stored in DeltaX and DeltaY before the listener's OnPan is called. A release that
 * stays under CLICK pixels from its start on both axes, with no pointer lifted since Down, calls
 * OnClick.
 */
using System;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Android.Views;

namespace App.Droid
{
    public class PinchZoomGestureDetector : ScaleGestureDetector
    {
        /// <summary>
        /// Distances are truncated to int before the comparison, so 2.9 pixels counts as a click
        /// and 3.2 does not.
        /// </summary>
        private const int CLICK = 3;
        private readonly IOnPinchZoomGestureListener _PinchZoomListener;
        private readonly PointF last = new PointF();
        private readonly PointF start = new PointF();
        private bool _MultiTouch;
        public ZoomState Mode;

        /// <summary>
        /// Id of the pointer whose coordinates drive panning; -1 means none.
        /// </summary>
        private int _ActivePointerId = InvalidPointerId;
        private const int InvalidPointerId = -1;

        public PinchZoomGestureDetector(Context context, IOnPinchZoomGestureListener listener) :
            base(context, listener)
        {
            _PinchZoomListener = listener;
        }

        /// <summary>
        /// Movement since the previous Move event, read by the listener during OnPan.
        /// </summary>
        public float DeltaX { get; private set; }

        public float DeltaY { get; private set; }

        public override bool OnTouchEvent(MotionEvent ev)
        {
            bool retVal = base.OnTouchEvent(ev);

            // The mask strips the pointer index bits so that secondary-pointer actions match these
            // cases.
            switch (ev.Action & MotionEventActions.Mask)
            {
                case MotionEventActions.Down:
                    _ActivePointerId = ev.GetPointerId(0);
                    _MultiTouch = false;
                    last.Set(new PointF(ev.GetX(), ev.GetY()));
                    start.Set(last);
                    Mode = ZoomState.Drag;

                    break;

                case MotionEventActions.Move:
                    {
                        if (Mode == ZoomState.Drag)
                        {
                            var pointerIndex = ev.FindPointerIndex(_ActivePointerId);

                            // The tracked pointer is missing from this event, so panning stops.
                            if (pointerIndex == -1)
                            {
                                Mode = ZoomState.None;
                            }
                            else
                            {
                                var current = new PointF(ev.GetX(pointerIndex), ev.GetY(pointerIndex));
                                DeltaX = current.X - last.X;
                                DeltaY = current.Y - last.Y;
                                _PinchZoomListener.OnPan(this);
                                // last is updated after the callback, so the next delta is
                                // measured from this point.
                                last.Set(current);
                            }
                        }
                    }
                    break;

                case MotionEventActions.Up:
                    {
                        Mode = ZoomState.None;
                        _ActivePointerId = InvalidPointerId;

                        var end = new PointF(ev.GetX(), ev.GetY());
                        var deltaX = (int) Math.Abs(end.X - start.X);
                        var deltaY = (int) Math.Abs(end.Y - start.Y);
                        if (!_MultiTouch && deltaX < CLICK && deltaY < CLICK)
                        {
                            _PinchZoomListener.OnClick(this);
                        }
                    }
                    break;

                case MotionEventActions.PointerUp:
                    _MultiTouch = true;
                    // PointerCount still includes the lifted pointer, so 2 means one finger
                    // remains to pan with.
                    if (ev.PointerCount == 2) // Only start dragging if the down event is after our first touch
                    {
                        Mode = ZoomState.Drag;
                        // Index of the lifted pointer, taken from the action's index bits.
                        int pointerIndex =
                            ((int)ev.Action & (int)MotionEventActions.PointerIndexMask) >>
                            (int)MotionEventActions.PointerIndexShift;
                        var pointerId = ev.GetPointerId(pointerIndex);

                        // If the lifted pointer was the tracked one, tracking moves to the other
                        // pointer, index 0 or 1.
                        if (_ActivePointerId == InvalidPointerId || _ActivePointerId == pointerId)
                        {
                            var newPointerIndex = (pointerIndex == 0 ? 1 : 0);
                            _ActivePointerId = ev.GetPointerId(newPointerIndex);
                        }

                        if (_ActivePointerId != InvalidPointerId)
                        {
                            pointerIndex = ev.FindPointerIndex(_ActivePointerId);
                            if (pointerIndex != InvalidPointerId)
                            {
                                // Restarting from the remaining pointer keeps the next Move from
                                // jumping by the distance between the fingers.
                                last.Set(new PointF(ev.GetX(pointerIndex), ev.GetY(pointerIndex)));
                                start.Set(last);
                            }
                        }
                    }
                    break;
            }
            return retVal;
        }

        #region Nested Types

        public enum ZoomState
        {
            None,
            Drag,
            Zoom,
        }

        /// <summary>
        /// Adds pan and click callbacks to the scale listener. OnPan receives the detector so
        /// DeltaX and DeltaY can be read.
        /// </summary>
        public interface IOnPinchZoomGestureListener : IOnScaleGestureListener
        {
            // New events:
            void OnPan(PinchZoomGestureDetector detector);

            void OnClick(PinchZoomGestureDetector detector);
        }

        #endregion Nested Types
    }
}
