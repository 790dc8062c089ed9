// Stand-in for Android.Graphics.Movie: an animated picture (a GIF).
namespace Android.Graphics
{
    public class Movie : Java.Lang.Object
    {
    }
}
