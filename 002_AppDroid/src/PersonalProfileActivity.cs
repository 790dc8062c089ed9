/*
 * Shows the user's profile screen: an activity hosts one fragment that displays the profile photo,
 * name and id, with rows that open the QR code, accounts, game profile and logout flows. The
 * activity copies its intent extras into the fragment's arguments. When a boolean extra asks for
 * it, the activity opens the id-creation screen once and finishes when that screen returns. The
 * fragment refreshes its views from the view model on resume and on each identity update event,
 * and it listens only while resumed. Photo upload state is kept in static fields, so a pending
 * upload is still shown after the fragment is recreated.
 */
using System;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.OS;
using Android.Runtime;
using Android.Views;
using App.Droid;
using Core;
using Xamarin.Media;
using System.Threading;
using Android.Graphics;
using Android.Widget;
using Android.Text;

namespace App.Droid
{
    /// <summary>
    /// Hosts the "My Profile" fragment that shows the profile image, the user's name, and a list of additional options.
    /// </summary>
    [Activity(Label = "@string/Profile")]
    public class PersonalProfileActivity : BaseSherlockActivity
    {
        /// <summary>
        /// A fragment restored after a configuration change is found under this tag, so a second
        /// copy is not added.
        /// </summary>
        const string TagProfile = "profile";
        const int RequestCreateOmletId = 24;


        /// <summary>
        /// Boolean extra. When true, OnPostResume launches the id-creation screen and then clears
        /// the flag.
        /// </summary>
        public const string ExtraCreateOmletID = "account.management.create.omletid";
        /// <summary>
        /// Boolean extra passed on to the fragment. When true, tapping the game profile row goes
        /// back instead of opening a new screen.
        /// </summary>
        public const string ParameterFromGameProfile = "From.GameProfile";

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            CheckUserSignupRequired();
            Title = Vernacular.Catalog.GetString("My profile");
            SetContentView(Resource.Layout.PersonalProfileActivity);

            // The fragment manager restores the fragment after recreation, so a new one is created
            // only when none is found.
            var fragment = FragmentManager.FindFragmentByTag(TagProfile);
            if (fragment == null)
            {
                // Copying the extras, or using an empty bundle, means the fragment's Arguments is
                // never null, and its OnCreate reads from it without a check.
                var args = Intent.Extras != null ? new Bundle(Intent.Extras) : new Bundle();
                fragment = new PersonalProfileFragment();
                fragment.Arguments = args;
                FragmentManager.BeginTransaction().Add(Resource.Id.PersonalProfile_Fragment, fragment, TagProfile).Commit();
            }
        }

        protected override void OnResume()
        {
            base.OnResume();

            CheckUserSignupCancelled();
        }

        protected override void OnPostResume()
        {
            base.OnPostResume();

            // Writing false back into the activity's intent stops a later resume from launching
            // the id-creation screen again.
            if (Intent.GetBooleanExtra(ExtraCreateOmletID, false))
            {
                StartActivityForResult(typeof(AddOmletIdActivity), RequestCreateOmletId);
                Intent.PutExtra(ExtraCreateOmletID, false);
            }
        }

        /// <summary>
        /// Up navigation takes the same path as back: it finishes with the slide-out animation and
        /// returns true so no parent activity is started.
        /// </summary>
        public override bool NavigateUpTo(Intent upIntent)
        {
            OnBackPressed();
            return true;
        }

        public override void OnBackPressed()
        {
            // The transition override comes after Finish so that it applies to the exit this call
            // starts.
            Finish();
            // Override the transitions.
            OverridePendingTransition(Resource.Animation.slide_from_right, Resource.Animation.slide_to_right);
        }

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            // Any result from the id-creation screen closes this activity, including a cancel.
            // Other request codes go to the base implementation.
            if (requestCode == RequestCreateOmletId)
            {
                Finish();
                return;
            }

            base.OnActivityResult(requestCode, resultCode, data);
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The action bar home button acts like back.
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }

    public class PersonalProfileFragment : ViewModelFragment
    {
        /// <summary>
        /// True when this screen was opened from the game profile. In that case the game profile
        /// row returns there instead of opening another copy.
        /// </summary>
        bool _GameProfile;

        /// <summary>
        /// Created in each OnCreateView and cancelled in OnDestroyView, which stops thumbnail loads
        /// started for a view that no longer exists.
        /// </summary>
        CancellationTokenSource _CancellationSource;
        PersonalProfileViewModel _ViewModel;

        /// <summary>
        /// Request codes for results handled by this fragment.
        /// </summary>
        const int RequestSetProfilePhoto = 19;
        const int RequestCreateOmletId = 20;


        ViewGroup _Screen;
        TextView _NameLabelView, _NameValueView;
        TextView _OmletIdLabelView, _OmletIdValueView;
        TextView _QRCodeLabelView;
        TextView _AccountsLabelView;
        TextView _GameProfileLabelView, _NewLabelView;
        TextView _LogoutLabelView;
        TextView _OmletIdFlavorText;
        TextView _AccountsFlavorText;
        View _NameSection;
        View _OmletIdSection;
        View _AccountsSection;
        View _GameProfileSection;
        View _QRCodeSection;
        View _LogoutSection;


        /// <summary>
        /// Keeps the displayed bitmap's reference until a newer bitmap replaces it.
        /// </summary>
        OmletBitmapLoader.CachedBitmap _ThumbnailImage;
        RoundedImageView _ThumbnailView;
        RoundedImageView _ThumbnailOverlayView;
        View _ThumbnailContainerView;

        RelativeLayout _IconOverlayLayout;

        Typeface _TypeFace;

        /// <summary>
        /// Static, so a pending upload outlives this fragment instance. OnCreateView shows the
        /// overlay while it is set, and LoadThumbnail keeps the picture on screen instead of
        /// reloading.
        /// </summary>
        static bool _IsUpdatingThumbnail;

        /// <summary>
        /// a thumbnail hash for us to lookfor
        /// when we see this after we have sent the updated profile to the server then we know that the download is complete
        /// </summary>
        static byte[] _ToUpdateThumbnailHash = null;
        /// <summary>
        /// the current tumb needs to be diferent from this then we should cancel the load
        /// this is for when the user has changed there minf before the download finisehd
        /// </summary>
        static byte[] _PreviousThumbnailHash = null;

        /// <summary>
        /// dialog to cancel the upload
        /// need to be a fild so we can kill its tcs when the request completes
        /// </summary>
        TaskCompletionSource<bool> _UpdatingThumbnailDialogTcs = null;


        public PersonalProfileFragment()
        {
        }

        public override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            // Arguments come from the hosting activity. A missing key yields false.
            _GameProfile = Arguments.GetBoolean(PersonalProfileActivity.ParameterFromGameProfile);
            _ViewModel = new PersonalProfileViewModel();
            RegisterViewModel(_ViewModel);


            // Font used only for the New label.
            _TypeFace = Typeface.CreateFromAsset(Activity.Assets, "Shared/Fonts/PoetsenOne.ttf");
        }

        public override void OnResume()
        {
            base.OnResume();
            // The handler is attached only while resumed, and ReloadIdentity runs right away, so
            // changes made while paused appear on return.
            _ViewModel.Update += OnUpdate;
            ReloadIdentity();
        }

        public override void OnPause()
        {
            base.OnPause();
            _ViewModel.Update -= OnUpdate;
        }

        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {
            // A fresh source per view, because the previous view's source was cancelled when that
            // view was destroyed.
            _CancellationSource = new CancellationTokenSource();
            _Screen = (ViewGroup)inflater.Inflate(Resource.Layout.PersonalProfileFragment, null);

            _ThumbnailView = _Screen.FindViewById<RoundedImageView>(Resource.Id.PersonalProfile_Thumbnail);


            _ThumbnailOverlayView = _Screen.FindViewById<RoundedImageView>(Resource.Id.ThumbnailOverlay);

            // A 60x60 bitmap filled with black at alpha 96 of 255 (about 38% opacity) darkens the
            // thumbnail beneath it.
            var overlayBitmap = Bitmap.CreateBitmap(60,60,Bitmap.Config.Argb8888);
            overlayBitmap.EraseColor(Color.Argb(96, 0,0,0));
            _ThumbnailOverlayView.ImageBitmap = overlayBitmap;

            _IconOverlayLayout = _Screen.FindViewById<RelativeLayout>(Resource.Id.iconOverlayLayout);
            // Restores the uploading overlay when an upload started by an earlier instance is
            // still pending.
            if (_IsUpdatingThumbnail)
            {
                _IconOverlayLayout.Visibility = ViewStates.Visible;
            }
            _ThumbnailContainerView = _Screen.FindViewById(Resource.Id.PersonalProfile_Thumbnail_Container);

            _NameLabelView = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_Name_Label);
            _NameLabelView.Text = _ViewModel.LocalizedName;
            _NameValueView = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_Name_Value);
            _OmletIdLabelView = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_OmletId_Label);
            _OmletIdValueView = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_OmletId_Value);
            _OmletIdLabelView.Text = _ViewModel.LocalizedOmletId;
            _OmletIdFlavorText = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_OmletIdFlavorText);
            _OmletIdFlavorText.Text = _ViewModel.LocalizedOmletIdFlavorText;

            _QRCodeLabelView = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_QRCodeReader_Label);
            _QRCodeLabelView.Text = _ViewModel.LocalizedQRCode;

            _AccountsLabelView = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_Accounts_Label);
            _AccountsLabelView.Text = _ViewModel.LocalizedAccounts;
            _AccountsSection = _Screen.FindViewById(Resource.Id.PersonalProfile_AccountsSection);

            _GameProfileLabelView = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_GameProfile_Label);
            _GameProfileLabelView.Text = _ViewModel.LocalizedGameProfile;
            _NewLabelView = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_GameProfileNew_Label);
            _NewLabelView.Text = _ViewModel.LocalizedNew;
            _NewLabelView.Typeface = _TypeFace;
            _GameProfileSection = _Screen.FindViewById(Resource.Id.PersonalProfile_GameProfileSection);

            _AccountsFlavorText = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_AccountsFlavorText);
            _AccountsFlavorText.Text = _ViewModel.LocalizedAccountsFlavorText;

            // Without game support, the accounts flavor text and the game profile row are removed
            // from the layout.
            if (!OmletApp.SupportsGames)
            {
                _AccountsFlavorText.Visibility = ViewStates.Gone;
                _GameProfileSection.Visibility = ViewStates.Gone;
            }

            // The name value text view is the click target for the name row.
            _NameSection = _NameValueView;
            _OmletIdSection = _Screen.FindViewById(Resource.Id.PersonalProfile_OmletId_Section);
            _QRCodeSection = _Screen.FindViewById(Resource.Id.PersonalProfile_QRCodeReaderSection);

            _LogoutLabelView = _Screen.FindViewById<TextView>(Resource.Id.PersonalProfile_Logout_Label);
            _LogoutLabelView.Text = _ViewModel.LocalizedLogout;
            _LogoutSection = _Screen.FindViewById(Resource.Id.PersonalProfile_LogoutSection);


            return _Screen;
        }

        public override void OnViewCreated(View view, Bundle savedInstanceState)
        {
            base.OnViewCreated(view, savedInstanceState);

            // Each handler attached here is detached in OnDestroyView, so a destroyed view holds
            // no references to this fragment.
            _ThumbnailContainerView.Click += OnClickPhoto;
            _AccountsSection.Click += OnClickAccounts;
            _GameProfileSection.Click += OnClickGameProfile;
            _NameSection.Click += OnClickName;
            _OmletIdSection.Click += OnClickOmletId;
            _QRCodeSection.Click += OnClickQRCode;
            _LogoutSection.Click += OnClickLogout;
        }

        public override void OnDestroyView()
        {
            base.OnDestroyView();

            // Cancels any thumbnail load still awaiting for this view.
            _CancellationSource.Cancel();
            _ThumbnailContainerView.Click -= OnClickPhoto;
            _AccountsSection.Click -= OnClickAccounts;
            _GameProfileSection.Click -= OnClickGameProfile;
            _NameSection.Click -= OnClickName;
            _OmletIdSection.Click -= OnClickOmletId;
            _QRCodeSection.Click -= OnClickQRCode;
            _LogoutSection.Click -= OnClickLogout;
        }

        /// <summary>
        /// If picking or processing fails, the empty catch swallows the exception before any
        /// pending state or dialog is set, and the screen stays as it was.
        /// </summary>
        public override async void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestSetProfilePhoto)
            {
                if (resultCode != Result.Ok)
                    return;
                try
                {
                    MediaFile mediaFile = await data.GetMediaFileExtraAsync(Activity);
                    // These processed bytes are uploaded and also stored as the value that later
                    // identity updates are compared against.
                    byte[] rawData = await PhotoSelectionUtil.ProcessMediaFile(mediaFile, 640, true);

                    string userName;
                    lock (Core.App.Shared.Storage)
                    {
                        // The current name goes to ChangeProfile together with the new picture.
                        userName = Core.App.Shared.Storage.App.DefaultIdentity.Name;
                    }
                    // The pending state and overlay are set before ChangeProfile, so identity
                    // updates triggered by the upload already see them.
                    _UpdatingThumbnailDialogTcs = PlatformTasks.ProgressDialog(this, string.Empty, Vernacular.Catalog.GetString("Uploading profile picture..."), true);
                    _IsUpdatingThumbnail = true;
                    _ToUpdateThumbnailHash = rawData;
                    _IconOverlayLayout.Visibility = ViewStates.Visible;
                    ActionUtility.ChangeProfile(userName, rawData);
                }
                catch
                {
                }
            }
        }

        /// <summary>
        /// Fills the name and id from the view model, then reloads the thumbnail. An empty or null
        /// id shows a dark red tap-to-set prompt in place of the value.
        /// </summary>
        void ReloadIdentity()
        {
            _NameValueView.Text = _ViewModel.Identity.Name;

            string omletId = _ViewModel.OmletId;
            if (string.IsNullOrEmpty(omletId))
            {
                _OmletIdValueView.Text = _ViewModel.LocalizedTapToSetOmletId;
                _OmletIdValueView.SetTextColor(Resources.GetColor(Resource.Color.dark_red_text));
            }
            else
            {
                _OmletIdValueView.Text = omletId;
                _OmletIdValueView.SetTextColor(Color.Black);
            }

            LoadThumbnail();
        }

        async void LoadThumbnail()
        {
            var newImage = default(OmletBitmapLoader.CachedBitmap);
            try
            {
                // While an upload is pending and a picture is already shown, the shown picture
                // stays rather than being replaced by the older image.
                if (_IsUpdatingThumbnail && _ThumbnailView.ImageBitmap != null)
                {
                    return;
                }

                if (_IsUpdatingThumbnail)
                {
                    // The pending upload ends when the identity's hash equals the stored upload
                    // bytes, or when it differs from the hash recorded on the previous load.
                    // Example: A was recorded last time and the identity now reports B, so the
                    // state clears even though B was never compared with the upload.
                    if (CommonUtils.ByteArraysEqual(_ViewModel.Identity.ThumbnailHash, _ToUpdateThumbnailHash) ||
                        !CommonUtils.ByteArraysEqual(_ViewModel.Identity.ThumbnailHash, _PreviousThumbnailHash))
                    {
                        _IsUpdatingThumbnail = false;
                        _ToUpdateThumbnailHash = null;
                        _IconOverlayLayout.Visibility = ViewStates.Gone;
                        // The dialog source is an instance field, so it is null after the fragment
                        // is recreated even while the static pending flag is still set.
                        if (_UpdatingThumbnailDialogTcs != null)
                        {
                            _UpdatingThumbnailDialogTcs.TrySetCanceled();
                        }
                    }
                }

                if (_ViewModel.Identity.ThumbnailHash != null)
                {
                    // The clone is a snapshot, so the next comparison uses the hash as it was at
                    // this load rather than a shared array.
                    _PreviousThumbnailHash = (byte[])_ViewModel.Identity.ThumbnailHash.Clone();
                }

                // Cancelling the view's token, or any load failure, ends up in the empty catch and
                // leaves the current picture in place.
                newImage = await OmletBitmapLoader.GetProfileBitmapAsync(Activity, _ViewModel.Identity.ThumbnailHash, 0, _CancellationSource.Token);

                // The old bitmap is released only after the new one has loaded, so a failed load
                // keeps the current image valid.
                if (_ThumbnailImage != null)
                    _ThumbnailImage.ReleaseReference();

                _ThumbnailImage = newImage;
                _ThumbnailView.ImageBitmap = _ThumbnailImage.Bitmap;
            }
            catch (Exception)
            {
            }
        }

        /// <summary>
        /// Only the first identity in the event is checked against the pending upload.
        /// ReloadIdentity runs for every event, including those with no identities.
        /// </summary>
        void OnUpdate(object sender, Core.App.EventCoordinator.IdentityChangedEventArgs e)
        {
            if (e.Identities != null && e.Identities.Count > 0)
            {
                if (e.Identities[0].ThumbnailHash != null && CommonUtils.ByteArraysEqual(_ToUpdateThumbnailHash, e.Identities[0].ThumbnailHash))
                {
                    _ToUpdateThumbnailHash = null;
                    _IsUpdatingThumbnail = false;
                    _IconOverlayLayout.Visibility = ViewStates.Gone;
                    if (_UpdatingThumbnailDialogTcs != null)
                    {
                        _UpdatingThumbnailDialogTcs.TrySetCanceled();
                    }
                }
            }
            ReloadIdentity();
        }

        /// <summary>
        /// The row acts only while no id is set. Once an id exists, tapping does nothing.
        /// </summary>
        void OnClickOmletId(object sender, EventArgs e)
        {
            string omletId = _ViewModel.OmletId;
            if (string.IsNullOrEmpty(omletId))
            {
                var intent = new Intent(Activity, typeof(AddOmletIdActivity));
                StartActivityForResult(intent, RequestCreateOmletId);
            }
        }

        void OnClickQRCode(object sender, EventArgs e)
        {
            var intent = new Intent(Activity, typeof(MyQRCodeActivity));
            StartActivity(intent);
        }

        async void OnClickLogout(object sender, EventArgs e)
        {
            var activity = Activity;
            // Pins the screen to its current orientation for the duration of the logout.
            activity.RequestedOrientation = PlatformUtils.GetScreenOrientation(Activity);
            // The cleanup runs as the callback given to LogOut. It uses the activity captured
            // above, so it still has the activity if this fragment is detached by then.
            await _ViewModel.LogOut(this, delegate {
                FacebookUtil.NukeFacebookToken(activity);
                PushUtils.TryUnregisterForPush();


                // logout galvorio account
                ContactSyncAdapter.AuthenticatorActivity.LogoutGalvorioAccount(activity);


                ContactSyncAdapter.AuthenticatorActivity.DeletaAllContacts();
                ContactSyncAdapter.AuthenticatorActivity.DeleteAccount();
            });
        }

        void OnClickName(object sender, EventArgs e)
        {
            _ViewModel.ChooseProfileName(this);
        }

        /// <summary>
        /// The chosen picture comes back through OnActivityResult under RequestSetProfilePhoto.
        /// </summary>
        void OnClickPhoto(object sender, EventArgs e)
        {
            PhotoSelectionUtil.GetPicture(this, RequestSetProfilePhoto, false, Vernacular.Catalog.GetString("Set profile picture"), true);
        }

        void OnClickAccounts(object sender, EventArgs e)
        {
            Intent intent = new Intent(Activity, typeof(AccountManagementActivity));
            StartActivity(intent);
            Activity.OverridePendingTransition(Resource.Animation.slide_from_left, Resource.Animation.slide_to_left);
        }

        void OnClickGameProfile(object sender, EventArgs e)
        {
            // When opened from the game profile, back returns there instead of stacking a new
            // profile screen.
            if(_GameProfile)
            {
                Activity.OnBackPressed();
            }
            else
            {
                // Users who have not opted into the games beta are asked to join instead of being
                // sent to the profile.
                if (GamesUtil.IsGameBetaOptedIn)
                {
                    var intent = new Intent(Activity, typeof(MyGamerProfileActivity));
                    intent.PutExtra("From.PersonalProfile", true);
                    Activity.StartActivity(intent);
                    Activity.OverridePendingTransition(Resource.Animation.slide_from_left, Resource.Animation.slide_to_left);
                }
                else
                {
                    DroidGamesUtil.AskUserJoinArcade(this);
                }
            }
        }
    }
}
