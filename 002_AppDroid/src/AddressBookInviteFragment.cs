/*
 * Lists address-book contacts with a search box, and lets the user open a contact's profile or
 * invite them while it collects the ids of invited or added identities. The view model supplies
 * the items and the filtering. Its OnUpdate event, subscribed between OnStart and OnStop, drives
 * the late UI steps: enabling fast scroll on KitKat, restoring the saved scroll position once,
 * showing the search box and setting the no-match text. The fragment is retained, so the view
 * model and invited list outlive activity recreation, while the views, tracker and adapter are
 * rebuilt in OnCreateView and released in OnDestroyView. Finish turns the collected ids into the
 * activity result.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.OS;
using Android.Provider;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Widget;

using Core;
using Core.Html;
using Core.Model;
using Java.Lang;
using System.Runtime.CompilerServices;

using Debug = System.Diagnostics.Debug;

namespace App.Droid
{
    public class AddressBookInviteFragment : ViewModelFragment, IAddressBookInviteViewContext, IContextProvider
    {
        private AddressBookInviteViewModel _ViewModel;
        private ListView _ContactListView;
        private Bundle _RestoreInstanceState;
        private EditText _SearchBox;
        private IMenuItem _DoneMenu;
        private TextView _NoMatchTextView;
        private OmletBitmapTracker _Tracker;

        /// <summary>
        /// Ids of identities invited or added as contacts, with duplicates not filtered. The list
        /// is carried through saved state and becomes the result in Finish.
        /// </summary>
        private List<long> _InvitedFriends = new List<long>();

        /// <summary>
        /// Both values are read from the arguments and passed to every invite. The -1 default means
        /// no target feed was given.
        /// </summary>
        private bool _InviteContactToFeed = false;
        private long _TargetFeedId = -1;

        public AddressBookInviteFragment()
        {
        }

        /// <summary>
        /// Keys for the saved first visible position, its pixel offset and the adapter's own state.
        /// </summary>
        private const string StatePosition = "pos";
        private const string StateOffset = "offset";
        private const string StateList = "list";
        private const string StateSelection = "sel";

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // A retained fragment survives activity recreation, so the view model and fields set
            // here persist across it.
            RetainInstance = true;

            _ViewModel = new AddressBookInviteViewModel(this);
            RegisterViewModel(_ViewModel);

            // Kept until the first contact update, so the scroll position is restored only once
            // the list has items.
            _RestoreInstanceState = savedInstanceState;
            if (savedInstanceState != null) {
                _InvitedFriends = new List<long>(savedInstanceState.GetLongArray(AddressBookInviteActivity.ExtraInvitedIdentities));
            }

            if (Arguments != null)
            {
                _InviteContactToFeed = Arguments.GetBoolean("invite_contact_to_feed", false);
                _TargetFeedId = Arguments.GetLong("target_feed_id", -1);
            }
        }

        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
        }

        public override void OnStart() {
            base.OnStart();
            _Tracker.OnStart();
            _ViewModel.ShowSyncContactsProgressIfNeeded();
            // Subscribed only while started, so updates raised while stopped do not touch the
            // views.
            _ViewModel.OnUpdate += OnContactListUpdated;
        }

		public override void OnStop() {
            _Tracker.OnStop();
            base.OnStop();
            _ViewModel.OnUpdate -= OnContactListUpdated;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A new tracker is made for each view; OnStart, OnStop and OnDestroyView drive its
            // lifecycle.
            _Tracker = new OmletBitmapTracker();

            View view = inflater.Inflate(Resource.Layout.address_book_invite_fragment, null);
            _SearchBox = view.FindViewById<EditText>(Resource.Id.addressbook_search);
            _ContactListView = view.FindViewById<ListView>(Resource.Id.addressbook_lists);

            // On KitKat, fast scroll waits for the first contact update; on other versions it is
            // turned on at once.
            if (!IsKitkat)
                _ContactListView.FastScrollEnabled = true;

            _SearchBox.HintFormatted = DroidUtil.GetItalicText(Vernacular.Catalog.GetString("Search contacts..."));
            _SearchBox.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.ic_search_gray, 0, 0, 0);
            _SearchBox.CompoundDrawablePadding = PlatformUtils.ConvertDipToPix(8);
			_SearchBox.TextChanged += OnSearchTextChanged;

            _ContactListView.ItemClick += OnContactListItemClick;
            AddressBookContactsItemAdapter adapter = new AddressBookContactsItemAdapter(_Tracker, this, _ViewModel);
            adapter.AllowsSelection = true;
            _ContactListView.Adapter = adapter;

            if (savedInstanceState != null) {
                Bundle adapterState = savedInstanceState.GetBundle(StateList);
                adapter.InstanceState = adapterState;
            }

            _ContactListView.EmptyView = view.FindViewById<View>(Android.Resource.Id.Empty);
            _NoMatchTextView = view.FindViewById<TextView>(Resource.Id.no_match);

            // The search box stays hidden until the view model has contacts; OnContactListUpdated
            // reveals it later.
            _SearchBox.Visibility = _ViewModel.HasContacts ? ViewStates.Visible : ViewStates.Gone;

            return view;
        }

        public override void OnDestroyView() 
        {
            // The adapter is detached from the list before it is disposed.
            AddressBookContactsItemAdapter adapter = _ContactsItemAdapter;
            _ContactListView.Adapter = null;
            adapter.Dispose();

			_ContactListView.ItemClick -= OnContactListItemClick;
            _Tracker.OnDestroyView();
			_SearchBox.TextChanged -= OnSearchTextChanged;
            base.OnDestroyView();
        }

        #region Seach text handlers

		//this is needed because text watcher is calling before the search box values are set
        private void OnSearchTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            _ViewModel.FilterText = _SearchBox.Text;
        }
        #endregion

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId) {
            case Android.Resource.Id.Home:
                Activity.OnBackPressed();
                return true;
            // Done behaves like back, which ends in Finish through the host activity.
            case Resource.Id.menu_done:
                Activity.OnBackPressed();
                return true;
            default:
                return base.OnOptionsItemSelected(item);
            }
        }

        private void OnContactListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            AddressBookContactsItemAdapter adapter = _ContactsItemAdapter;
            // The adapter maps the list position to a view-model index before Items is indexed.
            // Items with a negative id are ignored.
            int viewModelPosition = adapter.TranslatePosition(e.Position);
            var identityItem = adapter.Items[viewModelPosition];

            if (identityItem.Id < 0)
                return;

            var identity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Core.Model.Identity>(identityItem.Id));

            // Identities with an app date open their profile through a view intent on the identity
            // content URI, restricted to this app's package. All others are invited.
            if (identity.HasAppDate.HasValue) {
                //view profile
                Intent intent = new Intent(Intent.ActionView);
                var uri = OSMContentProvider.UriForItem(OSMContentProvider.Provided.IdentityWithId, identityItem.Id);
                intent.SetDataAndType(uri, "vnd.zaldaria/identity");
                intent.SetPackage(Activity.PackageName);
                StartActivity(intent);
            } else {
                InviteIdentity(identityItem.AddressBookName, identity, identityItem.SuggestedContact);
            }
        }

        public async void InviteIdentity(string name, Identity identity, bool wasSuggested)
        {
            _ViewModel.InviteIdentity(name, identity, wasSuggested, _InviteContactToFeed, _TargetFeedId);
        }

        public void AddIdentityIdToInvitedList(long id)
        {
            _InvitedFriends.Add(id);
        }

        public async void AddIdentityAsContact(string name, Core.Model.Identity identity)
        {
            // Marks the identity to be shown explicitly before its id is recorded, the tap is
            // tracked and a toast names the contact.
            await ContactManager.Instance.SetContactDisplaySetting(identity.Id, Core.Model.DisplayIdentityType.ExplicitShow);
            _InvitedFriends.Add(identity.Id);
            GA.TrackEvent(Core.GA.Category.AddressBookScreen, GA.Action.UserTapped_SendRequest);
            string toastInvited = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Added {0} as a contact."), name);
            PlatformTasks.Toast(this, toastInvited);
        }

        private AddressBookContactsItemAdapter _ContactsItemAdapter {
            get {
                var adapter = _ContactListView.Adapter as AddressBookContactsItemAdapter;
                // The list may hold the adapter inside a HeaderViewListAdapter, so the wrapped
                // adapter is used when the direct cast fails.
                return adapter ?? (_ContactListView.Adapter as HeaderViewListAdapter).WrappedAdapter as AddressBookContactsItemAdapter;
            }
        }

        public override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);
            AddressBookContactsItemAdapter adapter = _ContactsItemAdapter;

            outState.PutParcelable(StateList, adapter.InstanceState);
            outState.PutInt(StatePosition, _ContactListView.FirstVisiblePosition);

            // The offset is the top of the first visible child in pixels, or 0 with no children.
            // For example, row 12 scrolled 30 pixels up saves position 12 and offset -30.
            var view = _ContactListView.GetChildAt(0);
            outState.PutInt(StateOffset, view == null ? 0 : view.Top);

            outState.PutLongArray(AddressBookInviteActivity.ExtraInvitedIdentities, _InvitedFriends.ToArray());
        }

        public void Finish()
        {
            // An empty invited list reports Canceled; otherwise Ok with the ids as a long array
            // under the shared key.
            if (_InvitedFriends.Count == 0) {
                Activity.SetResult(Result.Canceled);
            } else {
                Intent result = new Intent();
                result.PutExtra(AddressBookInviteActivity.ExtraInvitedIdentities, _InvitedFriends.ToArray());
                Activity.SetResult(Result.Ok, result);
            }
            Activity.Finish();
        }

        private bool _Loaded;

        private async void OnContactListUpdated(object s, EventArgs e) 
        {
            // The update can arrive after the fragment is destroyed, when its views must not be
            // touched.
            if (IsDestroyed)
                return;

            if (!_Loaded) {
                _Loaded = true;
                if (IsKitkat) {
                    // The 50 ms delay happens on the first update only, guarded by _Loaded, before
                    // fast scroll is enabled on KitKat.
                    await Task.Delay(50);
                    _ContactListView.FastScrollEnabled = true;
                }
            }

            if (_RestoreInstanceState != null) {
                int position = _RestoreInstanceState.GetInt(StatePosition);
                int offset = _RestoreInstanceState.GetInt(StateOffset);
                // The saved position and offset are applied, then the state is cleared so later
                // updates do not jump the list back.
                _ContactListView.SetSelectionFromTop(position, offset);
                _RestoreInstanceState = null;
            }

            if (_SearchBox.Visibility == ViewStates.Gone && _ViewModel.HasContacts) {
                _SearchBox.Visibility = ViewStates.Visible;
            }

            _NoMatchTextView.Text = _ViewModel.LocalizedPlaceHolderString;
        }

        private bool IsKitkat
        {
            // The equality test matches only API level 19; later versions enable fast scroll
            // immediately in OnCreateView.
            get { return Build.VERSION.SdkInt == BuildVersionCodes.Kitkat; }
        }
    }
}
