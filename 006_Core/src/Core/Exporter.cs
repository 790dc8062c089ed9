/*
 * Writes one feed into a zip archive and reads such an archive back. ExportFeedAsync first syncs.
 * It then turns each cached page into a FeedPage_ JSON entry, with message fields rewritten by
 * RewriteForExport for pages at or after a time cutoff. RewriteForExport also fills an identity
 * map and a blob-hash set that are shared across all pages. User, StoreState.json, optional owner
 * entries, a storage backup entry and the collected blob files follow. ImportFeedAsync reads the
 * archive in stages, rewinding one stream between them, and ends by ingesting every FeedPage_
 * entry through RewriteForImport.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Runtime.Remoting.Metadata.W3cXsd2001;
using System.IO;
using Core.Util.Zip;
using Core.AppModel;
using System.Net.Http;
using Core.Messaging;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using Core.QuadeliaModel;
using Core.Protocol;

namespace Core
{

	public static class Exporter
	{

		public async static Task<Result> ExportFeedAsync(string feed_key, Progress<string> progress, Stream zipStream)
		{
			// Progress<T> implements Report explicitly, so it is called through the
			// IProgress<string> interface; reports are posted to the context the Progress instance
			// captured.
			IProgress<string> reporter = progress;
			// The Restore object is read before the sync; its CachePath is what the method returns
			// at the end.
			var restore = AppContext.Restore;
			// Awaited before the identity and page states are read, so the export works from
			// storage as it stands after the sync.
			await AppContext.PerformSyncAsync();

			reporter.Report("");
			var akey = await AppContext.Storage.GetIdentityAsync();
			// Each page state has a PageKey, a Timestamp and possibly a CachedPage; only pages
			// with a cached copy produce archive entries.
			var page_states = await YeouijuContext.MessagingClient.PipelineInstance.StorageStub.GetPageStatesAsync(feed_key);

			// Only pages older than twelve hours count toward the cutoff; the smallest such
			// timestamp becomes min_time. A feed with no page older than twelve hours gets a
			// cutoff of zero.
			var min_time = page_states.Where (x => x.Timestamp < JavaMilliTime.Now - 12 * 60 * 60 * 1000L).Select (x => x.Timestamp).DefaultIfEmpty ().Min ();

			var binding = AppContext.Storage;

			// The archive is disposed at the end of this block, after every entry including the
			// blobs has been added; the Result is built only after that.
			using(var archive = ZipArchive.Create(zipStream)){
				//rewrite some information

				//1. user identites within the message objects and user table
				var rand = new Random();
				// Maps each original sender or principal string to a replacement identity;
				// RewriteForExport fills it lazily and it is shared across pages, so one original
				// identity gets one replacement throughout the export.
				var identity_mapping = new Dictionary<string, string>();
				//2. feed id
				var new_feed_key = GeneralUtils.RandomId(rand, 43);
				//3. page id
				//4. universal ids in the objects and page log table
				var prefix = GeneralUtils.RandomId(rand, 10);

				//all blobs linked 
				var blobs = new HashSet<SoapHexBinary>();

				//close the page => identity mapping
				foreach(var page_state in page_states){
					// A page with no cached copy has no objects to export and gets no FeedPage
					// entry.
					if(page_state.CachedPage == null){
						continue;
					}

					//this will be the object for this page
					var page_timekey = PageTimeKey.Parse(page_state.PageKey);
					// Each cached object's JSON text is reparsed into a JToken so that
					// RewriteForExport can edit it in place before the page is serialized as one
					// array.
					var page_data = page_state.CachedPage.Objects.Select(x => JToken.Parse(x.Value.Json.ToString())).ToList();
					// Keeps the original timestamp but replaces the key bytes with random bytes of
					// the same length, e.g. a page at 1400000000000 with a 16-byte key gets
					// [1400000000000, web-safe Base64 of 16 random bytes].
					var new_page_key = PageTimeKey.Explicit(page_timekey.Timestamp, CommonUtils.RandomBytes(page_timekey.Key.Length)).ToString();
					// Only pages whose timestamp is at or after min_time have their messages
					// rewritten. The oldest stale page is itself at min_time, so it is rewritten too.
					if(page_timekey.Timestamp >= min_time){
						//this is a full JSON object

						//this object will be per page, time key in this case
						foreach(var msg in page_data){
							// Edits msg in place, so the page_data serialized below carries the
							// rewritten fields.
							RewriteForExport(feed_key, msg, identity_mapping, new_feed_key, new_page_key, prefix, blobs);
						}
					}

					string content = JsonConvert.SerializeObject(page_data);

					// The name is FeedPage_msm, then the timestamp from IntToSortableString with
					// argument 15, then a random id from the shared Random; the random tail keeps
					// pages with the same timestamp apart.
					var bucket = "msm" + GeneralUtils.IntToSortableString(page_timekey.Timestamp, 15) + GeneralUtils.RandomId(rand, 21);
					// The entry length is the UTF-8 byte count of content, matching what the
					// writer emits.
					archive.AddEntry(new ZipEntry("FeedPage_" + bucket+ ".json", ZipEntryType.File, Encoding.UTF8.GetByteCount(content), w => { 
						// The writer callback receives the whole UTF-8 encoding in a single call.
						var bytes = Encoding.UTF8.GetBytes(content);
						w(bytes, 0, bytes.Length);
					}));
				}

				//write out the users in the std format
				var users = identity_mapping.Select(x => x.Value).ToList();
				// The user list holds every replacement identity, followed by the server identity
				// and then the exporting account's own key.
				users.Add(IdentityApp.Server.ToString());
				users.Add(akey);
				var user_json = JsonConvert.SerializeObject(users);
				archive.AddEntry(new ZipEntry("User_"+GeneralUtils.IntToSortableString(JavaMilliTime.Now, 15) + GeneralUtils.RandomId(rand, 21) + ".json", ZipEntryType.File, user_json.Length, w => { 
					var bytes = Encoding.UTF8.GetBytes(user_json);
					w(bytes, 0, bytes.Length);
				}));

				//These are the identities that own the feeds
				var feed_users = identity_mapping.Where (x => x.Value.Contains ("control_"))
					.ToDictionary (x => StringExtra.TrimToLower(IdentityApp.Parse(x.Key).Name), y => IdentityApp.Parse(identity_mapping[y.Key].Split (new char[]{ '_' }, 2) [1]));

				//write out the info about the feed we are exporting
				var my_feed_json = JsonConvert.SerializeObject(new List<List<object>>{ new List<object>{ new_feed_key, TypedFeedKey.Parse(feed_key).EncodedIdentifier }});
				// Holds one pair: [new_feed_key, original encoded identifier]. ImportFeedAsync
				// accepts exactly one pair and rebuilds the feed key from the second element, with
				// the server identity as creator.
				archive.AddEntry(new ZipEntry("StoreState.json", ZipEntryType.File, my_feed_json.Length, w => { 
					var bytes = Encoding.UTF8.GetBytes(my_feed_json);
					w(bytes, 0, bytes.Length);
				}));

				// feed_users has an entry for each original identity whose replacement contains
				// "control_". Its key is the identity's lowercased name, and its value is parsed
				// from the replacement text after the first underscore. The owner entries below
				// are written only when akey, trimmed and lowercased, is one of those names.
				if(feed_users.ContainsKey(StringExtra.TrimToLower(akey))){
					// The control feed state supplies the feed name and the encoded identifier
					// used by the two entries below.
					var controlfeed_state = await binding.GetFeedStateForKeyAsync(TypedFeedKey.GenerateControlFeedKey(akey).ToString());

					var feed_name = controlfeed_state.Name;

					// A one-element list holding one dictionary from the control feed identifier,
					// parsed as a long, to true; import takes the first key whose value is true,
					// and long.Parse throws if the identifier is not numeric.
					var identity_json = JsonConvert.SerializeObject(new List<Dictionary<long, bool>>{ new Dictionary<long, bool>{ {long.Parse(TypedFeedKey.Parse(controlfeed_state.FeedKey).EncodedIdentifier), true }}});
					archive.AddEntry(new ZipEntry("FeedIdentities.json", ZipEntryType.File, identity_json.Length, w => { 
						var bytes = Encoding.UTF8.GetBytes(identity_json);
						w(bytes, 0, bytes.Length);
					}));

					// One member marked admin, owner and allowed to add. Enums are written as
					// names and default-valued properties are omitted, so Hidden = false does not
					// appear in the JSON.
					var feed_member_meta_json = JsonConvert.SerializeObject(new List<FeedMember>{ new FeedMember{
							Admin = true,
							AllowedToAdd = true,
							Hidden = false,
							Owned = true,
							Name = feed_name,
							Type = FeedMember.MemberType.User
						}
					}, Newtonsoft.Json.Formatting.None, new JsonSerializerSettings{
							DefaultValueHandling = DefaultValueHandling.Ignore,
							Converters = new[]{new Newtonsoft.Json.Converters.StringEnumConverter()}
						});

					//do the bit for the control feed itself
					archive.AddEntry(new ZipEntry("FeedMember.json", ZipEntryType.File, feed_member_meta_json.Length, w => { 
						var bytes = Encoding.UTF8.GetBytes(feed_member_meta_json);
						w(bytes, 0, bytes.Length);
					}));
				}

				//do the bit for all of storage, crypto keys, etc
				using(var file = binding.OpenFile(null, FileAccess.Read)){
					// The storage file is opened for reading and stays open while
					// MakeBackupZipEntry builds the entry and it is added.
					archive.AddEntry(binding.MakeBackupZipEntry((null), file));
				}

				//do the blobs
				foreach(var blob in blobs){
					// Each hash collected by RewriteForExport is resolved to a local path under
					// this feed; if that file cannot be opened, FileStream throws and the export
					// ends.
					var fn = await AppContext.FileStorage.PathForHashAsync(feed_key, blob.Value);

					using(var input = new FileStream(fn, FileMode.Open, FileAccess.Read)){
						// The entry name is Blobs/, the last three characters of the path, a
						// slash, then the full path. Import reads the last three characters of the
						// entry name, which are the same three, to place the blob.
						archive.AddEntry(new ZipEntry("Blobs/"+ fn.Substring(fn.Length-3)+ "/" + fn, ZipEntryType.File, input.Length, w => {
							// Copies in 1024-byte chunks and passes only the count actually read
							// to w; the declared entry length is input.Length.
							var file = new byte[1024];

							int read;
							while((read = input.Read(file, 0, file.Length)) > 0){
								w(file, 0, read);
							}
						}));
					}
				}
			}
			// IdentityMapTempPath comes from the Restore object read before the sync.
			return new Result{IdentityMapTempPath = restore.CachePath};
		}

		/// <summary>
		/// Thrown by ImportFeedAsync when StoreState.json or FeedMember.json is absent, or when
		/// StoreState.json does not hold exactly one pair.
		/// </summary>
		public class MissingIdentityMapException : System.Exception
		{
			public MissingIdentityMapException ()
			{
			}
		}

		public class AlreadyImportedException : System.Exception
		{
			public AlreadyImportedException()
			{
			}
		}

		/// <summary>
		/// Rewrites one message object in place. Sender, and principal inside the Base64 JSON
		/// Message, are replaced through identity_mapping unless they equal the server identity.
		/// Feed and Page take the new keys. In Message, universalId and referenceId get prefix
		/// prepended and nested objects are dropped. Any field whose name contains "hash" is
		/// decoded from Base64 into blobs.
		/// </summary>
		private static void RewriteForExport(string feed_key, JToken msg, Dictionary<string, string> identity_mapping, string new_feed_key, string new_page_key, string prefix, HashSet<SoapHexBinary> blobs){
			foreach(var field in msg as JObject){
				if(field.Key == "Sender" && field.Value.ToString() != IdentityApp.Server.ToString()){
					if(!identity_mapping.ContainsKey(field.Value.ToString())){
						// The first time an original value is seen, it is mapped to a new
						// email-type identity whose local part is 8 random hex characters; later
						// occurrences reuse that entry.
						identity_mapping[field.Value.ToString()] = new IdentityApp(RawIdentity.Create(string.Format("{0}@users.example", CommonUtils.RandomHexString(8)), RawIdentity.IdentityType.Email), string.Empty).ToString();
					}
					msg[field.Key] = identity_mapping[field.Value.ToString()];
				}
				if(field.Key == "Feed"){
					msg[field.Key] = JToken.FromObject(new_feed_key);
				}
				if(field.Key == "Page"){
					msg[field.Key] = JToken.FromObject(new_page_key);
				}
				if (field.Key == "Message") {
					// Message holds Base64 of UTF-8 JSON; a payload that does not deserialize to a
					// JObject, such as an array or a string, is left unchanged.
					var obj = JsonConvert.DeserializeObject (Encoding.UTF8.GetString (Convert.FromBase64String (field.Value.ToString ())));
					if (obj is JObject) {
						var obj_j = obj as JObject;
						// Enumerates a deep clone so that removing and replacing keys on obj_j
						// does not disturb the loop.
						foreach (var sub_field in (obj_j.DeepClone () as JObject)) {
							// Nested object values are removed rather than rewritten, so only
							// top-level scalar and array fields survive in the exported payload.
							if (sub_field.Value.Type == JTokenType.Object) {
								obj_j.Remove (sub_field.Key);
							} else {
								if (sub_field.Key == "universalId" || sub_field.Key == "referenceId") {
									// With prefix AbCdEfGhIj, a universalId of 42 becomes
									// AbCdEfGhIj42. Every message in one export uses the same
									// prefix, so a referenceId still matches the universalId it
									// points to.
									obj_j [sub_field.Key] = JToken.FromObject (prefix + obj_j [sub_field.Key].ToString ());
								}

								// Sender and principal use the same dictionary, so one original
								// identity gets one replacement in both places.
								if (sub_field.Key == "principal" && sub_field.Value.ToString () != IdentityApp.Server.ToString ()) {
									if (!identity_mapping.ContainsKey (sub_field.Value.ToString ())) {
										identity_mapping [sub_field.Value.ToString ()] = new IdentityApp (RawIdentity.Create (string.Format ("{0}@users.example", CommonUtils.RandomHexString (8)), RawIdentity.IdentityType.Email), string.Empty).ToString ();
									}
									obj_j [sub_field.Key] = identity_mapping [sub_field.Value.ToString ()];
								}

								// Matches any field whose lowercased name contains "hash", such as
								// pictureHash. A value that is not valid Base64 throws, and the
								// catch logs it so the message still exports.
								if (sub_field.Key.ToLower ().Contains ("hash")) {
									try {
										var blob_hash = new SoapHexBinary (Convert.FromBase64String (sub_field.Value.ToString ()));
										blobs.Add (blob_hash);

										// The blob lookup task is handed to
										// ExceptionSupport.IgnoreExceptions and not awaited, so
										// the rewrite continues without waiting for it.
										ExceptionSupport.IgnoreExceptions (Pipeline.SharedInstance.Client.BlobProcessor.PathForHashAsync (feed_key, blob_hash.Value, BlobFilter.None, false, CancellationToken.None), true);
									} catch(Exception x){
										Logger.WriteLine ("skipping blob '\"{0}\":\"{1}\"'  {2}", sub_field.Key, sub_field.Value, x);
									}
								}
							}
						}
						// The edited payload is serialized, UTF-8 encoded and Base64 encoded back
						// into Message, reversing the decoding above.
						msg [field.Key] = JToken.FromObject (Convert.ToBase64String (Encoding.UTF8.GetBytes (JsonConvert.SerializeObject (obj_j))));
					}
				}
			}
		}

		public class Result {
			public string IdentityMapTempPath { get; set; }
		}



		/// <summary>
		/// Import counterpart of RewriteForExport. Feed is set to new_feed_key, and nested objects
		/// inside Message are removed. Sender and principal change only when identity_mapping
		/// already holds them. Page, universalId, referenceId and hash fields are left as they are.
		/// </summary>
		private static void RewriteForImport(JToken msg, Dictionary<string, string> identity_mapping, string new_feed_key){
			foreach(var field in msg as JObject){
				if(field.Key == "Sender" && field.Value.ToString() != IdentityApp.Server.ToString()){
					if(identity_mapping.ContainsKey(field.Value.ToString())){
						msg[field.Key] = identity_mapping[field.Value.ToString()];
					}
				} 
				if(field.Key == "Feed"){
					msg[field.Key] = JToken.FromObject(new_feed_key);
				}
				if(field.Key == "Message"){
					var embedded = Encoding.UTF8.GetString(Convert.FromBase64String(field.Value.ToString()));
					var encrypted_obj = JsonConvert.DeserializeObject(embedded);
					if(encrypted_obj is JObject){
						var obj_j = (encrypted_obj as JObject);
						foreach(var field2 in obj_j.DeepClone() as JObject){
							if(field2.Value.Type == JTokenType.Object){
								obj_j.Remove(field2.Key);
								continue;
							}
							if(field2.Key == "principal" && field2.Value.ToString() != IdentityApp.Server.ToString()){
								if(identity_mapping.ContainsKey(field2.Value.ToString())){
									obj_j[field2.Key] = identity_mapping[field2.Value.ToString()];
								}
							}
						}
						msg[field.Key] = JToken.FromObject(Convert.ToBase64String(Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(obj_j))));
					}

				}
			}
		}

		/// <summary>
		/// zipOpener must return a seekable stream, because the archive is opened five times over
		/// it, rewinding to the start between stages. Each stage calls Remove on the entries it
		/// handles. The stage order matters: feed keys come from StoreState.json, then the feed
		/// from FeedIdentities.json, blob work, membership from FeedMember.json, blob files, and
		/// finally the pages.
		/// </summary>
		public async static Task ImportFeedAsync(string into, Func<Stream> zipOpener, Progress<string> progress)
		{
			IProgress<string> reporter = progress;
			// feed_key and new_feed_key stay null until StoreState.json is read; new_feed_key may
			// later be replaced by a control feed key in the FeedMember stage.
			var feed_key = default(string);
			var identity_mapping = new Dictionary<string, string>();
			var new_feed_key = default(string);

			using(var file = zipOpener()){
				using(var archive = ZipArchive.Create(file)){
					//identity_mapping = a list of files within the archive
					var map_file = archive.FirstOrDefault(x => x.Filename == "StoreState.json");
					if(map_file != null){
						using(var of = map_file.Open()){
							using(var reader = new StreamReader(of)){
								var raw_json = reader.ReadToEnd();
								var map = (JArray)JsonConvert.DeserializeObject(raw_json);

								// Exactly one [new key, encoded identifier] pair is accepted; zero
								// or several pairs throw MissingIdentityMapException.
								if(map.Count != 1){
									throw new MissingIdentityMapException();
								}

								new_feed_key = map[0][0].ToString();
								// The original feed is addressed with the server identity as
								// creator and ordered left false, giving a key of the form [server
								// identity, 0, exported identifier].
								feed_key = TypedFeedKey.Explicit(IdentityApp.Server.ToString(), map[0][1].ToString()).ToString();
							}
						}
						archive.Remove("StoreState.json");
					} else {
						throw new MissingIdentityMapException();
					}
				}

				// Rewinds so the next ZipArchive.Create reads from the start; a stream that cannot
				// seek throws NotSupportedException here.
				file.Seek(0, SeekOrigin.Begin);
				reporter.Report("All clean");

				using(var archive = ZipArchive.Create(file)){
					var state_file = archive.FirstOrDefault(x => x.Filename == "FeedIdentities.json");
					// FeedIdentities.json is optional; without it, no feed is created in this
					// stage.
					if(state_file != null){
						using(var of = state_file.Open()){
							using(var reader = new StreamReader(of)){
								var raw_json = (JArray)JsonConvert.DeserializeObject(reader.ReadToEnd());

								long? identity_id = null;
								// Takes the first key in the first dictionary whose value is true;
								// an empty list or no true value leaves identity_id null and skips
								// feed creation.
								if(raw_json.Count > 0){
									foreach(var entry in raw_json[0] as JObject){
										if((entry.Value.ToObject<bool>())){
											identity_id = long.Parse(entry.Key);
											break;
										}
									}
								}

								if(identity_id != null){
									// The first identity returned supplies the name and picture
									// hash for the new feed.
									var feed_identity = (await AppContext.Storage.ReadIdentityAsync(identity_id.Value))[0];
									var feed_name = feed_identity.Name;
									var feed_picture_hash = feed_identity.PictureHash;

									//now sort out what to do about the feed picture
									var file_id = await AppContext.FileStorage.StoreFileFromHashAsync(feed_picture_hash);

									// The feed uses the exported new_feed_key as its identifier,
									// with the rebuilt feed_key, parsed by IdentityApp.Parse, as
									// its single user.
									var feed_stub = await YeouijuContext.MessagingClient.PipelineInstance.StorageStub.CreateAndSubscribeFeedAsync(new Core.AppModel.Feed{
										EncodedIdentifier = new_feed_key,
										Users = new List<IdentityApp>{IdentityApp.Parse(feed_key)},
										Name = feed_name,
										Picture = file_id
									});

									using(var blob_ctx = await AppContext.OpenBlobContextAsync(feed_stub.FeedKey)){
										var pic = await blob_ctx.AddFileAsync(feed_picture_hash);

										// The picture is added to the new feed's blob context, and
										// its reference count is lowered by one before the record
										// is saved.
										--pic.RefCount;

										await blob_ctx.UpdateAsync(pic);
									}
								}
							}
						}
						archive.Remove ("FeedIdentities.json");
					}
				}
				file.Seek(0, SeekOrigin.Begin);
				//will need to know what feeds we are requesting blobs for
				reporter.Report("Could be dirty");

				AppContext.ExitApplication = true;
				await YeouijuContext.MessagingClient.DoWorkBlobAsync();


				//before this we need to sync the membership table, and populate the owner field correctly
				using(var archive = ZipArchive.Create(file)){

					var state_file = archive.FirstOrDefault(x => x.Filename == "FeedMember.json");

					FeedMember feed_member;
					if(state_file != null){
						using(var of = state_file.Open()){
							using(var reader = new StreamReader(of)){
								// Only the first member in the list is used, matching the
								// one-element list written by export.
								feed_member = JsonConvert.DeserializeObject<List<FeedMember>>(reader.ReadToEnd())[0];
							}
						}
						archive.Remove("FeedMember.json");

						//and now we get an identity to attach to it...
						foreach (var field in (await AppContext.Storage.GetIdentitiesAsync()).Where(x => x.Type == RawIdentity.IdentityType.Raw)) {
							// The first raw-type identity whose PrincipalId equals that of into
							// becomes the member identity. If none matches, the member is added
							// without identity or owner fields, and new_feed_key keeps its
							// StoreState value.
							if (field.PrincipalId == IdentityApp.Parse(into).PrincipalId) {

								//need to create this new membership line
								feed_member.Identity = field.ToString();

								// Derived from the current identity and the member name, e.g. the
								// name Team gives the identifier web-safe Base64 of
								// "control_Team"; every page ingested below has its Feed field set
								// to this key.
								new_feed_key = TypedFeedKey.GenerateControlFeedKey(YeouijuContext.IdentityBroker.CurrentIdentityApp.ToString(), feed_member.Name).ToString();

								feed_member.OwnerIdentity = YeouijuContext.IdentityBroker.CurrentIdentityApp.ToString();
								feed_member.OwnerRawFeed = new_feed_key;
								break;
							}
						}
						//this needs to go after the creation of the new feed..
						await YeouijuContext.MessagingClient.PipelineInstance.StorageStub.AddMemberToFeedAsync(feed_key, feed_member);
					} else {
						throw new MissingIdentityMapException();
					}
				}
				file.Seek(0, SeekOrigin.Begin);
				reporter.Report("Extracted");

				GC.Collect();
				GC.Collect();
				GC.Collect();

				GC.Collect();
				GC.Collect();
				GC.Collect();


				using(var archive = ZipArchive.Create(file)){
					// Selects the file entries under Blobs/ written by export; the query is
					// evaluated again by Any and by the foreach.
					var blobs = archive.Where(x => x.Filename.StartsWith("Blobs/") && x.Type == ZipEntryType.File);
					if(blobs.Any()){
						var client = YeouijuContext.MessagingClient.PipelineInstance.Client.BlobProcessor;
						foreach(var blob in blobs){
							var ns = string.Empty;
							Logger.WriteLine("Importing blob-{0}", blob.Filename);


							// Uses an empty namespace, and the last three characters of the entry
							// name as the hash argument, to get the target path.
							var js = await client.PathForHashAsync(ns, blob.Filename.Substring(blob.Filename.Length - 3), filter: BlobFilter.None, isThumbnail: false);
							using (var output = File.OpenWrite(js)) {
								var file_buffer_size = 4096;
								var buffer = new Byte[file_buffer_size];

								int read;
								var stream = blob.Open ();
								while ((read = stream.Read (buffer, 0, buffer.Length)) > 0) {
									await output.WriteAsync (buffer, 0, read);
								}
							}
						}
					}
				}
				file.Seek(0, SeekOrigin.Begin);




				using(var archive = ZipArchive.Create(file)){
					var data_file = archive.FirstOrDefault(x => x.Filename.StartsWith("FeedPage_"));
					// At least one FeedPage_ entry is required; an archive without one throws.
					if(data_file == null){
						throw new Exception("missing content file"); //there are other types of files too
					}
					// Each pass ingests one page entry, removes it, and looks up the next, so the
					// loop ends once no FeedPage_ entry remains.
					do {
						using(var of = data_file.Open()){

							using(var reader = new StreamReader(of)){
								var raw_json = (JArray)JsonConvert.DeserializeObject(reader.ReadToEnd());

								var mapped_objects = new List<YJPersistedObjectData>();

								foreach(var entry in raw_json){
									// Each object is rewritten in place and converted to
									// YJPersistedObjectData; a page's objects are ingested
									// together in one call.
									RewriteForImport(entry, identity_mapping, new_feed_key);

									mapped_objects.Add(entry.ToObject<YJPersistedObjectData>());
								}


								await YeouijuContext.MessagingClient.PipelineInstance.Dispatcher.IndirectObject.IngestAsync(mapped_objects);

								GC.Collect();
								GC.Collect();
								GC.Collect();
							}
						}
						archive.Remove(data_file.Filename);
					} while((data_file = archive.FirstOrDefault(x => x.Filename.StartsWith("FeedPage_"))) != null);
				}
			}



			//ignore can-exit flag
			AppContext.ExitApplication = true;
			// Runs an incremental vacuum on the storage substrate after all pages are ingested.
			YeouijuContext.StorageSubstrate.IncrementalVacuum();

			GC.Collect();
			GC.Collect();
			GC.Collect();
		}

	}
}
