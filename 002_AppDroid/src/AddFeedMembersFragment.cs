/*
 * Lets the user pick recipients for a new chat, or new members for an existing feed, and shows
 * each pick as a chip in a horizontal strip above a contacts list that a child
 * ContactsViewPagerFragment hosts. The chip container is the only record of the selection:
 * SelectedEntities, HasSelection, the Done button and the saved state all read its children. Picks
 * come from list clicks, comma-separated or Done-key entries in the contacts search box, launch
 * arguments, new-contact events and activity results, and all of them end in the AddToSelection
 * overloads. Callers that add an identity chip also toggle that id in the contacts adapter, and
 * free-text chips are tracked in _NewContacts. When the first chip appears or the last one goes,
 * two translate animations move the strip and the list, and OnAnimationEnd fixes the final layout
 * once both have ended. Done passes the chips to the view model, which returns a feed whose URI
 * becomes the activity result.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.Content;
using Android.OS;
using Android.Util;
using Android.Views;
using Android.Widget;
using Core;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Text;
using Core.Model;
using System.Threading;

namespace App.Droid
{
    /// <summary>
    /// Listens to its own strip and list animations so the layout is settled after they end, and to
    /// the search box's editor actions so the keyboard's Done key can turn typed text into a chip.
    /// </summary>
    public class AddFeedMembersFragment : ViewModelFragment, global::Android.Views.Animations.Animation.IAnimationListener,
        global::Android.Widget.TextView.IOnEditorActionListener
    {

        private AddFeedMembersViewModel _ViewModel;
        /// <summary>
        /// Found by the tag "contacts" in the activity's fragment manager, or created and added
        /// there, so a recreated activity reuses the fragment that already exists instead of
        /// stacking a second one.
        /// </summary>
        private ContactsViewPagerFragment _ContactsViewPagerFragment;
        /// <summary>
        /// First item of the start_chat menu; it stays null until OnCreateOptionsMenu runs, and
        /// UpdateDoneButton does nothing while it is null.
        /// </summary>
        private IMenuItem _DoneMenu;
        /// <summary>
        /// Created again with each view in OnCreateView; every inflated view and chip is registered
        /// with it, and it follows the fragment's start, stop and destroy-view calls.
        /// </summary>
        private OmletBitmapTracker _Tracker;

        private const string StatePosition = "pos";
        private const string StateOffset = "offset";
        private const string StateList = "list";
        /// <summary>
        /// Bundle key of the string array that holds one serialized SelectedEntity per chip, in
        /// strip order.
        /// </summary>
        private const string StateSelection = "sel";

        /// <summary>
        /// Compared with only the low 16 bits of the incoming request code in OnActivityResult.
        /// </summary>
        private const int RequestAddContacts = 50;

        /// <summary>
        /// Null means a new chat is being started. That sets the title, keeps Done always visible,
        /// allows the tutorial and passes -1 as the target feed id.
        /// </summary>
        Feed _Feed;
        /// <summary>
        /// When true, FinishAddingSelection asks for FeedReuse.Reuse whatever _PrompReuseExisting
        /// says.
        /// </summary>
        bool _ReuseExisting;
        bool _PrompReuseExisting;

        /// <summary>
        /// Set after the first ShowTutorial pass, so a later view for the same fragment instance
        /// shows no second dialog.
        /// </summary>
        bool _DidTutorial;
        bool _ShowedAddContactsTutorial;

        ViewGroup _SelectionContainer;
        /// <summary>
        /// Kept at height 0 while no chip exists and at the strip's height otherwise;
        /// OnAnimationEnd sets it so the space it takes matches the strip.
        /// </summary>
        View _SelectionContainerGhost;
        HorizontalScrollView _SelectionContainerScroller;
        ViewGroup _AddFeedMemberContainer;
        /// <summary>
        /// Number of the two translate animations that have not ended yet. Adding the first chip or
        /// removing the last sets it to 2, and OnAnimationEnd applies the final layout only when it
        /// falls to 0.
        /// </summary>
        int _PendingAnimations;
        private const int AnimationDuration = 300;

        TranslateAnimation _SelectionContainerScrollerAnimation;
        TranslateAnimation _AddFeedMemberContainerAnimation;

        /// <summary>
        /// Texts of free-text chips. It stops the same text from becoming two chips and lets Done
        /// proceed even when no chip exists.
        /// </summary>
        HashSet<string> _NewContacts;
        /// <summary>
        /// False until the contacts finish loading. Until then chips added by restore or by
        /// defaults fade in with duration 0, so they appear at once.
        /// </summary>
        bool _Loaded;

        /// <summary>
        /// True only when the view is created without saved state; OnResume then applies the launch
        /// recipients and default identities once and clears it.
        /// </summary>
        bool _FirstRun;

        EditText _SearchBox;

        /// <summary>
        /// Guards FinishAddingSelection while GetChatWithIdentities is still awaited.
        /// </summary>
        bool _CreatingChat;

        /// <summary>
        /// One interpolator instance shared by every fade and slide animation.
        /// </summary>
        private readonly IInterpolator AnimationInterpolator = new AccelerateDecelerateInterpolator();
        
        public AddFeedMembersFragment()
            : base()
        {
        }


        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            // The view model is registered with the base fragment before any argument is read,
            // because FinishAddingSelection and AddIfValidContact call into it later.
            _ViewModel = new AddFeedMembersViewModel();
            RegisterViewModel(_ViewModel);

            _NewContacts = new HashSet<string>();

            var uri = Arguments.GetParcelable("zaldaria.intent.extra.FEED_URI") as global::Android.Net.Uri;
            _ReuseExisting = Arguments.GetBoolean("zaldaria.intent.extra.REUSE_EXISTING", false);
            // Defaults to true, so without this extra an ambiguous feed choice is put to the user.
            _PrompReuseExisting = Arguments.GetBoolean("zaldaria.intent.extra.PROMPT_REUSE_EXISTING", true);
            if (uri == null)
            {
                _Feed = null;
            }
            else
            {
                // A URI that resolves to no feed leaves _Feed null, and the screen then behaves as
                // if it were starting a new chat.
                _Feed = OSMContentProvider.FeedForUri(Core.App.Shared.Storage, uri);
            }
            if (_Feed == null)
            {
                // The title is replaced only for a new chat; an existing feed keeps the activity's
                // title.
                Activity.Title = Vernacular.Catalog.GetString("Start Chatting", "https://translations.example/translation/2014_June_V1/InviteContactHtmlProvider_113.jpg");
            }


            Android.App.FragmentManager fm = Activity.FragmentManager;
            _ContactsViewPagerFragment = fm.FindFragmentByTag("contacts") as ContactsViewPagerFragment;
            if (_ContactsViewPagerFragment == null)
            {
                _ContactsViewPagerFragment = new ContactsViewPagerFragment();
                // The child gets a copy of the activity's intent extras with its own flags added,
                // so changing its bundle leaves the intent untouched.
                var args = (Activity.Intent.Extras != null)
                    ? new Bundle(Activity.Intent.Extras)
                    : new Bundle();
                args.PutBoolean("allowsSelection", true);
                args.PutBoolean("do_not_compose_invitation_email", false);
                args.PutBoolean("invite_contact_to_feed", true);
                // -1 tells the contacts fragment that no feed is targeted yet.
                args.PutLong("target_feed_id", _Feed != null ? _Feed.Id : -1);
                _ContactsViewPagerFragment.Arguments = args;
                fm.BeginTransaction().Add(Resource.Id.list_container, _ContactsViewPagerFragment, "contacts").Commit();
            }
        }
        public override void OnActivityCreated(Bundle savedInstanceState)
        {
            base.OnActivityCreated(savedInstanceState);
            // Without this, OnCreateOptionsMenu is not called and the Done item is never found.
            SetHasOptionsMenu(true);
        }

        public override void OnResume()
        {
            base.OnResume();
            // The defaults run after resume and not in OnViewCreated, so a restored state, where
            // _FirstRun is false, never applies them on top of the restored chips.
            if (_FirstRun)
            {
                _FirstRun = false;
                SelectDefaultIdentities();
            }
            // UpdateDoneButton does nothing until the fragment is resumed, so the earlier calls
            // made during setup are made effective here.
            UpdateDoneButton();
        }

        public override void OnStart()
        {
            base.OnStart();
            // _Tracker is created in OnCreateView, which the framework runs before OnStart.
            _Tracker.OnStart();
        }

        public override void OnStop()
        {
            _Tracker.OnStop();
            base.OnStop();
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A new tracker for each view, because OnDestroyView hands the previous one its
            // destroy call.
            _Tracker = new OmletBitmapTracker();

            View contents = inflater.Inflate(Resource.Layout.add_feed_member_fragment, null);

            _Tracker.RegisterDispose(contents);

            _SelectionContainer = contents.FindViewById<ViewGroup>(Resource.Id.add_feed_members_container);
            _Tracker.RegisterDispose(_SelectionContainer);

            _SelectionContainerScroller = contents.FindViewById<HorizontalScrollView>(Resource.Id.selection_members_container);
            _Tracker.RegisterDispose(_SelectionContainerScroller);
            // The strip only grows with a large font scale and never shrinks below its layout
            // height. For example, a height of 48 px at scale 1.3 becomes (int)62.4 = 62 px.
            float fontScale = Resources.Configuration.FontScale > 1f ? Resources.Configuration.FontScale : 1f;
            ViewGroup.LayoutParams lp = _SelectionContainerScroller.LayoutParameters;
            lp.Height = (int)(lp.Height * fontScale);
            _SelectionContainerScroller.RequestLayout();

            _SelectionContainerGhost = contents.FindViewById<View>(Resource.Id.selection_members_container_ghost);
            _Tracker.RegisterDispose(_SelectionContainerGhost);

            _AddFeedMemberContainer = contents.FindViewById<LinearLayout>(Resource.Id.list_container);
            _Tracker.RegisterDispose(_AddFeedMemberContainer);

            // The child's contacts fragment may not exist yet. If so the search box stays null
            // here and is wired up in OnFinishedLoadingContacts.
            var cf = _ContactsViewPagerFragment.ContactsFragment;
            
            if (cf != null)
            {
                _SearchBox = cf.SearchBox;
                
            }

            // These subscriptions are made once per view and removed in OnDestroyView, so a
            // recreated view does not receive each event twice.
            _ContactsViewPagerFragment.ContactClick += OnContactListItemClick;
            _ContactsViewPagerFragment.ContactLongClick += OnContactListItemLongClick;
            _ContactsViewPagerFragment.AddedNewContact += OnAddedNewContact;
            _ContactsViewPagerFragment.FinishedLoadingContacts += OnFinishedLoadingContacts;

            return contents;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            
            // Saved chips are rebuilt from their serialized strings. An entry that fails to parse
            // is skipped, so one bad entry does not drop the others.
            if (savedInstanceState == null) {
                _FirstRun = true;
            }
            else {
                _FirstRun = false;
                string[] selection = savedInstanceState.GetStringArray(StateSelection);
                if (selection != null) {
                    foreach (string s in selection) {
                        try {
                            var se = AddFeedMembersViewModel.SelectedEntity.Parse(s);
                            AddToSelection(se);
                        } catch (Exception) {
                        }
                    }
                }
            }
            // Runs for both fresh and restored views; ShowTutorial itself returns at once for an
            // existing feed.
            ShowTutorial();
        }

        /// <summary>
        /// Polls every 100 ms until the contacts adapter exists, because each identity chip must
        /// also be toggled in that adapter. Each recipient string becomes a RawIdentity; a known
        /// identity whose account has a master identity is swapped for the master, so several
        /// identities of one account make one chip. Unknown recipients become text chips, and a
        /// string that throws is skipped. The long ids from defaultIdentities are then added the
        /// same way, without the master lookup.
        /// </summary>
        private async void SelectDefaultIdentities()
        {
            while (_ContactsItemAdapter == null) {
                await Task.Delay(100);
            }
            var recipients = Arguments.GetStringArray("zaldaria.intent.extra.RECIPIENTS");
            if (recipients != null) {
                // Holds the ids already chipped from this list, so two recipients that resolve to
                // the same master identity add one chip.
                var found = new HashSet<long>();
                foreach (var t in recipients) {
                    try {
                        var raw = RawIdentity.Create(t);
                        var identity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(raw.ToString()));
                        if (identity != null) {
                            var account = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<MAccount>(identity.AccountId));
                            if (account != null) {
                                var master = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(account.MasterIdentity));
                                if (master != null) {
                                    identity = master;
                                }
                            }
                        }
                        if (identity == null) {
                            // No stored identity matched, so the raw value becomes a free-text
                            // chip; AddToSelection(string) drops it if that text is already a
                            // chip.
                            AddToSelection(raw.Value);
                        }
                        else if (!found.Contains(identity.Id)) {
                            found.Add(identity.Id);
                            _ContactsItemAdapter.ToggleSelectionById(identity.Id);
                            AddToSelection(identity);
                        }
                    } catch (Exception) {
                    }
                }
            }
            var defaults = Arguments.GetLongArray("defaultIdentities");
            if (defaults != null) {
                var found = new HashSet<long>();
                foreach (long id in defaults) {
                    var identity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(id));
                    if (identity != null && !found.Contains(id)) {
                        found.Add(identity.Id);
                        _ContactsItemAdapter.ToggleSelectionById(identity.Id);
                        AddToSelection(identity);
                    }
                }
            }
        }
        
        /// <summary>
        /// Polls every 50 ms until the pager indicator exists, then subscribes OnPageSelected;
        /// OnDestroyView removes that handler again.
        /// </summary>
        private async void ShowTutorial()
        {
            if (_Feed != null) {
                return;
            }
            var indicator = _ContactsViewPagerFragment.Indicator;
            while (indicator == null) {
                await Task.Delay(50);
                indicator = _ContactsViewPagerFragment.Indicator;
            }
            _ContactsViewPagerFragment.Indicator.PageSelected += OnPageSelected;
            if (!_DidTutorial) {
                var tutorial = TutorialDialog.ShowOneTimeDialog(
                    indicator,
                    TutorialDialog.OneTimeDialog.StartNewChat,
                    TutorialDialog.DialogLocation.BelowViewNoArrow,
                    0,
                    PlatformUtils.ConvertDipToPix(20),
                    false
                );
                if (tutorial != null) {
                    // When the one-time dialog closes and the contacts list has no rows, the
                    // indicator moves to page 1 so the user does not land on an empty list.
                    tutorial.DismissEvent += delegate {
                        if (_ContactsItemAdapter.Count == 0) {
                            indicator.CurrentItem = 1;
                        }
                    };
                }
                _DidTutorial = true;
            }
        }

        public override void OnSaveInstanceState(Bundle outState)
        {
            base.OnSaveInstanceState(outState);

            // The array is sized from ChildCount, and SelectedEntities reads the same children, so
            // each slot is filled.
            int count = _SelectionContainer.ChildCount;
            var results = new string[count];
            int i = 0;
            foreach (var se in SelectedEntities) {
                results[i++] = se.Serialize();
            }
            outState.PutStringArray(StateSelection, results);
        }

        public override void OnDestroyView()
        {
            if (_SearchBox != null)
            {
                _SearchBox.TextChanged -= SearchTextChanged;
                
            }
            _SearchBox = null;
            // The indicator subscription from ShowTutorial is removed here together with the other
            // child-fragment handlers.
            _ContactsViewPagerFragment.Indicator.PageSelected -= OnPageSelected;
            _ContactsViewPagerFragment.ContactClick -= OnContactListItemClick;
            _ContactsViewPagerFragment.ContactLongClick -= OnContactListItemLongClick;
            
            _ContactsViewPagerFragment.AddedNewContact -= OnAddedNewContact;
            _ContactsViewPagerFragment.FinishedLoadingContacts -= OnFinishedLoadingContacts;
            // Walks the chips from last to first, taking the click handler off each one that
            // AddToSelection attached.
            for (int i = _SelectionContainer.ChildCount; --i >= 0; ) {
                View view = _SelectionContainer.GetChildAt(i);
                view.Click -= OnClickContactChip;
            }

            _Tracker.OnDestroyView();
            base.OnDestroyView();
        }
        
        /// <summary>
        /// Null until the child's contacts fragment exists; the code that polls or checks it
        /// depends on that.
        /// </summary>
        private ContactsItemAdapter _ContactsItemAdapter
        {
            get
            {
                return _ContactsViewPagerFragment.ContactsFragment == null ? null : _ContactsViewPagerFragment.ContactsFragment.ContactsAdapter;
            }
        }

        private ListView _ContactsListView
        {
            get
            {
                return _ContactsViewPagerFragment.ContactsFragment == null ? null : _ContactsViewPagerFragment.ContactsFragment.ContactsListView;
            }
        }

        public bool OnEditorAction(TextView v, ImeAction actionId, KeyEvent e)
        {
            if (actionId == ImeAction.Done)
            {
                // The event is consumed and the box cleared only when the text parsed as an
                // identity. Otherwise false is returned so the editor handles the action as usual.
                if (AddIfValidContact(_SearchBox.Text)) {
                    _SearchBox.Text = String.Empty;
                    return true;
                }
            }
            return false;
        }

        public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
        {
            inflater.Inflate(Resource.Menu.start_chat, menu);
            _DoneMenu = menu.GetItem(0);

            UpdateDoneButton();
        }

        /// <summary>
        /// Finds the action bar container by resource id, looked up in the app's package before API
        /// 11 and in the android package from API 11 on. It returns the last child of the
        /// container's first child when that child is a ViewGroup, and otherwise the container
        /// itself.
        /// </summary>
        private View _MenuView
        {
            get
            {
                int idActionbarContainer = 0;
                if (Android.OS.Build.VERSION.SdkInt < Android.OS.BuildVersionCodes.Honeycomb)
                {   // API 10 or lower.
                    idActionbarContainer = Activity.Resources.GetIdentifier("action_bar_container", "id", Activity.PackageName);
                }
                else
                {   // API 11+
                    idActionbarContainer = Activity.Resources.GetIdentifier("action_bar_container", "id", "android");
                }
                var barContainer = Activity.Window.DecorView.FindViewById(idActionbarContainer) as ViewGroup;
                var contents = barContainer.GetChildAt(0) as ViewGroup;
                if (contents == null) {
                    return barContainer;
                }
                else {
                    return contents.GetChildAt(contents.ChildCount - 1);
                }
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                case Android.Resource.Id.Home:
                    // The keyboard is hidden before leaving, so it does not stay on screen over
                    // the previous activity.
                    PlatformTasks.HideKeyboard(this);
                    Activity.OnBackPressed();
                    return true;

                case Resource.Id.done_menu:
                    // Done is refreshed before the chat is requested, since the selection may have
                    // changed since the last refresh.
                    UpdateDoneButton();
                    PlatformTasks.HideKeyboard(this);
                    FinishAddingSelection();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        private void UpdateDoneButton()
        {
            if (IsResumed && _DoneMenu != null)
            {
                // For a new chat Done is always shown. For an existing feed it is shown only while
                // at least one chip exists.
                bool visible = _Feed == null || HasSelection;

                _DoneMenu.SetVisible(visible);
            }
        }

        private async void FinishAddingSelection()
        {
            // Proceeds when a chip exists or a free-text entry is tracked; otherwise it only
            // writes an error line.
            if (HasSelection || _NewContacts.Count != 0)
            {
                if (_CreatingChat)
                {
                    //we create a feed when we are sending a message/file and should not be sending a second message/file until
                    //the first finishes, so a second Done while the first is pending is ignored.
                    return;
                }
                _CreatingChat = true;
                var recipients = SelectedEntities;
                // The reuse flag wins. For example, REUSE_EXISTING=false with
                // PROMPT_REUSE_EXISTING left at its default true gives Prompt, and both false
                // gives Create.
                var fr = _ReuseExisting ? AddFeedMembersViewModel.FeedReuse.Reuse
                                        : _PrompReuseExisting ? AddFeedMembersViewModel.FeedReuse.Prompt
                                                              : AddFeedMembersViewModel.FeedReuse.Create;
                Feed feed;
                try
                {
                    // _Feed is null for a new chat, which leaves the view model to pick or create
                    // the feed from the recipients and the reuse mode.
                    feed = await _ViewModel.GetChatWithIdentities(this, recipients, fr, _Feed);
                }
                finally
                {
                    // Cleared whether the call returns or throws, so a later Done press can try again.
                    _CreatingChat = false;
                }

                // A null feed leaves the activity open with its chips, so the user can press Done
                // again.
                if (feed != null)
                {
                    var i = new Android.Content.Intent();
                    i.SetData(OSMContentProvider.UriForFeed(feed));
                    // The result is marked as many-to-many if the feed has more than one other member or if more
                    // than one recipient was chosen.
                    var m2m = Core.App.Shared.Storage.Locked(sc => sc.App.IdentitiesForFeed(feed)).Count(m => !m.Owned) > 1 || recipients.Count > 1;
                    i.PutExtra("fromM2M", m2m);
                    // The caller receives the feed URI as the intent data, and the fromM2M extra,
                    // with result Ok.
                    Activity.SetResult(Android.App.Result.Ok, i);
                    Activity.Finish();
                }
                else
                {
                    Console.Error.WriteLine("Huh, feed came back null.");
                }

            }
            else
            {
                Console.Error.WriteLine("I have no recipients?");
            }
        }
        

        /// <summary>
        /// A new list built from the chips in strip order. Every child is cast to
        /// SelectionChipView, which holds because AddToSelection adds only chips to this container.
        /// </summary>
        private List<AddFeedMembersViewModel.SelectedEntity> SelectedEntities
        {
            get
            {
                var ret = new List<AddFeedMembersViewModel.SelectedEntity>();
                for (int i = 0, count = _SelectionContainer.ChildCount; i < count; i++) {
                    var view = (SelectionChipView)_SelectionContainer.GetChildAt(i);
                    ret.Add(view.Selection);
                }
                return ret;
            }
        }

        /// <summary>
        /// Acts only once the text has a comma. Each piece before the last is lowercased, trimmed
        /// and tried as an entry. If any piece was accepted, the last piece is tried too and the
        /// box is emptied or keeps it. AddToSelection clears the box on its own, and that nested
        /// change has no comma, so it returns without effect.
        /// </summary>
        private void SearchTextChanged(object sender, TextChangedEventArgs e)
        {
            var pieces = _SearchBox.Text.Split(new char[]{','});
            var last = pieces[pieces.Length - 1];
            if (pieces.Length > 1) {
                bool added = false;
                for (int i = 0; i < pieces.Length - 1; ++i) {
                    string t = pieces[i].ToLower().Trim();
                    if (AddIfValidContact(t)) {
                        added = true;
                    }
                }
                if (added) {
                    if (AddIfValidContact(last)) {
                        // empty the entire search box
                        SilentSetText(String.Empty);
                    }
                    else {
                        // keep the last word in the search box
                        SilentSetText(last);
                    }
                }
                else {
                    // No earlier piece was accepted and the text ended with a comma, as in "ann,".
                    // The first visible row of the filtered list is then clicked, which picks or
                    // invites the top match.
                    if (_ContactsItemAdapter.Count > 0 && String.IsNullOrWhiteSpace(last)) {
                        _ContactsListView.PerformItemClick(_ContactsListView.GetChildAt(0), 0, _ContactsListView.GetItemIdAtPosition(0));
                    }
                    SilentSetText(last);
                }
            }
        }

        /// <summary>
        /// Detaches SearchTextChanged while writing the text so the write does not parse again,
        /// then puts the cursor after the new text.
        /// </summary>
        private void SilentSetText(string text)
        {
            text = text ?? String.Empty;
            _SearchBox.TextChanged -= SearchTextChanged;
            _SearchBox.Text = text;
            _SearchBox.TextChanged += SearchTextChanged;
            _SearchBox.SetSelection(text.Length);
        }

        /// <summary>
        /// Returns true once the entry parses as a RawIdentity, even when the id lookup is still
        /// pending or the identity was already selected. A stored identity is toggled in the
        /// adapter and chipped only if it was not selected yet, and an unknown entry of another
        /// type becomes a text chip. Any exception on the way returns false.
        /// </summary>
        private bool AddIfValidContact(string entry)
        {
            try {
                var raw = RawIdentity.Create(entry);
                // A plain word typed is an ID (no one types an account's key); a word no ID can be
                // is not an entry.
                if (raw.Type == RawIdentity.IdentityType.Gartevia)
                    raw = RawIdentity.Create(RawIdentity.ValidateOmletIdFormat(entry), RawIdentity.IdentityType.OmletId);
                var id = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(raw.ToString()));
                if (id == null) {
                    if (raw.Type == RawIdentity.IdentityType.OmletId) {
                        // An unknown Omlet id becomes a chip only after the lookup confirms it: it
                        // is added as a contact and chosen as one, as a typed chip's text is read
                        // again as an account when the chat is made. The continuation runs on the
                        // UI thread and is skipped if the lookup faults or is cancelled.
                        _ViewModel.LookupOmletId(this, raw).ContinueWith(async delegate(Task<bool> t) {
                            if (t.Result) {
                                await ActionUtility.AddContactAsync(raw.Value, raw);
                                AddIfValidContact(raw.Value);
                            }
                        }, CancellationToken.None, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext());

                    }
                    else {
                        AddToSelection(raw.Value);
                    }
                }
                else if (!_ContactsItemAdapter.IsIdSelected(id.Id)) {
                    _ContactsItemAdapter.ToggleSelectionById(id.Id);
                    AddToSelection(id);
                }
                return true;
            }
            catch (Exception) {
                return false;
            }
            
        }

        /// <summary>
        /// A contact created from the contacts screen is selected at once, unless its id is already
        /// selected there.
        /// </summary>
        private void OnAddedNewContact(object sender, AddNewContactsFragment.AddedNewContactEventArgs e)
        {
            if (!_ContactsItemAdapter.IsIdSelected(e.Identity.Id)) {
                _ContactsItemAdapter.ToggleSelectionById(e.Identity.Id);
                AddToSelection(e.Identity);
            }
        }

        private void OnFinishedLoadingContacts(object sender, EventArgs e)
        {
            // Set even when the fragment is detached, so later chips fade in with the full
            // duration.
            _Loaded = true;
            if (IsAdded) {
                // The search box is wired up only now, after the contacts fragment has loaded,
                // because it may not have existed in OnCreateView.
                _SearchBox = _ContactsViewPagerFragment.ContactsFragment.SearchBox;
                _SearchBox.TextChanged += SearchTextChanged;
                _SearchBox.SetOnEditorActionListener(this);
            }
        }

        /// <summary>
        /// Reads the identity behind the clicked row from storage. A contact with no HasAppDate
        /// value and no pending invite is invited first, and if that invite fails the row and the
        /// chips stay unchanged. Otherwise the row's selection is toggled and a chip is added or
        /// removed to match the new state.
        /// </summary>
        private async void OnContactListItemClick(object sender, AdapterView.ItemClickEventArgs e)
        {
            var i = e.Position;
            long identityId = _ContactsItemAdapter.Items[i].Id;
            var identity = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(identityId));
            if (!identity.HasAppDate.HasValue && !identity.HasPendingInvite)
            {
                var raw = RawIdentity.Parse(identity.Principal);
                // The target feed id is passed as -1 for a new chat, in the same way as the child
                // fragment's target_feed_id argument.
                bool success = await AddressBookInviteViewModel.SendInviteToIdentity(this, raw, "OnContactListItemClick", true, true, _Feed != null ? _Feed.Id : -1);
                if (!success)
                {
                    return;
                }
            }
            bool selected = _ContactsViewPagerFragment.ContactsFragment.ToggleSelectionByIndex(e.View, e.Position);
            if (selected)
            {
                AddToSelection(identity);
            }
            else
            {
                RemoveFromSelection(identity);
            }
        }

        private async void OnContactListItemLongClick(object sender, AdapterView.ItemLongClickEventArgs e)
        {
            ContactsItemAdapter contactsAdapter = _ContactsItemAdapter;
            var position = e.Position;
            // The item comes from the adapter's Items list at the pressed position, and the
            // contacts fragment opens its own context menu for it.
            var item = contactsAdapter.Items[position];
            _ContactsViewPagerFragment.ContactsFragment.ContextMenuForContact(item);
        }


        /// <summary>
        /// Has no effect of its own; it exists so ShowTutorial can subscribe a handler that
        /// OnDestroyView removes.
        /// </summary>
        private void OnPageSelected(object sender, DK.Ostebaronen.Droid.ViewPagerIndicator.PageSelectedEventArgs args)
        {
        }

        private void AddToSelection(string text)
        {
            // Text chips are kept unique by their exact text; a repeated entry adds nothing.
            if (!_NewContacts.Contains(text)) {
                AddToSelection(new AddFeedMembersViewModel.SelectedEntity { Text = text });
                _NewContacts.Add(text);
            }
        }

        /// <summary>
        /// Identity chips are not checked for duplicates here; callers rely on the adapter's
        /// selection state or their own found sets for that.
        /// </summary>
        private void AddToSelection(Identity identity)
        {
            AddToSelection(new AddFeedMembersViewModel.SelectedEntity { Identity = identity });
        }

        private void AddToSelection(AddFeedMembersViewModel.SelectedEntity entity)
        {

            // Each chip is registered with the tracker so it follows the view's teardown along
            // with the inflated layout.
            var chip = new SelectionChipView(Activity);
            _Tracker.RegisterDispose(chip);
            chip.Selection = entity;
            _SelectionContainer.AddView(chip);
            if (_SearchBox != null)
            {
                // Adding a chip always clears the search box, whatever text was typed.
                _SearchBox.Text = String.Empty;
            }

            // Chips added before the contacts load use a duration of 0, so restored and default
            // picks appear without animation.
            long duration = _Loaded ? AnimationDuration : 0;

            var alpha = new AlphaAnimation(0,  1f);
            alpha.Duration = duration;
            alpha.Interpolator = AnimationInterpolator;
            chip.StartAnimation(alpha);
            // The first chip brings the strip in. For example, with a strip height of 60 the
            // strip's top margin becomes 60, and the strip and the list both translate from 0 to
            // 60 px in Y. When both end, OnAnimationEnd resets the margins to 0 and gives the
            // ghost a height of 60.
            if (_SelectionContainer.ChildCount == 1)
            {
                _PendingAnimations = 2;
                var selectionContainerLp = _SelectionContainerScroller.LayoutParameters as ViewGroup.MarginLayoutParams;

                // Force the scrollview to start shifted off screen.
                selectionContainerLp.TopMargin = selectionContainerLp.Height;
                _SelectionContainerScroller.LayoutParameters = selectionContainerLp;


                _SelectionContainerScrollerAnimation = new TranslateAnimation(0, 0, 0, selectionContainerLp.Height);
                _AddFeedMemberContainerAnimation = new TranslateAnimation(0, 0, 0, selectionContainerLp.Height);

                _SelectionContainerScrollerAnimation.Duration = duration;
                _SelectionContainerScrollerAnimation.Interpolator = AnimationInterpolator;
                // FillAfter is false, so each view snaps back when its animation ends, and the
                // margins set in OnAnimationEnd hold the final position.
                _SelectionContainerScrollerAnimation.FillAfter = false;
                _SelectionContainerScrollerAnimation.FillEnabled = true;
                _SelectionContainerScrollerAnimation.SetAnimationListener(this);
                _SelectionContainerScroller.StartAnimation(_SelectionContainerScrollerAnimation);

                _AddFeedMemberContainerAnimation.Duration = duration;
                _AddFeedMemberContainerAnimation.Interpolator = AnimationInterpolator;
                _AddFeedMemberContainerAnimation.FillAfter = false;
                _AddFeedMemberContainerAnimation.FillEnabled = true;
                _AddFeedMemberContainerAnimation.SetAnimationListener(this);
                _AddFeedMemberContainer.StartAnimation(_AddFeedMemberContainerAnimation);
            }
            // Each chip removes itself on click; OnDestroyView detaches this handler again.
            chip.Click += OnClickContactChip;

            // After a 100 ms pause the strip scrolls to the container's right edge to show the new
            // chip. It skips the scroll if the fragment is no longer resumed by then.
            ScrollToEnd();
            UpdateDoneButton();
        }

        private bool HasSelection
        {
            get {
                return _SelectionContainer.ChildCount != 0;
            }
        }

        private async void ScrollToEnd()
        {
            await Task.Delay(100);
            if (!IsResumed) {
                return;
            }
            _SelectionContainerScroller.SmoothScrollTo(_SelectionContainer.Right, _SelectionContainer.Top);
        }

        private void RemoveFromSelection(Identity identity)
        {
            // Removes only the first chip carrying this identity id; text chips never match.
            for (int i = 0, count = _SelectionContainer.ChildCount; i < count; i++) {
                var chip = (SelectionChipView)_SelectionContainer.GetChildAt(i);

                if (chip.Selection.Identity != null
                    && chip.Selection.Identity.Id == identity.Id) {
                    RemoveViewFromSelection(chip);
                    return;
                }
            }
        }

        private void OnClickContactChip(Object sender, EventArgs e)
        {
            var chip = (SelectionChipView)sender;
            if (chip.Selection.Identity != null) {
                // The row is toggled off in the adapter and the visible rows are redrawn, so the
                // list's check state matches the chip that is leaving.
                _ContactsItemAdapter.ToggleSelectionById(chip.Selection.Identity.Id);
                _ContactsViewPagerFragment.ContactsFragment.ListView.InvalidateViews();
            }
            if (!String.IsNullOrEmpty(chip.Selection.Text)) {
                // Dropping the text from _NewContacts lets the same entry be added again later.
                _NewContacts.Remove(chip.Selection.Text);
            }
            RemoveViewFromSelection((View)sender);
        }

        private void RemoveViewFromSelection(View view)
        {
            _SelectionContainer.RemoveView(view);
            // Done visibility is updated before the slide, because for an existing feed it hides
            // once no chip is left.
            UpdateDoneButton();
            // The last chip is gone, so the strip slides the other way: its top margin becomes
            // minus its height and both views translate from 0 to minus that height. This
            // animation always uses the full AnimationDuration, whether or not the contacts have
            // loaded.
            if (_SelectionContainer.ChildCount == 0) {
                _PendingAnimations = 2;
                var selectionContainerLp = _SelectionContainerScroller.LayoutParameters as ViewGroup.MarginLayoutParams;
                
                // Force the scrollview to start shifted off screen.
                selectionContainerLp.TopMargin = -selectionContainerLp.Height;
                _SelectionContainerScroller.LayoutParameters = selectionContainerLp;


                _SelectionContainerScrollerAnimation = new TranslateAnimation(0, 0, 0, -selectionContainerLp.Height);
                _AddFeedMemberContainerAnimation = new TranslateAnimation(0, 0, 0, -selectionContainerLp.Height);

                _SelectionContainerScrollerAnimation.Duration = AnimationDuration;
                _SelectionContainerScrollerAnimation.Interpolator = AnimationInterpolator;
                _SelectionContainerScrollerAnimation.FillAfter = false;
                _SelectionContainerScrollerAnimation.FillEnabled = true;
                _SelectionContainerScrollerAnimation.SetAnimationListener(this);
                _SelectionContainerScroller.StartAnimation(_SelectionContainerScrollerAnimation);

                _AddFeedMemberContainerAnimation.Duration = AnimationDuration;
                _AddFeedMemberContainerAnimation.Interpolator = AnimationInterpolator;
                _AddFeedMemberContainerAnimation.FillAfter = false;
                _AddFeedMemberContainerAnimation.FillEnabled = true;
                _AddFeedMemberContainerAnimation.SetAnimationListener(this);
                _AddFeedMemberContainer.StartAnimation(_AddFeedMemberContainerAnimation);
            }
        }

        public override void OnActivityResult(int requestCode, global::Android.App.Result resultCode, global::Android.Content.Intent data)
        {
            base.OnActivityResult(requestCode, resultCode, data);
            // Only the low 16 bits are compared, so a code such as 0x10032, whose upper bits are
            // set, still matches 50 (0x32).
            requestCode &= 0x0000FFFF;
            if (requestCode == RequestAddContacts) {
                if (resultCode == global::Android.App.Result.Ok) {
                    string newContactEntry = data.GetStringExtra("NewContact");
                    var newContactEntryList = data.GetStringArrayListExtra("NewContacts");
                    if (newContactEntry != null ) {
                        Console.WriteLine("AddFeedMembersFragments.OnActivityResult: {0}", newContactEntry);
                        // A single new entry goes through the same parsing and lookup as typed
                        // text.
                        AddIfValidContact(newContactEntry);
                    }
                    if (newContactEntryList != null) {
                        foreach (var contactEntry in newContactEntryList) {
                            // Entries of the NewContacts list are read as serialized
                            // SelectedEntity strings and chipped without any lookup; an entry that
                            // parses to null is skipped.
                            var ent = AddFeedMembersViewModel.SelectedEntity.Parse(contactEntry);
                            if (ent != null) {
                                AddToSelection(ent);
                            }
                        }
                    }
                }
            }
            else {
                // Other request codes are forwarded, already masked, to the contacts fragment
                // found by its tag.
                var contactsFrag = Activity.FragmentManager.FindFragmentByTag("contacts") as ContactsViewPagerFragment;
                if (contactsFrag != null) {
                    contactsFrag.OnActivityResult(requestCode, resultCode, data);
                }
            }

        }

        /* Animation callbacks */

        public void OnAnimationEnd(Android.Views.Animations.Animation animation)
        {
            // Runs after each of the two slides ends, and does its work only after the second one.
            --_PendingAnimations;
            if (_PendingAnimations == 0) {
                var selectionContainerLp = _SelectionContainerScroller.LayoutParameters as ViewGroup.MarginLayoutParams;
                var containerLp = _AddFeedMemberContainer.LayoutParameters as RelativeLayout.LayoutParams;
                int height = selectionContainerLp.Height;
                selectionContainerLp.TopMargin = 0;
                containerLp.TopMargin = 0;
                // With no chips the ghost takes no space. Otherwise it takes the strip's height,
                // so the list sits below the strip once the strip's margin is back to 0.
                if (_SelectionContainer.ChildCount == 0) {
                    var ghostLp = _SelectionContainerGhost.LayoutParameters as RelativeLayout.LayoutParams;
                    ghostLp.Height = 0;
                    _SelectionContainerGhost.LayoutParameters = ghostLp;
                }
                else {
                    var ghostLp = _SelectionContainerGhost.LayoutParameters as RelativeLayout.LayoutParams;
                    ghostLp.Height = height;
                    _SelectionContainerGhost.LayoutParameters = ghostLp;
                }
                // The layout params are assigned again so the margin changes made above are
                // applied.
                _AddFeedMemberContainer.LayoutParameters = containerLp;
                _SelectionContainerScroller.LayoutParameters = selectionContainerLp;
            }

        }

        public void OnAnimationRepeat(Android.Views.Animations.Animation animation)
        {

        }

        public void OnAnimationStart(Android.Views.Animations.Animation animation)
        {
        }

        /// <summary>
        /// A chip in the selection strip: a FrameLayout that wraps the selectioncontainerview
        /// layout and holds the SelectedEntity it stands for.
        /// </summary>
        class SelectionChipView : FrameLayout
        {
            private AddFeedMembersViewModel.SelectedEntity _SelectedEntity;
            private TextView _Name;

            public SelectionChipView(Context context)
                : base(context)
            {
                Init();
            }

            public SelectionChipView(Context context, IAttributeSet attrs)
                : base(context, attrs)
            {
                Init();
            }

            public SelectionChipView(Context context, IAttributeSet attrs, int defStyle)
                : base(context, attrs, defStyle)
            {
                Init();
            }

            /// <summary>
            /// Every constructor calls this, so _Name exists before Selection can be set.
            /// </summary>
            private void Init()
            {
                var contents = View.Inflate(Context, Resource.Layout.selectioncontainerview, null);
                _Name = contents.FindViewById<TextView>(Resource.Id.selection_members_name);
                AddView(contents);
            }

            public AddFeedMembersViewModel.SelectedEntity Selection
            {
                get { return _SelectedEntity; }
                set
                {
                    _SelectedEntity = value;
                    // A free-text chip shows its text, and an identity chip shows the identity's
                    // name.
                    _Name.Text = _SelectedEntity.Text ?? _SelectedEntity.Identity.Name;
                }
            }
        }
    }
}
