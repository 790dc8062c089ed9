using System;
using System.Text;
using System.Threading;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Text;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;
using Core;
using Core.Model;
using Gartevia;

namespace App.Droid
{
    public class LookupFriendFragment : ViewModelFragment, TextView.IOnEditorActionListener, IAddressBookInviteViewContext
    {
        /// <summary>
        /// The view model is registered in OnCreate and performs the remote profile lookups.
        /// </summary>
        private AddFriendViewModel _ViewModel;
        private OmletBitmapTracker _Tracker;
        private string _OmletId;
        private TextView _MyIdView;
        private TextView _CreateMyIdView;
        private TextView _SearchHintView;
        private TextView _MyIDText;
        private EditText _SearchBar;
        private string _SearchText;
        private ViewGroup _MyIdContainer;
        private ViewGroup _NoProfileView;
        private ViewGroup _ProfileView;
        private RoundedImageView _ProfileImage;
        private TextView _ProfileName;
        private TextView _ProfileId;
        private Button _AddContactButton;
        private Button _InviteContactButton;
        /// <summary>
        /// The identity of the most recent lookup; OnAddContact adds it, and it is cleared at the
        /// start of every search.
        /// </summary>
        private RawIdentity _ProfileIdentity;
        private LDContactProfile _ProfileDetails;
        private RawIdentity _GivenIdentity;
        /// <summary>
        /// Set only by ShowIdentityWithAddress, so the invite button, which only that method shows,
        /// always has an identity to send.
        /// </summary>
        private RawIdentity _PendingIdentity;
        private string _GivenName;
        /// <summary>
        /// Request code passed with the intent that opens AddOmletIdActivity.
        /// </summary>
        private const int RequestCreateOmletId = 5;
        public const string ArgumentDoNotComposeInviteEmail = "do_not_compose_invitation_email";
        private bool _InviteContactToFeed = false;
        /// <summary>
        /// Replaced on every Show* call after the previous one is cancelled, so an image load from
        /// an earlier search can't overwrite the newer result.
        /// </summary>
        private CancellationTokenSource _ProfileCancellationSource = new CancellationTokenSource();
        /// <summary>
        /// Stays -1 when the arguments carry no target feed id.
        /// </summary>
        private long _TargetFeedId = -1;
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
            _ViewModel = new AddFriendViewModel();
            RegisterViewModel(_ViewModel);

            // Arguments may be absent, in which case inviting to a feed stays off and the feed id
            // stays -1.
            if(Arguments != null)
            {
                _InviteContactToFeed = Arguments.GetBoolean("invite_contact_to_feed", false);
                _TargetFeedId = Arguments.GetLong("target_feed_id", -1);
            }
        }

        public override void OnResume()
        {
            base.OnResume();

            // The user's own ID is re-read on every resume, so the ID row switches from the "tap
            // to set" prompt to the ID once one has been created.
            _OmletId = AppSupport.Shared.MyOmletId;
            _MyIdView.Text = _OmletId;
            if (String.IsNullOrEmpty(_OmletId))
            {
                _MyIdView.Visibility = ViewStates.Gone;
                _CreateMyIdView.Visibility = ViewStates.Visible;
            }
            else
            {
                _MyIdView.Visibility = ViewStates.Visible;
                _CreateMyIdView.Visibility = ViewStates.Gone;
            }

            // Re-runs a search for any text still in the bar, so the result card reflects current
            // data after the fragment returns to the foreground.
            if (!String.IsNullOrWhiteSpace(_SearchBar.Text))
            {
                SearchForFriend();
            }
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // The layout is inflated with no parent, and the returned group becomes the fragment's
            // view.
            ViewGroup view = (ViewGroup) inflater.Inflate(Resource.Layout.lookup_friends, null);

            _Tracker = new OmletBitmapTracker();

            _MyIdContainer = view.FindViewById<ViewGroup>(Resource.Id.my_id_container);
            _MyIdView = _MyIdContainer.FindViewById<TextView>(Resource.Id.my_id);
            _CreateMyIdView = view.FindViewById<TextView>(Resource.Id.create_my_id);
            _CreateMyIdView.Text = Vernacular.Catalog.GetString("Tap to set your Omlet ID");
            _CreateMyIdView.Click += CreateOmletId;
            _MyIDText = view.FindViewById<TextView>(Resource.Id.my_id_text);
            _MyIDText.Text = Vernacular.Catalog.GetString("My ID");
            _SearchBar = view.FindViewById<EditText>(Resource.Id.search_bar);
            _SearchBar.SetOnEditorActionListener(this);
            _SearchBar.FocusChange += OnSearchFocusChanged;
            _SearchBar.TextChanged += OnSearchTextChanged;
            _SearchHintView = view.FindViewById<TextView>(Resource.Id.search_hint);
            _SearchHintView.Text = Vernacular.Catalog.GetString("Enter an ID, email, or phone number");

            _ProfileView = view.FindViewById<ViewGroup>(Resource.Id.search_result);
            _NoProfileView = view.FindViewById<ViewGroup>(Resource.Id.no_user_found);

            _ProfileImage = _ProfileView.FindViewById<RoundedImageView>(Resource.Id.profile_image);
            _ProfileName = _ProfileView.FindViewById<TextView>(Resource.Id.profile_name);
            _ProfileId = _ProfileView.FindViewById<TextView>(Resource.Id.profile_id);
            _AddContactButton = _ProfileView.FindViewById<Button>(Resource.Id.add_contact_button);
            _InviteContactButton = _ProfileView.FindViewById<Button>(Resource.Id.invite_contact_button);
            _AddContactButton.Text = _ViewModel.LocalizedAddContact;
            _InviteContactButton.Text = _ViewModel.LocalizedInvite;
            _AddContactButton.Click += OnAddContact;
            _InviteContactButton.Click += OnInviteContact;

            _ProfileView.Visibility = ViewStates.Gone;
            _NoProfileView.Visibility = ViewStates.Gone;

            // Check to see if we've been sent an identity
            if (Arguments != null && Arguments.ContainsKey("zaldaria.intent.extra.IDENTITY"))
            {
                String ids = Arguments.GetString("zaldaria.intent.extra.IDENTITY");
                // An identity string in the arguments is parsed here, but a matching VIEW intent
                // checked below replaces it.
                _GivenIdentity = RawIdentity.Parse(ids);
            }

            // Check to see if this has been triggered onNewIntent
            Intent i = Activity.Intent;
            // The scheme is compared without regard to case, and the last path segment of the link
            // is taken as the ID.
            if (i != null && i.Data != null && i.Action == "android.intent.action.VIEW" &&
                i.Data.ToString().StartsWith("omlet://addAccount", StringComparison.OrdinalIgnoreCase))
            {
                // The user has scanned the QR code of another user's account. Pretend this was 
                // sent to the AddAccountActivity
                String omletId = i.Data.LastPathSegment;
                _GivenIdentity = RawIdentity.Create(omletId, RawIdentity.IdentityType.Gartevia);
            }

            // A given identity hides all search input and searches at once; SearchForFriend skips
            // its empty-text check because the identity is set.
            if (_GivenIdentity != null)
            {
                _GivenName = Arguments != null ? Arguments.GetString("zaldaria.intent.extra.NAME") : null;
                _SearchBar.Visibility = ViewStates.Gone;
                _MyIdContainer.Visibility = ViewStates.Gone;
                _SearchHintView.Visibility = ViewStates.Gone;
                SearchForFriend();
            }

            return view;
        }

        public override void OnDestroyView()
        {
            // Detaches exactly the handlers attached in OnCreateView, so a later view doesn't
            // leave these handlers on the old widgets.
            _CreateMyIdView.Click -= CreateOmletId;
            _SearchBar.FocusChange -= OnSearchFocusChanged;
            _SearchBar.TextChanged -= OnSearchTextChanged;
            _AddContactButton.Click -= OnAddContact;
            _InviteContactButton.Click -= OnInviteContact;
            base.OnDestroyView();
        }

        public override void OnStart()
        {
            base.OnStart();
            // The tracker is started after the base call and stopped before it, mirroring the
            // fragment's own start and stop.
            _Tracker.OnStart();
        }

        public override void OnStop()
        {
            _Tracker.OnStop();
            base.OnStop();
        }

        public bool OnEditorAction(TextView v, [GeneratedEnum] ImeAction actionId, KeyEvent e)
        {
            // Only the Done action is consumed; returning false for any other action leaves it to
            // the default handling.
            if(actionId == ImeAction.Done)
            {
                SearchForFriend();
                return true;
            }
            return false;
        }

        private async void OnAddContact(object sender, System.EventArgs e)
        {
            // The identity is null when no search has produced a result, and the activity is then
            // finished as cancelled.
            if (_ProfileIdentity != null)
            {
                String profileName = _ProfileIdentity.Value;
                if (_ProfileDetails != null)
                {
                    // The remote profile's name is used when one was found; otherwise the raw
                    // identity value, such as a typed email, becomes the contact's name.
                    profileName = _ProfileDetails.Name;
                }
                await ActionUtility.AddContactAsync(profileName, _ProfileIdentity);
                PlatformTasks.Toast(this, Vernacular.Catalog.GetString("Added contact."), false);

                Intent data = new Intent();
                data.PutExtra("zaldaria.intent.extra.IDENTITY", _ProfileIdentity.ToString());
                // The identity string goes back in the result so the caller can tell which contact
                // was added.
                Activity.SetResult(Result.Ok, data);
            }
            else
            {
                Activity.SetResult(Result.Canceled);
            }

            Activity.Finish();
        }

        public void AddIdentityIdToInvitedList(long id)
        {
        }

        private async void OnInviteContact(object sender, System.EventArgs e)
        {
            if (_PendingIdentity == null)
            {
                throw new System.InvalidProgramException("No identity selected");
            }

            // The invitation is sent only when arguments exist and don't carry the do-not-compose
            // flag; a failure is logged and the contact is still added.
            if (Arguments != null && !Arguments.GetBoolean(ArgumentDoNotComposeInviteEmail, false))
            {
                try
                {
                    AddressBookInviteViewModel.SendInviteToIdentity(this, _PendingIdentity, "FriendLookup", false, _InviteContactToFeed, _TargetFeedId);
                }
                catch (Exception ex)
                {
                    Logger.WriteLine("Failed to invite friend {0}", ex);
                }
            }

            // Inviting also adds the contact, which sets the result and finishes the activity.
            OnAddContact(sender, e);
        }

        private void OnSearchFocusChanged(object sender, View.FocusChangeEventArgs e)
        {
            // Leaving the search bar counts as submitting it, just like the Done key.
            if (!e.HasFocus)
            {
                SearchForFriend();
            }
        }

        private void OnSearchTextChanged(object sender, Android.Text.TextChangedEventArgs e)
        {
            // _SearchText is set only by SearchForFriend, so the result card is cleared on edits
            // made after a search has run, not while typing the first query.
            if(!string.IsNullOrEmpty(_SearchText))
            {
                SetProfileViewState(ProfileViewState.Empty);
            }
        }

        private async void SearchForFriend()
        {
            _ProfileDetails = null;
            _ProfileIdentity = null;
            // Both results are cleared before anything else, so a lookup that fails part way can't
            // leave the previous person's identity for the add button.
            PlatformTasks.HideKeyboard(this);

            _SearchText = _SearchBar.Text;
            if (_GivenIdentity == null && String.IsNullOrEmpty(_SearchText))
            {
                SetProfileViewState(ProfileViewState.Empty);
                return;
            }

            try
            {
                // A given identity takes precedence over whatever text is in the search bar.
                RawIdentity idApp = _GivenIdentity;
                if (idApp == null)
                {
                    idApp = RawIdentity.Create(_SearchText);
                    // A plain word typed is an ID, as the search bar's hint offers (no one types
                    // an account's key); a word no ID can be leaves the no-match view.
                    if (idApp.Type == RawIdentity.IdentityType.Gartevia)
                        idApp = RawIdentity.Create(RawIdentity.ValidateOmletIdFormat(_SearchText), RawIdentity.IdentityType.OmletId);
                }
                // The identity is saved before the lookups, so the add button works even when only
                // a stored or address-only result is shown.
                _ProfileIdentity = idApp;

                // check to see if it's an existing contact
                Identity existing = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(idApp.ToString()));
                // A stored identity short-circuits the remote lookup only when HasAppDate has a
                // value; otherwise it is kept as a fallback name and image source.
                if (existing != null)
                {
                    if (existing.HasAppDate.HasValue)
                    {
                        GA.TrackEvent(GA.Category.AddFriend, GA.Action.Search, "existing:" + idApp.Type);
                        ShowExistingIdentity(idApp, existing);
                        return;
                    }
                }

                try
                {
                    // lookup profile
                    LDContactProfile match = await _ViewModel.LookupProfile(this, idApp);
                    if (match != null)
                    {
                        _ProfileDetails = match;
                        GA.TrackEvent(GA.Category.AddFriend, GA.Action.Search, "match:" + idApp.Type);
                        ShowRemoteIdentity(idApp, match);
                    }
                    else if (idApp != null && idApp.Type != RawIdentity.IdentityType.OmletId)
                    {
                        GA.TrackEvent(GA.Category.AddFriend, GA.Action.Search, "miss:" + idApp.Type);
                        String name = (existing == null) ? String.Empty : existing.Name;
                        ShowIdentityWithAddress(idApp, name);
                    }
                    else
                    {
                        GA.TrackEvent(GA.Category.AddFriend, GA.Action.Search, "nomatch");
                        SetProfileViewState(ProfileViewState.NoMatch);
                    }
                }
                catch
                {
                    // When the remote lookup throws, the fallbacks are the stored identity first,
                    // then the given identity with its given name, and otherwise the empty state.
                    if (existing != null)
                    {
                        GA.TrackEvent(GA.Category.AddFriend, GA.Action.Search, "exception-match:" + idApp.Type);
                        ShowExistingIdentity(idApp, existing);
                    }
                    else if (_GivenIdentity != null)
                    {
                        GA.TrackEvent(GA.Category.AddFriend, GA.Action.Search, "exception-addr:" + idApp.Type);
                        ShowIdentityWithAddress(_GivenIdentity, _GivenName);
                    }
                    else
                    {
                        GA.TrackEvent(GA.Category.AddFriend, GA.Action.Search, "exception-nomatch");
                        SetProfileViewState(ProfileViewState.Empty);
                    }
                }

                // show add as friend button
                if (existing != null && existing.Owned)
                {
                    _AddContactButton.Visibility = ViewStates.Gone;
                }
            }
            catch (Exception e)
            {
                Logger.WriteLine("Error logging {0}", e);
                // Reached when building the identity or reading storage throws, and shown as no
                // match.
                SetProfileViewState(ProfileViewState.NoMatch);
            }
        }

        private async void ShowExistingIdentity(RawIdentity idApp, Identity identity)
        {
            SetProfileViewState(ProfileViewState.Match);

            // A stored identity gets the add button only, not the invite button.
            _InviteContactButton.Visibility = ViewStates.Gone;
            _AddContactButton.Visibility = ViewStates.Visible;

            _ProfileName.Text = identity.Name;
            _ProfileId.Text = StringForIdentity(idApp);

            // set image
            _ProfileCancellationSource.Cancel();
            _ProfileCancellationSource = new CancellationTokenSource();
            try
            {
                // The image is requested by the stored thumbnail hash; any exception, including
                // cancellation by a newer search, is swallowed and leaves the current image in
                // place.
                var cb = await OmletBitmapLoader.GetProfileBitmapAsync(Activity, identity.ThumbnailHash, 0, _ProfileCancellationSource.Token);
                _ProfileImage.ImageBitmap = cb.Bitmap;
            }
            catch { }
        }

        private async void ShowIdentityWithAddress(RawIdentity idApp, string name = null)
        {
            SetProfileViewState(ProfileViewState.Match);

            // The address-only result is the one case that offers an invite, and it records the
            // identity that OnInviteContact sends.
            _InviteContactButton.Visibility = ViewStates.Visible;
            _AddContactButton.Visibility = ViewStates.Gone;

            _ProfileName.Text = name ?? String.Empty;
            _ProfileId.Text = StringForIdentity(idApp);
            _PendingIdentity = idApp;

            // set image
            _ProfileCancellationSource.Cancel();
            _ProfileCancellationSource = new CancellationTokenSource();
            try
            {
                // No hash is passed here, since there is no profile picture to look up for a bare
                // address.
                var cb = await OmletBitmapLoader.GetProfileBitmapAsync(Activity, null, 0, _ProfileCancellationSource.Token);
                _ProfileImage.ImageBitmap = cb.Bitmap;
            }
            catch { }
        }

        private async void ShowRemoteIdentity(RawIdentity idApp, LDContactProfile profile)
        {
            SetProfileViewState(ProfileViewState.Match);

            _InviteContactButton.Visibility = ViewStates.Gone;
            _AddContactButton.Visibility = ViewStates.Visible;

            _ProfileName.Text = profile.Name;
            _ProfileId.Text = StringForIdentity(idApp);

            // set image
            _ProfileCancellationSource.Cancel();
            _ProfileCancellationSource = new CancellationTokenSource();
            try
            {
                var tempProfile = profile;
                // The decrypted hash is preferred, and a hash derived from the picture link is
                // used when the profile has none.
                byte[] hash = tempProfile.ProfileDecryptedHash ?? GarteviaBlobProcessor.HashForGarteviaUrl(tempProfile.ProfilePictureLink);
                if (tempProfile.ProfilePictureLink != null)
                {
                    // The picture link is registered as a blob source only when present, so the
                    // tracker can fetch the image by the hash computed above.
                    Core.App.Shared.Storage.Locked(sc => sc.Blob.EnsurePermanentBlobSource(tempProfile.ProfilePictureLink,
                        tempProfile.ProfileDecryptedHash, "image/jpeg"));
                }

                int width = _ProfileImage.LayoutParameters.Width;

                // A layout width below 1, such as the negative match-parent or wrap-content
                // constants, falls back to 50 dip converted to pixels.
                if(width < 1)
                {
                    width = PlatformUtils.ConvertDipToPix(50);
                }

                // The success callback sets each delivered bitmap on the image view, and the
                // failure callback clears the image.
                _Tracker.GetProfileBitmapFromHash(hash, width, BlobFilter.Circle, _ProfileCancellationSource.Token,
                    (b, initial) =>
                    {
                        _ProfileImage.ImageBitmap = b;
                        return true;
                    }, () => { _ProfileImage.ImageBitmap = null; });
            }
            catch { }
        }

        private string StringForIdentity(RawIdentity id)
        {
            // An ID shows as the localized "Omlet ID: {0}", so "alice" becomes "Omlet ID: alice";
            // the Gartevia type shows nothing, and any other type shows its raw value.
            if (id.Type == RawIdentity.IdentityType.OmletId)
            {
                return Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Omlet ID: {0}"), id.Value);
            }
            else if (id.Type == RawIdentity.IdentityType.Gartevia)
            {
                return string.Empty;
            }
            return id.Value;
        }

        private void SetProfileViewState(ProfileViewState state)
        {
            // Empty hides both result views; NoMatch and Match each show exactly one of them.
            // Buttons are left for the callers to set.
            _NoProfileView.Visibility = state == ProfileViewState.NoMatch ? ViewStates.Visible : ViewStates.Gone;
            _ProfileView.Visibility = state == ProfileViewState.Match ? ViewStates.Visible : ViewStates.Gone;
            if (state == ProfileViewState.Match)
            {
                _ProfileImage.Visibility = ViewStates.Visible;
                _ProfileName.Visibility = ViewStates.Visible;
                _ProfileId.Visibility = ViewStates.Visible;
            }
        }

        private void CreateOmletId(object sender, EventArgs e)
        {
            Intent i = new Intent(Activity, typeof(AddOmletIdActivity));

            GA.TrackEvent(GA.Category.Walkthrough, GA.Action.ClaimIdFromAddFriend);
            // The request code lets a result from the ID-creation screen be told apart; OnResume
            // shows the new ID either way.
            this.StartActivityForResult(i, RequestCreateOmletId);
        }

        /// <summary>
        /// The three display states applied by SetProfileViewState.
        /// </summary>
        private enum ProfileViewState
        {
            Empty,
            NoMatch,
            Match
        }
    }
}
