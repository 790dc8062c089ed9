// Stand-in for Android.Views.IWindowManager: the display and the windows shown on it. A view added
// here is a window of its own (kept in a list, shown nowhere).
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views
{
    public interface IWindowManager : IViewManager
    {
        Display DefaultDisplay { get; }
    }

    public interface IViewManager : IJavaObject
    {
        void AddView(View view, ViewGroup.LayoutParams @params);
        void RemoveView(View view);
        void UpdateViewLayout(View view, ViewGroup.LayoutParams @params);
    }

    internal sealed class WindowManager : Java.Lang.Object, IWindowManager
    {
        readonly List<View> _Windows = new List<View>();

        internal WindowManager(Display display)
        {
            DefaultDisplay = display;
        }

        public Display DefaultDisplay { get; }

        public void AddView(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
            _Windows.Add(view);
        }

        public void RemoveView(View view)
        {
            _Windows.Remove(view);
        }

        public void UpdateViewLayout(View view, ViewGroup.LayoutParams @params)
        {
            view.LayoutParameters = @params;
        }
    }
}
