/*
 * Builds and runs the app's sidebar navigation panel. OnCreateView inflates the layout, labels
 * every row from the view model's localized strings and wires each row's click to the host
 * activity's ISidebarHandler.ShowScreen. The profile header (name, id and circular picture) is
 * refreshed through a LimitedActionRunner whenever the fragment resumes or the view model reports
 * an owned identity change. OnResume decides which game rows and indicators are visible from the
 * game settings and subscribes to challenge and game-settings events, which OnPause removes again.
 * HighlightButton clears every row and then marks the current screen, and the static
 * FragmentForScreen turns a ScreenType into a new fragment for the host to show.
 */
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.App;
using Core.Html;
using Core.Model;
using Core.Util;
using Java.Lang;
using JetBrains.Annotations;
using System;
using System.Threading;
using System.Threading.Tasks;
   
namespace App.Droid {
    public class SidebarFragment : ViewModelFragment {
        /// <summary>
        /// Request code passed to PhotoSelectionUtil.GetPicture in SetProfilePhoto, so the picture
        /// result can be matched to this request.
        /// </summary>
        private const int RequestSetProfilePhoto = 16;

        /// <summary>
        /// One row layout per sidebar entry. OnCreateView attaches click handlers that
        /// OnDestroyView detaches again, and ResetButtons clears the activated state or background
        /// of every row.
        /// </summary>
        private RelativeLayout _ChatsButton;
        private RelativeLayout _HotspotsButton;
        private RelativeLayout _ContactsButton;
        private RelativeLayout _BadgesButton;
        private RelativeLayout _GamesButton;
        private RelativeLayout _SettingsButton;
        private RelativeLayout _DeveloperButton;
        private RelativeLayout _ChallengeRequestsButton;
        private RelativeLayout _GameProfileButton;
        private RelativeLayout _GameSettingsButton;

        /// <summary>
        /// Labels inside the rows above. HighlightButton reaches a row through its label's Parent,
        /// so each label must stay a direct child of its row layout.
        /// </summary>
        private TextView _ChatsButtonTextView;
        private TextView _HotspotsButtonTextView;
        private TextView _ContactsButtonTextView;
        private TextView _BadgesButtonTextView;
        private TextView _GamesButtonTextView;
        private TextView _SettingsButtonTextView;
        private TextView _DeveloperButtonTextView;
        private TextView _ChallengeRequestsButtonTextView;
        private TextView _GameProfileButtonTextView;
        private TextView _GameSettingsButtonTextView;

        /// <summary>
        /// Counters and profile texts. _ProfileElvoraIdIndicator is the add-id prompt, shown only
        /// while the identity has no id.
        /// </summary>
        private TextView _GamesIndicator;
        private TextView _ChallengeRequestsIndicator;
        private TextView _ProfileName;
        private TextView _ProfileElvoraId;
        private TextView _ProfileElvoraIdIndicator;
        private TextView _SectionChatTextView;
        private TextView _SectionGameTextView;

        /// <summary>
        /// The light face marks unselected labels and the normal face marks the highlighted one.
        /// </summary>
        private Typeface _TypefaceLight;
        private Typeface _TypefaceNormal;
        private ImageView _ProfileImageView;
        private View _ProfileView;

        /// <summary>
        /// When true at OnResume, the flag is cleared and the hotspots screen is shown. Every
        /// navigation click sets it back to false.
        /// </summary>
        private bool _IsShowingHotspotIntro;

        /// <summary>
        /// Registers views for disposal, receives the fragment's start, stop and destroy-view
        /// calls, and loads profile bitmaps by hash.
        /// </summary>
        private OmletBitmapTracker _Tracker;

        private ImageView _GamesRedDot;
        private ImageView _SettingsRedDot;

        private View _SectionGameView;
        private View _SectionGameLineView;

        /// <summary>
        /// Read in OnCreate. These colours are used only below Ice Cream Sandwich, where
        /// highlighting sets a background colour instead of the Activated state.
        /// </summary>
        private Color _HighlightColor;
        private Color _BackgroundColor;

        /// <summary>
        /// Runs the profile refresh built in OnCreateView. It is disposed in OnDestroyView, so
        /// UpdateProfileFields must not be called after that.
        /// </summary>
        private LimitedActionRunner _ProfileUpdater;
        private SidebarViewModel _ViewModel;

        /// <summary>
        /// Belongs to the profile picture load in flight. Each new load cancels the previous source
        /// and replaces it.
        /// </summary>
        [CanBeNull]
        private CancellationTokenSource _ProfilePictureCancelationTokenSource;
        /// <summary>
        /// These record the last thumbnail hash shown. The picture is then reloaded only on the
        /// first refresh or when the hash bytes change.
        /// </summary>
        private bool _Loaded;
        private byte[] _ThumbnailHash;

        public SidebarFragment() {
        }

        /// <summary>
        /// Returns null if the activity does not implement the interface. OnAttach rules that out
        /// by throwing at attach time.
        /// </summary>
        private ISidebarHandler SidebarHandler
        {
            get
            {
                return Activity as ISidebarHandler;
            }
        }

        /// <summary>
        /// Fails at attach if the host cannot receive ShowScreen, rather than failing later with a
        /// null reference on the first click.
        /// </summary>
        public override void OnAttach(Activity activity)
        {
            base.OnAttach(activity);

            if(!(activity is ISidebarHandler))
                throw new InvalidProgramException("Must implement fragment interface: " + activity);
        }

        /// <summary>
        /// The view model must exist before OnCreateView, which reads its localized strings.
        /// RegisterViewModel hands it to the base class.
        /// </summary>
        public override void OnCreate(Bundle savedInstanceState) {
            base.OnCreate(savedInstanceState);

            _ViewModel = new SidebarViewModel();
            RegisterViewModel(_ViewModel);

            var activity = Activity;
            _BackgroundColor = activity.Resources.GetColor(Resource.Color.BackColor);
            _HighlightColor = activity.Resources.GetColor(Resource.Color.ElvoraLightBlue);
        }

        /// <summary>
        /// Every view fetched here that is registered with _Tracker is disposed when
        /// _Tracker.OnDestroyView runs in OnDestroyView.
        /// </summary>
        public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState) {
            _Tracker = new OmletBitmapTracker();

            View root = inflater.Inflate(Resource.Layout.fragment_sidebar, null);
            _Tracker.RegisterDispose(root);

            _ProfileName = root.FindViewById<TextView>(Resource.Id.profileNameTextView);
            _Tracker.RegisterDispose(_ProfileName);
            _ProfileElvoraId = root.FindViewById<TextView>(Resource.Id.profileNumberTextView);
            _Tracker.RegisterDispose(_ProfileElvoraId);
            _ProfileElvoraIdIndicator = root.FindViewById<TextView>(Resource.Id.profileNumberTextViewIndicator);
            // Set to the localized add-id prompt. The profile updater shows or hides this
            // indicator.
            _ProfileElvoraIdIndicator.Text = _ViewModel.LocalizedAddOmletID;
            _Tracker.RegisterDispose(_ProfileElvoraIdIndicator);

            _ProfileImageView = root.FindViewById<ImageView>(Resource.Id.profileImageView);
            _Tracker.RegisterDispose(_ProfileImageView);

            _ProfileView = root.FindViewById<View>(Resource.Id.header);
            _ProfileView.Click += OnClickProfile;

            _SectionChatTextView = root.FindViewById<TextView>(Resource.Id.sidebar_Section_chat_title);
            _SectionChatTextView.Text = _ViewModel.LocalizedOmletChat;

            _ChatsButton = root.FindViewById<RelativeLayout>(Resource.Id.sidebar_chat_layout);
            _Tracker.RegisterDispose(_ChatsButton);
            _HotspotsButton = root.FindViewById<RelativeLayout>(Resource.Id.sidebar_hotspots_layout);
            _Tracker.RegisterDispose(_HotspotsButton);
            _ContactsButton = root.FindViewById<RelativeLayout>(Resource.Id.sidebar_contacts_layout);
            _Tracker.RegisterDispose(_ContactsButton);
            _BadgesButton = root.FindViewById<RelativeLayout>(Resource.Id.sidebar_badges_layout);
            _Tracker.RegisterDispose(_BadgesButton);
            _SettingsButton = root.FindViewById<RelativeLayout>(Resource.Id.sidebar_settings_layout);
            _Tracker.RegisterDispose(_SettingsButton);
            _DeveloperButton = root.FindViewById<RelativeLayout>(Resource.Id.sidebar_developer_layout);
            _Tracker.RegisterDispose(_DeveloperButton);

            _ChatsButtonTextView = root.FindViewById<TextView>(Resource.Id.sidebar_my_chat);
            _ChatsButtonTextView.Text = _ViewModel.LocalizedChats;
            _Tracker.RegisterDispose(_ChatsButtonTextView);
            _HotspotsButtonTextView = root.FindViewById<TextView>(Resource.Id.sidebar_hotspots);
            _HotspotsButtonTextView.Text = _ViewModel.LocalizedBroadcast;
            _Tracker.RegisterDispose(_HotspotsButtonTextView);
            _ContactsButtonTextView = root.FindViewById<TextView>(Resource.Id.sidebar_contacts);
            _ContactsButtonTextView.Text = _ViewModel.LocalizedContacts;
            _Tracker.RegisterDispose(_ContactsButtonTextView);
            _BadgesButtonTextView = root.FindViewById<TextView>(Resource.Id.sidebar_badges);
            _Tracker.RegisterDispose(_BadgesButtonTextView);
            _SettingsButtonTextView = root.FindViewById<TextView>(Resource.Id.sidebar_settings);
            _SettingsButtonTextView.Text = _ViewModel.LocalizedSettings;
            _Tracker.RegisterDispose(_SettingsButtonTextView);
            _DeveloperButtonTextView = root.FindViewById<TextView>(Resource.Id.sidebar_developer);
            _DeveloperButtonTextView.Text = _ViewModel.LocalizedDeveloper;
            _Tracker.RegisterDispose(_DeveloperButtonTextView);

            _SectionGameView = root.FindViewById<View>(Resource.Id.sidebar_Section_game_layout);
            _SectionGameLineView = root.FindViewById<View>(Resource.Id.sidebar_games_line_view);

            _SectionGameTextView = root.FindViewById<TextView>(Resource.Id.sidebar_Section_game_title);
            _SectionGameTextView.Text = _ViewModel.LocalizedOmletArcade;

            _GamesButton = root.FindViewById<RelativeLayout>(Resource.Id.sidebar_games_layout);
            _Tracker.RegisterDispose(_GamesButton);

            _GamesButtonTextView = root.FindViewById<TextView>(Resource.Id.sidebar_games);
            _GamesButtonTextView.Text = _ViewModel.LocalizedGames;
            _Tracker.RegisterDispose(_GamesButtonTextView);
            _GamesIndicator = root.FindViewById<TextView>(Resource.Id.sidebar_games_indicator);
            _Tracker.RegisterDispose(_GamesIndicator);
            TextView gameBeta = root.FindViewById<TextView>(Resource.Id.sidebar_Section_game_beta_title);
            gameBeta.Text = _ViewModel.LocalizedBeta;
            
            _ChallengeRequestsButton = root.FindViewById<RelativeLayout>(Resource.Id.sidebar_challenge_requests_layout);
            _Tracker.RegisterDispose(_ChallengeRequestsButton);

            _ChallengeRequestsButtonTextView = root.FindViewById<TextView>(Resource.Id.sidebar_challenge_requests);
            _ChallengeRequestsButtonTextView.Text = _ViewModel.LocalizedChallengeRequests;
            _Tracker.RegisterDispose(_ChallengeRequestsButtonTextView);
            _ChallengeRequestsIndicator = root.FindViewById<TextView>(Resource.Id.sidebar_challenge_requests_indicator);
            _Tracker.RegisterDispose(_ChallengeRequestsIndicator);
            
            _GameProfileButton = root.FindViewById<RelativeLayout>(Resource.Id.sidebar_game_profile_layout);
            _Tracker.RegisterDispose(_GameProfileButton);

            _GameProfileButtonTextView = root.FindViewById<TextView>(Resource.Id.sidebar_game_profile);
            _GameProfileButtonTextView.Text = _ViewModel.LocalizedGameProfile;
            _Tracker.RegisterDispose(_GameProfileButtonTextView);
            
            _GameSettingsButton = root.FindViewById<RelativeLayout>(Resource.Id.sidebar_game_settings_layout);
            _Tracker.RegisterDispose(_GameSettingsButton);

            _GameSettingsButtonTextView = root.FindViewById<TextView>(Resource.Id.sidebar_game_settings);
            _GameSettingsButtonTextView.Text = _ViewModel.LocalizedGameSettings;
            _Tracker.RegisterDispose(_GameSettingsButtonTextView);
            // The developer row is hidden as soon as the view is built, although its label and
            // click handler are still set up.
            _DeveloperButton.Visibility = ViewStates.Gone;

            // The subscription is removed in OnDestroyView, so identity updates only reach a live
            // view.
            _ViewModel.Update += IdentitiesChanged;

           
            _ChatsButton.Click += OnClickChats;
            _HotspotsButton.Click += OnClickHotspots;
            _ContactsButton.Click += OnClickContacts;
            _BadgesButton.Click += OnClickBadges;
            _SettingsButton.Click += OnClickSettings;
            _DeveloperButton.Click += OnClickDeveloper;
            _GamesButton.Click += OnClickGames;
            _ChallengeRequestsButton.Click += OnClickChallengeRequests;
            _GameProfileButton.Click += OnClickGameProfile;
            _GameSettingsButton.Click += OnClickGameSettings;

            _TypefaceLight = Typeface.Create("sans-serif-light", TypefaceStyle.Normal);
            _TypefaceNormal = Typeface.Create("sans-serif", TypefaceStyle.Normal);
                        
            // Chats starts out selected with the normal face. The other labels keep their layout
            // style until HighlightButton calls ResetButtons.
            _ChatsButton.Selected = true;
            _ChatsButtonTextView.SetTypeface(_TypefaceNormal, TypefaceStyle.Normal);
            _SettingsRedDot = root.FindViewById<ImageView>(Resource.Id.sidebar_settings_RedDot);
            // The runner body reads the default identity under the storage lock, then posts the UI
            // work through DispatchAdapter. IsResumed is checked both before reading and again on
            // the UI side, because the fragment can pause between the two. A null identity leaves
            // the header unchanged.
            _ProfileUpdater = new LimitedActionRunner(() =>
            {
                if(!IsResumed)
                    return;

                Identity identity = Core.App.Shared.Storage.Locked(sc => sc.App.DefaultIdentity);
                string identityElvoraId = _ViewModel.OmletId;
                if (identity != null)
                {
                    new DispatchAdapter().Invoke(() =>
                    {
                        if(!IsResumed)
                            return;

                        _ProfileName.Text = identity.Name;
                        // With an id, the id is shown and the prompt hidden. With a null or empty
                        // id, the text is cleared and the add-id prompt shown instead.
                        if (!string.IsNullOrEmpty(identityElvoraId))
                        {
                            _ProfileElvoraId.Text = identityElvoraId;
                            _ProfileElvoraIdIndicator.Visibility = ViewStates.Gone;
                        }
                        else
                        {
                            _ProfileElvoraId.Text = string.Empty;
                            _ProfileElvoraIdIndicator.Visibility = ViewStates.Visible;
                        }
                        byte[] imgHash = identity.ThumbnailHash;
                        // For example, the first refresh always loads, since _Loaded is false. On
                        // a later resume with identical hash bytes, no load starts. The hash is
                        // stored after the comparison, whatever its outcome.
                        if (!_Loaded || !CommonUtils.ByteArraysEqual(_ThumbnailHash, imgHash))
                            LoadProfilePicture(imgHash);
                        _ThumbnailHash = imgHash;
                        _Loaded = true;
                    });
                }
            });

            return root;
        }

        /// <summary>
        /// Runs through the runner instead of directly. It is called from OnResume and from
        /// IdentitiesChanged.
        /// </summary>
        private void UpdateProfileFields()
        {
            _ProfileUpdater.Execute();
        }

        /// <summary>
        /// Handlers are removed before _Tracker disposes the registered views, so no event or click
        /// arrives at a disposed view. The runner is disposed afterwards, and the base call comes
        /// last.
        /// </summary>
        public override void OnDestroyView()
        {
            _ViewModel.Update -= IdentitiesChanged;

            _ProfileView.Click -= OnClickProfile;

            _ChatsButton.Click -= OnClickChats;
            _HotspotsButton.Click -= OnClickHotspots;
            _ContactsButton.Click -= OnClickContacts;
            _GamesButton.Click -= OnClickGames;
            _BadgesButton.Click -= OnClickBadges;
            _SettingsButton.Click -= OnClickSettings;
            _DeveloperButton.Click -= OnClickDeveloper;
            _ChallengeRequestsButton.Click -= OnClickChallengeRequests;
            _GameProfileButton.Click -= OnClickGameProfile;
            _GameSettingsButton.Click -= OnClickGameSettings;

            _Tracker.OnDestroyView();
            _ProfileUpdater.Dispose();

            base.OnDestroyView();
        }

        /// <summary>
        /// _Tracker starts after the base class has started.
        /// </summary>
        public override void OnStart()
        {
            base.OnStart();
            _Tracker.OnStart();
        }

        /// <summary>
        /// _Tracker stops before the base class stops, which mirrors the order in OnStart.
        /// </summary>
        public override void OnStop()
        {
            _Tracker.OnStop();
            base.OnStop();
        }

        /// <summary>
        /// There are three cases for the game section. Without game support, the whole section and
        /// all four game rows are hidden. With support but no beta opt-in, only the games row
        /// remains. With opt-in, all rows are shown.
        /// </summary>
        public override void OnResume()
        {
            base.OnResume();

            if(!OmletApp.SupportsGames)
            {
                _SectionGameView.Visibility = ViewStates.Gone;
                _SectionGameLineView.Visibility = ViewStates.Gone;
                _GamesButton.Visibility = ViewStates.Gone;
                _ChallengeRequestsButton.Visibility = ViewStates.Gone;
                _GameProfileButton.Visibility = ViewStates.Gone;
                _GameSettingsButton.Visibility = ViewStates.Gone;
            } else if(!GamesUtil.IsGameBetaOptedIn) {
                _ChallengeRequestsButton.Visibility = ViewStates.Gone;
                _GameProfileButton.Visibility = ViewStates.Gone;
                _GameSettingsButton.Visibility = ViewStates.Gone;
            } else {
                _ChallengeRequestsButton.Visibility = ViewStates.Visible;
                _GameProfileButton.Visibility = ViewStates.Visible;
                _GameSettingsButton.Visibility = ViewStates.Visible;
            }

            // When opted in, the "new" marker is hidden and the challenge count refreshed.
            // Otherwise the games row shows the localized "new" label.
            if(GamesUtil.IsGameBetaOptedIn)
            {
                _GamesIndicator.Visibility = ViewStates.Gone;

                UpdateChallengeRequestsIndicator();
            } else {
                _GamesIndicator.Text = _ViewModel.LocalizedNew;
                _GamesIndicator.Visibility = ViewStates.Visible;
            }

            // These subscriptions hold only between OnResume and OnPause, so indicator updates
            // happen while the fragment is resumed.
            AppPipelineProvider.Instance.EventCoordinator.ChallengeUpdated += HandleChallengeUpdated;
            AppPipelineProvider.Instance.EventCoordinator.GameSettingsChanged += HandleGameSettingsChanged;

            // This must run after base.OnResume, because the runner body returns early unless
            // IsResumed is true.
            UpdateProfileFields();

            // Replays the hotspots click once. The flag is cleared first, and OnClickHotspots
            // clears it again.
            if (_IsShowingHotspotIntro == true)
            {
                _IsShowingHotspotIntro = false;
                OnClickHotspots(null, null);
            }


            // Invisible hides the dot but keeps its space in the row, unlike Gone.
            if (CloudNotificationViewModel.IsEnableRedDot == true)
            {
                _SettingsRedDot.Visibility = ViewStates.Visible;
            }
            else
            {
                _SettingsRedDot.Visibility = ViewStates.Invisible;
            }
        }

        /// <summary>
        /// Removes the handlers added in OnResume. Unsubscribing handlers that were never added is
        /// harmless for C# events.
        /// </summary>
        public override void OnPause()
        {
            base.OnPause();

            AppPipelineProvider.Instance.EventCoordinator.ChallengeUpdated -= HandleChallengeUpdated;
            AppPipelineProvider.Instance.EventCoordinator.GameSettingsChanged -= HandleGameSettingsChanged;
        }

        /// <summary>
        /// Cancels the previous token source first and passes the new token to the load, which
        /// _Tracker can use to stop the superseded request. On success the bitmap is set and true
        /// returned. The other callback clears the image.
        /// </summary>
        private void LoadProfilePicture(byte[] thumbnailHash)
        {
            if(_ProfilePictureCancelationTokenSource != null)
                _ProfilePictureCancelationTokenSource.Cancel();

            _ProfilePictureCancelationTokenSource = new CancellationTokenSource();

            // LayoutParameters.Width is non-positive for match_parent (-1) or wrap_content (-2).
            // In those cases 100 dip is converted to pixels, for example 300 px on a screen with a
            // 3.0 density.
            int width = _ProfileImageView.LayoutParameters.Width;
            if(width <= 0)
                width = PlatformUtils.ConvertDipToPix(100);

            _Tracker.GetProfileBitmapFromHash(thumbnailHash, width, BlobFilter.Circle, _ProfilePictureCancelationTokenSource.Token, (b, initial) =>
            {
                _ProfileImageView.SetImageBitmap(b);
                return true;
            }, () => _ProfileImageView.SetImageBitmap(null), false);
        }

        /// <summary>
        /// Refreshes once if any identity in the event is owned. The loop breaks at the first owned
        /// one, so an event listing several owned identities still triggers a single refresh.
        /// </summary>
        private void IdentitiesChanged(object sender, EventCoordinator.IdentityChangedEventArgs e)
        {
            foreach(var identity in e.Identities)
            {
                if(identity.Owned)
                {
                    UpdateProfileFields();
                    break;
                }
            }
        }

        /// <summary>
        /// Challenge changes matter only while the user is opted in to the game beta. Otherwise the
        /// challenge rows are hidden anyway.
        /// </summary>
        private void HandleChallengeUpdated(object s, EventCoordinator.ChallengeEventArgs e)
        {
            if(GamesUtil.IsGameBetaOptedIn)
                UpdateChallengeRequestsIndicator();            
        }

        /// <summary>
        /// Reacts only to changes of the ACCEPT_CHALLENGE setting. Other settings types leave the
        /// indicator as it is.
        /// </summary>
        private void HandleGameSettingsChanged(object sender, EventCoordinator.GameSettingsChangedEventArgs e)
        {
            if(e.SettingsType == GamesUtil.GameSettings.Type.ACCEPT_CHALLENGE)
                UpdateChallengeRequestsIndicator();
        }

        /// <summary>
        /// The count is computed on a thread-pool task via Task.Run, and the view update is posted
        /// back through DispatchAdapter. IsDestroyed drops the result if the fragment went away in
        /// the meantime. The text is always set, but the badge is visible only when the count is
        /// above zero and GamesUtil.IsOptedIn holds. For example, a count of 0 sets "0" but stays
        /// invisible.
        /// </summary>
        private void UpdateChallengeRequestsIndicator()
        {
            ExceptionSupport.IgnoreExceptions(Task.Run(() => {
                int count = GamesUtil.PendingChallengesWithMy();
                new DispatchAdapter().Invoke(() => {
                    if (IsDestroyed)
                    {
                        return;
                    }

                    _ChallengeRequestsIndicator.Text = count.ToString();
                    if (count > 0 && GamesUtil.IsOptedIn)
                    {
                        _ChallengeRequestsIndicator.Visibility = ViewStates.Visible;
                    }
                    else
                    {
                        _ChallengeRequestsIndicator.Visibility = ViewStates.Invisible;
                    }
                });
            }), true);
        }

        /// <summary>
        /// Posts the new name to the UI through DispatchAdapter and drops it if the fragment is not
        /// resumed. It is the callback handed to ChooseProfileName.
        /// </summary>
        public void NameChanged(string name)
        {
            new DispatchAdapter().Invoke(() => {
                if(!IsResumed)
                    return;

                _ProfileName.Text = name;
            });
        }

        /// <summary>
        /// Passes this fragment and NameChanged to the view model, which reports the chosen name
        /// back through that callback.
        /// </summary>
        private void ChooseProfileName(object sender, EventArgs e) {
            _ViewModel.ChooseProfileName(this, NameChanged);
        }

        /// <summary>
        /// Opens picture selection with RequestSetProfilePhoto and the localized title.
        /// </summary>
        private void SetProfilePhoto(object sender, EventArgs e) {
            PhotoSelectionUtil.GetPicture(this, RequestSetProfilePhoto, false, _ViewModel.LocalizedSetProfilePicture, false);
        }

        /// <summary>
        /// Contract the host activity must meet, as OnAttach checks. Every navigation click ends in
        /// ShowScreen.
        /// </summary>
        public interface ISidebarHandler
        {
            void ShowScreen(ScreenType screen);
        }

        /// <summary>
        /// HotspotIntro and GameIntro are alternate screens that share the Hotspots and Games rows
        /// in HighlightButton. Unknown has no row and no fragment.
        /// </summary>
        public enum ScreenType
        {
            Unknown,
            Chats,
            Hotspots,
            Contacts,
            Badges,
            Settings,
            HotspotIntro,
            Games,
            Developer,
            ChallengeRequests,
            GameProfile,
            GameSettings,
            GameIntro,
        }

        /// <summary>
        /// An unmapped screen such as Unknown is logged and returns before ResetButtons, so the
        /// previous highlight stays. Otherwise every row is reset, and the chosen label gets the
        /// normal face, white text and an activated or coloured parent row.
        /// </summary>
        public void HighlightButton(ScreenType screen)
        {
            TextView textToHightLight;
            switch(screen)
            {
            case ScreenType.Badges:
                textToHightLight = _BadgesButtonTextView;
                break;
            case ScreenType.Chats:
                textToHightLight = _ChatsButtonTextView;
                break;
            case ScreenType.Contacts:
                textToHightLight = _ContactsButtonTextView;
                break;
            case ScreenType.Hotspots:
            case ScreenType.HotspotIntro:
                textToHightLight = _HotspotsButtonTextView;
                break;
            case ScreenType.Settings:
                textToHightLight = _SettingsButtonTextView;
                break;
            case ScreenType.Developer:
                textToHightLight = _DeveloperButtonTextView;
                break;
            case ScreenType.Games:
            case ScreenType.GameIntro:
                textToHightLight = _GamesButtonTextView;
                break;
            case ScreenType.ChallengeRequests:
                textToHightLight = _ChallengeRequestsButtonTextView;
                break;
            case ScreenType.GameProfile:
                textToHightLight = _GameProfileButtonTextView;
                break;
            case ScreenType.GameSettings:
                textToHightLight = _GameSettingsButtonTextView;
                break;
            default:
                Logger.WriteLine("Cant highlight button " + screen);
                return;
            }
            ResetButtons();
            textToHightLight.SetTypeface(_TypefaceNormal, TypefaceStyle.Normal);
            textToHightLight.SetTextColor(Color.White);

    		if(Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich)
                ((View)textToHightLight.Parent).Activated = true;
    		else
                ((View)textToHightLight.Parent).SetBackgroundColor(_HighlightColor);
        }

        /// <summary>
        /// OverridePendingTransition is called right after StartActivity, so the new activity
        /// slides in from the right while the current one fades.
        /// </summary>
        private void OnClickProfile(object sender, EventArgs e) {
            var intent = new Intent(Activity, typeof(PersonalProfileActivity));
            StartActivity(intent);
            Activity.OverridePendingTransition(Resource.Animation.slide_in_right, Resource.Animation.fadeout_current);
        }

        private void OnClickChats(object sender, EventArgs e) {
            _IsShowingHotspotIntro = false;
            SidebarHandler.ShowScreen(ScreenType.Chats);
        }

        private void OnClickHotspots(object sender, EventArgs e) {
            _IsShowingHotspotIntro = false;
            SidebarHandler.ShowScreen(ScreenType.Hotspots);
        }

        private void OnClickContacts(object sender, EventArgs e) {
            _IsShowingHotspotIntro = false;
            SidebarHandler.ShowScreen(ScreenType.Contacts);
        }

        /// <summary>
        /// Flags a game interaction and records the open via GA before routing. Opted-in users go
        /// to Games, and everyone else to GameIntro.
        /// </summary>
        private void OnClickGames(object sender, EventArgs e)
        {
            GamesUtil.SetAnyGameInteractionToTrue();
            GA.TrackEvent(GA.Category.FriendsGame_4_20, GA.Action.Opened_GameFragment, "From Sidebar");

            _IsShowingHotspotIntro = false;
            if(GamesUtil.IsGameBetaOptedIn)
                SidebarHandler.ShowScreen(ScreenType.Games);
            else
                SidebarHandler.ShowScreen(ScreenType.GameIntro);
        }

        /// <summary>
        /// The current time is stored in GamesUtil.ReadChallengeRequestsTime before the indicator
        /// is recomputed, so the recount runs after that value is updated.
        /// </summary>
        private void OnClickChallengeRequests(object sender, EventArgs e)
        {
            GamesUtil.ReadChallengeRequestsTime = CommonUtils.CurrentTimeMillis();
            UpdateChallengeRequestsIndicator();

            _IsShowingHotspotIntro = false;
            SidebarHandler.ShowScreen(ScreenType.ChallengeRequests);
        }

        private void OnClickGameProfile(object sender, EventArgs e)
        {
            _IsShowingHotspotIntro = false;
            SidebarHandler.ShowScreen(ScreenType.GameProfile);
        }

        private void OnClickGameSettings(object sender, EventArgs e)
        {
            _IsShowingHotspotIntro = false;
            SidebarHandler.ShowScreen(ScreenType.GameSettings);
        }

        private void OnClickBadges(object sender, EventArgs e) {
            _IsShowingHotspotIntro = false;
            SidebarHandler.ShowScreen(ScreenType.Badges);
        }

        private void OnClickSettings(object sender, EventArgs e) {
            _IsShowingHotspotIntro = false;
            SidebarHandler.ShowScreen(ScreenType.Settings);
        }

        private void OnClickDeveloper(object sender, EventArgs e) {
            _IsShowingHotspotIntro = false;
            SidebarHandler.ShowScreen(ScreenType.Developer);            
        }

        /// <summary>
        /// On Ice Cream Sandwich and later, each row's Activated flag is cleared. Older versions
        /// paint each row with _BackgroundColor instead. In both cases, all ten labels go back to
        /// the light face.
        /// </summary>
        private void ResetButtons()
        {
			if(Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich)
			{
                _ChatsButton.Activated = false;
                _HotspotsButton.Activated = false;
                _ContactsButton.Activated = false;
                _BadgesButton.Activated = false;
                _GamesButton.Activated = false;
                _SettingsButton.Activated = false;
                _DeveloperButton.Activated = false;
                _ChallengeRequestsButton.Activated = false;
                _GameProfileButton.Activated = false;
                _GameSettingsButton.Activated = false;
			} else {
                _ChatsButton.SetBackgroundColor(_BackgroundColor);
                _HotspotsButton.SetBackgroundColor(_BackgroundColor);
                _ContactsButton.SetBackgroundColor(_BackgroundColor);
                _BadgesButton.SetBackgroundColor(_BackgroundColor);
                _GamesButton.SetBackgroundColor(_BackgroundColor);
                _SettingsButton.SetBackgroundColor(_BackgroundColor);
                _DeveloperButton.SetBackgroundColor(_BackgroundColor);
                _ChallengeRequestsButton.SetBackgroundColor(_BackgroundColor);
                _GameProfileButton.SetBackgroundColor(_BackgroundColor);
                _GameSettingsButton.SetBackgroundColor(_BackgroundColor);
			}

            _ChatsButtonTextView.SetTypeface(_TypefaceLight, TypefaceStyle.Normal);
            _HotspotsButtonTextView.SetTypeface(_TypefaceLight, TypefaceStyle.Normal);
            _ContactsButtonTextView.SetTypeface(_TypefaceLight, TypefaceStyle.Normal);
            _GamesButtonTextView.SetTypeface(_TypefaceLight, TypefaceStyle.Normal);
            _BadgesButtonTextView.SetTypeface(_TypefaceLight, TypefaceStyle.Normal);
            _SettingsButtonTextView.SetTypeface(_TypefaceLight, TypefaceStyle.Normal);
            _DeveloperButtonTextView.SetTypeface(_TypefaceLight, TypefaceStyle.Normal);
            _ChallengeRequestsButtonTextView.SetTypeface(_TypefaceLight, TypefaceStyle.Normal);
            _GameProfileButtonTextView.SetTypeface(_TypefaceLight, TypefaceStyle.Normal);
            _GameSettingsButtonTextView.SetTypeface(_TypefaceLight, TypefaceStyle.Normal);
        }

        /// <summary>
        /// The prompt's callback returns early once the fragment is no longer added. Otherwise it
        /// casts Activity to FeedListFragment.IFeedListHandler, which throws if the host does not
        /// implement it, and opens the chosen feed with -1 and null.
        /// </summary>
        private void OnClickFeedback(object sender, EventArgs e)
        {
            _IsShowingHotspotIntro = false;
            _ViewModel.PromptForFeedback(this, delegate(long feedId) {
                if (!IsAdded)
                {
                    return;
                }

                ((FeedListFragment.IFeedListHandler)Activity).FeedSelected(feedId, -1, null);
            });
        }

        /// <summary>
        /// Returns a new fragment on each call, and null for Unknown, which callers must handle. On
        /// tablets, Chats gets a "sel" = true argument, and GameProfile always gets an empty Bundle
        /// as Arguments.
        /// </summary>
        public static Fragment FragmentForScreen(ScreenType screen) {
            switch (screen) {
                case ScreenType.Chats: {
                    FeedListFragment chats = new FeedListFragment();
                    if(OmletApp.IsTablet)
                    {
                        Bundle bundle = new Bundle();
                        bundle.PutBoolean("sel", true);
                        chats.Arguments = bundle;
                    }
                    return chats;
                }
                case ScreenType.Contacts: {
                    return new ContactsPaneFragment();
                }
                case ScreenType.Games:
                {
                    return new GamesListFragment();
                }
                case ScreenType.GameIntro:
                {
                    return new ArcadeIntroFragment();
                }
                case ScreenType.Badges: {
                    return new BadgesFragment();
                }
                case ScreenType.Hotspots: {
                    return new GroupHotspotsFragment();
                }
                case ScreenType.Settings: {
                    return new SettingsFragment();
                }
                case ScreenType.HotspotIntro: {
                    return new GroupHotspotIntroFragment();
                }
                case ScreenType.Developer: {
                    return new DeveloperViewPagerFragment();
                }
                case ScreenType.ChallengeRequests:
                {
                    return new ChallengesViewPagerFragment();
                }
                case ScreenType.GameProfile:
                {
                    return new MyGamerProfileFragment() { Arguments = new Bundle() };
                }
                case ScreenType.GameSettings:
                {
                    return new GameSettingsFragment();
                }
            }
            return null;
        }
    }
}
