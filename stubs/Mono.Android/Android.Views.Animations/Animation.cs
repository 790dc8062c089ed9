// Stand-in for Android.Views.Animations.Animation: a tween of a view over time. Nothing moves on
// screen here; an animation keeps its settings, and when started it ends at once, telling its
// listener and its events so.
using System;
using Android.Runtime;

namespace Android.Views.Animations
{
    public enum RepeatMode
    {
        Restart = 1,
        Reverse = 2,
    }

    public abstract class Animation : Java.Lang.Object
    {
        public const int Infinite = -1;

        IAnimationListener _Listener;

        protected Animation()
        {
        }

        public virtual long Duration { get; set; }

        public virtual bool FillAfter { get; set; }

        public virtual bool FillEnabled { get; set; }

        public virtual long StartOffset { get; set; }

        public virtual int RepeatCount { get; set; }

        public virtual RepeatMode RepeatMode { get; set; } = RepeatMode.Restart;

        // The sizes the animation works against (its own and its parent's).
        public virtual void Initialize(int width, int height, int parentWidth, int parentHeight)
        {
        }

        public void Cancel()
        {
        }

        public virtual IInterpolator Interpolator { get; set; }

        public event EventHandler<AnimationStartEventArgs> AnimationStart;

        public event EventHandler<AnimationEndEventArgs> AnimationEnd;

        public void SetAnimationListener(IAnimationListener listener)
        {
            _Listener = listener;
        }

        // What View.StartAnimation does with it: start, and end at once.
        internal void Run()
        {
            _Listener?.OnAnimationStart(this);
            AnimationStart?.Invoke(this, new AnimationStartEventArgs(this));
            _Listener?.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, new AnimationEndEventArgs(this));
        }

        public interface IAnimationListener : IJavaObject
        {
            void OnAnimationEnd(Animation animation);
            void OnAnimationRepeat(Animation animation);
            void OnAnimationStart(Animation animation);
        }

        public class AnimationStartEventArgs : EventArgs
        {
            public AnimationStartEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }

        public class AnimationEndEventArgs : EventArgs
        {
            public AnimationEndEventArgs(Animation animation)
            {
                Animation = animation;
            }

            public Animation Animation { get; }
        }
    }
}
