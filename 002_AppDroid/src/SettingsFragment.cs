/*
 * Builds a settings screen as a fragment. OnCreateView inflates a vertical list of section headers
 * and clickable rows into the details layout, and wires each row's Click to a handler that opens
 * another activity, opens a web or app link, or shows a dialog that writes app preferences and
 * NotificationState. OnCreate also starts a Google API client with the Wearable API; once it
 * connects, a callback asks for connected wear nodes and, if any are found, inserts an extra
 * editor row into the same list. OnResume rebuilds the row subtitles from stored preferences and
 * the cloud notification flags, and each dialog re-runs the matching subtitle setter after saving.
 * OnDestroyView unhooks row handlers and OnDestroy disconnects the client.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Database;
using Android.Gms.Gcm;
using Android.Gms.Common;
using Android.Gms.Common.Apis;
using Android.Gms.Wearable;
using Android.OS;
using Android.Support.V4.App;
using Android.Views;
using Android.Widget;
using App.Droid.ContactSyncAdapter;

using Gartevia;
using Core;
using Core.Html;
using Core.MapService;
using ZXing.Mobile;

namespace App.Droid
{
    /// <summary>
    /// Implements the Google API connection callbacks so the wearable check can start as soon as
    /// the client connects. The spinner item-selection callbacks have empty bodies, because every
    /// dialog reads its spinner's SelectedItemPosition when Done is pressed.
    /// </summary>
    public class SettingsFragment : ViewModelFragment,
        Android.Widget.AdapterView.IOnItemSelectedListener,
        Android.Gms.Common.Apis.IGoogleApiClientConnectionCallbacks
    {
        /// <summary>
        /// Created and registered in OnCreate before OnCreateView runs, which reads its localized
        /// strings. CreateSettingsItemView also compares row titles against its
        /// LocalizedCloudStorage.
        /// </summary>
        SettingsViewModel                   _ViewModel;
        /// <summary>
        /// Built and connected in OnCreate and disconnected in OnDestroy; OnConnected passes it to
        /// the connected-nodes query.
        /// </summary>
        Android.Gms.Common.Apis.IGoogleApiClient        _GoogleApiClient;

        /// <summary>
        /// Row views are kept as fields so OnDestroyView can unhook their Click handlers and the
        /// subtitle setters can find each row's description TextView.
        /// </summary>
        ViewGroup                           _Profile;
        /// <summary>
        /// Stays null unless MyResultCallback finds at least one connected node, which is why
        /// OnDestroyView checks it before unhooking.
        /// </summary>
        ViewGroup                           _WearEditor;
        ViewGroup                           _Accounts;
        private ViewGroup                   _HiddenContacts;
        private ViewGroup                   _BlockedAccounts;
        private ViewGroup                   _GameNotifications;
        private ViewGroup                   _NotificationFrequency;
        private ViewGroup                   _NotificationStyle;
        private ViewGroup                   _NotificationProvider;
        /// <summary>
        /// SetNotificationScreenshotShareTextView returns early when this field is null, so it can
        /// be called before OnCreateView has built the row.
        /// </summary>
        private ViewGroup                   _NotificationScreenshotShare;
        private ViewGroup                   _CloudStorage;
        private ViewGroup                   _Language;
        private ViewGroup                   _Stickers;
        private ViewGroup                   _Eula;
        private ViewGroup                   _PrivacyPolicy;
        private ViewGroup                   _FaqPage;
        /// <summary>
        /// This row and the Twitter row below are created only when the view model's ownership
        /// check returns false, so both fields can stay null.
        /// </summary>
        private ViewGroup                   _FacebookPage;
        private ViewGroup                   _TwitterPage;
        private ViewGroup                   _Feedback;
        private TextView                    _Logout;
        private TextView                    _VersionNumber;
        private View                        _ElvoraIcon;
        /// <summary>
        /// The auto-scroll in OnResume scrolls this view to the system settings header.
        /// </summary>
        private ScrollView                  _Scrollview;
        /// <summary>
        /// Kept so OnResume can read its laid-out Top position as the auto-scroll target.
        /// </summary>
        private View                        _SystemSettingsHeader;
        /// <summary>
        /// Set as a side effect of CreateSettingsItemView when the cloud storage row is built.
        /// OnResume shows or collapses it from the cloud notification flags.
        /// </summary>
        private ImageView                   _CloudRedDot;

        /// <summary>
        /// Order matters here: the view model has to exist before OnCreateView reads its strings,
        /// and the API client is built with this fragment as its connection callback so OnConnected
        /// runs after Connect succeeds.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);

            _ViewModel              = new SettingsViewModel();
            RegisterViewModel(_ViewModel);

            // FullUser lets the activity rotate to any orientation the sensor reports unless the
            // user has locked rotation. LogOut later replaces this value.
            Activity.RequestedOrientation = ScreenOrientation.FullUser;

            _GoogleApiClient        =  new GoogleApiClientBuilder(Activity)
                            .AddApi(WearableClass.Api)
                            .AddConnectionCallbacks(this)
                            .Build();

            // Connecting is asynchronous, so the wear editor row can only appear some time after
            // the list has already been shown.
            _GoogleApiClient.Connect(); // Will call GoogleApiClient.ConnectionCallbacks.onConnected()
        }

        /// <summary>
        /// Rows are appended to the details LinearLayout in display order under their headers.
        /// MyResultCallback inserts the wear row at child index 3, which relies on this order:
        /// index 0 is the account header, 1 is the profile row and 2 is the accounts row, so the
        /// new row lands just before the contacts header.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
        {       
            // Inflated with no parent. The footer and every row are built the same way and then
            // added to the details container.
            View v                      = inflater.Inflate(Resource.Layout.component_settings, null);

            _Scrollview                 = v.FindViewById<ScrollView>(Resource.Id.scrollview);
            LinearLayout li             = v.FindViewById<LinearLayout>(Resource.Id.details);

            // ACCOUNT MANAGEMENT
            li.AddView(CreateSettingsHeaderView(inflater, _ViewModel.LocalizedAccountManagement));

            // Passing true shows the row's indicator icon. The rows that pass false get that icon
            // hidden and its width set to zero.
            _Profile                    = CreateSettingsItemView(inflater, _ViewModel.LocalizedMyProfile, true);

            // Each handler attached in this method is a named method rather than a lambda, so
            // OnDestroyView can remove it with -= and the same reference.
            _Profile.Click                      += Profile;
            li.AddView(_Profile);

            _Accounts                   = CreateSettingsItemView(inflater, _ViewModel.LocalizedConnectedAccounts, true);

            _Accounts.Click                     += Accounts;
            li.AddView(_Accounts);

            // MANAGE CONTACTS
            li.AddView(CreateSettingsHeaderView(inflater, _ViewModel.LocalizedManageFriends));

            _HiddenContacts             = CreateSettingsItemView(inflater, _ViewModel.LocalizedHiddenUsers, true);

            _HiddenContacts.Click               += Unpin;
            li.AddView(_HiddenContacts);

            _BlockedAccounts            = CreateSettingsItemView(inflater, _ViewModel.LocalizedBlockedUsers, true);

            _BlockedAccounts.Click              += Blocked;
            li.AddView(_BlockedAccounts);

            // NOTIFICATIONS
            li.AddView(CreateSettingsHeaderView(inflater, _ViewModel.LocalizedNotifications));

            // The notification rows pass no subtitle at creation. OnResume fills their
            // descriptions through SetBuzzFrequencyTextView, SetProviderTextView and
            // SetNotificationScreenshotShareTextView.
            _NotificationFrequency      = CreateSettingsItemView(inflater, _ViewModel.LocalizedNotiFrequency, false);

            _NotificationFrequency.Click        += NotificationFrequency;
            li.AddView(_NotificationFrequency);

            _NotificationStyle          = CreateSettingsItemView(inflater, _ViewModel.LocalizedNotiStyle, false);

            _NotificationStyle.Click            += ConfigureSoundAndVibrate;
            li.AddView(_NotificationStyle);

            _NotificationProvider       = CreateSettingsItemView(inflater, _ViewModel.LocalizedNotiProvider, false);

            _NotificationProvider.Click         += NotificationProvider;
            li.AddView(_NotificationProvider);

            _NotificationScreenshotShare       = CreateSettingsItemView(inflater, _ViewModel.LocalizedNotiScreenshotShare, false);

            _NotificationScreenshotShare.Click         += NotificationScreenshotShare;
            li.AddView(_NotificationScreenshotShare);

            // SYSTEM SETTINGS
            _SystemSettingsHeader = CreateSettingsHeaderView(inflater, _ViewModel.LocalizedSystemSettings);
            // Stored in a field so that OnResume can scroll to this header's position.
            li.AddView(_SystemSettingsHeader);

            // if the red dot notification or red dot data usage warning notification is received, display red dot
            bool redDotNotify = (CloudNotificationViewModel.IsEnableRedDot || CloudNotificationViewModel.IsEnableRedDotDataUsageWarning);
            // The subtitle is the current cloud provider name, and highlight turns on the red dot
            // when either cloud red-dot flag is set. Because this title equals
            // LocalizedCloudStorage, the factory also stores this row's highlight view in
            // _CloudRedDot for OnResume.
            _CloudStorage               = CreateSettingsItemView(inflater, _ViewModel.LocalizedCloudStorage, true, CloudProvider.Configuration.Provider, redDotNotify);

            _CloudStorage.Click                 += CloudStorage;
            li.AddView(_CloudStorage);

            // The subtitle shows the current language.
            _Language                   = CreateSettingsItemView(inflater, _ViewModel.LocalizedLanguage, false,  LanguageManager.CurrentLanguage);

            _Language.Click                     += SetLanguage;
            // The row is still added and its handler attached even when the China check below sets
            // it to Gone, so the field is never null and OnDestroyView can unhook it
            // unconditionally.
            li.AddView(_Language);

            // hide the language bar for China mainland
            if (PlatformUtils.IsChina)
                _Language.Visibility            = ViewStates.Gone;

            // Stickers is the last row in the system settings section, so it sits just before the
            // about section header.
            _Stickers                   = CreateSettingsItemView(inflater, _ViewModel.LocalizedStickers, true);
            _Stickers.Click                     += Stickers;
            li.AddView(_Stickers);

            // ABOUT ELVORA
            li.AddView(CreateSettingsHeaderView(inflater, _ViewModel.LocalizedAboutElvora));

            _Eula                       = CreateSettingsItemView(inflater, _ViewModel.LocalizedEula, true);

            _Eula.Click                         += ShowEula;
            li.AddView(_Eula);

            _PrivacyPolicy              = CreateSettingsItemView(inflater, _ViewModel.LocalizedPrivacyPolicy, true);

            _PrivacyPolicy.Click                += ShowPrivacy;
            li.AddView(_PrivacyPolicy);

            _FaqPage                    = CreateSettingsItemView(inflater, _ViewModel.LocalizedFaqElvora, true);
            _FaqPage.Click                     += ShowFaq;
            li.AddView(_FaqPage);

            // No Facebook and Twitter Page for Galvorio owned devices
            if (!_ViewModel.OwnedGalvorio())
            {
                // These rows are the only ones in the list that can be missing, which is why
                // OnDestroyView leaves them alone.
                _FacebookPage               = CreateSettingsItemView(inflater, _ViewModel.LocalizedFacebookElvora, true);

                _FacebookPage.Click                += ShowFacebook;
                li.AddView(_FacebookPage);

                _TwitterPage                = CreateSettingsItemView(inflater, _ViewModel.LocalizedTwitterElvora, true);

                _TwitterPage.Click                 += ShowTwitter;
                li.AddView(_TwitterPage);
            }

            // FOOTER
            _Feedback                   = CreateSettingsItemView(inflater, _ViewModel.LocalizedFeedback, false);

            // The feedback row goes after the about links and before the footer.
            _Feedback.Click                     += OnClickFeedback;
            li.AddView(_Feedback);


            // footer
            View f                      = inflater.Inflate(Resource.Layout.component_settings_footer, null);

            // The footer comes from a separate layout. It holds the logout text, the version label
            // and value, and the icon that has the hidden developer gestures.
            _Logout                     = f.FindViewById<TextView>(Resource.Id.logout);
            _Logout.Text                = _ViewModel.LocalizedLogout;
            _Logout.Click               += LogOut;

            TextView versionText = f.FindViewById<TextView>(Resource.Id.version_number_text);
            versionText.Text = _ViewModel.LocalizedVersionNumber;
            _VersionNumber              = f.FindViewById<TextView>(Resource.Id.version_number);

            // Reads the installed package's version name. Flags 0 asks for no extra package
            // details.
            _VersionNumber.Text         = Activity.PackageManager.GetPackageInfo(Activity.PackageName, 0).VersionName;

            _ElvoraIcon                  = f.FindViewById<View>(Resource.Id.elvora_icon);
            // Long-pressing the icon opens the view model's developer options, and QRSignin is
            // passed in as a callback.
            _ElvoraIcon.LongClick += SetAppAccess;
            // The async lambda contains no await, so LogCrash runs synchronously on the click. The
            // lambda is anonymous and is never unhooked.
            _ElvoraIcon.Click            += async (o,e) =>
            {
                _ViewModel.LogCrash(this);
            };

            // The footer is the last child of the details list.
            li.AddView(f);
            return v;
        }

        /// <summary>
        /// The feedback flow can finish after the user has left this screen. The IsAdded check
        /// stops the callback before it casts Activity once the fragment is detached. The host
        /// activity must implement FeedListFragment.IFeedListHandler, otherwise the cast throws
        /// InvalidCastException.
        /// </summary>
        private void OnClickFeedback(object sender, EventArgs e)
        {
            _ViewModel.PromptForFeedback(this, (feedId)=>
            {
                if (!IsAdded)
                    return;

                ((FeedListFragment.IFeedListHandler)Activity).FeedSelected(feedId);
            });
        }

        /// <summary>
        /// Receives the asynchronous result of the connected-nodes query. It holds the fragment so
        /// it can reach the fragment's view, its row factory and the _WearEditor field.
        /// </summary>
        private class MyResultCallback : Java.Lang.Object, Android.Gms.Common.Apis.IResultCallback
        {
            private SettingsFragment _SettingsFragment;


            public MyResultCallback(SettingsFragment settingsFragment)
            {
                _SettingsFragment = settingsFragment;
            }

            public void OnResult(Java.Lang.Object result)
            {
                // JavaCast turns the generic Java result object into the node-API result interface
                // so that its Nodes list can be read.
                INodeApiGetConnectedNodesResult       r = Android.Runtime.Extensions.JavaCast<INodeApiGetConnectedNodesResult>(result);
                // A null or empty node list means no wearable is connected, and then the list
                // stays unchanged.
                if (r.Nodes != null && r.Nodes.Count > 0)
                {
                    // Looks up the same details container that OnCreateView filled.
                    LinearLayout li                 = _SettingsFragment.View.FindViewById<LinearLayout>(Resource.Id.details);
                    // The title goes through the translation catalog, and the row shows the
                    // navigation indicator like the other screen-opening rows.
                    _SettingsFragment._WearEditor   = _SettingsFragment.CreateSettingsItemView(_SettingsFragment.Activity.LayoutInflater, Vernacular.Catalog.GetString("Android Wear Editor"), true);
                    // Index 3 places the row right after the accounts row, inside the account
                    // management section.
                    li.AddView(_SettingsFragment._WearEditor, 3);
                    _SettingsFragment._WearEditor.Click += _SettingsFragment.OpenWearableTextEdit;
                }
            }
        }


        /// <summary>
        /// Runs after Connect in OnCreate succeeds. The node query is also asynchronous and
        /// delivers its result to MyResultCallback.
        /// </summary>
        public void OnConnected(Android.OS.Bundle connectionHint)
        {
            Android.Gms.Common.Apis.IPendingResult result = WearableClass.NodeApi.GetConnectedNodes(_GoogleApiClient);
            result.SetResultCallback(new MyResultCallback(this));
        }


        /// <summary>
        /// A suspended connection is ignored, and a wear row that has already been added stays in
        /// place.
        /// </summary>
        public void OnConnectionSuspended(int cause)
        {
        }

        public void OnConnectionFailed(Android.Gms.Common.ConnectionResult result)
        {
        }



        /// <summary>
        /// Disconnect pairs with the Connect call in OnCreate, so the client stays alive across
        /// view re-creation.
        /// </summary>
        public override void OnDestroy()
        {
            base.OnDestroy();
            _GoogleApiClient.Disconnect();
        }


        /// <summary>
        /// Removes the row handlers before the view hierarchy is released, using the same method
        /// references that OnCreateView attached. The optional wear row is unhooked only if the
        /// node callback created it.
        /// </summary>
        public override void OnDestroyView()
        {
            base.OnDestroyView();

            _Profile.Click                      -= Profile;
            _Accounts.Click                     -= Accounts;
            _HiddenContacts.Click               -= Unpin;
            _BlockedAccounts.Click              -= Blocked;
            _NotificationFrequency.Click        -= NotificationFrequency;
            _NotificationStyle.Click            -= ConfigureSoundAndVibrate;
            _NotificationProvider.Click         -= NotificationProvider;
            _CloudStorage.Click                 -= CloudStorage;
            _Language.Click                     -= SetLanguage;
            _Stickers.Click                     -= Stickers;
            _Eula.Click                         -= ShowEula;
            _PrivacyPolicy.Click                -= ShowPrivacy;

            _Logout.Click                       -= LogOut;
            _ElvoraIcon.LongClick                -= SetAppAccess;

            if (_WearEditor != null)
                _WearEditor.Click                   -= OpenWearableTextEdit;
        }

        /// <summary>
        /// Opens the wearable editor with the same slide-in animation used by the other navigation
        /// rows.
        /// </summary>
        public void OpenWearableTextEdit(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(WearableEditorActivity));
            Activity.OverridePendingTransition(Resource.Animation.right_to_left, Resource.Animation.stay);
        }

        /// <summary>
        /// Reads the pushProvider string from the default preferences and shows its localized name.
        /// When no provider is stored or the value matches none of the cases, the label falls back
        /// by region. For example, a device in China with nothing stored shows the Baidu label, and
        /// any other device shows Google.
        /// </summary>
        public void SetProviderTextView()
        {
            var pushProviderText            = _NotificationProvider.FindViewById<TextView>(Resource.Id.description);

            var prefs                       = AppPreferences.Load();
            switch (prefs.Get<string>("pushProvider", String.Empty))
            {
                case "Google":
                    pushProviderText.Text   = Vernacular.Catalog.GetString("Google");
                    break;
                case "Baidu":
                    pushProviderText.Text   = Vernacular.Catalog.GetString("Baidu");
                    break;
                case "Amazon":
                    pushProviderText.Text   = Vernacular.Catalog.GetString("Amazon");
                    break;
                default:
                {
                    if (PlatformUtils.IsChina)
                        pushProviderText.Text = Vernacular.Catalog.GetString("Baidu");
                    else
                        pushProviderText.Text = Vernacular.Catalog.GetString("Google");
                    break;
                }
            }
        }

        /// <summary>
        /// Skips silently if the row has not been built yet. The update is wrapped in
        /// DispatchAdapter.Invoke because this method is also called from the dialog task
        /// continuations in NotificationScreenshotShare.
        /// </summary>
        public void SetNotificationScreenshotShareTextView()
        {
            if (_NotificationScreenshotShare == null)
                return;

            new DispatchAdapter().Invoke(() =>
            {
                var screenshotTextView = _NotificationScreenshotShare.FindViewById<TextView>(Resource.Id.description);
                var prefs = AppPreferences.Load();
                // The flag defaults to false, so a setting that was never stored shows as
                // Disabled.
                if (prefs.Get<bool>("ScreenshotShareNotification", false))
                    screenshotTextView.Text = Vernacular.Catalog.GetString("Enabled");
                else
                    screenshotTextView.Text = Vernacular.Catalog.GetString("Disabled");
            });
        }

        /// <summary>
        /// Maps the integer stored under BuzzFrequency in the notifications preferences to a label.
        /// When the key is missing, the fallback 60 goes through the same switch. Any value that
        /// equals none of the six NotificationState constants blanks the subtitle.
        /// </summary>
        public void SetBuzzFrequencyTextView()
        {
            var frequencyBuzzText           = _NotificationFrequency.FindViewById<TextView>(Resource.Id.description);

            var prefs                       = AppPreferences.Load("notifications");
            switch (prefs.Get<int>("BuzzFrequency", 60))
            {
                case NotificationState.BuzzFrequencyAll:
                    // The second argument to GetString is extra context for translators, not
                    // displayed text.
                    frequencyBuzzText.Text  = Vernacular.Catalog.GetString("Message", "https://translations.example/translation/2014_June_V1/FeedListActivity_1199.jpg");
                    break;
                case NotificationState.BuzzFrequencyOneMinute:
                    frequencyBuzzText.Text  = Vernacular.Catalog.GetString("1 minute", "https://translations.example/translation/2014_June_V1/FeedListActivity_1200.jpg");
                    break;
                case NotificationState.BuzzFrequencyThreeMinutes:
                    frequencyBuzzText.Text  = Vernacular.Catalog.GetString("3 minutes", "https://translations.example/translation/2014_June_V1/FeedListActivity_1201.jpg");
                    break;
                case NotificationState.BuzzFrequencyFifteenMinutes:
                    frequencyBuzzText.Text  = Vernacular.Catalog.GetString("15 minutes", "https://translations.example/translation/2014_June_V1/FeedListActivity_1202.jpg");
                    break;
                case NotificationState.BuzzFrequencyOneHour:
                    frequencyBuzzText.Text  = Vernacular.Catalog.GetString("1 hour", "https://translations.example/translation/2014_June_V1/FeedListActivity_1203.jpg");
                    break;
                case NotificationState.BuzzFrequencyOneDay:
                    frequencyBuzzText.Text  = Vernacular.Catalog.GetString("1 day", "https://translations.example/translation/2014_June_V1/FeedListActivity_1203.jpg");
                    break;
                default:
                    frequencyBuzzText.Text   = String.Empty;
                    break;

            }
        }

        /// <summary>
        /// Every dynamic subtitle is rebuilt each time the screen resumes, so values changed
        /// elsewhere appear when the user returns here.
        /// </summary>
        public override void OnResume ()
        {
            base.OnResume ();

            // WORKAROUND: Pressing the "elvora" button in the bottom menu to get back to feed list while on Settings causes problems with the Settings Menu disappearing.
            Activity.InvalidateOptionsMenu();

            // Overwrites the provider name that was set when the row was created, in case it has
            // changed since then.
            var cloudText                   = _CloudStorage.FindViewById<TextView>(Resource.Id.description);
            cloudText.Text                  = CloudProvider.Configuration.Provider;
                
            SetBuzzFrequencyTextView();
            SetProviderTextView();
            SetNotificationScreenshotShareTextView();

            // This uses the same two flags as OnCreateView, so the dot state is re-evaluated on
            // every resume.
            if (CloudNotificationViewModel.IsEnableRedDot || CloudNotificationViewModel.IsEnableRedDotDataUsageWarning)
            {
                if(_CloudRedDot != null)
                    _CloudRedDot.Visibility = ViewStates.Visible;

                // Post defers the scroll until after the pending layout pass, so
                // _SystemSettingsHeader.Top holds its laid-out position rather than a value from
                // before layout. The flag is cleared inside the posted action, so the auto-scroll
                // happens once per request.
                if (CloudNotificationViewModel.IsEnableRedDotAutoScroll) //enable auto-scroll down if redDot from Profile on banner
                {
                    _Scrollview.Post(() =>
                    {
                        _Scrollview.SmoothScrollTo(0, _SystemSettingsHeader.Top);
                        CloudNotificationViewModel.IsEnableRedDotAutoScroll = false; //When we enable auto-scrolldown when launch coud storage each time, we should disable it after scrolling down.
                    });
                }
            }
            else
            {
                // The width is set to zero as well as making the dot invisible, so it keeps no
                // horizontal space, just as CreateSettingsItemView collapses unused icons.
                if (_CloudRedDot != null)
                {
                    _CloudRedDot.Visibility     = ViewStates.Invisible;
                    _CloudRedDot.LayoutParameters.Width = 0;
                }
            }
        }


        /// <summary>
        /// Request code passed to GetErrorDialog in ReportPushRegistrationFailure. OnActivityResult
        /// recognizes the Play Services resolution result by comparing against it.
        /// </summary>
        private const int RequestPlayService = 13;

        /// <summary>
        /// When the Play Services resolution activity returns, push registration is retried only if
        /// Google push is the active interface and Play Services now reports Success. Every other
        /// request code is passed to the base implementation.
        /// </summary>
        public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
        {
            if (requestCode == RequestPlayService)
            {
                if (PushUtils.CurrentPushInterface is GooglePushInterface)
                {
                    // The returned result of this activity: http://developer.android.com/reference/android/app/Activity.html#onActivityResult(int, int, android.content.Intent)
                    if (GooglePlayServicesUtil.IsGooglePlayServicesAvailable(Activity) == ConnectionResult.Success)
                    {
                        // Unregisters before registering again, so the retry starts from a clean
                        // registration. Exceptions from the registration task are ignored.
                        PushUtils.TryUnregisterForPush();
                        ExceptionSupport.IgnoreExceptions(PushUtils.RegisterForPush());
                    }
                }
            }
            else
            {
                base.OnActivityResult(requestCode, resultCode, data);
            }
        }

        /// <summary>
        /// Inflates one row and sets its title and subtitle. An indicator or highlight icon that is
        /// not wanted is made invisible and its width zeroed, so it keeps no space in the row. The
        /// subtitle defaults to an empty string and the highlight to false.
        /// </summary>
        private ViewGroup CreateSettingsItemView(LayoutInflater inflater, string title, bool indicator, string subtitle = "", bool highlight = false)
        {
            ViewGroup item              = (ViewGroup)inflater.Inflate(Resource.Layout.component_settings_item, null);

            var titleText               = item.FindViewById<TextView>(Resource.Id.title);
            var subtitleText            = item.FindViewById<TextView>(Resource.Id.description);
            var indicatorView           = item.FindViewById<ImageView>(Resource.Id.indicator);
            var highlightView           = item.FindViewById<ImageView>(Resource.Id.highlight);

            titleText.Text              = title;
            subtitleText.Text           = subtitle;

            if (indicator)
                indicatorView.Visibility = ViewStates.Visible;
            else
            {
                indicatorView.Visibility = ViewStates.Invisible;
                // Changing the width on the existing LayoutParameters object is enough here,
                // because the row has not been laid out yet when this runs.
                indicatorView.LayoutParameters.Width = 0;
            }

            if (highlight)
                highlightView.Visibility = ViewStates.Visible;
            else
            {
                highlightView.Visibility = ViewStates.Invisible;
                highlightView.LayoutParameters.Width = 0;
            }

            // The red dot is matched by comparing title text, so the cloud storage row is
            // recognized by its localized title and its highlight view kept in _CloudRedDot for
            // OnResume.
            if (title == _ViewModel.LocalizedCloudStorage)
                _CloudRedDot = highlightView; //get the high_light view (red dot)

            return item;
        }

        /// <summary>
        /// Headers are plain title rows without click handlers, so OnDestroyView has nothing to
        /// unhook for them.
        /// </summary>
        private ViewGroup CreateSettingsHeaderView(LayoutInflater inflater, string title)
        {
            ViewGroup header            = (ViewGroup)inflater.Inflate(Resource.Layout.component_settings_header, null);

            var titleText               = header.FindViewById<TextView>(Resource.Id.title);

            titleText.Text              = title;

            return header;
        }

        /// <summary>
        /// Left empty; the dialogs read spinner positions only when Done is pressed.
        /// </summary>
        public void OnItemSelected(AdapterView parent, View view, int pos, long id)
        {
        }

        public void OnNothingSelected(AdapterView parent)
        {
        }

        /// <summary>
        /// Shows a spinner dialog for how often notifications buzz. The stored value is mapped to a
        /// spinner position, and on Done the position is mapped back to a NotificationState
        /// constant, saved, and shown on the row. For example, a stored BuzzFrequencyThreeMinutes
        /// selects position 2, and pressing Done on position 2 writes BuzzFrequencyThreeMinutes
        /// back.
        /// </summary>
        public void NotificationFrequency(object sender, EventArgs e)
        {
            var items = new Dictionary<int, string> {
                    { 0, Vernacular.Catalog.GetString("Message", "https://translations.example/translation/2014_June_V1/FeedListActivity_1199.jpg")        },
                    { 1, Vernacular.Catalog.GetString("1 minute", "https://translations.example/translation/2014_June_V1/FeedListActivity_1200.jpg")          },
                    { 2, Vernacular.Catalog.GetString("3 minutes", "https://translations.example/translation/2014_June_V1/FeedListActivity_1201.jpg")        },
                    { 3, Vernacular.Catalog.GetString("15 minutes", "https://translations.example/translation/2014_June_V1/FeedListActivity_1202.jpg")       },
                    { 4, Vernacular.Catalog.GetString("1 hour", "https://translations.example/translation/2014_June_V1/FeedListActivity_1203.jpg")             },
                };

            var inverse_items = items.ToDictionary(p => p.Value, p => p.Key);
            // The spinner positions are the order of the map's values, and both switch statements
            // below assume position n shows the label with key n.
            var choices = items.Values.ToList();

            if (choices.Count == 0)
            {
                PlatformTasks.AlertDialog(this, _ViewModel.LocalizedError, _ViewModel.LocalizedNoAlertFrequencyOptions, null);
                return;
            }

            var view = Activity.LayoutInflater.Inflate(Resource.Layout.component_frequency, null);

            var spinner = view.FindViewById<Spinner>(Resource.Id.spinner);

            // The adapter displays the plain list of labels, so a selected position is an index
            // into choices.
            var adapter = StringArraySpinnerAdapter.Create(Activity, Resource.Layout.component_spinner_item, choices);
            adapter.SetDropDownViewResource(Resource.Layout.component_spinner_dropdown_item);
            spinner.Adapter = adapter;

            var prefs = AppPreferences.Load("notifications");
            // When nothing is stored, this switch falls back to BuzzFrequencyOneMinute. A stored
            // value that matches no case leaves the spinner on its first item.
            switch (prefs.Get<int>("BuzzFrequency", NotificationState.BuzzFrequencyOneMinute))
            {
                case NotificationState.BuzzFrequencyAll:
                    spinner.SetSelection(0);
                    break;

                case NotificationState.BuzzFrequencyOneMinute:
                    spinner.SetSelection(1);
                    break;

                case NotificationState.BuzzFrequencyThreeMinutes:
                    spinner.SetSelection(2);
                    break;

                case NotificationState.BuzzFrequencyFifteenMinutes:
                    spinner.SetSelection(3);
                    break;

                case NotificationState.BuzzFrequencyOneHour:
                    spinner.SetSelection(4);
                    break;
            
                case NotificationState.BuzzFrequencyOneDay:
                    spinner.SetSelection(5);
                    break;
            }

            var builder = new AlertDialog.Builder(Activity);
            builder.SetTitle(_ViewModel.LocalizedNotiFrequency);
            builder.SetView(view);
            builder.SetMessage(_ViewModel.LocalizedElvoraWillBuzzYouOncePer);
            // Nothing is saved until Done is pressed. Closing the dialog any other way keeps the
            // previous frequency.
            builder.SetPositiveButton(Vernacular.Catalog.GetString("Done", "https://translations.example/translation/2014_June_V1/FeedListActivity_1117.jpg"), (o, a) =>
            {
                switch (spinner.SelectedItemPosition)
                {
                    case 0:
                        // Reading InstanceTask.Result blocks the UI thread until the
                        // NotificationState instance task has completed.
                        NotificationState.InstanceTask.Result.BuzzFrequency = NotificationState.BuzzFrequencyAll;
                        break;

                    case 1:
                        NotificationState.InstanceTask.Result.BuzzFrequency = NotificationState.BuzzFrequencyOneMinute;
                        break;

                    case 2:
                        NotificationState.InstanceTask.Result.BuzzFrequency = NotificationState.BuzzFrequencyThreeMinutes;
                        break;

                    case 3:
                        NotificationState.InstanceTask.Result.BuzzFrequency = NotificationState.BuzzFrequencyFifteenMinutes;
                        break;

                    case 4:
                        NotificationState.InstanceTask.Result.BuzzFrequency = NotificationState.BuzzFrequencyOneHour;
                        break;

                    case 5:
                        NotificationState.InstanceTask.Result.BuzzFrequency = NotificationState.BuzzFrequencyOneDay;
                        break;
                }

                // Saves the value just assigned in memory, so NotificationState and the stored
                // preference agree. SetBuzzFrequencyTextView then reads it back from the
                // preferences.
                AppPreferences.Load("notifications").Edit().Set<int>("BuzzFrequency", NotificationState.InstanceTask.Result.BuzzFrequency).Save();

                SetBuzzFrequencyTextView();

                ((Dialog)o).Dismiss();
            });

            var dialog = builder.Create();
            dialog.Show();      
        }

        /// <summary>
        /// Seeds three checkboxes from the NotificationState instance. Done copies all three back,
        /// and Cancel or a back press leaves the state unchanged. Nothing is written to preferences
        /// directly here.
        /// </summary>
        public void ConfigureSoundAndVibrate(object sender, EventArgs args)
        {
            View v                                  = Activity.LayoutInflater.Inflate(Resource.Layout.component_notification_style, null);

            var flashScreenCheckbox                 = v.FindViewById<CheckBox>(Resource.Id.notifyFlashScreen);
            flashScreenCheckbox.SetText(Vernacular.Catalog.GetString("Wake up screen", "https://translations.example/translation/2014_June_V1/FeedListActivity_1099.jpg"),TextView.BufferType.Normal);
            flashScreenCheckbox.SetTextColor(Android.Graphics.Color.Black);
            flashScreenCheckbox.Checked             = NotificationState.InstanceTask.Result.FlashScreen;

            var soundCheckbox                       = v.FindViewById<CheckBox>(Resource.Id.notifyWithSound);
            soundCheckbox.SetText(Vernacular.Catalog.GetString("Sound enabled", "https://translations.example/translation/2014_June_V1/FeedListActivity_1104.jpg"),TextView.BufferType.Normal);
            soundCheckbox.SetTextColor(Android.Graphics.Color.Black);
            soundCheckbox.Checked                   = NotificationState.InstanceTask.Result.Sound;

            var vibrateCheckbox                     = v.FindViewById<CheckBox>(Resource.Id.notifyWithVibrate);
            vibrateCheckbox.SetText(Vernacular.Catalog.GetString("Vibrate enabled"),TextView.BufferType.Normal);
            vibrateCheckbox.SetTextColor(Android.Graphics.Color.Black);
            vibrateCheckbox.Checked                 = NotificationState.InstanceTask.Result.Vibrate;

            // HasVibrator exists only from Honeycomb onward, so the version test comes first and
            // keeps the call off older devices. Those older devices always see the vibrate
            // checkbox.
            if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb &&
                !((Vibrator)Activity.GetSystemService(Context.VibratorService)).HasVibrator)
            {
                vibrateCheckbox.Visibility          = ViewStates.Gone;
            }

            var builder                             = new AlertDialog.Builder(Activity);
            builder.SetTitle(_ViewModel.LocalizedNotiStyle);
            builder.SetView(v);
            builder.SetCancelable(true);

            builder.SetPositiveButton(Vernacular.Catalog.GetString("Done"), (o, e) =>
            {
                NotificationState.InstanceTask.Result.FlashScreen    = flashScreenCheckbox.Checked;
                // A hidden vibrate checkbox keeps the value it was seeded with, so Done writes the
                // existing setting back unchanged.
                NotificationState.InstanceTask.Result.Vibrate    = vibrateCheckbox.Checked;
                NotificationState.InstanceTask.Result.Sound      = soundCheckbox.Checked;

                ((Dialog)o).Dismiss();
            });

            builder.SetNegativeButton(Vernacular.Catalog.GetString("Cancel"), (o, e) => 
            {
                ((Dialog)o).Dismiss();
            });

            var dialog                              = builder.Create();
            dialog.Show();
        }

        /// <summary>
        /// Lists only the providers that can work on this device. Google is offered outside China
        /// when GCM is available, and Baidu whenever its check passes. A device in China with Baidu
        /// available therefore sees a single choice. If the list is empty, an error alert is shown
        /// instead.
        /// </summary>
        public void NotificationProvider(object sender, EventArgs args)
        {
            var choice                              = new List<string>();

            var items = new Dictionary<PushProvider, string> {
                    { PushProvider.Google,           Vernacular.Catalog.GetString("Google", "https://translations.example/translation/2014_June_V1/FeedListActivity_1408.jpg")   },
                    { PushProvider.Baidu,            Vernacular.Catalog.GetString("Baidu", "Baidu is a Chinese company that offers cloud storage, maps, search, and more. Think Google.; https://translations.example/translation/2014_June_V1/FeedListActivity_1410.jpg")    },
                };

            // Maps labels back to providers, so the label chosen in the spinner becomes a
            // PushProvider value on Done.
            var inverse_items = items.ToDictionary(p => p.Value, p => p.Key);

            if (!PlatformUtils.IsChina && PushUtils.IsGcmAvailable(Activity))
                choice.Add(items[PushProvider.Google]);

            if (PushUtils.IsBaiduAvailable(Activity))
                choice.Add(items[PushProvider.Baidu]);

            if (choice.Count == 0)
            {
                PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Error"), Vernacular.Catalog.GetString("No push notification providers are available"), null);
                return;
            }

            var v                               = Activity.LayoutInflater.Inflate(Resource.Layout.component_pushprovider, null);

            var spinner                         = v.FindViewById<Spinner>(Resource.Id.spinner);

            var adapter                         = StringArraySpinnerAdapter.Create(Activity, Resource.Layout.component_spinner_item, choice);
            adapter.SetDropDownViewResource(Resource.Layout.component_spinner_dropdown_item);
            spinner.Adapter                     = adapter;

            // Stays 0, the first available provider, when nothing is stored or the stored text
            // does not parse as a PushProvider name.
            var index                           = 0;

            var prefs                           = AppPreferences.Load();
            var loaded                          = prefs.Get<string>("pushProvider", null);

            PushProvider item;
            if (Enum.TryParse<PushProvider>(loaded, out item))
            {
                index                           = choice.IndexOf(items[item]);
            }

            spinner.SetSelection(index);

            var builder                         = new AlertDialog.Builder(Activity);
            builder.SetTitle(Vernacular.Catalog.GetString("Notification provider"));
            builder.SetView(v);
            builder.SetMessage(Vernacular.Catalog.GetString("Deliver notifications using", "https://translations.example/translation/2014_June_V1/FeedListActivity_1441.jpg"));
            builder.SetPositiveButton(Vernacular.Catalog.GetString("Done"), (o, a) =>
            {
                // The dialog closes right away while a progress dialog covers the background work:
                // unregister, save the provider, refresh the row, then finish the progress dialog
                // by completing its task.
                var tcs = PlatformTasks.ProgressDialog(this, string.Empty, Vernacular.Catalog.GetString("Changing notification provider..."), false);
                ExceptionSupport.IgnoreExceptions(Task.Run(() =>
                {
                    PushUtils.TryUnregisterForPush();

                    // Saves the enum name produced by ToString, which is the form
                    // SetProviderTextView's switch and the Enum.TryParse above both read back.
                    AppPreferences.Load().Edit().Set<string>("pushProvider", inverse_items[choice[spinner.SelectedItemPosition]].ToString()).Save();

                    // Wrapped in DispatchAdapter.Invoke because this runs inside Task.Run, not in
                    // the click handler.
                    new DispatchAdapter().Invoke(() =>
                    {
                        SetProviderTextView();
                    });

                    tcs.TrySetResult(true);

                    // Runs last, after the new provider is saved, so the registration it triggers
                    // uses the provider just chosen.
                    ReportPushRegistrationFailure();
                }));

                ((Dialog)o).Dismiss();
            });

            var dialog = builder.Create();
            dialog.Show();          
        }

        /// <summary>
        /// Toggles the screenshot-share notifications after a confirmation dialog. The current
        /// preference decides whether the dialog offers to disable or enable. On confirmation the
        /// observer service is stopped or started, the new flag is saved, and the row label is
        /// refreshed. If the user cancels, nothing changes.
        /// </summary>
        public void NotificationScreenshotShare(object sender, EventArgs args)
        {
            var prefs                       = AppPreferences.Load();
            if (prefs.Get<bool> ("ScreenshotShareNotification", false))
            {
                PlatformTasks.ConfirmationDialog (this, Vernacular.Catalog.GetString ("Disable Notifications"), Vernacular.Catalog.GetString ("Do you want to disable Elvora notifications offering to share your screenshots?"), 
                "Cancel", "OK").ContinueWith (task => {
                    // The continuation does its work only when the confirmation task returns true.
                    if (task.Result) 
                    {
                        GA.TrackEvent (GA.Category.SettingsFragment, GA.Action.DisableScreenshotNotification);
                        Activity.StopService(new Intent(Activity, typeof(ScreenshotObserverService)));
                        prefs.Edit ().Set<bool> ("ScreenshotShareNotification", false).Save ();
                        SetNotificationScreenshotShareTextView ();
                    }
                });
            }
            else
            {
                PlatformTasks.ConfirmationDialog (this, Vernacular.Catalog.GetString ("Enable Notifications"), Vernacular.Catalog.GetString ("Do you want to enable Elvora notifications offering to share your screenshots?"),
                "Cancel", "OK").ContinueWith (task => {
                    if (task.Result) 
                    {
                        GA.TrackEvent (GA.Category.SettingsFragment, GA.Action.EnableScreenshotNotification);
                        Activity.StartService(new Intent(Activity, typeof(ScreenshotObserverService)));
                        prefs.Edit ().Set<bool> ("ScreenshotShareNotification", true).Save ();
                        SetNotificationScreenshotShareTextView ();
                    }
                });
            }
        }

        /// <summary>
        /// Lets the user pick a map service provider. The available providers are keyed by
        /// provider, a second map keys them by display text, and the spinner shows those display
        /// texts.
        /// </summary>
        public void MapProvider()
        {
            var items                               = DroidMapServiceUtils.GetAvailableServiceProviders(Activity).ToDictionary(item => item.Provider);
            var inverse_items                       = items.Values.ToDictionary(item => item.DisplayText);
            var choices                             = inverse_items.Keys.ToList();

            if (choices.Count == 0)
            {
                PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Error"), Vernacular.Catalog.GetString("No map service providers are available", "https://translations.example/translation/2014_June_V1/FeedListActivity_878.jpg"), null);
                return;
            }

            var v                                   = Activity.LayoutInflater.Inflate(Resource.Layout.component_mapprovider, null);

            var spinner                             = v.FindViewById<Spinner>(Resource.Id.spinner);

            var adapter                             = StringArraySpinnerAdapter.Create(Activity, Resource.Layout.component_spinner_item, choices);
            adapter.SetDropDownViewResource(Resource.Layout.component_spinner_dropdown_item);
            spinner.Adapter                         = adapter;

            var index                               = 0;

            var provider                            = default(MapServiceProvider);
            // Falls back to the platform default when no provider is saved.
            if (!MapServiceUtils.TryLoadFromPref(out provider))
                provider                            = DroidMapServiceUtils.DefaultProvider(Activity);

            if (items.ContainsKey(provider))
                index                               = choices.IndexOf(items[provider].DisplayText);
            else
            {
                index = -1;
            }

            // A saved provider that is not currently available gives -1, which is turned into 0.
            // For example, a saved provider missing from this device's list opens the dialog on
            // the first available choice.
            if (index == -1)
                index                               = 0;

            spinner.SetSelection(index);

            var builder                             = new AlertDialog.Builder(Activity);
            builder.SetTitle(Vernacular.Catalog.GetString("Map service provider", "Title of a popup that ask for which map providers (Google, Baidu, Amazon) for broadcasts here"));
            builder.SetView(v);
            builder.SetMessage(Vernacular.Catalog.GetString("Show maps using", "Message to a dropdown menu asking which map providers (Google, Baidu, Amazon) we should use for broadcasts here ; https://translations.example/translation/2014_June_V1/FeedListActivity_1731.jpg"));
            builder.SetPositiveButton(Vernacular.Catalog.GetString("Done"), (o, a) =>
            {
                ((Dialog)o).Dismiss();

                // The dialog is dismissed before saving. The selected label is turned back into
                // its provider through inverse_items.
                MapServiceUtils.SaveToPref(inverse_items[choices[spinner.SelectedItemPosition]].Provider);
            });

            var dialog = builder.Create();
            dialog.Show();          
        }

        /// <summary>
        /// Does nothing if the fragment is destroyed or a push error has already been shown,
        /// because DisplayedPushError is a shared flag on PushUtils. Otherwise it registers again.
        /// The continuation runs only when that registration task faults, and it sets the flag
        /// first so later calls stay silent.
        /// </summary>
        private void ReportPushRegistrationFailure()
        {
            if (IsDestroyed || PushUtils.DisplayedPushError)
                return;

            PushUtils.RegisterForPush().ContinueWith((t) =>
                {
                    PushUtils.DisplayedPushError = true;

                    // Display an error if there is no internet connection & Google Play Services is not available.
                    if (PushUtils.CurrentPushInterface is GooglePushInterface)
                    {
                        // A Google push failure is checked against Play Services availability. A
                        // non-success code gets the Play Services error dialog with
                        // RequestPlayService, so that resolving the problem leads back into
                        // OnActivityResult and a new registration.
                        int resultCode = GooglePlayServicesUtil.IsGooglePlayServicesAvailable(this.Activity);
                        if (resultCode != ConnectionResult.Success)
                        {
                            new DispatchAdapter().Invoke(()=>
                            {
                                Dialog dialog = GooglePlayServicesUtil.GetErrorDialog(resultCode, Activity, RequestPlayService, null);

                                // When GetErrorDialog returns no dialog, a text alert asking the
                                // user to check the Play Store and network is shown instead.
                                if (dialog != null)
                                    dialog.Show();
                                else
                                    ExceptionSupport.DieOnException(PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Google Play Services"), Vernacular.Catalog.GetString("Cannot register for push notifications.  Please make sure that you have the Play Store installed and that you are connected to the internet. Contact developer with details if this persists."), null));
                            });
                        }
                    }
                    else
                    {
                        // Non-Google providers get a generic connection message.
                        PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Error"), Vernacular.Catalog.GetString("Please check your internet connection and try again."), null);
                    }
                }, TaskContinuationOptions.OnlyOnFaulted);
        }




        /// <summary>
        /// Opens the same account management activity as the Accounts row, with the same
        /// transition.
        /// </summary>
        public void LaunchAccountManagement()
        {
            Activity.StartActivity(typeof(AccountManagementActivity));
            Activity.OverridePendingTransition(Resource.Animation.right_to_left, Resource.Animation.stay);
        }

        public void Profile(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(PersonalProfileActivity));
            Activity.OverridePendingTransition(Resource.Animation.right_to_left, Resource.Animation.stay);
        }

        public void Accounts(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(AccountManagementActivity));
            Activity.OverridePendingTransition(Resource.Animation.right_to_left, Resource.Animation.stay);
        }

        /// <summary>
        /// Scans a QR code and passes its text to the view model's sign-in. A null result from Scan
        /// does nothing. Any exception from scanning is caught and dropped, and failures from the
        /// sign-in task are ignored. This is async void, so the caller never waits for it.
        /// SetAppAccess passes it to the developer options as a callback.
        /// </summary>
        public async void QRSignin()
        {
            var scanner                     = new MobileBarcodeScanner(Activity);
            var options                     = new MobileBarcodeScanningOptions();

            try
            {
                var result = await scanner.Scan(options);

                if (result != null)
                {
                    ExceptionSupport.IgnoreExceptions(_ViewModel.CompleteQRSignin(result.Text, this));
                }
            }
            catch
            {
                // If we were not able to complete QRSignin, we don't have to do anything.  Just go back to feed.
            }
        }

        /// <summary>
        /// Replaces the FullUser orientation from OnCreate with the value PlatformUtils computes
        /// for the activity, and skips that step when the fragment has no activity. The view model
        /// receives two callbacks. The first unregisters push, signs out of the platform account
        /// and clears the Facebook token. The second deletes the synced contacts and the account.
        /// </summary>
        public async void LogOut(object sender, EventArgs e)
        {
            if(Activity != null)
                Activity.RequestedOrientation = PlatformUtils.GetScreenOrientation(Activity);

            await _ViewModel.LogOut(this, () =>
                {
                    PushUtils.TryUnregisterForPush();
                    AuthenticatorActivity.LogoutGalvorioAccount(Activity);
                    FacebookUtil.NukeFacebookToken(Activity);
                }, () =>
                {
                    AuthenticatorActivity.DeletaAllContacts();
                    AuthenticatorActivity.DeleteAccount();
                });
        }

        /// <summary>
        /// Opens cloud storage, where the red-dot state that OnResume reads can change.
        /// </summary>
        public void CloudStorage(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(CloudStorageActivity));
            Activity.OverridePendingTransition(Resource.Animation.right_to_left, Resource.Animation.stay);
        }

        /// <summary>
        /// Logs the analytics event, then opens the license page in a viewer.
        /// </summary>
        public void ShowEula(object sender, EventArgs e)
        {
            GA.TrackEvent(GA.Category.SettingsFragment, GA.Action.Eula);

            // The address goes through the translation catalog, so a translation can supply a
            // localized URL. The scheme is then lowercased because Android's intent scheme
            // matching is case-sensitive.
            var uri                         = global::Android.Net.Uri.Parse(Vernacular.Catalog.GetString("http://chatapp.example/legal/eula-android.html"));
            var builder                     = uri.BuildUpon();
            builder.Scheme(uri.Scheme.ToLower());

            var intent                      = new Intent(Intent.ActionView, builder.Build());
            Activity.StartActivity(intent);
        }

        public void ShowPrivacy(object sender, EventArgs e)
        {
            GA.TrackEvent(GA.Category.SettingsFragment, GA.Action.Privacy);

            var uri                         = global::Android.Net.Uri.Parse(Vernacular.Catalog.GetString("http://chatapp.example/legal/privacy-android.html"));
            var builder                     = uri.BuildUpon();
            builder.Scheme(uri.Scheme.ToLower());

            var intent                      = new Intent(Intent.ActionView, builder.Build());
            Activity.StartActivity(intent);
        }

        public void ShowFaq(object sender, EventArgs e)
        {
			GA.TrackEvent(GA.Category.SettingsFragment, GA.Action.Support);

            // The FAQ address comes from the view model rather than a fixed string. The scheme is
            // lowercased in the same way as the legal pages.
            var uri                         = global::Android.Net.Uri.Parse(_ViewModel.LocalizedFaqUrl);
            var builder                     = uri.BuildUpon();
            builder.Scheme(uri.Scheme.ToLower());

            var intent                      = new Intent(Intent.ActionView, builder.Build());
            Activity.StartActivity(intent);
        }

        public void ShowFacebook(object sender, EventArgs e)
        {
            GA.TrackEvent(GA.Category.SettingsFragment, GA.Action.Facebook);

            // GetPackageInfo throws NameNotFoundException when the Facebook app is not installed.
            // In that case the catch switches to the web page, so exactly one intent is always
            // started.
            var pm                          = this.GetContext().PackageManager;
            Intent intent;

            try
            {
                pm.GetPackageInfo("com.facebook.katana", PackageInfoFlags.Activities);
                intent                      = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(Vernacular.Catalog.GetString("fb://page/000000000000000")));
            }
            catch (PackageManager.NameNotFoundException)
            {
                intent                      = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse(Vernacular.Catalog.GetString("https://www.facebook.com/examplechat")));
            }

            Activity.StartActivity(intent);
        }

        public void ShowTwitter(object sender, EventArgs e)
        {
            GA.TrackEvent(GA.Category.SettingsFragment, GA.Action.Twitter);

            // Same installed-app check as ShowFacebook: the Twitter app link is used when the app
            // is present, otherwise the web profile.
            var pm                          = this.GetContext().PackageManager;
            Intent intent;

            try
            {
                pm.GetPackageInfo("com.twitter.android", PackageInfoFlags.Activities);                                     
                intent                      = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("twitter://user?screen_name=" + "examplechat"));
            }
            catch (PackageManager.NameNotFoundException)
            {
                intent                      = new Intent(Intent.ActionView, global::Android.Net.Uri.Parse("https://twitter.com/" + "examplechat"));
            }

            Activity.StartActivity(intent);
        }

        /// <summary>
        /// Opens the blocked contacts list.
        /// </summary>
        public void Blocked(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(BlockedContactsActivity));
            Activity.OverridePendingTransition(Resource.Animation.right_to_left, Resource.Animation.stay);
        }

        /// <summary>
        /// Wired to the hidden contacts row, and opens the unpin contacts activity.
        /// </summary>
        public void Unpin(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(UnpinContactsActivity));
            Activity.OverridePendingTransition(Resource.Animation.right_to_left, Resource.Animation.stay);
        }

        public void Stickers(object sender, EventArgs e)
        {
            Activity.StartActivity(typeof(StickerSettingsActivity));
            Activity.OverridePendingTransition(Resource.Animation.right_to_left, Resource.Animation.stay);
        }

        /// <summary>
        /// The view model runs the whole language change, with this fragment passed in as its UI
        /// host.
        /// </summary>
        public void SetLanguage(object sender, EventArgs e)
        {
            _ViewModel.SetLanguage(this);
        }

        /// <summary>
        /// Long-press handler on the footer icon. It passes QRSignin as the action the developer
        /// options can run, and OnDestroyView unhooks it.
        /// </summary>
        public void SetAppAccess(object sender, EventArgs e){
            _ViewModel.ShowDeveloperOptions (this, () => QRSignin());
        }
    }
}
