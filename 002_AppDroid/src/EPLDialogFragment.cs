/*
 * Shows a dialog with three swipeable pages and two buttons, and reports through the Finished
 * event whether the user chose to join. OnCreateView inflates the layout and labels the buttons
 * with localized strings. It defers binding the pager adapter and page indicator to a posted
 * callback. The nested adapter reuses page fragments the fragment manager already holds under the
 * pager's tags and creates the rest. Either button dismisses the dialog, raises Finished once,
 * then clears its handlers.
 */
using System;
using Android.App;
using Android.Graphics;
using Android.OS;
using Android.Support.V13.App;
using Android.Support.V4.View;
using Android.Widget;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Android.Views;
using Java.Lang;

namespace App.Droid
{
    public class EPLDialogFragment : DialogFragment
    {
        ViewPager _Pager;
        EPLPagerAdapter _PagerAdapter;
        CirclePageIndicator _Indicator;

        /// <summary>
        /// Starts as an empty delegate, so raising it needs no null check; Dismiss(bool) resets it
        /// the same way after firing.
        /// </summary>
        public event Core.EPLViewModel.EPLHandler Finished = delegate { };

        public EPLDialogFragment()
        {
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            var self = inflater.Inflate(Resource.Layout.EPLDialogFragment, null);

            _Pager = self.FindViewById<ViewPager>(Resource.Id.EPLFragmentPager);
            // The adapter gets the pager's id so its tags match the ones given to page fragments
            // that are already held.
            _PagerAdapter = new EPLPagerAdapter(this, _Pager.Id);
            _Indicator = self.FindViewById<CirclePageIndicator>(Resource.Id.EPLFragmentIndicator);

            var noButton = self.FindViewById<TextView>(Resource.Id.EPLFragmentButtonNo);
            noButton.Text = Core.EPLViewModel.LocalizedMaybeLater;
            noButton.Click += NoClicked;

            var yesButton = self.FindViewById<TextView>(Resource.Id.EPLFragmentButtonYes);
            yesButton.Text = Core.EPLViewModel.LocalizedJoinNow;
            yesButton.Click += YesClicked;

            // The indicator stays hidden until the posted callback binds it, so it never shows
            // without a pager behind it.
            _Indicator.Visibility = ViewStates.Gone;

            // The adapter and indicator binding run from the view's message queue, after
            // OnCreateView has returned.
            self.Post(delegate
            {
                _Pager.Adapter = _PagerAdapter;
                _Indicator.SetViewPager(_Pager);
                _Indicator.Visibility = ViewStates.Visible;
            });

            return self;
        }

        public void NoClicked(object sender, EventArgs args)
        {
            Dismiss(false);
        }

        public void YesClicked(object sender, EventArgs args)
        {
            Dismiss(true);
        }

        public void Dismiss(bool IsGoingToJoin)
        {
            Dismiss();
            Finished(this, new Core.EPLViewModel.EPLEventArgs(IsGoingToJoin));
            // Replacing the handlers with an empty delegate drops every subscriber, so a second
            // call raises the event to no one.
            Finished = delegate { };
        }

        #region Pagers

        /// <summary>
        /// Supplies the pager with three fixed page fragments and gives the indicator an icon id
        /// for each page.
        /// </summary>
        class EPLPagerAdapter : FragmentPagerAdapter, DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces.IIconPageAdapter
        {
            private Android.App.FragmentManager _FragmentManager;

            private Android.App.Fragment[] _Fragments;

            private Android.App.Fragment _Context;

            /// <summary>
            /// On API 17 and later the pages nest in the dialog through its child fragment manager;
            /// on older versions they go to the activity's manager. The field below repeats this
            /// choice, so lookups use the same manager the base adapter adds to.
            /// </summary>
            public EPLPagerAdapter(Android.App.Fragment parent, int containerViewId) : base(Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBeanMr1 ? parent.ChildFragmentManager : parent.Activity.FragmentManager)
            {
                _Context = parent;
                if (Android.OS.Build.VERSION.SdkInt >= Android.OS.BuildVersionCodes.JellyBeanMr1)
                    _FragmentManager = parent.ChildFragmentManager;
                else
                    _FragmentManager = parent.Activity.FragmentManager;

                // Each slot holds either a fragment the manager already has under that position's
                // tag or a new one, so the adapter hands out the instances the manager holds
                // rather than duplicates.
                _Fragments = new Android.App.Fragment[3];

                // For a pager id of 42 and position 0 the tag is android:switcher:42:0, the format
                // the base pager adapter uses when it adds a page fragment.
                string tag1 = MakeFragmentName(containerViewId, 0);
                EPLFirstFragment f1 = _FragmentManager.FindFragmentByTag(tag1) as EPLFirstFragment;
                if (f1 == null)
                {
                    f1 = new EPLFirstFragment();
                }

                string tag2 = MakeFragmentName(containerViewId, 1);
                EPLSecondFragment f2 = _FragmentManager.FindFragmentByTag(tag2) as EPLSecondFragment;
                if (f2 == null)
                {
                    f2 = new EPLSecondFragment();
                }

                string tag3 = MakeFragmentName(containerViewId, 2);
                EPLThirdFragment f3 = _FragmentManager.FindFragmentByTag(tag3) as EPLThirdFragment;
                if (f3 == null)
                {
                    f3 = new EPLThirdFragment();
                }

                _Fragments[0] = f1;
                _Fragments[1] = f2;
                _Fragments[2] = f3;
            }

            public override int Count => _Fragments.Length;

            /// <summary>
            /// Positions 0 to 2 map to dot drawables; any other index throws.
            /// </summary>
            public int GetIconResId (int index)
            {
                switch (index)
                {
                    case 0:
                        return Resource.Drawable.dot_off;
                    case 1:
                        return Resource.Drawable.dot_on;
                    case 2:
                        return Resource.Drawable.dot_on;
                    default:
                        throw new InvalidProgramException("You coded real bad exception");
                }
            }

            /// <summary>
            /// A position outside 0 to 2 throws an index error from the array.
            /// </summary>
            public override Android.App.Fragment GetItem(int position)
            {
                return _Fragments [position];
            }

            public static string MakeFragmentName (int viewId, int index)
            {
                return string.Format ("android:switcher:{0}:{1}", viewId, index);
            }
        }

        /// <summary>
        /// First page: fills two text views with localized intro strings.
        /// </summary>
        public class EPLFirstFragment : Fragment
        {
            public EPLFirstFragment()
            {
            }

            public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                // Passing the container with attach set to false takes the layout params from the
                // pager without adding the view; the pager attaches it itself.
                var self = inflater.Inflate(Resource.Layout.EPLDialogFragment_Pager1, container, false);

                var textView1 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager1TextView1);
                textView1.Text = Core.EPLViewModel.LocalizedIntro;

                var textView2 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager1TextView2);
                textView2.Text = Core.EPLViewModel.LocalizedConnectToOmlet;

                return self;
            }
        }

        /// <summary>
        /// Second page: two localized text views, built the same way as the first page.
        /// </summary>
        public class EPLSecondFragment : Fragment
        {
            public EPLSecondFragment()
            {
            }

            public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                var self = inflater.Inflate(Resource.Layout.EPLDialogFragment_Pager2, container, false);

                var textView1 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager2TextView1);
                textView1.Text = Core.EPLViewModel.LocalizedClickTheApp;

                var textView2 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager2TextView2);
                textView2.Text = Core.EPLViewModel.LocalizedFindApp;

                return self;
            }
        }

        /// <summary>
        /// Third page: a title and a description, then a rules title and four rule strings, all
        /// localized.
        /// </summary>
        public class EPLThirdFragment : Fragment
        {
            public EPLThirdFragment()
            {
            }

            public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
            {
                var self = inflater.Inflate(Resource.Layout.EPLDialogFragment_Pager3, container, false);

                var textView1 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager3TextView1);
                textView1.Text = Core.EPLViewModel.LocalizedPredictTitle;

                var textView2 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager3TextView2);
                textView2.Text = Core.EPLViewModel.LocalizedPredictDescription;

                var textView3 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager3TextView3);
                textView3.Text = Core.EPLViewModel.LocalizedRulesTitle;

                var textView4 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager3TextView4);
                textView4.Text = Core.EPLViewModel.LocalizedRule1;

                var textView5 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager3TextView5);
                textView5.Text = Core.EPLViewModel.LocalizedRule2;

                var textView6 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager3TextView6);
                textView6.Text = Core.EPLViewModel.LocalizedRule3;

                var textView7 = self.FindViewById<TextView>(Resource.Id.EPLFragmentPager3TextView7);
                textView7.Text = Core.EPLViewModel.LocalizedRule4;

                return self;
            }
        }
        #endregion
    }
}
