// Stand-in for Android.Animation.ValueAnimator: animates a value between keyframes. Run at once, it
// takes its last keyframe and tells its update listeners and Update handlers.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Animation
{
    public enum ValueAnimatorRepeatMode
    {
        Restart = 1,
        Reverse = 2,
    }

    public class ValueAnimator : Animator
    {
        public const int Infinite = -1;

        readonly List<IAnimatorUpdateListener> _UpdateListeners = new List<IAnimatorUpdateListener>();
        float[] _Values = new float[0];

        public ValueAnimator()
        {
        }

        public static ValueAnimator OfFloat(params float[] values)
        {
            var animator = new ValueAnimator();
            animator.SetFloatValues(values);
            return animator;
        }

        public virtual void SetFloatValues(params float[] values)
        {
            _Values = values ?? new float[0];
            AnimatedValue = _Values.Length > 0 ? new Java.Lang.Float(_Values[0]) : null;
        }

        public Java.Lang.Object AnimatedValue { get; private set; }

        public int RepeatCount { get; set; }

        public ValueAnimatorRepeatMode RepeatMode { get; set; } = ValueAnimatorRepeatMode.Restart;

        public new ValueAnimator SetDuration(long duration)
        {
            base.SetDuration(duration);
            return this;
        }

        public void AddUpdateListener(IAnimatorUpdateListener listener)
        {
            _UpdateListeners.Add(listener);
        }

        public event EventHandler<AnimatorUpdateEventArgs> Update;

        internal override void Run()
        {
            // RepeatCount and RepeatMode are not used: the value jumps once to the last keyframe
            // and the update listeners hear once, where Android repeats or reverses and calls
            // OnAnimationRepeat.
            if (_Values.Length > 0)
                AnimatedValue = new Java.Lang.Float(_Values[_Values.Length - 1]);
            OnValueSet();
            foreach (var l in _UpdateListeners.ToArray())
                l.OnAnimationUpdate(this);
            Update?.Invoke(this, new AnimatorUpdateEventArgs(this));
        }

        // What an animated value does to the target (an ObjectAnimator sets the property).
        internal virtual void OnValueSet()
        {
        }

        internal float LastValue => _Values.Length > 0 ? _Values[_Values.Length - 1] : 0f;

        public interface IAnimatorUpdateListener : IJavaObject
        {
            void OnAnimationUpdate(ValueAnimator animation);
        }

        public class AnimatorUpdateEventArgs : EventArgs
        {
            public AnimatorUpdateEventArgs(ValueAnimator animation)
            {
                Animation = animation;
            }

            public ValueAnimator Animation { get; }
        }
    }
}
