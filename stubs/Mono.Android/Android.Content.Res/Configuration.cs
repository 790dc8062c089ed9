// Stand-in for Android.Content.Res.Configuration: the device configuration (a portrait phone,
// the process's culture).
using System;
using Android.Runtime;

namespace Android.Content.Res
{
    public enum Orientation
    {
        Undefined = 0,
        Portrait = 1,
        Landscape = 2,
        Square = 3,
    }

    public class Configuration : Java.Lang.Object
    {
        public const int ScreenlayoutSizeMask = 15;
        public const int ScreenlayoutSizeSmall = 1;
        public const int ScreenlayoutSizeNormal = 2;
        public const int ScreenlayoutSizeLarge = 3;
        public const int ScreenlayoutSizeXlarge = 4;

        public Configuration() { }

        /// <summary>
        /// Unlike Android, whose copy takes every field, this copy leaves SmallestScreenWidthDp at
        /// its default.
        /// </summary>
        public Configuration(Configuration o)
        {
            if (o == null) return;
            Orientation = o.Orientation;
            Locale = o.Locale;
            ScreenLayout = o.ScreenLayout;
            FontScale = o.FontScale;
            ScreenWidthDp = o.ScreenWidthDp;
            ScreenHeightDp = o.ScreenHeightDp;
        }

        /// <summary>
        /// A new Configuration here starts as a 360 by 640 dp portrait screen; Android's
        /// constructor leaves orientation and screen sizes undefined.
        /// </summary>
        public Orientation Orientation { get; set; } = Orientation.Portrait;

        public Java.Util.Locale Locale { get; set; } = Java.Util.Locale.Default;

        public ScreenLayout ScreenLayout { get; set; } = ScreenLayout.SizeNormal;

        public float FontScale { get; set; } = 1f;

        public int ScreenWidthDp { get; set; } = 360;

        public int ScreenHeightDp { get; set; } = 640;

        public int SmallestScreenWidthDp { get; set; } = 360;
    }

    [Flags]
    public enum ScreenLayout
    {
        SizeUndefined = 0,
        SizeSmall = 1,
        SizeNormal = 2,
        SizeLarge = 3,
        SizeXlarge = 4,
        SizeMask = 15,
    }
}
