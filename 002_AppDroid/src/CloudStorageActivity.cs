using System;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.CloudStorage;
using Gartevia;
using Xamarin.Auth;

namespace App.Droid
{
	/// <summary>
	/// The cloud storage setting (CloudStorageViewModel): the services that can be connected, or
	/// the connected one with its free space. Tapping a row runs its action (connect or disconnect).
	/// </summary>
	[Activity (Label = "@string/CloudStorage")]
	public class CloudStorageActivity : BaseSherlockActivity
	{
		private const string TagCloudStorage = "cloud_storage";

		protected override void OnCreate (Bundle bundle)
		{
			base.OnCreate (bundle);
			Title = Vernacular.Catalog.GetString ("Cloud storage");
			SetContentView (Resource.Layout.content_frame);
			// Looking the fragment up by tag first stops a second copy being added when the
			// activity is recreated with saved state.
			var fragment = FragmentManager.FindFragmentByTag (TagCloudStorage);
			if (fragment == null) {
				fragment = new CloudStorageFragment ();
				FragmentManager.BeginTransaction ().Add (Resource.Id.frame, fragment, TagCloudStorage).Commit ();
			}
		}

		public override void OnBackPressed ()
		{
			// Opened from the cloud notification and still without a cloud: leaving is asked
			// first, and the notification can be turned off there.
			if (!Intent.GetBooleanExtra ("IntentExtra_ShowNotificationSettings", false) || CloudProvider.Configuration.Provider != null) {
				base.OnBackPressed ();
				return;
			}
			var view = new LinearLayout (this) { Orientation = Orientation.Vertical };
			view.AddView (new TextView (this) { Id = Resource.Id.cloud_dialog_text, Text = CloudNotificationViewModel.LocalizedDialogText });
			var checkbox = new CheckBox (this) { Id = Resource.Id.cloud_dialog_checkbox, Text = CloudNotificationViewModel.LocalizedDialogDisableNotiText };
			view.AddView (checkbox);
			new AlertDialog.Builder (this)
				.SetTitle (CloudNotificationViewModel.LocalizedDialogTitle)
				.SetView (view)
				.SetPositiveButton (CloudNotificationViewModel.LocalizedDialogYes, (sender, e) => {
					if (checkbox.Checked)
						CloudNotificationViewModel.IsEnableNotification = false;
					Finish ();
				})
				.SetNegativeButton (CloudNotificationViewModel.LocalizedDialogNo, (sender, e) => { })
				.Show ();
		}
	}

	public class CloudStorageFragment : ViewModelFragment, CloudStorageViewModel.ICloudStorageHandler
	{
		// Kept out of the source like SharedBoxUtil's client id: set them for a real build.
		private const string DropboxAppKey = "YOUR_DROPBOX_APP_KEY";
		private const string BaiduApiKey = "YOUR_BAIDU_API_KEY";

		CloudStorageViewModel _ViewModel;
		TextView _Header;
		ListView _List;

		public override void OnCreate (Bundle savedInstanceState)
		{
			base.OnCreate (savedInstanceState);
			_ViewModel = new CloudStorageViewModel ();
			RegisterViewModel (_ViewModel);
		}

		public override View OnCreateView (LayoutInflater inflater, ViewGroup container, Bundle savedInstanceState)
		{
			var view = new LinearLayout (Activity) { Orientation = Orientation.Vertical, Id = Resource.Id.main_cloud_storage };
			_Header = new TextView (Activity);
			_List = new ListView (Activity) { Id = Resource.Id.cloud_storage_list };
			_List.Adapter = new CloudStorageItemAdapter (_ViewModel.CloudStorageList);
			_List.ItemClick += OnItemClick;
			view.AddView (_Header);
			view.AddView (_List);
			return view;
		}

		public override void OnStart ()
		{
			base.OnStart ();
			_ViewModel.CloudStorageList.OnUpdate += OnListUpdated;
			OnListUpdated (this, null);
		}

		public override void OnStop ()
		{
			_ViewModel.CloudStorageList.OnUpdate -= OnListUpdated;
			base.OnStop ();
		}

		public override void OnDestroyView ()
		{
			_List.ItemClick -= OnItemClick;
			base.OnDestroyView ();
		}

		void OnListUpdated (object sender, EventArgs e)
		{
			_Header.Text = CloudProvider.Configuration.Provider != null ? _ViewModel.LocalizedConnectedHeaderText : _ViewModel.LocalizedDisconnectedHeaderText;
		}

		void OnItemClick (object sender, AdapterView.ItemClickEventArgs e)
		{
			_ViewModel.CloudStorageList.Items [e.Position].ItemAction (this);
		}

		void Connect (LDCloudConfig config)
		{
			CloudProvider.Configuration = config;
			_ViewModel.Connected (config.Provider);
		}

		/// <summary>
		/// Completed handler of an OAuth sign-in: an authenticated account becomes the cloud
		/// configuration the service's util builds from it.
		/// </summary>
		EventHandler<AuthenticatorCompletedEventArgs> Completed (Func<AuthenticatorCompletedEventArgs, LDCloudConfig> configuration)
		{
			return (sender, eventArgs) => {
				if (eventArgs.IsAuthenticated)
					Connect (configuration (eventArgs));
			};
		}

		void OnAuthenticationError (object sender, AuthenticatorErrorEventArgs eventArgs)
		{
			PlatformTasks.AlertDialog (this, Vernacular.Catalog.GetString ("Authentication Error", "Error authentifying your cloud storage account that you're trying to connect to."), eventArgs.Message, null);
		}

		public void ConnectDropbox ()
		{
			ConnectByToken (CloudStorageItem.ServiceType.Dropbox, DropboxAppKey, null,
				"https://www.dropbox.com/oauth2/authorize", "https://www.dropbox.com/1/oauth2/redirect_receiver");
		}

		public void ConnectBox ()
		{
			SharedBoxUtil.RefreshBoxAuthenticator (Completed (a => SharedBoxUtil.Configuration ()), OnAuthenticationError);
			StartActivity (SharedBoxUtil.BoxAuthenticator.GetUI (Activity));
		}

		public void ConnectOneDrive ()
		{
			SharedOneDriveUtil.RefreshOneDriveAuthenticator (Completed (a => SharedOneDriveUtil.Configuration ()), OnAuthenticationError);
			StartActivity (SharedOneDriveUtil.OneDriveAuthenticator.GetUI (Activity));
		}

		public void ConnectGoogleDrive ()
		{
			SharedGoogleDriveUtil.RefreshGoogleDriveAuthenticator (Completed (a => SharedGoogleDriveUtil.Configuration ()), OnAuthenticationError);
			StartActivity (SharedGoogleDriveUtil.GoogleDriveAuthenticator.GetUI (Activity));
		}

		public void ConnectBaiduPCS ()
		{
			ConnectByToken (CloudStorageItem.ServiceType.BaiduPCS, BaiduApiKey, "basic netdisk",
				"https://openapi.baidu.com/oauth/2.0/authorize", "https://openapi.baidu.com/oauth/2.0/login_success");
		}

		/// <summary>
		/// A service whose OAuth sign-in hands the access token back in the redirect (no token
		/// url), and which Core has no sign-in util for.
		/// </summary>
		void ConnectByToken (CloudStorageItem.ServiceType service, string clientId, string scope, string authorizeUrl, string redirectUrl)
		{
			var authenticator = new OAuth2Authenticator (clientId, null, scope, new Uri (authorizeUrl), new Uri (redirectUrl), null);
			authenticator.Completed += Completed (a => new LDCloudConfig {
				Provider = service.ToString (),
				ConsumerToken = clientId,
				AccessToken = a.Account.Properties ["access_token"],
			});
			authenticator.Error += OnAuthenticationError;
			StartActivity (authenticator.GetUI (Activity));
		}

		public async void Disconnect ()
		{
			if (await PlatformTasks.ConfirmationDialog (this, Vernacular.Catalog.GetString ("Cloud storage"), Vernacular.Catalog.GetString ("Are you sure you want to disconnect Cloud storage?")))
				_ViewModel.Disconnected ();
		}

		class CloudStorageItemAdapter : ViewModelListAdapter<CloudStorageItem>
		{
			public CloudStorageItemAdapter (ViewModelList<CloudStorageItem> model) : base (model)
			{
			}

			public override View GetView (int position, View convertView, ViewGroup parent)
			{
				var item = Items [position];
				var view = convertView as TextView ?? new TextView (parent.Context) { Id = Resource.Id.cloud_storage_name };
				// The connected service's row also tells its free space.
				view.Text = item.AvailableQuota == null ? item.ServiceName
					: string.Format ("{0} ({1} MB)", item.ServiceName, item.AvailableQuota.SpaceAvailable / (1024 * 1024));
				return view;
			}
		}
	}
}
