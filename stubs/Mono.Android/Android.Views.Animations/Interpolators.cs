// Stand-in for Android.Views.Animations.IInterpolator and the interpolators the app names: how an
// animation's time maps to its progress.
using System;

namespace Android.Views.Animations
{
    public interface IInterpolator : Android.Animation.ITimeInterpolator
    {
    }

    public class LinearInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => input;
    }

    /// <summary>
    /// Fixed at Android's default factor of 1, so it gives the input squared; Android's class also
    /// takes a factor and then raises the input to twice that factor.
    /// </summary>
    public class AccelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => input * input;
    }

    public class DecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => 1f - (1f - input) * (1f - input);
    }

    public class BounceInterpolator : Java.Lang.Object, IInterpolator
    {
        static float Bounce(float t) => t * t * 8f;

        public float GetInterpolation(float t)
        {
            t *= 1.1226f;
            if (t < 0.3535f) return Bounce(t);
            if (t < 0.7408f) return Bounce(t - 0.54719f) + 0.7f;
            if (t < 0.9644f) return Bounce(t - 0.8526f) + 0.9f;
            return Bounce(t - 1.0435f) + 0.95f;
        }
    }

    public class AccelerateDecelerateInterpolator : Java.Lang.Object, IInterpolator
    {
        public float GetInterpolation(float input) => (float)(Math.Cos((input + 1) * Math.PI) / 2.0) + 0.5f;
    }
}
