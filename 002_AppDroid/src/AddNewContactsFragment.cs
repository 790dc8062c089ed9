/*
 * Builds a screen for adding contacts: a list whose header offers four routes (lookup, QR
 * exchange, address book, Facebook) and a title with the number of recommended friends, followed
 * by one row per recommended contact from the view model. Each header route starts another
 * activity with its own request code. OnActivityResult maps the returned data to stored Identity
 * objects and raises AddedNewContact, tagged with the route that found them. OnCreate creates the
 * view model, OnCreateView builds the views and the bitmap tracker, and OnStart and OnStop attach
 * and detach the view model update handler and the tracker. OnResume refreshes the Connect badges
 * on the address book and Facebook rows.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Android.Graphics;
using Android.Telephony;
using Core;
using Core.Model;
using Android.Provider;
using ZXing.Mobile;
using Xamarin.Facebook;
using Android.Net;
using Xamarin.Facebook.Widget;
using System.Threading;
using System.Threading.Tasks;

namespace App.Droid
{
	/// <summary>
	/// Fragment hosting the add-contacts list. Every contact found, by any route, is reported
	/// through AddedNewContact.
	/// </summary>
	public class AddNewContactsFragment : ViewModelFragment
	{
		#region Variables
		public delegate void OnAddedNewContact(object sender, AddedNewContactEventArgs e);
		/// <summary>
		/// Starting from an empty delegate lets the event be raised without a null check, even when
		/// nobody subscribed.
		/// </summary>
		public event OnAddedNewContact AddedNewContact = delegate{};
		private ViewGroup _AddByLookup, _AddByQr, _AddByAddressBook, _AddByFacebook;
		private View _Screen;
		private AddNewContactsViewModel _ViewModel;
		private ListView _AddNewContactsListView;
		/// <summary>
		/// Cached connection states. Each is only re-checked while it is false, so once it is true
		/// the badge is never shown again for this fragment instance.
		/// </summary>
		private bool _AddressBookConnected;
		private bool _FacebookConnected;
		private bool _LinkFacebook;
		/// <summary>
		/// Source tags put into AddedNewContactEventArgs.Source, so listeners can tell which route
		/// produced a contact.
		/// </summary>
		public const string SourceQR = "QR";
		public const string SourceRecommended = "REC";
		public const string SourceLookup = "LOOKUP";
		public const string SourceAddressBook = "ADDR";

		/// <summary>
		/// Request codes for StartActivityForResult. OnActivityResult compares them against the low
		/// 16 bits of the returned code.
		/// </summary>
		const int RequestConnectFacebook = 21;
		const int RequestAddressBookContacts = 22;
		const int RequestLookupFriend = 23;
		const int RequestFacebookUserFriends = 24;
		const int RequestConnectFacebookAndFindFriends = 25;
		const int RequestPromptAddFriend = 26;

		/// <summary>
		/// Created in OnCreateView, then started and stopped with the fragment. The adapter and its
		/// row views register their disposal with it.
		/// </summary>
		OmletBitmapTracker _Tracker;
		TextView _TitleView;

		/// <summary>
		/// Argument keys read from Arguments. ArgumentTargetFeedId is only read when
		/// ArgumentInviteContactToFeed is true.
		/// </summary>
		public const string ArgumentInviteContactToFeed = "invite_contact_to_feed";
		public const string ArgumentTargetFeedId = "target_feed_id";
		bool _AddMemberToFeed;

		/// <summary>
		/// Controls whether a header row shows its "connect" child view.
		/// </summary>
		private enum AddContactViewBadge
		{
			None,
			Connect,
		}
		#endregion
		#region Lifecycle
		/// <summary>
		/// Relies on OnCreateView having already created _AddByFacebook and _AddByAddressBook,
		/// because both badges are set on those views.
		/// </summary>
		public override void OnResume()
		{
			base.OnResume();
			if (!_FacebookConnected)
			{
				// Facebook counts as connected as soon as the user owns at least one Facebook
				// identity.
				_FacebookConnected = IdentityUtils.OwnedIdentitiesOfType(RawIdentity.IdentityType.Facebook).Count != 0;
				if (_FacebookConnected)
				{
					SetAddContactViewBadge(_AddByFacebook, AddContactViewBadge.None);
				}
				else
				{
					SetAddContactViewBadge(_AddByFacebook, AddContactViewBadge.Connect);
				}
			}
			if (!_AddressBookConnected)
			{
				// The address book counts as connected only when the "contactUpload" preference is
				// true; a missing value reads as false.
				_AddressBookConnected = AppPreferences.Load ().Get<bool> ("contactUpload", false);
				if (_AddressBookConnected)
				{
					SetAddContactViewBadge(_AddByAddressBook, AddContactViewBadge.None);
				}
				else
				{
					SetAddContactViewBadge(_AddByAddressBook, AddContactViewBadge.Connect);
				}
			}
		}

		/// <summary>
		/// The view model is registered before any view exists, so the adapter built in
		/// OnCreateView can bind to it.
		/// </summary>
		public override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			_ViewModel = new AddNewContactsViewModel();
			RegisterViewModel(_ViewModel);
			FacebookUtil.CheckAndUseCachedSession(Activity);
		}

		public override View OnCreateView(LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			_Tracker = new OmletBitmapTracker();

			// Inflated with no parent; the returned root becomes the fragment's view.
			_Screen = (ViewGroup) inflater.Inflate(Resource.Layout.shared_list, null);
			_AddNewContactsListView = _Screen.FindViewById<ListView>(Resource.Id.list);

			// header
			var headerLayout = new LinearLayout(Activity);
			headerLayout.Orientation = Android.Widget.Orientation.Vertical;
			headerLayout.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, AbsListView.LayoutParams.WrapContent);
			// Only the lookup row passes a description. The other rows pass none, so
			// CreateAddContactView centres their label and hides the description line.
			_AddByLookup = CreateAddContactView(inflater, Resource.Drawable.ic_action_user, Vernacular.Catalog.GetString("Add friend"), Vernacular.Catalog.GetString("By Omlet ID, phone number, or email"));
			_AddByLookup.Click += OnAddByLookup;
			headerLayout.AddView(_AddByLookup);
			headerLayout.AddView(CreateDividerView());
			_AddByQr = CreateAddContactView(inflater, Resource.Drawable.ic_qrcode, Vernacular.Catalog.GetString("QR Code"));
			_AddByQr.Click += OnAddByQR;
			headerLayout.AddView(_AddByQr);
			headerLayout.AddView(CreateDividerView());
			_AddByAddressBook = CreateAddContactView(inflater, Resource.Drawable.ic_menu_addbook, Vernacular.Catalog.GetString("Address book friends"));
			_AddByAddressBook.Click += OnAddByAddressBook;
			headerLayout.AddView(_AddByAddressBook);
			headerLayout.AddView(CreateDividerView());
			_AddByFacebook = CreateAddContactView(inflater, Resource.Drawable.ic_menu_facebook, Vernacular.Catalog.GetString("Facebook friends"));
			_AddByFacebook.Click += OnAddByFacebook;
			headerLayout.AddView(_AddByFacebook);

			var headerTextLayout = new RelativeLayout(Activity);
			headerTextLayout.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, AbsListView.LayoutParams.WrapContent);
			headerTextLayout.SetBackgroundColor(Resources.GetColor(Resource.Color.std_action_bar_color));

			_TitleView = new TextView((Context) Activity);
			_TitleView.Typeface = Android.Graphics.Typeface.DefaultBold;
			_TitleView.SetTextColor(Resources.GetColor(Resource.Color.std_light_text_color));
			// 7 dip is converted to pixels once and used for all four padding sides of the title.
			var smallMargin = PlatformUtils.ConvertDipToPix(7);
			_TitleView.SetPadding(smallMargin, smallMargin, smallMargin, smallMargin);

			headerTextLayout.AddView(_TitleView);
			headerLayout.AddView(headerTextLayout);
			// The header is added before the adapter is set, because ListView on older Android
			// versions accepts header views only before it has an adapter.
			_AddNewContactsListView.AddHeaderView(headerLayout);
			_AddNewContactsListView.SetHeaderDividersEnabled(false);

			var adapter = new AddNewContactsItemAdapter (this, _ViewModel, _Tracker);
			_AddNewContactsListView.Adapter = adapter;

			// When PlatformUtils.IsChina is true the Facebook row is hidden. OnResume still sets
			// its badge, which has no visible effect.
			if (PlatformUtils.IsChina)
			{
				_AddByFacebook.Visibility = Android.Views.ViewStates.Gone;
			}
			return _Screen;
		}

		/// <summary>
		/// Detaches the four header click handlers as the views are torn down. OnCreateView
		/// attaches them again if the view is rebuilt.
		/// </summary>
		public override void OnDestroyView()
		{
			base.OnDestroyView();

			_AddByLookup.Click -= OnAddByLookup;
			_AddByQr.Click -= OnAddByQR;
			_AddByAddressBook.Click -= OnAddByAddressBook;
			_AddByFacebook.Click -= OnAddByFacebook;
		}

		/// <summary>
		/// The update handler is attached only while the fragment is started, so title updates stop
		/// between OnStop and the next OnStart.
		/// </summary>
		public override void OnStart ()
		{
			base.OnStart ();
			_ViewModel.OnUpdate += OnContactListUpdated;
			_Tracker.OnStart ();
		}

		public override void OnStop ()
		{
			// The handler is detached before base.OnStop, mirroring OnStart, which attaches it
			// after base.OnStart.
			_ViewModel.OnUpdate -= OnContactListUpdated;
			_Tracker.OnStop ();
			base.OnStop ();
		}

		/// <summary>
		/// Updates the title from the current item count; with 3 items it reads "Recommended
		/// Friends (3)". The IsDestroyed guard covers updates that arrive after the fragment is
		/// gone.
		/// </summary>
		void OnContactListUpdated(object s, EventArgs e)
		{
			if (IsDestroyed)
			{
				return;
			}
			var title = Vernacular.Catalog.Format(Vernacular.Catalog.GetString("Recommended Friends ({0})", "{0} is the number of recommended friends"), _ViewModel.Items.Count);
			_TitleView.Text = title;
		}

		#endregion
		#region UI Callbacks
		void OnAddByLookup (object sender, EventArgs e)
		{
			GA.TrackEvent(GA.Category.ADD_FRIENDS, GA.Action.TAPPED_ADD_FRIENDS_FROM_LOOKUP);
			var intent = new Intent(Activity, typeof(LookupFriendActivity));
			// Forwards the fragment arguments, such as the invite-to-feed flag, to the lookup
			// activity. Its result comes back under RequestLookupFriend.
			intent.PutExtras (Arguments);
			StartActivityForResult (intent, RequestLookupFriend);
		}

		/// <summary>
		/// Choice 0 shows the user's own code. Choice 1 scans only when the camera can be used. Any
		/// other result, or an exception from the selection prompt, does nothing.
		/// </summary>
		async void OnAddByQR (object sender, EventArgs e)
		{
			var title = Vernacular.Catalog.GetString("Exchange QR codes");
			var options = new [] { Vernacular.Catalog.GetString("Show my QR code"), Vernacular.Catalog.GetString("Scan friend's QR code") };
			try 
			{
				var choice = await PlatformTasks.OptionsSelection(this, title, options);
				new DispatchAdapter().Hop (async delegate
				{
					if (choice == 0)
					{
						// fake out a delay!
						await Task.Delay (30);
						ShowQRCode ();
					}
					else if (choice == 1 && PlatformUtils.HasCameraAccess(this))
					{
						ScanQRCode ();
					}
				});
			}
			catch { }
		}

		/// <summary>
		/// Removes any fragment already tagged "dialog" before showing the new one, so only one
		/// such dialog exists. Adding the transaction to the back stack lets Back dismiss it.
		/// </summary>
		void ShowDialog(DialogFragment dialog)
		{
			var ft = FragmentManager.BeginTransaction();
			var prev = FragmentManager.FindFragmentByTag("dialog");
			if (prev != null)
				ft.Remove(prev);
			ft.AddToBackStack(null);

			dialog.Show(ft, "dialog");
		}

		void ShowQRCode()
		{
			GA.TrackEvent(GA.Category.ADD_FRIENDS, GA.Action.TAPPED_ADD_FRIENDS_SHARE_QRCODE);
			var intent = new Intent(Activity, typeof(MyQRCodeActivity));
			StartActivity (intent);
		}

		/// <summary>
		/// A null scan result is turned into OperationCanceledException, so it ends as quietly as a
		/// cancelled scan. Any other failure shows an error toast.
		/// </summary>
		async void ScanQRCode()
		{
			GA.TrackEvent(GA.Category.ADD_FRIENDS, GA.Action.TAPPED_ADD_FRIENDS_SCAN_QRCODE);
			var scanner = new MobileBarcodeScanner(this.Activity);
			var options = new MobileBarcodeScanningOptions();
			try 
			{
				var result = await scanner.Scan(options);
				if (result == null)
				{
					throw new OperationCanceledException();
				}
				// The scanned text is parsed as a URI and passed as intent data to
				// PromptAddFriendActivity. The result arrives under RequestPromptAddFriend.
				var uri = Android.Net.Uri.Parse(result.Text);
				var intent = new Intent(Activity, typeof(PromptAddFriendActivity));
				intent.SetData(uri);
				StartActivityForResult(intent, RequestPromptAddFriend);
			}
			catch (OperationCanceledException)
			{
			}
			catch
			{ 
				PlatformTasks.Toast(this, Vernacular.Catalog.GetString("Error reading QR code."), false);
			}
		}

		void OnAddByFacebook (object s, EventArgs e)
		{
			// Disables the row so repeated taps do not start several flows. ShowFacebook
			// re-enables it in each of its linking branches.
			_AddByFacebook.Enabled = false;
			ShowFacebook();
		}

		/// <summary>
		/// When the Facebook message dialog can be presented, this shares a link: the target feed's
		/// sharing link when the arguments ask to invite to a feed, otherwise the user's add-me
		/// link. When it cannot be presented, a web requests dialog on the active session is used
		/// instead.
		/// </summary>
		void DoFacebookDialog()
		{   
			var builder = new FacebookDialog.MessageDialogBuilder(Activity);
			if (builder.CanPresent())
			{
				if (Arguments.GetBoolean(ArgumentInviteContactToFeed))
				{
					var feedId = Arguments.GetLong(ArgumentTargetFeedId);
					// A negative feed id yields no feed, and then no dialog is shown at all.
					var feed = feedId >= 0 ? Core.App.Shared.Storage.Locked((sc) => sc.GetObjectById<Feed>(feedId)) : null;
					if (feed != null)
					{
						try
						{
							var task = ActionUtility.GetFeedSharingLinkAsync(feed);
							// The dialog is built only after the link task finishes, because the
							// link is the task's result.
							task.ContinueWith(t =>
							{
								var dialog = builder
									.SetLink(t.Result)
									.SetName(Vernacular.Catalog.GetString("Let's chat on Omlet!"))
									.SetPicture("https://images.example/profile.png")
									.SetDescription(Vernacular.Catalog.GetString ("Get Omlet so we can chat for free!"))
									.Build();
								dialog.Present();
							});
						}
						catch {}
					}
				}
				else
				{
					var task2 = ActionUtility.GetAddMeLinkAsync();
					task2.ContinueWith(t =>
					{
						var dialog = builder
							.SetLink(t.Result)
							.SetName(Vernacular.Catalog.GetString("Let's chat on Omlet!"))
							.SetPicture("https://images.example/profile.png")
							.SetDescription(Vernacular.Catalog.GetString ("Get Omlet so we can chat for free!"))
							.Build();
						dialog.Present();
					});
				}
			}
			else 
			{
				Bundle param = new Bundle();
				param.PutString("message", Vernacular.Catalog.GetString("Let's chat on Omlet!"));
				var requestDialog = new WebDialog.RequestsDialogBuilder(Activity, Xamarin.Facebook.Session.ActiveSession, param).Build();
				// On error: cancellation shows a toast. Service error code 190 clears the stored
				// token and runs ShowFacebook again through DispatchAdapter. Code 4201 returns
				// silently. Every other error shows "Network Error".
				requestDialog.Complete += (sender, args) =>
				{
					Bundle values = args.Values;
					Xamarin.Facebook.FacebookException error = args.Error;

					if (error != null)
					{
						if (error is FacebookOperationCanceledException)
						{
							Toast.MakeText(Android.App.Application.Context, Vernacular.Catalog.GetString("Request cancelled", "https://translations.example/translation/2014_June_V1/AddContactsActivity_55.jpg"), ToastLength.Short).Show();
						}
						else if (error is FacebookServiceException)
						{
							var ex = (FacebookServiceException) error;
							if (ex.RequestError.ErrorCode == 190)
							{
								FacebookUtil.NukeFacebookToken(Activity);
								new DispatchAdapter().Invoke(ShowFacebook);
								return;
							}
							else if (ex.RequestError.ErrorCode == 4201)
							{
								return;
							}
							Toast.MakeText(Android.App.Application.Context, Vernacular.Catalog.GetString("Network Error", "https://translations.example/translation/2014_June_V1/AddContactsActivity_57.jpg"), ToastLength.Short).Show();
						}
						else 
						{
							Toast.MakeText(Android.App.Application.Context, Vernacular.Catalog.GetString("Network Error", "https://translations.example/translation/2014_June_V1/AddContactsActivity_57.jpg"), ToastLength.Short).Show();
						}
					}
					else 
					{
						// On success, a non-null "request" value means the invitation went out; a
						// missing value is treated as a cancel.
						var requestId = values.GetString("request");
						if (requestId != null)
						{
							GA.TrackEvent(GA.Category.ADD_FRIENDS, GA.Action.TAPPED_ADD_FRIENDS_FACEBOOK_INVITEMOBILE);
							Toast.MakeText(Android.App.Application.Context, Vernacular.Catalog.GetString("Invitation Sent!"), ToastLength.Short).Show();
						} 
						else 
						{
							Toast.MakeText(Android.App.Application.Context, Vernacular.Catalog.GetString("Cancelled"), ToastLength.Short).Show();
						}
					}
				};
				requestDialog.Show();
			}
		}

		/// <summary>
		/// Takes one of three paths. With no linked Facebook identity, it opens the account-link
		/// activity. With a linked identity but no open session, it starts
		/// FacebookUtil.LinkFacebook. With an open session, it refreshes permissions and either
		/// imports friends and shows the invite dialog, or asks for the user_friends permission.
		/// </summary>
		void ShowFacebook()
		{
			// Guards calls that arrive later through DispatchAdapter, such as the retry after a
			// token error, once the fragment is no longer resumed.
			if (!IsResumed)
			{
				return;
			}
			GA.TrackEvent(GA.Category.ADD_FRIENDS, GA.Action.TAPPED_ADD_FRIENDS_FROM_FACEBOOK);
			var linked = IdentityUtils.OwnedIdentitiesOfType(RawIdentity.IdentityType.Facebook).Count > 0;
			if (!linked)
			{
				var intent = new Intent("zaldaria.intent.action.LINK_ACCOUNT");
				intent.PutExtra("zaldaria.intent.extra.ACCOUNT_TYPE", "facebook");
				intent.SetPackage(this.Activity.PackageName);
				StartActivityForResult(intent, RequestConnectFacebook);
				this.Activity.OverridePendingTransition (Resource.Animation.slide_in_bottom, Resource.Animation.slide_out_bottom);
				_AddByFacebook.Enabled = true;
			}
			else 
			{
				if (Xamarin.Facebook.Session.ActiveSession == null || !Xamarin.Facebook.Session.ActiveSession.IsOpened)
				{
					var requested = FacebookUtil.LinkFacebook(Activity, RequestConnectFacebookAndFindFriends);
					_AddByFacebook.Enabled = true;
				}
				else 
				{
					// The continuation runs whether or not the permission refresh failed. A
					// failure is only logged, and the user_friends check then decides the path.
					SharedFacebookUtil.UpdatePermissionsAsync().ContinueWith(t =>
					{
						if (t.Exception != null)
						{
							Logger.WriteLine("Failed to update facebook permissions {0}", t.Exception);
						}
						if (SharedFacebookUtil.IsPermissionGranted("user_friends"))
						{
							SharedFacebookUtil.ImportFriendsAsync(this).IgnoreExceptions(true);
							new DispatchAdapter().Invoke(delegate
							{
								DoFacebookDialog();
							});
						}
						else 
						{
							FacebookUtil.RequestUserFriends(Activity, RequestFacebookUserFriends);

						}
						// The row is re-enabled through DispatchAdapter after either path in the
						// continuation.
						new DispatchAdapter().Invoke(delegate
						{
							_AddByFacebook.Enabled = true;
						});
					});
				}
			}
		}

		void OnAddByAddressBook(object sender, EventArgs e)
		{
			ShowAddressBook ();
		}

		/// <summary>
		/// Runs the upload and friend search only when the address book is not yet connected. If
		/// the search throws, foundFriends stays true, so the invite activity still opens.
		/// </summary>
		public async void ShowAddressBook()
		{
			GA.TrackEvent(GA.Category.ADD_FRIENDS, GA.Action.TAPPED_ADD_FRIEND_FROM_ADDRESSBOOK);

			var foundFriends = true;

			if (!_AddressBookConnected)
			{
				try 
				{
					foundFriends = await ContactManager.Instance.FindFriends(this, ContactManager.ContactUploadMode.Address, true, false);
				}
				catch { }
			}
			// Checked after the await, because the fragment may have been paused while the search
			// ran. When FindFriends returns false, nothing opens.
			if (!IsResumed)
			{
				return;
			}
			if (foundFriends)
			{
				var intent = new Intent(Activity, typeof(AddressBookInviteActivity));
				intent.PutExtras (Arguments);
				StartActivityForResult(intent, RequestAddressBookContacts);
				Activity.OverridePendingTransition (Resource.Animation.slide_in_bottom, Resource.Animation.slide_out_bottom);
			}
		}

		#endregion
		#region UI Helper
		/// <summary>
		/// Inflates one header row with an icon and label. An empty desc re-lays out the label and
		/// hides the description line.
		/// </summary>
		private ViewGroup CreateAddContactView(LayoutInflater inflater, int iconId, string label, string desc="")
		{
			var view = (ViewGroup) inflater.Inflate(Resource.Layout.list_sectionheader, null);
			var icon = view.FindViewById<ImageView>(Resource.Id.icon);
			var tvLabel = view.FindViewById<TextView>(Resource.Id.label);
			var tvDesc = view.FindViewById<TextView>(Resource.Id.desc);
			icon.SetImageResource(iconId);
			tvLabel.Text = label;
			if (string.IsNullOrEmpty(desc))
			{
				var lparams = new RelativeLayout.LayoutParams(RelativeLayout.LayoutParams.WrapContent, RelativeLayout.LayoutParams.WrapContent);
				// -1 is RelativeLayout.TRUE, so this adds the centre-vertical rule; the next rule
				// places the label to the right of the icon.
				lparams.AddRule(LayoutRules.CenterVertical, -1);
				lparams.AddRule(LayoutRules.RightOf, icon.Id);
				tvLabel.LayoutParameters = lparams;
				tvLabel.SetPadding(tvLabel.PaddingLeft, 0, 0, 0);
				view.FindViewById(Resource.Id.desc).Visibility = Android.Views.ViewStates.Gone;
			}
			else 
			{
				tvDesc.Text = desc;
			}
			var connect = view.FindViewById<View>(Resource.Id.connect);
			// Tapping the "connect" badge performs a click on the row itself, so the badge starts
			// the same flow as the row.
			connect.Click += (sender, e) => {
				((View)((View)sender).Parent).PerformClick();
			};
			return view;
		}

		/// <summary>
		/// Shows the row's "connect" child only for the Connect badge and hides it otherwise.
		/// </summary>
		private void SetAddContactViewBadge(View parent, AddContactViewBadge badge)
		{
			var connect = parent.FindViewById<View>(Resource.Id.connect);
			connect.Visibility = badge == AddContactViewBadge.Connect ? ViewStates.Visible : ViewStates.Gone;
		}

		private View CreateDividerView()
		{
			var view = new View(Activity);
			// A full-width divider 1 dip high, placed between header rows.
			view.LayoutParameters = new AbsListView.LayoutParams(AbsListView.LayoutParams.MatchParent, PlatformUtils.ConvertDipToPix(1));
			view.SetBackgroundResource(Resource.Drawable.divider_horizontal_holo_light);
			return view;
		}
		#endregion
		#region Activity results
		public override void OnActivityResult(int requestCode, Result resultCode, Intent data)
		{
			// Keeps only the low 16 bits so the code matches the constants even when higher bits
			// are set; for example, 0x10015 & 0xffff is 0x15, which is 21, RequestConnectFacebook.
			requestCode &= 0xffff;
			if (requestCode == RequestConnectFacebookAndFindFriends || requestCode == RequestFacebookUserFriends)
			{
				// On Ok, friends are imported and the invite dialog is shown only when
				// FacebookUtil handled the result and an access token exists. In that case the
				// token is also registered with AppSupport first.
				if (resultCode == Result.Ok)
				{
					_LinkFacebook = true;
					if (FacebookUtil.DidHandleFacebookConnectResult(Activity, requestCode, Result.Ok, data) && SharedFacebookUtil.AccessToken != null)
					{
						AppSupport.Shared.RegisterOauth2Token(AppSupport.Oauth2Service.Facebook, SharedFacebookUtil.AccessToken);
						SharedFacebookUtil.ImportFriendsAsync(this);
						new DispatchAdapter ().Invoke (delegate
						{
							DoFacebookDialog ();
						});
					}
				}
				else
				{
					FacebookUtil.DidHandleFacebookConnectResult (Activity, requestCode, Result.Ok, data);
				}
			}
			else if (requestCode == RequestConnectFacebook)
			{
				if (resultCode == Result.Ok) 
				{
					_LinkFacebook = true;
				}
			}
			else if (requestCode == RequestLookupFriend)
			{
				if (resultCode == Result.Ok)
				{
					try 
					{
						// The identity key arrives as a string extra and is looked up under the
						// storage lock. An unknown key or any exception raises nothing.
						var identString = data.GetStringExtra("zaldaria.intent.extra.IDENTITY");
						var ident = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(identString));
						if (ident != null) 
						{
							AddedNewContact(this, new AddedNewContactEventArgs { Identity = ident, Source = SourceLookup});
						}
					}
					catch { }
				}
			}
			else if (requestCode == RequestAddressBookContacts)
			{
				if (resultCode == Result.Ok)
				{
					// The result carries an array of identity ids. One event is raised per id
					// found in storage, and ids with no stored identity are skipped.
					var invited = data.GetLongArrayExtra("zaldaria.intent.extra.INVITED");
					for (int i = 0; i < invited.Length; i++)
					{
						var contactId = invited[i];
						var ident = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(contactId));
						if (ident != null)
						{
							AddedNewContact(this, new AddedNewContactEventArgs { Identity = ident, Source = SourceAddressBook});
						}
					}
				}
			}
			else if (requestCode == RequestPromptAddFriend)
			{
				if (resultCode == Result.Ok)
				{
					try 
					{
						// The QR prompt returns the key under the "Identity" extra. It is resolved
						// like the lookup result, but tagged SourceQR.
						var identString = data.GetStringExtra("Identity");
						var ident = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(identString));
						if (ident != null) 
						{
							AddedNewContact(this, new AddedNewContactEventArgs { Identity = ident, Source = SourceQR});
						}
					}
					catch { }
				}
			}
			else 
			{
				// Unrecognised codes go to the base class, already reduced to their low 16 bits.
				base.OnActivityResult(requestCode, resultCode, data);
			}
		}
		#endregion

		#region Callbacks
		/// <summary>
		/// Localized strings exposed as properties. Each read looks the text up in the catalog
		/// again.
		/// </summary>
		public string LocalizedLetDoIt { get { return Vernacular.Catalog.GetString("Okay! Let's do it!", "https://translations.example/translation/2014_June_V1/FirstIdentityHtmlProvider_275.jpg"); } }
		public string LocalizedNoThank { get { return Vernacular.Catalog.GetString("No thanks...", "https://translations.example/translation/2014_June_V1/FirstIdentityHtmlProvider_280.jpg"); } }
		public string LocalizedFindYourFriend { get { return Vernacular.Catalog.GetString("Find your friends?", "https://translations.example/translation/2014_June_V1/FirstIdentityHtmlProvider_285.jpg"); } }
		public string LocalizedUploadAddressBook { get { return Vernacular.Catalog.GetString("Upload your Address Book to find which of your friends are on Omlet?"); } }
		#endregion
		/// <summary>
		/// Payload of AddedNewContact. Source holds one of the Source constants.
		/// </summary>
		public class AddedNewContactEventArgs : EventArgs
		{
			public Identity Identity { get; set; }
			public string Source { get; set; }
		}

		/// <summary>
		/// Binds the view model's recommended ContactItems to rows. Each row keeps its state in a
		/// ViewHolder stored in View.Tag.
		/// </summary>
		public class AddNewContactsItemAdapter : ViewModelListAdapter<AddNewContactsViewModel.ContactItem>
		{
			/// <summary>
			/// Derives from Java.Lang.Object so it can be stored as a View's Tag. It holds the
			/// adapter only weakly, through SafeWeakReference.
			/// </summary>
			public class ViewHolder : Java.Lang.Object
			{
				public SafeWeakReference Adapter;
				public long Id;
				public CancellationTokenSource CancellationSource;
				public ImageView Icon;
				public TextView Name;
				public TextView Principal;
				public Button AddButton;
				public EventHandler AddButtonEventHandler;
				/// <summary>
				/// Hash of the thumbnail last bound to this row. GetView compares it to decide
				/// whether the picture must be reloaded.
				/// </summary>
				public byte[] ThumbnailHash;

				public AddNewContactsItemAdapter ItemAdapter
				{
					get 
					{ 
						return Adapter.Target as AddNewContactsItemAdapter; 
					}
				}

				/// <summary>
				/// Drops the view references and the click handler so the holder no longer keeps
				/// them reachable.
				/// </summary>
				protected override void Dispose (bool disposing)
				{
					Icon = null;
					Name = null;
					Principal = null;
					AddButton = null;
					AddButtonEventHandler = null;
					base.Dispose (disposing);
				}

				/// <summary>
				/// Hands the row's views to the tracker so they are disposed along with everything
				/// else it tracks.
				/// </summary>
				public void RegisterDispose(OmletBitmapTracker tracker)
				{
					tracker.RegisterDispose(Icon);
					tracker.RegisterDispose(Name);
					tracker.RegisterDispose(Principal);
					tracker.RegisterDispose(AddButton);
				}
			}

			private AddNewContactsFragment _Parent;
			private readonly OmletBitmapTracker _Tracker;

			public AddNewContactsItemAdapter (AddNewContactsFragment parent, ViewModelList<AddNewContactsViewModel.ContactItem> items, OmletBitmapTracker tracker) : base (items)
			{
				_Parent = parent;
				_Tracker = tracker;
			}
			/// <summary>
			/// A new row is inflated and registered with the tracker once. A recycled row whose id,
			/// live token and thumbnail hash all still match skips the thumbnail reload. Any other
			/// recycled row cancels its pending load and gets a fresh token.
			/// </summary>
			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				var context = parent.Context;
				var v = convertView;
				ViewHolder holder;
				var contact = Items [position];
				bool reuse = false;

				if (v == null)
				{
					v = ((Activity) context).LayoutInflater.Inflate (Resource.Layout.add_new_contact_item, null);
					holder = new ViewHolder ();
					holder.Adapter = new SafeWeakReference(this);
					holder.Icon = v.FindViewById<ImageView> (Resource.Id.icon);
					holder.Name = v.FindViewById<TextView> (Resource.Id.name);
					holder.Principal = v.FindViewById<TextView> (Resource.Id.principal);
					holder.AddButton = v.FindViewById<Button> (Resource.Id.add);
					holder.AddButtonEventHandler = null;
					holder.CancellationSource = new CancellationTokenSource ();
					v.Tag = holder;
					v.Click += OnClickContact;
					_Tracker.RegisterDispose (v);
					_Tracker.RegisterDispose (holder);
					holder.RegisterDispose (_Tracker);
				}
				else 
				{
					holder = (ViewHolder) v.Tag;
					if (holder.Id == contact.Id 
					    && !holder.CancellationSource.IsCancellationRequested 
					    && CommonUtils.ByteArraysEqual (holder.ThumbnailHash, contact.ThumbnailHash)
					    )
					{   
						// View is already correct.
						reuse = true;
					}
					else 
					{
						holder.CancellationSource.Cancel();
						holder.CancellationSource = new CancellationTokenSource();
					}
				}

				holder.Id = contact.Id;
				holder.Name.Text = contact.DisplayName;
				holder.Principal.Text = contact.DisplayPrincipal;
				holder.ThumbnailHash = contact.ThumbnailHash;

				// Removes the previous handler before adding one, so a recycled button never gets
				// several handlers. Removing a null handler does nothing.
				holder.AddButton.Click -= holder.AddButtonEventHandler;
				holder.AddButtonEventHandler = OnClickAdd;
				holder.AddButton.Click += holder.AddButtonEventHandler;
				if (!reuse)
				{
					LoadThumbnail(v, contact, holder);
				}
				return v;
			}

			protected override void Dispose (bool disposing)
			{
				base.Dispose (disposing);
				if (disposing)
				{
					_Parent = null;
				}
			}
			/// <summary>
			/// Loads the profile bitmap for the row. If the view's Tag already refers to another
			/// id, it returns before starting the load.
			/// </summary>
			void LoadThumbnail(View view, AddNewContactsViewModel.ContactItem contact, ViewHolder holder)
			{
				var tag = holder.Id;
				if (tag != ((ViewHolder) view.Tag).Id) return;
				var targetSize = holder.Icon.Width;
				// Before layout the icon width is 0, so 120 dip converted to pixels is used as the
				// requested size.
				if (targetSize == 0) targetSize = PlatformUtils.ConvertDipToPix(120);
				_Tracker.GetProfileBitmapFromHash(contact.ThumbnailHash, targetSize, BlobFilter.None, holder.CancellationSource.Token, (b, initial) =>
				             {
					// Rechecked when the bitmap arrives. If the row was rebound meanwhile, the
					// bitmap is rejected by returning false, and the icon is left alone.
					if (tag != ((ViewHolder) view.Tag).Id) return false;
					holder.Icon.SetImageBitmap(b);
					return true;
				}, 
				             () =>  holder.Icon.SetImageBitmap(null));
			}

			/// <summary>
			/// Static, so one delegate can serve every row. The holder is read from the row, the
			/// button's parent, rather than captured.
			/// </summary>
			protected static async void OnClickAdd(object sender, EventArgs e)
			{
				GA.TrackEvent(GA.Category.ADD_FRIENDS, GA.Action.TAPPED_ADD_FRIEND_FROM_ADD_FRIENDS);

				var v = (View) sender;
				var holder = ((View) v.Parent).Tag as ViewHolder;
				var name = holder.Name.Text;
				var id = holder.Id;
				var ctx = v.Context;
				// The display setting is awaited before the toast and the event are raised, so
				// listeners see the contact only after the setting has been applied; the row may
				// show another contact by then, so the id is the one read at the tap.
				await ContactManager.Instance.SetContactDisplaySetting(id, DisplayIdentityType.ImplicitShow);
				PlatformTasks.Toast((Core.Html.IContextProvider) ctx, Vernacular.Catalog.Format(Vernacular.Catalog.GetString("{0} will now show in your contacts list.", "{0} is the name of the contact who is being shown from the contacts list"), name), false);
				var ident = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(id));
				// The adapter is reached through a weak reference, and _Parent is set to null when
				// the adapter is disposed; a tap that finishes after the adapter is gone tells no one.
				holder.ItemAdapter?._Parent?.AddedNewContact(v, new AddedNewContactEventArgs { Identity = ident, Source = SourceRecommended });
			}

			/// <summary>
			/// Opens the tapped contact's identity screen through this package's content-provider
			/// URI, using the holder's Id.
			/// </summary>
			private static void OnClickContact(object sender, EventArgs e)
			{
				var v = (View) sender;
				var holder = v.Tag as ViewHolder;
				var intent = new Intent (Intent.ActionView);
				var contactsUri = OSMContentProvider.UriForItem (OSMContentProvider.Provided.IdentityWithId, holder.Id);
				intent.SetDataAndType (contactsUri, "vnd.zaldaria/identity");
				intent.SetPackage (v.Context.PackageName);
				v.Context.StartActivity (intent);
			}
		}
	}
}
