// Stand-in for Android.Graphics.Drawables.StateListDrawable: a drawable for each set of view
// states (pressed, enabled...); it keeps them in the order they were added.
using System.Collections.Generic;

namespace Android.Graphics.Drawables
{
    public class StateListDrawable : Drawable
    {
        readonly List<KeyValuePair<int[], Drawable>> _States = new List<KeyValuePair<int[], Drawable>>();

        public StateListDrawable()
        {
        }

        public void AddState(int[] stateSet, Drawable drawable)
        {
            _States.Add(new KeyValuePair<int[], Drawable>(stateSet, drawable));
        }

        public override void Draw(Canvas canvas)
        {
        }
    }
}
