/*
 * Lets the user pick contacts and returns their identity URIs to the caller. With the
 * PICK_MULTIPLE_CONTACTS action, taps toggle selection and the Done item returns every selected
 * URI in one array extra; with any other action the first tap returns a single URI, plus an Elvora
 * id extra when the contact has one. The contacts fragment is found again by its "contacts" tag
 * after recreation, and its click handler is attached only while the activity is resumed.
 */
using System;
using System.Collections.Generic;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Views;
using Android.Widget;
using Core;
using Core.Model;

namespace App.Droid
{
	[Activity(Label="@string/choose_contact", WindowSoftInputMode = SoftInput.StateUnchanged)]
	public class PickIdentityActivity : BaseSherlockActivity
	{
		ContactsViewPagerFragment _ContactListFragment;
		IMenuItem _DoneMenu;
		/// <summary>
		/// Stays false for any action other than the multiple-pick action checked in OnCreate.
		/// </summary>
		bool _PickMultiple = false;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);
			
			Title = Vernacular.Catalog.GetString("Choose a contact");

			SetContentView(Resource.Layout.Empty);

			if (Intent.Action == "zaldaria.intent.action.PICK_MULTIPLE_CONTACTS") {
				Title = Vernacular.Catalog.GetString ("Choose contacts");
				_PickMultiple = true;
			}

			// After recreation the fragment manager already holds the fragment, so a second one is
			// added only when none is found under the tag.
			_ContactListFragment = FragmentManager.FindFragmentByTag("contacts") as ContactsViewPagerFragment;
			if (_ContactListFragment == null)
			{
				_ContactListFragment = new ContactsViewPagerFragment();
				Bundle args = new Bundle();
				// Tells the fragment whether rows can be selected, which is true only in
				// multiple-pick mode.
				args.PutBoolean ("allowsSelection", _PickMultiple);
				_ContactListFragment.Arguments = args;

				FragmentManager.BeginTransaction().Add(Resource.Id.empty, _ContactListFragment, "contacts").Commit();
			}
		}

		protected override void OnResume()
		{
			base.OnResume();
			_ContactListFragment.ContactClick += OnContactSelected;
		}

		protected override void OnPause()
		{
			base.OnPause();
			_ContactListFragment.ContactClick -= OnContactSelected;
		}
		
		public override bool OnCreateOptionsMenu (IMenu menu)
		{
			MenuInflater.Inflate(Resource.Menu.select_contacts, menu);

			// The first menu item is treated as the Done button that UpdateDoneButton shows or
			// hides.
			_DoneMenu = menu.GetItem (0);
			UpdateDoneButton();
			return true;
		}
		
		void UpdateDoneButton()
		{
			// The menu may be created before the activity is resumed, or a click may come before
			// the menu exists; both cases leave the button as it is.
			if (!IsResumed || _DoneMenu == null)
				return;

			_DoneMenu.SetVisible(HasSelection);
		}
		
		bool HasSelection 
		{
			get { 
				// Any missing link from the fragment to its adapter counts as no selection.
				if (_ContactListFragment == null || _ContactListFragment.ContactsFragment == null) {
					return false; 
				}
				var adapter = _ContactListFragment.ContactsFragment.ContactsAdapter;
				return adapter != null && adapter.SelectionCount > 0;
			}
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			switch (item.ItemId)
			{
			case Android.Resource.Id.Home:
				Finish ();
				return true;
			case Resource.Id.done:
				UpdateDoneButton();
				FinishSelectingContacts();
				return true;
			default:
				return base.OnOptionsItemSelected (item);
			}
		}

		void OnContactSelected (object sender, AdapterView.ItemClickEventArgs e)
		{
			if (_PickMultiple) {
				_ContactListFragment.ContactsFragment.ToggleSelectionByIndex(e.View, e.Position);
				UpdateDoneButton();
			} else {
				SingleContactSelected(e.Position);
			}
		}

		void SingleContactSelected(int position)
		{
			Intent uriIntent = new Intent();
			var item = _ContactListFragment.ContactsFragment.ContactsAdapter.Items[position];

			// The result data points at the picked identity through the content provider's
			// identity-by-id URI.
			uriIntent.SetData(OSMContentProvider.UriForItem(OSMContentProvider.Provided.IdentityWithId, item.Id));

			// For compatibility with intents from other apps, the
			// result can include the preferred elvora identity for the contact.
			var preferredElvoraId = string.Empty;
			// The principal identity wins; linked identities are searched only when it is not a
			// Elvora id, and the first match is taken.
			if(item.ParsedPrincipal.Type == RawIdentity.IdentityType.ElvoraId)
        		preferredElvoraId = item.ParsedPrincipal.Value;

	        if(string.IsNullOrEmpty(preferredElvoraId)) {
	        	var identities = item.ParsedLinkedIdentities;
            	foreach(var ri in identities) {
                	if(ri.Type == RawIdentity.IdentityType.ElvoraId) {
                    	preferredElvoraId = ri.Value;
                    	break;
                	}
            	}
        	}

	        // The extra is added only when an Elvora id was found, so callers must treat it as
	        // optional.
	        if(!string.IsNullOrEmpty(preferredElvoraId))
		        uriIntent.PutExtra("zaldaria.intent.extra.ELVORA_ID", preferredElvoraId);

			SetResult(Result.Ok, uriIntent);
			Finish();
		}

		void FinishSelectingContacts() {
			List<long> ids = _ContactListFragment.ContactsFragment.ContactsAdapter.SelectedIds;

			// The array is sized to the selected ids and filled in the order SelectedIds returns
			// them.
			IParcelable[] uris = new IParcelable[ids.Count];
			int i = 0;
			foreach (long id in ids) {
				uris[i++] = OSMContentProvider.UriForItem (OSMContentProvider.Provided.IdentityWithId, id);
			}

			Intent uriIntent = new Intent ();
			// The URIs are sent as a parcelable array under the RESULT extra, not as the intent's
			// data.
			uriIntent.PutExtra ("zaldaria.intent.extra.RESULT", uris);

			SetResult (Result.Ok, uriIntent);
			Finish ();
		}

		/// <summary>
		/// Every way out, including the Home button and both result paths, goes through here, so
		/// the keyboard is hidden each time the activity finishes.
		/// </summary>
		public override void Finish () {
			base.Finish ();
			PlatformTasks.HideKeyboard(this);
		}
	}
}
