// Stand-in for Android.Widget.Toast: a short message shown over the app; shown here on standard error.
using System;
using Android.Content;

namespace Android.Widget
{
    public enum ToastLength
    {
        Short = 0,
        Long = 1,
    }

    public class Toast : Java.Lang.Object
    {
        public Toast(Context context)
        {
        }

        internal string Text { get; private set; }

        internal Views.GravityFlags Gravity { get; private set; }

        public void SetGravity(Views.GravityFlags gravity, int xOffset, int yOffset)
        {
            Gravity = gravity;
        }

        public static Toast MakeText(Context context, string text, ToastLength duration)
        {
            return new Toast(context) { Text = text };
        }

        public virtual void Show()
        {
            Console.Error.WriteLine("Toast: " + Text);
        }
    }
}
