// Stand-in for Android.Provider.Settings: the system settings screens' intent actions.
namespace Android.Provider
{
    public sealed class Settings
    {
        Settings() { }

        public const string ActionLocationSourceSettings = "android.settings.LOCATION_SOURCE_SETTINGS";
    }
}
