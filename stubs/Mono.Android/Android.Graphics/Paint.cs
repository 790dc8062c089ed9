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
        FakeBoldText = 32,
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

        public bool AntiAlias
        {
            get { return (Flags & PaintFlags.AntiAlias) != 0; }
            set { Flags = value ? Flags | PaintFlags.AntiAlias : Flags & ~PaintFlags.AntiAlias; }
        }

        public bool FilterBitmap
        {
            get { return (Flags & PaintFlags.FilterBitmap) != 0; }
            set { Flags = value ? Flags | PaintFlags.FilterBitmap : Flags & ~PaintFlags.FilterBitmap; }
        }

        public bool FakeBoldText
        {
            get { return (Flags & PaintFlags.FakeBoldText) != 0; }
            set { Flags = value ? Flags | PaintFlags.FakeBoldText : Flags & ~PaintFlags.FakeBoldText; }
        }

        public Color Color { get; set; } = Color.Black;

        public int Alpha
        {
            get { return Color.A; }
            set { Color = new Color(Color.R, Color.G, Color.B, value); }
        }

        public void SetARGB(int a, int r, int g, int b)
        {
            Color = new Color(r, g, b, a);
        }

        public float StrokeWidth { get; set; }

        public Cap StrokeCap { get; set; } = Cap.Butt;

        public Join StrokeJoin { get; set; } = Join.Miter;

        public float TextSize { get; set; } = 12f;

        public Align TextAlign { get; set; } = Align.Left;

        Style _Style = Style.Fill;
        Typeface _Typeface;
        Shader _Shader;
        Xfermode _Xfermode;
        PathEffect _PathEffect;

        public void SetStyle(Style style) => _Style = style;

        public Typeface SetTypeface(Typeface typeface) => _Typeface = typeface;

        public Shader SetShader(Shader shader) => _Shader = shader;

        public Xfermode SetXfermode(Xfermode xfermode) => _Xfermode = xfermode;

        public PathEffect SetPathEffect(PathEffect effect) => _PathEffect = effect;

        /// <summary>
        /// The shadow is dropped here, while Android keeps it and draws it under text and shapes.
        /// </summary>
        public void SetShadowLayer(float radius, float dx, float dy, Color shadowColor)
        {
        }

        public void Reset()
        {
            Flags = 0;
            Color = Color.Black;
            StrokeWidth = 0;
            StrokeCap = Cap.Butt;
            StrokeJoin = Join.Miter;
            TextSize = 12f;
            TextAlign = Align.Left;
            _Style = Style.Fill;
            _Typeface = null;
            _Shader = null;
            _Xfermode = null;
            _PathEffect = null;
        }

        // No font is measured here: a character counts as half the text size wide, a line as the text size high.
        public void GetTextBounds(string text, int start, int end, Rect bounds)
        {
            bounds.Set(0, -(int)TextSize, (int)(Math.Max(0, end - start) * TextSize / 2), 0);
        }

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
