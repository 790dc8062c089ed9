/*
 * Hosts a FeedSettingsChatFragment in a single container and gives it a copy of the launching
 * intent's extras as its arguments. Back, up navigation and the Home item all close the activity.
 */
using Android.App;
using Android.Content;
using Android.Content.Res;
using Android.OS;
using Android.Views;

using Core;

namespace App.Droid
{
    // Set to not specify orientation so that we inherit it from the parent activity
    [ActivityAttribute (Label = "FeedSettingsChatSetting")]
	public class FeedSettingsChatSettingActivity : BaseSherlockActivity 
    {		
        FeedSettingsChatFragment _Fragment;

        const string _FragmentTag = "feedSettingsChatSetting";

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);

            SetContentView (Resource.Layout.fragment_holder);

            // An existing fragment under this tag means the system restored it after recreation,
            // so it is reused instead of being added again.
            _Fragment = FragmentManager.FindFragmentByTag (_FragmentTag) as FeedSettingsChatFragment;
            if (_Fragment == null) 
            {
				_Fragment = new FeedSettingsChatFragment ();

				// When the intent has no extras, an empty Bundle is used so the fragment always
				// receives arguments.
				Bundle arguments = Intent.Extras != null ? new Bundle (Intent.Extras) : new Bundle ();
				_Fragment.Arguments = arguments;

				FragmentManager.BeginTransaction ().Add (Resource.Id.fragment_holder, _Fragment, _FragmentTag).Commit ();
            }
        }			

		public override void OnBackPressed() 
		{
			// Back always reports Canceled to the caller before finishing.
			SetResult (Result.Canceled);
			Finish (); 
		}

		public override bool NavigateUpTo(Intent upIntent)
		{
            // Routing up through OnBackPressed makes it behave exactly like back instead of
            // navigating to upIntent.
            OnBackPressed();
            return true;
        }

		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			int id = item.ItemId;

			switch (id) 
			{
			case global::Android.Resource.Id.Home:
				// Unlike back, this path does not call SetResult, and it plays the hold/sink_out
				// animation.
				Finish();
				OverridePendingTransition (Resource.Animation.hold, Resource.Animation.sink_out);
				return true;
			}

			return base.OnOptionsItemSelected(item);
		}
    }
}
