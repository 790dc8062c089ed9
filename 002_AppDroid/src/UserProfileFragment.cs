/*
 * Shows one contact's profile: a chat list whose header holds the name, real name, ID, thumbnail,
 * linked identities and action buttons, plus an options menu for pin, block and favorite. OnCreate
 * loads the Identity named by the id argument and wraps it in UserProfileViewModel; OnCreateView
 * and OnCreateOptionsMenu read that view model, so they must run after OnCreate. OnResume
 * subscribes to the view model's identity and chat updates and calls both handlers once to fill
 * the views; OnPause cancels the shared token source and unsubscribes. OnIdentityUpdated redraws
 * the header and loads the thumbnail, whose bitmap reference stays in _ThumbnailImage until it is
 * replaced or released in OnDestroy. Tapping the thumbnail zooms it to a full-size view, and the
 * reverse animation is stored as an action for HideExpandedProfilePicture.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.Graphics;
using Android.Net;
using Android.OS;
using Android.Runtime;
using Android.Util;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Text.Method;
using Android.Provider;
using Android.Graphics.Drawables;
using Android.Content.PM;
using Android.Views.Animations;
using Android.Animation;
using System.Threading;

using Core;
using Core.Model;
using Vernacular;

namespace App.Droid
{
	/// <summary>
	/// Passes itself as the context argument to the view model's PromptBlock, Pin, Unpin, Unblock
	/// and OnChatClicked calls.
	/// </summary>
	public class UserProfileFragment : ViewModelFragment, IUserProfileContext, UserProfileViewModel.IBlockContactHandler
	{
		#region Intent Extra Constants

		/// <summary>
		/// Key of the long argument holding the Identity's object id; OnCreate reads it with -1 as
		/// the default when it is missing.
		/// </summary>
		public const string ArgIdentityId = "id";

		#endregion

		/// <summary>
		/// Set from the From.GameProfile argument; when true, the game profile button goes back
		/// instead of opening another gamer profile.
		/// </summary>
		private bool _GameProfile = false;
		private UserProfileViewModel _ViewModel;
		/// <summary>
		/// Created in each OnResume and cancelled in each OnPause, so a thumbnail load started
		/// while resumed is cancelled once the fragment pauses.
		/// </summary>
		private CancellationTokenSource _CancellationSource;
		/// <summary>
		/// Bitmap reference shown in the thumbnail and expanded views; LoadThumbnail releases the
		/// previous one before replacing it, and OnDestroy releases the last one.
		/// </summary>
		OmletBitmapLoader.CachedBitmap _ThumbnailImage;

		private ViewGroup _ContentFrame;
		private ListView _ChatList;
		private ViewGroup _HeaderView;
		private RoundedImageView _ThumbnailView;
		private ImageView _BlockIcon;
		private RoundedImageView _ExpandedProfileImageView;
		private TextView _OmletIdView;
		private TextView _NameView;
		private TextView _RealNameView;
		private LinearLayout _OmletIdWrapper;
		private LinearLayout _IdentitiesList;
		private TextView _ContactDetailsLabel;
		private TextView _ChatsLabel;
		private ChatListAdapter _ChatsAdapter;
		private ImageButton _GameProfileButton;

		private ImageView _ChatButtonOverlay;
		private ButtonWithIcon _ChatButton;
		private ButtonWithIcon _AddToContactsButton;

		/// <summary>
		/// Created in OnCreateView; the header widgets, chat rows and their holders are registered
		/// with it, and it is told of OnStart, OnStop and OnDestroyView.
		/// </summary>
		OmletBitmapTracker _Tracker;
		/// <summary>
		/// Animator of the zoom in progress; both listeners set it back to null when their
		/// animation ends or is cancelled.
		/// </summary>
		Animator _CurrentProfileAnimator;
		/// <summary>
		/// Set by AnimateProfilePicture to run the zoom-out and cleared when that finishes, so it
		/// is non-null only while the expanded picture is open.
		/// </summary>
		Action _HideExpandedProfileAction;
		int _ShortAnimationDuration;
		/// <summary>
		/// Thumbnail bounds, full-size bounds and starting scale, relative to _ContentFrame;
		/// computed on the first zoom and reused for every later zoom in and out.
		/// </summary>
		Rect _StartBounds;
		Rect _FinalBounds;
		float _StartScale;

		public UserProfileFragment()
		{

		}



		/// <summary>
		/// Reads the identity id from Arguments and loads the Identity under Storage.Locked; a
		/// missing argument requests id -1. The view model has to exist here because the view and
		/// menu callbacks that follow read it.
		/// </summary>
		public override void OnCreate(Bundle savedInstanceState)
		{
			base.OnCreate(savedInstanceState);

			var identityId = Arguments.GetLong(ArgIdentityId, -1);
			var identity = Core.App.Shared.Storage.Locked(sc =>
				{
					return sc.GetObjectById<Identity>(identityId);
				});
			_ViewModel = new UserProfileViewModel(identity);
			RegisterViewModel(_ViewModel);

			// Without this the fragment's OnCreateOptionsMenu is not called.
			SetHasOptionsMenu(true);
			_GameProfile = Arguments.GetBoolean("From.GameProfile");

		}

		/// <summary>
		/// Chooses which entry of each pin, block and favorite pair to show from the account and
		/// identity state. OnIdentityUpdated and the favorite handlers call InvalidateOptionsMenu
		/// so this runs again after a change.
		/// </summary>
		public override void OnCreateOptionsMenu(IMenu menu, MenuInflater inflater)
		{
			inflater.Inflate(Resource.Menu.user_profile, menu);

			// The identity's MAccount decides the whole menu: when its Real flag is false, all six
			// pin, block and favorite entries are hidden.
			var account = Core.App.Shared.Storage.Locked(sc =>
				{
					return sc.GetObjectById<MAccount>(_ViewModel.Identity.AccountId);
				});

			// Omlet users can't be blocked/pinned/favourited
			if (!account.Real)
			{
				menu.FindItem(Resource.Id.unpin).SetVisible(false);
				menu.FindItem(Resource.Id.pin).SetVisible(false);
				menu.FindItem(Resource.Id.unblock).SetVisible(false);
				menu.FindItem(Resource.Id.block).SetVisible(false);
				menu.FindItem(Resource.Id.favorite).SetVisible(false);
				menu.FindItem(Resource.Id.unfavorite).SetVisible(false);
			}
			else
			{
				// A visible contact offers Unpin, a hidden one offers Pin.
				if (IdentityUtils.IsContactVisible(_ViewModel.Identity))
				{
					menu.FindItem(Resource.Id.unpin).SetVisible(true);
					menu.FindItem(Resource.Id.pin).SetVisible(false);
				}

				else
				{
					menu.FindItem(Resource.Id.unpin).SetVisible(false);
					menu.FindItem(Resource.Id.pin).SetVisible(true);
				}

				// This check comes after the visibility one on purpose: a blocked identity shows
				// only Unblock and hides both pin entries whatever was chosen above.
				if (_ViewModel.Identity.Blocked)
				{
					menu.FindItem(Resource.Id.unblock).SetVisible(true);
					menu.FindItem(Resource.Id.block).SetVisible(false);
					menu.FindItem(Resource.Id.unpin).SetVisible(false);
					menu.FindItem(Resource.Id.pin).SetVisible(false);
				}
				else
				{
					menu.FindItem(Resource.Id.unblock).SetVisible(false);
					menu.FindItem(Resource.Id.block).SetVisible(true);
				}

				// Scans the unfriended contacts for this identity's Id; a match hides both
				// favorite entries regardless of the Favorite flag.
				var unfriendedContacts = Core.App.Shared.Storage.Locked(sc =>
					{
						return sc.App.GetUnfriendedContacts<Identity>();
					});

				bool isUnfriended = false;
				foreach (var contact in unfriendedContacts)
				{
					if (contact.Id == _ViewModel.Identity.Id)
					{
						isUnfriended = true;
						break;
					}
				}

				unfriendedContacts = null; // clean up!

				// we depend on blocking being synchronous - these menu entries don't show up for unfriendeds anyhow, so just ignore them if the identity came in unfriended
				if (isUnfriended)
				{
					menu.FindItem(Resource.Id.favorite).SetVisible(false);
					menu.FindItem(Resource.Id.unfavorite).SetVisible(false);
				}
				else if (_ViewModel.Identity.Favorite)
				{
					menu.FindItem(Resource.Id.favorite).SetVisible(false);
					menu.FindItem(Resource.Id.unfavorite).SetVisible(true);
				}
				else
				{
					menu.FindItem(Resource.Id.favorite).SetVisible(true);
					menu.FindItem(Resource.Id.unfavorite).SetVisible(false);
				}
			}
		}

		/// <summary>
		/// Maps each menu id to its handler; Home finishes the hosting activity, and ids not listed
		/// fall through to the base.
		/// </summary>
		public override bool OnOptionsItemSelected(IMenuItem item)
		{
			switch (item.ItemId)
			{
				case Android.Resource.Id.Home:
					Activity.Finish();
					return true;
				case Resource.Id.block:
					PromptBlock();
					return true;
				case Resource.Id.unblock:
					Unblock();
					return true;
				case Resource.Id.pin:
					Pin();
					return true;
				case Resource.Id.unpin:
					UnPin();
					return true;
				case Resource.Id.favorite:
					Favorite();
					return true;
				case Resource.Id.unfavorite:
					Unfavorite();
					return true;
			}
			return base.OnOptionsItemSelected(item);
		}

		/// <summary>
		/// Inflates the list layout and a separate header, looks up the header widgets, wires click
		/// handlers and attaches the chat adapter. The header is added with isSelectable false, so
		/// taps on it don't raise ItemClick, and it is added before the adapter is set, which
		/// ListView requires on older Android versions.
		/// </summary>
		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_Tracker = new OmletBitmapTracker();

			_ContentFrame = (ViewGroup)inflater.Inflate(Resource.Layout.user_profile, null);
			// BeforeDescendants lets the content frame take focus ahead of its children.
			_ContentFrame.DescendantFocusability = DescendantFocusability.BeforeDescendants;
			_ChatList = _ContentFrame.FindViewById<ListView>(Resource.Id.profile_chat_list);
			_Tracker.RegisterDispose(_ChatList);

			_HeaderView = (ViewGroup)inflater.Inflate(Resource.Layout.user_profile_header, null);
			_Tracker.RegisterDispose(_HeaderView);

            // The title is the localized label followed by an extra space before the ID text.
            _HeaderView.FindViewById<TextView>(Resource.Id.omlet_id_title).Text = Catalog.GetString("Omlet ID: ") + " ";
			_OmletIdWrapper = _HeaderView.FindViewById<LinearLayout>(Resource.Id.omlet_id_wrapper);
			_Tracker.RegisterDispose(_OmletIdWrapper);

			_OmletIdView = _HeaderView.FindViewById<TextView>(Resource.Id.omlet_id);
			_Tracker.RegisterDispose(_OmletIdView);

			_NameView = _HeaderView.FindViewById<TextView>(Resource.Id.profile_name);
			_Tracker.RegisterDispose(_NameView);

			_RealNameView = _HeaderView.FindViewById<TextView>(Resource.Id.real_name);
			_Tracker.RegisterDispose(_RealNameView);

			_IdentitiesList = _HeaderView.FindViewById<LinearLayout>(Resource.Id.profile_identities_list);
			_Tracker.RegisterDispose(_IdentitiesList);

			_ChatButtonOverlay = _HeaderView.FindViewById<ImageView>(Resource.Id.chat_cover);

			_ChatButton = _HeaderView.FindViewById<ButtonWithIcon>(Resource.Id.chat_button);
			_ChatButton.Click += OnChatClicked;
            _ChatButton.TextView.Text = Catalog.GetString("Start chatting");

			_AddToContactsButton = _HeaderView.FindViewById<ButtonWithIcon>(Resource.Id.add_button);
			_AddToContactsButton.Click += OnAddToContactsClicked;
            _AddToContactsButton.TextView.Text = _ViewModel.LocalizedShowInContacts;

			_ThumbnailView = _HeaderView.FindViewById<RoundedImageView>(Resource.Id.icon);
			_ThumbnailView.Click += OnThumbnailClicked;

			_BlockIcon = _HeaderView.FindViewById<ImageView>(Resource.Id.block_icon_large);

			_ContactDetailsLabel = _HeaderView.FindViewById<TextView>(Resource.Id.contact_details_label);
			_ContactDetailsLabel.Text = _ViewModel.LocalizedContactDetails;

			_ChatsLabel = _HeaderView.FindViewById<TextView>(Resource.Id.chats_label);
			// Starts empty; OnChatsUpdated fills or hides it from the adapter count.
			_ChatsLabel.Text = string.Empty;

			_ChatList.AddHeaderView(_HeaderView, null, false);

			_ChatsAdapter = new ChatListAdapter(_ViewModel.Chats, _Tracker);
			_ChatList.Adapter = _ChatsAdapter;

			_ChatList.ItemClick += OnChatSelected;

			// The system's short animation time, used for both zoom directions.
			_ShortAnimationDuration = Resources.GetInteger(Android.Resource.Integer.ConfigShortAnimTime);

			_ExpandedProfileImageView = _ContentFrame.FindViewById<RoundedImageView>(Resource.Id.expanded_profile);
			_ExpandedProfileImageView.Click += OnExpandedProfileClicked;

			_GameProfileButton = _HeaderView.FindViewById<ImageButton>(Resource.Id.profile_page_gaming_icon);
			_GameProfileButton.Click += OnGameProfile;

			// The game profile button is removed from layout when games are unsupported or the
			// identity has a pending invite.
			if (!OmletApp.SupportsGames || _ViewModel.Identity.HasPendingInvite)
			{
				_GameProfileButton.Visibility = ViewStates.Gone;
			}

			return _ContentFrame;
		}

		protected void PromptBlock()
		{
			_ViewModel.PromptBlock(this);
		}

		/// <summary>
		/// Handlers are attached here and detached in OnPause, so updates only reach a resumed
		/// fragment; the two direct calls with null arguments draw the current state at once.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();

			_CancellationSource = new CancellationTokenSource();
			_ViewModel.IdentityUpdated += OnIdentityUpdated;
			_ViewModel.Chats.OnUpdate += OnChatsUpdated;
			OnChatsUpdated(null, null);
			OnIdentityUpdated(null, null);
		}

		/// <summary>
		/// Gates run in order: network availability, the blocked check, then the From.GameProfile
		/// flag. With the game beta opted in it opens GamerProfileActivity for the account's
		/// Account value; otherwise it asks whether to join and, on confirmation, opens the home
		/// activity with ShowGames.
		/// </summary>
		private async void OnGameProfile(object sender, EventArgs e)
		{
			if (DroidUtil.CheckIfNetworkAvailable(Activity) == false)
				return;

			// Check if the person is blocked. If so, do not allow and simply tell them the person is blocked.
			if (_ViewModel.Identity.Blocked)
			{
				PlatformTasks.Toast(this, UserProfileViewModel.LocalizedAlreadyBlocked);
				return;
			}

			if (_GameProfile)
			{
				Activity.OnBackPressed();
				return;
			}

			// Loaded only to supply the account value passed as the gamerid extra.
			var account = Core.App.Shared.Storage.Locked(sc =>
				{
					return sc.GetObjectById<MAccount>(_ViewModel.Identity.AccountId);
				});

			if (GamesUtil.IsGameBetaOptedIn)
			{
				var intent = new Intent(Activity, typeof(GamerProfileActivity));
				intent.PutExtra ("From.UserProfile", true);
				intent.PutExtra("gamerid", account.Account);
				StartActivity(intent);
				Activity.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_to_left);
			}
			else
			{
				string goToArcadeText = _ViewModel.LocalizedJoinArcade;
				// The continuation runs on the captured UI synchronization context because it
				// starts an activity; the intent is launched only when the dialog task yields
				// true.
				PlatformTasks.ConfirmationDialog(this, _ViewModel.LocalizedJoinOmletArcade, goToArcadeText, _ViewModel.LocalizedNotnow, _ViewModel.LocalizedOK).ContinueWith(t =>
				{
					if(t.Result)
					{
						var intent = new Intent(Activity, OmletApp.GetHomeActivityType(Activity));
						intent.PutExtra("ShowGames", true);
						intent.SetAction("android.intent.action.MAIN");
						// ClearTop removes any activities above an existing home instance so it
						// comes forward instead of a second copy stacking up.
						intent.AddFlags(ActivityFlags.ClearTop);
						intent.AddFlags(ActivityFlags.NewTask);
						StartActivity(intent);
						Activity.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_to_left);
					}
				}, TaskScheduler.FromCurrentSynchronizationContext());
			}
		}

		/// <summary>
		/// Cancels the token handed to any thumbnail load started since OnResume and detaches the
		/// handlers OnResume attached.
		/// </summary>
		public override void OnPause()
		{
			base.OnPause();

			_CancellationSource.Cancel();
			_ViewModel.IdentityUpdated -= OnIdentityUpdated;
			_ViewModel.Chats.OnUpdate -= OnChatsUpdated;
		}

		public override void OnStart()
		{
			base.OnStart();
			_Tracker.OnStart();
		}

		public override void OnStop()
		{
			base.OnStop();
			_Tracker.OnStop();
		}

		/// <summary>
		/// Unhooks the click handlers attached in OnCreateView, and RemoveIdentityRows unhooks the
		/// identity rows, before the tracker and the base tear the views down.
		/// </summary>
		public override void OnDestroyView()
		{
			RemoveIdentityRows();
			_ExpandedProfileImageView.Click -= OnExpandedProfileClicked;
			_ChatList.ItemClick -= OnChatSelected;
			_ThumbnailView.Click -= OnThumbnailClicked;
			_ChatButton.Click -= OnChatClicked;
			_AddToContactsButton.Click -= OnAddToContactsClicked;
			_GameProfileButton.Click -= OnGameProfile;
			_Tracker.OnDestroyView();
			base.OnDestroyView();
		}

		/// <summary>
		/// Detaches the bitmap from the thumbnail view before releasing the held reference, leaving
		/// _ThumbnailImage null.
		/// </summary>
		public override void OnDestroy()
		{
			base.OnDestroy();

			if (_ThumbnailImage != null)
			{
				_ThumbnailView.ImageBitmap = null;

				_ThumbnailImage.ReleaseReference();
				_ThumbnailImage = null;
			}
		}

		/// <summary>
		/// Hides the label when the adapter is empty; otherwise fills the localized format's {0}
		/// with the count, so 3 shared chats gives the format with 3 in place.
		/// </summary>
		private void OnChatsUpdated(object sender, EventArgs e)
		{
			if (_ChatsAdapter.Count == 0)
				_ChatsLabel.Visibility = ViewStates.Gone;
			else
			{
				_ChatsLabel.Visibility = ViewStates.Visible;
				var chatsInCommon = _ViewModel.LocalizedChatsInCommon;
				_ChatsLabel.Text = string.Format(chatsInCommon, _ChatsAdapter.Count);
			}	

		}

		/// <summary>
		/// Redraws the header from the view model whenever the identity changes: blocked state,
		/// names, ID, thumbnail and linked identity rows, which are rebuilt from scratch each time.
		/// </summary>
		private void OnIdentityUpdated(object sender, EventArgs e)
		{
			Activity.InvalidateOptionsMenu();

			// identity blocked changed
			// contact visible state may also have changed on unblock based on stored pref
			if (_ViewModel.Identity.Blocked)
			{
				// Blocked: the add button is hidden, the overlay covers the chat button and the
				// large block icon appears.
				_AddToContactsButton.Visibility = ViewStates.Gone;
				_ChatButtonOverlay.Visibility = ViewStates.Visible;
				_BlockIcon.Visibility = ViewStates.Visible;
			}
			else
			{
				// Unblocked: the add button shows only while the contact is hidden.
				bool isContactVisible = IdentityUtils.IsContactVisible(_ViewModel.Identity);
				_AddToContactsButton.Visibility = isContactVisible ? ViewStates.Gone : ViewStates.Visible;
				_ChatButtonOverlay.Visibility = ViewStates.Gone;
				_BlockIcon.Visibility = ViewStates.Gone;
			}

			// Old rows go first, otherwise each update would append a second copy of every row.
			RemoveIdentityRows();

			Identity identity = _ViewModel.Identity;
			var friendlyName = identity.Name;

			// The action bar title uses the localized format with the identity's Name in {0}.
			var title = string.Format(Catalog.GetString("{0}'s Profile"), friendlyName);
			Activity.ActionBar.Title = title;

			_NameView.Text = friendlyName;

			if (string.IsNullOrEmpty(identity.AddressBookName))
				_RealNameView.Visibility = ViewStates.Gone;
			else
			{
				_RealNameView.Visibility = ViewStates.Visible;
				_RealNameView.Text = string.Format("({0})", identity.AddressBookName);
			}
			// Asks for a new layout pass after the visibility or text change.
			_RealNameView.RequestLayout();

			if (string.IsNullOrEmpty(_ViewModel.OmletId))
				_OmletIdWrapper.Visibility = ViewStates.Gone;
			else
			{
				_OmletIdWrapper.Visibility = ViewStates.Visible;
				_OmletIdView.Text = _ViewModel.OmletId;
			}
			_OmletIdView.RequestLayout();

			LoadThumbnail();

			// With both the real name and the ID line visible the name gets one line; otherwise it
			// may use two.
			if (_RealNameView.Visibility == ViewStates.Visible && _OmletIdWrapper.Visibility == ViewStates.Visible)
				_NameView.SetMaxLines(1);
			else
				_NameView.SetMaxLines(2);

			// Records whether any row was added, so the label is hidden when there are no linked
			// identities or all of them are Mumble.
			bool shown = false;
			var linkedIdentities = _ViewModel.LinkedIdentities;
			foreach (var identityRow in linkedIdentities)
			{
				// Mumble identities never get a row.
				if (identityRow.Type == RawIdentity.IdentityType.Mumble)
					continue;

				var view = Activity.LayoutInflater.Inflate(Resource.Layout.user_profile_identity, null);
				// Types other than these four keep the layout's default icon background.
				if (identityRow.Type == RawIdentity.IdentityType.Email)
					view.FindViewById<ImageView>(Resource.Id.icon).SetBackgroundResource(Resource.Drawable.ic_email_tw);
				else if (identityRow.Type == RawIdentity.IdentityType.PhoneNumber)
					view.FindViewById<ImageView>(Resource.Id.icon).SetBackgroundResource(Resource.Drawable.ic_phone_tw);
				else if (identityRow.Type == RawIdentity.IdentityType.Facebook)
					view.FindViewById<ImageView>(Resource.Id.icon).SetBackgroundResource(Resource.Drawable.ic_app_facebook);
				else if(identityRow.Type == RawIdentity.IdentityType.BaiduChannel)
					view.FindViewById<ImageView>(Resource.Id.icon).SetBackgroundResource(Resource.Drawable.ic_gamers);

				// The holder in Tag carries the RawIdentity to OnIdentitySelected.
				view.Tag = new IdentityRowViewHolder { Identity = identityRow };
				view.FindViewById<TextView>(Resource.Id.identity_text).Text = identityRow.Value;
				view.Click += OnIdentitySelected;

				_IdentitiesList.AddView(view);

				shown = true;
			}

			_ContactDetailsLabel.Visibility = shown ? ViewStates.Visible : ViewStates.Gone;
		}

		/// <summary>
		/// Derives from Java.Lang.Object so it can be stored in a View's Tag.
		/// </summary>
		class IdentityRowViewHolder : Java.Lang.Object
		{
			public RawIdentity Identity { get; set; }
		}

		/// <summary>
		/// Dispatches a tapped row by its RawIdentity type: email, phone and Facebook open their
		/// apps; any other type, such as a BaiduChannel row, asserts in debug builds and is logged.
		/// </summary>
		private void OnIdentitySelected(object sender, EventArgs e)
		{
			var viewGroup = sender as ViewGroup;
			var holder = viewGroup.Tag as IdentityRowViewHolder;
			var identity = holder.Identity;

			if (identity.Type == RawIdentity.IdentityType.Email)
				SendEmail(identity.Value);
			else if(identity.Type == RawIdentity.IdentityType.PhoneNumber)
				CallPhone(identity.Value);
			else if (identity.Type == RawIdentity.IdentityType.Facebook)
				ViewFacebook(identity.Value);
			else
			{
				System.Diagnostics.Debug.Assert(false);
				Logger.WriteLine("Unhandled identity type {0}", identity.Type);
			}
		}

		/// <summary>
		/// On SDK versions before IceCreamSandwich a tap on the thumbnail does nothing.
		/// </summary>
		void OnThumbnailClicked(object sender, EventArgs e)
		{
			if (Build.VERSION.SdkInt >= BuildVersionCodes.IceCreamSandwich)
				AnimateProfilePicture((View)sender);
		}

		void OnExpandedProfileClicked(object sender, EventArgs e)
		{
			HideExpandedProfilePicture();
		}

		/// <summary>
		/// Zooms the loaded thumbnail bitmap from the thumbnail's place up to the expanded view,
		/// and stores the matching zoom-out. Returns at once until LoadThumbnail has set
		/// _ThumbnailImage.
		/// </summary>
		void AnimateProfilePicture(View thumbView)
		{
			var bitmap = _ThumbnailImage;
			if (bitmap == null)
				return;

			// Set the image
			_ExpandedProfileImageView.ImageBitmap = bitmap.Bitmap;

			// the first time we open the profile, compute the
			// mapping from the thumbnail view to the fullscreen view
			if (_StartBounds == null)
			{
				// Both rectangles are taken in screen coordinates, then shifted by the content
				// frame's origin so they are relative to it, matching the x and y the animators
				// set.
				var global = new Rect();
				var offset = new Rect();
				var globalOffset = new Rect();
				var offsetPoint = new Point();

				thumbView.GetGlobalVisibleRect(global);

				_ExpandedProfileImageView.GetGlobalVisibleRect(offset);

				_ContentFrame.GetGlobalVisibleRect(globalOffset, offsetPoint);

				global.Offset(-offsetPoint.X, -offsetPoint.Y);
				offset.Offset(-offsetPoint.X, -offsetPoint.Y);

				float startScale;
				// Widens or heightens the start rectangle to the expanded view's aspect ratio so
				// the scaled image keeps its shape. E.g. thumbnail 100x100, expanded 400x300:
				// 400/300 > 1, so startScale = 100/300 ≈ 0.333, startWidth ≈ 133.3, deltaWidth ≈
				// 16.7, cast to 16, and the start rectangle grows by 16 on each side.
				if ((float)offset.Width() / offset.Height() > (float)global.Width() / global.Height())
				{
					startScale = (float)global.Height() / offset.Height();
					float startWidth = startScale * offset.Width();
					float deltaWidth = (startWidth - global.Width()) / 2;
					global.Left -= (int)deltaWidth;
					global.Right += (int)deltaWidth;
				}
				else
				{
					// Relatively taller expanded view: widths are matched instead and the start
					// rectangle grows vertically by the same rule.
					startScale = (float)global.Width() / offset.Width();
					float startHeight = startScale * offset.Height();
					float deltaHeight = (startHeight - global.Height()) / 2;
					global.Top -= (int)deltaHeight;
					global.Bottom += (int)deltaHeight;
				}

				_StartBounds = global;
				_FinalBounds = offset;
				_StartScale = startScale;
			}

			// hide the thumbnail image
			thumbView.Alpha = 0f;

			_ExpandedProfileImageView.Visibility = ViewStates.Visible;

			// A top-left pivot makes scaling grow from x,y, so animating x, y and scale together
			// carries the image's corner from the start bounds to the final bounds.
			_ExpandedProfileImageView.PivotX = 0f;
			_ExpandedProfileImageView.PivotY = 0f;

			var set = new AnimatorSet();
			set.Play(ObjectAnimator.OfFloat(_ExpandedProfileImageView, "x", _StartBounds.Left, _FinalBounds.Left))
				.With(ObjectAnimator.OfFloat(_ExpandedProfileImageView, "y", _StartBounds.Top, _FinalBounds.Top))
				.With(ObjectAnimator.OfFloat(_ExpandedProfileImageView, "scaleX", _StartScale, 1f))
				.With(ObjectAnimator.OfFloat(_ExpandedProfileImageView, "scaleY", _StartScale, 1f));
			set.SetDuration(_ShortAnimationDuration);
			set.SetInterpolator(new Android.Views.Animations.DecelerateInterpolator());
			set.AddListener(new ProfilePictureAnimationListener(this));
			set.Start();

			_CurrentProfileAnimator = set;

			// Each single-value OfFloat animates from the property's current value, so a zoom-out
			// started mid-zoom reverses from wherever the image is.
			_HideExpandedProfileAction = () =>
			{
				var set2 = new AnimatorSet();
				set2.Play(ObjectAnimator.OfFloat(_ExpandedProfileImageView, "x", _StartBounds.Left))
					.With(ObjectAnimator.OfFloat(_ExpandedProfileImageView, "y", _StartBounds.Top))
					.With(ObjectAnimator.OfFloat(_ExpandedProfileImageView, "scaleX", _StartScale))
					.With(ObjectAnimator.OfFloat(_ExpandedProfileImageView, "scaleY", _StartScale));
				set2.SetDuration(_ShortAnimationDuration);
				set2.SetInterpolator(new Android.Views.Animations.DecelerateInterpolator());
				set2.AddListener(new HideProfilePictureAnimationListener(this));
				set2.Start();
				_CurrentProfileAnimator = set2;
			};
		}

		/// <summary>
		/// Clears _CurrentProfileAnimator when the zoom-in ends or is cancelled; reaches the
		/// fragment through a SafeWeakReference and does nothing when its Target is null.
		/// </summary>
		class ProfilePictureAnimationListener : AnimatorListenerAdapter
		{
			SafeWeakReference _ProfileFragmentReference;

			public ProfilePictureAnimationListener(UserProfileFragment f)
			{
				_ProfileFragmentReference = new SafeWeakReference(f);
			}

			UserProfileFragment _ProfileFragment { get { return (UserProfileFragment)_ProfileFragmentReference.Target; } }

			public override void OnAnimationEnd(Animator animation)
			{
				Complete();
			}

			public override void OnAnimationCancel(Animator animation)
			{
				Complete();
			}

			void Complete()
			{
				var f = _ProfileFragment;
				if (f == null)
					return;
				f._CurrentProfileAnimator = null;
			}
		}

		/// <summary>
		/// After the zoom-out, hides the expanded view, restores the thumbnail's alpha and clears
		/// _HideExpandedProfileAction, so HideExpandedProfilePicture returns false until the next
		/// zoom.
		/// </summary>
		class HideProfilePictureAnimationListener : AnimatorListenerAdapter
		{
			SafeWeakReference _ProfileFragmentReference;

			public HideProfilePictureAnimationListener(UserProfileFragment f)
			{
				_ProfileFragmentReference = new SafeWeakReference(f);
			}

			UserProfileFragment _ProfileFragment { get { return (UserProfileFragment)_ProfileFragmentReference.Target; } }

			public override void OnAnimationEnd(Animator animation)
			{
				Complete();
			}

			public override void OnAnimationCancel(Animator animation)
			{
				Complete();
			}

			void Complete()
			{
				var f = _ProfileFragment;
				if (f == null)
					return;

				f._CurrentProfileAnimator = null;
				f._ExpandedProfileImageView.Visibility = ViewStates.Invisible;
				f._ThumbnailView.Alpha = 1f;
				f._HideExpandedProfileAction = null;
			}
		}

		/// <summary>
		/// Starts the zoom-out and returns true while the picture is expanded; returns false when
		/// nothing is open.
		/// </summary>
		public bool HideExpandedProfilePicture()
		{
			var h = _HideExpandedProfileAction;
			if (h != null)
			{
				h();
				return true;
			}
			return false;
		}

		/// <summary>
		/// Adding to contacts runs the same Pin operation as the menu entry.
		/// </summary>
		void OnAddToContactsClicked(object sender, EventArgs e)
		{
			Pin();
		}

		void OnChatClicked(object sender, EventArgs e)
		{
			_ViewModel.OnChatClicked(this);
		}

		/// <summary>
		/// Opens the tapped chat by the feed id in the row's ViewHolder; returns early when the
		/// fragment is detached, the event has no view or the view's Tag is not a ViewHolder.
		/// </summary>
		void OnChatSelected(object sender, AdapterView.ItemClickEventArgs e)
		{
			var activity = Activity;

			if (e == null || e.View == null || activity == null || !IsAdded)
				return;

			var viewHolder = e.View.Tag as ChatListAdapter.ViewHolder;
			if (viewHolder == null)
				return;

			long feedId = viewHolder.Id;

			var intent = new Intent(Intent.ActionView);
			// A view intent with the feed's URI and group MIME type, restricted to this app's own
			// package.
			intent.SetDataAndType(OSMContentProvider.UriForFeed(feedId), "vnd.zaldaria/group");
            intent.SetPackage(Activity.PackageName);
			StartActivity(intent);
			activity.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_to_left);
		}

		public string ProfileName
		{
			get { return _ViewModel.ProfileName; }
		}
			
		/// <summary>
		/// Opens FeedActivity with feedId in the FEED_ID extra.
		/// </summary>
		public void StartChat(long feedId)
		{
			var intent = new Intent(Activity, typeof(FeedActivity));
			intent.PutExtra("zaldaria.intent.extra.FEED_ID", feedId);
			StartActivity(intent);
			Activity.OverridePendingTransition(Resource.Animation.hold, Resource.Animation.slide_to_left);
		}

		protected void StartDirectFeed()
		{
			// Asks ActionUtility for a direct feed with this identity's id and opens it when a
			// non-null feed comes back; the continuation is wrapped in DieOnException.
			var t = ActionUtility.CreateDirectFeedAsync(_ViewModel.Identity.Id);
			ExceptionSupport.DieOnException(t.ContinueWith(task =>
				{
					var feed = task.Result;
					if (feed != null)
						StartChat(feed.Id);
				}));
		}

		/// <summary>
		/// ActionDial opens the dialer with the number filled in without placing the call; a device
		/// with no dialer gets an error dialog.
		/// </summary>
		private void CallPhone(string number)
		{
			Android.Net.Uri uri = Android.Net.Uri.Parse(string.Format("tel:{0}", number));
			Intent call = new Intent(Intent.ActionDial, uri);
			try
			{
				StartActivity(call);
			}
			catch (ActivityNotFoundException ex)
			{
				PlatformTasks.AlertDialog(this, Catalog.GetString("Error"), Catalog.GetString("This device is not able to make phone calls."), null);
			}
		}

		/// <summary>
		/// A mailto URI with ActionSendto is offered through a chooser; a device with no handler
		/// gets an error dialog.
		/// </summary>
		private void SendEmail(string email)
		{
			Android.Net.Uri uri = Android.Net.Uri.Parse(string.Format("mailto:{0}", email));
			Intent sendEmail = new Intent(Intent.ActionSendto, uri);
			try
			{
				StartActivity(Intent.CreateChooser(sendEmail, Catalog.GetString("Send email")));
			}
			catch (ActivityNotFoundException ex)
			{
				PlatformTasks.AlertDialog(this, Catalog.GetString("Error"), Catalog.GetString("This device does not have an email app."), null);
			}
		}

		private void ViewFacebook(string facebookId)
		{
			var uri = Android.Net.Uri.Parse(string.Format("fb://profile/{0}", facebookId));
			var intent = new Intent(Intent.ActionView);
			intent.SetData(uri);

			var resolvedActivities = Activity.PackageManager.QueryIntentActivities(intent, PackageInfoFlags.MatchDefaultOnly);
			if (resolvedActivities.Count == 0)
			{
				// Fallback to just the web profile - people with the native app can still view 
				// their web profiles.
				uri = Android.Net.Uri.Parse(string.Format("https://www.facebook.com/profile.php?id={0}", facebookId));
				intent.SetData(uri);
			}

			try
			{
				StartActivity(intent);
			}
			catch (ActivityNotFoundException ex)
			{
				PlatformTasks.AlertDialog(this, Catalog.GetString("Error"), Catalog.GetString("This device does not have the Facebook app or a web browser."), null);
			}
		}

		#region PIN

		/// <summary>
		/// Delegates to the view model, passing this fragment as context.
		/// </summary>
		async protected void Pin()
		{
			await _ViewModel.Pin(this);
		}

		#endregion

		#region UNPIN

		async protected void UnPin()
		{
			await _ViewModel.Unpin(this);
		}

		#endregion

		#region BLOCK

		/// <summary>
		/// The view model call is not awaited, so the menu handler returns as soon as it starts.
		/// </summary>
		async Task Unblock()
		{
			_ViewModel.Unblock(this);
		}
		#endregion

		#region Favorites

		/// <summary>
		/// Refuses blocked identities with a toast; otherwise saves the favorite flag, marks the
		/// local Identity, switches a not yet explicitly shown contact to ExplicitShow, refreshes
		/// the menu and confirms with a toast.
		/// </summary>
		async void Favorite()
		{
			// Check if the person is blocked. If so, do not allow and simply tell them the person is blocked.
			if (_ViewModel.Identity.Blocked)
			{
				PlatformTasks.Toast(this, UserProfileViewModel.LocalizedAlreadyBlocked);
				return;
			}

			Identity identity = _ViewModel.Identity;
			// The local flag is set only after the save completes, so the following
			// InvalidateOptionsMenu draws the new state.
			await ActionUtility.SetFavoriteIdentity(identity, true);
			_ViewModel.Identity.Favorite = true;
			// Favoriting also pins the contact; a GA event is tracked and errors from the display
			// setting change are ignored.
			if (identity.Display != DisplayIdentityType.ExplicitShow)
			{
				GA.TrackEvent(GA.Category.UserProfile, GA.Action.PinIdentity, "ShowUserFromFavoritingProfile");
				ExceptionSupport.IgnoreExceptions(ContactManager.Instance.SetContactDisplaySetting(identity.Id, DisplayIdentityType.ExplicitShow));
			}
			Activity.InvalidateOptionsMenu();
			var toast = string.Format(Catalog.GetString("Added {0} to favorites"), _ViewModel.ProfileName);
			PlatformTasks.Toast(this, toast);
		}

		/// <summary>
		/// Clears the favorite flag and refreshes the menu; unlike Favorite it has no blocked check
		/// and leaves the contact's display setting alone.
		/// </summary>
		async void Unfavorite()
		{
			Identity identity = _ViewModel.Identity;
			await ActionUtility.SetFavoriteIdentity(identity, false);
			_ViewModel.Identity.Favorite = false;
            Activity.InvalidateOptionsMenu();
		}
		#endregion

		#region Chat List Adapter

		/// <summary>
		/// Row adapter over the view model's Feed list. A recycled row keeps its icon when it still
		/// shows the same feed and thumbnail hash with an uncancelled token; otherwise the old icon
		/// load is cancelled and a new one starts. Selection starts at -1, matching no position.
		/// </summary>
		class ChatListAdapter : ViewModelListAdapter<Feed>
		{
			OmletBitmapTracker _Tracker;

			public ChatListAdapter(ViewModelList<Feed> items, OmletBitmapTracker tracker)
				: base(items)
			{
				_Tracker = tracker;
				Selection = -1;
			}

			public int Selection { get; set; }

			/// <summary>
			/// Setting a background resource can replace a view's padding with the drawable's, so
			/// the four paddings are saved and put back.
			/// </summary>
			public void SetBackgroundResourcePreservePadding(View view, int resId)
			{
				var l = view.PaddingLeft;
				var r = view.PaddingRight;
				var t = view.PaddingTop;
				var b = view.PaddingBottom;
				view.SetBackgroundResource(resId);
				view.SetPadding(l, t, r, b);
			}

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				var activity = (Activity)parent.Context;
				var v = convertView;
				ViewHolder holder;

				var feed = Items[position];
				bool reusedIcon = false;
				// New row: inflate, fill the holder, create its 90 ms fade that stays at full
				// alpha when done, give it a fresh token source, and register holder, views and
				// row with the tracker.
				if (v == null)
				{
					v = activity.LayoutInflater.Inflate(Resource.Layout.chat_detail, null);
					holder = new ViewHolder();
					holder.Icon = v.FindViewById<ImageView>(Resource.Id.icon);
					holder.Content = v.FindViewById<TextView>(Resource.Id.latest_message);
					holder.Unread = v.FindViewById<TextView>(Resource.Id.unread_icon);
					holder.Favorite = v.FindViewById<View>(Resource.Id.favorite_icon);
					holder.Time = v.FindViewById<TextView>(Resource.Id.timestamp);
					holder.Title = v.FindViewById<TextView>(Resource.Id.title);
					holder.PeopleCount = v.FindViewById<PeopleCountView>(Resource.Id.num_people);
					holder.MuteIcon = v.FindViewById<ImageView>(Resource.Id.mute_icon);
                    holder.BroadcastIcon = v.FindViewById<ImageView>(Resource.Id.broadcast_icon);
					holder.IconWrapper = v.FindViewById<RelativeLayout>(Resource.Id.avatar_wrapper);
					holder.Fade = new AlphaAnimation(0f, 1f);
					holder.Fade.Duration = 90;
					holder.Fade.FillAfter = true;
					v.Tag = holder;
					holder.CancellationTokenSource = new CancellationTokenSource();
					holder.IconWrapper.StartAnimation(PlatformUtils.ClearAlphaAnimation);

					holder.RegisterDispose(_Tracker);
					_Tracker.RegisterDispose(holder);
					_Tracker.RegisterDispose(v);
				}
				else
				{
					// Recycled row only: the background reflects whether this position is
					// Selection; new rows keep the layout's background.
					if (position == Selection)
						v.SetBackgroundColor(activity.Resources.GetColor(Resource.Color.highlight_dark));
					else
						v.SetBackgroundResource(Resource.Drawable.abc_list_focused_holo);
					
                    holder = (ViewHolder)v.Tag;
					// Reuse test: same feed id, equal thumbnail hash bytes and a token not yet
					// cancelled. A row scrolled back to the same unchanged feed keeps its image;
					// any other case cancels the old load and gets a new token so a late result
					// from it can't land here.
					if (holder.Id == feed.Id &&
					    CommonUtils.ByteArraysEqual(holder.ThumbnailHash, feed.ThumbnailHash) &&
					    !holder.CancellationTokenSource.IsCancellationRequested)
						reusedIcon = true;
					else
					{
						holder.IconWrapper.StartAnimation(PlatformUtils.ClearAlphaAnimation);
						holder.CancellationTokenSource.Cancel();

						holder.CancellationTokenSource = new CancellationTokenSource();
					}
				}

				holder.Id = feed.Id;
				// A null RenderableTime stores 0 and shows empty time text.
				holder.Timestamp = feed.RenderableTime ?? 0;
				holder.Title.Text = feed.Name;
				holder.Time.Text = feed.RenderableTime.HasValue ? CommonUtils.FormatTimestampPretty(feed.RenderableTime ?? 0) : string.Empty;
				holder.PeopleCount.PeopleCount = feed.MemberCount;

				if (!feed.IsPushEnabled)
				{
					holder.MuteIcon.Visibility = ViewStates.Visible;
				}
				else
				{
					holder.MuteIcon.Visibility = ViewStates.Gone;
				}
                
                if (Broadcasting(feed))
				{
					holder.BroadcastIcon.Visibility = ViewStates.Visible;
				}
				else
				{
					holder.BroadcastIcon.Visibility = ViewStates.Gone;
				}

				// The last-message text is hidden in every row of this list.
				holder.Content.Visibility = ViewStates.Invisible;

				// While IsFavorite has no value or differs from feed.Favorite, the star and the
				// unread badge background are set from feed.Favorite.
				if (!holder.IsFavorite.HasValue || holder.IsFavorite.Value != feed.Favorite)
				{
					if (feed.Favorite)
					{
						holder.Favorite.Visibility = ViewStates.Visible;
						SetBackgroundResourcePreservePadding(holder.Unread, Resource.Drawable.unread_badge_favorite_round);
					}
					else
					{
						holder.Favorite.Visibility = ViewStates.Gone;

						SetBackgroundResourcePreservePadding(holder.Unread, Resource.Drawable.unread_badge);
					}
				}

				if (feed.NumUnread > 0)
				{
					holder.Unread.Text = feed.NumUnread.ToString();
					holder.Unread.Visibility = ViewStates.Visible;
				}
				else
					holder.Unread.Visibility = ViewStates.Gone;

				// Stored before loading so the next reuse test compares against this hash.
				holder.ThumbnailHash = feed.ThumbnailHash;
				// don't use animation if we reused the same icon
				if (!reusedIcon)
					LoadThumbnail(v, holder, feed);

				return v;
			}

			/// <summary>
			/// Requests the feed icon at the icon's layout width, or 60 dip in pixels when that
			/// width is not positive, as with wrap_content (-2). The success callback returns false
			/// without drawing if the row's Tag Id no longer equals the feed id captured here, i.e.
			/// the row was recycled; it fades in when initial is true. The second callback cancels
			/// the fade and clears the image.
			/// </summary>
			void LoadThumbnail(View v, ViewHolder holder, Feed feed)
			{
				long tag = feed.Id;

				int width = holder.Icon.LayoutParameters.Width;
				if (width <= 0)
					width = PlatformUtils.ConvertDipToPix(60);
				try
				{
					_Tracker.GetFeedIconBitmapFromHash(feed.Identifier, feed.ThumbnailHash, width, BlobFilter.LongEdge, holder.CancellationTokenSource.Token, (b, initial) =>
						{
							if (((ViewHolder)v.Tag).Id != tag)
								return false;
							holder.Icon.SetImageBitmap(b);
							if (initial)
								holder.IconWrapper.StartAnimation(holder.Fade);
							else
								holder.IconWrapper.StartAnimation(PlatformUtils.ClearAlphaAnimationOn);
							return true;
						}, () =>
						{
							holder.Fade.Cancel();
							holder.Icon.SetImageBitmap(null);
						});
				}
				catch (Exception e)
				{
				}
			}

			/// <summary>
			/// True only while NearbyExpiration is set and later than the current time in
			/// milliseconds.
			/// </summary>
			bool Broadcasting(Feed feed)
			{
				if (!feed.NearbyExpiration.HasValue)
					return false;
				if (feed.NearbyExpiration.Value > CommonUtils.CurrentTimeMillis())
					return true;
				return false;
			}

			/// <summary>
			/// Per-row state kept in the row's Tag; Id and ThumbnailHash drive the reuse test in
			/// GetView, and CancellationTokenSource belongs to the row's current icon load.
			/// </summary>
			public class ViewHolder : Java.Lang.Object
			{
				public long Id;
				public long Timestamp;
				public ImageView Icon;
				public byte[] ThumbnailHash;
				public TextView Title;
				public TextView Time;
				public ImageView MuteIcon;
                public ImageView BroadcastIcon;
				public PeopleCountView PeopleCount { get; set; }
				public TextView Content;
				public TextView Unread;
				public View Favorite;
				public CancellationTokenSource CancellationTokenSource;
				public bool? IsFavorite;
				public AlphaAnimation Fade;
				public RelativeLayout IconWrapper;

				/// <summary>
				/// Drops the view and animation references before the base dispose.
				/// </summary>
				protected override void Dispose(bool disposing)
				{
					Icon = null;
					Title = null;
					Time = null;
					Content = null;
					Unread = null;
					Favorite = null;
					Fade = null;
					IconWrapper = null;

					base.Dispose(disposing);
				}

				/// <summary>
				/// Registers the holder's views and fade animation with the given tracker.
				/// </summary>
				public void RegisterDispose (OmletBitmapTracker tracker)
				{
					tracker.RegisterDispose(Icon);
					tracker.RegisterDispose(Title);
					tracker.RegisterDispose(Content);
					tracker.RegisterDispose(Unread);
					tracker.RegisterDispose(Favorite);
					tracker.RegisterDispose (Fade);
					tracker.RegisterDispose(IconWrapper);
				}
			}
		}

		#endregion

		#region Profile Thumbnail

		/// <summary>
		/// Loads the identity's profile bitmap by ThumbnailHash with the current resume token,
		/// releases the previously held reference, then shows the new bitmap in both the thumbnail
		/// and the expanded view. An exception from the load skips all of this, leaving the old
		/// image and reference in place.
		/// </summary>
		async void LoadThumbnail()
		{
			try
			{
				var bitmap = await OmletBitmapLoader.GetProfileBitmapAsync(Activity, _ViewModel.Identity.ThumbnailHash, 0, _CancellationSource.Token);
				if (_ThumbnailImage != null)
					_ThumbnailImage.ReleaseReference();

				_ThumbnailImage = bitmap;

				_ThumbnailView.ImageBitmap = _ThumbnailImage.Bitmap;
				_ExpandedProfileImageView.ImageBitmap = _ThumbnailImage.Bitmap;
			}
			catch (Exception e)
			{
			}
		}

		#endregion

		/// <summary>
		/// Removes rows from the last child down to index 1, unhooking each click handler, and
		/// keeps child 0. E.g. with 4 children, indices 3, 2 and 1 are removed. Returns at once
		/// when the list view has not been created.
		/// </summary>
		void RemoveIdentityRows()
		{
			if (_IdentitiesList == null)
				return;
			var childCount = _IdentitiesList.ChildCount;
			// ignore the bottom-most layer because it ties into our layout
			for (var i = childCount - 1; i > 0; i--)
			{
				var child = _IdentitiesList.GetChildAt(i);
				child.Click -= OnIdentitySelected;
				_IdentitiesList.RemoveView(child);
			}
		}

		/// <summary>
		/// Calls NotifyChallengeUpdated on the shared event coordinator with a null argument.
		/// </summary>
		public void ReloadChallengeRequests()
		{
			Core.App.AppPipelineProvider.Instance.EventCoordinator.NotifyChallengeUpdated(null);
		}
	}
}
