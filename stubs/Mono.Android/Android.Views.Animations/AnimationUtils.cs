// Stand-in for Android.Views.Animations.AnimationUtils: loads the animation an anim resource names.
// No tween is played here, so a loaded animation is a plain one that keeps no more than its settings.
using Android.Content;

namespace Android.Views.Animations
{
    public class AnimationUtils : Java.Lang.Object
    {
        public static Animation LoadAnimation(Context context, int id)
        {
            return new AnimationSet(true);
        }
    }
}
