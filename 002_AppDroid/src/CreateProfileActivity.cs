/*
 * Runs first-run profile setup: the user enters a name and may pick a photo, then the view model
 * saves the profile and the activity records the first identity run and opens home. The name,
 * thumbnail hash and picture flag survive recreation through saved instance state. Click and text
 * handlers are attached in OnResume and detached in OnPause, so only the foreground instance
 * reacts. _FinishingCreate makes a submit that was interrupted by a pause run again on the next
 * resume.
 */
using System;
using Android.App;
using Android.Content.PM;
using Android.Widget;
using Android.OS;
using Android.Views;
using Core;
using Core.Html;
using Android.Views.InputMethods;
using Android.Graphics;
using Android.Text;
using Android.Text.Method;
using App.Droid.ContactSyncAdapter;
using App.Droid;
using Vernacular;

namespace App.Droid
{
    [Activity (
        Label = "@string/Letsgetyoustarted",
        WindowSoftInputMode = SoftInput.StateHidden,
        ConfigurationChanges = ConfigChanges.ScreenSize | ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]   
    public class CreateProfileActivity : BaseSherlockActivity
    {
        /// <summary>
        /// OnActivityResult matches this code to recognise the result from the photo picker started
        /// in OnClickProfilePhoto.
        /// </summary>
        private const int RequestSetProfilePhoto = 11;
        private RoundedImageView _ImageView;
        private EditText _NameView;
        private TextView _WelcomeView;
        private TextView _SetProfileView;
        private Button _SubmitButton;
        private TextView _EulaText;

        private const string StateSetProfilePicture = "setPic";
        /// <summary>
        /// Holds the last thumbnail given to SetProfilePicture. These bytes are sent with
        /// SetProfile and kept in saved state.
        /// </summary>
        private byte[] _ProfileHash;
        /// <summary>
        /// Becomes true once a bitmap has been shown, and from then on a default (isDefault) load
        /// no longer replaces it.
        /// </summary>
        private bool _SetProfilePicture;
        private const string StateName = "name";
        private const string StateThumbnailHash = "thumb";

        /// <summary>
        /// Set when a submit starts. While it stays true, every OnResume calls OnCompleteProfile
        /// again.
        /// </summary>
        private bool _FinishingCreate = false;


        private CreateProfileViewModel _ViewModel;

        protected override void OnCreate (Bundle bundle)
        {
            base.OnCreate (bundle);
            Title = Catalog.GetString ("Let's get you started");
            ActionBar.Hide ();
            UpdateReceiverUtils.EnableReceivers ();
            AuthenticationService.EnableAccountSync (this);
            _ViewModel = new CreateProfileViewModel ();
            // The QuickSignup extra switches contact import to searching all names.
            if (Intent.GetBooleanExtra ("QuickSignup", false)) {
				_ViewModel.ContactImportMode = ContactManager.ContactUploadMode.SearchAllNames;
            }
            RegisterViewModel (_ViewModel);
            SetContentView (CreateView (bundle));

            // When the view model already supplies a name, every one-time tutorial dialog is
            // marked as shown.
            if (!String.IsNullOrEmpty (_ViewModel.InitialName)) {
                TutorialDialog.SetAllOneTimeDialogShowedPreferences (true);
            }

        }

        private View CreateView (Bundle savedInstanceState)
        {
            var view = (ViewGroup)LayoutInflater.Inflate (Resource.Layout.create_profile, null);
            _ImageView = view.FindViewById<RoundedImageView> (Resource.Id.setProfileImageView);            
            _NameView = view.FindViewById<EditText> (Resource.Id.setNameEditText);
            _NameView.Text = Catalog.GetString ("Sign up with your Email");
            _WelcomeView = view.FindViewById<TextView> (Resource.Id.createProfileWelcome);
            _WelcomeView.Text = _ViewModel.LocalizedWelcomeToOmlet;
            _SetProfileView = view.FindViewById<TextView> (Resource.Id.createProfileTakePhoto);
            _SetProfileView.Text = _ViewModel.LocalizedSetYourStuff;
            _SubmitButton = view.FindViewById<Button> (Resource.Id.SubmitButton);
            _SubmitButton.Text = _ViewModel.LocalizedNext;
            _EulaText = view.FindViewById<TextView> (Resource.Id.eulaText);
            // Placeholders {0}..{3} become bold anchor tags around the two phrases, and
            // Html.FromHtml turns them into spans. The LinkMovementMethod below is what makes
            // those spans clickable.
            _EulaText.TextFormatted = Html.FromHtml (Catalog.Format (Catalog.GetString ("By pressing 'Next' I agree to Elvora's {0}Privacy Policy{1} and {2}EULA{3}.", "Message displayed on the signup screen to confirm user accepts Elvora legal agreements. {0} and {1} are tags that mark the beginning and end of the phrase 'privacy policy', {2} and {3} are tags that mark the beginning and end of the abbreviation 'EULA' which means end user license agreement.  These tags need to be include to turn the words into a hyper link"),
                "<b><a href=\"" + Catalog.GetString ("http://legal.example/privacy-android.html") + "\">", "</a></b>",
                "<b><a href=\"" + Catalog.GetString ("http://legal.example/eula-android.html") + "\">", "</a></b>"));
            _EulaText.MovementMethod = LinkMovementMethod.Instance;

            string name;
            byte[] thumbnail;
            // A fresh start takes the view model's initial values. A restore takes the saved
            // values, and a missing name falls back to an empty string.
            if (savedInstanceState == null) {
                name = _ViewModel.InitialName;
                thumbnail = _ViewModel.InitialProfileHash;
            } 
            else {
                _SetProfilePicture = savedInstanceState.GetBoolean (StateSetProfilePicture, false);
                name = savedInstanceState.GetString (StateName) ?? string.Empty;
                thumbnail = savedInstanceState.GetByteArray (StateThumbnailHash);
            }

            _NameView.Hint = _ViewModel.LocalizedSetYourName;
            _NameView.Text = name;

            // The button style is set by hand here because the TextChanged handler is attached
            // only in OnResume, after the text has been assigned. A blank or whitespace name gets
            // the dim style.
            if (string.IsNullOrWhiteSpace (_NameView.Text)) {
                _SubmitButton.SetBackgroundResource (Resource.Drawable.ProgressButton);
                _SubmitButton.SetTextColor (new Color (145, 210, 228));
            } else {
                _SubmitButton.SetBackgroundResource (Resource.Drawable.GreenButton);
                _SubmitButton.SetTextColor (Color.White);
            }
            // A default load shows its bitmap only while no picture has been set yet.
            SetProfilePicture (thumbnail, isDefault:true);

            return view;
        }

        protected override void OnSaveInstanceState (Bundle outState)
        {
            base.OnSaveInstanceState (outState);
            outState.PutString (StateName, _NameView.Text);
            outState.PutByteArray (StateThumbnailHash, _ProfileHash);
            outState.PutBoolean (StateSetProfilePicture, _SetProfilePicture);
        }

        async void SetProfilePicture (byte[] thumbnail, bool isDefault = false)
        {
            try {
                // The hash is stored before the await, so submit uses these bytes even if loading
                // the bitmap fails.
                _ProfileHash = thumbnail;
                var bitmap = await OmletBitmapLoader.GetProfileBitmapAsync (this, thumbnail);
                // A picked photo (isDefault false) is always shown. A default load is shown only
                // while _SetProfilePicture is still false; for example, a restore with the flag
                // true keeps the hash but leaves the bitmap unset.
                if (!isDefault || !_SetProfilePicture) {
                    _ImageView.ImageBitmap = bitmap.Bitmap;
                    _SetProfilePicture = true;
                }
            } catch {
            }
        }

        protected override void OnResume ()
        {
            base.OnResume ();
            // Each event subscription here is matched by an unsubscription in OnPause, so a pause
            // and resume cycle never doubles the handlers.
            _ViewModel.Attach ();
            _ImageView.Click += OnClickProfilePhoto;
            _SubmitButton.Click += OnCompleteProfile;
            _NameView.TextChanged += NameTextChanged;
            if (_FinishingCreate) {
                OnCompleteProfile (null, null);
            }
        }

        protected override void OnPause ()
        {
            base.OnPause ();
            _ViewModel.Detach ();
            _ImageView.Click -= OnClickProfilePhoto;
            _SubmitButton.Click -= OnCompleteProfile;
            _NameView.TextChanged -= NameTextChanged;
        }

        protected override void OnPostResume ()
        {
            base.OnPostResume ();
            // Once a submit has set FirstIdentityRun, every later resume goes straight to
            // completion.
            if (AppPreferences.Load ().Get<bool> ("FirstIdentityRun", false)) {
                SignupCompleted ();
                return;
            }
        }

        public override void OnBackPressed ()
        {
            // Back sends the task to the background instead of finishing, so setup cannot be left
            // by pressing back.
            MoveTaskToBack (true);
        }

        private void SignupCompleted ()
        {
            // Stores FirstIdentityRun and, unless QuitAfterFirstIdentity was passed, opens the
            // home activity. The activity finishes in either case.
            AuthenticationService.EnableAccountSync (this);
            AppPreferences.Load ().Edit ().Set<bool> ("FirstIdentityRun", true).Save ();
            if (!Intent.GetBooleanExtra ("QuitAfterFirstIdentity", false)) {
                CloudNotificationViewModel.UpdateNotificationTimestamp ();
                StartActivity (OmletApp.GetHomeActivityType (this));
            }
            // Resets the quit extra on this intent after it has been read.
            Intent.PutExtra ("QuitAfterFirstIdentity", false);
            Finish ();
        }

        protected override async void OnActivityResult (int requestCode, Result resultCode, Android.Content.Intent data)
        {
            // Only an OK result for the photo request is handled; any other result is ignored.
            if (requestCode == RequestSetProfilePhoto && resultCode == Result.Ok) {
                try {
                    var mediaFile = await Xamarin.Media.MediaFileExtensions.GetMediaFileExtraAsync(data, this);
                    // The picked photo is processed to a 640 square.
                    var thumbnail = await PhotoSelectionUtil.ProcessMediaFile (mediaFile, 640, square: true);
                    // Called without isDefault, so the picked photo always replaces what is shown.
                    SetProfilePicture (thumbnail);
                } catch (Exception e) {
                    Logger.WriteLine ("Probably tried to use a bad file for the profile picture: on signup {0}", e);
                }
            }
        }

        private void OnClickProfilePhoto (object sender, EventArgs e)
        {
            PhotoSelectionUtil.GetPicture (this, RequestSetProfilePhoto, transparent: false, title: Catalog.GetString ("Set profile picture")); 
        }

        private void NameTextChanged (object sender, TextChangedEventArgs e)
        {
            // Same styling rule as CreateView: a blank or whitespace name gives the dim button,
            // anything else the green one.
            if (string.IsNullOrWhiteSpace (_NameView.Text)) {
                _SubmitButton.SetBackgroundResource (Resource.Drawable.ProgressButton);
                _SubmitButton.SetTextColor (new Color (145, 210, 228));
            } else {
                _SubmitButton.SetBackgroundResource (Resource.Drawable.GreenButton);
                _SubmitButton.SetTextColor (Color.White);
            }
        }

        private async void OnCompleteProfile (object sender, EventArgs e)
        {
            try {
                // A blank or whitespace name makes the tap do nothing.
                if (!string.IsNullOrWhiteSpace (_NameView.Text)) {
                    InputMethodManager imm = (InputMethodManager)GetSystemService (InputMethodService);
                    if (imm != null) {
                        imm.HideSoftInputFromWindow (_NameView.WindowToken, 0);
                    }

                    // The flag is set before the await, so if the activity pauses during
                    // SetProfile, OnResume submits again.
                    _FinishingCreate = true;
                    await _ViewModel.SetProfile (this, _NameView.Text, _ProfileHash);
                    SignupCompleted ();
                }
            } catch {
            }

        }
    }
}
