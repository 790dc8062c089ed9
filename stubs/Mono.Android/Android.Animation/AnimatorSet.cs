// Stand-in for Android.Animation.AnimatorSet: animators played together or one after another; run
// at once, each plays in the order the set was built.
using System.Collections.Generic;

namespace Android.Animation
{
    public sealed class AnimatorSet : Animator
    {
        readonly List<Animator> _Order = new List<Animator>();

        public AnimatorSet()
        {
        }

        public new AnimatorSet SetDuration(long duration)
        {
            base.SetDuration(duration);
            foreach (var a in _Order)
                a.SetDuration(duration);
            return this;
        }

        public override void SetTarget(Java.Lang.Object target)
        {
            base.SetTarget(target);
            foreach (var a in _Order)
                a.SetTarget(target);
        }

        public override void SetInterpolator(ITimeInterpolator value)
        {
            base.SetInterpolator(value);
            foreach (var a in _Order)
                a.SetInterpolator(value);
        }

        public void PlayTogether(params Animator[] items)
        {
            foreach (var a in items)
                Add(a, _Order.Count);
        }

        public Builder Play(Animator anim)
        {
            Add(anim, _Order.Count);
            return new Builder(this, anim);
        }

        void Add(Animator anim, int index)
        {
            if (anim != null && !_Order.Contains(anim))
                _Order.Insert(index, anim);
        }

        // Children loaded by AnimatorInflater.
        internal void AddChild(Animator anim) => Add(anim, _Order.Count);

        internal override void Run()
        {
            // Children start one by one in _Order, each running to its end before the next starts;
            // PlayTogether, With and Before only decide that order here, where Android times them
            // against each other.
            foreach (var a in _Order.ToArray())
                a.Start();
        }

        public class Builder : Java.Lang.Object
        {
            readonly AnimatorSet _Set;
            readonly Animator _Anchor;

            internal Builder(AnimatorSet set, Animator anchor)
            {
                _Set = set;
                _Anchor = anchor;
            }

            public Builder With(Animator anim)
            {
                _Set.Add(anim, _Set._Order.IndexOf(_Anchor) + 1);
                return this;
            }

            public Builder Before(Animator anim)
            {
                _Set.Add(anim, _Set._Order.Count);
                return this;
            }
        }
    }
}
