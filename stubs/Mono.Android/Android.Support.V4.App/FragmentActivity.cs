// Stand-in for the Android support library's Android.Support.V4.App.FragmentActivity: an activity
// that hosts support fragments. The app names the type and uses none of it.
namespace Android.Support.V4.App
{
    public class FragmentActivity : Android.App.Activity
    {
        public FragmentActivity()
        {
        }
    }
}
