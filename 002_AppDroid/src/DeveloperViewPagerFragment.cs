/*
 * Shows a tabbed pager: it inflates a layout holding a ViewPager and a TabPageIndicator, gives the
 * pager a nested adapter, and then binds the indicator to that pager so its tabs follow the pages.
 * The adapter serves pages from an array and supplies each tab's title and icon by position, using
 * this fragment's child fragment manager.
 */
using System;
using Android.OS;
using Android.Views;
using Android.Support.V4.App;
using Android.Support.V4.View;
using Android.Content.PM;
using Android.Util;

using Core;

using DK.Ostebaronen.Droid.ViewPagerIndicator;

namespace App.Droid
{
	public class DeveloperViewPagerFragment : ViewModelFragment 
	{
		TabPageIndicator _Indicator;
		ViewPager _Pager;

		DeveloperPagerAdapter _Adapter;

		public DeveloperViewPagerFragment()
		{
		}

		public override void OnCreate(global::Android.OS.Bundle bundle)
		{
			base.OnCreate (bundle);
			// FullUser lets the hosting activity rotate with the sensor while still respecting the
			// user's rotation lock.
			Activity.RequestedOrientation = ScreenOrientation.FullUser;
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View view = inflater.Inflate (Resource.Layout.developer_view_pager_fragment, null);

			_Pager = view.FindViewById<ViewPager> (Resource.Id.pager);
			_Adapter = new DeveloperPagerAdapter (this, _Pager.Id);
			_Pager.Adapter = _Adapter;

			_Indicator = view.FindViewById<TabPageIndicator> (Resource.Id.indicator);
			// The indicator is bound only after the adapter is set because it reads tab titles and
			// icons through the pager's adapter.
			_Indicator.SetViewPager (_Pager);

			return view;
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);
		}

		public override void OnDestroyView()
		{
			base.OnDestroyView();
		}
			
		class DeveloperPagerAdapter : global::Android.Support.V13.App.FragmentPagerAdapter, DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces.IIconPageAdapter
		{
			global::Android.App.FragmentManager _FragmentManager;
			global::Android.App.Fragment[] _Fragments;

			/// <summary>
			/// Built on the parent's ChildFragmentManager, so the pages are nested fragments owned
			/// by this fragment rather than by the activity.
			/// </summary>
			public DeveloperPagerAdapter (ViewModelFragment parent, int containerViewId) : base (parent.ChildFragmentManager)
			{
			}

			public override int Count 
			{
				get { return _Fragments.Length; }
			}

			public override global::Android.App.Fragment GetItem(int position)
			{
				return _Fragments [position];
			}

			/// <summary>
			/// Only index 0 has an icon and any other index throws, so a new page also needs a case
			/// here and in GetPageTitleFormatted.
			/// </summary>
			public int GetIconResId (int index)
			{
				switch (index)
				{
				case 0:
					return Resource.Drawable.thumb;
				}
					
				throw new InvalidProgramException ("Add an icon resource for this panel's tab");
			}

			public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
			{
				switch (position)
				{
				case 0:
					return new Java.Lang.String("Games Demo");
				}

				throw new InvalidProgramException ("Add a case for your panel's string");
			}

			/// <summary>
			/// For example, viewId 5 and index 0 give "android:switcher:5:0".
			/// </summary>
			static string MakeFragmentName(int viewId, int index)
			{
				return string.Format("android:switcher:{0}:{1}", viewId, index);
			}
		}
	}	
}
