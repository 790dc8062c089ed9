// Stand-in for Android.Graphics.Drawables.Drawable: something that can be drawn; it keeps its
// bounds and settings and draws nothing visible.
using System;
using System.IO;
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

        // A PixelFormat: -1 opaque, -2 transparent, -3 translucent.
        public virtual int Opacity => -3;

        public Rect Bounds { get; } = new Rect();

        public void SetBounds(int left, int top, int right, int bottom)
        {
            Bounds.Set(left, top, right, bottom);
        }

        public abstract void Draw(Canvas canvas);

        public static Drawable CreateFromStream(Stream @is, string srcName)
        {
            var bitmap = BitmapFactory.DecodeStream(@is);
            return bitmap == null ? null : new BitmapDrawable(bitmap);
        }
    }
}
