/*
 * Implements the service calls that other apps make to send content into feeds, create feeds and
 * change their members, resolve identities, query or fetch blobs, and extend feed history. Most
 * entry points first call Initialize, which blocks until database creation and, for most calls,
 * app startup have finished, and which records the calling package id and debug flag in
 * thread-static fields that later steps read. Feed URIs are resolved to feed records through
 * OSMContentProvider, usually inside a short-lived storage context. Failures come back as a Java
 * IllegalArgumentException passed to OSMContentProvider.SuckyXamarinException, or as false, -1 or
 * null results. Core async work is mostly blocked on with Wait or Result; blob fetches and history
 * sync instead finish in the background.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Android.App;
using Android.Content;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using Zaldaria.Osm;
using Core;
using Android.Net;
using System.IO;
using Core.Html;
using Xamarin.Geolocation;
using System.Runtime.Serialization.Json;
using Core.Nearby;
using System.Threading;
using ModernHttpClient;
using Core.Model;

namespace App.Droid {
    class OsmServiceImpl : OsmServiceStub {

        /// <summary>
        /// Set once database creation has been waited on, so later calls skip that wait; it lives
        /// on the instance, not per thread.
        /// </summary>
        private bool _DatabaseInitialized;
        /// <summary>
        /// Set once app startup has been waited on by a call that asked for services; calls that
        /// pass false never set it.
        /// </summary>
        private bool _ServicesInitialized;
        /// <summary>
        /// ThreadStatic gives each thread its own copy, which starts as null on a new thread.
        /// Initialize refreshes it on every call, so send methods tag content with the package of
        /// the caller on the current thread.
        /// </summary>
        [ThreadStatic]
        private static string _CallingPackageId;
        /// <summary>
        /// Per-thread debug flag, derived from the calling package id in Initialize; it gates the
        /// timing output in the multi-blob queries.
        /// </summary>
        [ThreadStatic]
        private static bool _Debug;

        public OsmServiceImpl() {
        }


        /// <summary>
        /// Shared by every RequestSyncLimit call on this instance, so background history fetches
        /// for different feeds go through one pool created with the argument 4.
        /// </summary>
        private TaskPool _OlderFetchPool = new TaskPool(4);



        /// <summary>
        /// Brings the process to the state a call needs. It waits on the database task first, and
        /// on the startup task only when startServices is true. Read-only lookups pass false so
        /// they do not block on full startup. The caller id and debug flag are recomputed after the
        /// waits on every call, even when both flags are already set, because they are
        /// thread-static and describe the current caller.
        /// </summary>
        private void Initialize(bool startServices)
        {
            if (!_DatabaseInitialized)
            {
                DatabaseHelpers.DatabaseCreationTask.Wait();
                _DatabaseInitialized = true;
            }
            if (startServices && !_ServicesInitialized)
            {
                AppSupport.StartupApplicationTask.Wait();
                if (AppSupport.Shared.HasIdentifiedUser)
                {
                }
                _ServicesInitialized = true;
            }
            _CallingPackageId = OSMContentProvider.GetCallingActivityId(Android.App.Application.Context);
            _Debug = OsmService.IsDebugging(_CallingPackageId);
        }

        /// <summary>
        /// Resolves the target feed, then sends one image URI to it, tagged with the calling
        /// package. The Android Uri becomes a System.Uri through its string form.
        /// </summary>
        public override void SendPicture(Android.Net.Uri groupUri, Android.Net.Uri imageUri)
        {
            Initialize(true);
            // The storage context is disposed once the send has been started. Only FeedForUri uses
            // it here.
            using (var appContext = Core.App.AppPipelineProvider.Instance.CreateStorageContext())
            {
                var group = OSMContentProvider.FeedForUri(appContext, groupUri);
                if (group == null)
                {
                    OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException("Feed not available: " + group));
                    return;
                }
                Core.Sendable.SendPicturesToFeed(group.Id, _CallingPackageId, new[] { new System.Uri(imageUri.ToString()) });
            }
        }

        /// <summary>
        /// Same resolve-then-send pattern as SendPicture, but this blocks until the RDL send task
        /// completes. The two false flags go to SendRdlToFeedAsync as they stand.
        /// </summary>
        public override void SendRdl(Android.Net.Uri groupUri, Rdl rdl) 
        {
            Initialize(true);
            using (var appContext = Core.App.AppPipelineProvider.Instance.CreateStorageContext())
            {
                var group = OSMContentProvider.FeedForUri(appContext, groupUri);
                if (group == null)
                {
                    OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException("Feed not available: " + group));
                    return;
                }
                SendContentActivity.SendRdlToFeedAsync(rdl, group.Id, _CallingPackageId, false, false).Wait();
            }
        }

        /// <summary>
        /// Blocks until the text send finishes. A missing feed is reported through
        /// SuckyXamarinException and nothing is sent.
        /// </summary>
        public override void SendText(Android.Net.Uri groupUri, string text) 
        {
            Initialize(true);
            using (var appContext = Core.App.AppPipelineProvider.Instance.CreateStorageContext())
            {
                var group = OSMContentProvider.FeedForUri(appContext, groupUri);
                if (group == null)
                {
                    OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException("Feed not available: " + group));
                    return;
                }
                Core.Sendable.SendTextToFeed(text, group.Id, null, _CallingPackageId, null).Wait();
            }
        }

        /// <summary>
        /// Buffers the whole content stream in memory, builds an animated GIF sendable from the
        /// bytes, stamps the caller's package id on it and blocks until it is sent to the feed.
        /// </summary>
        public override void SendAnimatedGif(Android.Net.Uri groupUri, Android.Net.Uri dataUri) 
        {
            Initialize(true);
            using (var appContext = Core.App.AppPipelineProvider.Instance.CreateStorageContext())
            {
                var group = OSMContentProvider.FeedForUri(appContext, groupUri);
                if (group == null)
                {
                    OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException("Feed not available: " + group));
                    return;
                }

                MemoryStream memStream = new MemoryStream();

                // Copy src into memory.
                using (Stream inStream = Android.App.Application.Context.ContentResolver.OpenInputStream(dataUri))
                {
                    // The input stream is closed before the GIF is built, so only the in-memory
                    // copy is used afterwards.
                    inStream.CopyTo(memStream);
                }

                var anigif = Sendable<IAnimatedGifObj>.CreateAnimatedGif(memStream.ToArray(), false);
                anigif.SourceAppId = _CallingPackageId;
                anigif.SendToFeedAsync(group.Id).Wait();
            }
        }

        /// <summary>
        /// Sends an arbitrary typed object. The JSON text is parsed into a dictionary and sent
        /// under the given type string. Unlike the other send methods, the feed is looked up on the
        /// shared storage under its lock, and the lookup also accepts a contact URI.
        /// </summary>
        public override void SendObj(Android.Net.Uri groupUri, string type, string json) 
        {
            Initialize(true);
            Core.Model.Feed group;
            lock (Core.App.Shared.Storage)
            {
                // Do not schedule this on the db thread pool else we deadlock while we block on the response.
                group = OSMContentProvider.FeedForGroupOrContact(Core.App.Shared.Storage, groupUri).Result;
            }
            if (group == null)
            {
                OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException("Invalid feed: " + groupUri));
                return;
            }
            // Parsing happens outside the try, so malformed JSON surfaces as a .NET exception
            // rather than through SuckyXamarinException.
            var oj = Core.JsonUtils.DeserializeObject<Dictionary<string, object>>(json);
            try
            {
                Core.Sendable.SendTypedDictionaryToFeed(type, oj, group.Id, _CallingPackageId, null).Wait();
            }
            catch (Exception ex)
            {
                // Any send failure, including one wrapped by Wait, is passed back as an
                // IllegalArgumentException that carries only the message.
                OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException(ex.Message));
            }
        }

        /// <summary>
        /// Forwards a share intent from another app. The feed URI is added to the intent as an
        /// extra, and the resolved feed id is also passed, or -1 when the URI matches no feed. No
        /// error is raised for a missing feed here.
        /// </summary>
        public override void SendContentFromIntent(Android.Net.Uri groupUri, Android.Content.Intent content) 
        {
            Initialize(true);
            // Uses the class loader of Rdl so that custom Parcelable extras in the intent can be
            // unmarshalled when they are read.
            content.SetExtrasClassLoader(new Rdl().Class.ClassLoader);
            // The target feed travels inside the intent too; its id is what the send takes.
            content.PutExtra("zaldaria.intent.extra.FEED_URI", groupUri);
            try
            {
                Core.Model.Feed group;
                using (var appContext = Core.App.AppPipelineProvider.Instance.CreateStorageContext())
                    group = OSMContentProvider.FeedForUri(appContext, groupUri);
                SendContentActivity.SendContentFromIntent(Android.App.Application.Context, content, group != null ? group.Id : -1, _CallingPackageId).Wait();
            }
            catch (Exception ex)
            {
                OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException(ex.Message));
            }
        }

        /// <summary>
        /// Blocks on the async lookup. Any failure, including a location timeout, becomes an empty
        /// array rather than an exception.
        /// </summary>
        public override OsmHotSpot[] GetHotSpots() 
        {
            Initialize(true);
            try
            {
                return GetHotSpotsAsync().Result;
            }
            catch(Exception)
            {
                return new OsmHotSpot[0];
            }
        }

        private async Task<OsmHotSpot[]> GetHotSpotsAsync()
        {
            // DesiredAccuracy 10 and a 6000 ms timeout bound the position fix. If no fix arrives
            // in time, the awaited call throws and GetHotSpots returns an empty array.
            var locator = new Geolocator(Android.App.Application.Context) { DesiredAccuracy = 10 };
            var position = await locator.GetPositionAsync(timeout: 6000);
            var here = new Core.Nearby.Location()
            {
                Time = DateTime.Now,
                Lat = position.Latitude,
                Lng = position.Longitude,
            };
            throw new Core.Messaging.GarteviaIsShort();
        }

        /// <summary>
        /// Maps each principal to a local identity row id. The output array matches the input by
        /// index, and -1 marks a principal with no identity, or one without an app date when
        /// requireApp is set. Example: ["a","b"], where only b is known and has an app date, gives
        /// [-1, id of b]. It does not wait for app startup.
        /// </summary>
        public override long[] LookupIdentities(string[] principals, bool requireApp) 
        {
            Initialize(false);
            // Don't schedule this on the db thread pool else we deadlock while we block on the response.
            long[] sqlIds = new long[principals.Length];
            using (var appContext = Core.App.AppPipelineProvider.Instance.CreateStorageContext())
            {
                int i = 0;
                foreach (string principal in principals)
                {
                    // Keys are built by wrapping the principal as a Raw-type identity and using
                    // its string form, which is the key the storage lookup expects.
                    var raw = RawIdentity.Create(principal, RawIdentity.IdentityType.Raw);
                    var identity = appContext.GetObjectByKey<Core.Model.Identity>(raw.ToString());
                    sqlIds[i++] = (identity != null && (!requireApp || identity.HasAppDate != null)) ? identity.Id : -1;
                }
            }
            return sqlIds;
        }

        /// <summary>
        /// Creates an unnamed feed with no thumbnail and no members, blocking until it exists, then
        /// returns its content URI.
        /// </summary>
        public override Android.Net.Uri CreateControlFeed() 
        {
            Initialize(true);
            var newFeed = Core.ActionUtility.CreateFeedAsync(null, null, null).Result;
            using (Core.App.AppPipelineProvider.Instance.CreateStorageContext())
            {
                return OSMContentProvider.UriForFeed(newFeed);
            }
        }

        /// <summary>
        /// Creates an unnamed feed and then adds the identities that exist. Unknown ids are logged
        /// and skipped, and failures while adding members are ignored, so a URI is returned even
        /// when no member was added. The local self identity is read but not used below.
        /// </summary>
        public override Android.Net.Uri CreateControlFeedWithMembers(long[] identityIds) 
        {
            Initialize(true);
            var newFeed = Core.ActionUtility.CreateFeedAsync(null, null, null).Result;
            using (var appContext = Core.App.AppPipelineProvider.Instance.CreateStorageContext())
            {
                var self = appContext.App.DefaultIdentity;
                var idCount = new List<Core.Model.Identity>(identityIds.Length);
                foreach(var identityId in identityIds)
                {
                    var id = appContext.GetObjectById<Core.Model.Identity>(identityId);
                    if (id != null)
                    {
                        idCount.Add(id);
                    }
                    else
                    {
                        Logger.WriteLine("Warning: could not find identity with id " + identityId);
                    }
                }
                ExceptionSupport.IgnoreExceptions(Core.FeedUtils.AddIdentitiesToFeed(newFeed, idCount), true);
                return OSMContentProvider.UriForFeed(newFeed);
            }
        }

        /// <summary>
        /// Same result as CreateControlFeedWithMembers, except the feed is created while the
        /// storage context is already open.
        /// </summary>
        public override Android.Net.Uri CreateFeedWithMembers(long[] identityIds) 
        {
            Initialize(true);
            using (var appContext = Core.App.AppPipelineProvider.Instance.CreateStorageContext())
            {
                var group = Core.ActionUtility.CreateFeedAsync(null, null, null).Result;
                var idCount = new List<Core.Model.Identity>(identityIds.Length);
                foreach(var identityId in identityIds)
                {
                    var id = appContext.GetObjectById<Core.Model.Identity>(identityId);
                    if (id != null)
                    {
                        idCount.Add(id);
                    }
                    else
                    {
                        Logger.WriteLine("Warning: could not find identity with id " + identityId);
                    }
                }
                ExceptionSupport.IgnoreExceptions(Core.FeedUtils.AddIdentitiesToFeed(group, idCount), true);
                return OSMContentProvider.UriForFeed(group);
            }
        }

        /// <summary>
        /// Creates a named feed with an optional picture and optional members. A null thumbnailUri
        /// gives no picture, and a null identityIds skips membership entirely.
        /// </summary>
        public override Android.Net.Uri CreateFeed(string feedName, Android.Net.Uri thumbnailUri, long[] identityIds) 
        {
            Initialize(true);
            byte[] thumbnail = null;
            if (thumbnailUri != null)
            {
                // The thumbnail is resized with 640 as the size argument and stored as a hashed
                // blob. The resulting bytes become the feed's picture reference.
                var resized = PlatformUtils.ResizeImage( new System.Uri(thumbnailUri.ToString()), 640, true, false);
                thumbnail = AppSupport.Shared.SaveAndHashBlob(resized.Image);
            }
            using (var appContext = Core.App.AppPipelineProvider.Instance.CreateStorageContext())
            {
                var group = Core.ActionUtility.CreateFeedAsync(feedName, thumbnail, null).Result;

                if (identityIds != null)
                {
                    var idCount = new List<Core.Model.Identity>(identityIds.Length);
                    foreach(var identityId in identityIds)
                    {
                        var id = appContext.GetObjectById<Core.Model.Identity>(identityId);
                        if (id != null)
                        {
                            idCount.Add(id);
                        }
                        else
                        {
                            Logger.WriteLine("Warning: could not find identity with id " + identityId);
                        }
                    }
                   
                    ExceptionSupport.IgnoreExceptions(Core.FeedUtils.AddIdentitiesToFeed(group, idCount), true);
                }

                return OSMContentProvider.UriForFeed(group);
            }
        }

        /// <summary>
        /// Unlike the create methods, this is all-or-nothing on lookup. The first unknown id
        /// returns false before any member is added. Example: [7, 99] with no identity 99 adds
        /// nobody and returns false. Once every id is found, true is returned even if the add
        /// itself fails, since that failure is ignored.
        /// </summary>
        public override bool AddIdentitiesToFeed(Android.Net.Uri groupUri, long[] identities) 
        {
            Initialize(true);
            // Do not schedule this on the db thread pool else we deadlock while we block on the response.
            var appContext = Core.App.Shared.Storage;

            var group = OSMContentProvider.FeedForUri(appContext, groupUri);
            if (group == null)
            {
                Logger.WriteLine("Could not find feed with uri " + groupUri);
                return false;
            }
            var idCount = new List<Core.Model.Identity>(identities.Length);
            // The lock on the shared storage object is held for all lookups, so they run against
            // storage that other locked users are not touching. The return inside the loop
            // releases it.
            lock (appContext)
            {
                foreach (var identityId in identities)
                {
                    var id = appContext.GetObjectById<Core.Model.Identity>(identityId);
                    if (id == null)
                    {
                        Core.Logger.WriteLine("Could not find identity to add with id=" + identityId);
                        return false;
                    }
                    idCount.Add(id);
                }
            }
            ExceptionSupport.IgnoreExceptions(Core.FeedUtils.AddIdentitiesToFeed(group, idCount), true);
            return true;
        }

        /// <summary>
        /// Passes the raw identity strings, together with the existing feed, to
        /// GetOrCreateChatWithIdentities. It returns true once the feed is found, whatever that
        /// call's outcome.
        /// </summary>
        public override bool AddRawIdentitiesToFeed(Android.Net.Uri groupUri, String[] rawIdentities) 
        {
            Initialize(true);
            var appContext = Core.App.Shared.Storage;

            var group = OSMContentProvider.FeedForUri(appContext, groupUri);
            if (group == null)
            {
                Logger.WriteLine("Could not find feed with uri " + groupUri);
                return false;
            }

            var idUtils = new List<string>(rawIdentities);
            ExceptionSupport.IgnoreExceptions(Core.FeedUtils.GetOrCreateChatWithIdentities(null, idUtils, true, group), true);
            return true;
        }

        /// <summary>
        /// Removes each id one at a time in the given order. It returns true as long as the feed
        /// exists, whatever happened to individual removals.
        /// </summary>
        public override bool RemoveIdentitiesFromFeed(Android.Net.Uri groupUri, long[] identities) 
        {
            Initialize(true);
            var appContext = Core.App.Shared.Storage;

            var group = OSMContentProvider.FeedForUri(appContext, groupUri);
            if (group == null)
            {
                Logger.WriteLine("Could not find feed with uri " + groupUri);
                return false;
            }
            foreach (long id in identities)
            {
                Core.FeedUtils.RemoveMemberFromFeed(group, id);
            }
            return true;
        }

        /// <summary>
        /// With no thumbnail, only the name is set. Otherwise the image is resized with 640 as the
        /// size argument, saved as a hashed blob, and then the picture and the name are set in that
        /// order. Failures of either setter are ignored.
        /// </summary>
        public override void UpdateFeedDetails(Android.Net.Uri feedUri, string feedName, Android.Net.Uri thumbnailUri) 
        {
            Initialize(true);
            using (var appContext = Core.App.AppPipelineProvider.Instance.CreateStorageContext())
            {

                var feed = OSMContentProvider.FeedForUri(appContext, feedUri);
                if (feed == null)
                {
                    Core.Logger.WriteLine("Couldn't find feed to update: " + feedUri);
                    return;
                }
                if (thumbnailUri == null)
                {
                    ActionUtility.SetFeedNameNoBackgrounding(feed.Id, feedName).IgnoreExceptions();
                    return;
                }
                var result = PlatformUtils.ResizeImage( new System.Uri(thumbnailUri.ToString()), 640, true, false);
                var picUri = AppSupport.Shared.SaveAndHashBlob(result.Image);
                ActionUtility.SetFeedPictureNoBackgrounding(feed.Id, picUri).IgnoreExceptions();
                ActionUtility.SetFeedNameNoBackgrounding(feed.Id, feedName).IgnoreExceptions();
            }
        }

        /// <summary>
        /// Reads the login state directly without calling Initialize, so it does not wait for
        /// database creation or startup.
        /// </summary>
        public override bool IsLoggedIn
        {
            get
            {
                return AppSupport.Shared.HasIdentifiedUser;
            }
        }

        /// <summary>
        /// Answers from the local blob cache only and never triggers a download. It returns the
        /// cached file path for the blob hash in the URI, or null when that file is absent.
        /// </summary>
        public override string GetLocalBlobPath(Android.Net.Uri blobUri)
        {
            Initialize(false);
            var parameters = OSMContentProvider.BlobRequestParameters.ForUri(blobUri);
            var localFile = GarteviaBlobProcessor.LocalPathForBlob(parameters.BlobHash, default(BlobFilter));
            return File.Exists(localFile) ? localFile : null;
        }

        /// <summary>
        /// Batch form of GetLocalBlobPath, with results aligned to the input order and null for
        /// each missing file. _Debug is read before Initialize runs, so timing depends on the flag
        /// left by the previous call on this thread.
        /// </summary>
        public override string[] GetLocalBlobPaths(Android.Net.Uri[] blobUris)
        {
            long start = 0;
            if (_Debug)
            {
                start = Core.CommonUtils.CurrentTimeMillis();
            }
            try
            {
                Initialize(false);
                var results = new string[blobUris.Length];
                int j = 0;
                foreach (var uri in blobUris)
                {
                    var parameters = OSMContentProvider.BlobRequestParameters.ForUri(uri);
                    var localFile = GarteviaBlobProcessor.LocalPathForBlob(parameters.BlobHash, default(BlobFilter));
                    results[j++] = File.Exists(localFile) ? localFile : null;
                }
                return results;
            }
            finally
            {
                if (_Debug)
                {
                    long time = CommonUtils.CurrentTimeMillis() - start;
                    // The log label reads IsBlobAvailableMulti here as well, so output from both
                    // batch methods carries the same tag.
                    Console.WriteLine("__OsmService.IsBlobAvailableMulti__ {0} ms", time);
                }
            }
        }

        /// <summary>
        /// True only when the blob's default-filter file already exists locally. No fetch is
        /// started.
        /// </summary>
        public override bool IsBlobAvailable(Android.Net.Uri blobUri)
        {
            Initialize(false);
            var parameters = OSMContentProvider.BlobRequestParameters.ForUri(blobUri);
            var localFile = GarteviaBlobProcessor.LocalPathForBlob(parameters.BlobHash, default(BlobFilter));
            return File.Exists(localFile);
        }

        /// <summary>
        /// Checks each URI's local file in input order, returning one flag per URI. Timing is
        /// printed only when this thread's debug flag was set at entry.
        /// </summary>
        public override bool[] IsBlobAvailableMulti(Android.Net.Uri[] blobUris)
        {
            long start = 0;
            if (_Debug)
            {
                start = Core.CommonUtils.CurrentTimeMillis();
            }
            try
            {
                Initialize(false);
                var results = new bool[blobUris.Length];
                int j = 0;
                foreach (var uri in blobUris)
                {
                    var parameters = OSMContentProvider.BlobRequestParameters.ForUri(uri);
                    var localFile = GarteviaBlobProcessor.LocalPathForBlob(parameters.BlobHash, default(BlobFilter));
                    results[j++] = File.Exists(localFile);
                }
                return results;
            }
            finally
            {
                if (_Debug)
                {
                    long time = CommonUtils.CurrentTimeMillis() - start;
                    Console.WriteLine("__OsmService.IsBlobAvailableMulti__ {0} ms", time);
                }
            }
        }


        /// <summary>
        /// Fans out to RequestBlob for each URI. When datas is given, it must have one bundle per
        /// URI, paired by index. When it is null, every request carries null data.
        /// </summary>
        public override void RequestBlobs(Android.Net.Uri[] blobUris, Messenger receiver, Bundle[] datas)
        {
            // A length mismatch is rejected before any request is made, so no partial batch is
            // sent.
            if (datas != null && datas.Length != blobUris.Length)
            {
                OSMContentProvider.SuckyXamarinException(new Java.Lang.IllegalArgumentException("Data and blob array lengths must match."));
                return;
            }
            int b = 0;
            Bundle data = null;
            foreach (Android.Net.Uri blobUri in blobUris)
            {
                if (datas != null)
                {
                    data = datas[b++];
                }
                RequestBlob(blobUri, receiver, data);
            }
        }
        /// <summary>
        /// Replies to the caller through the Messenger with the blob URI as Obj and the optional
        /// bundle as Data. What 2 is sent when the file is already local or a fetch completes, and
        /// What 3 when the request is local-only and the file is missing, or when the fetch fails
        /// or is cancelled. Delivery errors are logged and not rethrown.
        /// </summary>
        public override void RequestBlob(Android.Net.Uri blobUri, Messenger receiver, Bundle data)
        {
            Initialize(true);
            var parameters = OSMContentProvider.BlobRequestParameters.ForUri(blobUri);

            var localFile = GarteviaBlobProcessor.LocalPathForBlob(parameters.BlobHash, default(BlobFilter));
            if (File.Exists(localFile))
            {
                Message dr = Message.Obtain();
                dr.What = 2;
                dr.Obj = blobUri;
                if (data != null)
                {
                    dr.Data = data;
                }
                try
                {
                    receiver.Send(dr);
                }
                catch (Exception ex)
                {
                    Core.Logger.WriteLine("Failed to deliver blob response, {0}", ex);
                }
                return;
            }

            // A local-only request never starts a download; a cache miss is answered immediately
            // with What 3.
            if (parameters.LocalOnly)
            {
                Message dr = Message.Obtain();
                dr.What = 3;
                dr.Obj = blobUri;
                if (data != null)
                {
                    dr.Data = data;
                }
                try
                {
                    receiver.Send(dr);
                }
                catch (Exception ex)
                {
                    Core.Logger.WriteLine("Failed to deliver blob response, {0}", ex);
                }
                return;
            }

            // When the URI carries a timeout, a token source cancels the fetch after that
            // duration. Otherwise the fetch is not time-limited.
            var timeout = (parameters.Timeout != null) ? new CancellationTokenSource(parameters.Timeout.Value).Token : System.Threading.CancellationToken.None;
            var task = Core.Messaging.Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync(null, parameters.BlobHash, default(BlobFilter), parameters.HighPriority, timeout);
            // Runs only if the fetch succeeds. This continuation and the one below are mutually
            // exclusive, so exactly one reply is sent per fetch.
            task.ContinueWith(t =>
            {
                Message dr = Message.Obtain();
                dr.What = 2;
                dr.Obj = blobUri;
                if (data != null)
                {
                    dr.Data = data;
                }
                try
                {
                    receiver.Send(dr);
                }
                catch (Exception ex)
                {
                    Core.Logger.WriteLine("Failed to deliver blob response, {0}", ex);
                }
            }, TaskContinuationOptions.OnlyOnRanToCompletion);

            // Observes the fetch task's exception so that a failed or cancelled fetch does not
            // leave an unobserved task exception.
            ExceptionSupport.IgnoreExceptions(task, true);
            // NotOnRanToCompletion covers both faulted and cancelled fetches, including the
            // timeout case, and sends What 3. The wrapper also observes this continuation, which
            // is itself cancelled when the fetch succeeds.
            ExceptionSupport.IgnoreExceptions(task.ContinueWith(t =>
            {
                Message dr = Message.Obtain();
                dr.What = 3;
                dr.Obj = blobUri;
                if (data != null)
                {
                    dr.Data = data;
                }
                try
                {
                    receiver.Send(dr);
                }
                catch (Exception ex)
                {
                    Core.Logger.WriteLine("Failed to deliver blob response, {0}", ex);
                }
            }, TaskContinuationOptions.NotOnRanToCompletion), true);
        }
        /// <summary>
        /// Queues background loading of older history for the feed and returns true at once, or
        /// false if the feed URI is unknown. The caller is not told when loading finishes or fails.
        /// </summary>
        public override bool RequestSyncLimit(Android.Net.Uri feedUri, long limit)
        {
            Initialize(true);
            Core.Model.Feed feed = OSMContentProvider.FeedForUri(Core.App.Shared.Storage, feedUri);
            if (feed == null)
            {
                return false;
            }
            ExceptionSupport.IgnoreExceptions(_OlderFetchPool.Run(async () =>
            {
                // Repeats the fetch while it returns true. The value passed is limit * 1000, so a
                // limit of 5 is passed as 5000.
                while (await Core.Messaging.Pipeline.SharedInstance.Client.MessageConsumer.FetchOlderFeedMessages(feed, limit * 1000))
                {
                }
                var expandedCancellationToken = CancellationToken.None;
                var identifier = feed.Identifier;
                var cloudHistoryImporter = new CloudHistoryImporter();
				// After the older messages, the history importer first ensures the feed's metadata
				// and then loads more content. Both use a token that never cancels.
				await cloudHistoryImporter.EnsureFeedMetadataAsync(expandedCancellationToken, identifier);
				await cloudHistoryImporter.LoadMoreFeedContent(expandedCancellationToken, feed.Identifier);
            }), true);
            return true;
        }

        /// <summary>
        /// Returns 0 when the feed's full history is already synced, and -1 when the feed is
        /// unknown or the query fails. Otherwise it returns the newest server timestamp stored for
        /// the feed's objects.
        /// </summary>
        public override long GetSyncLimit(Android.Net.Uri feedUri)
        {
            Initialize(false);
            Core.Model.Feed feed = OSMContentProvider.FeedForUri(Core.App.Shared.Storage, feedUri);
            if (feed == null)
            {
                return -1;
            }
            lock (Core.App.Shared.Storage)
            {
                if (!feed.FullHistorySynced)
                {
                    try
                    {
                        // The format expands to "SELECT ServerTimestamp FROM Obj WHERE FeedId=?
                        // ORDER BY ServerTimestamp DESC LIMIT 1". The feed id is bound as a
                        // parameter, and the single highest timestamp is read as a scalar.
                        string sql = String.Format("SELECT {0} FROM {1} WHERE {2}=? ORDER BY {0} DESC LIMIT 1", "ServerTimestamp", "Obj", "FeedId");
                        return Core.App.Shared.Storage.DatabaseConnection.ExecuteScalar<long>(sql, new object[] { feed.Id });
                    }
                    catch (Exception ex)
                    {
                        Logger.WriteLine("Fetch limit error {0}", ex);
                        return -1;
                    }
                }
            }
            return 0;
        }
    }

}
