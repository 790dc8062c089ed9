/*
 * Hosts the "Nearby Chats" screen. It puts a GroupHotspotsFragment into the fragment holder and,
 * as that fragment's IHotspotHandler, turns feed and hotspot picks into FeedActivity launches.
 * Both the action-bar home button and the back key finish the activity with the split exit
 * animation.
 */
using System;
using Android.App;
using Android.Content;
using Android.OS;


using Core;

using Core.Model;
using Android.Views;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using Android.Util;
using Android.Views.InputMethods;
using Android.Widget;
using Boolean = Java.Lang.Boolean;


namespace App.Droid
{
	[Activity(Label="GroupHotspotsActivity")]		
	public class GroupHotspotsActivity : BaseSherlockActivity, GroupHotspotsFragment.IHotspotHandler
	{
		private const string TagMain = "GroupHotspots";

		public GroupHotspotsActivity()
		{
		}

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Title = Vernacular.Catalog.GetString("Nearby Chats");
			ActionBar.SetHomeButtonEnabled (true);
			ActionBar.SetDisplayHomeAsUpEnabled (true);
			SetContentView (Resource.Layout.fragmentholder);
			// Android restores a fragment with this tag when the activity is recreated from saved
			// state. A new fragment is added only when the lookup returns null, so two copies
			// never stack in the holder.
			Android.App.Fragment fragment = FragmentManager.FindFragmentByTag (TagMain);
			if (fragment== null) {
				fragment = new GroupHotspotsFragment();
				FragmentManager.BeginTransaction().Add(Resource.Id.fragment_holder, fragment, TagMain).Commit();
			}
		}
		public override void OnBackPressed ()
		{
			Finish ();
			OverridePendingTransition(Resource.Animation.SplitAnimationEnter, Resource.Animation.SplitAnimationExit);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId) 
			{
			case Android.Resource.Id.Home:
				OnBackPressed ();
				return true;
			default:
				return base.OnOptionsItemSelected (item);
			}
		}

		/// <summary>
		/// The object-id extra is added only for non-negative values. The default of -1, which
		/// HotspotSelected passes, sends just the feed id.
		/// </summary>
		public void FeedSelected (long feedId, long objId = -1)
		{
			Intent intent = new Intent (this, typeof(FeedActivity));
			intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
			if (objId >= 0) {
				intent.PutExtra("zaldaria.intent.extra.OBJECT_ID", objId);
			}
			StartActivity (intent);
			OverridePendingTransition(Resource.Animation.SplitBackAnimationEnter, Resource.Animation.SplitBackAnimationExit);
		}
		public void HotspotSelected (long feedId)
		{
			FeedSelected (feedId, -1);
		}
		public void HotspotCreated (long feedId)
		{
			Intent intent = new Intent (this, typeof(FeedActivity));
			intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
			StartActivity (intent);
			OverridePendingTransition(Resource.Animation.SplitBackAnimationEnter, Resource.Animation.SplitBackAnimationExit);
		}
	}
}
