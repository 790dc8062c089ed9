/*
 * Hosts the hidden-contacts list screen. It sets a localized title, loads a generic list layout
 * and adds the list fragment under a fixed tag. Back, up and the home menu item all finish the
 * activity with the card-stack close animation.
 */
using System.Text;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;

namespace App.Droid
{
    [Activity(Label = "@string/HiddenContacts")]
    public class UnpinContactsActivity : BaseSherlockActivity
    {
        private const string TagCloudStorage = "unpin_contacts";

        public UnpinContactsActivity()
        {
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Title = Vernacular.Catalog.GetString("Hidden contacts", null);

            SetContentView(Resource.Layout.fragment_list);

            // After re-creation the FragmentManager has already restored the fragment under this
            // tag. Checking first avoids adding a second copy on top of it.
            Fragment fragment = FragmentManager.FindFragmentByTag(TagCloudStorage);
            if (fragment == null)
            {
                fragment = new UnpinContactsFragment();
                FragmentManager.BeginTransaction().Add(Resource.Id.content, fragment, TagCloudStorage).Commit();
            }
        }

        /// <summary>
        /// Up navigation is routed through OnBackPressed instead of using upIntent, and returns
        /// true to mark it handled.
        /// </summary>
        public override bool NavigateUpTo(Intent upIntent)
        {
            OnBackPressed();
            return true;
        }

        public override void OnBackPressed()
        {
            Finish();
            OverridePendingTransition(Resource.Animation.cardstack_close_enter, Resource.Animation.cardstack_close_exit);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The home item closes the screen the same way back does. All other items fall
                // through to the base handling.
                case Android.Resource.Id.Home:
                    Finish();
                    OverridePendingTransition(Resource.Animation.cardstack_close_enter, Resource.Animation.cardstack_close_exit);
                    return true;
            }

            return base.OnOptionsItemSelected(item);
        }
    }
}
