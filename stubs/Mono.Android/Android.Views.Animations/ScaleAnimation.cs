// Stand-in for Android.Views.Animations.ScaleAnimation: scales a view about a pivot.
namespace Android.Views.Animations
{
    public class ScaleAnimation : Animation
    {
        public ScaleAnimation(float fromX, float toX, float fromY, float toY, float pivotX, float pivotY)
        {
        }
    }
}
