// Stand-in for Android.Widget.ICheckable: a view with a checked state.
using Android.Runtime;

namespace Android.Widget
{
    public interface ICheckable : IJavaObject
    {
        bool Checked { get; set; }
        void Toggle();
    }
}
