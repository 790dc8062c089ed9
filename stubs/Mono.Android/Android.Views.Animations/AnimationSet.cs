// Stand-in for Android.Views.Animations.AnimationSet: animations played together.
using System.Collections.Generic;

namespace Android.Views.Animations
{
    public class AnimationSet : Animation
    {
        readonly List<Animation> _Animations = new List<Animation>();

        /// <summary>
        /// The flag is ignored here; on Android, true makes the children use the set's
        /// interpolator.
        /// </summary>
        public AnimationSet(bool shareInterpolator)
        {
        }

        public void AddAnimation(Animation a) => _Animations.Add(a);
    }
}
