// Stand-in for Xamarin.Android's Android.Graphics.Format (PixelFormat): how a surface's pixels are stored.
namespace Android.Graphics
{
    public enum Format
    {
        Unknown = 0,
        Translucent = -3,
        Transparent = -2,
        Opaque = -1,
        Rgba8888 = 1,
        Rgb565 = 4,
    }
}
