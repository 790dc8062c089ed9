/*
 * Shows two tabs in a ViewPager with a TabPageIndicator: a received-challenges list and a
 * sent-challenges list, each a child fragment held by the nested GamesPagerAdapter. OnCreateView
 * builds the adapter first, then posts the step that attaches it to the pager and indicator,
 * keeping the indicator hidden until then. Selecting a page toggles the home activity's sliding
 * menu and calls GA.TrackEvent. Selecting the second page also clears the GamesUtil unread flag.
 * OnStart consumes the GamesUtil sidebar flag and may jump to the second tab. Child fragments are
 * found by "android:switcher" tags, so instances the FragmentManager already holds are reused
 * rather than duplicated.
 */
using System;
using System.Collections.Generic;
using Core;
using Android.Widget;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Util;
using Android.Views.Animations;
using Android.Support.V4.View;
using Android.App;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces;
using Core.App;
using Core.Utilities;
using Core.Model;
using Android.Support.V13.App;
using Android.Locations;
using Xamarin.Geolocation;

namespace App.Droid
{
	public class ChallengesViewPagerFragment : ViewModelFragment
	{
		TabPageIndicator _Indicator;
		ViewPager _Pager;
		GamesPagerAdapter _Adapter;
		ViewGroup _BetaScreen;

		public ChallengesViewPagerFragment()
		{
		}

		public override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// Needed for this fragment to take part in the options menu; OnResume then invalidates
			// the menu so it is rebuilt whenever the fragment becomes visible again.
			SetHasOptionsMenu (true);
		}

		public override void OnResume ()
		{
			base.OnResume ();

			this.Activity.InvalidateOptionsMenu ();
		}

		private ImageView _MenuProfileImageView;
		private ImageView _MenuProfileRedDot;
		private Xamarin.Geolocation.Geolocator _Geolocator;

		
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			View rootView = inflater.Inflate (Resource.Layout.VStackTabView, null);
			
			_Pager = rootView.FindViewById<ViewPager> (Resource.Id.pager);
			
			// The adapter is built before it is attached; its constructor already looks up or
			// creates both child fragments using the pager's id.
			_Adapter = new GamesPagerAdapter (this, _Pager.Id);
			
			_Indicator = rootView.FindViewById<TabPageIndicator> (Resource.Id.indicator);
			
			_Indicator.PageSelected += delegate(object sender, PageSelectedEventArgs args) {
				var homeActivity = Activity as HomeActivityPhone;
				if (null != homeActivity) {
					// Enable sidemenu swipe action only on the first tab
					homeActivity.SlidingMenu.SlidingEnabled = (args.Position == 0);
				}

				// Track when we swipe to a new tab
				if (args.Position == 0) {
					GA.TrackEvent(GA.Category.Games, GA.Action.SelectFeedTab_Challenges);
				} else if (args.Position == 1) {
					GA.TrackEvent(GA.Category.Games, GA.Action.SelectFeedTab_Friends);

					//If one of the unread challenges have been viewed, hide the notification
					if (GamesUtil.IsUnreadChallenges) {
						GamesUtil.SetUnreadChallenges (false);
						// Called only when the flag actually changed, with a null argument.
						AppPipelineProvider.Instance.EventCoordinator.NotifyChallengeUpdated (null);
					}
				}
			};

			// Hidden here and made visible in the posted block, once the pager has an adapter and
			// the indicator is bound to it.
			_Indicator.Visibility = ViewStates.Gone;

			rootView.Post(delegate {

				// For some reason, rather than adding the adapter as part of the
				// constructor of the pager, the framework checks for null in the
				// adapter later so we need to set it after the view has been loaded
				_Pager.Adapter = _Adapter;
				_Indicator.SetViewPager(_Pager);

				_Indicator.Visibility = ViewStates.Visible;
			});

			return rootView;
		}

		public override void OnStart ()
		{
			base.OnStart ();

			// The flag is reset at once so the jump to the second tab happens only on the first
			// start after it was set.
			if (GamesUtil.IsSidebarChallenges) {
				GamesUtil.SetSidebarChallenges (false);

				if (GamesUtil.IsUnreadChallenges) {
					// Posted so it runs after the adapter has been set on the pager.
					this.View.Post (delegate { _Pager.SetCurrentItem (1, false); });
					GamesUtil.SetUnreadChallenges (false);
				}

				// Runs whenever the sidebar flag was set, even when there were no unread
				// challenges.
				AppPipelineProvider.Instance.EventCoordinator.NotifyChallengeUpdated (null);
			}
		}

		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
		}

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
		}
		
		public const int DEFAULT_TIMEOUT = 6000;
		public const int DEFAULT_ACCURACY = 10;
		readonly IInterpolator _AccelerateDecelerateInterpolator = new AccelerateDecelerateInterpolator();

		/// <summary>
		/// Below JellyBeanMr1 the adapter puts its fragments in the activity's FragmentManager, so
		/// they are not removed along with this fragment. This removes both tagged pages by hand;
		/// the loop bound of 2 matches the adapter's two pages, and fragments already detached or
		/// being removed are skipped.
		/// </summary>
		public void RemoveChildFragment()
		{
			if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBeanMr1) {
				for (int i=0; i<2; i++) {
					string name = GamesPagerAdapter.MakeFragmentName (_Pager.Id, i);
					var f = this.Activity.FragmentManager.FindFragmentByTag (name);
					if (f != null && !f.IsDetached && !f.IsRemoving) {
						this.Activity.FragmentManager.BeginTransaction ().Remove (f).Commit ();
					}
				}
			}
		}

		public override void OnBackPressed ()
		{
			if (_Indicator != null) {
			}
		}
		
		/// <summary>
		/// Serves a fixed array of two fragments; Count, GetItem, the icons and the titles all
		/// assume indexes 0 and 1.
		/// </summary>
		class GamesPagerAdapter : FragmentPagerAdapter, IIconPageAdapter
		{
			FragmentManager _FragmentManager;

			Fragment[] _Fragments;

			/// <summary>
			/// The base class and _FragmentManager use the same manager choice, so lookups by tag
			/// search the manager the pager writes into.
			/// </summary>
			public GamesPagerAdapter(ViewModelFragment parent, int containerViewId)
				: base(Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1 ? parent.ChildFragmentManager : parent.Activity.FragmentManager)
			{
				if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1) {
					_FragmentManager = parent.ChildFragmentManager;
				} else {
					_FragmentManager = parent.Activity.FragmentManager;
				}

				_Fragments = new Fragment[2];

				// Each newly created page gets its own copy of the parent's arguments, or an empty
				// bundle when the parent has none.
				Bundle bundle = parent.Arguments ?? new Bundle();

				string tagName = MakeFragmentName(containerViewId, 0);
				// Reuses a fragment already registered under this tag, for example
				// "android:switcher:123:0" for a pager with id 123; reused fragments keep their
				// existing arguments.
				var challengeListFragment = _FragmentManager.FindFragmentByTag(tagName) as ChallengesListFragment;
				if (challengeListFragment == null) {
					challengeListFragment =  new ChallengesListFragment();
					challengeListFragment.Arguments =  new Bundle(bundle);
				}

				tagName = MakeFragmentName(containerViewId, 1);
				var challengesSentFragment = _FragmentManager.FindFragmentByTag(tagName) as ChallengesSentFragment;
				if (challengesSentFragment == null) {
					challengesSentFragment = new ChallengesSentFragment();
					challengesSentFragment.Arguments = new Bundle(bundle);
				}

				_Fragments[0] = challengeListFragment;
				_Fragments[1] = challengesSentFragment;
			}

			public override int Count {
				get { return _Fragments.Length; }
			}
			
			public override Fragment GetItem(int position)
			{
				return _Fragments[position];
			}

			public int GetIconResId(int index)
			{
				switch (index) {
					case 0:
						return Resource.Drawable.stackicon;
					case 1:
						return Resource.Drawable.sendstack;
					default:
						// Any index other than 0 or 1 throws.
						throw new InvalidProgramException("You coded real bad exception");
				}
			}

			public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
			{
				switch (position)
				{
					case 0:
						return new Java.Lang.String(ChallengeRequestPageViewModel.LocalizedRequests);
					case 1:
						return new Java.Lang.String(ChallengeRequestPageViewModel.LocalizedWaiting);
					default:
						throw new InvalidProgramException("You coded totes bad exception");
				}
			}
			
			/// <summary>
			/// Builds the tag the constructor and RemoveChildFragment search for, e.g. viewId 42,
			/// index 1 gives "android:switcher:42:1".
			/// </summary>
			public static string MakeFragmentName (int viewId, int index)
			{
				return string.Format("android:switcher:{0}:{1}", viewId, index);
			}
		}
	}
}
