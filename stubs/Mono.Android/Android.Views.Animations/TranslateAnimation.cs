// Stand-in for Android.Views.Animations.TranslateAnimation: moves a view between two offsets.
namespace Android.Views.Animations
{
    public class TranslateAnimation : Animation
    {
        public TranslateAnimation(float fromXDelta, float toXDelta, float fromYDelta, float toYDelta)
        {
        }
    }
}
