/*
 * Hosts the address-book invite screen. An identified user gets one AddressBookInviteFragment
 * under the tag "addressBook", seeded with a copy of the intent extras, while anyone else is sent
 * to the signup launch activity. Leaving by back or by the Up item goes through the fragment's
 * Finish, so the invited identity ids become the activity result.
 */
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Views;
using Android.Widget;

using Core;
using Core.Html;
using Core.Model;
using Java.Lang;

using Debug = System.Diagnostics.Debug;

namespace App.Droid
{
    [Activity(Label = "@string/AddressBook", WindowSoftInputMode = SoftInput.StateUnchanged)]
    public class AddressBookInviteActivity : BaseSherlockActivity, IContextProvider
    {
        /// <summary>
        /// Key for the invited ids, used both as the result extra and as the fragment's saved-state
        /// entry.
        /// </summary>
        public const string ExtraInvitedIdentities = "zaldaria.intent.extra.INVITED";

        private AddressBookInviteFragment _Fragment;

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Address Book");
            SetContentView(Resource.Layout.AddressBookInviteActivity);

            if (!AppSupport.Shared.HasIdentifiedUser) {
                Logger.WriteLine("-- No account registered, launching signup flow");
                StartActivity(typeof(OmletLaunchActivity));
                Finish();
                return;
            }

            // Reusing the fragment found by tag after recreation avoids adding a duplicate to the
            // container.
            _Fragment = FragmentManager.FindFragmentByTag("addressBook") as AddressBookInviteFragment;
            if (_Fragment == null) {
                _Fragment = new AddressBookInviteFragment();
                Bundle args = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
                _Fragment.Arguments = args;
                FragmentManager.BeginTransaction().Add(Resource.Id.fragment, _Fragment, "addressBook").Commit();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId) {
            // Up is treated exactly like back, so it also yields the invited-ids result.
            case Android.Resource.Id.Home:
                OnBackPressed();
                return true;
            default:
                return base.OnOptionsItemSelected(item);
            }
        }

        public override void OnBackPressed()
        {
            // The fragment sets Ok or Canceled from its invited list and finishes the activity;
            // the slide animation then applies to that finish.
            _Fragment.Finish();
            OverridePendingTransition(Resource.Animation.slide_in_left, Resource.Animation.slide_out_right);
        }
    }
}
