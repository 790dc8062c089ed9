/*
 * Hosts a two-page ViewPager whose pages are a contact list fragment and an add-new-contact
 * fragment, with a TabPageIndicator that shows an icon and a localized title for each tab. The
 * nested adapter builds or reuses both child fragments once, finding earlier ones by the
 * "android:switcher:<pagerId>:<index>" tags, and uses the child fragment manager on Jelly Bean MR1
 * and later or the activity's manager before that. OnCreateView builds the adapter, OnViewCreated
 * subscribes to the children's events and attaches the pager, and OnDestroyView unsubscribes.
 * Child events are re-raised through this fragment's own events, and activity results are
 * forwarded to both children.
 */
using System;
using System.Collections.Generic;
using Android.OS;
using Android.Views;
using Android.Widget;
using Xamarin.Contacts;
using Android.Support.V4.View;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Tasks = System.Threading.Tasks;
using System.Threading.Tasks;
using System.Diagnostics;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace App.Droid
{
	/// <summary>
	/// View pager that manages two tabs: "Contacts" and "Add others"
	/// </summary>
	public class ContactsViewPagerFragment
		: ViewModelFragment
	{
		protected TabPageIndicator _Indicator;
		protected ViewPager _Pager;
		private ContactsPagerAdapter _Adapter;
		/// <summary>
		/// Each event starts with an empty delegate, so the forwarding handlers can raise it
		/// without a null check even when nobody subscribed.
		/// </summary>
		public event AddNewContactsFragment.OnAddedNewContact AddedNewContact = delegate {};
		public event ContactListFragment.OnContactClick ContactClick = delegate {};
		public event ContactListFragment.OnContactLongClick ContactLongClick = delegate {};
		public event ContactListFragment.OnSearchTextChangedHandler SearchTextChanged = delegate {};
		public event ContactListFragment.OnFinishedLoading FinishedLoadingContacts = delegate {};
		/// <summary>
		/// Read only in OnViewCreated, so it must be set before the view is created to open on the
		/// second page.
		/// </summary>
		public bool ShowAddContacts;

		public ContactListFragment ContactsFragment
		{
			// Index 0 always holds the ContactListFragment; this is null until OnCreateView has
			// built the adapter.
			get { return _Adapter == null ? null : _Adapter.GetItem(0) as ContactListFragment; }
		}

		public AddNewContactsFragment AddNewContactsFragment
		{
			get { return _Adapter == null ? null : _Adapter.GetItem(1) as AddNewContactsFragment; }
		}

		public TabPageIndicator Indicator
		{
			get { return _Indicator; }
		}

		public override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);

			// FullUser follows the sensor in every direction while still honouring the user's
			// rotation lock.
			Activity.RequestedOrientation = Android.Content.PM.ScreenOrientation.FullUser;
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = inflater.Inflate (Resource.Layout.contacts_view_pager, null);
			_Pager = view.FindViewById<ViewPager> (Resource.Id.ContactsViewPagerPager);
			// The pager's Id is needed here because the child fragment tags include it.
			_Adapter = new ContactsPagerAdapter (this, _Pager.Id);
			_Indicator = view.FindViewById<TabPageIndicator> (Resource.Id.ContactsViewPagerIndicator);
			// Stays hidden until OnViewCreated has bound the indicator to a pager with an adapter.
			_Indicator.Visibility = ViewStates.Gone; // hide until user interface is up

			return view;
		}

		/// <summary>
		/// Shows the tutorial for the search bar. Waits until the indicator exists.
		/// </summary>
		public async void ShowAddContactsTutorial ()
		{
			// Being async void, callers return at once while this polls every 100 ms until
			// OnCreateView has assigned the indicator.
			while (_Indicator == null) {
				await Task.Delay (100);
			}
			TutorialDialog.ShowOneTimeDialog (_Indicator,
				TutorialDialog.OneTimeDialog.AddNewContact,
				TutorialDialog.DialogLocation.BelowViewNoArrow,
				0, Core.PlatformUtils.ConvertDipToPix (20));
		}

		/// <summary>
		/// Called immediately after <see cref="M:Android.App.Fragment.OnCreateView(Android.Views.LayoutInflater,Android.Views.ViewGroup,Android.OS.Bundle)"></see> has returned, but before any saved state
		/// has been restored in to the view.
		///
		/// </summary>
		/// <param name="view">The View returned from OnCreateView</param><param name="savedInstanceState">Bundle</param>
		public override void OnViewCreated (View view, Bundle savedInstanceState)
		{
			base.OnViewCreated (view, savedInstanceState);

			// Relies on the adapter from OnCreateView; both child properties are non-null here
			// because the adapter fills both slots in its constructor.
			ContactsFragment.ContactClick += OnContactClick;
			ContactsFragment.ContactLongClick += OnContactLongClick;
			ContactsFragment.SearchTextChanged += OnSearchTextChanged;
			ContactsFragment.FinishedLoading += OnFinishedLoadingContacts;
			this.AddNewContactsFragment.AddedNewContact += OnAddedNewContact;

			// The adapter is attached before the indicator binds, so the indicator can read the
			// tab count, titles and icons from it.
			_Pager.Adapter = _Adapter;
			_Indicator.SetViewPager (_Pager);
			_Indicator.Visibility = ViewStates.Visible;

			if (this.ShowAddContacts) {
				// Passing false skips the scroll animation, so the page opens directly on "Add
				// others".
				_Pager.SetCurrentItem (1, false);
			}
		}

		/// <summary>
		/// The add-other-contact tab view.
		/// </summary>
		/// <value>The add other contact tab.</value>
		private View _AddOtherContactTab {
			get {
				// Expects the indicator's first child to be the tab strip; if it is missing or not
				// a ViewGroup, the whole indicator is returned instead.
				var tabStrip = _Indicator.GetChildAt (0) as ViewGroup;
				if (tabStrip == null) {
					return _Indicator;
				}
				// The last child of the strip is the tab for index 1, the add-others page.
				var addContactTab = tabStrip.GetChildAt (tabStrip.ChildCount - 1);
				return addContactTab;
			}
		}

		/// <summary>
		/// Called when the fragment's view is being destroyed.
		/// 
		/// </summary>
		public override void OnDestroyView ()
		{
			base.OnDestroyView ();

			// Mirrors the subscriptions in OnViewCreated, so a recreated view, whose adapter
			// reuses the same child fragments by tag, does not attach the handlers twice.
			ContactsFragment.ContactClick -= OnContactClick;
			ContactsFragment.ContactLongClick -= OnContactLongClick;
			ContactsFragment.SearchTextChanged -= OnSearchTextChanged;
			ContactsFragment.FinishedLoading -= OnFinishedLoadingContacts;
			this.AddNewContactsFragment.AddedNewContact -= OnAddedNewContact;
		}

		public void RemoveChildFragment ()
		{
			// Before Jelly Bean MR1 the children live in the activity's fragment manager rather
			// than under this fragment, so they are removed here explicitly.
			if (Build.VERSION.SdkInt < BuildVersionCodes.JellyBeanMr1) {
				for (var i = 0; i < 2; i++) {
					var name = MakeFragmentName (_Pager.Id, i);
					var f = this.Activity.FragmentManager.FindFragmentByTag (name);
					// Skips fragments already detached or being removed; each removal is committed
					// in its own transaction.
					if ((f != null) && !f.IsDetached && !f.IsRemoving) {
						var tran = this.Activity.FragmentManager.BeginTransaction ();
						tran.Remove (f);
						tran.Commit ();
					}
				}
			}
		}

		/// <summary>
		/// Called when a fragment launched with <see cref="M:Android.App.Fragment.StartActivityForResult(Android.Content.Intent,System.Int32)"></see> exits, giving you the requestCode you started it with,
		/// the resultCode it returned, and any additional data from it. The <paramref name="requestCode"></paramref> will be
		/// the same value given when launching the activity, while the <paramref name="resultCode"></paramref> will be one of
		/// <see cref="Android.App.Result.Cancelled"></see> if the activity explicitly returned that, didn't return any result, or crashed during
		/// its operation, otherwise it will be the third argument through
		/// <see cref="M:Android.App.Activity.SetResult(Android.App.Result,Android.Content.Intent)"></see>.
		///
		/// </summary>
		/// <param name="requestCode">Code</param><param name="resultCode">Code</param><param name="data">Data</param>
		public override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			FragmentManager mgr;
			// Same manager choice as the adapter, so the tags are looked up where the children
			// were added.
			if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1) {
				mgr = this.ChildFragmentManager;
			} else {
				mgr = this.Activity.FragmentManager;
			}
			if (mgr != null) {
				for (var i = 0; i < 2; i++) {
					var name = MakeFragmentName (_Pager.Id, i);
					var f = mgr.FindFragmentByTag (name);
					if ((f != null) && !f.IsDetached && !f.IsRemoving) {
						// Every result goes to both live children, whatever the request code.
						f.OnActivityResult (requestCode, resultCode, data);
					}
				}
			}
		}

		static string MakeFragmentName (int viewId, int index)
		{
			// Matches the tag FragmentPagerAdapter gives its fragments; for example, pager id 2131
			// and index 1 give "android:switcher:2131:1".
			return string.Format ("android:switcher:{0}:{1}", viewId, index);
		}

		private void OnContactClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			ContactClick (sender, e);
		}

		private void OnAddedNewContact (object sender, AddNewContactsFragment.AddedNewContactEventArgs e)
		{
			AddedNewContact (sender, e);
		}

		private void OnFinishedLoadingContacts (object sender, EventArgs e)
		{
			// The original event args are dropped and null is passed on to subscribers.
			FinishedLoadingContacts (sender, null);
		}

		private void OnContactLongClick (object sender, AdapterView.ItemLongClickEventArgs e)
		{
			ContactLongClick (sender, e);
		}

		private void OnSearchTextChanged (object sender, Android.Text.TextChangedEventArgs e)
		{
			SearchTextChanged (sender, e);
		}

		private class ContactsPagerAdapter
		    : Android.Support.V13.App.FragmentPagerAdapter, DK.Ostebaronen.Droid.ViewPagerIndicator.Interfaces.IIconPageAdapter
		{
			private Android.App.FragmentManager _FragmentManager;
			/// <summary>
			/// Holds the two pages in tab order and is filled once in the constructor.
			/// </summary>
			private Android.App.Fragment[] _Fragments;
			public ContactsPagerAdapter (ViewModelFragment parent, int containerViewId)
				: base (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1 ? parent.ChildFragmentManager : parent.Activity.FragmentManager) {
				if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1) {
					_FragmentManager = parent.ChildFragmentManager;
				} else {
					_FragmentManager = parent.Activity.FragmentManager;
				}
				_Fragments = new Android.App.Fragment[2];

				// With no parent arguments an empty bundle is used; each new child gets its own
				// copy, so both tabs start with the same values.
				var tabArgs = parent.Arguments ?? new Android.OS.Bundle ();
				var contactsFragmentName = MakeFragmentName (containerViewId, 0);
				// Reuses a fragment the manager restored after a recreation, so no duplicate is
				// added; a tag holding another type casts to null and a fresh fragment is made.
				var contactsFragment = _FragmentManager.FindFragmentByTag (contactsFragmentName) as ContactListFragment;
				if (contactsFragment == null) {
					contactsFragment = new ContactListFragment ();
					contactsFragment.Arguments = new Android.OS.Bundle (tabArgs);
				}
				var addNewContactsFragmentName = MakeFragmentName (containerViewId, 1);
				var addNewContactsFragment = _FragmentManager.FindFragmentByTag (addNewContactsFragmentName) as AddNewContactsFragment;
				if (addNewContactsFragment == null) {
					addNewContactsFragment = new AddNewContactsFragment ();
					addNewContactsFragment.Arguments = new Android.OS.Bundle (tabArgs);
				}
                _Fragments[0] = contactsFragment;
                _Fragments[1] = addNewContactsFragment;
            }

            public override int Count
            {
                // Always 2, the length set in the constructor.
                get { return _Fragments.Length; }
            }

            public override Android.App.Fragment GetItem(int position)
            {
                // Returns the prebuilt instance; a position outside 0–1 throws an index exception.
                return _Fragments[position];
            }

			public int GetIconResId (int index)
			{
				switch (index) {
				// Icon order must match the title order in GetPageTitleFormatted.
				case 0: return Resource.Drawable.icon_scant;
				case 1: return Resource.Drawable.icon_add_other_collected;
				default: throw new InvalidProgramException ("You coded real bad exception");
				}
			}

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                switch (position)
                {
                    case 0:
                        // Titles are looked up in the Vernacular catalog, so they follow the
                        // current language.
                        return new Java.Lang.String(Vernacular.Catalog.GetString("Contacts"));
                    case 1:
                        return new Java.Lang.String(Vernacular.Catalog.GetString("Add others"));
                    default:
                        throw new InvalidProgramException("You coded totes bad exception");
                    
                }
            }

			static string MakeFragmentName (int viewId, int index)
			{
				// Same format as the outer helper; both must agree or restored fragments will not
				// be found.
				return string.Format ("android:switcher:{0}:{1}", viewId, index);
			}
        }
	}
}
