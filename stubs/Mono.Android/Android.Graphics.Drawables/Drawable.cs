// Stand-in for Android.Graphics.Drawables.Drawable: something that can be drawn; it keeps its
// bounds and settings and draws nothing visible.
using System;
using Android.Runtime;

namespace Android.Graphics.Drawables
{
    public abstract class Drawable : Java.Lang.Object
    {
        protected Drawable()
        {
        }

        protected Drawable(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public virtual int IntrinsicWidth => -1;

        public virtual int IntrinsicHeight => -1;

        public abstract void Draw(Canvas canvas);
    }
}
