// Stand-in for Android.Views.Animations.AlphaAnimation: fades a view between two alphas.
namespace Android.Views.Animations
{
    public class AlphaAnimation : Animation
    {
        public AlphaAnimation(float fromAlpha, float toAlpha)
        {
            FromAlpha = fromAlpha;
            ToAlpha = toAlpha;
        }

        internal float FromAlpha { get; }

        internal float ToAlpha { get; }
    }
}
