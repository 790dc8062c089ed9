/*
 * Shows a screen that asks the user to link an OmletId, then closes itself once the device owns an
 * identity of that type, with Ok or Canceled as the activity result. The host activity only adds
 * the fragment. The fragment takes its texts from two view models and sends the entered id to
 * AddOmletIdViewModel.LinkOmletId; on success it starts an identity refresh behind a progress
 * dialog. Three paths dismiss the screen: an id already owned in OnCreate, an IdentityChanged
 * event that reports an owned OmletId, and the end of the refresh.
 */
using Android.App;
using Android.OS;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using Android.Views;
using Android.Widget;
using Android.Text;
using Android.Text.Method;

using Core;
using Core.Model;
using InputTypes = Android.Text.InputTypes;

namespace App.Droid
{
	[Activity(Label="GroupHotspotsOmletIdActivity", WindowSoftInputMode=Android.Views.SoftInput.StateHidden|Android.Views.SoftInput.AdjustResize)]
	public class GroupHotspotsOmletIdActivity : BaseSherlockActivity
	{
		private const string TagMain = "GroupHotspotsOmletId";

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			SetContentView (Resource.Layout.fragmentholder);
			ActionBar.Hide ();

			Android.App.Fragment fragment = FragmentManager.FindFragmentByTag (TagMain);
			if (fragment== null) {
				fragment = new GroupHotspotsOmletIdFragment();
				FragmentManager.BeginTransaction().Add(Resource.Id.fragment_holder, fragment, TagMain).Commit();
			}
		}
	}

	public class GroupHotspotsOmletIdFragment: ViewModelFragment
	{
		private AddOmletIdViewModel _AddOmletIdViewModel;
		private GroupHotspotIntroViewModel _GroupHotspotIntroViewModel;
		/// <summary>
		/// Created in OnResume and cancelled in OnPause. OnClickOK reads its token, so a click must
		/// fall between those two calls.
		/// </summary>
		private CancellationTokenSource _IdentityUpdateCancellationSource;
		private TaskCompletionSource<bool> _IdentityProgress;
		private ScrollView rootScrollView;
		private EditText input;
		private TextView result;
		private Button ok_btn;
		private ImageView more;
		public GroupHotspotsOmletIdFragment()
		{
		}
		public override void OnCreate (Android.OS.Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);

			_AddOmletIdViewModel = new AddOmletIdViewModel ();
			_GroupHotspotIntroViewModel = new GroupHotspotIntroViewModel ();

			// When an OmletId is already owned, the activity is finished right away with
			// Result.Ok, without waiting for input.
			if (HasOmletId) {
				Dismiss ();
				return;
			}
		}

		public override View OnCreateView (Android.Views.LayoutInflater inflater, Android.Views.ViewGroup container, Android.OS.Bundle savedInstanceState)
		{
			var v = inflater.Inflate (Resource.Layout.NearbyEnableFragment, null);
			rootScrollView = v.FindViewById<ScrollView> (Resource.Id.rootScrollView);
			rootScrollView.ViewTreeObserver.GlobalLayout += OnLayoutChange;
			input = v.FindViewById<EditText> (Resource.Id.input);
			input.Hint = _AddOmletIdViewModel.LocalizedInputPlaceholder;
			ok_btn = v.FindViewById<Button> (Resource.Id.ok_btn);
			ok_btn.Text = _AddOmletIdViewModel.LocalizedConfirmInput;
			ok_btn.Click += OnClickOK;
			more = v.FindViewById<ImageView> (Resource.Id.more);
			more.Click += OnClickMore;
			result = v.FindViewById<TextView> (Resource.Id.result);
			result.Visibility = ViewStates.Gone;

			var text_broadcast_title = v.FindViewById<TextView> (Resource.Id.text_broadcast_title);
			text_broadcast_title.Text = _GroupHotspotIntroViewModel.LocalizedBroadcastTitle;
			var text_broadcast_text = v.FindViewById<TextView> (Resource.Id.text_broadcast_text);
			text_broadcast_text.Text = _GroupHotspotIntroViewModel.LocalizedBroadcastText;
			var text_hint_text = v.FindViewById<TextView> (Resource.Id.text_hint_text);
			text_hint_text.Text = _GroupHotspotIntroViewModel.LocalizedHintText;
			var text_hint_text2 = v.FindViewById<TextView> (Resource.Id.text_hint_text2);
			text_hint_text2.Text = _GroupHotspotIntroViewModel.LocalizedHintText2;
			return v;
		}

		void OnLayoutChange(object sender, EventArgs e)
		{
			// The height gap between the root view and the scroll view grows when the window is
			// resized, since the activity uses AdjustResize. A gap over 100 scrolls the view to
			// its bottom on the dispatcher; for example, root 1920 and scroll 1100 give 820.
			if (rootScrollView.RootView.Height - rootScrollView.Height > 100) {
			    new DispatchAdapter().Invoke(
					() => rootScrollView.FullScroll(FocusSearchDirection.Down)
					);
			}
		}

		void OnClickMore(object sender, EventArgs e)
		{
			PlatformTasks.AlertDialog (this, _GroupHotspotIntroViewModel.LocalizedMoreIntroTitle, _GroupHotspotIntroViewModel.LocalizedMoreIntroText);
		}

		async void OnClickOK(object sender, EventArgs e)
		{
			PlatformUtils.HideKeyboard (this);
			var OmletId = input.Text;
			var omletResult = await _AddOmletIdViewModel.LinkOmletId (this, OmletId);
			if (omletResult.IsSuccess) {
				// The count of owned identities is read under the storage lock and passed to
				// IdentityConfirmedAsync along with the token.
				int ownedIdentityCount = Core.Model.StorageContextExtensions.Locked (Core.App.Shared.Storage, sc => sc.Messaging.Device.OwnedIdentities.Count);
				_IdentityProgress = Core.PlatformTasks.ProgressDialog (this, String.Empty, _AddOmletIdViewModel.LocalizedUpdateAccount);
				// The continuation runs whether the refresh completes, faults or is cancelled, so
				// the progress dialog is always closed. If an OmletId is already owned right after
				// the link, the refresh is cancelled at once and the continuation then dismisses
				// the screen.
				ExceptionSupport.IgnoreExceptions (Core.AppSupport.Shared.IdentityConfirmedAsync (_IdentityUpdateCancellationSource.Token, ownedIdentityCount, null, false).ContinueWith (OnIdentityUpdateTaskCompleted));
				if (HasOmletId) {
					_IdentityUpdateCancellationSource.Cancel ();
				}
			} else {
				// On failure, the view model's message appears in the result view, which stays
				// hidden until then.
				result.Text = omletResult.Msg;
				result.Visibility = ViewStates.Visible;
			}
		}

		void OnIdentityUpdateTaskCompleted (Task<List<Identity>> states)
		{
			// The progress dialog is always closed; the screen is dismissed only once an OmletId
			// is owned.
			if (_IdentityProgress != null) {
				_IdentityProgress.TrySetCanceled ();
			}
			if (HasOmletId) {
				Dismiss ();
			}
		}

		public override void OnResume ()
		{
			base.OnResume ();
			Core.App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged += OnIdentitiesChanged;
			_IdentityUpdateCancellationSource = new CancellationTokenSource ();
		}

		public override void OnPause ()
		{
			base.OnPause ();
			Core.App.AppPipelineProvider.Instance.EventCoordinator.IdentityChanged -= OnIdentitiesChanged;
			_IdentityUpdateCancellationSource.Cancel ();
		}

		public override void OnDestroyView ()
		{
			base.OnDestroyView ();
			rootScrollView.ViewTreeObserver.GlobalLayout -= OnLayoutChange;
			ok_btn.Click -= OnClickOK;
			more.Click -= OnClickMore;
		}

		bool HasOmletId {
			get {
				return IdentityUtils.OwnedIdentitiesOfType(RawIdentity.IdentityType.OmletId).Count > 0;
			}
		}

		/// <summary>
		/// Dismisses on the first owned identity whose principal parses as an OmletId. Identities
		/// that are unowned or of other types are ignored.
		/// </summary>
		void OnIdentitiesChanged(object sender, Core.App.EventCoordinator.IdentityChangedEventArgs e)
		{
			foreach (var m in e.Identities) {
				if (m.Owned) {
					var id = RawIdentity.Parse (m.Principal);
					if (id.Type == RawIdentity.IdentityType.OmletId) {
						Dismiss ();
						break;
					}
				}
			}
		}

		/// <summary>
		/// Runs on the dispatcher and does nothing once the fragment is detached (Activity is
		/// null). The result code comes from checking HasOmletId again at that moment.
		/// </summary>
		public async void Dismiss()
		{
			new DispatchAdapter ().Invoke (()=>{
				if (Activity != null) {
					if (HasOmletId) {
						Activity.SetResult (Result.Ok);
					}
					else {
						Activity.SetResult(Result.Canceled);
					}
					Activity.Finish();
				}
			});
		}
	}
}
