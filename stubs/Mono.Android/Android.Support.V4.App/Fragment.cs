// Stand-in for the Android support library's Android.Support.V4.App.Fragment: the library's own
// fragment. The app names the type and uses none of it.
namespace Android.Support.V4.App
{
    public class Fragment : Java.Lang.Object
    {
        public Fragment()
        {
        }
    }
}
