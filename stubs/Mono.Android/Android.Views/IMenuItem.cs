// Stand-in for Android.Views.IMenuItem: one item of a menu.
using Android.Runtime;

namespace Android.Views
{
    /// <summary>
    /// Declares only a handful of Android's menu item members; each setter returns the item, as in
    /// Android.
    /// </summary>
    public interface IMenuItem : IJavaObject
    {
        int ItemId { get; }
        View ActionView { get; }
        IMenuItem SetActionView(View view);
        IMenuItem SetTitle(string title);
        IMenuItem SetVisible(bool visible);
        IMenuItem SetIcon(Android.Graphics.Drawables.Drawable icon);
        IMenuItem SetActionView(int resId);
    }
}
