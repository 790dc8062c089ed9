/*
 * Hosts one contacts pane fragment in the activity's layout and closes the activity when the
 * action bar's home item is chosen.
 */
using Android.App;
using Android.Views;
using Android.OS;

namespace App.Droid
{
    [Activity]
    public class ContactsActivity : BaseSherlockActivity {
        private const string TagMain = "main";

        private ContactsPaneFragment _Fragment;

        private View _MenuButton;

        protected override void OnCreate(Bundle savedInstanceState) 
        {
            base.OnCreate (savedInstanceState);

            SetContentView (Resource.Layout.ContactsActivityLayout);

            // After a configuration change the fragment manager restores the earlier fragment
            // under the "main" tag, so looking it up first keeps a second copy from being added.
            _Fragment = FragmentManager.FindFragmentByTag (TagMain) as ContactsPaneFragment;
            if (_Fragment == null) 
            {
                _Fragment = new ContactsPaneFragment();
                _Fragment.ShowAddContacts = true;
                FragmentManager.BeginTransaction()
                    .Add (Resource.Id.ContactsActivityMain, _Fragment, TagMain)
                    .Commit ();
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            if (item.ItemId == Android.Resource.Id.Home) 
            {
                // Home is handled as a plain close of this activity; every other item falls
                // through to the base handler.
                Finish ();
                return true;
            }
            return base.OnOptionsItemSelected (item);
        }
        
    }
}
