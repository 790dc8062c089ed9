// Stand-in for Android.Graphics.Paint: how to draw (color, stroke, text size...); it keeps its settings.
using System;

namespace Android.Graphics
{
    [Flags]
    public enum PaintFlags
    {
        AntiAlias = 1,
        FilterBitmap = 2,
        Dither = 4,
    }

    public class Paint : Java.Lang.Object
    {
        public Paint()
        {
        }

        public Paint(PaintFlags flags)
        {
            Flags = flags;
        }

        public PaintFlags Flags { get; set; }

        public sealed class Style : Java.Lang.Object
        {
            public static readonly Style Fill = new Style();
            public static readonly Style Stroke = new Style();
            public static readonly Style FillAndStroke = new Style();
        }

        public sealed class Cap : Java.Lang.Object
        {
            public static readonly Cap Butt = new Cap();
            public static readonly Cap Round = new Cap();
            public static readonly Cap Square = new Cap();
        }

        public sealed class Join : Java.Lang.Object
        {
            public static readonly Join Miter = new Join();
            public static readonly Join Round = new Join();
            public static readonly Join Bevel = new Join();
        }

        public sealed class Align : Java.Lang.Object
        {
            public static readonly Align Left = new Align();
            public static readonly Align Center = new Align();
            public static readonly Align Right = new Align();
        }
    }
}
