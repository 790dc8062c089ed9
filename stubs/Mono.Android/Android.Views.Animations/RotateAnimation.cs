// Stand-in for Android.Views.Animations.RotateAnimation: turns a view about a pivot.
namespace Android.Views.Animations
{
    public class RotateAnimation : Animation
    {
        public RotateAnimation(float fromDegrees, float toDegrees, float pivotX, float pivotY)
        {
        }
    }
}
