using System;

using System.Threading;
using Core.Model;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Core.CloudStorage;
using SQLite;
using System.IO;
using Gartevia;
using System.Web;
using Core.Messaging;
using System.Runtime.Serialization;
using Core.Protocol;
using System.Dynamic;
using Core.Util;

namespace Core
{
	/// <summary>
	/// Import data from the cloud to speed up sync
	/// We maintain three kinds of information:
	/// 
	/// Persisted message objects
	/// Directory listing blobs
	/// 
	/// Each directory listing blob contains a list of identifiers that refer
	/// to persisted message objects.
	/// 
	/// (For what kind of mycloud:// references are contained where, see
	/// documentation for CloudSyncMessageBundle.)
	/// 
	/// Keeping all this in our database is expensive for storage space. Instead
	/// we use a database index to sync from the cloud. The import works in phases
	/// and may be interrupted arbitrarily.
	/// </summary>
	public class CloudHistoryImporter
	{

		[DataContract]
		class HistorySliceBlob
		{
			// Version 1 blobs were also implicitly format v1.
			// Version 2 blobs can be enumerated.
			// Version 3 blobs can also have files referenced by 'mycloud://blob?hash=..&path=..'
			[DataMember(Name="v")]
			public long Version { get; set; }
			[DataMember(Name="m")]
			public List<Gartevia.LDMessage> Messages { get; set; }
		}

		// We are using a lot of memory while doing this, so synchronize to conserve memory
		static readonly SemaphoreSlim _ImportFeedListLock = new SemaphoreSlim(1, 1);
		static long _LastAvailableStorageSpaceCheck = 0;

		public CloudHistoryImporter()
		{
		}

		/// <summary>
		/// Read from preferences on every access; it is 0 when the value was never stored.
		/// </summary>
		public static long LastKnownSyncGap
		{
			get { 
				AppPreferences preferences = AppPreferences.Load();
				return preferences.Get<long>("lastSyncGap", 0L);
			}
		}

		public async Task EnsureFeedMetadataAsync(CancellationToken cancellationToken, string feedIdentifier)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var provider = CloudProvider.GetCloudRestore();
			if (provider == null) {
				// not connected
				return;
			}
			await Task.Run(async () => {
				var syncInfo = GetSyncDataForFeed(feedIdentifier);
				// With no directory mapping yet, the mapping has to be imported before metadata,
				// because ImportFeedMetadata returns early without a PathIdentifier.
				if(syncInfo == null || syncInfo.PathIdentifier == null) {
					await ImportFeedDirectoryMapping(cancellationToken, feedIdentifier);
					await ImportFeedMetadata(cancellationToken, feedIdentifier);
				} else if (syncInfo.MessagesScanned <= LastKnownSyncGap) {
					// Sync the feed, if it's too metadata deep.
					await ImportFeedMetadata(cancellationToken, feedIdentifier);
				}
			});
		}

		/// <summary>
		/// This continues importing history from the cloud until it finds
		/// messages from the indicated feed.
		/// </summary>
		public async Task LoadMoreFeedContent(CancellationToken cancellationToken, string feedIdentifier)
		{
			cancellationToken.ThrowIfCancellationRequested();
			if (feedIdentifier == null) {
				// A null feed id is reported as a NullReferenceException, not an
				// ArgumentNullException.
				throw new System.NullReferenceException ("No feed specified");
			}
			var sync = GetSyncDataForFeed(feedIdentifier);
			if (sync == null) {
				// With no listing, a missing cloud connection is an error; a connected cloud just
				// has nothing for this feed.
				if (CloudProvider.GetCloudRestore() == null) {
					throw new CloudNotConnectedException();
				}
				Logger.WriteLine ("Warning: no cloud history listing for feed {0}", feedIdentifier);
				return;
			}
			var phases = new List<Func<CancellationToken,ICloudRestore,Task>>();
			// Metadata is re-indexed only when the scanned count has not passed the last known
			// sync gap.
			if (sync.PathIdentifier != null && sync.MessagesScanned <= LastKnownSyncGap) { 
				// Sync the feed, if it's too metadata deep.
				Logger.WriteLine ("Warning: indexing cloud history for {0}", feedIdentifier);
				phases.Add ((ct, provider) =>
					ImportFeedMetadata (ct, feedIdentifier));
			}
			// Runs after any metadata phase, since RunPhases runs phases strictly in order.
			phases.Add((ct, provider) => ImportNextMessageBatch(ct, provider, sync));
			await RunPhases (cancellationToken, phases.ToArray ());
		}

		public async Task ImportFeedDirectoryMapping(CancellationToken cancellationToken, string targetFeedIdentifier = null)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var phases = new[] { (Func<CancellationToken,ICloudRestore,Task>) 
				((ct,provider) => this.UpdateDirectoryList(ct, provider)),
				(Func<CancellationToken,ICloudRestore,Task>)
				((ct,provider) => this.UpdateFeedMapping(ct, provider, targetFeedIdentifier)) };
			await RunPhases(cancellationToken, phases);
		}

		/// <summary>
		/// async void: callers cannot await completion or observe failures. Deleting the feed and
		/// bundle rows resets all import progress.
		/// </summary>
		public static async void ClearSyncData()
		{
			var client = Pipeline.SharedInstance.Client;
			await client.MessageProcessor.ProcessActionAsync((storage, commit) => {
				storage.DatabaseConnection.DeleteAll<CloudSyncFeed>();
				storage.DatabaseConnection.DeleteAll<CloudSyncMessageBundle>();
			});
		}

		/// <summary>
		/// This imports the rest of the list of messages in the cloud for any feed that has not been
		/// imported. It must do this in a compacted form; it should store an index into large files
		/// that gets updated whenever the file is loaded, rather than the individual messages.
		/// 
		/// The messages currently loaded look like {k: [key], ts: [message time], head:"{json}"} where
		/// head is a json dict that looks like {"b":bodylength, f:feed, [key]:[value]}
		/// 
		/// </summary>
		async Task ImportFeedMetadata(CancellationToken cancellationToken, string feedIdentifier)
		{
			cancellationToken.ThrowIfCancellationRequested();
			if (feedIdentifier == null) {
				throw new System.NullReferenceException ("Cloud sync: No feed specified");
			}
			var syncInfo = GetSyncDataForFeed(feedIdentifier);
			if (syncInfo == null) {
				Logger.WriteLine ("Cloud sync has no sync entry for {0}", feedIdentifier);
				return;
			}
			if (syncInfo.PathIdentifier == null) {
				Logger.WriteLine ("Cloud sync has no path identifier for cloud import of {0}", feedIdentifier);
				return;
			}
			Logger.WriteLine ("Cloud sync importing feed metadata...");
			// The provider passed in is the one RunPhases fetched for this attempt.
			await RunPhases (cancellationToken, (ct, provider) => ImportMessageMetadata (ct, provider, syncInfo));
		}

		static async Task RunPhases(CancellationToken cancellationToken, params Func<CancellationToken,ICloudRestore,Task>[] phases)
		{
			cancellationToken.ThrowIfCancellationRequested();
			var backoff = Pipeline.CreateNetworkBackoff();
			int phase = 0;
			// Each phase runs until it succeeds; a failure retries the same phase after a backoff
			// delay, so later phases never run before earlier ones finish.
			while (phase < phases.Length) {
				// Fetched on every pass so a retry picks up a provider that was reconnected or had
				// its token refreshed.
				var provider = CloudProvider.GetCloudRestore();
				cancellationToken.ThrowIfCancellationRequested();
				bool fail = false;
				try {
					await Task.Run(() => phases [phase] (cancellationToken, provider));
					// Success resets the backoff, so the next phase starts with a short retry
					// delay again.
					backoff.Reset();
					++phase;
				} catch (TokenExpiredException) {
					Console.WriteLine("Token expired! Refreshing...");
					CloudProvider.RequestServerToRefreshToken(provider.Configuration);
					fail = true;
				} catch (Exception ex) {
					// A failure caused by cancellation leaves by throwing, not by backing off and
					// retrying.
					cancellationToken.ThrowIfCancellationRequested();
					Logger.WriteLine ("Error importing: {0}", ex);
					fail = true;
				}
				cancellationToken.ThrowIfCancellationRequested();
				if (fail) {					
					await backoff.DelayAsync (cancellationToken);
				}
			}
		}

		public CloudSyncFeed GetSyncDataForFeed(string feedIdentifier)
		{
			string shortFeedId = CloudProvider.ShortFeedId (feedIdentifier);
			return Core.App.Shared.Storage.Locked(
				sc => sc.GetObjectByKey<CloudSyncFeed>(shortFeedId));
		}

		/// <summary>
		/// This reads all of the messages from an indicated message file and imports any messages
		/// that are from a feed not imported.
		/// </summary>
		async Task ImportMessageMetadata(CancellationToken ct, ICloudRestore provider, CloudSyncFeed syncInfo)
		{
			// The listing is fetched before entering the storage action, so no network wait
			// happens while the action runs.
			var blobbies = await provider.ListDirectory(syncInfo.PathIdentifier, ct);
			var client = Pipeline.SharedInstance.Client;
			await client.MessageProcessor.ProcessActionAsync((storage, commit) => {
				foreach (var file in blobbies) {
					// skip directories
					if (file.IsDirectory) continue;
					try {
						var name = Path.GetFileNameWithoutExtension (file.Name);
						// A file name that is not valid hex throws here, and only that file is
						// skipped by the catch below.
						var hash = CommonUtils.HexToBytes (name);
						// Don't hexencode this. Don't need it, can't parse later if you bother!
						var path = $"mycloud://blob?hash={name}&path={HttpUtility.UrlEncode (file.Identifier)}";
						storage.Blob.EnsureBlobSource (JavaMilliTime.Now,
							syncInfo.FeedIdentifier,
							hash,
							path,
							null,
							file.Name);
					} catch (Exception e) {
						Logger.WriteLine ("Failed to import cloud blob {0} {1}", file.Name, e);
					}
				}
			});
		}

		public bool HasMoreHistory(string feedIdentifier)
		{
			var sync = GetSyncDataForFeed(feedIdentifier);
			if (sync == null) {
				return false;
			}
			// More history exists while any bundle for this feed still has Imported equal to 0.
			return GetNextMessageBatch(sync) != null;
		}

		/// <summary>
		/// Returns the next CloudSyncMessageBundle to import, or null if done.
		/// </summary>
		CloudSyncMessageBundle GetNextMessageBatch(CloudSyncFeed syncInfo)
		{
			// Picks the not-yet-imported bundle with the highest Label, so bundles are imported
			// from the highest label downward, one at a time.
			var query = string.Format("SELECT * FROM {0} WHERE {1}=? AND {2}=0 ORDER BY {3} DESC LIMIT 1",
				nameof(CloudSyncMessageBundle),
				nameof(CloudSyncMessageBundle.CloudSyncFeedId),
				nameof(CloudSyncMessageBundle.Imported),
				nameof(CloudSyncMessageBundle.Label));
			var bundles = Core.App.Shared.Storage.Locked(sc => {
				return sc.DatabaseConnection.Query<CloudSyncMessageBundle>
					(query, syncInfo.Id);
			});
			return bundles.FirstOrDefault ();
		}


		/// <summary>
		/// This imports the next message file, if it has not been imported. It imports the messages in the
		/// response messages file, if they are not in feeds that have already been imported.
		/// </summary>
		async Task ImportNextMessageBatch(CancellationToken ct, ICloudRestore provider, CloudSyncFeed syncInfo)
		{
			// Bundles that are unavailable are deleted and the loop moves to the next one. At most
			// one bundle is imported per call, after which the loop breaks.
			while (true) {
				var bundle = GetNextMessageBatch (syncInfo);

				if (bundle == null) {
					Logger.WriteLine ("Cloud sync has no more messages to import.");
					break;
				}

				try {
					if (bundle.Legacy) {
						Logger.WriteLine ("Cloud sync importing yj messages...");
						await ImportMessageBatchYeouiju (ct, provider, bundle);
					} else {
						Logger.WriteLine ("Cloud sync importing ld messages...");
						await ImportMessageBatchGartevia (ct, provider, bundle);
					}
					break;
				} catch (PermanentException e) {
					Logger.WriteLine ("continuing after unavailable legacy chunk {0}", e.Message);
					// ignore the missing chunk
					Core.App.Shared.Storage.Locked(sc => sc.DeleteObject(bundle));
				} catch (MissingBlobSourceException e) {
					Logger.WriteLine ("continuing after missing new chunk {0}", e.Message);
					Core.App.Shared.Storage.Locked(sc => {
						sc.DeleteObject(bundle);
					});
				}
			}
		}


		async Task ImportMessageBatchYeouiju(CancellationToken ct, ICloudRestore provider, CloudSyncMessageBundle bundle)
		{
			var data = await provider.GetContentAsBytes(bundle.PathIdentifier, ct);

			var chunk = YJPersistedObjectStreamFromBytes(data);

			var client = Pipeline.SharedInstance.Client;
			await client.MessageProcessor.ProcessActionAsync((storage, commit) => {
				// Every object in the chunk is processed inside one storage action, and each
				// failure is caught and logged per object so the rest still import.
				foreach (var obj in chunk.Objects) {
					// Skip persist-only objects
					if (obj.Type == "ref" || obj.Type == "lastRead" || 
						obj.Type == "delete" || obj.Type == ":deleted" ||
						obj.Type == ":feed_details" ||
						obj.Type == ":membership" || obj.Type == ":end") {
						continue;
					}
					// NOTE: In the event of db error this is the core of the message loss bug.
					// We ignore all the accumulated messages due to some foreignkey exception.
					try {
						var record = MigrationUtils.YJPersistedObjectDataToLDMessage ((AppModel.AppStorageContext)storage, commit, obj);
						var result = client.MessageProcessor.ProcessObj(commit, record.Message, client.MessageProcessor.PersistentPipeline);
						if (result != null && result.Obj != null && record.OriginalSender != null) {
							// This is filthy. When we wrote legacy history upgrade we
							// destroyed the original sender ID. We were honoring the persisted
							// sender ID.
							var dbObj = (DbObj)result.Obj;
							// Puts back the original sender that the legacy conversion replaced.
							dbObj.SenderId = record.OriginalSender.Id;
							storage.UpdateObject(dbObj);
						}
					} catch (Exception e) {
						Logger.WriteLine ("Cloud sync failed to import obj {0}", e);
					}
				}
				Logger.WriteLine ("Cloud sync finished cloud import of {0} yj items", chunk.Objects.Count);

				// Remember this for later
				bundle.Imported = CommonUtils.CurrentTimeMillis ();
				storage.UpdateObject (bundle);
			});
		}

		async Task ImportMessageBatchGartevia(CancellationToken ct, ICloudRestore provider, CloudSyncMessageBundle bundle)
		{
			var rawBytes = await provider.GetContentAsBytes (bundle.PathIdentifier, ct);

			var slice = JsonUtils.DeserializeObject<HistorySliceBlob> (Encoding.UTF8.GetString (rawBytes));
			// Null, or an empty message list, ends the batch after setting Imported, so the same
			// bundle is not returned again on the next call.
			if (slice == null || slice.Messages.Count == 0) {
				// Non-SII formatted file, skip
				string text = (slice == null) ? "expected" : "0 messages";
				Logger.WriteLine ("Expected {0} messages but got null", text);
				bundle.Imported = CommonUtils.CurrentTimeMillis ();
				await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) => {
					storage.UpdateObject (bundle);
				});
				return;
			}

			var client = Pipeline.SharedInstance.Client;
			await client.MessageProcessor.ProcessActionAsync((storage, commit) => {
				foreach (var record in slice.Messages) {
					try {
						client.MessageProcessor.ProcessObj(commit, record, client.MessageProcessor.PersistentPipeline);
					} catch (Exception e) {
						Logger.WriteLine ("Failed to import obj {0}", e);
					}
				}
				Logger.WriteLine ("Finished cloud import of {0} ld items", slice.Messages.Count);

				// Remember this for later
				bundle.Imported = CommonUtils.CurrentTimeMillis ();
				storage.UpdateObject (bundle);
			});
		}

		YJPersistedObjectStream YJPersistedObjectStreamFromBytes(byte[] bytes)
		{
			// We don't produce a valid YJPersistedObjectStream, because some speed might be gained
			// pruning messages from other groups. This is technically allowable.
			var sb = new StringBuilder (bytes.Length + 12);
			sb.Append ("{\"Objects\":").Append (Encoding.UTF8.GetString (bytes)).Append ("}");
			return JsonUtils.DeserializeObject<YJPersistedObjectStream> (sb.ToString ());
		}


		/// <summary>
		/// Imports the accumulated directory messages, which index into all the history data contained
		/// in the cloud.
		/// </summary>
		async Task UpdateDirectoryList(CancellationToken ct, ICloudRestore provider)
		{
			// Just read it all into memory
			var baseDirectory = await provider.GetBaseDirectory (ct);
			var feedList = await provider.ListDirectory (baseDirectory, ct);

			var client = Pipeline.SharedInstance.Client;
			await client.MessageProcessor.ProcessActionAsync((storage, commit) => {
				foreach (var line in feedList) {
					// Feeds are keyed by directory name, which is used as the ShortFeedId. An
					// existing row is only filled in, never overwritten, when its PathIdentifier
					// is missing.
					var sqlFeed = storage.GetObjectByKey<CloudSyncFeed>(line.Name);
					if (sqlFeed == null) {
						storage.InsertObject (new CloudSyncFeed () {
							PathIdentifier = line.Identifier,
							ShortFeedId = line.Name});
					} else if (sqlFeed.PathIdentifier == null) {
						sqlFeed.PathIdentifier = line.Identifier;
						storage.UpdateObject (sqlFeed);
					}
				}
			});
		}

		/// <summary>
		/// Load mappings from mycloud identifiers to the CloudSyncFeed, removing any potential duplicates.
		/// </summary>
		public async Task UpdateFeedMapping(CancellationToken ct, ICloudRestore provider, string targetFeedIdentifier = null)
		{
			// Track found identifiers.
			var syncIdentifiers = new List<long> ();
			var feedIdentifiers = new List<string> ();
			var syncIdentifiersToRemove = new List<long> ();
			// Find out which feeds need a directory mapping. The server supports querying a specific feed or all feeds.
			string query;
			object[] queryArgs;
			if (targetFeedIdentifier != null) {
				string shortFeedId = CloudProvider.ShortFeedId (targetFeedIdentifier);
				// Only feeds whose FeedIdentifier is still null need mapping, optionally narrowed
				// to one short feed id.
				query = string.Format ("SELECT * FROM {0} WHERE {1} is NULL AND {2} = ?", 
					nameof(CloudSyncFeed), nameof(CloudSyncFeed.FeedIdentifier), nameof(CloudSyncFeed.ShortFeedId));
				queryArgs = new object[] { shortFeedId };
			} else {
				query = string.Format ("SELECT * FROM {0} WHERE {1} is NULL", nameof(CloudSyncFeed), nameof(CloudSyncFeed.FeedIdentifier));
				queryArgs = new object[0];
			}
			var feedList = Core.App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Query<CloudSyncFeed> (query, queryArgs));
			foreach (var syncInfo in feedList) {
				// Double query for every feed to determine whether or not we need a mapping.
				var cs_query = string.Format("SELECT * FROM {0} WHERE {1}={2}", 
					nameof(CloudSyncFeed), nameof(CloudSyncFeed.Id), syncInfo.Id);
				var query_list = Core.App.Shared.Storage.Locked(sc => sc.DatabaseConnection.Query<CloudSyncFeed> (cs_query));
				var db_entry = query_list.First (); // might not work well if db is updated

				if (db_entry.FeedIdentifier != null) {
					// Sync feed entry was resolved asynchronously
					continue;
				}

				var restore = CloudProvider.GetCloudRestore ();
				// Pull the directory and populate it into the message storage
				string feedId;
				try {
					// This is a network call per feed, made outside any storage lock, so the
					// results are collected first and written afterwards in one action.
					feedId = await restore.FeedIdOfDirectory(syncInfo.PathIdentifier, ct);
				} catch (MissingException) {
					// Keep track of which sync entries we should remove after we've updated other ids.
					syncIdentifiersToRemove.Add (syncInfo.Id);
					continue;
				}

				syncIdentifiers.Add (syncInfo.Id);
				feedIdentifiers.Add (feedId);				
			}

			var client_update = Pipeline.SharedInstance.Client;
			await client_update.MessageProcessor.ProcessActionAsync((storage, commit) => {
				// syncIdentifiers and feedIdentifiers are parallel lists that are always appended
				// together, so index i pairs a sync row with its feed id.
				for (int i = 0; i < syncIdentifiers.Count; i++) {
					var syncInfo = storage.GetObjectById<CloudSyncFeed>(syncIdentifiers [i]);
					// A row deleted between the scan and this write is logged and skipped.
					if(syncInfo != null) {
						syncInfo.FeedIdentifier = feedIdentifiers [i];
						storage.UpdateObject (syncInfo);
					} else {
						Logger.WriteLine ("CloudSync Feed sync entry disappeared!");
					}
				}
				foreach(var removeIdentifier in syncIdentifiersToRemove) {
					var syncInfo = storage.GetObjectById<CloudSyncFeed>(removeIdentifier);					
					if(syncInfo != null) {
						storage.DeleteObject (syncInfo);
					}
				}
			});
		}
	}
}
