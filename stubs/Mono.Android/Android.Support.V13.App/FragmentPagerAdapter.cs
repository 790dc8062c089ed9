// Stand-in for the Android support library's Android.Support.V13.App.FragmentPagerAdapter: a pager
// adapter whose pages are fragments, added to the fragment manager in the pager's container (a
// page given back is detached and kept, as the library does); only the page shown (the primary
// item) has its menu visible and is visible to the user.
using System;
using Android.App;
using Android.Runtime;
using Android.Views;
using Android.Support.V4.View;

namespace Android.Support.V13.App
{
    public abstract class FragmentPagerAdapter : PagerAdapter
    {
        readonly FragmentManager _FragmentManager;
        FragmentTransaction _Transaction;
        Fragment _Primary;

        protected FragmentPagerAdapter(FragmentManager fm)
        {
            _FragmentManager = fm;
        }

        /// <summary>
        /// An adapter made this way has no fragment manager here, so instantiating or destroying
        /// pages throws; in Xamarin.Android it wraps a Java adapter that has one.
        /// </summary>
        protected FragmentPagerAdapter(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer)
        {
        }

        public abstract Fragment GetItem(int position);

        public virtual long GetItemId(int position) => position;

        static string MakeFragmentName(int viewId, long id) => "android:switcher:" + viewId + ":" + id;

        public override void StartUpdate(ViewGroup container)
        {
        }

        public override Java.Lang.Object InstantiateItem(ViewGroup container, int position)
        {
            if (_Transaction == null)
                _Transaction = _FragmentManager.BeginTransaction();
            var name = MakeFragmentName(container.Id, GetItemId(position));
            var fragment = _FragmentManager.FindFragmentByTag(name);
            if (fragment != null)
            {
                _Transaction.Attach(fragment);
            }
            else
            {
                fragment = GetItem(position);
                _Transaction.Add(container.Id, fragment, name);
            }
            if (fragment != _Primary)
            {
                fragment.SetMenuVisibility(false);
                fragment.UserVisibleHint = false;
            }
            return fragment;
        }

        public override void DestroyItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            if (_Transaction == null)
                _Transaction = _FragmentManager.BeginTransaction();
            _Transaction.Detach((Fragment)@object);
        }

        public override void SetPrimaryItem(ViewGroup container, int position, Java.Lang.Object @object)
        {
            // A null page throws below; the support library skips a null page and only clears the
            // primary item.
            var fragment = (Fragment)@object;
            if (fragment == _Primary)
                return;
            if (_Primary != null)
            {
                _Primary.SetMenuVisibility(false);
                _Primary.UserVisibleHint = false;
            }
            fragment.SetMenuVisibility(true);
            fragment.UserVisibleHint = true;
            _Primary = fragment;
        }

        public override void FinishUpdate(ViewGroup container)
        {
            if (_Transaction == null)
                return;
            var transaction = _Transaction;
            _Transaction = null;
            transaction.CommitAllowingStateLoss();
            _FragmentManager.ExecutePendingTransactions();
        }

        public override bool IsViewFromObject(Android.Views.View view, Java.Lang.Object @object)
        {
            return ((Fragment)@object).View == view;
        }
    }
}
