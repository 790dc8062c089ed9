using System;
using System.Threading;
using System.Threading.Tasks;
using Core.CloudStorage;
using Core.Messaging;
using Gartevia;

namespace Core
{
	/// <summary>
	/// The cloud storage the account archives its chats to: its configuration as the server last
	/// sent it (kept across runs), the service it names, and the requests about it.
	/// </summary>
	public static class CloudProvider
	{
		const string Preferences = "cloudProvider";
		const string Pref_Configuration = "configuration";
		// Read by CloudNotificationViewModel's data-usage warning.
		const string Pref_StorageSpace = "CloudStorageSpace";
		const string Pref_StorageWarning = "CloudStorageWarning";
		const long LowStorageSpace = 200000000;

		static LDCloudConfig _Configuration;

		/// <summary>
		/// Never null: with no cloud connected it is a configuration without a Provider.
		/// </summary>
		public static LDCloudConfig Configuration
		{
			get
			{
				if (_Configuration == null)
				{
					var stored = AppPreferences.Load(Preferences).Get<string>(Pref_Configuration, null);
					_Configuration = stored == null ? new LDCloudConfig() : JsonUtils.DeserializeObject<LDCloudConfig>(stored);
				}
				return _Configuration;
			}
			set
			{
				_Configuration = value ?? new LDCloudConfig();
				AppPreferences.Load(Preferences).Edit().Set(Pref_Configuration, value == null ? null : JsonUtils.SerializeObject(value)).Save();
			}
		}

		/// <summary>
		/// The connected service to restore from, or null when none is connected or it is one the
		/// app cannot read back (Dropbox, OmStore).
		/// </summary>
		public static ICloudRestore GetCloudRestore()
		{
			var config = Configuration;
			if (IsProvider(config, CloudStorageItem.ServiceType.Box))
				return new BoxCloudProvider(config);
			if (IsProvider(config, CloudStorageItem.ServiceType.OneDrive))
				return new OneDriveCloudProvider(config);
			if (IsProvider(config, CloudStorageItem.ServiceType.GoogleDrive))
				return new GoogleDriveCloudProvider(config);
			if (IsProvider(config, CloudStorageItem.ServiceType.BaiduPCS))
				return new BaiduPCSCloudProvider(config);
			return null;
		}

		static bool IsProvider(LDCloudConfig config, CloudStorageItem.ServiceType service)
		{
			return service.ToString().Equals(config.Provider, StringComparison.OrdinalIgnoreCase);
		}

		/// <summary>
		/// The name a feed's folder has in the archive: the hex of the first 16 bytes of the
		/// SHA-256 of its identifier, so it is the same for every device and for any letter case.
		/// </summary>
		public static string ShortFeedId(string feedIdentifier)
		{
			using (var sha = System.Security.Cryptography.SHA256.Create())
			{
				var hash = sha.ComputeHash(System.Text.Encoding.UTF8.GetBytes(feedIdentifier));
				return CommonUtils.HashAsString(hash).Substring(0, 32);
			}
		}

		/// <summary>
		/// Asks the server for a fresh token of the configured service; the new configuration
		/// comes back as a cloud config message.
		/// </summary>
		public static void RequestServerToRefreshToken(LDCloudConfig config)
		{
			Logger.WriteLine("Asking the server to refresh the {0} token", config.Provider);
			Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
				Pipeline.SharedInstance.Client.MessageSender.SendControlMessageFromProcessorThread(storage, commit, new LDRefreshCloudConfigRequest(), null)
			);
		}

		/// <summary>
		/// The space the connected service has left, also kept for the low-space warning; null
		/// when no readable service is connected.
		/// </summary>
		public static async Task<CloudQuota> CheckAvailableSpace()
		{
			var restore = GetCloudRestore();
			if (restore == null)
				return null;
			var quota = await restore.GetAvailableQuota(CancellationToken.None);
			AppPreferences.Load().Edit()
				.Set(Pref_StorageSpace, quota.SpaceAvailable)
				.Set(Pref_StorageWarning, quota.SpaceAvailable < LowStorageSpace)
				.Save();
			return quota;
		}
	}
}
