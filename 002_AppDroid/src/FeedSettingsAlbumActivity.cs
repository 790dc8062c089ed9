/*
 * Hosts a FeedSettingsPhotosFragment in a single container, passing it the launching intent's
 * extras and forwarding activity results to it. The back button, up navigation and the Home item
 * all close the activity.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

using Core;

namespace App.Droid
{
	// Set to not specify orientation so that we inherit it from the parent activity
	[ActivityAttribute (Label = "@string/FeedSettingsAlbum")]
	public class FeedSettingsAlbumActivity : BaseSherlockActivity 
	{		
		FeedSettingsPhotosFragment _Fragment;

		const string _FragmentTag = "feedSettingsAlbum";

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			Title = Vernacular.Catalog.GetString("Chat Album");

			SetContentView (Resource.Layout.fragment_holder);

			// The tag lookup finds a fragment the system restored when the activity was recreated,
			// so a second copy is not added on top of it.
			_Fragment = FragmentManager.FindFragmentByTag (_FragmentTag) as FeedSettingsPhotosFragment;
			if (_Fragment == null) 
			{
				_Fragment = new FeedSettingsPhotosFragment ();

				// The extras are copied into a new Bundle, and an empty Bundle is used when the
				// intent has no extras, so the fragment's Arguments are never null.
				Bundle arguments = Intent.Extras != null ? new Bundle (Intent.Extras) : new Bundle ();
				_Fragment.Arguments = arguments;

				FragmentManager.BeginTransaction ().Add (Resource.Id.fragment_holder, _Fragment, _FragmentTag).Commit ();
			}
		}

		/// <summary>
		/// Results of activities launched from the fragment come back to the activity, so they are
		/// passed on to the fragment.
		/// </summary>
		protected override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			if (_Fragment != null)
				_Fragment.OnActivityResult (requestCode, resultCode, data);
			else
				base.OnActivityResult (requestCode, resultCode, data);
		}			

		public override void OnBackPressed() 
		{
			SetResult (Result.Canceled);
			Finish (); 
		}

		/// <summary>
		/// Up navigation ignores upIntent and goes through OnBackPressed, so it also finishes with
		/// Canceled.
		/// </summary>
		public override bool NavigateUpTo(Intent upIntent)
		{
			OnBackPressed();
			return true;
		}

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int id = item.ItemId;

			switch (id) 
			{
			// Home finishes without calling SetResult and plays the hold/sink_out exit animation.
			case global::Android.Resource.Id.Home:
				Finish();
				OverridePendingTransition (Resource.Animation.hold, Resource.Animation.sink_out);
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
	}
}
