// Stand-in for Android.Views.ViewTreeObserver: where a view tree's layout listeners are kept.
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Android.Views
{
    public sealed class ViewTreeObserver : Java.Lang.Object
    {
        readonly List<IOnGlobalLayoutListener> _Listeners = new List<IOnGlobalLayoutListener>();

        internal ViewTreeObserver()
        {
        }

        public bool IsAlive => true;

        public event EventHandler GlobalLayout;

        public void AddOnGlobalLayoutListener(IOnGlobalLayoutListener listener) => _Listeners.Add(listener);

        public void RemoveOnGlobalLayoutListener(IOnGlobalLayoutListener victim) => _Listeners.Remove(victim);

        public void RemoveGlobalOnLayoutListener(IOnGlobalLayoutListener victim) => _Listeners.Remove(victim);

        // Takes over another tree's listeners (that tree joined this one).
        internal void Merge(ViewTreeObserver other)
        {
            _Listeners.AddRange(other._Listeners);
            GlobalLayout += other.GlobalLayout;
        }

        // What a layout pass tells the listeners.
        internal void DispatchOnGlobalLayout()
        {
            foreach (var l in _Listeners.ToArray())
                l.OnGlobalLayout();
            GlobalLayout?.Invoke(this, EventArgs.Empty);
        }

        public interface IOnGlobalLayoutListener : IJavaObject
        {
            void OnGlobalLayout();
        }
    }
}
