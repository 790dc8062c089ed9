using System;
using Android.App;
using Android.OS;
using Android.Views;
using Android.Widget;
using Core;
using Core.CloudStorage;

namespace App.Droid
{
	/// <summary>
	/// The cloud storage setting that the chat list, a chat and the chat settings open: the
	/// services the chats can be archived to, or the one they are archived to with its free space
	/// (CloudStorageViewModel). A tap runs the row's action: a sign-in with the service, whose
	/// account then becomes the archive, or a disconnect.
	/// </summary>
	[Activity(Label = "")]
	public class CloudStorageActivity : BaseActivity, CloudStorageViewModel.ICloudStorageHandler
	{
		CloudStorageViewModel _ViewModel;
		TextView _Header;

		// The service whose sign-in came back authenticated, taken up in OnResume once the
		// sign-in screen has closed.
		CloudStorageItem.ServiceType? _SignedIn;

		protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

			_ViewModel = new CloudStorageViewModel();
			_ViewModel.Attach();

			var layout = new LinearLayout(this) { Orientation = Orientation.Vertical };
			_Header = new TextView(this);
			layout.AddView(_Header);
			var list = new ListView(this);
			list.Adapter = new CloudStorageAdapter(_ViewModel.CloudStorageList, this);
			list.ItemClick += (sender, e) => _ViewModel.CloudStorageList.Items[e.Position].ItemAction(this);
			layout.AddView(list);
			SetContentView(layout);

			_ViewModel.CloudStorageList.OnUpdate += (sender, e) => UpdateHeader();
			UpdateHeader();
		}

		protected override void OnResume()
		{
			base.OnResume();

			if (_SignedIn == null)
				return;
			var service = _SignedIn.Value;
			_SignedIn = null;
			switch (service)
			{
				case CloudStorageItem.ServiceType.Box:
					CloudProvider.Configuration = SharedBoxUtil.Configuration();
					break;
				case CloudStorageItem.ServiceType.OneDrive:
					CloudProvider.Configuration = SharedOneDriveUtil.Configuration();
					break;
				case CloudStorageItem.ServiceType.GoogleDrive:
					CloudProvider.Configuration = SharedGoogleDriveUtil.Configuration();
					break;
			}
			_ViewModel.Connected(service.ToString());
		}

		protected override void OnDestroy()
		{
			_ViewModel.Detach();
			base.OnDestroy();
		}

		void UpdateHeader()
		{
			_Header.Text = CloudProvider.Configuration.Provider == null
				? _ViewModel.LocalizedDisconnectedHeaderText
				: _ViewModel.LocalizedConnectedHeaderText;
		}

		// The sign-in screen of a service; an authenticated result is taken up in OnResume, an
		// error is shown.
		void SignIn(CloudStorageItem.ServiceType service, Action<EventHandler<Xamarin.Auth.AuthenticatorCompletedEventArgs>, EventHandler<Xamarin.Auth.AuthenticatorErrorEventArgs>> refresh, Func<Xamarin.Auth.Authenticator> authenticator)
		{
			_SignedIn = null;
			refresh(
				(sender, e) => {
					if (e.IsAuthenticated)
						_SignedIn = service;
				},
				(sender, e) => Core.PlatformTasks.AlertDialog(this, Vernacular.Catalog.GetString("Authentication Error", "Error authentifying your cloud storage account that you're trying to connect to."), e.Message, null));
			StartActivity(authenticator().GetUI(this));
		}

		public void ConnectBox()
		{
			SignIn(CloudStorageItem.ServiceType.Box, SharedBoxUtil.RefreshBoxAuthenticator, () => SharedBoxUtil.BoxAuthenticator);
		}

		public void ConnectOneDrive()
		{
			SignIn(CloudStorageItem.ServiceType.OneDrive, SharedOneDriveUtil.RefreshOneDriveAuthenticator, () => SharedOneDriveUtil.OneDriveAuthenticator);
		}

		public void ConnectGoogleDrive()
		{
			SignIn(CloudStorageItem.ServiceType.GoogleDrive, SharedGoogleDriveUtil.RefreshGoogleDriveAuthenticator, () => SharedGoogleDriveUtil.GoogleDriveAuthenticator);
		}

		// Dropbox and Baidu have no sign-in in this code (no authenticator, no app key), so their
		// rows connect nothing.
		public void ConnectDropbox()
		{
			Logger.WriteLine("CloudStorageActivity: no Dropbox sign-in");
		}

		public void ConnectBaiduPCS()
		{
			Logger.WriteLine("CloudStorageActivity: no Baidu sign-in");
		}

		public void Disconnect()
		{
			_ViewModel.Disconnected();
		}

		/// <summary>
		/// One row a service: its name, and for the connected one its free space.
		/// </summary>
		class CloudStorageAdapter : ViewModelListAdapter<CloudStorageItem>
		{
			readonly Activity _Activity;

			public CloudStorageAdapter(ViewModelList<CloudStorageItem> items, Activity activity) : base(items)
			{
				_Activity = activity;
			}

			public override View GetView(int position, View convertView, ViewGroup parent)
			{
				var view = convertView as TextView ?? new TextView(_Activity);
				var item = Items[position];
				var quota = item.AvailableQuota;
				view.Text = quota == null
					? item.ServiceName
					: string.Format("{0} ({1:N0} MB free)", item.ServiceName, quota.SpaceAvailable / (1024 * 1024));
				return view;
			}
		}
	}
}
