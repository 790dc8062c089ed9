// Stand-in for Android.Preferences.PreferenceManager: the app's default shared preferences
// ("<package>_preferences", as Android names them).
using Android.Content;

namespace Android.Preferences
{
    public class PreferenceManager : Java.Lang.Object
    {
        PreferenceManager() { }

        public static ISharedPreferences GetDefaultSharedPreferences(Context context) =>
            context.GetSharedPreferences(context.PackageName + "_preferences", FileCreationMode.Private);
    }
}
