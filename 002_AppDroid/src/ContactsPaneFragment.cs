/*
 * Connects the contacts pane of a view pager to the contacts list, the add-contact form and the
 * page indicator. A tap on a contact either toggles its selection or opens that contact's identity
 * view. A long press shows a context menu for the contact. A contact added from the "QR" source
 * opens its profile. Every handler is attached in OnViewCreated and detached in OnDestroyView in
 * matching pairs. Page changes turn the host's sliding menu on only for the first page.
 */
using System;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Text;
using Android.Text.Style;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using DK.Ostebaronen.Droid.ViewPagerIndicator;

using Core;
using static Core.ContactsViewModel;

namespace App.Droid
{
    public class ContactsPaneFragment : ContactsViewPagerFragment
    {
        public ContactsPaneFragment()
        {
        }

        /// <summary>
        /// Read through ContactsFragment on each access, so this is null whenever ContactsFragment
        /// is unset.
        /// </summary>
        private ContactsItemAdapter _ContactsItemAdapter
        {
            get
            {
                return ContactsFragment == null ? null : ContactsFragment.ContactsAdapter;
            }
        }

        private EditText _SearchBox
        {
            get
            {
                return ContactsFragment == null ? null : ContactsFragment.SearchBox;
            }
        }

        /// <summary>
        /// Position 0 enables the sliding menu and any other position disables it, so page 2 gives
        /// false. When the host activity is not HomeActivityPhone, nothing changes.
        /// </summary>
        public void OnPageSelected(object sender, PageSelectedEventArgs e)
        {
            HomeActivityPhone homeActivity = Activity as HomeActivityPhone;

            if (homeActivity != null)
            {
                homeActivity.SlidingMenu.SlidingEnabled = (e.Position == 0);
            }
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Each += here has a matching -= in OnDestroyView. Without the removal, every
            // re-created view would add another copy of the handler and one tap would fire it
            // several times.
            ContactsFragment.ContactClick += OnContactListItemClick;
            ContactsFragment.ContactLongClick += OnContactListItemLongClick;
            AddNewContactsFragment.AddedNewContact += OnAddedNewContact;

            _Indicator.PageSelected += OnPageSelected;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            ContactsFragment.ContactClick -= OnContactListItemClick;
            ContactsFragment.ContactLongClick -= OnContactListItemLongClick;
            AddNewContactsFragment.AddedNewContact -= OnAddedNewContact;

            _Indicator.PageSelected -= OnPageSelected;
        }

        private void OnContactListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            ContactsItemAdapter adapter = _ContactsItemAdapter;
            // The list position is converted by the adapter's TranslatePosition, and both branches
            // index items with the converted value.
            int index = adapter.TranslatePosition(e.Position);

            if (adapter.AllowsSelection)
            {
                adapter.ToggleSelectionByIndex(index);
                // Clearing the last selection ends selection mode, and InvalidateViews redraws
                // every row. Otherwise only the tapped row's checkbox, reached through its
                // ViewHolder tag, is flipped in place.
                if (adapter.SelectionCount == 0)
                {
                    adapter.AllowsSelection = false;
                    ContactsFragment.ListView.InvalidateViews();
                }
                else
                {
                    CheckBox checkBox = ((ContactsItemAdapter.ViewHolder)e.View.Tag).CheckBox;
                    checkBox.Checked = !checkBox.Checked;
                }
            }
            else
            {
                ContactItem contact =  _ContactsItemAdapter.Items[index];

				// The view intent carries the contact's identity URI and is restricted to this
				// app's package, so only this app can resolve it. The card-stack open animation
				// runs after it starts.
				Android.Net.Uri profileUri = OSMContentProvider.UriForItem(OSMContentProvider.Provided.Identities, contact.Id);
				Intent intent = new Intent(Intent.ActionView);
				intent.SetPackage(Activity.PackageName);
				intent.SetDataAndType(profileUri, "vnd.zaldaria/identity");
				StartActivity(intent);
				Activity.OverridePendingTransition(Resource.Animation.cardstack_open_enter, Resource.Animation.cardstack_open_exit);
            }
        }

		/// <summary>
		/// Async void, with an empty catch that swallows any exception from the item lookup or the
		/// context menu. Here e.Position indexes Items directly.
		/// </summary>
		private async void OnContactListItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            try
            {
                ContactsItemAdapter adapter = _ContactsItemAdapter;
                int position = e.Position;
				
				ContactItem contact =  adapter.Items[position];
				ContactsFragment.ContextMenuForContact(contact);
            }
            catch (Exception)
            {
            }
        }

        private void OnAddedNewContact(object sender, AddNewContactsFragment.AddedNewContactEventArgs e)
        {
            // Only additions whose Source is exactly "QR" navigate, passing the identity Id as the
            // "Contact.Id" extra. Other sources do nothing here.
            if (e.Source == "QR")
            {
                Intent intent = new Intent(Activity, typeof(UserProfileActivity));
                intent.PutExtra("Contact.Id", e.Identity.Id);
                StartActivity(intent);
            }
        }
    }
}
