/*
 * Shows a searchable contact list backed by a ContactsViewModel and passes list clicks, long
 * clicks, search-text changes and the first completed load on to subscribers through its events.
 * OnCreateView builds the views and an adapter over the view model. The view model's update event
 * is handled only between OnStart and OnStop. The first update finishes setup, and updates also
 * restore the scroll position saved by OnSaveInstanceState. A long press can open a per-contact
 * options dialog whose choice toggles favorite status or list visibility, or opens the profile.
 */
using System;
using System.Linq;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Core;
using Android.Graphics;
using Android.Text;
using App;

namespace App.Droid
{
	public class ContactListFragment : ViewModelFragment, IUserProfileContext
	{
		public delegate void OnContactClick(object sender, AdapterView.ItemClickEventArgs e);
		public delegate void OnContactLongClick(object sender, AdapterView.ItemLongClickEventArgs e);
		public delegate void OnSearchTextChangedHandler (object sender, TextChangedEventArgs e);
		public delegate void OnFinishedLoading (object sender, EventArgs e);

		/// <summary>
		/// The events start with empty delegates, so raising them needs no null check even when
		/// nobody has subscribed.
		/// </summary>
		public event OnContactClick ContactClick = delegate {};
		public event OnContactLongClick ContactLongClick = delegate {};
		public event OnSearchTextChangedHandler SearchTextChanged = delegate {};
		public event OnFinishedLoading FinishedLoading = delegate {};

		View _Screen;
		ContactsViewModel _ViewModel;
		private UserProfileViewModel _UserProfileViewModel;
		private ListView _ContactListView;
		/// <summary>
		/// Saved state is kept from OnCreate until a contact-list update restores the scroll
		/// position from it; it is then cleared so later updates don't move the list again.
		/// </summary>
		Bundle _RestoreInstanceState;
		private EditText _SearchBox;
		private Button _FindFriends;

		/// <summary>
		/// Becomes true on the first update and guards the one-time setup in OnContactListUpdated.
		/// </summary>
		private bool _Loaded = false;

		/// <summary>
		/// When this argument or Intent.ExtraAllowMultiple is true and there is no saved state, the
		/// adapter is put into selection mode.
		/// </summary>
		public const string ArgumentAllowsSelection = "allowsSelection";

		/// <summary>
		/// Bundle keys for the first visible row, that row's pixel offset from the top, and the
		/// adapter's own state.
		/// </summary>
		const string StatePosition = "pos";
		const string StateOffset = "offset";
		const string StateList = "list";

		public ContactListFragment()
		{
		}

		public ListView ListView
		{
			get
			{
				return _ContactListView;
			}
		}

		public EditText SearchBox
		{
			get
			{
				return _SearchBox;
			}
		}

		/// <summary>
		/// Created in OnCreateView and used by OnStart and OnStop, so it depends on the view being
		/// created before the fragment starts.
		/// </summary>
		OmletBitmapTracker _Tracker;

		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);
			bool inviteContactToFeed = Arguments.GetBoolean ("invite_contact_to_feed", false);
			// Defaults to -1 when the argument is absent; both arguments go straight into the view
			// model constructor.
			long targetFeedId = Arguments.GetLong ("target_feed_id", -1);
			_ViewModel = new ContactsViewModel(null, inviteContactToFeed, targetFeedId);
			RegisterViewModel(_ViewModel);

			_RestoreInstanceState = savedInstanceState;
		}

		public override void OnActivityCreated(Bundle savedInstanceState)
		{
			base.OnActivityCreated(savedInstanceState);
		}

		public override void OnStart ()
		{
			base.OnStart();
			// Subscribed only while started and paired with the removal in OnStop, so updates that
			// arrive while stopped are not handled here.
			_ViewModel.OnUpdate += OnContactListUpdated;
			_Tracker.OnStart ();
		}

		public override void OnStop ()
		{
			_ViewModel.OnUpdate -= OnContactListUpdated;
			_Tracker.OnStop ();
			base.OnStop();
		}

		public override void OnResume()
		{
			base.OnResume();
			Activity.InvalidateOptionsMenu();
		}


		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_Tracker = new OmletBitmapTracker ();
			_Screen = inflater.Inflate(Resource.Layout.contacts_fragment, null);
			// Registering the screen and each child view lets the tracker's OnDestroyView dispose
			// them along with the view.
			_Tracker.RegisterDispose (_Screen);
			_ContactListView = _Screen.FindViewById<ListView>(Resource.Id.contact_list);
			_Tracker.RegisterDispose (_ContactListView);
			_SearchBox = _Screen.FindViewById<EditText>(Resource.Id.search_box);
			_Tracker.RegisterDispose (_SearchBox);
			_SearchBox.HintFormatted = DroidUtil.GetItalicText(Vernacular.Catalog.GetString("Search...", null));
			_SearchBox.TextChanged += OnSearchTextChanged;
			_SearchBox.SetCompoundDrawablesWithIntrinsicBounds(Resource.Drawable.searchbox_icon, 0, 0, 0);
			_SearchBox.CompoundDrawablePadding = PlatformUtils.ConvertDipToPix (8);
			_ContactListView.ItemClick += OnContactListItemClick;
			_ContactListView.ItemLongClick += OnContactListItemLongClick;
			var adapter = new ContactsItemAdapter(_ViewModel, _Tracker);
			_ContactListView.Adapter = adapter;
			// With saved state, the adapter gets its saved bundle and the selection arguments are
			// not read at all; they are consulted only on a fresh creation.
			if (null != savedInstanceState)
			{
				var list = savedInstanceState.GetBundle (StateList);
				adapter.InstanceState = list;
			}
			else if (null != Arguments)
			{
				if (Arguments.GetBoolean(ArgumentAllowsSelection, false)
					|| Arguments.GetBoolean(Intent.ExtraAllowMultiple))
				{
					adapter.AllowsSelection = true;
				}
			}
			var allFriendsInChatMessage = Vernacular.Catalog.GetString ("Add others");
			string message;
			// Same three-way choice as in the first update: inviting to a feed wins, then whether
			// the view model has contacts.
			if (Arguments.GetBoolean ("invite_contact_to_feed", false))
				message = _ViewModel.LocalizedAllFriendsAreInChat;
			else if(_ViewModel.HasContacts)
				message = _ViewModel.LocalizedNoMatches;
			else
				message = _ViewModel.LocalizedNoFriendsYet;

			var checkInvitesMessage = _ViewModel.LocalizedAskAddOthers;
			_Screen.FindViewById<TextView>(Resource.Id.no_exact_name_match).Text = message;
			_Screen.FindViewById<TextView>(Resource.Id.check_invites).Text = checkInvitesMessage;
			_FindFriends = _Screen.FindViewById<Button> (Resource.Id.find_friends);
			_FindFriends.Click += OnFindFriends;

			// If the contactUpload preference is already set, the find-friends button is removed
			// from the layout.
			if (AppPreferences.Load().Get("contactUpload", false))
				_FindFriends.Visibility = ViewStates.Gone;

			return _Screen;
		}

		public override void OnDestroyView ()
		{
			// The adapter is detached before it is disposed, so the list view no longer holds a
			// disposed adapter.
			var adapter = _ContactListView.Adapter;
			_ContactListView.Adapter = null;
			adapter.Dispose ();

			_SearchBox.TextChanged -= OnSearchTextChanged;
			_ContactListView.ItemClick -= OnContactListItemClick;
			_ContactListView.ItemLongClick -= OnContactListItemLongClick;
			_FindFriends.Click -= OnFindFriends;
			_Tracker.OnDestroyView ();

			base.OnDestroyView ();
		}

		public ContactsItemAdapter ContactsAdapter
		{
			get
			{
				// Null before OnCreateView, or after OnDestroyView has set the list's adapter to
				// null.
				if (_ContactListView != null)
				{
					var a = _ContactListView.Adapter;
					if (a != null)
					{
						return (ContactsItemAdapter)a;
					}
					return null;
				}
				else
				{
					return null;
				}
			}
		}

		public bool ToggleSelectionByIndex(View view, int position)
		{
			// Updates the adapter's selection, then flips the row's check box by hand and returns
			// the new checked state; view must be a row whose Tag is a
			// ContactsItemAdapter.ViewHolder.
			ContactsAdapter.ToggleSelectionByIndex(position);

			// On the 4.0.3 AVD, at least, the CheckBox does not toggle
			// its Checked state when it does not have input focus. To
			// provide the appropriate visual feedback, therefore, we
			// must do it manually. (There must be a better way.)
			var box = ((ContactsItemAdapter.ViewHolder)view.Tag).CheckBox;
			box.Checked = !box.Checked;
			return box.Checked;
		}

		public ListView ContactsListView
		{
			get
			{
				return _ContactListView;
			}
		}

		async void OnFindFriends(object sender, EventArgs e)
		{
			GA.TrackEvent (GA.Category.Friendables, GA.Action.CheckInvites);

			try {
				// The button is hidden only when FindFriends returns true, and Invisible keeps its
				// layout space; any exception is swallowed, so the button simply stays shown.
				if(await ContactManager.Instance.FindFriends(this, ContactManager.ContactUploadMode.Email, false, false))
					_FindFriends.Visibility = ViewStates.Invisible;
			} catch {}
		}

		void OnSearchTextChanged(object sender, TextChangedEventArgs e)
		{
			// Setting FilterText refilters Items, and the rows are then recounted to relabel the
			// section headers, skipping the section rows themselves. For example, if 2 favorites
			// and 5 other contacts remain, the headers read "Favorites (2)" and "Friends (5)".
			_ViewModel.FilterText = _SearchBox.Text;

			int numFavs = 0;
			int numContacts = 0;
			foreach (var x in _ViewModel.Items) {
				if (!x.IsSection) {
					if (x.IsFavorite)
						numFavs++;
					else
						numContacts++;
				}
			}
			foreach (var x in _ViewModel.Items) {
				if (x.IsSection) {
					if (x.IsFavorite) {
						x.DisplayName = string.Format (Vernacular.Catalog.GetString("Favorites ({0})"), numFavs);
					} else {
						x.DisplayName = string.Format (Vernacular.Catalog.GetString("Friends ({0})"), numContacts);
					}
				}
			}

			// Subscribers are notified only after the header counts are updated.
			SearchTextChanged(sender, e);
		}

		private void OnContactListItemClick(object sender, AdapterView.ItemClickEventArgs e)
		{
			// e.Position indexes Items directly, so list rows map one-to-one to Items, section
			// rows included; a tap on a section header raises no event.
			if (!_ViewModel.Items[e.Position].IsSection)
				ContactClick(sender, e);
		}

		private void OnContactListItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
		{
			if (!_ViewModel.Items [e.Position].IsSection) {
				var adapter = (ContactsItemAdapter)_ContactListView.Adapter;
				// The adapter, not the list view, is passed as the sender to subscribers.
				ContactLongClick (adapter, e);
			}
		}

		public override void OnSaveInstanceState(Bundle outState)
		{
			base.OnSaveInstanceState(outState);
			// The adapter state is saved here but read back in OnCreateView, while the position
			// and offset are applied in OnContactListUpdated through SetSelectionFromTop.
			var adapter = (ContactsItemAdapter)_ContactListView.Adapter;
			outState.PutParcelable(StateList, adapter.InstanceState);
			outState.PutInt(StatePosition, _ContactListView.FirstVisiblePosition);
			var first = _ContactListView.GetChildAt(0);
			// The offset is 0 when no row is laid out yet.
			outState.PutInt(StateOffset, first == null ? 0 : first.Top);
		}

		private void OnContactListUpdated(object s, EventArgs e)
		{
			// Sometimes this can come in after we are gone
			if (IsDestroyed)
				return;

			// Runs once per fragment instance: it sets the search box's visibility and the
			// empty-state text, attaches the empty view, turns on fast scrolling and raises
			// FinishedLoading.
			if (!_Loaded) {
				_Loaded = true;
				var noMatch = _Screen.FindViewById<TextView>(Resource.Id.no_exact_name_match);

				// Only show the search tool for people w/ contacts!
				bool hasContacts = _ViewModel.HasContacts;
				_SearchBox.Visibility = hasContacts ? ViewStates.Visible : ViewStates.Gone;

				if (Arguments.GetBoolean("invite_contact_to_feed", false))
					noMatch.Text = _ViewModel.LocalizedAllFriendsAreInChat;
				else if(hasContacts)
					noMatch.Text = _ViewModel.LocalizedNoMatches;
				else
					noMatch.Text = _ViewModel.LocalizedNoFriendsYet;

				_ContactListView.EmptyView = _Screen.FindViewById<View> (Android.Resource.Id.Empty);
				PlatformUtils.SetFastScrolledEnabled(_ContactListView, true);
				FinishedLoading(this, null);
			}

			// Second condition ensures that this only happens while the the EditText is hidden.
			if(_SearchBox.Visibility == ViewStates.Gone && _ViewModel.HasContacts)
				_SearchBox.Visibility = ViewStates.Visible;

			// The saved position is applied at most once, on the first update after the saved
			// state is received.
			if (_RestoreInstanceState != null)
			{
				var pos = _RestoreInstanceState.GetInt(StatePosition);
				var off = _RestoreInstanceState.GetInt(StateOffset);
				_ContactListView.SetSelectionFromTop(pos, off);
				_RestoreInstanceState = null;
			}
		}

		public async void ContextMenuForContact(ContactsViewModel.ContactItem contact)
		{
			// Replaced on every long-press menu, so it always refers to the contact last shown.
			_UserProfileViewModel = new UserProfileViewModel (contact);
			string viewProfile = Vernacular.Catalog.GetString ("View profile");
			string hideInContacts = Vernacular.Catalog.GetString ("Hide in contacts");
			string restoreInContacts = Vernacular.Catalog.GetString ("Show in contacts");
			string removeFromFavorites = Vernacular.Catalog.GetString ("Unfavorite", "Option offered to a user when they long press a chat room.  It allows them to remove it from their list of favorites");
			string addToFavorites = Vernacular.Catalog.GetString ("Favorite", "Option offered to a user when they long press a chat room.  It allows them to add it from their list of favorites");
			string block = Vernacular.Catalog.GetString ("Block");
			string report = Vernacular.Catalog.GetString ("Report this person");

			string[] options;
			string[] images;
			// A contact whose HasAppDate has no value gets only View profile, a favorite also gets
			// Unfavorite, and any other contact gets Favorite plus Hide or Show depending on its
			// current visibility; images lines up with options index by index.
			if(!contact.HasAppDate.HasValue) {
				options = new[] { viewProfile };
				images = new[] { "Shared/Dialog/ic_contact_longpress_profile.png" };
			} else if(contact.IsFavorite) {
				options = new[] { viewProfile, removeFromFavorites };
				images = new[] { "Shared/Dialog/ic_contact_longpress_profile.png", "Shared/Dialog/favorite.png" };
			} else {
				options = new[] { viewProfile, addToFavorites, contact.IsShownInContactList ? hideInContacts : restoreInContacts } ;
				images = new[] { "Shared/Dialog/ic_contact_longpress_profile.png", "Shared/Dialog/favorite.png", contact.IsShownInContactList ? "Shared/Dialog/hide.png" : "Shared/Dialog/display.png" };
			}

			try {
				int result = await PlatformTasks.OptionsSelection(this, contact.Name, options, "Shared/Dialog/question.png", images);
				// The returned index picks the option text, and the branch is chosen by comparing
				// strings; any exception from the dialog or from the chosen action is swallowed.
				var selection = options[result];

				if (selection == addToFavorites || selection == removeFromFavorites)
					ToggleFavorite(contact);
				else if (selection == hideInContacts || selection == restoreInContacts)
					ToggleContactVisibility(contact);
				else if (selection == viewProfile)
					ViewProfile (contact);
				else if (selection == report) {
					_UserProfileViewModel.PromptBlock(this);
				} else if (selection == block) {
					_UserProfileViewModel.PromptBlock(this);
				}
			} catch {
			}
		}

		void ViewProfile(ContactsViewModel.ContactItem contact)
		{
			var intent = new Intent(Intent.ActionView);
			var uri = OSMContentProvider.UriForItem(OSMContentProvider.Provided.IdentityWithId, contact.Id);
			intent.SetDataAndType(uri, "vnd.zaldaria/identity");
			// Restricting the intent to this app's package means only an activity in this app can
			// handle the identity URI.
			intent.SetPackage(Activity.PackageName);
			StartActivity(intent);
		}

		void ToggleFavorite(ContactsViewModel.ContactItem contact)
		{
			string msg;
			// The message and analytics label are chosen from Favorite before it is flipped;
			// favoriting a hidden contact also sets it to ExplicitShow.
			if (contact.Favorite) {
				GA.TrackEvent (GA.Category.Contacts, GA.Action.UserActionEvent, "Unfavorite");
				msg = string.Format (Vernacular.Catalog.GetString("Removed {0} from favorites"), contact.Name);
			} else {
				GA.TrackEvent (GA.Category.Contacts, GA.Action.UserActionEvent, "Favorite");
				msg = string.Format (Vernacular.Catalog.GetString("Added {0} to favorites"), contact.Name);

				if(!contact.IsShownInContactList) {
					GA.TrackEvent (GA.Category.Contacts, GA.Action.UserActionEvent, "ShowUserFromFavoriting");
					ExceptionSupport.IgnoreExceptions(ContactManager.Instance.SetContactDisplaySetting(contact.Id, Core.Model.DisplayIdentityType.ExplicitShow), true);
				}
			}
			// The new favorite value is the negation of the current one, so the operation is a
			// toggle.
			ActionUtility.SetFavoriteIdentity(contact, !contact.Favorite);
			PlatformTasks.Toast(this, msg, false);
		}

		void ToggleContactVisibility(ContactsViewModel.ContactItem contact)
		{
			string msg;
			// A contact shown in the list becomes ExplicitHide and a hidden one becomes
			// ExplicitShow; the setting call goes through IgnoreExceptions and is not awaited
			// here.
			if(contact.IsShownInContactList) {
				GA.TrackEvent (GA.Category.Contacts, GA.Action.UserActionEvent, "HideUser");
				ExceptionSupport.IgnoreExceptions(ContactManager.Instance.SetContactDisplaySetting(contact.Id, Core.Model.DisplayIdentityType.ExplicitHide), true);
				msg = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} is now hidden from your contacts list.", "{0} is the name of the contact who is being hidden from the contacts list"), contact.Name);
			} else {
				GA.TrackEvent (GA.Category.Contacts, GA.Action.UserActionEvent, "ShowUser");
				ExceptionSupport.IgnoreExceptions(ContactManager.Instance.SetContactDisplaySetting(contact.Id, Core.Model.DisplayIdentityType.ExplicitShow), true);
				msg = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} will now show in your contacts list.", "{0} is the name of the contact who is being shown from the contacts list"), contact.Name);
			}

			PlatformTasks.Toast(this, msg, false);
		}

		public void StartChat(long feedId)
		{
			var intent = new Intent(Activity, typeof(FeedActivity));
			intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
			StartActivity(intent);
			// Applies the custom enter and exit animations to the FeedActivity launch just
			// started.
			Activity.OverridePendingTransition(Resource.Animation.jump_to_middle, Resource.Animation.jump_out);
		}
	}
}
