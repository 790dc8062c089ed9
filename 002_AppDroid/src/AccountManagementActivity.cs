/*
 * Hosts the connected-accounts screen by attaching an AccountManagementFragment under a fixed tag
 * on first creation. The fragment gets a copy of the launching intent's extras as its arguments.
 * The back key, the toolbar home item and up navigation all lead to one path, which reports a
 * canceled result and finishes with a slide animation.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Support.V4.View;
using Android.Views;
using Android.Widget;

using Core;
using Core.Model;

namespace App.Droid
{
	[Activity(Label = "@string/ConnectedAccounts", ConfigurationChanges=ConfigChanges.Orientation | ConfigChanges.ScreenLayout | ConfigChanges.KeyboardHidden)]
	public class AccountManagementActivity : BaseSherlockActivity, Core.Html.IContextProvider
	{
		const string TAG = "AccountManagement";

		AccountManagementFragment _Fragment;

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Title =  Vernacular.Catalog.GetString("Connected accounts");
			SetContentView(Resource.Layout.accountmanagement_layout);

			// Looking the fragment up by TAG first means that when the FragmentManager restores it
			// after re-creation, a second copy is not added.
			_Fragment = FragmentManager.FindFragmentByTag(TAG) as AccountManagementFragment;
			if (_Fragment == null)
			{
				_Fragment = new AccountManagementFragment();
				// Copying into a new Bundle means the fragment's arguments are a separate object
				// from the intent's extras. With no extras, the fragment gets an empty bundle
				// rather than null.
				var extras = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
				_Fragment.Arguments = extras;

				FragmentManager.BeginTransaction().Add(Resource.Id.container, _Fragment, TAG).Commit();
			}
		}
			
		public override void OnConfigurationChanged (Android.Content.Res.Configuration newConfig)
		{
			base.OnConfigurationChanged (newConfig);
		}

		protected override void OnPause ()
		{
			base.OnPause ();
			var prefs = AppPreferences.Load();
			// When this stored boolean is true (it defaults to false), the process exits every
			// time this activity pauses.
			if (prefs.Get<bool>("setUpUsTheBomb", false))
			{
				PlatformUtils.Exit();
			}
		}

		public override void OnBackPressed ()
		{
			// Every way out of the screen reports Canceled, since OnOptionsItemSelected and
			// NavigateUpTo both call this method.
			SetResult(Result.Canceled);
			Finish();
			OverridePendingTransition(Resource.Animation.slide_in, Resource.Animation.slide_out);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			int i = item.ItemId;
			switch (i) {
				case global::Android.Resource.Id.Home:
					OnBackPressed();
					return true;
				default:
					return base.OnOptionsItemSelected(item);
			}
		}

		public override bool NavigateUpTo (Intent upIntent)
		{
			OnBackPressed ();
			return true;
		}
	}
}
