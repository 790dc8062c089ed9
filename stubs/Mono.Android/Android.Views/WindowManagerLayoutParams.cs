// Stand-in for Android.Views.WindowManagerLayoutParams (WindowManager.LayoutParams): a window's
// size, place, type and flags.
using Android.Graphics;

namespace Android.Views
{
    /// <summary>
    /// Only four of Android's window types, each with Android's number.
    /// </summary>
    public enum WindowManagerTypes
    {
        BaseApplication = 1,
        Application = 2,
        SystemAlert = 2003,
        SystemError = 2010,
    }

    public class WindowManagerLayoutParams : ViewGroup.LayoutParams
    {
        public WindowManagerLayoutParams() : base(MatchParent, MatchParent)
        {
        }

        public WindowManagerLayoutParams(int w, int h, WindowManagerTypes type, WindowManagerFlags flags, Format format) : base(w, h)
        {
            Type = type;
            Flags = flags;
            Format = format;
        }

        public WindowManagerTypes Type { get; set; } = WindowManagerTypes.Application;

        public WindowManagerFlags Flags { get; set; }

        public Format Format { get; set; }

        public GravityFlags Gravity { get; set; }

        public int X { get; set; }

        public int Y { get; set; }

        public float DimAmount { get; set; } = 1f;

        public int WindowAnimations { get; set; }

        public SoftInput SoftInputMode { get; set; }
    }
}
