using Android.App;
using Android.OS;

namespace App.Droid
{
	/// <summary>
	/// The notifications list (NotificationsFragment) as a screen of its own, opened from the chat
	/// list; the notification picked comes back as its result.
	/// </summary>
	[Activity(Label = "")]
	public class NotificationsActivity : BaseSherlockActivity
	{
		const string FragmentNotifications = "NotificationsActivity";

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			SetContentView(Resource.Layout.Activity_Fragment);

			// After a recreate the fragment manager restores the list itself.
			if (FragmentManager.FindFragmentByTag(FragmentNotifications) == null)
			{
				FragmentManager.BeginTransaction()
					.Add(Resource.Id.frame_content, new NotificationsFragment(), FragmentNotifications)
					.Commit();
			}
		}
	}
}
