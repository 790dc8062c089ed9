// Stand-in for Android.Util.DisplayMetrics: the screen's size and density (a 360x640 dp phone at
// density 2).
using System;
using Android.Runtime;

namespace Android.Util
{
    public class DisplayMetrics : Java.Lang.Object
    {
        public DisplayMetrics() { }

        /// <summary>
        /// These defaults are fixed here, unlike Android, where a new DisplayMetrics holds zeros
        /// until it is filled in.
        /// </summary>
        public float Density { get; set; } = 2f;
        public DisplayMetricsDensity DensityDpi { get; set; } = DisplayMetricsDensity.Xhigh;
        public float ScaledDensity { get; set; } = 2f;
        public int WidthPixels { get; set; } = 720;
        public int HeightPixels { get; set; } = 1280;
        public float Xdpi { get; set; } = 320f;
        public float Ydpi { get; set; } = 320f;

        public void SetTo(DisplayMetrics o)
        {
            Density = o.Density; DensityDpi = o.DensityDpi; ScaledDensity = o.ScaledDensity;
            WidthPixels = o.WidthPixels; HeightPixels = o.HeightPixels; Xdpi = o.Xdpi; Ydpi = o.Ydpi;
        }
    }

    public enum DisplayMetricsDensity
    {
        Low = 120,
        Medium = 160,
        Tv = 213,
        High = 240,
        Xhigh = 320,
        Xxhigh = 480,
        Xxxhigh = 640,
        Default = 160,
    }
}
