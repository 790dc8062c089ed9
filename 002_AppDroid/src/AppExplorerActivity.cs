/*
 * Hosts two AllAppsListFragment pages in a ViewPager with a tab indicator. Page 0 lists all apps
 * and page 1 lists the user's pinned apps. Each page gets its data source through the "source"
 * argument, and the Home action closes the activity.
 */
using System;
using System.Diagnostics;

using Android.App;
using Android.Content;
using Android.Net;
using Android.OS;
using Android.Support.V4.View;
using Android.Util;
using Android.Views;
using Android.Widget;

using Core;

using Vernacular;
using Android.Support.V13.App;
using DK.Ostebaronen.Droid.ViewPagerIndicator;

namespace App.Droid
{
	[Activity (Label = "@string/app_name", Exported = true, WindowSoftInputMode=SoftInput.AdjustPan)]			
	public class AppExplorerActivity : BaseSherlockActivity
	{
		ViewPager _ViewPager;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			Title = Catalog.GetString("More Apps");
			
			SetContentView(Resource.Layout.more_apps);

			_ViewPager = FindViewById<ViewPager>(Resource.Id.view_pager);
			_ViewPager.Adapter = new PagerAdapter(this);
			
			var indicator = FindViewById<TabPageIndicator>(Resource.Id.tab_indicator);
			indicator.SetViewPager(_ViewPager);
		
		}
		
		/// <summary>
		/// Home finishes the activity and reports the item as handled. Every other item goes to the
		/// base class.
		/// </summary>
		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					Finish();
					return true;
			}
			return base.OnOptionsItemSelected (item);
		}

		/// <summary>
		/// Count, GetItem and GetPageTitleFormatted must stay in step. Each method handles
		/// positions 0 and 1 and throws for anything else.
		/// </summary>
		class PagerAdapter : FragmentPagerAdapter
		{
			public PagerAdapter(Android.App.Activity activity) : base(activity.FragmentManager)
			{
			}
			
			public override int Count {
				get {
					return 2;
				}
			}
			
			/// <summary>
			/// Each page is a new fragment whose "source" argument selects the data source its view
			/// model is built from.
			/// </summary>
			public override Android.App.Fragment GetItem (int position)
			{
				var fragment = new AllAppsListFragment();
				
				var arguments = new Bundle();
				string source;

				switch (position)
				{
					case 0:
						source = Core.AppListViewModel.AllAppsDataSource.source;
						break;
					case 1:
						source = Core.AppListViewModel.MyAppsDataSource.source;
						break;
					default:
						throw new InvalidProgramException("Invalid tab index");
				}
				
				
				arguments.PutString("source", source);				
				fragment.Arguments = arguments;				
				return fragment;
			}
			
			public override Java.Lang.ICharSequence GetPageTitleFormatted (int position)
			{
				switch (position)
				{
					case 0:
						var all = Catalog.GetString("All", "Title of the tab that shows a list of all apps available to the user.");
						return new Java.Lang.String(all);
					case 1:
						var myApps = Catalog.GetString("My Apps", "Title of the tab that shows a list of apps the user has pinned.");
						return new Java.Lang.String(myApps);
					default:
						throw new InvalidProgramException("Invalid tab index for title");
				}
			}
		}
	}
}
