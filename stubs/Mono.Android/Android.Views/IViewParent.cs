// Stand-in for Android.Views.IViewParent: what holds a view (a ViewGroup).
using Android.Runtime;

namespace Android.Views
{
    public interface IViewParent : IJavaObject
    {
        IViewParent Parent { get; }
        void RequestTransparentRegion(View child);
    }
}
