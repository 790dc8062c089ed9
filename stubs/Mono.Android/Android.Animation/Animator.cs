// Stand-in for Android.Animation.Animator and its listener: an animation of values over time.
// Nothing moves here: a started animator runs to its end at once, telling its listeners and
// AnimationStart/AnimationEnd handlers as it goes.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Animation
{
    public abstract class Animator : Java.Lang.Object
    {
        readonly List<IAnimatorListener> _Listeners = new List<IAnimatorListener>();

        protected Animator()
        {
        }

        public virtual long Duration { get; set; } = 300;

        public virtual Animator SetDuration(long duration)
        {
            Duration = duration;
            return this;
        }

        public virtual long StartDelay { get; set; }

        public virtual ITimeInterpolator Interpolator { get; private set; }

        public virtual void SetInterpolator(ITimeInterpolator value)
        {
            Interpolator = value;
        }

        public Java.Lang.Object Target { get; private set; }

        public virtual void SetTarget(Java.Lang.Object target)
        {
            Target = target;
        }

        public virtual bool IsRunning { get; private set; }

        public void AddListener(IAnimatorListener listener)
        {
            _Listeners.Add(listener);
        }

        public event EventHandler AnimationStart;

        public event EventHandler AnimationEnd;

        public event EventHandler AnimationCancel;

        public virtual void Start()
        {
            IsRunning = true;
            foreach (var l in _Listeners.ToArray())
                l.OnAnimationStart(this);
            AnimationStart?.Invoke(this, EventArgs.Empty);
            // Run and End follow at once, with no wait for StartDelay, so IsRunning is false again
            // when Start returns and a later Cancel or End does nothing; on Android the animation
            // would still be running then and Cancel would tell the listeners.
            Run();
            End();
        }

        // What the animator does over its time, done at once.
        internal abstract void Run();

        public virtual void End()
        {
            if (!IsRunning)
                return;
            IsRunning = false;
            foreach (var l in _Listeners.ToArray())
                l.OnAnimationEnd(this);
            AnimationEnd?.Invoke(this, EventArgs.Empty);
        }

        public virtual void Cancel()
        {
            if (!IsRunning)
                return;
            foreach (var l in _Listeners.ToArray())
                l.OnAnimationCancel(this);
            AnimationCancel?.Invoke(this, EventArgs.Empty);
            End();
        }

        public interface IAnimatorListener : IJavaObject
        {
            void OnAnimationCancel(Animator animation);
            void OnAnimationEnd(Animator animation);
            void OnAnimationRepeat(Animator animation);
            void OnAnimationStart(Animator animation);
        }
    }

    public interface ITimeInterpolator : IJavaObject
    {
        float GetInterpolation(float input);
    }
}
