/*
 * Supplies a two-page view pager with the player's best scores and challenge history, plus an icon
 * and a localized title for each tab. The constructor builds both pages once and keeps them in a
 * fixed array. On API 17 and later, pages live in the parent fragment's child fragment manager;
 * otherwise they live in the activity's manager. Before creating a page, it looks for one already
 * restored under the tag that FragmentPagerAdapter gives each page.
 */
using System.Diagnostics.Contracts;
using Android.Graphics.Drawables;
using Android.OS;
using Android.Views;
using Android.Content;
using Android.Provider;
using Android.Widget;
using Core;
using Android.Graphics;
using Android.Support.V4.View;
using Android.App;
using Android.Support.V13.App;
using Android.Runtime;
using Java.Lang;

namespace App.Droid
{
	class ProfilePagerAdapter : FragmentPagerAdapter, DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces.IIconPageAdapter
	{
		FragmentManager _FragmentManager;
		Fragment[] _Fragments;
		ViewModelFragment _Context;
		MyGamerProfileViewModel _MyGamerProfileViewModel;
		/// <summary>
		/// The base constructor and _FragmentManager must get the same manager, or the tag lookups
		/// below would search a manager the adapter never adds pages to.
		/// </summary>
		public ProfilePagerAdapter (ViewModelFragment parent, MyGamerProfileViewModel myGamerProfileViewModel, int containerViewId) : base (Build.VERSION.SdkInt>=BuildVersionCodes.JellyBeanMr1 ? parent.ChildFragmentManager : parent.Activity.FragmentManager)
		{
			_Context = parent;
			if(Build.VERSION.SdkInt>=BuildVersionCodes.JellyBeanMr1)
				_FragmentManager = parent.ChildFragmentManager;
			else
				_FragmentManager = parent.Activity.FragmentManager;
			_Fragments = new Fragment[2];
			_MyGamerProfileViewModel = myGamerProfileViewModel;
			
			// For example, container 42 and index 0 produce the tag "android:switcher:42:0".
			var tag = MakeFragmentName (containerViewId, 0);
			var frag = _FragmentManager.FindFragmentByTag (tag) as GamerBestScoresFragment;

			if (frag == null) {
				var bundle = new Bundle();
				// The scores page is told to show the signed-in account's own scores under the
				// "gamerid" argument. A reused fragment keeps the arguments it was restored with.
				bundle.PutString("gamerid",AppSupport.Shared.MyAccount);
				frag = new GamerBestScoresFragment ();
				frag.Arguments = bundle;
			}

			var tag2 = MakeFragmentName (containerViewId, 1);
			var frag2 = _FragmentManager.FindFragmentByTag (tag2) as ChallengesHistoryFragment;

			if (frag2 == null) {
				frag2 = new ChallengesHistoryFragment ();
			}

			_Fragments [0]=frag;
			_Fragments [1] = frag2;
		}
        
		#region implemented abstract members of FragmentPagerAdapter
		public override int Count { get { return this._Fragments.Length; }}

		public override Android.App.Fragment GetItem (int position)
		{
			// Only positions 0 and 1 exist, and Count is always 2, so the pager never asks for any
			// other position.
			return _Fragments[position];
		}
		#endregion

		#region IIconPageAdapter implementation

		/// <summary>
		/// Index 0 gets the scores icon and index 1 gets the challenge record icon. Any other index
		/// throws.
		/// </summary>
		public int GetIconResId (int index)
		{
			switch (index) {
			case 0:
				return Resource.Drawable.Tab_Scores;
			case 1:
				return Resource.Drawable.Tab_ChallengeRecord;
			}
			throw new System.InvalidProgramException ("You coded real bad exception");
		}

		public override Java.Lang.ICharSequence GetPageTitleFormatted (int position)
		{
			switch (position) {
			case 0:
				// The view model's localized strings are wrapped in Java strings because the pager
				// asks for an ICharSequence.
				return new Java.Lang.String(_MyGamerProfileViewModel.LocalizedBestScore);
			case 1:
				return new Java.Lang.String(_MyGamerProfileViewModel.LocalizedRecord);
			default:
				throw new System.InvalidProgramException ("You coded totes bad exception");
			}
		}

		#endregion


		/// <summary>
		/// This format matches the tag FragmentPagerAdapter gives its page fragments, which is what
		/// lets the constructor find pages restored after recreation.
		/// </summary>
		public static string MakeFragmentName (int viewId, int index)
		{
			return string.Format ("android:switcher:{0}:{1}", viewId, index);
		}

	}
}
