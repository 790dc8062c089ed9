// Stand-in for Android.Views.ViewPropertyAnimator: animates a view's properties; here a started
// animation sets the end values at once and tells its listener it ended.
using System;
using System.Collections.Generic;
using Android.Animation;

namespace Android.Views
{
    public class ViewPropertyAnimator : Java.Lang.Object
    {
        readonly View _View;
        readonly List<Action> _Changes = new List<Action>();
        Animator.IAnimatorListener _Listener;

        internal ViewPropertyAnimator(View view)
        {
            _View = view;
        }

        public ViewPropertyAnimator Alpha(float value)
        {
            _Changes.Add(() => _View.Alpha = value);
            return this;
        }

        public ViewPropertyAnimator Y(float value)
        {
            _Changes.Add(() => _View.SetY(value));
            return this;
        }

        public ViewPropertyAnimator TranslationXBy(float value)
        {
            _Changes.Add(() => _View.TranslationX += value);
            return this;
        }

        /// <summary>
        /// The duration is ignored in this stub: Start applies every change at once, where Android
        /// animates over the duration.
        /// </summary>
        public ViewPropertyAnimator SetDuration(long duration)
        {
            return this;
        }

        public ViewPropertyAnimator SetListener(Animator.IAnimatorListener listener)
        {
            _Listener = listener;
            return this;
        }

        public void Start()
        {
            foreach (var change in _Changes)
                change();
            _Changes.Clear();
            // Only OnAnimationEnd is called here, with null; Android first calls OnAnimationStart
            // and passes the animator.
            _Listener?.OnAnimationEnd(null);
        }
    }
}
