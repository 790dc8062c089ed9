/*
 * Keeps the app's image libraries (backgrounds, stickers, chattable stickers) in memory and on
 * disk, and keeps the user's own stickers and recently used stickers in separate JSON lists. One
 * instance per collection type is created on demand, loads its tag map and image list from a JSON
 * file under the private data directory, and replaces them when a server refresh finds a
 * difference. Custom and recent lists are read once into a static cache shared by all instances,
 * changed in place, then written back whole. A single static semaphore guards every instance's
 * image set, and each change raises the Update event.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Threading;
using Core.AppModel;
using Core.Messaging;
using Core.Protocol;
using System.Threading.Tasks;



namespace Core
{
	public class LibraryImagesCollection
	{
		public enum CollectionType
		{
			Background,
			Sticker,
			Chattable,
		}

		/// <summary>
		/// Stores the given list in the cache first, so readers see it even if the disk write
		/// fails. The whole file is overwritten, not appended. Returns false only when serializing
		/// or writing throws.
		/// </summary>
		public static bool WriteCustomStickerJson(YJLibraryImageList stickerList, CustomStickerCategories category) 
		{
			_CustomCache.AddOrUpdate (category, stickerList, (a, b) => stickerList);

			string pathRoot = Path.Combine (PlatformUtils.AppDataDirectoryPrivate, "data/custom/");
			string jsonPath = LibraryImagesCollection.GetJsonPath (category);
			if (!File.Exists (pathRoot)) {
				Directory.CreateDirectory (pathRoot);
			}

			try {
				var json = JsonUtils.SerializeObject (stickerList, false);
				using (var writer = new StreamWriter (jsonPath, append: false)) {
					writer.Write (json);
				}
				return true;
			} catch (Exception) {
				System.Console.WriteLine ("Failed to write custom sticker!");
			}
			return false;
		}
		/// <summary>
		/// Deletes every .json file found recursively under the data directory, which includes both
		/// the collection files and the custom and recent lists. Each failure is logged and
		/// skipped. The in-memory caches are left as they are.
		/// </summary>
		public static void DeleteAllCollections()
		{
			try
			{
				var base_path = Path.Combine(PlatformUtils.AppDataDirectoryPrivate, "data");
				foreach (var path in PlatformUtils.ListFilesRecursive(base_path, "*.json"))
				{
					try
					{
						File.Delete(path);
					}
					catch (Exception) { Logger.WriteLine("Failed to delete sticker library json: {0}", path); }
				}
			}
			catch(Exception e) { Logger.WriteLine("Finding sticker library json files failed: {0}", e); }
		}
		/// <summary>
		/// The Uuid is the hex text of the full-size hash, which is what the delete methods match
		/// on. The sticker is appended to the cached custom list, the list is written, and
		/// listeners are notified.
		/// </summary>
		public YJLibraryImage AddCustomStickerFromDbObj (Core.AppModel.DbObj obj)
		{

			var customImage = new YJLibraryImage {
				Name = "Custom Sticker",
				Uuid = new System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary(obj.FullSizeHash).ToString(),
				FullSize = new YJHostedBlob {
					Hash = obj.FullSizeHash,
				},
				Thumbnail = new YJHostedBlob {
					Hash = obj.ThumbnailHash,
				},
				FullSizeHeight = obj.FullSizeHeight,
				FullSizeWidth = obj.FullSizeWidth
			};

			var stickerList = this.GetCustomStickerList ();
			stickerList.Images.Add (customImage);

			WriteCustomStickerJson (stickerList, CustomStickerCategories.CustomSticker);
			NotifyUpdate ();

			return customImage;
		}

		/// <summary>
		/// Unlike AddCustomStickerFromDbObj, this builds the thumbnail itself. It resizes the
		/// locally stored full-size blob with a size argument of 180, saves the result as a new
		/// blob, and uses that blob's hash.
		/// </summary>
		public YJLibraryImage AddCustomSticker (byte[] hash, int Width, int Height)
		{
			var uri = new Uri (string.Format ("file://{0}", GarteviaBlobProcessor.LocalPathForBlob (hash)));
			var customImage = new YJLibraryImage {
				Name = "Custom Sticker",
				Uuid = new System.Runtime.Remoting.Metadata.W3cXsd2001.SoapHexBinary(hash).ToString(),
				FullSize = new YJHostedBlob {
					Hash = hash	
				}
			};
			var fullSizePath = GarteviaBlobProcessor.LocalPathForBlob (hash);
			var fullSizeUri = new Uri (fullSizePath);
			var imageReference = PlatformUtils.ResizeImage (fullSizeUri, 180, false, false);
			var thumbHash = AppSupport.Shared.SaveAndHashBlob (imageReference.Image);

			customImage.Thumbnail = new YJHostedBlob{
				Hash = thumbHash
			};

			customImage.FullSizeHeight = Height;
			customImage.FullSizeWidth = Width;

			var stickerList = this.GetCustomStickerList ();
			stickerList.Images.Add (customImage);

			// The badge is granted only when the custom list was written to disk.
			if (WriteCustomStickerJson (stickerList, CustomStickerCategories.CustomSticker)) {
				BadgeManager.Instance.TrySetBadgeAccomplished (BadgeManager.BadgeType.StickerMaker);
			}

			NotifyUpdate ();
			return customImage; 
		}
		/// <summary>
		/// The recent list used depends on this instance's type: chattable collections use the chat
		/// list, all others the place list.
		/// </summary>
		public void AddRecentSticker(YJLibraryImage image, int recentStickerCount)
		{
			CustomStickerCategories category = _CollectionType == CollectionType.Chattable ? CustomStickerCategories.RecentChattableSticker : CustomStickerCategories.RecentPlaceableSticker;
			var stickerList = this.ReadStickerList (category);
			// The new image goes to the front, and the loop then walks down to index 1 only, so
			// that front copy survives. For example, [A,B,C] plus B becomes [B,A,B,C], and the
			// scan removes the B at index 2, leaving [B,A,C].
			stickerList.Images.Insert(0, image);
			int count = stickerList.Images.Count;
			for (int i = count -1; i >0; i--)
			{		
				if (ImagesMatch(image, stickerList.Images[i]))
				{
					stickerList.Images.RemoveAt(i);
				}
			}

			// Trims from the end, so the most recent entries are kept. A limit of 0 leaves the
			// list empty.
			if (stickerList.Images.Count > recentStickerCount)
			{
				var newStickerList = stickerList.Images.ToList ().GetRange (0, recentStickerCount);
				stickerList.Images = newStickerList;
			}
			WriteCustomStickerJson (stickerList, category);
			NotifyUpdate ();
		}

		/// <summary>
		/// Copying the delegate to a local first means a subscriber that leaves between the null
		/// check and the call cannot cause a null call. The sender is the class type, not this
		/// instance.
		/// </summary>
		private void NotifyUpdate()
		{
			UpdateCount += 1;
			var handler = Update;
			if (handler != null)
			{
				handler(typeof(LibraryImagesCollection), new EventArgs());
			}
		}

		/// <summary>
		/// Each category maps to its own file under data/custom. Any other value yields a bare file
		/// name with no directory.
		/// </summary>
		private static string GetJsonPath(CustomStickerCategories category)
		{
			string pathRoot = Path.Combine (PlatformUtils.AppDataDirectoryPrivate, "data/custom");
			if (category == CustomStickerCategories.CustomSticker) {
				return Path.Combine (pathRoot, "sticker.json");
			}
			if (category == CustomStickerCategories.RecentChattableSticker) {
				return Path.Combine (pathRoot, "recent-chat.json");
			}
			if (category == CustomStickerCategories.RecentPlaceableSticker) {
				return Path.Combine (pathRoot, "recent-place.json");
			}
			return string.Format ("{0}.json", category.ToString ());
		}

		/// <summary>
		/// Returns the cached list object when present, so callers that change it also change the
		/// cache. If the file is missing, an empty list is created. If reading fails, an empty list
		/// is cached.
		/// </summary>
		private YJLibraryImageList ReadStickerList(CustomStickerCategories category)
		{
			YJLibraryImageList stickerList = null;
			// A cache hit returns the same object that later callers and WriteCustomStickerJson
			// will see.
			if (_CustomCache.TryGetValue (category, out stickerList)) {
				return stickerList;
			}
			string jsonPath = GetJsonPath (category);
			stickerList = new YJLibraryImageList ();
			if (jsonPath != string.Empty && File.Exists (jsonPath)) {
				try {
					using (var reader = new StreamReader (jsonPath)) {
						stickerList = JsonUtils.DeserializeObject<YJLibraryImageList> (reader.ReadToEnd ());
					}
				} catch (Exception) {
					Logger.WriteLine ("Failed to read recent sticker!");
					stickerList.Images = new List<YJLibraryImage> ();
				}
			} else {
				stickerList.Images = new List<YJLibraryImage> ();
			}
			// TryAdd keeps an entry that another thread stored first, but this call still returns
			// its own list.
			_CustomCache.TryAdd (category, stickerList);
			return stickerList;
		}

		public YJLibraryImageList GetRecentStickerList()
		{
			CustomStickerCategories category = _CollectionType == CollectionType.Chattable ? CustomStickerCategories.RecentChattableSticker : CustomStickerCategories.RecentPlaceableSticker;
			return this.ReadStickerList (category);
		}

		/// <summary>
		/// Matches by Uuid and removes only the first match from each list. The custom list and the
		/// recent list for this instance's type are each written only if something was removed.
		/// </summary>
		public void DeleteCustomSticker(YJLibraryImage image)
		{
			YJLibraryImageList stickerList = this.GetCustomStickerList();
			List<YJLibraryImage> images = stickerList.Images;
			YJLibraryImage yjlibraryImage = images.FirstOrDefault((YJLibraryImage r) => {
				return r.Uuid == image.Uuid;
			});
			if (yjlibraryImage != null) 
			{
				images.Remove(yjlibraryImage);
				WriteCustomStickerJson(stickerList, CustomStickerCategories.CustomSticker);
			}

			CustomStickerCategories category = _CollectionType == CollectionType.Chattable ? CustomStickerCategories.RecentChattableSticker : CustomStickerCategories.RecentPlaceableSticker;
			YJLibraryImageList recentStickerList = this.GetRecentStickerList();
			List<YJLibraryImage> recentImages = recentStickerList.Images;
			YJLibraryImage recentImage = recentImages.FirstOrDefault((YJLibraryImage r) => {
				return r.Uuid == image.Uuid;
			});
			if (recentImage != null) 
			{
				recentImages.Remove(recentImage);
				WriteCustomStickerJson(recentStickerList, category);
			}
		}

		/// <summary>
		/// Removes the first entry whose Uuid matches and rewrites that recent list. Nothing is
		/// written when there is no match.
		/// </summary>
		public void DeleteRecentSticker(YJLibraryImage image)
		{
			CustomStickerCategories category = _CollectionType == CollectionType.Chattable ? CustomStickerCategories.RecentChattableSticker : CustomStickerCategories.RecentPlaceableSticker;
			YJLibraryImageList stickerList = this.GetRecentStickerList();
			List<YJLibraryImage> images = stickerList.Images;
			YJLibraryImage yjlibraryImage = images.FirstOrDefault((YJLibraryImage r) => {
				return r.Uuid == image.Uuid;
			});
			if (yjlibraryImage != null) 
			{
				images.Remove(yjlibraryImage);
				WriteCustomStickerJson(stickerList, category);
			}
		}

		public YJLibraryImageList GetCustomStickerList()
		{
			return this.ReadStickerList (CustomStickerCategories.CustomSticker);
		}
		
		/// <summary>
		/// Static, so one lock covers the image sets of all collection types.
		/// </summary>
		private static readonly SemaphoreSlim _Semaphore = new SemaphoreSlim(1, 1);
		/// <summary>
		/// Holds one instance per collection type, built lazily by GetCollectionOfType.
		/// </summary>
		private static readonly ConcurrentDictionary<CollectionType, LibraryImagesCollection> _LoadedCollections = new ConcurrentDictionary<CollectionType, LibraryImagesCollection>();
		/// <summary>
		/// Holds one list per custom category, shared by all instances, since those files do not
		/// depend on collection type.
		/// </summary>
		private static ConcurrentDictionary<CustomStickerCategories, YJLibraryImageList> _CustomCache = new ConcurrentDictionary<CustomStickerCategories, YJLibraryImageList>();
		
		private readonly CollectionType _CollectionType;
		private readonly string _CollectionPath;
		/// <summary>
		/// Never null after the constructor, because loading falls back to ImageSet.Empty.
		/// </summary>
		private ImageSet _ImageSet;
		
		/// <summary>
		/// Incremented on each NotifyUpdate, so observers can tell that a change happened.
		/// </summary>
		public int UpdateCount { get; private set; }
		
		public delegate void UpdateCollection(object sender, EventArgs e);
		public event UpdateCollection Update;

		/// <summary>
		/// The lock covers only the fetch of the reference, and the map returned is the live
		/// object.
		/// </summary>
		public YJTagMap Tags
		{
			get
			{
				try
				{
					_Semaphore.Wait();
					return _ImageSet.Tags;
				}
				finally
				{
					_Semaphore.Release();
				}
			}
		}
		
		public YJLibraryImageList ImageList
		{
			get
			{
				try
				{
					_Semaphore.Wait();
					return _ImageSet.ImageList;
				}
				finally
				{
					_Semaphore.Release();
				}
			}
		}
		
		/// <summary>
		/// Where is evaluated lazily, so the filter actually runs when the caller enumerates the
		/// result.
		/// </summary>
		public IEnumerable<YJLibraryImage> ImagesForTag(string tag)
		{
			try
			{
				_Semaphore.Wait();
				return _ImageSet.ImageList.Images.Where(image => image.Tags.Contains(tag));
			}
			finally
			{
				_Semaphore.Release();
			}
		}
		
		public bool HasCachedImages
		{
			get
			{
				try
				{
					_Semaphore.Wait();
					return _ImageSet != null && _ImageSet.ImageList != null && _ImageSet.ImageList.Images.Count > 0;
				}
				finally
				{
					_Semaphore.Release();
				}
			}
		}
		
		/// <summary>
		/// The first request for a type runs the constructor, which reads that type's file from
		/// disk.
		/// </summary>
		public static LibraryImagesCollection GetCollectionOfType(CollectionType type)
		{
			LibraryImagesCollection collection;
			if (!_LoadedCollections.TryGetValue(type, out collection))
			{
				collection = new LibraryImagesCollection(type);
				_LoadedCollections.TryAdd(type, collection);
			}
			return collection;
		}

		
		/// <summary>
		/// Only the per-type instances are dropped, so the next GetCollectionOfType reloads from
		/// disk. The custom and recent list cache is kept.
		/// </summary>
		public static void ClearCache()
		{
			_LoadedCollections.Clear();
		}

		/// <summary>
		/// Unites the Names keys of the Chattable and Sticker collections, loading either one if
		/// needed. Background tags are not included.
		/// </summary>
		public static HashSet<string> AllTags
		{
			get
			{
				var tags = new HashSet<string>();
				var types = new [] {  CollectionType.Chattable, CollectionType.Sticker };
				foreach(var type in types)
				{ 
					var col = GetCollectionOfType(type);
					foreach(var kv in col.Tags.Names.AsEnumerable())
						tags.Add(kv.Key);
				}
				return tags; 
			}
		}
		
		public enum SyncResult
		{
			Unmodified,
			Updated,
			Error,
		}
		
		
		
		/// <summary>
		/// Private, so instances come only from GetCollectionOfType. For Sticker the file is
		/// data/Sticker.json.
		/// </summary>
		private LibraryImagesCollection(CollectionType type)
		{
			_CollectionType = type;

			var datapath = Path.Combine(PlatformUtils.AppDataDirectoryPrivate, "data");
			_CollectionPath = Path.Combine(datapath, string.Format("{0}.json",type));
			
			LoadImagesFromDisk();
		}
		
		private void LoadImagesFromDisk()
		{
			try
			{
				_Semaphore.Wait();
				// A file that fails to deserialize leaves _ImageSet null and falls through to the
				// defaults below.
				if(File.Exists(_CollectionPath))
				{
					try
					{
						_ImageSet = JsonUtils.DeserializeObjectFromFile<ImageSet>(_CollectionPath);
					}
					catch(Exception)
					{
						Logger.WriteLine("Missed images!");
					}

				}
				else
				{
					Directory.CreateDirectory(Path.GetDirectoryName(_CollectionPath));
				}
				// A fresh default set is built for each load. Sticker collections get five extra
				// product ids, and every type gets the last two.
				if(_ImageSet == null)
				{
					_ImageSet = ImageSet.Empty;
					if(_CollectionType == CollectionType.Sticker) {
						_ImageSet.Add("appstorephotobombsv1");
						_ImageSet.Add("appstorefaceaddonsv1");
						_ImageSet.Add("appstoreshapesnsignsv1");
						_ImageSet.Add("appstoreplainchatbubblesv1");
						_ImageSet.Add("appstorefantasyv1");
					}
					_ImageSet.Add("appstorecutecoonv1");
					_ImageSet.Add("appstoresmileysbv1");
				}
			}
			finally
			{
				_Semaphore.Release();
			}
		}
		
		/// <summary>
		/// Runs the sync on the thread pool with no tag, so the request tag is the empty string.
		/// </summary>
		public async Task<SyncResult> RefreshCollectionAsync(bool downloadNew = true)
		{
			return await Task.Run(() => RefreshCollectionInner(downloadNew));
		}
		
		/// <summary>
		/// The first two server calls are retried until they return non-null, and a timeout ends
		/// the sync with Error. After that the results are compared with the stored set, data is
		/// fetched again without retry, blobs may be registered, and the set is saved.
		/// </summary>
		private async Task<SyncResult> RefreshCollectionInner(bool downloadNew=false, string tagToSync=null, IProgress<DownloadProgress> progress = null)
		{
			var client = QuadeliaClient.Instance;
			
			string requestTagString = tagToSync ?? string.Empty;
			YJTagMap serverTagMap;
			try
			{
				serverTagMap = await PlatformUtils.RetryOperationUntilConditionMet(async () => {
					return await client.ExecuteTask(new GetTagsOp { TagType = TagType, Tag = requestTagString }, 30000);
				}, map => map != null);
			}
			catch (TaskTimeoutException)
			{
				Logger.WriteLine("LibraryImagesCollection failed to refresh, timeout required > 30000");
				return SyncResult.Error;
			}
			
			YJLibraryImageList serverTagList;
			try
			{
				serverTagList = await PlatformUtils.RetryOperationUntilConditionMet(async () => {
					return await client.ExecuteTask(new GetLibraryImagesForTagOp { TagType = TagType, Tag = requestTagString });
				}, list => list != null);
			}
			catch (TaskTimeoutException)
			{
				return SyncResult.Error;
			}
			
			try
			{
				_Semaphore.Wait();
				
				// Both the tags and the image list must match, in order, for the sync to count as
				// unchanged.
				var tagsMatch = ImageTagsMatch(serverTagMap, _ImageSet.Tags);
				var imagesMatch = ImageListsMatch(serverTagList, _ImageSet.ImageList);
				if(tagsMatch && imagesMatch)
				{
					// A pack sync (tagToSync set) reports Updated even when nothing changed, and
					// returns before the download step below.
					return tagToSync != null ? SyncResult.Updated : SyncResult.Unmodified;
				}
			}
			finally
			{
				_Semaphore.Release();
			}
			
			var tagMap = await client.ExecuteTask(new GetTagsOp { TagType = TagType, Tag = requestTagString });
			YJLibraryImageList tagList = null;
			// Only an explicit empty tag selects the full image list. Null, which is what
			// RefreshCollectionAsync passes, and any other tag use the per-tag request.
			if(tagToSync == string.Empty) 
			{
				tagList = await client.ExecuteTask(new GetLibraryImagesOp() );
			}
			else
			{
				tagList = await client.ExecuteTask(new GetLibraryImagesForTagOp { TagType = TagType, Tag = requestTagString });
			}
			
			
			if(downloadNew)
			{
				// Registers both the thumbnail and the full-size blob of each image as permanent
				// sources typed image/png. The commit is awaited before the set is saved.
				var storage = await QuadeliaClient.Instance.NewOpenedStorageContext();
				var commit = await storage.NewBackgroundCommit();
				foreach(var image in tagList.Images)
				{
					if(image.Thumbnail != null)
					{
						storage.Blob.EnsurePermanentBlobSource(image.Thumbnail.Hash, image.Thumbnail.Brl, "image/png");
					}
					if(image.FullSize != null)
					{
						storage.Blob.EnsurePermanentBlobSource(image.FullSize.Hash, image.FullSize.Brl, "image/png");
					}			
				}
				await commit.CommitAndAcknowledgeAsync ();
			}
			
			try
			{
				// Waits without blocking the thread here, since this part runs in async code. The
				// new data replaces the set, which is then written whole to _CollectionPath.
				await _Semaphore.WaitAsync();
				
				if(_ImageSet == null)
				{
					_ImageSet = new ImageSet { Tags = tagMap, ImageList = tagList };
					using(var file = new StreamWriter(_CollectionPath, false))
					{
						var json = JsonUtils.SerializeObject(_ImageSet,false);
						file.Write(json);
					}
				} 
				else 
				{
					
					_ImageSet.Tags = tagMap;
					_ImageSet.ImageList = tagList;
					using(var file = new StreamWriter(_CollectionPath, false))
					{
						var json = JsonUtils.SerializeObject(_ImageSet,false);
						file.Write(json);
					}
				}

			}
			finally
			{
				_Semaphore.Release();
			}

			// Called after the lock is released, so handlers can read the properties without
			// waiting on this call.
			NotifyUpdate();
			
			return SyncResult.Updated;
		}
		
		public async Task BulkDownloadStickerPack(string tag, IProgress<DownloadProgress> progress)
		{
			await Task.Run(async () => await RefreshCollectionInner(true, tag, progress));
		}

		/// <summary>
		/// Returns false and skips NotifyUpdate if anything throws, including the file write.
		/// </summary>
		public bool RemovePackLocal(string productId)
		{
			try
			{
				try
				{
					_Semaphore.Wait();
					YJTagMap tags = _ImageSet.Tags;
					YJLibraryImageList imageList = _ImageSet.ImageList;
					// The new set shares the current Tags and ImageList objects, so Remove changes
					// the live lists even before the write.
					var new_image_set = new ImageSet
					{
						Tags = tags,
						ImageList = imageList
					};
					new_image_set.Remove(productId);
					using(var file = new StreamWriter(_CollectionPath, false))
					{
						var json = JsonUtils.SerializeObject(new_image_set, false);
						file.Write(json);
					}
					_ImageSet = new_image_set;
				}
				finally
				{
					_Semaphore.Release();
				}

				NotifyUpdate();

				return true;
			}
			catch (Exception e)
			{
				Logger.WriteLine("bad " + e);
				return false;
			}
		}
		
		/// <summary>
		/// Compares Names, Chattables and Placeables only. The Type and Tags fields of the map are
		/// not compared.
		/// </summary>
		private static bool ImageTagsMatch(YJTagMap a, YJTagMap b)
		{
			if (a == b)
				return true;
			if (a == null || b == null)
				return false;
			
			if (!DictionariesEqual(a.Names, b.Names))
				return false;
			if (!ListsEqual(a.Chattables, b.Chattables))
				return false;
			if (!ListsEqual(a.Placeables, b.Placeables))
				return false;
			
			return true;
		}
		
		/// <summary>
		/// The comparison is order-sensitive: the same images in a different order count as a
		/// change.
		/// </summary>
		private static bool ImageListsMatch(YJLibraryImageList first, YJLibraryImageList second)
		{
			if (first == second)
				return true;
			if (first == null || second == null)
				return false;
			
			if (first.Images == second.Images)
				return true;
			if (first.Images == null || second.Images == null)
				return false;
			if (first.Images.Count != second.Images.Count)
				return false;
			
			
			var fic = first.Images;
			var sic = second.Images;
			var c = fic.Count;
			for (int i = 0; i < c; i++) 
			{
				var fi = fic[i];
				var si = sic[i];
				
				if (!ImagesMatch(fi, si))
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// Blobs are compared by hash alone, and each nullable field must agree on both value and
		/// null-ness. For example, a Rank of null against a Rank of 0 is a mismatch.
		/// </summary>
		private static bool ImagesMatch(YJLibraryImage a, YJLibraryImage b)
		{
			if (a == b)
				return true;
			if (a == null || b == null)
				return false;
			
			if (a.FullSize != b.FullSize && (a.FullSize == null || b.FullSize == null || !CommonUtils.ByteArraysEqual(a.FullSize.Hash, b.FullSize.Hash)))
				return false;
			if (a.FullSizeHeight.GetValueOrDefault() != b.FullSizeHeight.GetValueOrDefault() || (a.FullSizeHeight == null) != (b.FullSizeHeight == null))
				return false;
			if (a.FullSizeWidth.GetValueOrDefault() != b.FullSizeWidth.GetValueOrDefault() || (a.FullSizeWidth == null) != (b.FullSizeWidth == null))
				return false;
			
			if (a.Name != b.Name)
				return false;
			if (a.Rank.GetValueOrDefault() != b.Rank.GetValueOrDefault() || (a.Rank == null) != (b.Rank == null))
				return false;
			if (!ListsEqual(a.Tags, b.Tags))
				return false;
			if (a.Thumbnail != b.Thumbnail && (a.Thumbnail == null || b.Thumbnail == null || !CommonUtils.ByteArraysEqual(a.Thumbnail.Hash, b.Thumbnail.Hash)))
				return false;
			if (a.Timestamp.GetValueOrDefault() != b.Timestamp.GetValueOrDefault() || (a.Timestamp == null) != (b.Timestamp == null))
				return false;
			if (a.Uuid != b.Uuid)
				return false;
			
			return true;
		}
		
		/// <summary>
		/// With equal counts and every key of first found in second with an equal value, the two
		/// hold the same pairs. Values use the default comparer, and keys use second's own lookup.
		/// </summary>
		public static bool DictionariesEqual<TKey,TValue>(IDictionary<TKey,TValue> first, IDictionary<TKey,TValue> second)
		{
			if (first == second)
				return true;
			if (first == null || second == null)
				return false;
			
			if (first.Count != second.Count)
				return false;
			
			var valueComparer = EqualityComparer<TValue>.Default;
			
			foreach(var kvp in first)
			{
				TValue secondValue;
				if (!second.TryGetValue(kvp.Key, out secondValue))
					return false;
				if (!valueComparer.Equals(kvp.Value, secondValue))
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// Compares element by element in order with ordinal string equality.
		/// </summary>
		public static bool ListsEqual(IList<string> first, IList<string> second)
		{
			if (first == second)
				return true;
			if (first == null || second == null)
				return false;
			
			if (first.Count != second.Count)
				return false;

            var count = first.Count;
			for (int i = 0; i < count; i++)
			{
				if (first[i] != second[i])
					return false;
			}
			return true;
		}
		
		/// <summary>
		/// Sticker and Chattable share the stickers endpoint. An unknown type throws.
		/// </summary>
		private string CollectionEndpoint
		{
			get 
			{
				switch (_CollectionType)
				{
					case CollectionType.Background:
						return "/a/api/0/libraryimages/categories/backgrounds";
					case CollectionType.Sticker:
					case CollectionType.Chattable:
						return "/a/api/0/libraryimages/categories/stickers";
					default:
						throw new InvalidProgramException("LibraryImage collection has no endpoint!");
				}
			}
		}
		
		/// <summary>
		/// Both sticker types send "Sticker", so they fetch the same server data. They differ
		/// locally in their default packs and their recent list.
		/// </summary>
		private string TagType
		{
			get
			{
				switch (_CollectionType)
				{
					case CollectionType.Background:
						return "Background";
					case CollectionType.Sticker:
					case CollectionType.Chattable:
						return "Sticker";
					default:
						throw new InvalidProgramException("Missing a TagType");
				}
			}
		}
		
		/// <summary>
		/// Each value maps to a JSON file in GetJsonPath.
		/// </summary>
		public enum CustomStickerCategories
		{
			CustomSticker,
			RecentChattableSticker,
			RecentPlaceableSticker,
		}
		
		/// <summary>
		/// The serialized form of a collection file, holding the tag map and the image list under
		/// the keys Tags and ImageList.
		/// </summary>
		private class ImageSet
		{
			[DataMember(Name = "Tags")]
			public YJTagMap Tags;
			
			[DataMember(Name = "ImageList")]
			public YJLibraryImageList ImageList;
			
			public static ImageSet Empty
			{
				// Returns new lists on each call, so adding defaults to one set never touches
				// another.
				get { return new ImageSet { Tags = new YJTagMap { Chattables = new List<string>(), Placeables= new List<string>(), Names = new Dictionary<string, string>(), Type= "", Tags = new List<string>()}, ImageList = new YJLibraryImageList { Images = new List<YJLibraryImage>() }}; }
			}

			public bool IsEmpty()
			{
				return ImageList.Images.Count == 0;
			}

			/// <summary>
			/// Removes the first occurrence of the id from the three tag lists. Images and Names
			/// are left unchanged.
			/// </summary>
			public void Remove(string productId)
			{
				Tags.Chattables.Remove(productId);
				Tags.Placeables.Remove(productId);
				Tags.Tags.Remove(productId);
			}

			/// <summary>
			/// Adds the id to all three lists without checking for duplicates, so calling it twice
			/// adds it twice.
			/// </summary>
			public void Add(string productId)
			{
				Tags.Chattables.Add(productId);
				Tags.Placeables.Add(productId);
				Tags.Tags.Add(productId);
			}
		}
	}
}
