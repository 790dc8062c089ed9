// Stand-in for Android.Text.Format.Time: a moment in time; a new one is the epoch.
namespace Android.Text.Format
{
    public class Time : Java.Lang.Object
    {
        public Time()
        {
        }

        public long ToMillis(bool ignoreDst) => 0;
    }
}
