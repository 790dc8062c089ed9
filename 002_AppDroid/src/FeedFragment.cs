/*
 * Hosts one chat feed. It builds a view model from the feed and object ids in the fragment
 * arguments, nests the content fragment that shows the messages, and runs an input bar with text
 * entry, a send/microphone button, stickers and search. A drawer under the bar moves between
 * hidden, app list, stickers, single app and keyboard states through SetDrawerState, which slides
 * the drawer, bar and feed with translate animations and then settles margins and a cushion view
 * in ResetDrawerState. A global layout listener reads keyboard visibility from the window frame
 * and maps it onto the Keyboard state. Press-and-hold on the send button with empty text records a
 * voice note through the audio recorder provider, which calls back StartedRecording and
 * FinishedRecording.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Timers;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.IO;

using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Graphics;
using Android.OS;
using Android.Text;
using Android.Views;
using Android.Views.Animations;
using Android.Views.InputMethods;
using Android.Widget;
using Android.Animation;

using Com.Jeremyfeinstein.Slidingmenu.Lib;

using Xamarin.Media;
using Xamarin.Geolocation;

using Core;
using Core.Html;
using Core.Model;
using Core.Screens;

using Vernacular;

namespace App.Droid
{
	/// <summary>
	/// Implements the callback interfaces through which the content fragment, the audio recorder
	/// provider, app items, animations and layout passes all call back into this one object. The
	/// host activity must implement ISlidingMenuActivity because _SlidingMenu casts to it directly.
	/// </summary>
	public class FeedFragment : ViewModelFragment, 
	View.IOnTouchListener,
	Animation.IAnimationListener,
	Core.Screens.AudioRecorderHtmlProvider.INativeBinding,
	ViewTreeObserver.IOnGlobalLayoutListener,
	FeedContentFragment.IFeedContentHandler,
	IElvoraAppItemLaunch, 
	FeedContentViewModel.IFeedContextProvider,
	SpecialHeartViewModel.ISpecialHeartHandler,
	IContextProvider
	{
		#region Classes, Enumns, Interfaces

		/// <summary>
		/// Saved as an int in the instance bundle, so reordering the members changes what a
		/// restored bundle means. Keyboard means no drawer is open but the soft keyboard is up;
		/// DrawerIsShown treats it like Hidden.
		/// </summary>
		public enum DrawerState {
			Hidden,
			Apps,
			Stickers,
			App,
			Keyboard
		}
		/// <summary>
		/// Chosen inside SetDrawerState from the old and new state; it decides which margins and
		/// translate animations are set up, and StayOpen moves nothing at all.
		/// </summary>
		private enum DrawerStateTransition {
			Opening,
			StayOpen,
			Closing,
			Keyboarding
		}
		#endregion

		#region Members

		/// <summary>
		/// Stays null when OnCreate cannot find the feed; OnCreateView, OnViewCreated and OnStart
		/// return early in that case, and most other members assume it is set.
		/// </summary>
		public FeedContentViewModel _ViewModel;
		SpecialHeartViewModel _SpecialHeartViewModel;

		// fragments
		FeedContentFragment _FeedContentFragment;
		StickersFragment _StickersFragment;

		// views
		View _MainView;
		ViewGroup _InputBar;
		View _CushionView;
		ViewSwitcher _DrawerContainer;
		/// <summary>
		/// Drawer state restored from the bundle and applied without animation in OnStart; it is
		/// cleared there only when neither a check-in nor a jiffy gif is pending.
		/// </summary>
		DrawerState? _InitialDrawerState;
		DrawerState _DrawerState;
		View _FeedView;
		ViewGroup _RecordingBar;
		private ViewGroup _SpecialGroupView;
		private GifImageView _SpecialView;
		private DateTime _StartSpecialTime;

		// flags
		bool _DrawerLoading;
		/// <summary>
		/// Holds _PredecessorTablet when the fragment is hosted by the tablet home activity, which
		/// changes the cast used for back navigation; it is read from the arguments with -1 as the
		/// default and forwarded to the drawer and sticker fragments.
		/// </summary>
		int _Predecessor;

		// animations
		TranslateAnimation _DrawerAnimation;
		TranslateAnimation _BarAnimation;
		TranslateAnimation _FeedViewAnimation;
		RotateAnimation _DrawerButtonAnimation;

		/// <summary>
		/// Shared by every drawer animation so that the drawer, bar, feed and button all ease in
		/// and out together.
		/// </summary>
		readonly IInterpolator AnimationInterpolator = new AccelerateDecelerateInterpolator();
		/// <summary>
		/// Counts running drawer animations that have this fragment as their listener: it is set to
		/// 3 (feed, bar and drawer; the button rotation has no listener), and OnAnimationEnd resets
		/// the layout when it reaches zero. A non-zero count also makes any later change skip
		/// animation.
		/// </summary>
		int _PendingAnimations = 0;
		/// <summary>
		/// Tells ResetDrawerState whether to collapse the cushion view to zero or grow it to the
		/// drawer height.
		/// </summary>
		bool _DrawerClosing = false;
		/// <summary>
		/// Guards SetDrawerState against overlapping changes. It is set when a change starts and
		/// cleared either after the StayOpen delay or at the end of ResetDrawerState; while it is
		/// set, OnGlobalLayout also ignores keyboard changes.
		/// </summary>
		bool _DrawerChanging = false;

		// Buttons
		FrozenHorizontalScrollView _ButtonsContainer;
		ImageButton _DrawerButton;
		TextView _DrawerTitle;
		ImageButton _StickerButton;
		ImageButton _SearchButton;
		FeedEditText _TextEntry;
		Button _SendButton;

		/// <summary>
		/// Exposes the message field as a plain EditText for callers outside this fragment.
		/// </summary>
		public EditText TextEntry { get { return _TextEntry;  } }

		OmletBitmapTracker _Tracker;

		AppDrawerFragment _AppDrawer;
		/// <summary>
		/// Value of the predecessor argument that marks a tablet host; any other value means a
		/// phone FeedActivity.
		/// </summary>
		public const int _PredecessorTablet = 1;
		/// <summary>
		/// Milliseconds used for animated drawer changes and for the wait after a StayOpen change.
		/// </summary>
		private const int AnimationDuration = 300;
		/// <summary>
		/// Request code for the chat picture picker; its result is handled by the first case of
		/// OnActivityResult.
		/// </summary>
		public const int RequestSetFeedPicture = 19;

		/// <summary>
		/// The map blob hash and the position are set together by PresentCheckInViewInDrawer and
		/// cleared together when the drawer closes; both must be non-null for ValidCheckInState,
		/// which controls saving and rebuilding the check-in view.
		/// </summary>
		byte[] _CheckInMapBlobHash;
		Xamarin.Geolocation.Position _CheckInPos;
		string _SavedCheckInText;
		/// <summary>
		/// Set from outside through SetValidJiffyGifState; it is saved only while true, and a true
		/// value makes OnStart restore the drawer under the JiffyGIF title.
		/// </summary>
		bool _ValidJiffyGifState;

		/// <summary>
		/// Set when OnPause cancels a recording, so that OnResume brings back the input controls
		/// that the microphone press had hidden.
		/// </summary>
		bool _CancelAudioWhenOnPause = false;
		/// <summary>
		/// Captured in OnResume and written back to the activity when the drawer closes or a
		/// recording finishes, undoing the lock applied in StartedRecording.
		/// </summary>
		ScreenOrientation _RequestedActivityOrientation;

		/// <summary>
		/// Read through the activity on every use, so it is only valid while the fragment is
		/// attached.
		/// </summary>
		SlidingMenu _SlidingMenu { get { return ((ISlidingMenuActivity) this.Activity).SlidingMenu; } }

		// instance saving
		const string FragmentTagStickers = "stickers";
		const string FragmentTagApps = "apps";
		const string FragmentTagDrawer = "drawer";
		const string FragmentTagContent = "content";
		/// <summary>
		/// Bundle keys for saved instance state, read back in OnCreate.
		/// </summary>
		const string ExtraDrawerState = "DrawerState";
		const string ExtraHistoryLimit = "history";
		const string ExtraPredecessorType = "PredecessorType";
		const string ExtraBlockedContactsAlertShown = "blocked_contacts_alert_shown";
		/// <summary>
		/// Argument keys filled by whoever starts this fragment; OnViewCreated uses the newly added
		/// item pair to open the app drawer at once.
		/// </summary>
		public const string ExtraNewlyAddedItemId = "NewlyAddedItemId";
		public const string ExtraNewlyAddedItemMessage = "NewlyAddedItemMessage";
		public const string ExtraShowAddMembers = "showAddMembers";

		/// <summary>
		/// Bundle keys for the check-in view and the jiffy gif flag, written only when the matching
		/// state is valid.
		/// </summary>
		const string CheckInTagMapBlobHash = "checkin_mapblobhash";
		const string CheckInTagPos = "checkin_pos";
		const string CheckInText = "checkin_text";
		const string JiffyGifValidState = "jiffygif_validstate";
		/// <summary>
		/// Tracks whether the buttons container is scrolled to reveal the search button, so that
		/// the scroll and the fade run only when the text switches between blank and non-blank.
		/// </summary>
		bool _ShowingSearchActions = false;

		/// <summary>
		/// Set when the drawer opens to Apps or Stickers straight from the Keyboard state. While it
		/// is set, SetDrawerState leaves the drawer margin alone and skips ResetDrawerState;
		/// OnGlobalLayout runs that reset once it sees the keyboard gone, so the final layout is
		/// computed after the keyboard has left.
		/// </summary>
		bool Hack_ResetDrawerState_After_KeyboardDismissAnimation = false;

		#endregion

		#region Constructors

		public FeedFragment ()
		{

		}

		/// <summary>
		/// Reads saved state first and arguments second. A missing feed id throws, while an unknown
		/// feed leaves the view model null and navigates back; on success two view models are
		/// registered with the base fragment.
		/// </summary>
		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			// -1 means no saved history limit, which leaves the view model's own default in place.
			long historyLimit = -1;
			bool shouldShowBlockedContactsAlert = false;

			this._DrawerState = DrawerState.Hidden;
			if (savedInstanceState != null) {
				historyLimit = savedInstanceState.GetLong (ExtraHistoryLimit, -1L);
				shouldShowBlockedContactsAlert = savedInstanceState.GetBoolean (ExtraBlockedContactsAlertShown, false);
				// GetInt returns 0 when the key is absent, which maps to Hidden as the first enum
				// member.
				_InitialDrawerState = (DrawerState)savedInstanceState.GetInt (ExtraDrawerState);

				_CheckInMapBlobHash = savedInstanceState.GetByteArray(CheckInTagMapBlobHash);
				// Eight strings written by SerializeXamarinPosition, or null when no check-in was
				// saved, which DeserializeXamarinPosition returns as null.
				IList<string> temp = savedInstanceState.GetStringArrayList(CheckInTagPos);
				_CheckInPos = DeserializeXamarinPosition(temp);
				_SavedCheckInText = savedInstanceState.GetString(CheckInText);
				_ValidJiffyGifState = savedInstanceState.GetBoolean(JiffyGifValidState, false);
			}
			else
			{
				_InitialDrawerState = DrawerState.Hidden;
			}

			// Both ids default to -1 when absent; only a missing feed id is fatal.
			var feedId = this.Arguments.GetLong("zaldaria.intent.extra.FEED_ID", -1L);
			var objectId = this.Arguments.GetLong("zaldaria.intent.extra.OBJECT_ID", -1L);
			_Predecessor = Arguments.GetInt (FeedFragment.ExtraPredecessorType, -1);

			if (feedId == -1) {
				throw new InvalidProgramException("FeedFragment needs a FeedId!");
			}

			// If the feed does not exist the user is told and sent back, and the rest of OnCreate
			// is skipped, leaving a null view model.
			try	{
				_ViewModel = new FeedContentViewModel (feedId, objectId, this);
				_ViewModel.IsBlockedContactsInChatShown = shouldShowBlockedContactsAlert;
			}
			catch (ArgumentException e) {
				Logger.WriteLine ("Feed not {0} found! {1}", feedId, e);
				PlatformTasks.Toast (this, Catalog.GetString ("Chat not found!","This chat cannot be found in our system... maybe it doesn't exist anymore") , false);
				Activity.OnBackPressed ();
				return;
			}

			// A restored limit overrides the default that the new view model chose.
			if (historyLimit != -1) {
				_ViewModel.HistoryLimit = historyLimit;
			}

			// Registered only after the view model exists; the early return above skips both
			// registrations.
			RegisterViewModel (_ViewModel);
			_SpecialHeartViewModel = new SpecialHeartViewModel (this);
			RegisterViewModel (_SpecialHeartViewModel);
		}

		public override void OnActivityCreated (Bundle savedInstanceState)
		{
			base.OnActivityCreated (savedInstanceState);
			SetHasOptionsMenu (true);
		}

		public override void OnCreateOptionsMenu (IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate (Resource.Menu.feed, menu);
		}

		public override bool OnOptionsItemSelected (IMenuItem item)
		{
			// Home marks the feed's notifications as seen and navigates back the same way
			// LeaveChat does; the draw item toggles the side menu.
			switch (item.ItemId) {
			case Android.Resource.Id.Home:
				// Shared storage is locked around each access in this class, as it is here.
				lock (Core.App.Shared.Storage) {
					Core.App.Shared.Storage.App.MarkFeedNotificationsSeen (_ViewModel.FeedId);
				}

				// If the predecessor of this class was a tablet 
				// we have to perform a different structure of code
				// to move back to the activity chat list.
				if (_Predecessor == FeedFragment._PredecessorTablet) {
					HomeActivityTablet tablet = (HomeActivityTablet)Activity;
					tablet.OnBackPressed();
				}
				else {
				
					// So it wasn't a tablet, it must then be a phone
					// we'll have to typecast a different object
					// and run a different movement protocol
					// back to the chat list.
					FeedActivity activity = (FeedActivity)Activity;
					activity.GoBackToFeedList ();
				}
				return true;
			case Resource.Id.menu_feed_draw:
				// Any open drawer is closed first, because SetDrawerState keeps side-menu sliding
				// disabled while the drawer is in a state other than Hidden.
				if (_DrawerState != DrawerState.Hidden) {
					DismissAppDrawer();
				}

				if (_SlidingMenu.IsMenuShowing) {
					_SlidingMenu.ShowContent();
				}
				else {
					_SlidingMenu.ShowMenu();
				}
				return true;

			default:
				return base.OnOptionsItemSelected (item);
			}
		}

		/// <summary>
		/// Restores controls hidden by a recording that OnPause cancelled, captures the activity
		/// orientation, publishes the current feed id, rebuilds any check-in view, and leaves the
		/// chat when the view model asks.
		/// </summary>
		public override void OnResume ()
		{
			base.OnResume ();

			if (_CancelAudioWhenOnPause) {
				_CancelAudioWhenOnPause = false;
				_CancelAudioWhenOnPause = true;
				_SendButton.Visibility = ViewStates.Visible;
				_DrawerButton.Visibility = ViewStates.Visible;
				// The microphone press faded the drawer button to zero with FillAfter, so a 1 ms
				// fade back to full opacity with FillAfter is what makes it visible again.
				AlphaAnimation animation1 = new AlphaAnimation(0.0f, 1.0f);
				animation1.Duration = 1;
				animation1.FillAfter = true;
				_DrawerButton.StartAnimation(animation1);
				_SlidingMenu.SlidingEnabled = true;
				_TextEntry.Visibility = ViewStates.Visible;
				_StickerButton.Visibility = ViewStates.Visible;
			}

			// Captured here so that closing the drawer and FinishedRecording can undo the
			// orientation lock applied in StartedRecording.
			_RequestedActivityOrientation = Activity.RequestedOrientation;

			// Cleared again to -1 in OnPause, so the value names the feed only while this fragment
			// is resumed.
			if (_ViewModel != null && Feed != null)
				AppSupport.CurrentFeedId = Feed.Id;

			// Returns immediately unless both the map blob hash and the position are set.
			GenerateCheckInView(_CheckInMapBlobHash, _CheckInPos);

			if (_ViewModel != null) {
				if (_ViewModel.ShouldLeaveChat) {
					// The side menu is closed first, so that leaving the chat lands on the content
					// rather than on an open menu.
					if (_SlidingMenu.IsMenuShowing) {
						_SlidingMenu.ShowContent();
					}

					LeaveChat ();
				}

				// If the chat the user is in gets a block request toast
				// alert, recieved by the view model, the user will be removed 
				// from the chat fragment and taken to the chat select activity.
				_ViewModel.PromptBlockedContactExistedAlertIfNeeded (this);
			}
		}

		/// <summary>
		/// Forwards to the nested content fragment when it exists; before OnCreateView, or when the
		/// feed was not found, this does nothing.
		/// </summary>
		public void RefreshList()
		{
			if (_FeedContentFragment != null) {
				_FeedContentFragment.RefreshList ();
			}
		}
		/// <summary>
		/// The host must be HomeActivityTablet when _Predecessor holds the tablet value and
		/// FeedActivity otherwise, because both casts are direct.
		/// </summary>
		public void LeaveChat()
		{
			// If the predecessor of this class was a tablet 
			// we have to perform a different structure of code
			// to move back to the activity chat list.
			if (_Predecessor == FeedFragment._PredecessorTablet) {
				HomeActivityTablet tablet = (HomeActivityTablet)Activity;
				tablet.OnBackPressed();
			}
			else {
				
				// So it wasn't a tablet, it must then be a phone
				// we'll have to typecast a different object
				// and run a different movement protocol
				// back to the chat list.
				FeedActivity activity = (FeedActivity)Activity;
				activity.GoBackToFeedList ();
			}
		}
		#endregion

	
		/// <summary>
		/// Clears the current feed id, stores the draft text in the view model so OnViewCreated can
		/// restore it, and cancels any recording in progress rather than keeping it across the
		/// pause.
		/// </summary>
		public override void OnPause ()
		{
			base.OnPause ();
			AppSupport.CurrentFeedId = -1;

			if (_ViewModel != null)
				_ViewModel.PendingText = _TextEntry.Text;

			if (_AudioRecorderProvider != null) {
				// Tells OnResume to restore the input controls that were hidden when recording
				// started.
				_CancelAudioWhenOnPause = true;
				_RecordingBar.Visibility = ViewStates.Gone;
				_SearchButton.Visibility = ViewStates.Visible;
				_AudioRecorderProvider.CancelRecording();
				// Nulling the provider lets QuickRecordAudio start a fresh recording later; it
				// refuses while one exists.
				_AudioRecorderProvider = null;
			}
		}

		public override void OnSaveInstanceState (Bundle outState)
		{
			base.OnSaveInstanceState (outState);
			// The drawer state is saved even without a view model; OnCreate always reads it back.
			outState.PutInt (ExtraDrawerState, (int) _DrawerState);
			if (_ViewModel != null) {
				outState.PutLong (ExtraHistoryLimit, _ViewModel.HistoryLimit);
				outState.PutBoolean (ExtraBlockedContactsAlertShown, _ViewModel.IsBlockedContactsInChatShown);
			}

			// Bring the check-in view to a no-fault state
			if (ValidCheckInState()) {
				outState.PutByteArray (CheckInTagMapBlobHash, _CheckInMapBlobHash);
				outState.PutStringArrayList (CheckInTagPos, SerializeXamarinPosition (_CheckInPos));

				// The check-in view shown in the drawer has its own message_text field, and its
				// text is saved so GenerateCheckInView can pass it back as _SavedCheckInText.
				View v = _DrawerContainer.CurrentView;
				EditText et = v.FindViewById<EditText> (Resource.Id.message_text);
				outState.PutString (CheckInText, et.Text);
			}

			// Only a true flag is written, because restoring reads false when the key is missing.
			if (ValidJiffyGifState ()) {
				outState.PutBoolean(JiffyGifValidState, _ValidJiffyGifState);
			}
		}

		// Gets if the check in state has valid non-neutral values.
		private bool ValidCheckInState()
		{
			// There is no valid case when a mapblobhash or a position is not found.
			if (_CheckInMapBlobHash == null || _CheckInPos == null) {
				return false;
			}

			return true;
		}


		// Gets if the jiffy gif state has valid non-neutral values.
		private bool ValidJiffyGifState()
		{
			return _ValidJiffyGifState;
		}

		/// <summary>
		/// Lets the jiffy gif view mark itself active, so that OnSaveInstanceState keeps the flag
		/// and OnStart restores the drawer under the JiffyGIF title.
		/// </summary>
		public void SetValidJiffyGifState(bool valid)
		{
			_ValidJiffyGifState = valid;
		}

		// Returns a shortname of the Xamarin.Geolocation.Position class.
		private IList<string> SerializeXamarinPosition(Xamarin.Geolocation.Position pos)
		{
			// A null position produces a null list, which Bundle stores and
			// DeserializeXamarinPosition turns back into null.
			if (pos == null) {
				return null;
			}

			// Fixed order, read by index on the way back: 0 accuracy, 1 altitude, 2 altitude
			// accuracy, 3 heading, 4 latitude, 5 longitude, 6 speed, 7 timestamp. Changing the
			// order or count breaks restoring bundles saved earlier.
			var strings = new List<String> ();
			strings.Add (pos.Accuracy.ToString ());
			strings.Add (pos.Altitude.ToString ());
			strings.Add (pos.AltitudeAccuracy.ToString ());
			strings.Add (pos.Heading.ToString ());
			strings.Add (pos.Latitude.ToString ());
			strings.Add (pos.Longitude.ToString ());
			strings.Add (pos.Speed.ToString ());
			strings.Add (pos.Timestamp.ToString ());

			return strings;
		}

		// Gets a Xamarin.Geolocation.Position class from a shortname.
		private Xamarin.Geolocation.Position DeserializeXamarinPosition(IList<string> s)
		{
			// A list shorter than eight entries throws while the position below is built; the code
			// does not check the count.
			if (s == null) {
				return null;
			}

			// The constructor and timestamp corrections are the reason why we can't do 
			// an intent.PutParceable(pos) type operation since Xamarin.Geolocation.Position
			// doesn't have a constructor for that.

			var pos = new Xamarin.Geolocation.Position () {	Accuracy = Convert.ToDouble(s[0]),
				Altitude = Convert.ToDouble(s[1]),
				AltitudeAccuracy = Convert.ToDouble(s[2]),
				Heading = Convert.ToDouble(s[3]),
				Latitude = Convert.ToDouble(s[4]),
				Longitude = Convert.ToDouble(s[5]),
				Speed = Convert.ToDouble(s[6]),
				Timestamp = DateTimeOffset.Parse(s[7])
			};

			return pos;
		}

		/// <summary>
		/// Only writes a log line; nothing in the drawer is reloaded.
		/// </summary>
		public void ReloadAppDrawer ()
		{
		
			System.Console.WriteLine ("FeedFragment::ReloadAppDrawer()");

		}

		/// <summary>
		/// Reads through _ViewModel, so callers check _ViewModel first, as OnResume does.
		/// </summary>
		public Feed Feed {
			get { return _ViewModel.Feed; }
		}

		/// <summary>
		/// Returns this fragment as the context provider required by the feed content view model
		/// interface.
		/// </summary>
		public IContextProvider Context {
			get { return this; }
		}

		/// <summary>
		/// Returns true only when it consumed the back press by closing an open drawer. With no
		/// drawer open it hides the keyboard but still returns false, so the activity handles back
		/// as well; when not resumed it does nothing and returns false.
		/// </summary>
		public bool HandleBackPressed() {
			// Resume just doesn't work sometimes!
			if (!this.IsResumed) {
				return false;
			}

			if (_DrawerState != DrawerState.Hidden && _DrawerState != DrawerState.Keyboard) {
				DismissAppDrawer();
				return true;
			} else { // minimize the keyboard
				var inputManager = (InputMethodManager) Activity.GetSystemService(Android.Content.Context.InputMethodService);
				if (inputManager != null) {
					inputManager.HideSoftInputFromWindow(_TextEntry.WindowToken, HideSoftInputFlags.None);
				}
			}
			return false;
		}
		#region Fragment LifecycleEvents

		/// <summary>
		/// Every view field is looked up before the null view model check, so OnDestroyView, which
		/// uses them without checks, still finds them set when the feed was not found. The nested
		/// content fragment is then reused by tag or created.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_Tracker = new OmletBitmapTracker();

			View view = inflater.Inflate(Resource.Layout.feed_fragment, null);
			_SpecialGroupView = view.FindViewById<ViewGroup>(Resource.Id.special_view_group);
			_SpecialView = view.FindViewById<GifImageView>(Resource.Id.special_view);
			// CenterCrop fills the overlay area with the special gif and crops whatever does not
			// fit.
			_SpecialView.SetScaleType(ImageView.ScaleType.CenterCrop);

			_TextEntry = view.FindViewById<FeedEditText>(Resource.Id.message_text);
			_SendButton = view.FindViewById<Button>(Resource.Id.send_button);
			_InputBar = view.FindViewById<ViewGroup>(Resource.Id.input_bar);
			_FeedView = view.FindViewById<View>(Resource.Id.feed_content_fragment_container);
			_CushionView = view.FindViewById<View>(Resource.Id.drawer_cushion);
			_DrawerContainer = view.FindViewById<ViewSwitcher>(Resource.Id.drawer_view);
			_DrawerButton = view.FindViewById<ImageButton>(Resource.Id.button_drawer);
			_DrawerTitle = view.FindViewById<TextView>(Resource.Id.drawer_title);
			_StickerButton = view.FindViewById<ImageButton>(Resource.Id.button_stickers);
			_RecordingBar = view.FindViewById<ViewGroup>(Resource.Id.recording_bar);
			_RecordingTimer = view.FindViewById<TextView>(Resource.Id.recording_time);
			_RecordingInstructions = view.FindViewById<TextView>(Resource.Id.recording_instructions);
			_SearchButton = view.FindViewById<ImageButton>(Resource.Id.imageButton2);
			_ButtonsContainer = view.FindViewById<FrozenHorizontalScrollView>(Resource.Id.buttons_container);

			if (_ViewModel == null) {
				return view;
			}

			// The feed content fragment is nested inside this fragment, and child
			// fragment managers are only available from API 17 on, so the activity's
			// fragment manager is used before that.
			FragmentManager fragmentManager;
			if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1) {
				fragmentManager = this.ChildFragmentManager;
			} else {
				fragmentManager = this.Activity.FragmentManager;
			}

			// Reusing the fragment by tag keeps a restored content fragment from being duplicated
			// after the activity is recreated.
			_FeedContentFragment = fragmentManager.FindFragmentByTag(FragmentTagContent) as FeedContentFragment;
			if (_FeedContentFragment == null) {
				_FeedContentFragment = new FeedContentFragment();
				fragmentManager.BeginTransaction().Replace(Resource.Id.feed_content_fragment_container, _FeedContentFragment, FragmentTagContent).Commit();

			}
			// Assigned every time, including to a restored fragment, which otherwise would not
			// have the view model.
			_FeedContentFragment.ViewModel = _ViewModel; 

			return view;
		}
		
		/// <summary>
		/// Hooks the listeners that OnDestroyView removes, so the two lists must stay matched. It
		/// restores the draft text only into an empty field, then either opens the app drawer for a
		/// newly added item or shows the one-time drawer tutorial.
		/// </summary>
		public override void OnViewCreated(View view, Bundle savedInstanceState)
		{
			base.OnViewCreated(view, savedInstanceState);
			if (_ViewModel == null) {
				return;
			}

			// The parent container's layout passes drive OnGlobalLayout, and its window frame and
			// root height are used by IsKeyboardVisible.
			_MainView = (View) view.Parent;
			_MainView.ViewTreeObserver.AddOnGlobalLayoutListener (this);

			_FeedContentFragment.Delegate = this;
			_SpecialGroupView.Click += OnClickSpecialView;
			_TextEntry.SetSelection(_TextEntry.Text.Length);

			// FreezesText makes the field keep its text through saved view state, which is why the
			// pending text is applied only when the field is empty.
			_TextEntry.FreezesText = true;
			_TextEntry.EditorAction += TextEditorAction;
			_TextEntry.FocusChange += TextEntryFocusChanged;
			_TextEntry.TextChanged += TextEntryTextChanged;
			_TextEntry.Click += TextEntryOnClick;


			_SendButton.Click += SendButtonClicked;
			// The touch listener runs before the click listener, so OnTouch can take over the
			// press for recording when the text is empty.
			_SendButton.SetOnTouchListener(this);
			
			_DrawerContainer.FocusChange += DrawerSwitcherFocusChanged;
			_DrawerButton.Click += DrawerButtonClicked;
			_StickerButton.Click += StickerButtonClicked;
			_SearchButton.Click += SearchButtonClicked;

			var pendingText = _ViewModel.PendingText;
			if (String.IsNullOrEmpty (_TextEntry.Text) && pendingText != null) {
				_TextEntry.Text = pendingText;
				_TextEntry.SetSelection (pendingText.Length);
			}

			String newlyAddedItemId = Arguments.GetString (FeedFragment.ExtraNewlyAddedItemId);

			// Show the add a member(s) process, the group has just been made.
			if (newlyAddedItemId != null && newlyAddedItemId.Length > 0) {
				// The newly added item id and message are passed through to the app drawer;
				// CreateAndShowAppDrawer merges them with the feed id and predecessor.
				var tempArg = new Bundle ();
				tempArg.PutString (FeedFragment.ExtraNewlyAddedItemId, Arguments.GetString (FeedFragment.ExtraNewlyAddedItemId));
				tempArg.PutString (FeedFragment.ExtraNewlyAddedItemMessage, Arguments.GetString (FeedFragment.ExtraNewlyAddedItemMessage));
				CreateAndShowAppDrawer (tempArg);
			}
			else {
			// show the app draw promo flag
                // tablets don't show this tutorial arrow
                if (_Predecessor != FeedFragment._PredecessorTablet) {
					// A one-time tutorial anchored above the drawer button; it is shown at most
					// once across launches.
					TutorialDialog.ShowOneTimeDialog (_DrawerButton, 
						TutorialDialog.OneTimeDialog.OpenAppDrawer, TutorialDialog.DialogLocation.AboveView);
				}
			}
		}

        /// <summary>
        /// Lets a host show the same one-time drawer tutorial that phones get in OnViewCreated.
        /// </summary>
        public void ShowOpenAppDrawerTutorialDialog()
        {
            TutorialDialog.ShowOneTimeDialog(_DrawerButton,
                TutorialDialog.OneTimeDialog.OpenAppDrawer, TutorialDialog.DialogLocation.AboveView);
        }

		/// <summary>
		/// Unhooks itself before showing the tutorial, so it acts once per subscription, after the
		/// drawer button has been laid out and has a position to anchor to.
		/// </summary>
		private void OnTabletDrawerButtonGlobalLayout (object sender, EventArgs e)
		{
			_DrawerButton.ViewTreeObserver.GlobalLayout -= OnTabletDrawerButtonGlobalLayout;
			TutorialDialog.ShowOneTimeDialog (_DrawerButton, 
				TutorialDialog.OneTimeDialog.OpenAppDrawer, TutorialDialog.DialogLocation.AboveView);
		}

		/// <summary>
		/// A keyboard coming up closes any open drawer; a keyboard going away needs nothing here.
		/// </summary>
		private void KeyboardVisibilityChanged (object sender, bool visible)
		{

			if (visible) {
				DismissAppDrawer ();
			}
		}


		public void TextEntryOnClick(object o, EventArgs ev) {
		}

		/// <summary>
		/// Starts the bitmap tracker, which OnStop stops, then sets the send button icon and
		/// applies the restored drawer state without animation.
		/// </summary>
		public override void OnStart ()
		{
			base.OnStart ();
			_Tracker.OnStart ();
			if (_ViewModel == null) {
				return;
			}

			UpdateSendButton();
			// With a pending check-in or jiffy gif, _InitialDrawerState is kept, so the restore
			// runs again on the next OnStart; otherwise it is applied once and cleared.
			// SetDrawerState ignores a state equal to the current one, so a restored Hidden does
			// nothing.
			if (_InitialDrawerState != null) {
				if (ValidCheckInState ()) {
					SetDrawerState(_InitialDrawerState.Value, Catalog.GetString("Check-In"), false);
					GenerateCheckInView (_CheckInMapBlobHash, _CheckInPos);
				} else if (ValidJiffyGifState ()) {
					SetDrawerState (_InitialDrawerState.Value, Catalog.GetString ("JiffyGIF"), false);
				} else {
					SetDrawerState (_InitialDrawerState.Value, String.Empty, false);
					_InitialDrawerState = null;
				}
			}
		}
		
		public override void OnStop ()
		{
			_Tracker.OnStop ();
			base.OnStop ();
		}

		public override void OnDestroy ()
		{
			base.OnDestroy ();

		}

		/// <summary>
		/// Unhooks everything that OnViewCreated hooked and clears the content fragment's delegate,
		/// so no callbacks reach this fragment after its view is gone.
		/// </summary>
		public override void OnDestroyView ()
		{
			if (_FeedContentFragment != null)
				_FeedContentFragment.Delegate = null;

			_TextEntry.EditorAction -= TextEditorAction;
			_TextEntry.FocusChange -= TextEntryFocusChanged;
			_TextEntry.TextChanged -= TextEntryTextChanged;
			_TextEntry.Click -= TextEntryOnClick;

			_SendButton.Click -= SendButtonClicked;
			_StickerButton.Click -= StickerButtonClicked;
			_SearchButton.Click -= SearchButtonClicked;
			_DrawerButton.Click -= DrawerButtonClicked;
			_SendButton.SetOnTouchListener (null);

			_SpecialGroupView.Click -= OnClickSpecialView;

			_DrawerContainer.FocusChange -= DrawerSwitcherFocusChanged;
            if (_MainView != null)
                _MainView.ViewTreeObserver.RemoveGlobalOnLayoutListener(this);

			_Tracker.OnDestroyView ();
			base.OnDestroyView ();
		}

		#endregion
		#region Event Handlers
		#region Set Button Handlers
		/// <summary>
		/// Starts the picture picker with RequestSetFeedPicture; the chosen picture comes back
		/// through OnActivityResult.
		/// </summary>
		public void SetFeedPicture(object sender, EventArgs e) {
			PhotoSelectionUtil.GetPicture (this, RequestSetFeedPicture, false, _ViewModel.LocalizedSetChatPicture, true);
		}
		/// <summary>
		/// Asks for a new name prefilled with the current one. Whitespace-only input shows an
		/// error; otherwise the name is saved as entered, since trimming is used only for the
		/// emptiness check. The keyboard is hidden whatever the outcome, including cancel.
		/// </summary>
		public void PromptFeedName (object sender, EventArgs e) {
			if (_ViewModel.AlertForNoAccess(this))
				return;
			ExceptionSupport.DieOnException(PlatformTasks.StringEntry (this, _ViewModel.LocalizedSetChatName, _ViewModel.Feed.Name, true).ContinueWith (t => {
				if (!t.IsCanceled && !t.IsFaulted) {
					var name = t.Result;
					var trimmedName = name.Trim ();
					if (string.IsNullOrEmpty (trimmedName)) {
						ExceptionSupport.DieOnException(PlatformTasks.AlertDialog(this, _ViewModel.LocalizedCannotSetChatName, _ViewModel.LocalizedCannotSetChatNameMsg, null));
					}
					else {
						ActionUtility.SetFeedNameNoBackgrounding (_ViewModel.Feed.Id, name).IgnoreExceptions ();					
					}
				}
				PlatformTasks.HideKeyboard(this);
			}));
		}

		#endregion

		#region Activity callbacks

		/// <summary>
		/// Handles the chat picture result and request code 22 itself and forwards any other
		/// request code to each tagged child fragment that is still attached.
		/// </summary>
		public override void OnActivityResult (int requestCode, Result resultCode, Intent data)
		{
			switch (requestCode) {
			case FeedFragment.RequestSetFeedPicture:
				if (resultCode != Result.Ok) {
					return;
				}
				
                // The media extra is read asynchronously and then processed; each stage stops
                // quietly when cancelled or faulted, and the outer continuation runs on the UI
                // context captured here.
                ExceptionSupport.IgnoreExceptions(data.GetMediaFileExtraAsync(Activity).ContinueWith(t =>
			    {
				    if (t.IsCanceled || t.IsFaulted)
				    {
					    return;
				    }

				    ExceptionSupport.IgnoreExceptions(PhotoSelectionUtil.ProcessMediaFile(t.Result, 640, true).ContinueWith(t2 => {
					    if (t2.IsCanceled || t2.IsFaulted) {
						    return;
					    }
					    ActionUtility.SetFeedPictureNoBackgrounding (_ViewModel.Feed.Id, t2.Result).IgnoreExceptions ();
				    }), true);
			    }, TaskScheduler.FromCurrentSynchronizationContext()), true);
				break;
			case 22 /* Add Attachment */ :
				if (resultCode == Result.Ok) {
					// The entry field is cleared on success even when no data came back.
					_TextEntry.Text = "";

					if ( data != null ) {

						// With OnlyOnRanToCompletion the continuation is skipped on fault or
						// cancel, so the checks inside only repeat that guard. The isSticker and
						// isPhoto extras choose between sending the bytes as a sticker and sending
						// the picture; anything else is only logged.
						ExceptionSupport.IgnoreExceptions(data.GetMediaFileExtraAsync(Activity).ContinueWith(t => {
							if (t.IsCanceled || t.IsFaulted) {
								return;
							}
							if (data.GetBooleanExtra("isSticker", false)) {
								Sendable<IStickerObj> sendable = Sendable<IStickerObj>.CreateSticker(t.Result.GetStream().ReadAsByteArray());
								ExceptionSupport.IgnoreExceptions(sendable.SendToFeedAsync (_ViewModel.Feed.Id), true);
								GA.TrackEvent (GA.Category.Navigation, GA.Action.Sticker);
							} else if (data.GetBooleanExtra("isPhoto", false)) {
								PhotoPickerAppItem.SendWebPicture (this, t.Result, _ViewModel.Feed.Id);
							} else {
								Console.WriteLine ("Unrecognized media sent to feed");
							}
						}, TaskContinuationOptions.OnlyOnRanToCompletion), true);
					}


				}
				break;
			
			default:
				FragmentManager fragmentManager;
				// Uses the same API 17 switch as OnCreateView; a tagged fragment receives the
				// result only if it is neither detached nor being removed.
				if (Build.VERSION.SdkInt >= BuildVersionCodes.JellyBeanMr1) {
					fragmentManager = this.ChildFragmentManager;
				} else {
					fragmentManager = this.Activity.FragmentManager;
				}

				if (fragmentManager != null) {
					var fragment = fragmentManager.FindFragmentByTag(FragmentTagApps);
					if (fragment != null && !fragment.IsDetached && !fragment.IsRemoving) {
						fragment.OnActivityResult(requestCode, resultCode, data);
					}
					
					fragment = fragmentManager.FindFragmentByTag(FragmentTagContent);
					if (fragment != null && !fragment.IsDetached && !fragment.IsRemoving) {
						fragment.OnActivityResult(requestCode, resultCode, data);
					}
					
					fragment = fragmentManager.FindFragmentByTag(FragmentTagDrawer);
					if (fragment != null && !fragment.IsDetached && !fragment.IsRemoving) {
						fragment.OnActivityResult(requestCode, resultCode, data);
					}
					
					fragment = fragmentManager.FindFragmentByTag(FragmentTagStickers);
					if (fragment != null && !fragment.IsDetached && !fragment.IsRemoving) {
						fragment.OnActivityResult(requestCode, resultCode, data);
					}
				}
				break;
			}
		}

		/// <summary>
		/// Asks the package manager on every read, so it reflects the device's hardware rather than
		/// a cached value.
		/// </summary>
		bool HasMicrophone {
			get { return Activity.PackageManager.HasSystemFeature (PackageManager.FeatureMicrophone); }
		}

		/// <summary>
		/// Only checks the permission through the application context and never requests it;
		/// QuickRecordAudio shows an alert when it is missing.
		/// </summary>
		bool HasPermissionToRecordAudio {
			get {
				string permission = Android.Manifest.Permission.RecordAudio;
				var result = Android.App.Application.Context.CheckCallingOrSelfPermission (permission);
				return result == Permission.Granted;
			}
		}

		/// <summary>
		/// Uses orange icons when the view model has no FeedIdentity and blue ones when it has one.
		/// The microphone icon appears only for empty text on a device with a microphone, the same
		/// condition OnTouch uses to take over the press for recording.
		/// </summary>
		void UpdateSendButton() {
			if (_ViewModel.FeedIdentity == null) {
				if (_TextEntry.Text.Length == 0 && HasMicrophone) {
					_SendButton.SetBackgroundResource (Resource.Drawable.orange_mic_button);
				} else {
					_SendButton.SetBackgroundResource (Resource.Drawable.orange_send_button);
				}
			} else {
				if (_TextEntry.Text.Length == 0 && HasMicrophone) {
					_SendButton.SetBackgroundResource (Resource.Drawable.blue_mic_button);
				} else {
					_SendButton.SetBackgroundResource (Resource.Drawable.blue_send_button);
				}
			}
		}

		/// <summary>
		/// Reveals the search button for non-blank text by scrolling the buttons container to its
		/// end and fading the button in, and reverses this when the text goes blank.
		/// </summary>
		void UpdateTextActionsBar() {

			if (!string.IsNullOrWhiteSpace (_TextEntry.Text)) {
				_SearchButton.Visibility = ViewStates.Visible;
				if (!_ShowingSearchActions) {
					_ShowingSearchActions = true;
					_ButtonsContainer.SmoothScrollTo (_ButtonsContainer.Width, 0);
					// Animating the .Visibility to .Visible breaks on < JB
					// so we're just going to change the alpha to 0 or 1.
					if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb) {
						// The 300 ms fade matches AnimationDuration used for the drawer.
						ObjectAnimator animation = ObjectAnimator.OfFloat (_SearchButton, "alpha", 0, 1);
						animation.SetDuration (300);
						animation.Start ();
					}
				}
			}
			else {
				if (_ShowingSearchActions) {
					_ShowingSearchActions = false;
					_ButtonsContainer.SmoothScrollTo (0, 0);
					if (Build.VERSION.SdkInt >= BuildVersionCodes.Honeycomb) {
						ObjectAnimator animation = ObjectAnimator.OfFloat (_SearchButton, "alpha", 1, 0);
						animation.SetDuration (300);
						animation.Start ();
					}
				}
			}
		}

		private void DrawerSwitcherFocusChanged(object sender, View.FocusChangeEventArgs e)
		{
			// Losing focus from the drawer closes it, which also covers focus moving to the text
			// field.
			if (!e.HasFocus) DismissAppDrawer();
		}

		/// <summary>
		/// Async void, so control returns to the caller at the first await and a StayOpen change
		/// finishes later. Requests are dropped when the fragment is not attached, when the state
		/// is unchanged or while another change is in progress, and callers cannot tell that a
		/// request was ignored.
		/// </summary>
		public async void SetDrawerState(DrawerState state, String title = "", bool animate = true)
		{
			if (!IsAdded) {
				Console.WriteLine ("Not attached to an activity!");
				return;
			}

			if (state == _DrawerState) return;

			if (_DrawerChanging) return;

			// A Keyboard request while the keyboard is already up only records the state when
			// nothing is open; from an open drawer it falls through to the Keyboarding transition.
			if (state == DrawerState.Keyboard && IsKeyboardVisible()) {
				if (_DrawerState == DrawerState.Hidden || _DrawerState == DrawerState.Keyboard) {
					_DrawerState = DrawerState.Keyboard;
					return;
				}
			}

			var oldState = _DrawerState;

			int duration = AnimationDuration;
			// Every pair of distinct states lands in one branch. For example Apps to Stickers is
			// StayOpen, Hidden to Apps is Opening, and Keyboard to Hidden is Closing, which also
			// clears the check-in data so it is neither saved nor rebuilt.
			DrawerStateTransition transition = DrawerStateTransition.StayOpen;
			if (state == DrawerState.Keyboard) {
				transition = DrawerStateTransition.Keyboarding;
				duration = 0;
			} else if (!DrawerIsShown && state != DrawerState.Hidden) {
				transition = DrawerStateTransition.Opening;
			} else if (DrawerIsShown && state != DrawerState.Hidden) {
				transition = DrawerStateTransition.StayOpen;
			} else if (oldState != DrawerState.Hidden && state == DrawerState.Hidden) {
				transition = DrawerStateTransition.Closing;
				_CheckInMapBlobHash = null;
				_CheckInPos = null;

			}
			
			_DrawerState = state;
			_DrawerTitle.Text = title;
			// Side-menu swiping is allowed only while Hidden; Keyboard and every open state
			// disable it.
			_SlidingMenu.SlidingEnabled = (state == DrawerState.Hidden);
			
			// The sticker button shows its selected icon only in the Stickers state.
			var iconId = state == DrawerState.Stickers ? Resource.Drawable.selected_button_emoticon : Resource.Drawable.orange_button_emoticon;
			_StickerButton.SetBackgroundDrawable(Resources.GetDrawable(iconId));
			

			// From here until the StayOpen delay ends or ResetDrawerState finishes, any further
			// change is dropped.
			_DrawerChanging = true;
			if (transition == DrawerStateTransition.StayOpen) {
				if (state != DrawerState.Keyboard) {
					HideKeyboard();
				}

				if (state == DrawerState.App) {
					_SendButton.Visibility = ViewStates.Gone;
					_TextEntry.Visibility = ViewStates.Gone;
					_StickerButton.Visibility = ViewStates.Gone;
					_DrawerTitle.Visibility = ViewStates.Visible;
					_SearchButton.Visibility = ViewStates.Invisible;

				} else {
					_SendButton.Visibility = ViewStates.Visible;
					_TextEntry.Visibility = ViewStates.Visible;
					_StickerButton.Visibility = ViewStates.Visible;
					_DrawerTitle.Visibility = ViewStates.Gone;
				}

				// Waits one animation length before accepting another change, although nothing is
				// animated on this path.
				await Task.Delay(AnimationDuration);

				_DrawerChanging = false;
				return;
			}

            // Going back to the app list, or closing, drops the view pushed at index 1 by
            // PresentViewInDrawer and shows index 0 again.
            if (state == DrawerState.Apps || state == DrawerState.Hidden)
            {
                if (_DrawerContainer.CurrentView != null &&
                    _DrawerContainer.IndexOfChild(_DrawerContainer.CurrentView) != 0)
                {
                    _DrawerContainer.ShowPrevious();
                    _DrawerContainer.RemoveViewAt(1);
                }
            }

			
			var drawerButtonParams = _DrawerButton.LayoutParameters as ViewGroup.MarginLayoutParams;
			var drawerParams = _DrawerContainer.LayoutParameters as ViewGroup.MarginLayoutParams;
			var barParams = _InputBar.LayoutParameters as RelativeLayout.LayoutParams;
			var feedParams = _FeedView.LayoutParameters as RelativeLayout.LayoutParams;
			var cushionParams = _CushionView.LayoutParameters as RelativeLayout.LayoutParams;
			
			// The cushion is zeroed before anything moves; ResetDrawerState later gives it the
			// drawer height when the drawer stays open.
			cushionParams.Height = 0;
			_CushionView.LayoutParameters = cushionParams;

			if (oldState == DrawerState.Keyboard)
			{
				// Opening from the keyboard defers the layout reset until OnGlobalLayout sees the
				// keyboard gone.
				if (state == DrawerState.Apps || state == DrawerState.Stickers)
				{
					Hack_ResetDrawerState_After_KeyboardDismissAnimation = true;
				}
			}

			if (transition == DrawerStateTransition.Keyboarding) {
				_DrawerClosing = true;
				_SendButton.Visibility = ViewStates.Visible;
				_TextEntry.Visibility = ViewStates.Visible;
				_StickerButton.Visibility = ViewStates.Visible;
				_DrawerTitle.Visibility = ViewStates.Gone;
				
				// The drawer is parked above its slot by its own height while bar and feed return
				// to rest; the button rotation from 0 to 0 clears any 45 degree fill.
				drawerParams.TopMargin = -drawerParams.Height;
				barParams.BottomMargin = 0;
				feedParams.TopMargin = 0;
				
				// With a drawer height of 300 px, the drawer moves from +300 to 0 in Y while bar
				// and feed move from 0 to -300, so all three slide up together by the drawer
				// height; Closing runs the same movement in reverse.
				_DrawerAnimation = new TranslateAnimation(0, 0, drawerParams.Height, 0);
				_BarAnimation = new TranslateAnimation(0, 0, 0, -drawerParams.Height);
				_FeedViewAnimation = new TranslateAnimation(0, 0, 0, -drawerParams.Height);
				_DrawerButtonAnimation = new RotateAnimation(0, 0, drawerButtonParams.Width/2, drawerButtonParams.Height/2);
				
			} else if (transition == DrawerStateTransition.Opening) {
				_DrawerClosing = false;
				HideKeyboard();
				
				KeyboardToDrawerAnimationHack();
				
				if (state == DrawerState.App) {
					_SendButton.Visibility = ViewStates.Gone;
					_TextEntry.Visibility = ViewStates.Gone;
					_StickerButton.Visibility = ViewStates.Gone;
					_DrawerTitle.Visibility = ViewStates.Visible;
				} else {
					_SendButton.Visibility = ViewStates.Visible;
					_TextEntry.Visibility = ViewStates.Visible;
					_StickerButton.Visibility = ViewStates.Visible;
					_DrawerTitle.Visibility = ViewStates.Gone;
				}
				
				// While the keyboard is still leaving, the margin is left alone so the later reset
				// computes it from the settled layout.
				if (!Hack_ResetDrawerState_After_KeyboardDismissAnimation)
				{
					drawerParams.TopMargin = -drawerParams.Height;
				}
				_DrawerAnimation = new TranslateAnimation(0, 0, drawerParams.Height, 0);
				_BarAnimation = new TranslateAnimation(0, 0, 0, -drawerParams.Height);
				_FeedViewAnimation = new TranslateAnimation(0, 0, 0, -drawerParams.Height);
				// The drawer button turns to 45 degrees and holds there through FillAfter while
				// the drawer stays open.
				_DrawerButtonAnimation = new RotateAnimation(0, 45, drawerButtonParams.Width/2, drawerButtonParams.Height/2);
				
			} else if (transition == DrawerStateTransition.Closing) {
				// Closing gives the activity back the orientation captured in OnResume.
				Activity.RequestedOrientation = _RequestedActivityOrientation;
				_DrawerClosing = true;
				_SendButton.Visibility = ViewStates.Visible;
				_TextEntry.Visibility = ViewStates.Visible;
				_StickerButton.Visibility = ViewStates.Visible;
				_DrawerTitle.Visibility = ViewStates.Gone;
				
				drawerParams.TopMargin = -drawerParams.Height;
				barParams.BottomMargin = 0;
				feedParams.TopMargin = 0;
				
				_DrawerAnimation = new TranslateAnimation(0, 0, 0, drawerParams.Height);
				_BarAnimation = new TranslateAnimation(0, 0, -drawerParams.Height, 0);
				_FeedViewAnimation = new TranslateAnimation(0, 0, -drawerParams.Height, 0);
				_DrawerButtonAnimation = new RotateAnimation(45, 0, drawerButtonParams.Width/2, drawerButtonParams.Height/2);
			}
			
			_InputBar.LayoutParameters = barParams;
			_DrawerContainer.LayoutParameters = drawerParams;
			
			// Animates only when nothing is pending and one end of the change is Hidden. For
			// example Apps to Keyboard does not animate and resets the layout at once, while
			// Hidden to Keyboard animates with the zero duration set earlier.
			animate &= (_PendingAnimations == 0 && (oldState == DrawerState.Hidden || state == DrawerState.Hidden));
			
			if (animate) {
				// Three, because only the feed, bar and drawer animations report to
				// OnAnimationEnd.
				_PendingAnimations = 3;
				
				_DrawerButtonAnimation.Duration = duration;
				_DrawerButtonAnimation.Interpolator = AnimationInterpolator;
				_DrawerButtonAnimation.FillAfter = state != DrawerState.Hidden;
				_DrawerButtonAnimation.FillEnabled = true;
				_DrawerButton.StartAnimation(_DrawerButtonAnimation);
				
				_FeedViewAnimation.Duration = duration;
				_FeedViewAnimation.Interpolator = AnimationInterpolator;
				_FeedViewAnimation.FillAfter = false;
				_FeedViewAnimation.FillEnabled = true;
				_FeedViewAnimation.SetAnimationListener(this);
				_FeedView.StartAnimation(_FeedViewAnimation);
				
				_BarAnimation.Duration = duration;
				_BarAnimation.Interpolator = AnimationInterpolator;
				_BarAnimation.FillAfter = false;
				_BarAnimation.FillEnabled = true;
				_BarAnimation.SetAnimationListener(this);
				_InputBar.StartAnimation(_BarAnimation);
				
				_DrawerAnimation.Duration = duration;
				_DrawerAnimation.Interpolator = AnimationInterpolator;
				_DrawerAnimation.FillAfter = false;
				_DrawerAnimation.FillEnabled = true;
				_DrawerAnimation.SetAnimationListener(this);
				_DrawerContainer.StartAnimation(_DrawerAnimation);
				
			} else {

				// Without animation the reset runs at once, unless the keyboard hack defers it to
				// OnGlobalLayout.
				if (!Hack_ResetDrawerState_After_KeyboardDismissAnimation)
				{
					ResetDrawerState();
				}
				
				// A zero-length run of the button rotation jumps straight to the final angle and
				// holds it while the drawer is open.
				_DrawerButtonAnimation.Duration = 0;
				_DrawerButtonAnimation.Interpolator = AnimationInterpolator;
				_DrawerButtonAnimation.FillAfter = state != DrawerState.Hidden;
				_DrawerButtonAnimation.FillEnabled = true;
				_DrawerButton.StartAnimation(_DrawerButtonAnimation);
			}
		}
						
		/// <summary>
		/// Only awaits 1 ms, and it is called without await, so SetDrawerState never waits on it.
		/// </summary>
		private async void KeyboardToDrawerAnimationHack() 
		{
			await Task.Delay(1);
		}
		/// <summary>
		/// Rebuilds the check-in view from the saved hash and position, and only when the host
		/// implements IFeedFragmentOwner. It makes sure an app drawer fragment fills the drawer
		/// container, then hands the drawer, this fragment and the saved text to the check-in app
		/// item.
		/// </summary>
		private void GenerateCheckInView(byte[] mapBlobHash, Xamarin.Geolocation.Position pos) {
			if (mapBlobHash == null || pos == null) {
				return;
			}

			if (Activity is IFeedFragmentOwner) {
				if (_AppDrawer == null) {

					var fragmentManager = Activity.FragmentManager;

					_AppDrawer = (AppDrawerFragment)fragmentManager.FindFragmentByTag(FragmentTagApps);
					
					if (_AppDrawer == null) {
						_AppDrawer = new AppDrawerFragment();
						var tempArg = new Bundle ();
						tempArg.PutLong ("feedId", _ViewModel.FeedId);
						tempArg.PutInt (FeedFragment.ExtraPredecessorType, _Predecessor);
						_AppDrawer.Arguments = tempArg;
					}
					fragmentManager.BeginTransaction().Replace(Resource.Id.drawer_view, _AppDrawer, FragmentTagApps).Commit();
				}

				var appItem = (CheckInAppItem) new ElvoraDroidAppItemFactory().CheckInApp();

				appItem.CheckIn(true, mapBlobHash, pos, _AppDrawer, this, _SavedCheckInText);
			}
		}

		public void PresentCheckInViewInDrawer(View view, int index, bool success, byte[] mapBlobHash, Xamarin.Geolocation.Position pos) {
			// Recorded so OnSaveInstanceState can keep the check-in across recreation.
			_CheckInMapBlobHash = mapBlobHash;
			_CheckInPos = pos;

			PresentViewInDrawer(view, index); 
		}
		/// <summary>
		/// Adds the view at the index and flips the switcher to it; a current child already at that
		/// index is removed first, so each slot holds one view. For example, with the app list
		/// current at 0 and index 1, the view is added at 1 and ShowNext shows it.
		/// </summary>
		public void PresentViewInDrawer(View view, int index) {
			
			var child = _DrawerContainer.CurrentView;
			if (child != null && _DrawerContainer.IndexOfChild(child) == index) {
				
				_DrawerContainer.RemoveViewAt(index);
			}

			_DrawerContainer.AddView(view, index);
			_DrawerContainer.ShowNext();
			
			view.RequestFocus();
			_DrawerLoading = false;
		}

		/// <summary>
		/// Each of the three listened animations decrements the count, and the last one to end
		/// resets the layout.
		/// </summary>
		public void OnAnimationEnd(Animation animation)
		{
			_PendingAnimations--;
			if (_PendingAnimations == 0) {
				ResetDrawerState();
			}
		}


		public void OnAnimationRepeat(Animation animation)
		{
			// ignore
		}

		public void OnAnimationStart(Animation animation)
		{
			// ignore
		}
		
		/// <summary>
		/// After the animations, the translation is replaced by real layout: the drawer top margin
		/// and the bar bottom margin go to 0, and the cushion takes the drawer's height when open
		/// or 0 when closing, so the bar sits above the drawer. For example, a 300 px drawer leaves
		/// a 300 px cushion. _DrawerChanging is cleared only after the wait.
		/// </summary>
		private async void ResetDrawerState()
		{
			
			var barParams = _InputBar.LayoutParameters as RelativeLayout.LayoutParams;
			var drawerParams = _DrawerContainer.LayoutParameters as RelativeLayout.LayoutParams;
			
			var drawerHeight = drawerParams.Height;

			drawerParams.TopMargin = 0;
			barParams.BottomMargin = 0;
			
			if (_DrawerClosing) {
				var cushionParams = _CushionView.LayoutParameters as RelativeLayout.LayoutParams;
				cushionParams.Height = 0;
				_CushionView.LayoutParameters = cushionParams;
			} else {
				
				var cushionParams = _CushionView.LayoutParameters as RelativeLayout.LayoutParams;
				cushionParams.Height = drawerHeight;
				_CushionView.LayoutParameters = cushionParams;
			}
			
			_DrawerContainer.LayoutParameters = drawerParams;
			_InputBar.LayoutParameters = barParams;

			// HACK: Wait for layout pass to complete
			await Task.Delay(350);

			_DrawerChanging = false;
		}

		/// <summary>
		/// Uses the text field's window token, so it works only while that field is attached to a
		/// window.
		/// </summary>
		private void HideKeyboard()
		{
			var inputManager = (InputMethodManager) Activity.GetSystemService(Android.Content.Context.InputMethodService);
			if (inputManager != null) {
				inputManager.HideSoftInputFromWindow(_TextEntry.WindowToken, HideSoftInputFlags.None);
			}
		}
		#endregion
		/// <summary>
		/// Goes through DispatchAdapter and always asks for animation, which SetDrawerState may
		/// still drop.
		/// </summary>
		public void DismissAppDrawer()
		{
			new DispatchAdapter().Invoke(() => DismissAppDrawer(true));
		}

		public void DismissAppDrawer(bool animate)
		{
			SetDrawerState(DrawerState.Hidden, String.Empty, animate);
		}
		
		/// <summary>
		/// Pressing stickers while the sticker drawer is open brings the keyboard back instead.
		/// Otherwise the tagged sticker fragment is reused only when it belongs to this feed, and
		/// it is placed in the drawer container before the state changes.
		/// </summary>
		private void StickerButtonClicked(object s, EventArgs e)
		{
			// If the user doesn't have access to a chat we don't want to give
			// them the option of stickers
			if (_ViewModel.AlertForNoAccess(this))
				return;

			if (_DrawerState == DrawerState.Stickers) {
				_TextEntry.RequestFocus();
				var inputManager = (InputMethodManager) Activity.GetSystemService(Android.Content.Context.InputMethodService);
				if (inputManager != null) {
					// Once the keyboard shows, the global layout listener moves the state from
					// Stickers to Keyboard.
					inputManager.ShowSoftInput (_TextEntry, ShowFlags.Forced);
				}
				
			} else {
				var fragmentManager = Activity.FragmentManager;
				
				_StickersFragment = (StickersFragment)fragmentManager.FindFragmentByTag(FragmentTagStickers);
				if (_StickersFragment == null || _StickersFragment.FeedId != _ViewModel.FeedId) {
					_StickersFragment = new StickersFragment();
					var tempArg = new Bundle ();
					tempArg.PutLong("feedId", _ViewModel.FeedId);
					tempArg.PutInt (FeedFragment.ExtraPredecessorType, _Predecessor);
					tempArg.PutInt ("CollectionType", (int) StickerCollectionType.Celebrity);
					_StickersFragment.Arguments = tempArg;
				}
				fragmentManager.BeginTransaction().Replace(Resource.Id.drawer_view, _StickersFragment, FragmentTagStickers).Commit();
				
				SetDrawerState(FeedFragment.DrawerState.Stickers);
			}
		}
		/// <summary>
		/// Toggles the drawer: opens a fresh app drawer when nothing is shown and closes whatever
		/// is open otherwise.
		/// </summary>
		private void DrawerButtonClicked(object s, EventArgs e)
		{
			// if the user shouldn't have access to a chat, because they're in a num feed for instance
			// we want to dissalow the draw button to be pressed and activate the presented alert.
			if (_ViewModel.AlertForNoAccess(this))
				return;

			if (!DrawerIsShown) {
				CreateAndShowAppDrawer ();
			} else {
				DismissAppDrawer();
			}
		}
		/// <summary>
		/// Always builds a new drawer fragment; extra arguments are merged after the feed id and
		/// predecessor, so they can override those keys.
		/// </summary>
		private void CreateAndShowAppDrawer(Bundle arguments = null)
		{
			_AppDrawer = new AppDrawerFragment ();
			Bundle tempArg = new Bundle ();
			tempArg.PutLong ("feedId", _ViewModel.FeedId);
			tempArg.PutInt (FeedFragment.ExtraPredecessorType, _Predecessor);

			if (arguments != null) {
				tempArg.PutAll (arguments);
			}

			_AppDrawer.Arguments = tempArg;
			Activity.FragmentManager.BeginTransaction ().Replace (Resource.Id.drawer_view, _AppDrawer, FragmentTagApps).Commit ();
			SetDrawerState (FeedFragment.DrawerState.Apps);
			_DrawerContainer.RequestFocus ();
			_DrawerLoading = false;
		}

		/// <summary>
		/// Opens media search seeded with the current text; its result returns with
		/// WEB_CAPTURE_REQUEST_CODE, which the default branch of OnActivityResult forwards to the
		/// child fragments.
		/// </summary>
		private void SearchButtonClicked(object s, EventArgs e)
		{
			if (_ViewModel.AlertForNoAccess(this))
				return;

			string currentText = _TextEntry.Text;
			
			var ctx = Activity;
			Intent intent = new Intent(ctx, typeof(ComboMediaSearchActivity));
			intent.PutExtra("zaldaria.intent.extra.FEED_ID", _ViewModel.FeedId);
			intent.PutExtra("transparent", false);
			intent.PutExtra("title", Catalog.GetString("Send Image"));
			intent.PutExtra("text", Catalog.GetString("Send this image to chat?"));
			intent.PutExtra("button", Catalog.GetString("Send"));
			intent.PutExtra("query", currentText);
			this.StartActivityForResult(intent, All.WEB_CAPTURE_REQUEST_CODE);
			GA.TrackEvent(GA.Category.Navigation, GA.Action.SearchClick);			
		}
		
		private bool DrawerIsShown {
			get { return _DrawerState != DrawerState.Hidden && _DrawerState != DrawerState.Keyboard; }
		}
		#endregion
		
		private void SendButtonClicked(object s, EventArgs e)
		{
			// Empty text never reaches this point through a touch, because OnTouch consumes it for
			// recording; this guard covers PerformClick from the editor action.
			if (_TextEntry.Text.Length == 0) {
				return;
			}
			
			if (_ViewModel.AlertForNoAccess(this))
				return;

			string text = _TextEntry.Text;
			// The field is cleared before sending, which also fires TextEntryTextChanged and
			// shares an empty activity status.
			_TextEntry.Text = string.Empty;
			
			// The commands /devkey and /devkeys are not sent to the chat; they open the system
			// share sheet with the device, account and feed identifiers instead.
			if (text == "/devkey" || text == "/devkeys") {
				byte[] deviceKey;
				string identityKey, feedKey;
				
				lock (Core.App.Shared.Storage) {
					Feed feed = _ViewModel.Feed;
					identityKey = ((Core.Messaging.YeouijuStorageContext)Core.App.Shared.Storage).Messaging.Device.AccountPrincipal;
					feedKey = feed.Identifier;
					deviceKey = ((Core.Messaging.YeouijuStorageContext)Core.App.Shared.Storage).Messaging.Device.DeviceKey;
				}

				StringBuilder builder = new StringBuilder();
				builder.Append ("DeviceKey = ").Append(deviceKey).Append ("\n");
				builder.Append ("IdentityKey = ").Append(identityKey).Append ("\n");
				builder.Append ("FeedKey = ").Append(feedKey).Append ("\n");
				Intent intent = new Intent(Android.Content.Intent.ActionSend);
				intent.SetType("text/plain");
				intent.PutExtra(Intent.ExtraText, builder.ToString());
				intent.PutExtra(Intent.ExtraSubject, "Elvora Dev Keys");
				StartActivity(intent);
			} else {
				
				// Sent with the activity as context provider; failures are not reported here.
				ExceptionSupport.IgnoreExceptions(Sendable.SendTextToFeed (text, _ViewModel.FeedId, (IContextProvider)Activity), true);
				
				GA.TrackEvent(GA.Category.Navigation, GA.Action.Send);
				
				if (FeedUtils.IsPlaygroundFeed (_ViewModel.Feed.Identifier)) {
					GA.TrackEvent (GA.Category.PG, GA.Action.Message);
				}
			}
		}
	
		/// <summary>
		/// Acts only when the text is empty and a microphone exists, and then consumes every event,
		/// so press-and-hold becomes recording. Down hides the input controls and starts recording;
		/// moving more than 80 px above the button arms cancel with one vibration; Up cancels when
		/// released in that zone or held under 750 ms and sends otherwise. For example, release at
		/// y = 10 after 2 s sends, and after 0.5 s it shows the hint and cancels.
		/// </summary>
		public bool OnTouch(View v, MotionEvent e) {
			if (_TextEntry.Text.Length == 0 && HasMicrophone) {
				switch (e.Action) {
				case MotionEventActions.Down: {
						_SlidingMenu.SlidingEnabled = false;
						_SendButton.Visibility = ViewStates.Gone;
						// A 1 ms fade to zero with FillAfter hides the drawer button at once,
						// before its visibility changes.
						AlphaAnimation animation1 = new AlphaAnimation(1.0f, 0.0f);
						animation1.Duration = 1;
						animation1.FillAfter = true;
						_DrawerButton.StartAnimation(animation1);
					
						_DrawerButton.Visibility = ViewStates.Gone;
						_TextEntry.Visibility = ViewStates.Gone;
						_StickerButton.Visibility = ViewStates.Gone;
						_SearchButton.Visibility = ViewStates.Gone;
						
						
						_RecordingBar.Visibility = ViewStates.Visible;
						_RecordingTimer.Text = "0:00";
						_RecordingInstructions.Text = Catalog.GetString ("slide up to cancel");
						
						QuickRecordAudio();
						break;
					}

				case MotionEventActions.Move : {
						// GetY is relative to the button, so negative values lie above its top
						// edge.
						float buttonY = e.GetY();
						if (buttonY < -80)
						{
							// _Vibrated resets when the finger moves back down, so each entry into
							// the cancel zone vibrates once.
							if (!_Vibrated)
							{
								Vibrator vibrator = (Vibrator)Activity.GetSystemService(Android.Content.Context.VibratorService);
								vibrator.Vibrate(100);
								_Vibrated = true;
							}
							
							_RecordingInstructions.Text = Catalog.GetString ("cancel?");
						}
						else
						{
							_Vibrated = false;
							_RecordingInstructions.Text = Catalog.GetString ("slide up to cancel");
						}
						break;
					}

				case MotionEventActions.Up: {
						_SlidingMenu.SlidingEnabled = true;
						_SendButton.Visibility = ViewStates.Visible;
					
						_DrawerButton.Visibility = ViewStates.Visible;
						AlphaAnimation animation1 = new AlphaAnimation(0.0f, 1.0f);
						animation1.Duration = 1;
						animation1.FillAfter = true;
						_DrawerButton.StartAnimation(animation1);
					
						_TextEntry.Visibility = ViewStates.Visible;
						_StickerButton.Visibility = ViewStates.Visible;
						
						_SearchButton.Visibility = ViewStates.Visible;
						_RecordingBar.Visibility = ViewStates.Gone;
						
						// The provider is null when QuickRecordAudio refused to start, in which
						// case only the controls are restored.
						if (_AudioRecorderProvider != null) {
							float buttonY = e.GetY();
							if (buttonY < -80)
							{
								_AudioRecorderProvider.CancelRecording();
							}
							else if (_AudioRecorderStopwatch.ElapsedMilliseconds < 750)
							{
								string stringu = Catalog.GetString ("Press-and-hold the microphone to record a voice note, release to send.");
								Android.Widget.Toast.MakeText (Activity, stringu, ToastLength.Long).Show ();
								_AudioRecorderProvider.CancelRecording ();
							}
							else
							{
								_AudioRecorderProvider.SendRecording ();
							}
						}

						
						break;
					}

				case MotionEventActions.Cancel: {
						_SlidingMenu.SlidingEnabled = false;
						_SendButton.Visibility = ViewStates.Visible;
						_DrawerButton.Visibility = ViewStates.Visible;
						AlphaAnimation animation1 = new AlphaAnimation(0.0f, 1.0f);
						animation1.Duration = 1;
						animation1.FillAfter = true;
						_DrawerButton.StartAnimation(animation1);
						_TextEntry.Visibility = ViewStates.Visible;
						_StickerButton.Visibility = ViewStates.Visible;
         				
						_SearchButton.Visibility = ViewStates.Visible;
						_RecordingBar.Visibility = ViewStates.Gone;
						
						// A cancelled gesture always discards the recording and tells the user.
						if (_AudioRecorderProvider != null) {
							float buttonY = e.GetY();
							_AudioRecorderProvider.CancelRecording();
							string stringu = Catalog.GetString ("Recording Cancelled");
							Android.Widget.Toast.MakeText (Activity, stringu, ToastLength.Long).Show ();
						}
						break;
					}
				}
				
				return true;
			}

			return false;
		}

		private void TextEditorAction(object s, TextView.EditorActionEventArgs e) {
			// Both the IME send action and a hardware Enter go through the send button's click,
			// which OnTouch does not see.
			if (e.ActionId == ImeAction.Send || (e.Event != null && e.Event.KeyCode == Keycode.Enter)) {
				_SendButton.PerformClick();
			}
		}
		
		private void TextEntryFocusChanged(object s, View.FocusChangeEventArgs e) {
			if (_DrawerLoading) return;
		}

		/// <summary>
		/// Does nothing without an owned identity, which also leaves the send icon and the search
		/// button unchanged. Otherwise it updates both and shares the typing status on a background
		/// task.
		/// </summary>
		private void TextEntryTextChanged(object sender, TextChangedEventArgs e) 
		{
			// One of the biggest problems of text chat not displaying properly 
			// is that the network isn't communicating to the chat that 
			// you've got a registered account; we can prevent this expensive
			// function from looping when a nameless user is inside of a chat.
			if (!_ViewModel.HasOwnedIdentity) {
				return;
			}

			var feedIdentifier = _ViewModel.Feed.Identifier;
			var feedMembershipIdentifier = _ViewModel.FeedIdentity;
			var text = e.Text.ToString();
			
			UpdateSendButton();
			UpdateTextActionsBar();

			Task.Run(() => SafeShareActivity(text, feedIdentifier));
		}

		/// <summary>
		/// Empty text shares an empty status, text starting with a slash shares nothing, and any
		/// other text shares typing.
		/// </summary>
		private static void SafeShareActivity(string text, string identifier) 
		{
			if (text.Length == 0) {
				Core.App.AppPipelineProvider.Instance.EventCoordinator.FeedActivity.ShareFeedActivity(String.Empty, identifier, 15);
			} else if (!text.StartsWith("/", StringComparison.Ordinal)) {
				// Don't show user as typing while they're composing a command.
				Core.App.AppPipelineProvider.Instance.EventCoordinator.FeedActivity.ShareFeedActivity("typing", identifier, 15);
			}
		}
		
		/// <summary>
		/// Runs on every layout pass of the main view. It first finishes a deferred reset once the
		/// keyboard is gone; then, unless a change is running, the App state is shown or a
		/// recording is on, it mirrors keyboard visibility into Keyboard or Hidden without
		/// animation.
		/// </summary>
		public void OnGlobalLayout() {
			// Listen for our hack that waits for the keyboard to finish dismissing so our 
			// resulting layout pass doesn't get messed up.
			if (Hack_ResetDrawerState_After_KeyboardDismissAnimation)
			{
				if (!IsKeyboardVisible())
				{
					Hack_ResetDrawerState_After_KeyboardDismissAnimation = false;
					ResetDrawerState();
				}
			}

			if (_DrawerChanging || _DrawerState == DrawerState.App) return;

			if (!_CurrentlyRecordingAudio) {
				if (_DrawerState != DrawerState.Keyboard && IsKeyboardVisible()) {
					SetDrawerState (DrawerState.Keyboard, String.Empty, false);
				} else if (_DrawerState == DrawerState.Keyboard && !IsKeyboardVisible()) {
					SetDrawerState (DrawerState.Hidden, String.Empty, false);
				}
			}

		}
		
		/// <summary>
		/// The expression reduces to root height minus the visible frame's bottom. For example, a
		/// root of 1920 with a visible bottom of 1100 gives 820, which is over 100, so the keyboard
		/// counts as visible; a bottom of 1920 gives 0.
		/// </summary>
		private bool IsKeyboardVisible() {
			Rect r = new Rect ();
			_MainView.GetWindowVisibleDisplayFrame (r);
			int screenTop = r.Top;
			int heightDiff = _MainView.RootView.Height - screenTop - (r.Bottom - screenTop);
			return heightDiff > 100;
		}
		
		
		#region IElvoraAppItemLaunch

		/// <summary>
		/// Checks access, microphone, permission and an existing recording in that order, then
		/// creates the provider with this fragment as its native binding and starts recording; on
		/// any refusal the controls OnTouch hid stay hidden until the finger lifts.
		/// </summary>
		void QuickRecordAudio () { 
			if (_ViewModel.AlertForNoAccess(this))
				return;

			if (!HasMicrophone) {
				ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog(this, Catalog.GetString ("Can't record audio"), Catalog.GetString ("This device doesn't have a microphone!"), null), true);
				return;
			}
			if (!HasPermissionToRecordAudio) {
				ExceptionSupport.IgnoreExceptions(PlatformTasks.AlertDialog(this, Catalog.GetString ("Can't record audio"), Catalog.GetString ("This device doesn't have permission to record audio!"), null), true);
				return;
			}

			if (_AudioRecorderProvider != null) {
				Core.Logger.WriteLine ("Already recording audio!");
				return;
			}
			
			_AudioRecorderProvider = new AudioRecorderHtmlProvider(this, _ViewModel.FeedId, Context);
			_AudioRecorderProvider.BeginRecording();
		}

		/// <summary>
		/// Non-null from the start of a recording until FinishedRecording or OnPause clears it.
		/// </summary>
		Core.Screens.AudioRecorderHtmlProvider _AudioRecorderProvider;
		/// <summary>
		/// Runs through DispatchAdapter and does nothing unless resumed. With the sticker drawer
		/// open it delegates; otherwise it reuses the tagged sticker fragment without checking its
		/// feed, or creates one with ShowCustomStickers set.
		/// </summary>
		public void OpenCustomStickerPicker()
		{
			new DispatchAdapter().Invoke(() => {
				if (!this.IsResumed) return;
				
				if (_ViewModel.AlertForNoAccess(this))
					return;


				if (_DrawerState == DrawerState.Stickers && _StickersFragment != null) {
					_StickersFragment.OpenCustomStickerPicker();
				} else {
					var fragmentManager = Activity.FragmentManager;
					
					_StickersFragment = (StickersFragment)fragmentManager.FindFragmentByTag(FragmentTagStickers);
					if (_StickersFragment == null) {
						_StickersFragment = new StickersFragment();
						Bundle tempArg = new Bundle ();
						tempArg.PutLong("feedId", _ViewModel.FeedId);
						tempArg.PutInt(FeedFragment.ExtraPredecessorType, _Predecessor);
						tempArg.PutInt("CollectionType", (int)StickerCollectionType.Celebrity);
						tempArg.PutInt("ShowCustomStickers", 1);
						_StickersFragment.Arguments = tempArg;
					}
						
					fragmentManager.BeginTransaction().Replace(Resource.Id.drawer_view, _StickersFragment, FragmentTagStickers).Commit();
					SetDrawerState(FeedFragment.DrawerState.Stickers);
				}
			});
		}
		#endregion
		#region audio
		
		TextView _RecordingTimer;
		TextView _RecordingInstructions;
		private bool _Vibrated;
		/// <summary>
		/// Ticks every 200 ms while recording; Elapsed is raised on a thread-pool thread, which is
		/// why OnTimedEvent dispatches its UI update.
		/// </summary>
		System.Timers.Timer _AudioRecorderTimer;
		Stopwatch _AudioRecorderStopwatch;
		bool _CurrentlyRecordingAudio;
		/// <summary>
		/// Left at its default value here and passed to SetGifBytes in ShowSpecial.
		/// </summary>
		CancellationToken _CancellationToken;
		/// <summary>
		/// Cleared by the drawer-changed handler, so a recording cancelled by a drawer change does
		/// not close the drawer again.
		/// </summary>
		bool _AudioRecorderShouldDismissDrawer = true;

		public event DrawerEventHandler DrawerChanged;
		
		/// <summary>
		/// Adding 200 ms rounds up readings within one tick of the next second. For example, 59,850
		/// ms gives 60 seconds and shows 1:00, and 9,700 ms gives 9 and shows 0:09.
		/// </summary>
		private void OnTimedEvent(object sender, ElapsedEventArgs e) {
			int timeTotal = (int)(this._AudioRecorderStopwatch.ElapsedMilliseconds + 200) / 1000;
			int timeMinutes = timeTotal / 60;
			int timeSeconds = timeTotal - (timeMinutes  * 60);
			
			string prettyTime = timeMinutes+":" + string.Format ("{0:00}", timeSeconds);
			
			new DispatchAdapter().Invoke(() => {
				// Ticks that arrive after the fragment stops being resumed are dropped.
				if (!this.IsResumed) return;
				_RecordingTimer.Text = prettyTime;
			});
		}
		
		#region IElvoraAppItemLaunch
		/// <summary>
		/// A drawer change during recording cancels the recording and keeps FinishedRecording from
		/// dismissing the drawer.
		/// </summary>
		void AudioRecorderDrawerChangedHandler (object sender, DrawerEventArgs e)
		{
			_AudioRecorderShouldDismissDrawer = false;
			_AudioRecorderProvider.CancelRecording();
		} 

        /// <summary>
        /// Called by the provider when recording begins. It locks the orientation to the current
        /// one, starts the stopwatch and the 200 ms timer, and sets the recording flag so
        /// OnGlobalLayout leaves the drawer state alone.
        /// </summary>
        public void StartedRecording()
        {
            DrawerChanged += AudioRecorderDrawerChangedHandler;
			var activity = base.Activity;
			activity.RequestedOrientation = PlatformUtils.GetScreenOrientation(activity);
			
			_AudioRecorderStopwatch = new Stopwatch();
			_AudioRecorderStopwatch.Start();
			
			_AudioRecorderTimer = new System.Timers.Timer();
			_AudioRecorderTimer.Interval = 200;
			_AudioRecorderTimer.Elapsed += OnTimedEvent;
			
			_RecordingTimer.Text = "0:00";
			
			_AudioRecorderTimer.Enabled = true;
			
			_CurrentlyRecordingAudio = true;
		}
		
        /// <summary>
        /// Undoes StartedRecording and assumes it ran first, since it stops the stopwatch and timer
        /// without checks. It dismisses the drawer unless the drawer-changed handler cancelled the
        /// recording, restores the orientation and clears the provider.
        /// </summary>
        public void FinishedRecording(bool success)
		{
			
			_AudioRecorderStopwatch.Stop();
			_AudioRecorderStopwatch = null;
			
			_AudioRecorderTimer.Stop();
			_AudioRecorderTimer.Enabled = false;
			_AudioRecorderTimer.Elapsed -= OnTimedEvent;
			_AudioRecorderTimer.Dispose();
			_AudioRecorderTimer = null;
			
			if (_AudioRecorderShouldDismissDrawer) {
				DismissAppDrawer();
			}
            DrawerChanged -= AudioRecorderDrawerChangedHandler;

			Activity.RequestedOrientation = _RequestedActivityOrientation;


			_AudioRecorderProvider = null;
			_AudioRecorderShouldDismissDrawer = true;

			_CurrentlyRecordingAudio = false;
		}
		#endregion
		
		#endregion

 		#region Special View
		private void OnClickSpecialView(object o, EventArgs ev) {
			// Taps within 2 seconds of ShowSpecial are ignored, so the overlay cannot be dismissed
			// by the tap that triggered it.
			if ((DateTime.Now - this._StartSpecialTime).TotalSeconds < 2) {
				return;
			}
			this._SpecialView.Clear ();
			this._SpecialView.Visibility  = ViewStates.Gone;
			this._SpecialGroupView.Visibility = ViewStates.Gone;
		}

		/// <summary>
		/// Copies the stream in 16 KB chunks until Read returns 0 and returns the collected bytes;
		/// it does not close the input.
		/// </summary>
		public static byte[] ReadFully(Stream input)
		{
			byte[] buffer = new byte[16*1024];
			using (MemoryStream ms = new MemoryStream())
			{
				int read;
				while ((read = input.Read(buffer, 0, buffer.Length)) > 0)
				{
					ms.Write (buffer, 0, read);
				}
				return ms.ToArray ();
			}
		}
		
		/// <summary>
		/// Reads the gif file fully into the overlay view, hides the keyboard and shows the overlay
		/// group, noting the start time for the tap guard in OnClickSpecialView.
		/// </summary>
		public void ShowSpecial(string localImagePath)
		{
			_StartSpecialTime = System.DateTime.Now;
			
			// Get an input stream from the data
			Stream inputStream = new FileStream(localImagePath, FileMode.Open);
			
			_SpecialView.SetGifBytes(ReadFully (inputStream), _CancellationToken);
			_SpecialView.SetBackgroundColor (Android.Graphics.Color.Transparent);
			
			HideKeyboard();
			_SpecialView.Visibility = ViewStates.Visible;
			_SpecialGroupView.Visibility = ViewStates.Visible;
			
			inputStream.Close();
		}
	#endregion
	}
}
