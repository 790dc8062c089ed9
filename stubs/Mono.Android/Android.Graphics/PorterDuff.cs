// Stand-in for Android.Graphics.PorterDuff, Xfermode and PorterDuffXfermode: how drawn pixels
// combine with those below.
namespace Android.Graphics
{
    /// <summary>
    /// Mode lacks Android's Add and Overlay; PorterDuffXfermode only keeps its mode, blending
    /// nothing.
    /// </summary>
    public class PorterDuff : Java.Lang.Object
    {
        public enum Mode
        {
            Clear = 0,
            Src = 1,
            Dst = 2,
            SrcOver = 3,
            DstOver = 4,
            SrcIn = 5,
            DstIn = 6,
            SrcOut = 7,
            DstOut = 8,
            SrcAtop = 9,
            DstAtop = 10,
            Xor = 11,
            Darken = 12,
            Lighten = 13,
            Multiply = 14,
            Screen = 15,
        }
    }

    public class Xfermode : Java.Lang.Object
    {
    }

    public class PorterDuffXfermode : Xfermode
    {
        public PorterDuffXfermode(PorterDuff.Mode mode)
        {
            Mode = mode;
        }

        internal PorterDuff.Mode Mode { get; }
    }
}
