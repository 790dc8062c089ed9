// Stand-in for Android.Service.Chooser.ChooserTarget: one direct-share target offered to the
// system's chooser (title, icon, rank, the activity it opens and the extras handed to it).
using Android.Content;
using Android.Graphics.Drawables;
using Android.OS;

namespace Android.Service.Chooser
{
    public sealed class ChooserTarget : Java.Lang.Object
    {
        public ChooserTarget(string title, Icon icon, float score, ComponentName componentName, Bundle intentExtras)
        {
            Title = title;
            Icon = icon;
            Score = score;
            ComponentName = componentName;
            IntentExtras = intentExtras;
        }

        public string Title { get; }

        public Icon Icon { get; }

        public float Score { get; }

        public ComponentName ComponentName { get; }

        public Bundle IntentExtras { get; }
    }
}
