// Stand-in for the Android support library's Android.Support.V4.Content.IntentCompat: intent
// helpers. The app names the type and uses none of it.
namespace Android.Support.V4.Content
{
    public class IntentCompat : Java.Lang.Object
    {
    }
}
