/*
 * Runs the Android sign-up and account-linking screen. OnCreate picks a sign-up variant from the
 * saved bundle, the launch intent's action and extras, or the view model's default. It then shows
 * a brand intro or the main sign-up fragment, and reopens a confirmation screen whose tag was
 * saved in preferences. Each resume starts a fresh cancellation source and waits for a new
 * identity. That wait, an SMS PIN event, a Facebook result and activity results all lead to
 * CheckForAuthenticatedUser, which finishes once the owned-identity count differs from the
 * baseline kept in SignupState. The phone, email and Google paths swap fragments in one holder and
 * record the visible screen tag, and a nested helper drives a timed progress dialog for the
 * FeatureBriveriaSms phone flow.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Telephony;
using Android.Text;
using Android.Util;
using Android.Views;
using Android.Views.InputMethods;
using Android.Widget;

using Core;
using Core.Html;
using Core.Model;

using Xamarin.Facebook;

namespace App.Droid {
    /// <summary>
    /// Because of SingleTask launch mode, a repeat launch reaches OnNewIntent instead of creating a
    /// new instance. Because orientation and keyboard changes are declared as handled, rotation
    /// does not rerun OnCreate. The two intent filters accept the link-account action and view URIs
    /// with the auth host, which IsAuthIntent recognises in OnResume.
    /// </summary>
    [Activity(Label = "@string/SignUp",
        LaunchMode = Android.Content.PM.LaunchMode.SingleTask,
        Theme = "@style/Theme.AppCompat.Styled.Solid",
        ExcludeFromRecents = true,
        WindowSoftInputMode = Android.Views.SoftInput.AdjustResize | Android.Views.SoftInput.StateHidden,
        ConfigurationChanges = ConfigChanges.Orientation | ConfigChanges.KeyboardHidden)]
    [IntentFilter(new[] { ActionLinkAccount }, Categories = new[] { Android.Content.Intent.CategoryDefault })]
    [IntentFilter(new[] { Android.Content.Intent.ActionView }, Categories = new[] { Android.Content.Intent.CategoryDefault, Android.Content.Intent.CategoryBrowsable }, DataScheme = "omlet", DataHost="auth")]
	public class SignupActivity : BaseSherlockActivity, ISignup {
        private const int RequestAlternativeIdentity = 9;
        // Request code passed to StartAddGoogleAccountIntent. OnActivityResult deliberately
        // ignores this result; the retry happens in OnPostResume through the AutoGoogle flag
        // instead.
        private const int RequestAddGoogleAccount = 10;
        // An intent with this action makes Source report AccountLink and makes OnCreate choose the
        // variant from the ExtraAccountType extra.
        public const string ActionLinkAccount = "zaldaria.intent.action.LINK_ACCOUNT";
        public const string ExtraAccountType = "zaldaria.intent.extra.ACCOUNT_TYPE";
        public const string ExtraAccountName = "zaldaria.intent.extra.ACCOUNT";
        public const string ExtraBraribexAccountToken = "zaldaria.intent.extra.BRARIBEX_ACCOUNT_TOKEN";
        // Also the bundle key under which OnSaveInstanceState stores Variant as an int for
        // OnCreate to cast back.
        public const string ExtraSignupVariant = "variant";
        public const string ExtraIdentity = "zaldaria.intent.extra.IDENTITY";
        public const string ExtraSignupFeature = "zaldaria.intent.extra.FEATURE";
        // Bundle key for the JSON form of SignupState, written in OnSaveInstanceState and read
        // back in OnCreate.
        private const string ExtraState = "state";

        // Shared sign-up progress: the identity-count baseline that CheckForAuthenticatedUser
        // compares against, the tag of the visible confirmation screen, and the pending Google
        // retry flag. On recreation it is replaced wholesale by the copy in the saved bundle.
        private SignupState _State;

        public const string AccountTypeFacebook = "facebook";
        public const string AccountTypePhone = "phone";
        public const string AccountTypeEmail = "email";
        public const string AccountTypeGoogle = "google";
        // Preference keys. PrefActiveScreen is written in OnDestroy, and the other two are written
        // by ConfirmPin and ConfirmEmail, so a later OnCreate can reopen the same confirmation
        // screen with the same phone number or email. PrefAccountValue and PrefRegionName also
        // serve as fragment argument keys.
        public const string PrefActiveScreen = "screen";
        private const string PrefAccountValue = "account";
        private const string PrefRegionName = "region";

        public const string FeatureBriveriaGallery = "gallery";
        public const string FeatureBriveriaSms = "briveria-sms";
        public const string FeatureBraribexGallery = "braribex-gallery";
        // Argument key and value handed to the brand fragment when the GalvorioOnly variant is
        // active.
        public const string MySso = "sso";
        public const string Sso_Galvorio = "galvorio";

        // Fragment tags used to find and reuse fragments in the fragment_holder container. The
        // pin, email and Google tags are also the values stored in ActiveScreen.
        private const string TagBrand = "brand";
        private const string TagMain = "main";
        private const string TagAlternative = "alt";
        private const string TagConfirmPin = "pin";
        private const string TagConfirmEmail = "email";
        private const string TagConfirmGoogle = "google";

        // Created anew in every OnResume and cancelled in OnPause and when a FeatureBriveriaSms
        // intent restarts the flow. Its token stops identity waits and Facebook completion from
        // acting on a paused or restarted screen.
        private CancellationTokenSource _InstanceCancellationSource;
        private TaskCompletionSource<bool> _LoadingAccountDialog;
        // Assigned only in SignupUsingPhone for the FeatureBriveriaSms flow. OnPinReceived and
        // CheckForAuthenticatedUser read it on that same flow.
        private SmsProgressDialogHelper _SmsProgressDialogHelper;

        public SignupActivity() {
        }

        // Set once by CheckForAuthenticatedUser before its first await, so later calls return at
        // its first check and the activity finishes at most once.
        public bool SignupComplete { get; private set; }

        public SignupViewModel ViewModel { get; private set; }

        // Chosen in OnCreate, lowered to Welcome by OnResume when a SubmitPhone number cannot be
        // parsed, reset by HandleBriveriaSmsSignupIntent, and saved as an int across recreation.
        public SignupViewModel.SignupVariant Variant { get; private set; }

        // Lower-cased when read from the SIGNUP intent in OnCreate, but kept as given when
        // restored from the bundle or set by HandleBriveriaSmsSignupIntent. It stays null when no
        // feature path ran.
        public string Feature { get; private set; }

        // Computed from the current Intent on every read, so the replacement done in OnNewIntent
        // changes it. A null intent or any other action yields Launcher.
        public SignupViewModel.SignupSource Source {
            get {
                if (Intent != null) {
                    if (Intent.Action == ActionLinkAccount) {
                        return SignupViewModel.SignupSource.AccountLink;
                    }
                    if (Intent.Action == "zaldaria.intent.action.SIGNUP") {
                        return SignupViewModel.SignupSource.App;
                    }
                }
                return SignupViewModel.SignupSource.Launcher;
            }
        }

        // Builds the view model and state, resolves the variant and feature, and on a fresh start
        // adds the first fragment. It returns early after Finish for an unsupported link type, or
        // in the FeatureBriveriaSms flow when the initial number is already registered.
        protected override void OnCreate(Bundle bundle) {
            base.OnCreate(bundle);
            Title = Vernacular.Catalog.GetString("Sign Up");

            // The manufacturer check ignores case, and a match locks the screen to portrait.
            if (string.Equals(Build.Manufacturer, "GALVORIO", StringComparison.OrdinalIgnoreCase)) {
                RequestedOrientation = ScreenOrientation.Portrait;
            }

            SetContentView(Resource.Layout.SignupActivity);
            ActionBar.Hide();

            string phoneNumber;
            // An explicit phone-number extra wins. Otherwise the device's line number is read
            // through the "phone" system service, and a missing TelephonyManager gives null.
            if (Intent.HasExtra("zaldaria.intent.extra.PHONE_NUMBER")) {
                phoneNumber = Intent.GetStringExtra("zaldaria.intent.extra.PHONE_NUMBER");
            } else {
                TelephonyManager telephonyManager = GetSystemService(AccountTypePhone) as TelephonyManager;
                phoneNumber = (telephonyManager != null) ? telephonyManager.Line1Number : null;
            }

            ViewModel = new SignupViewModel(phoneNumber, Source);
            // _State is always null in a fresh instance, so a new state is built here. For account
            // linking the baseline is the identities already owned, so only an added one counts as
            // done. Elsewhere the baseline of 0 means any owned identity completes sign-up.
            if (_State == null) {
                _State = new SignupState();
                _State.ActiveScreen = string.Empty;
                _State.InitialIdentityCount = (Source == SignupViewModel.SignupSource.AccountLink) ? AppSupport.Shared.OwnedIdentitiesUncached.Count : 0;
            }

            bool preferGalvorioLogin = PlatformUtils.IsGalvorio;
            if (preferGalvorioLogin) {
                ViewModel.RequestedSignupVariant = SignupViewModel.SignupVariant.GalvorioOnly;
            }

            bool preferExternalSso = false;
            AppPreferences prefs = ViewModel.Prefs;
            // These values come from the last OnDestroy, ConfirmPin or ConfirmEmail. They drive
            // the confirmation-screen reopening further down when there is no saved bundle.
            _State.ActiveScreen = prefs.Get(PrefActiveScreen, string.Empty);
            string accountValue = prefs.Get(PrefAccountValue, string.Empty);
            string regionName = prefs.Get(PrefRegionName, string.Empty);

            string linkAccount = null;
            SignupViewModel.SignupVariant variant;
            // A saved bundle replaces the whole state, including the screen just read from
            // preferences, and restores the variant and feature it held.
            if (bundle != null) {
                string state = bundle.GetString(ExtraState);
                _State = JsonUtils.DeserializeObject<SignupState>(state);
                variant = (SignupViewModel.SignupVariant)bundle.GetInt(ExtraSignupVariant);
                Feature = bundle.GetString(ExtraSignupFeature);
            }
            else if (Intent != null && Intent.Action == ActionLinkAccount) {
                // Linking starts clean, with no confirmation screen reopened. The email and phone
                // variants show the action bar so its Home item can act as Back through
                // OnOptionsItemSelected.
                _State.ActiveScreen = string.Empty;
                linkAccount = Intent.GetStringExtra(ExtraAccountType);
                switch (linkAccount) {
                    case AccountTypeFacebook:
                        variant = SignupViewModel.SignupVariant.FacebookOnly;
                        break;
                    case AccountTypeEmail:
                        variant = SignupViewModel.SignupVariant.EmailOnly;
                        ActionBar.Show();
                        break;
                    case AccountTypeGoogle:
                        variant = SignupViewModel.SignupVariant.GoogleOnly;
                        break;
                    case AccountTypePhone:
                        variant = SignupViewModel.SignupVariant.PhoneExclusive;
                        ActionBar.Show();
                        break;
                    default:
                        // Any other or missing account type toasts and finishes before Variant or
                        // fragments are set.
                        PlatformTasks.Toast(this, "Unsupported account type");
                        Finish();
                        return;
                }
            }
            else if (Intent != null && Intent.Action == "zaldaria.intent.action.SIGNUP") {
                // Chooses the variant for the SIGNUP action. A phone-number extra selects
                // SubmitPhone. Otherwise a non-empty feature selects GoogleOnly, or PhoneExclusive
                // in China builds, and with no feature the view model's default applies.
                _State.ActiveScreen = string.Empty;
                // Lower-casing lets the later comparisons against the lower-case feature constants
                // match regardless of the caller's casing.
                Feature = (Intent.GetStringExtra(ExtraSignupFeature) ?? string.Empty).ToLower();
                if (Intent.HasExtra("zaldaria.intent.extra.PHONE_NUMBER")) {
                    variant = SignupViewModel.SignupVariant.SubmitPhone;
                } else if (preferExternalSso && (preferGalvorioLogin || Feature.Contains(Sso_Galvorio))) {
                    variant = SignupViewModel.SignupVariant.GalvorioOnly;
                } else if (!string.IsNullOrEmpty(Feature)) {
                    if (!PlatformUtils.IsChina) {
                        variant = SignupViewModel.SignupVariant.GoogleOnly;
                    } else {
                        variant = SignupViewModel.SignupVariant.PhoneExclusive;
                    }
                } else {
                    variant = ViewModel.DefaultVariant;
                }
            }
            else {
                variant = ViewModel.DefaultVariant;
            }
            Variant = variant;

            // Fragments are added only on a fresh start. After recreation, the fragment manager
            // restores the ones that already existed.
            if (bundle == null) {
                bool prefersBriveriaGallery = PlatformUtils.IsBriveria && OSMContentProvider.IsSystemApp("zaldaria.omlet");
                bool prefersBriveriaSms = false;
                bool prefersBraribexGallery = variant == SignupViewModel.SignupVariant.GalvorioOnly;

                // The brand intro is shown instead of the main screen only outside linking and
                // outside the FeatureBriveriaSms flow.
                if ((Intent == null || Intent.Action != ActionLinkAccount) &&
                    (prefersBriveriaSms || prefersBriveriaGallery || prefersBraribexGallery) &&
                    (Feature != FeatureBriveriaSms)) {
                    // An existing brand fragment is reused. A new one gets the Sso_Galvorio marker
                    // only for the GalvorioOnly variant.
                    Fragment brand = FragmentManager.FindFragmentByTag(TagBrand);
                    if (brand == null) {
                        Bundle brandFragmentArguments = new Bundle();
                        if (prefersBraribexGallery) {
                            brandFragmentArguments.PutString(MySso, Sso_Galvorio);
                        }
                        brand = new OmletBrandFragment {
                            Arguments = brandFragmentArguments
                        };
                        FragmentManager.BeginTransaction()
                            .Add(Resource.Id.fragment_holder, brand, TagBrand)
                            .Commit();
                    }
                }
                else {
                    // Passing the link type lets the main fragment know which account is being
                    // linked. False keeps any brand fragment, though none was added on this path.
                    SignUpMain(linkAccount, false);
                }

                // Reopens the saved confirmation screen without animation, on top of the fragment
                // just added and on the back stack. This uses the number, region or email that
                // ConfirmPin or ConfirmEmail stored.
                if (_State.ActiveScreen == TagConfirmPin) {
                    ConfirmPin(regionName, accountValue, false);
                }
                else if(_State.ActiveScreen == TagConfirmEmail) {
                    ConfirmEmail(accountValue, false);
                }
            }

            if (!string.IsNullOrEmpty(Feature)) {
                // The feature event is sent only when a feature was given, while the variant event
                // is sent on every create that gets this far.
                Core.GA.TrackEvent(Core.GA.Category.signup, Core.GA.Action.forFeature, Feature);
            }
            Core.GA.TrackEvent(Core.GA.Category.signup, Core.GA.Action.forVariant, Variant.ToString());
            if (Feature == FeatureBriveriaSms) {
                // A number that is already registered needs no SMS verification, so the launch
                // activity opens and this screen closes.
                if (ViewModel.IsPhoneNumberRegistered(ViewModel.InitialRegionISO, ViewModel.InitialPhoneNumber)) {
                    StartActivity(typeof(OmletLaunchActivity));
                    Finish();
                    return;
                }

                View fragmentHolder = FindViewById(Resource.Id.fragment_holder);
                // Both the holder and the window's root view are painted black for this flow.
                fragmentHolder.SetBackgroundColor(Android.Graphics.Color.Black);
                View rootView = fragmentHolder.RootView;
                rootView.SetBackgroundColor(Android.Graphics.Color.Black);

                // The FeatureBriveriaSms flow resets the baseline to the identities already owned, so
                // that only a newly confirmed phone completes it.
                _State.InitialIdentityCount = AppSupport.Shared.OwnedIdentitiesUncached.Count;
            }
            // Paired with the removal in OnDestroy. Auto-read PINs are therefore handled for the
            // activity's whole lifetime, not only while it is resumed.
            SmsVerificationService.PinReceived += OnPinReceived;
        }

        // Each resume attaches the view model and creates a fresh token. An auth-URI intent goes
        // to HandleAuthIntent; any other intent starts a wait for a newly confirmed identity,
        // whose completion calls CheckForAuthenticatedUser.
        protected override void OnResume() {
            base.OnResume();
            ViewModel.Attach();
            _InstanceCancellationSource = new CancellationTokenSource();
            if (IsAuthIntent(Intent)) {
                HandleAuthIntent();
            } else {
                string accountValue = null;
                // For SubmitPhone, the extra number is parsed into an identity string for the
                // wait. For example, if the extra is empty or parsing throws, accountValue stays
                // null and the variant falls back to Welcome.
                if (Variant == SignupViewModel.SignupVariant.SubmitPhone) {
                    string phoneNumber = Intent.GetStringExtra("zaldaria.intent.extra.PHONE_NUMBER");
                    if (!string.IsNullOrEmpty(phoneNumber)) {
                        try {
                            accountValue = RawIdentity.Create(phoneNumber, RawIdentity.IdentityType.PhoneNumber).ToString();
                        } catch (Exception x) {
                            Logger.WriteLine("Unable to parse the given phone number '{0}'; {1}", phoneNumber, x);
                        }
                    }
                    if (accountValue == null) {
                        Variant = SignupViewModel.SignupVariant.Welcome;
                    }
                }
                // The continuation runs only if the wait finished normally, only on the UI thread,
                // and not once OnPause has cancelled the token. Exceptions from the chained task
                // are ignored.
                ExceptionSupport.IgnoreExceptions(AppSupport.Shared.IdentityConfirmedAsync(_InstanceCancellationSource.Token, _State.InitialIdentityCount, accountValue).ContinueWith(t => {
                    CheckForAuthenticatedUser();
                }, _InstanceCancellationSource.Token, TaskContinuationOptions.OnlyOnRanToCompletion, TaskScheduler.FromCurrentSynchronizationContext()), true);
            }
        }

        protected override void OnPostResume() {
            base.OnPostResume();
            // AutoGoogle was set just before the add-account screen was opened. It is cleared
            // first so the retry happens once, and only if a Google account now exists.
            if (_State.AutoGoogle) {
                _State.AutoGoogle = false;
                if (SignupConfirmGoogleFragment.GetGoogleAccountNames(this).Count > 0) {
                    SignupUsingGoogle();
                }
            }
        }

        protected override void OnPause() {
            base.OnPause();
            ViewModel.Detach();
            // Cancelling stops the identity-wait continuation and any Facebook completion that is
            // in flight. The next OnResume creates a new source.
            _InstanceCancellationSource.Cancel();
        }

        protected override void OnDestroy() {
            base.OnDestroy();
            SmsVerificationService.PinReceived -= OnPinReceived;
            // The visible screen tag is kept across process restarts, so the next OnCreate can
            // reopen the same confirmation step.
            ViewModel.Prefs.Edit().Set(PrefActiveScreen, _State.ActiveScreen).Save();
        }

        protected override void OnSaveInstanceState(Bundle outState) {
            base.OnSaveInstanceState(outState);
            // Read back in OnCreate's bundle branch, where the int is cast back to SignupVariant
            // and the JSON is deserialized into SignupState.
            outState.PutInt(ExtraSignupVariant, (int)Variant);
            outState.PutString(ExtraSignupFeature, Feature);
            outState.PutString(ExtraState, JsonUtils.SerializeObject(_State));
        }

        public AppPreferences Prefs {
            get { return ViewModel.Prefs; }
        }

        // Finishes sign-up once the owned-identity count differs from the baseline. Calls from
        // other threads are re-posted to the UI thread. Equal counts mean the identity has not
        // arrived yet, so the method returns and a later trigger calls it again.
        public async void CheckForAuthenticatedUser() {
            if (SignupComplete) {
                // never finish more than once
            } else if (Looper.MyLooper() != Looper.MainLooper) {
                RunOnUiThread(CheckForAuthenticatedUser);
            }  else if(_State.InitialIdentityCount == AppSupport.Shared.OwnedIdentitiesUncached.Count) {
                // still waiting for identity
            } else {
                // This is set before any await, so a second trigger that arrives while the awaits
                // below are pending stops at the first check.
                SignupComplete = true;
                // The profile screen shows the name the account's profile gives: it opens once the
                // sign-in (the claim, or the identity provider's push) has fetched that profile.
                if (Source != SignupViewModel.SignupSource.AccountLink)
                    await AppSupport.ProfileRefreshedTask;
                // App launches outside the FeatureBriveriaSms flow continue to profile creation,
                // flagged to quit after the first identity.
                if (Source == SignupViewModel.SignupSource.App && Feature != FeatureBriveriaSms) {
                    Logger.WriteLine("Signup complete, launching FirstIdentity...");
                    Intent target = new Intent(this, typeof(CreateProfileActivity));
                    target.PutExtra("QuitAfterFirstIdentity", true);
                    target.PutExtra("QuickSignup", true);
                    StartActivity(target);
                }
                else if (Feature == FeatureBriveriaSms) {
                    // A failed or timed-out SMS flow returns without a result or Finish. Since
                    // SignupComplete is already true, the timeout dialog's buttons decide what
                    // happens next.
                    if (_SmsProgressDialogHelper.IsFailedOrTimeout) {
                        return;
                    }
                    // Marks success so StartDialog's loop stops and shows the success text, then
                    // pauses one tick so the text is visible before Finish.
                    _SmsProgressDialogHelper.UpdateState(SmsProgressDialogHelper.SmsAuthState.Auth_Succeed);
                    OobUtils.SetSmsAvailability(true);
                    await Task.Delay(SmsProgressDialogHelper.Auth_Succeed_Delay);
                }
                else {
                    // if started for a result, Intent will be null, and no need to start OmletLaunchActivity
                    if (Intent != null && Source != SignupViewModel.SignupSource.AccountLink) {
                        Intent launch = new Intent(this, typeof(OmletLaunchActivity));
                        // The quit-after-first-identity flag is passed on from this activity's
                        // intent to the launch activity.
                        if (Intent.GetBooleanExtra("QuitAfterFirstIdentity", false)) {
                            launch.PutExtra("QuitAfterFirstIdentity", true);
                        }
                        StartActivity(launch);
                    }
                }

                // The last owned identity is read under the storage lock. Its principal goes into
                // ExtraIdentity when one exists, and the result is Ok either way.
                Identity newIdentity = Core.App.Shared.Storage.Locked(sc => {
                    return sc.App.ListOwnedIdentities<Identity>().LastOrDefault();
                });
                Intent result = new Intent();
                if (newIdentity != null) {
                    result.PutExtra(ExtraIdentity, newIdentity.Principal);
                }
                SetResult(Result.Ok, result);
                Finish();
            }
        }

        // Handles a PIN read automatically from SMS. In the FeatureBriveriaSms flow it advances
        // the progress dialog around the submission, or does nothing once that flow has failed or
        // timed out. Any exception marks that flow failed and is logged.
        private async void OnPinReceived(object sender, SmsVerificationService.PinReceivedEventArgs e) {
            try {
                if (Feature == FeatureBriveriaSms) {
                    if (_SmsProgressDialogHelper.IsFailedOrTimeout) {
                        return;
                    }
                    _SmsProgressDialogHelper.UpdateState(SmsProgressDialogHelper.SmsAuthState.Get_SMS_Send_PIN);
                    await ViewModel.SubmitConfirmationPin(this, e.Pin, false);
                    _SmsProgressDialogHelper.UpdateState(SmsProgressDialogHelper.SmsAuthState.Wait_Auth);
                } else {
                    await ViewModel.SubmitConfirmationPin(this, e.Pin, true);
                }
                CheckForAuthenticatedUser();
            } catch (Exception x) {
                if (Feature == FeatureBriveriaSms) {
                    _SmsProgressDialogHelper.UpdateState(SmsProgressDialogHelper.SmsAuthState.Failed);
                }
                Core.Logger.WriteLine("Error auto-filling pin:{0}", x);
            }
        }

        // Forwards identity-change events to the same completion check.
        private void OnIdentityChanged(object sender, Core.App.EventCoordinator.IdentityChangedEventArgs e) {
            CheckForAuthenticatedUser();
        }

        // Reuses the tagged fragment when present. The back-stack entry lets Back return to the
        // previous screen. The four animations are enter, exit, pop-enter and pop-exit.
        public void AlternativeSignup(bool animated = true) {
            Fragment alternative = FragmentManager.FindFragmentByTag(TagAlternative);
            if (alternative == null) {
                alternative = new SignupAlternativeFragment();
            }
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            if (animated) {
                transaction.SetCustomAnimations(Resource.Animation.anim_slide_in_right, Resource.Animation.anim_slide_out_left, Resource.Animation.anim_slide_in_left, Resource.Animation.anim_slide_out_right);
            }
            transaction.Replace(Resource.Id.fragment_holder, alternative, TagAlternative)
                .AddToBackStack(null)
                .Commit();
        }

        // Unlike the other screen switches, this adds no back-stack entry, so Back does not return
        // from the brand intro to the replaced screen.
        public void ShowBrandIntro(bool animated=true) {
            Fragment brand = FragmentManager.FindFragmentByTag(TagBrand);
            if (brand == null) {
                brand = new OmletBrandFragment();
            }
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            if (animated) {
                transaction.SetCustomAnimations(Resource.Animation.anim_slide_in_right, Resource.Animation.anim_slide_out_left, Resource.Animation.anim_slide_in_left, Resource.Animation.anim_slide_out_right);
            }
            transaction.Replace(Resource.Id.fragment_holder, brand, TagBrand)
                .Commit();
        }

        // Holds the tag of the confirmation step being shown. It travels in the saved bundle and
        // is written to preferences in OnDestroy.
        public string ActiveScreen {
            get { return _State.ActiveScreen; }
            set { _State.ActiveScreen = value; }
        }

        // Records the screen and the number and region before showing the fragment, so a restart
        // can reopen the same step. An existing fragment is updated through UpdatePhoneNumber
        // rather than given new arguments.
        private void ConfirmPin(string regionName, string phoneNumber, bool animated = true) {
            ActiveScreen = TagConfirmPin;
            ViewModel.Prefs.Edit().Set(PrefAccountValue, phoneNumber).Set(PrefRegionName, regionName).Save();
            Fragment confirmPin = FragmentManager.FindFragmentByTag(TagConfirmPin);
            if (confirmPin == null) {
                confirmPin = new SignupConfirmPinFragment();
                Bundle args = new Bundle();
                args.PutString("phoneNumber", phoneNumber);
                args.PutString(PrefRegionName, regionName);
                // In the FeatureBriveriaSms flow the PIN arrives through OnPinReceived, so manual
                // entry is switched off.
                if (Feature == FeatureBriveriaSms) {
                    args.PutBoolean("disablePinEntry", true);
                }
                confirmPin.Arguments = args;
            } else {
                ((SignupConfirmPinFragment)confirmPin).UpdatePhoneNumber(phoneNumber, regionName);
            }
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            if (animated) {
                transaction.SetCustomAnimations(Resource.Animation.anim_slide_in_right, Resource.Animation.anim_slide_out_left, Resource.Animation.anim_slide_in_left, Resource.Animation.anim_slide_out_right);
            }
            transaction.Replace(Resource.Id.fragment_holder, confirmPin, TagConfirmPin)
                .AddToBackStack(null)
                .Commit();
        }

        public void AbortPinEntry() {
            ViewModel.ResetPinAttempts();
            // Outside launcher starts, the phone-only variants return with Back. Every other case
            // goes to the alternative screen instead.
            if (Source != SignupViewModel.SignupSource.Launcher && (Variant == SignupViewModel.SignupVariant.PhoneExclusive || Variant == SignupViewModel.SignupVariant.SubmitPhone)) {
                OnBackPressed();
            } else {
                // don't allow the user to abort to a state where they don't
                //  have a phone number to use as their identity
                AlternativeSignup();
            }
        }

        // Like ConfirmPin, it stores the screen tag and the address first, so OnCreate can restore
        // this step after a restart.
        private void ConfirmEmail(string email, bool animated=true) {
            ActiveScreen = TagConfirmEmail;
            Prefs.Edit().Set(PrefAccountValue, email).Save();
            Fragment confirmEmail = FragmentManager.FindFragmentByTag(TagConfirmEmail);
            if (confirmEmail == null) {
                confirmEmail = new SignupConfirmEmailFragment();
                Bundle args = new Bundle();
                args.PutString("email", email);
                confirmEmail.Arguments = args;
            }
            FragmentTransaction transaction = FragmentManager.BeginTransaction();
            if (animated) {
                transaction.SetCustomAnimations(Resource.Animation.anim_slide_in_right, Resource.Animation.anim_slide_out_left, Resource.Animation.anim_slide_in_left, Resource.Animation.anim_slide_out_right);
            }
            transaction.Replace(Resource.Id.fragment_holder, confirmEmail, TagConfirmEmail)
                .AddToBackStack(null)
                .Commit();
        }

        private async void ConfirmFacebook() {
            // Only runs while resumed, because the wait uses the token created in OnResume and the
            // dialogs need a visible activity.
            if (!IsResumed) {
                Logger.WriteLine("Inopportunte time to check for facebook account!");
                return;
            }
            var dgWait = PlatformTasks.ProgressDialog(this, string.Empty, Vernacular.Catalog.GetString("Just a moment..."));
            try {
                await FacebookUtil.FinishConnectingAccountAsync(_InstanceCancellationSource.Token);
                // The progress dialog is closed through TrySetCanceled on every outcome.
                // Cancellation from OnPause is silent, and other errors are logged and shown only
                // if the screen is still resumed.
                dgWait.TrySetCanceled();
                CheckForAuthenticatedUser();
            } catch (OperationCanceledException) {
                dgWait.TrySetCanceled();
            } catch (Exception x) {
                dgWait.TrySetCanceled();
                Logger.WriteLine("Failed to complete facebook login {0}", x);
                if (IsResumed) {
                    ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Facebook"), Vernacular.Catalog.GetString("Please check your internet connection and try again.")), true);
                }
            }
        }

        public void ShowEula() {
            Core.GA.TrackEvent(Core.GA.Category.signup, Core.GA.Action.showEula);
            // The address goes through the catalog so translations can supply their own. Its
            // scheme is lower-cased because Android intent-filter scheme matching is
            // case-sensitive.
            var eulaUriIntent = Android.Net.Uri.Parse(Vernacular.Catalog.GetString("http://site.example/legal/eula-android.html"));
            var builder = eulaUriIntent.BuildUpon();
            builder.Scheme(eulaUriIntent.Scheme.ToLower());
            var eulaIntent = new Intent(Intent.ActionView, builder.Build());
            StartActivity(eulaIntent);
        }

        public void ShowPrivacy() {
            Core.GA.TrackEvent(Core.GA.Category.signup, Core.GA.Action.showPrivacy);
            // Same handling as ShowEula: a localized address, analytics, and a lower-cased scheme
            // before opening a viewer.
            var privacyUriIntent = Android.Net.Uri.Parse(Vernacular.Catalog.GetString("http://site.example/legal/privacy-android.html"));
            var builder = privacyUriIntent.BuildUpon();
            builder.Scheme(privacyUriIntent.Scheme.ToLower());
            var privacyIntent = new Intent(Intent.ActionView, builder.Build());
            StartActivity(privacyIntent);
        }

        // If a Facebook identity is already owned and a session is open, it reports the account as
        // connected and finishes. Otherwise it starts linking, whose result comes back through
        // OnActivityResult and ConfirmFacebook. Exceptions end the attempt silently.
        public async void SignupUsingFacebook() {
            try {
                var identities = AppSupport.Shared.OwnedIdentitiesUncached;
                foreach(var _i in identities) {
                    var i = RawIdentity.Parse(_i);
                    if(i.Type == RawIdentity.IdentityType.Facebook) {
                        if(Session.ActiveSession != null && Session.ActiveSession.IsOpened) {
                            PlatformTasks.Toast(this, ViewModel.LocalizedAccountAlreadyConnected);
                            Finish();
                            return;
                        }
                        break;
                    }
                }
                // A true return is handled the same way as the already-connected case: toast, then
                // finish.
                if(FacebookUtil.LinkFacebook(this)) {
                    PlatformTasks.Toast(this, ViewModel.LocalizedAccountAlreadyConnected);
                    Finish();
                }
            } catch {}
        }

        public async void SignupUsingGoogle(string account=null, bool fromSignupUsingEmail=false) {
            var accounts = SignupConfirmGoogleFragment.GetGoogleAccountNames(this);
            // With no Google account on the device, AutoGoogle is set before the add-account
            // screen opens, so OnPostResume retries after the user returns. If the screen cannot
            // be opened, the flag is cleared and an alert is shown.
            if(accounts.Count == 0) {
                try {
                    _State.AutoGoogle = true;
                    SignupConfirmGoogleFragment.StartAddGoogleAccountIntent(this, RequestAddGoogleAccount);
                    return;
                } catch(Exception x) {
                    _State.AutoGoogle = false;
                    Console.WriteLine("Couldn't show Google Accounts {0}", x);
                }
                await PlatformTasks.AlertDialog(this, ViewModel.LocalizedOops, Vernacular.Catalog.GetString("Google Play Services not available on this device."));
                return;
            }
            try {
                // An existing confirmation fragment keeps its original arguments. A new one gets
                // the preferred account, when given, and the email-origin flag.
                ActiveScreen = TagConfirmGoogle;
                Fragment confirmEmail = FragmentManager.FindFragmentByTag(TagConfirmGoogle);
                if(confirmEmail == null) {
                    confirmEmail = new SignupConfirmGoogleFragment();
                    Bundle args = new Bundle();
                    if(!string.IsNullOrEmpty(account)) {
                        args.PutString(PrefAccountValue, account);
                    }
                    args.PutBoolean("ExtraFromSignupUsingEmail", fromSignupUsingEmail);
                    confirmEmail.Arguments = args;
                }
                var transaction = FragmentManager.BeginTransaction();
                transaction.SetCustomAnimations(Resource.Animation.anim_slide_in_right, Resource.Animation.anim_slide_out_left, Resource.Animation.anim_slide_in_left, Resource.Animation.anim_slide_out_right);
                // When linking, no back-stack entry is added, so Back does not return to an
                // earlier sign-up screen.
                if(Intent != null && Intent.Action == ActionLinkAccount) {
                    transaction.Replace(Resource.Id.fragment_holder, confirmEmail, TagConfirmGoogle)
                               .Commit();
                } else {
                    transaction.Replace(Resource.Id.fragment_holder, confirmEmail, TagConfirmGoogle)
                               .AddToBackStack(null)
                               .Commit();
                }
            } catch {}
        }

        public void SignupUsingGalvorio() {
            // This is only supported from the China variant
            throw new InvalidOperationException("Galvorio not supported outside of China builds");
        }

        // A new main fragment is added, not replaced, so the brand fragment stays underneath
        // unless clearLast removes it. An existing main fragment is shown again, because the
        // timeout dialog's retry also shows it.
        public void SignUpMain(string linkAccount, bool clearLast) {
            Fragment main = FragmentManager.FindFragmentByTag(TagMain);
            Bundle args = new Bundle();
            if(linkAccount != null) {
                args.PutString(ExtraAccountType, linkAccount);
            }
            if(main == null) {
                main = new SignupMainFragment {
                    Arguments = args
                };
                var transaction = FragmentManager.BeginTransaction();
                transaction.SetCustomAnimations(Resource.Animation.anim_slide_in_right, Resource.Animation.anim_slide_out_left, Resource.Animation.anim_slide_in_left, Resource.Animation.anim_slide_out_right);
                if(clearLast) {
                    transaction.Remove(FragmentManager.FindFragmentByTag(TagBrand));
                }
                transaction.Add(Resource.Id.fragment_holder, main, TagMain)
                           .Commit();
            } else {
                var transaction = FragmentManager.BeginTransaction();
                transaction.SetCustomAnimations(Resource.Animation.anim_slide_in_right, Resource.Animation.anim_slide_out_left, Resource.Animation.anim_slide_in_left, Resource.Animation.anim_slide_out_right);
                if(clearLast) {
                    transaction.Remove(FragmentManager.FindFragmentByTag(TagBrand));
                }
                transaction.Show(main)
                           .Commit();
            }
        }

        public async void SignupUsingPhone(string regionName, string phoneNumber) {
            try {
                PlatformTasks.HideKeyboard(this);

                // In the FeatureBriveriaSms flow, a number that is already registered returns its
                // identity straight away, without sending an SMS.
                if(Feature == FeatureBriveriaSms && ViewModel.IsPhoneNumberRegistered(regionName, phoneNumber)) {
                    // The reply carries the identity of the registered number, and the activity
                    // closes without SMS verification.
                    Intent result = new Intent();
                    result.PutExtra(ExtraIdentity, ViewModel.IdentityForPhoneNumber(regionName, phoneNumber).ToString());
                    SetResult(Result.Ok, result);
                    Finish();
                    return;
                }

                // Starts the SMS verification service that raises PinReceived. Setting the package
                // keeps the implicit action inside this app.
                Intent smsService = new Intent("zaldaria.intent.action.SMS_VERIFY");
                smsService.SetPackage(this.PackageName);
                this.StartService(smsService);

                if (Feature == FeatureBriveriaSms) {
                    // The helper's dialog starts ticking before submission. The state then moves
                    // to waiting for the SMS, and the PIN is expected through OnPinReceived rather
                    // than a confirmation screen.
                    _SmsProgressDialogHelper = new SmsProgressDialogHelper(this);
                    _SmsProgressDialogHelper.StartDialog();
                    _SmsProgressDialogHelper.UpdateState(SmsProgressDialogHelper.SmsAuthState.Send_Phone_number);
                    await ViewModel.SubmitPhoneNumber(this, regionName, phoneNumber, false);
                    _SmsProgressDialogHelper.UpdateState(SmsProgressDialogHelper.SmsAuthState.Wait_SMS);
                } else {
                    await ViewModel.SubmitPhoneNumber(this, regionName, phoneNumber, true);
                    ConfirmPin(regionName, phoneNumber);
                }
            } catch {
                // A failed submission ends the FeatureBriveriaSms dialog. On the other path the
                // exception is swallowed and the screen stays as it was.
                if (Feature == FeatureBriveriaSms) {
                    _SmsProgressDialogHelper.UpdateState(SmsProgressDialogHelper.SmsAuthState.Failed);
                }
            }
        }

        // Time of the last accepted email attempt, used for the 600 ms debounce. For example, with
        // taps at 1000 ms and 1400 ms the second is dropped; a tap at 1700 ms is accepted because
        // it is 700 ms after the stored 1000.
        private long _LastSignupUsingEmailTime = 0;

        // Unless called as the fallback from the Google path, it asks the user to confirm the
        // address, and cancelling that prompt returns. The address is then normalized, with an
        // alert for invalid input. An address matching a device Google account switches to the
        // Google path; any other is submitted and its confirmation screen shown.
        public async void SignupUsingEmail(string email, bool failToSignupUsingGoogle = false) {
            try {
                var now = CommonUtils.CurrentTimeMillis();
                if (now - _LastSignupUsingEmailTime < 600) {
                    return;
                }
                _LastSignupUsingEmailTime = now;
                PlatformTasks.HideKeyboard(this);
                // With failToSignupUsingGoogle true, both the prompt and the Google redirect are
                // skipped, so the caller goes straight to email submission.
                if(!failToSignupUsingGoogle) {
                    try {
                        email = await PlatformTasks.StringEntry(this, ViewModel.LocalizedConfirmEmail, email);
                    } catch {
                        return;
                    }
                }
                try {
                    email = RawIdentity.NormalizeEmail(email);
                } catch {
                    ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog(this, ViewModel.LocalizedInvalidEmailTitle, ViewModel.LocalizedInvalidEmailText), true);
                    return;
                }
                var googleEmails = SignupConfirmGoogleFragment.GetGoogleAccountNames(this);
                if(!failToSignupUsingGoogle && googleEmails.Contains(email)) {
                    SignupUsingGoogle(email, true);
                } else {
                    try {
                        await ViewModel.SubmitEmail(this, email);
                        ConfirmEmail(email);
                    } catch { }
                }
            } catch { }
        }

        protected override void OnActivityResult(int requestCode, Result resultCode, Intent data) {
            // Facebook results are checked first. With a session, ConfirmFacebook runs through
            // Hop. A cancelled link closes the activity.
            if(FacebookUtil.DidHandleFacebookConnectResult(this, requestCode, resultCode, data)) {
                if(Session.ActiveSession != null) {
                    DispatchExtensions.Hop(new DispatchAdapter(), ConfirmFacebook);
                } else if(resultCode == Result.Canceled && Source == SignupViewModel.SignupSource.AccountLink) {
                    Finish();
                }
            }
            else if(requestCode == RequestAddGoogleAccount) {
            }
            else if(resultCode == Result.Ok) {
                // Any other successful result may mean an identity was added, so the completion
                // check runs.
                CheckForAuthenticatedUser();
            }
        }

        // Round-tripped as JSON through the saved bundle. Its public properties are exactly what
        // survives recreation.
        public class SignupState {
            public int InitialIdentityCount { get; set; }
            public string ActiveScreen { get; set; }
            public bool AutoGoogle { get; set; }
        }

        private bool IsAuthIntent(Intent intent) {
            // An ordinal prefix test on the whole data URI, so only an exact lower-case match
            // counts.
            return intent != null && intent.Data != null && intent.Data.ToString().StartsWith("omlet://auth", StringComparison.Ordinal);
        }

        // Waits for the identity brought by the auth URI. Any exception from the wait, including
        // one caused by the token cancelled in OnPause, closes the activity.
        private async void HandleAuthIntent() {
            try {
                var idList = await AppSupport.Shared.IdentityConfirmedAsync(_InstanceCancellationSource.Token, _State.InitialIdentityCount);
                CheckForAuthenticatedUser();
            } catch {
                Finish();
            }
        }

        private bool IsBriveriaSmsSignupIntent(Intent intent) {
            // Lower-cases the feature as OnCreate does. A missing extra becomes empty and returns
            // false.
            string feature = (intent.GetStringExtra(ExtraSignupFeature) ?? string.Empty).ToLower();
            if (feature == FeatureBriveriaSms) {
                return true;
            }
            return false;
        }

        // Restarts the FeatureBriveriaSms flow for a repeat launch. The variant is chosen again,
        // and the Intent read here is already the new one because OnNewIntent assigns it first.
        private void HandleBriveriaSmsSignupIntent(Intent intent) {
            Feature = intent.GetStringExtra(ExtraSignupFeature) ?? string.Empty;
            if (Intent.HasExtra("zaldaria.intent.extra.PHONE_NUMBER")) {
                Variant = SignupViewModel.SignupVariant.SubmitPhone;
            } else {
                Variant = ViewModel.DefaultVariant;
            }
            // The state is reset with the identities already owned as the baseline, and the pending
            // identity wait is cancelled, so the old attempt cannot finish the new one.
            _State = new SignupState() {ActiveScreen = string.Empty, InitialIdentityCount = AppSupport.Shared.OwnedIdentitiesUncached.Count, AutoGoogle = false};
            if (_InstanceCancellationSource != null) {
                _InstanceCancellationSource.Cancel();
            }
            // Pops one back-stack entry at once. If the brand intro is present, the main screen
            // replaces it and the brand fragment is removed.
            FragmentManager.PopBackStackImmediate();
            Fragment brand = FragmentManager.FindFragmentByTag(TagBrand);
            if (brand != null) {
                SignUpMain(null, true);
            }
            Intent signupIntent = new Intent("zaldaria.intent.action.concuss");
            // Sends an ordered broadcast for this action with no required receiver permission.
            SendOrderedBroadcast(signupIntent, null);
        }

        protected override void OnNewIntent(Intent intent) {
            base.OnNewIntent(intent);
            var oldIntent = Intent;
            // Replacing Intent makes Source and later extra reads use the new launch.
            Intent = intent;
            // Either the new or the old intent being a FeatureBriveriaSms signup restarts the flow.
            // This matters because a single-task activity receives repeat launches here.
            if (IsBriveriaSmsSignupIntent(Intent) || IsBriveriaSmsSignupIntent(oldIntent)) {
                HandleBriveriaSmsSignupIntent(Intent);
            }
        }

        public override void Finish() {
            // The exit animation depends on Source, which is read from the current intent:
            // launcher starts fade and slide down, and all others slide sideways.
            base.Finish();
            if(Source == SignupViewModel.SignupSource.Launcher) {
                OverridePendingTransition(Resource.Animation.abc_fade_in, Resource.Animation.anim_slide_out_bottom);
            } else {
                OverridePendingTransition(Resource.Animation.anim_slide_in_right, Resource.Animation.anim_slide_out_left);
            }
        }

        public override bool OnOptionsItemSelected(IMenuItem item) {
            switch(item.ItemId) {
                // The action bar's Home item, shown for the email and phone link variants, acts as
                // Back.
                case Android.Resource.Id.Home:
                    OnBackPressed();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }

        // This helper drives a non-cancelable progress dialog for the FeatureBriveriaSms phone flow.
        // The enum values double as progress positions out of 60.
        private class SmsProgressDialogHelper {
            /// <summary>
            /// Serves both as the tick interval of StartDialog's loop and as the pause after
            /// success. With 60 as the limit, the timeout comes roughly one minute after progress
            /// starts at zero.
            /// </summary>
            public const int Auth_Succeed_Delay = 1000;

            /// <summary>
            /// Negative values are terminal states, not positions. Positive values are the least
            /// progress a state shows, and Auth_Succeed equals the bar's maximum of 60, so success
            /// shows a full bar.
            /// </summary>
            public enum SmsAuthState {
                Failed = -1,
                Timeout = -2,
                Send_Phone_number = 5,
                Wait_SMS = 10,
                Get_SMS_Send_PIN = 15,
                Wait_Auth = 30,
                Auth_Succeed = 60
            }

            private Dialog _Dialog;
            private TextView _DialogTextView;
            private ProgressBar _DialogProgressBar;
            /// <summary>
            /// Shared between StartDialog's tick loop and UpdateState, and both change them under
            /// _SyncLock.
            /// </summary>
            private volatile int _Count;
            private volatile SmsAuthState _SmsAuthState;
            private Activity _Activity;

            private AlertDialog _TimeoutDialog;
            private TextView _TimeoutTextView;

            private readonly object _SyncLock=new object();

            /// <summary>
            /// Builds a non-cancelable dialog with a bar of maximum 60 but does not show it;
            /// StartDialog does that.
            /// </summary>
            public SmsProgressDialogHelper(Activity context) {
                _Activity = context;
                _SmsAuthState = SmsAuthState.Send_Phone_number;
                _Count = 0;

                _Dialog = new Dialog(context, Resource.Style.DialogNoAnimation);
                _Dialog.SetContentView(Resource.Layout.ProgressDialog);
                _Dialog.SetCancelable(false);
                _DialogTextView = _Dialog.FindViewById<TextView>(Resource.Id.textView1);
                _DialogTextView.Text = LocalizedVerifyPhone;
                _DialogProgressBar = _Dialog.FindViewById<ProgressBar>(Resource.Id.ProgressBar1);
                _DialogProgressBar.Max = 60;
            }

            /// <summary>
            /// Callers check this before advancing, so a late PIN or a late identity cannot
            /// overwrite a failure or timeout.
            /// </summary>
            public bool IsFailedOrTimeout {
                get {
                    lock (_SyncLock) {
                        return _SmsAuthState == SmsAuthState.Failed || _SmsAuthState == SmsAuthState.Timeout;
                    }
                }
            }

            /// <summary>
            /// Shows the dialog and ticks once a second until a terminal state or Auth_Succeed. For
            /// example, if the count is 10 when Wait_SMS is set and nothing else happens, it passes
            /// 60 about 51 ticks later and becomes Timeout.
            /// </summary>
            public async void StartDialog() {
                UpdateState(SmsAuthState.Send_Phone_number);
                _Dialog.Show();
                while (true) {
                    lock (_SyncLock) {
                        if (_Count > 60) {
                            _SmsAuthState = SmsAuthState.Timeout;
                        }
                        if (_SmsAuthState == SmsAuthState.Timeout || _SmsAuthState == SmsAuthState.Failed || _SmsAuthState == SmsAuthState.Auth_Succeed) {
                            break;
                        }
                        _Count++;
                    }
                    _DialogProgressBar.Progress = _Count;
                    await Task.Delay(Auth_Succeed_Delay);
                }
                // Timeout swaps to the retry dialog, and failure just closes. Success reapplies
                // its state to show the success text, then closes after one more tick.
                if (_SmsAuthState == SmsAuthState.Timeout) {
                    _Dialog.Dismiss();
                    ShowTimeoutDialog();
                }
                else if (_SmsAuthState == SmsAuthState.Failed) {
                    _Dialog.Dismiss();
                }
                else {
                    UpdateState(_SmsAuthState);//show the "Auth success" message.
                    await Task.Delay(Auth_Succeed_Delay);//delay before dismiss
                    _Dialog.Dismiss();
                }
            }

            /// <summary>
            /// Progress never moves backward, except that Send_Phone_number resets it to 5. For
            /// example, at 23 ticks Get_SMS_Send_PIN keeps 23 and Wait_Auth raises it to 30.
            /// Negative states never lower the count.
            /// </summary>
            public void UpdateState(SmsAuthState state) {
                lock (_SyncLock) {
                    _SmsAuthState = state;
                    if (state == SmsAuthState.Send_Phone_number || _Count < (int)state) {
                        _Count = (int)state;
                    }
                }
                _DialogProgressBar.Progress = _Count;
                // Only the first, waiting-for-auth and success states change the text; the others
                // keep the previous message.
                switch (state) {
                    case SmsAuthState.Send_Phone_number:
                        _DialogTextView.Text = LocalizedVerifyPhone;
                        break;
                    case SmsAuthState.Wait_SMS:
                        break;
                    case SmsAuthState.Get_SMS_Send_PIN:
                        break;
                    case SmsAuthState.Wait_Auth:
                        _DialogTextView.Text = LocalizedSendPin;
                        break;
                    case SmsAuthState.Auth_Succeed:
                        _DialogTextView.Text = LocalizedAuthSucceed;
                        break;
                    default:
                        break;
                }
            }

            /// <summary>
            /// Builds the text view and the dialog once and reuses them on later timeouts,
            /// refreshing only the message. "Try again" reopens phone entry in the main fragment,
            /// and "Later" returns Canceled and finishes.
            /// </summary>
            private void ShowTimeoutDialog() {
                if (_TimeoutTextView == null) {
                    _TimeoutTextView = new TextView(_Activity);
                    int padding = PlatformUtils.ConvertDipToPix(15);
                    _TimeoutTextView.SetPadding(padding, padding, padding, padding);
                    _TimeoutTextView.SetTextSize(ComplexUnitType.Sp, 18);
                }
                if (_TimeoutDialog == null) {
                    var builder = new AlertDialog.Builder(_Activity);
                    builder.SetTitle(LocalizedUhoh);
                    builder.SetView(_TimeoutTextView);
                    builder.SetCancelable(false);
                    builder.SetPositiveButton(LocalizedTryAgain, delegate {
                        Fragment fragment = _Activity.FragmentManager.FindFragmentByTag(TagMain);
                        if (fragment != null) {
                            ((SignupMainFragment)fragment).ShowPhoneEntry();
                            _Activity.FragmentManager.BeginTransaction().Show(fragment).Commit();
                        }
                    });
                    builder.SetNegativeButton(LocalizedLater, delegate {
                        _Activity.SetResult(Result.Canceled);
                        _Activity.Finish();
                    });
                    _TimeoutDialog = builder.Create();
                }
                TelephonyManager telephonyManager = _Activity.GetSystemService(AccountTypePhone) as TelephonyManager;
                // The device line number is only a fallback. When the main fragment exists, the
                // number typed there is shown instead.
                string phoneNumber = (telephonyManager != null) ? telephonyManager.Line1Number : string.Empty;
                Fragment main = _Activity.FragmentManager.FindFragmentByTag(TagMain);
                if (main != null) {
                    phoneNumber = ((SignupMainFragment)main).GetPhoneNumber();
                }
                ISpanned msg = Html.FromHtml(string.Format(LocalizedCheckPhoneNumber, phoneNumber));
                _TimeoutTextView.TextFormatted = msg;
                _TimeoutDialog.Show();
            }

            public string LocalizedAuthSucceedTitle {
                get { return Vernacular.Catalog.GetString("Successfully signed up"); }
            }

            public string LocalizedAuthSucceedText {
                get { return Vernacular.Catalog.GetString("You have successfully signed up messaging via Omlet."); }
            }

            private string LocalizedVerifyPhone {
                get { return Vernacular.Catalog.GetString("Verying your phone number..."); }
            }

            private string LocalizedSendPin {
                get { return Vernacular.Catalog.GetString("Sending PIN code..."); }
            }

            private string LocalizedAuthSucceed {
                get { return Vernacular.Catalog.GetString("Phone number verified.\nSign up completed."); }
            }

            private string LocalizedCheckPhoneNumber {
                // The message is HTML for Html.FromHtml, with the number in red at {0}. The second
                // argument describes that placeholder for translators.
                get { return Vernacular.Catalog.GetString("Unable to verify phone number:<br/><font color='red'>{0}</font><br/>Please check your network or phone number and try again.",
                    "ask user to check the phone number, {0} is the phone number."); }
            }

            private string LocalizedUhoh {
                get { return Vernacular.Catalog.GetString("Uh oh"); }
            }

            private string LocalizedLater {
                get { return Vernacular.Catalog.GetString("Later"); }
            }

            private string LocalizedTryAgain {
                get { return Vernacular.Catalog.GetString("Try again"); }
            }
        }
	}
}
