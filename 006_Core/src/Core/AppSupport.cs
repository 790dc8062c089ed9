using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;
using System.Collections.Concurrent;
using System.Linq;
using Newtonsoft.Json;
using System.IO;
using System.Diagnostics;
using Gartevia;        
using Core.Model;
using Core.Messaging;
using Core.Protocol;
using C5;
using System.Threading;


#if MEASURE_QUEUES
using Measurement = OmletProfiling.Profile.Empty;
#else
#endif

namespace Core
{
    public partial class AppSupport
    {
        /// <summary>
        /// The ID of the most recently selected feed.
        /// </summary>
        public static long CurrentFeedId = -1;

        /// <summary>
        /// The setting for contact syncing. Defaults to never synced.
        /// </summary>
        public static ContactSyncOptions ContactSyncState = ContactSyncOptions.Existing;

        /// <summary>
        /// Map prefixes to commands
        /// </summary>
        public static readonly ConcurrentDictionary<string, Func<Core.Html.IContextProvider, string, string, Task>> RegisteredCommands =
            new ConcurrentDictionary<string, Func<Core.Html.IContextProvider, string, string, Task>>();


        public enum Oauth2Service { Facebook, Google, Galvorio };

        public delegate void ObjNotificationUpdater(AppModel.AppStorageContext storage, DbObj obj, long timestamp);

        public delegate void RefNotificationUpdater(AppModel.AppStorageContext storage, LDMessage obj, YJBlobReference reference, long timestamp);

        public static readonly CultureInfo EnglishCulture = new CultureInfo("en-US");

        public delegate Task UpdatePushRegistrationUpdater();

        private static readonly object _SyncLock = new object();

        private static readonly TaskCompletionSource<object> _LazyStartupApplicationTask =
            new TaskCompletionSource<object>();

        public static string RequestedCluster = null;

        private static AppSupport _Shared;

        public static ObjNotificationUpdater ObjNotificationHandler
        {
            get;
            set;
        }

        public static RefNotificationUpdater RefNotificationHandler
        {
            get;
            set;
        }

        [DebuggerBrowsable(DebuggerBrowsableState.Never)]
        private static UpdatePushRegistrationUpdater _UpdatePushRegistrationHandler;

        public static UpdatePushRegistrationUpdater UpdatePushRegistrationHandler
        {
            set
            {
                _UpdatePushRegistrationHandler = value;
            }

        }

        public static long FetchBlobCount = 0;

        private readonly object RecentBlobLock = new object();

        private long RecentlyLoadedBlobsAge = 0;
        private Dictionary<byte[], bool> RecentlyLoadedBlobs = new Dictionary<byte[], bool>(new ByteArrayComparer());
        private Dictionary<byte[], bool> LessRecentlyLoadedBlobs = new Dictionary<byte[], bool>(new ByteArrayComparer());

        public void ClearRecentlyLoadedBlobs(bool clearAll = false)
        {
            lock (RecentBlobLock)
            {
                if (clearAll)
                {
                    LessRecentlyLoadedBlobs.Clear();
                    RecentlyLoadedBlobs.Clear();
                }
                else
                {
                    if (++RecentlyLoadedBlobsAge % 10 == 0)
                    {
                        LessRecentlyLoadedBlobs = RecentlyLoadedBlobs;
                        RecentlyLoadedBlobs = new Dictionary<byte[], bool>(new ByteArrayComparer());
                    }
                }
            }
        }

        public void MarkBlobLoaded(byte[] blobHash)
        {
            lock (RecentBlobLock)
                RecentlyLoadedBlobs[blobHash] = true;
        }

        public bool IsBlobRecentlyLoaded(byte[] blobHash)
        {
            lock (RecentBlobLock)
            {
                return RecentlyLoadedBlobs.ContainsKey(blobHash) || LessRecentlyLoadedBlobs.ContainsKey(blobHash);
            }
        }

        public void SetObjNotification(AppModel.AppStorageContext storage, DbObj obj, long timestamp)
        {
            var handler = ObjNotificationHandler;
            if (handler != null)
                handler(storage, obj, timestamp);
        }

        public void SetRefNotification(AppModel.AppStorageContext storage, LDMessage msg, YJBlobReference reference, long timestamp)
        {
            var handler = RefNotificationHandler;
            if (handler != null)
                handler(storage, msg, reference, timestamp);
        }

        private readonly GarteviaClient _Client;

        private string _MyOmletId;
        private static Task _StartupTask;
        private static long? _InitialInstall;
        public static long InitialInstall
        {
            get
            {
                if (_InitialInstall != null)
                    return _InitialInstall.Value;
                var prefs = AppPreferences.Load();
                var v = prefs.Get("initialInstall", 0L);
                if (v != 0L)
                {
                    _InitialInstall = v;
                    return _InitialInstall.Value;
                }
                else
                {
                    return JavaMilliTime.Now;
                }
            }
            set
            {
                if (_InitialInstall != null)
                {
                    Logger.WriteLine("Initial install  time already set!");
                    return;
                }

                var prefs = AppPreferences.Load();
                prefs.Edit().Set("initialInstall", value).Save();
                Logger.WriteLine("Initial signup at {0}", value);
                _InitialInstall = value;
            }
        }

        protected AppSupport(GarteviaClient client)
        {
            _Client = client;
        }

        public static AppSupport Shared
        {
            get
            {
                if (_Shared == null)
                {
                    lock (_SyncLock)
                    {
                        if (_Shared == null)
                        {
                            _Shared = new AppSupport(Pipeline.SharedInstance.Client);
                        }
                    }
                }

                return _Shared;
            }
        }

        /// <summary>
        /// Tests if shared was initialized without actually creating it.
        /// This is important for instances that should not have created a 
        /// new Shared instance because it might have unwanted side affects.
        /// </summary>
        public static bool IsInitialized
        {
            get
            {
                return _Shared != null;
            }
        }

        public String MyAccountCached { get; set; }
        public String MyAccount
        {
            get
            {
                LoadMyAccount();
                return MyAccountCached;
            }
        }

        public void LoadMyAccount()
        {
            if (MyAccountCached == null)
            {
                lock (App.Shared.Storage)
                {
                    if (MyAccountCached == null)
                        MyAccountCached = App.Shared.Storage.Messaging.Device.Account;
                }
            }
        }

        /// <summary>
        /// Gets the my account principal as a raw identity.
        /// </summary>
        public string MyAccountPrincipal 
        {
            get
            {
                return RawIdentity.Create(MyAccount, RawIdentity.IdentityType.Gartevia).ToString();
            }
        }
        
        /// <summary>
        /// Returns whether there's a username set for this device. This relies on a cached value for the account.
        /// </summary>
        public bool HasIdentifiedUser
        {
            get
            {
                return MyAccount != null;
            }
        }

        /// <summary>
        /// Returns whether there's a username set for this device.
        /// </summary>
        public bool HasIdentifiedUserUncached
        {
            get
            {
                var account = App.Shared.Storage.Locked(sc => sc.Messaging.DirectDevice.Account);
                return account != null;
            }
        }

        /// <summary>
        /// Gets the list of identities owned by the current device
        /// directly from the database 
        /// </summary>
        public List<string> OwnedIdentitiesUncached
        {
            get
            {
                return App.Shared.Storage.Locked(sc => sc.Messaging.Device.OwnedIdentities);
            }
        }

        /// <summary>
        /// Gets the omlet id. Returns null if none is set.
        /// </summary>
        /// <value>My omlet identifier.</value>
        public string MyOmletId
        {
            get
            {
                if (_MyOmletId == null)
                {
                    var identity = MyOmletIdIdentity;
                    _MyOmletId = identity == null ? null : identity.Value;
                }
                return _MyOmletId;
            }
        }

        /// <summary>
        /// Get the omlet id or null if there is none.
        /// </summary>
        public RawIdentity MyOmletIdIdentity
        {
            get
            {
                var ownedIdStrings = App.Shared.Storage.Locked(sc => sc.Messaging.Device.OwnedIdentities);
                var ownedIds = ownedIdStrings.Select(RawIdentity.Parse);
                var identity = ownedIds.FirstOrDefault(ident => ident.Type == RawIdentity.IdentityType.OmletId);
                return identity;
            }
        }

        public bool HasOmletId
        {
            get
            {
                return MyOmletIdIdentity != null;
            }
        }

        public static Task LazyStartupApplicationTask
        {
            get
            {
                return _LazyStartupApplicationTask.Task;
            }
        }


        public async void CrashRecovery()
        {
            try
            {
                await Core.Model.DatabaseHelpers.DatabaseCreationTask;
            }
            catch (Exception e)
            {
                // STOP CR, else we'll get into an infinite loop
                ExceptionSupport.IgnoreExceptions(StartupApplicationTask.ContinueWith(t =>
                {
                    Logger.WriteLine("Database corruption, failed to wipe bad feeds! {0}", e);
                    GA.TrackEvent(GA.Category.Exception, GA.Action.DatabaseCorruptionWhileRecovering);
                }), true);

                // clear preferences too
                AppPreferences.DeleteAllPreferences();

                // wipe database and see if we can get in again
                Core.Model.DatabaseHelpers.Reset();
            }
        }

        /// <summary>
        /// A task that waits on all the steps necessary to reach app startup.
        /// Wait on this task in each app startup activity.
        /// </summary>
        public static Task StartupApplicationTask
        {
            get
            {
                if (_StartupTask == null)
                {
                    lock (typeof(AppSupport))
                    {
                        if (_StartupTask == null)
                        {
                            _StartupTask = Task.Run(() => DoApplicationStartup());
                            ExceptionSupport.DieOnException(_StartupTask);
                        }
                    }
                }

                return _StartupTask;
            }
        }

        private async static Task DoApplicationStartup()
        {
            OmletStopwatch.DumpTime("StartupApplicationTask start");
            var startup_sw = new Stopwatch();
            startup_sw.Start();
            Console.WriteLine("___+++ STARTUP TASK AT " + startup_sw.ElapsedMilliseconds);
            // Native startup work
            PlatformUtils.StartupWork();
            Console.WriteLine("___+++ PLATFORM STARTUP WORK AT " + startup_sw.ElapsedMilliseconds);
            // Delete any old cache/temp stuff
            PlatformUtils.ClearTempData();
            Console.WriteLine("___+++ CLEARED TEMP DATA AT " + startup_sw.ElapsedMilliseconds);
            await Core.Model.DatabaseHelpers.DatabaseCreationTask;
            Console.WriteLine("___+++ DATABASE CREATED IN " + startup_sw.ElapsedMilliseconds);

            // Migration tasks, when totally finished we can kick off network again,
            // so that messages may be synced
            ExceptionSupport.IgnoreExceptions(MigrationUtils.MigrationTask.ContinueWith(t =>
            {   // Start network again
                DoApplicationNetworkStartup();
            }), true);
            Console.WriteLine("___+++ INITIAL INSTALL PREF IN " + startup_sw.ElapsedMilliseconds);
            // Setup the pipeline with CorePlatform session 
            PlatformUtils.PipelineSetup();
            Console.WriteLine("___+++ PIPELINE SETUP IN " + startup_sw.ElapsedMilliseconds);
            // Kick off pipeline processing, database must be loaded before this point
            Pipeline.SharedInstance.Start<AppModel.AppStorageContext>(App.AppPipelineProvider.Instance);
            Console.WriteLine("___+++ PIPELINE STARTED IN " + startup_sw.ElapsedMilliseconds);
            var prefs = AppPreferences.Load();
            if (prefs.Get("contactUpload", false) || prefs.Get("implicitContacts", false))
            {   // Import contacts, upload if user has consented
                bool force = false; // only do it if it's been a few days since last update
                ExceptionSupport.DieOnException(Task.Run(() =>
                {
                    ContactManager.Instance.ImportContacts(force);
                }));
            }
            Console.WriteLine("___+++ STARTUP TASK DONE IN " + startup_sw.ElapsedMilliseconds);
            // OmletApplication is primed and ready to go
            AppSupport.Shared.LoadMyAccount();
            _LazyStartupApplicationTask.SetResult(null);
            OmletStopwatch.DumpTime("StartupApplicationTask end");
        }

        private static void DoApplicationNetworkStartup()
        {
            // Set the private key for other encrypted communications to use
            var mdevice = App.Shared.Storage.Locked(sc => sc.Messaging.Device);
            Pipeline.SharedInstance.Client.PrivateKey = mdevice.DeviceKey;
            // Update my account
            if (mdevice.Account != null)
            {
                Pipeline.SharedInstance.Client.AccountCluster = new GarteviaClient.ClientIdentity() { Account = mdevice.Account, Cluster = mdevice.Cluster };
                // Ensure enough blob space is left available
                ExceptionSupport.IgnoreExceptions(CloudProvider.CheckAvailableSpace(), true);
            }
        }

        public async Task RequestConfirmationAsync(RawIdentity rawIdentity)
        {
            var idpClient = await _Client.IdpClient;
            var request = new LDRegisterWithTokenRequest()
            {
                Account = MyAccount,
                Identity = new LDIdentity()
                {
                    Principal = rawIdentity.Value,
                    Type = rawIdentity.ToString().Split(':')[0],
                },
                Locale = PlatformUtils.OmletUILocale.Language,  // specify user's preferred language
                RequestedCluster = RequestedCluster,
            };
            await idpClient.Call(request);
        }

        public async Task<LDAccountDetailsResponse> ConfirmCodeAsync(RawIdentity rawIdentity, string pin)
        {
            var idpClient = await _Client.IdpClient;
            var request = new LDConfirmTokenRequest
            {
                Identity = new LDIdentity()
                {
                    Principal = rawIdentity.Value,
                    Type = rawIdentity.ToString().Split(':')[0],
                },
                Token = pin,
            };
            var details = await idpClient.Call<LDAccountDetailsResponse>(request);
            _ConfirmCodeAsyncTask.TrySetResult(true);
            return details;
        }

        public async Task RegisterOauth2Token(Oauth2Service service, string accessToken)
        {
            var idpClient = await _Client.IdpClient;
            string serviceType;
            switch (service)
            {
                case Oauth2Service.Facebook:
                    serviceType = "facebook";
                    break;
                case Oauth2Service.Google:
                    serviceType = "google";
                    break;
                case Oauth2Service.Galvorio:
                    serviceType = "galvorio";
                    break;
                default:
                    throw new Exception("Unknown service type " + service.ToString());
            }
            var request = new LDRegisterWithOAuthRequest
            {
                Account = MyAccount,
                ServiceType = serviceType,
                Key = accessToken,
                RequestedCluster = RequestedCluster,
            };

            await ClaimAccountAsync(await idpClient.Call<LDAccountDetailsResponse>(request), null);
        }



        /// <summary>
        /// Poll the database to see when a raw identity is confirmed.
        /// </summary>
        /// <returns>Task of the identities owned before confirming.</returns>
        public async Task<List<Identity>> IdentityConfirmedAsync(CancellationToken token, int initialCount = 0, string principal = null, bool tryOnce = false)
        {
            var idpClient = await _Client.IdpClient;

            // List of owned identities
            List<Identity> initial = null;
            var try_again_evt = new AsyncManualResetEvent(false);

            // A push of the identity provider (the device's registration changed, as when an
            // e-mail link is followed) has the device take the account it is now linked to.
            WsRpcClient<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer>.PushDelegate
                pusher = push => TryUpdateDevice(true).ContinueWith(t => try_again_evt.Set());
            WsRpcClient<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer>.DisconnectedDelegate
                disconer = () => try_again_evt.Set();
            idpClient.Push += pusher;
            idpClient.Disconnected += disconer;

            try
            {
                await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, context) =>
                {
                    initial = storage.Messaging.Device.OwnedIdentities.Select(x => storage.GetObjectByKey<Identity>(x)).ToList();
                });

                while (true)
                {
                    try_again_evt.Reset();  // must do reset first because it's a dumb manual reset event
                    List<Identity> states = null;
                    // profile name found
                    bool has_profile = false;
                    await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, context) =>
                    {
                        states = storage.Messaging.Device.OwnedIdentities.Select(x => storage.GetObjectByKey<Identity>(x)).ToList();

                        var deviceAccount = storage.Messaging.Device.AccountPrincipal;
                        if (deviceAccount != null)
                        {
                            has_profile = (storage.GetObjectByKey<Identity>(deviceAccount).Name != null);
                        }
                    });

                    bool confirmed;
                    if (principal == null)
                    {
                        confirmed = states.Count() > initialCount;
                    }
                    else
                    {
                        Identity account_state = states.FirstOrDefault(i => i.Principal == principal);
                        confirmed = (account_state != null);
                    }
                    if (confirmed || tryOnce)
                        break;

                    try
                    {
                        await try_again_evt.WaitAsync(token);
                    }
                    catch (TaskCanceledException)
                    {
                        // Just return
                        Logger.WriteLine("Failed to idp confirm: cancelled");
                        break;
                    }
                }
            }
            finally
            {
                idpClient.Push -= pusher;
                idpClient.Disconnected -= disconer;
            }
            return initial;
        }

        /// <summary>
        /// Update device details with the accountdetails container and attempt to get the profile.
        /// </summary>
        /// <returns>Task of the try update device.</returns>
        private async Task TryUpdateDevice(bool checkProfile)
        {
            var idpClient = await _Client.IdpClient;
            var result = await idpClient.Call<LDAccountDetailsResponse>(new LDCheckIdentityLinkedRequest());
            await UpdateDeviceWithAccountDetails(result);
            if (result != null && result.AccountDetails != null)
            {
                // When we login, the server timestamp will contain the time the messages started
                // sending, so ensure that we've received their messages by grabbing the last updated timestamp;
                // we use the AccountAndProfileTime because the profile will be in the message stream -- everything 
                // before that should be available already
                AppSupport.InitialInstall = idpClient.LastServerTimestamp ?? JavaMilliTime.Now;
                if (result.AccountDetails.Account != null && result.AccountDetails.Cluster != null)
                {
                    Pipeline.SharedInstance.Client.AccountCluster = new GarteviaClient.ClientIdentity() { Account = result.AccountDetails.Account, Cluster = result.AccountDetails.Cluster };
                }
                else
                {
                    return;
                }
                if (checkProfile)
                {
                    try
                    {
                        await RefreshMyProfile();
                    }
                    catch (Exception)
                    {
                        /* Ignore any failures to get the profile -- we'll do that again later; this is just an optimization
                         * so that we don't start out with a blank profile */
                    }
                }
            }
        }

        public static Task ProfileRefreshedTask
        {
            get
            {
                return _ProfileRefreshedTask.Task;
            }
        }

        private static readonly TaskCompletionSource<bool> _ConfirmCodeAsyncTask = new TaskCompletionSource<bool>();
        private static readonly TaskCompletionSource<bool> _ProfileRefreshedTask = new TaskCompletionSource<bool>();

        private static async Task RefreshMyProfile()
        {
            Exception save_exception = null;
            var msg_client = await Pipeline.SharedInstance.Client.MsgClient;
            msg_client.IncrementInterest();
            try
            {
                // When we log in, our profile might not have been set yet, and none of our friends are going to see
                // our profile request anyway, so we're going to request our own profile!
                var profile = await msg_client.Call<LDGetProfileDetailsResponse>(new LDGetProfileDetailsRequest());
                if (profile != null)
                {
                    await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
                    {
                        var app_storage = (AppModel.AppStorageContext)storage;
                        var my_identity =
                            App.ContactProcessor.AddOrUpdateIdentity(app_storage, commit, RawIdentity.Create(storage.Messaging.Device.Account, RawIdentity.IdentityType.Gartevia),
                                profile.ProfileDetails.Name, version: profile.ProfileDetails.Version, hasAppTime: profile.ProfileDetails.HasAppTime, returnNullIfNoChanges: true);
                        // The user's default address, whose name the profile screen shows, takes the account's name with it.
                        var address = storage.Messaging.UncachedOwnedIdentities.FirstOrDefault();
                        if (address != null)
                            App.ContactProcessor.AddOrUpdateIdentity(app_storage, commit, RawIdentity.Parse(address), profile.ProfileDetails.Name);
                    });
                }
                _ProfileRefreshedTask.TrySetResult(true);
            }
            catch (Exception e)
            {
                save_exception = e;
                _ProfileRefreshedTask.TrySetResult(false);
            }


            Task.Run(async () =>
            {
                await Task.Delay(TimeSpan.FromSeconds(30));
                msg_client.DecrementInterest();
            });
            if (save_exception != null)
                throw save_exception;
        }

        /// <summary>
        /// Perform the account linking and update postbox.
        /// </summary>
        /// <returns>Task of the update complete.</returns>
        /// <param name="details">AccountDetails structure from convo</param>
        public static Task UpdateDeviceWithAccountDetails(LDAccountDetailsResponse details)
        {
            return Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                var ddevice = storage.Messaging.Device;
                if (details.AccountDetails == null)
                    return;

                // For debugging purposes, this variable is locked in postbox and copied here so that it can be updated/returned in locked situations!
                ddevice.Account = details.AccountDetails.Account;
                ddevice.Cluster = details.AccountDetails.Cluster;

                var rawIdentity = RawIdentity.Parse(ddevice.AccountPrincipal);
                var ownedOldIdentity = App.ContactProcessor.AddOrUpdateIdentity((AppModel.AppStorageContext)storage, commit, rawIdentity, account: ddevice.Account);
                ownedOldIdentity.Owned = true; // Found my primary account
                storage.UpdateObject(ownedOldIdentity);

                var old_owned = ddevice.OwnedIdentities;
                List<String> new_owned = ddevice.OwnedIdentities = details.AccountDetails.Identities.Select(x => x.ToRawIdentity().ToString()).ToList();
        
                var newlyAdded = new_owned.Where(x => !old_owned.Contains(x)); // List 'n' Where supports reevaluation
                var newlyRemoved = old_owned.Where(x => !new_owned.Contains(x));
                // Mark identities as 'owned'
                foreach (var identity in newlyAdded)
                {
                    var rawIdentityOfIdentity = RawIdentity.Parse(identity);
                    var stateOfOnwedIdentity = App.ContactProcessor.AddOrUpdateIdentity((AppModel.AppStorageContext)storage, commit, rawIdentityOfIdentity, account: ddevice.Account);
                    stateOfOnwedIdentity.Owned = true; // Mark as owned if it isn't already
                    storage.UpdateObject(stateOfOnwedIdentity);
                }
                // Mark removed
                foreach (var identity in newlyRemoved)
                {
                    var stateOfOnwedIdentity = storage.GetObjectByKey<Identity>(identity);
                    stateOfOnwedIdentity.Owned = false;
                    storage.UpdateObject(stateOfOnwedIdentity);
                    if (ownedOldIdentity.AccountId == stateOfOnwedIdentity.AccountId)
                    {
                        // This is the same account, so update linking token so we direct our message to existing account
                        ContactManager.UpdateLinkingToken(storage, stateOfOnwedIdentity, String.Format("gen_{0}", stateOfOnwedIdentity.Id));
                    }
                }
                storage.UpdateObject(ddevice);
                var added = newlyAdded.ToList();
                var removed = newlyRemoved.ToList();
                // The device's own identities are read from their identity states (Messaging.OwnedIdentities).
                storage.Messaging.EnsureOwnedIdentities(new_owned);
                storage.Messaging.RemoveOwnedIdentities(removed);
                commit.ContinueWith(t =>
                {
                    YeouijuStorageContext.MessagingContext.BroadcastIdentityChange(added, removed);
                    OmletItemUtils.GetItemUpdates();  // Kick off item updates for new communities
                });            
            });
        }

        public Task<Stream> GetBlob(string feed, byte[] blobHash, bool frontOfQueue)
        {
            var pathTask = GetBlobPath(feed, blobHash, frontOfQueue);
            return pathTask.ContinueWith(t => (Stream)new FileStream(t.Result, FileMode.Open, FileAccess.Read, FileShare.Read));
        }

        /// <summary>
        /// Get the blob at a specific node. Will remove extra data from yld urls.  
        /// The optional out byte array will contain the file hash and can be used for indexing.
        /// </summary>
        /// <param name="yjBlobUrl">Yj Blob URL.</param>
        /// <param name="blobHash">Out array of bytes for the blob hash</param>
        /// <returns>Task of the string path to the blob</returns>
        public Task<string> GetBlobPath(string feed, string yjBlobUrl, bool frontOfQueue, out byte[] blobHash)
        {
            int? filterParam = null;

            // The URL here may be a .yld URL which actually refers to a clipped part of a different
            // blob which is yet to be generated.  In those cases, we need to effectively download the
            // hash without the length parameter (which is in lowercase).
            string[] parts = null;
            int indexOfBlobs = yjBlobUrl.IndexOf("/blobs/", StringComparison.OrdinalIgnoreCase);
            if (indexOfBlobs != -1)
            {
                parts = yjBlobUrl.Substring(indexOfBlobs + "/blobs/".Length).Split('/');
            }
            indexOfBlobs = yjBlobUrl.IndexOf("/GetBlob/", StringComparison.OrdinalIgnoreCase);
            if (indexOfBlobs != -1)
            {
                parts = yjBlobUrl.Substring(indexOfBlobs + "/GetBlob/".Length).Split('/');
            }
            if (parts == null)
            {
                throw new Exception(String.Format("Unrecognized url format for blob-- {0}", yjBlobUrl));
            }

            var file = parts[parts.Length - 1];
            var dotIndex2 = file.IndexOf('.');
            if (dotIndex2 != -1)
            {
                file = file.Substring(0, dotIndex2);
            }
            var hasParams = file.IndexOf('?');
            if (hasParams != -1)
            {
                file = file.Substring(0, hasParams);
            }

            blobHash = System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary.Parse(Path.GetFileNameWithoutExtension(file)).Value;

            // This url refers to a clipped blob, so we'll download half the blob
            if (parts.Length > 2)
            {
                if (parts.Length < 3)
                    throw new Exception("Missing filter parameter for blob");
                BlobFilter filter;
                if (!Enum.TryParse(parts[0], out filter))
                    throw new Exception("Bad filter for blob");
                filterParam = Convert.ToInt32(parts[1]);

                var pathTask = _Client.BlobProcessor.PathForHashAsync(feed, blobHash, filter, frontOfQueue, CancellationToken.None, filterParam);
                ExceptionSupport.IgnoreExceptions(pathTask, true);
                return pathTask;
            }
            else
            {
                return GetBlobPath(feed, blobHash, frontOfQueue);
            }
        }

        public bool IsBlobAvailable(byte[] blobHash)
        {
            string path = GarteviaBlobProcessor.LocalPathForBlob(blobHash, BlobFilter.None);
            return File.Exists(path);
        }

        /// <summary>
        /// Get a blob from the HTTP cache as a file on their file system
        /// </summary>
        /// <returns>The blob.</returns>
        public Task<String> GetBlobPath(string feed, byte[] blobHash, bool frontOfQueue)
        {
            // The URL here is guaranteed to refer to a raw blob, because we rewrote it here!
            var blobPath = _Client.BlobProcessor.PathForHashAsync(feed, blobHash, BlobFilter.None, frontOfQueue, CancellationToken.None);
            ExceptionSupport.IgnoreExceptions(blobPath, true);
            return blobPath;
        }

        public byte[] SaveAndHashBlob(Stream blob)
        {
            return _Client.BlobProcessor.SaveAndHashBlob(blob, false);
        }

    }
}
