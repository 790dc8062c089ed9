// Stand-in for Android.Widget.Toast: a short message shown over the app; told to the host, which prints it.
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
            Android.App.AndroidHost.Show(this);
        }
    }
}
