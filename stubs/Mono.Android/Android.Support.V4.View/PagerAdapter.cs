// Stand-in for the Android support library's Android.Support.V4.View.PagerAdapter: what a ViewPager
// asks for its pages; it tells the pagers that show it when its data changed.
using System;
using System.Collections.Generic;
using Android.Database;
using Android.Runtime;
using Android.Views;

namespace Android.Support.V4.View
{
    public abstract class PagerAdapter : Java.Lang.Object
    {
        public const int PositionUnchanged = -1;
        public const int PositionNone = -2;

        protected PagerAdapter()
        {
        }

        protected PagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        readonly List<DataSetObserver> _Observers = new List<DataSetObserver>();

        public abstract int Count { get; }

        public abstract bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object);

        public virtual Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            // Returns null here; the support library throws UnsupportedOperationException when a
            // subclass does not override this.
            return null;
        }

        /// <summary>
        /// Does nothing here; the support library throws UnsupportedOperationException when this is
        /// not overridden.
        /// </summary>
        public virtual void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual void StartUpdate(ViewGroup container)
        {
        }

        public virtual void FinishUpdate(ViewGroup container)
        {
        }

        public virtual void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
        }

        public virtual int GetItemPosition(Java.Lang.Object @object)
        {
            return PositionUnchanged;
        }

        public virtual Java.Lang.ICharSequence GetPageTitleFormatted(int position)
        {
            return null;
        }

        public virtual void RegisterDataSetObserver(DataSetObserver observer)
        {
            lock (_Observers)
                _Observers.Add(observer);
        }

        public virtual void UnregisterDataSetObserver(DataSetObserver observer)
        {
            lock (_Observers)
                _Observers.Remove(observer);
        }

        public virtual void NotifyDataSetChanged()
        {
            DataSetObserver[] observers;
            lock (_Observers)
                observers = _Observers.ToArray();
            foreach (var o in observers)
                o.OnChanged();
        }
    }
}
