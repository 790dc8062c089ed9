/*
 * Resolves slash-separated paths to Box items and wraps a few Box REST calls. GetFolderItem splits
 * the path, looks up the longest prefix held in a shared static cache of path-to-folder-id
 * entries, then walks the remaining segments by paging each folder's listing through GetFolder and
 * ListFolder, caching every folder it passes. Each request's finished task goes through
 * MapException, which returns a successful response or throws one of the cloud exception types.
 * Bodies become objects through CloudSerializer.
 */
using System;
using System.Net;
using System.Threading;
using System.Net.Http;
using System.Net.Http.Headers;
using Newtonsoft.Json;
using System.Runtime.Serialization;
using System.IO;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Threading.Tasks;
using Core.CloudStorage;
using Gartevia;
using Core.CloudStorage.Box;

namespace Core.CloudStorage.Box {
	/// <summary>
	/// Fields of the Box current-user reply, matched by JSON name; GetAvailableQuota requests only
	/// space_amount and space_used, so the other members keep their defaults there.
	/// </summary>
	[DataContract]
	public class CurrentUserInfo
	{
		[DataMember( Name = "type" )]
		public string Type;
		[DataMember( Name = "id" )]
		public string Id;
		[DataMember( Name = "name" )]
		public string Name;
		[DataMember( Name = "login" )]
		public string Login;
		[DataMember( Name = "created_at" )]
		public string CreatedAt;
		[DataMember( Name = "modified_at" )]
		public string ModifiedAt;
		[DataMember( Name = "language" )]
		public string Language;
		[DataMember( Name = "space_amount" )]
		public long SpaceAmount;
		[DataMember( Name = "space_used" )]
		public long SpaceUsed;
		[DataMember( Name = "max_upload_size" )]
		public long MaxUploadSize;
		[DataMember( Name = "status" )]
		public string Status;
		[DataMember( Name = "job_title" )]
		public string JobTitle;
		[DataMember( Name = "phone" )]
		public string Phone;
		[DataMember( Name = "address" )]
		public string Address;
		[DataMember( Name = "avatar_url" )]
		public string AvatarUrl;
	}

	public static class BoxHelper
	{
		/// <summary>
		/// Guards only the count check and map replacement in AddCachedFolderItem, so two callers
		/// cannot trim at once; lookups and AddOrUpdate run without it.
		/// </summary>
		static object BoxFolderIdCachedMap_LockObject = new object();
		/// <summary>
		/// Every Id assignment, the constructor's included, refreshes Timestamp, so the trim keeps
		/// the most recently written entries; lookups do not refresh it.
		/// </summary>
		class BoxFolderIdCachedCachedItem {
			private string _Id;

			public BoxFolderIdCachedCachedItem(string id)
			{
				Id = id;
			}

			public string Id
			{
				get
				{
					return _Id;
				}
				set
				{
					_Id = value;
					Touch();
				}
			}

			public long Timestamp;

			public void Touch()
			{
				Timestamp = DateTime.Now.Ticks;
			}

			public BoxFolderIdCachedCachedItem SetNewId(string id)
			{
				Id = id;
				return this;
			}

		}

		/// <summary>
		/// Maps a slash-joined path with no leading slash, such as "a/b", to a Box folder id; the
		/// key is the path text alone.
		/// </summary>
		static ConcurrentDictionary<string, BoxFolderIdCachedCachedItem> BoxFolderIdCachedMap = new ConcurrentDictionary<string, BoxFolderIdCachedCachedItem>();

		/// <summary>
		/// Pages through folder_id's listing 100 items at a time until an item with the given name
		/// turns up, file or folder. count starts at 1 so the first page is always fetched, then
		/// follows TotalCount: a total of 250 gives offsets 0, 100 and 200. Returns null when no
		/// page matches.
		/// </summary>
		public static async Task<BoxFolderItem> GetFolder( CancellationToken cancellationToken, LDCloudConfig config, string folder_id, string file )
		{
			int count = 1;
			for ( int offset = 0; offset < count; offset += 100 )
			{
				var res = await BoxHelperBase.ListFolder( cancellationToken, config, folder_id, offset, 100 );

				// total count might have changed
				count = res.TotalCount;

				var folder = res.FindItemByName( file );
				if ( folder != null )
					return folder;
			}
			return null;
		}

		public static string FindCachedFolderItem( string path )
		{
			BoxFolderIdCachedCachedItem ci = null;
			if ( BoxFolderIdCachedMap.TryGetValue( path, out ci ) )
			{
				return ci.Id;
			}

			return null;
		}

		/// <summary>
		/// Inserts the path or overwrites its id in place through SetNewId, then, once the map
		/// holds more than 200 entries, swaps in a new map of the 50 newest; the 201st distinct
		/// path triggers that trim.
		/// </summary>
		public static void AddCachedFolderItem( string path, string folder_id )
		{
			BoxFolderIdCachedMap.AddOrUpdate( path, new BoxFolderIdCachedCachedItem( folder_id ), ( p,pair ) => pair.SetNewId( folder_id ) );

			lock ( BoxFolderIdCachedMap_LockObject )
			{
				if ( BoxFolderIdCachedMap.Count > 200 )
				{
					BoxFolderIdCachedMap = new ConcurrentDictionary<string, BoxFolderIdCachedCachedItem>( ( from item in BoxFolderIdCachedMap
																											orderby item.Value.Timestamp descending
																											select item ).Take( 50 ) );
				}
			}
		}

		/// <summary>
		/// Joins count elements from start_index with '/'; for ["", "a", "b"] with 1 and 2 the key
		/// is "a/b".
		/// </summary>
		public static bool TryGetCachedFolderItem( string[] pathlist, int start_index, int count, out string folder_id)
		{
			string path = string.Join("/", pathlist, start_index, count);
			folder_id = FindCachedFolderItem( path );
			return folder_id != null;
		}

		public static void AddCachedFolderItem( string[] pathlist, int start_index, int count, string folder_id )
		{
			string path = string.Join("/", pathlist, start_index, count);
			AddCachedFolderItem( path, folder_id );
		}

		/// <summary>
		/// Empty segments, from a leading, doubled or trailing slash, are skipped, so "/a/b" and
		/// "a/b" resolve alike. An unknown segment throws MissingException; a non-folder before the
		/// last index throws PermanentException.
		/// </summary>
		public static async Task<BoxFolderItem> GetFolderItem( CancellationToken cancellationToken, LDCloudConfig config, string path )
		{
			string[] split = path.Split( new char[] { '/' } );

			// A leading slash leaves an empty first element; skipping it keeps cache keys free of
			// a leading slash.
			int start_path = string.IsNullOrEmpty( split[0] ) ? 1 : 0;

			int start_index = start_path;

			// result folder_id
			string folder_id = null;

			// result FolderItem object
			BoxFolderItem folderItem = null;

			int maxEnd = split.Length;

			// Tries prefixes longest first. For "/a/b/c" the split is ["", "a", "b", "c"] and the
			// keys tried are "a/b/c", "a/b", "a", then the empty key; a hit on "a/b" stops with
			// maxEnd 3. With no hit, maxEnd ends one below start_index.
			while ( maxEnd >= start_index )
			{
				if ( BoxHelper.TryGetCachedFolderItem( split, start_index, maxEnd - start_index, out folder_id ) )
				{
					break;
				}

				maxEnd--;
			}

			if ( folder_id != null )
			{
				Console.Error.WriteLine("Cache hit! {0}", folder_id);
				// Resolution resumes right after the cached prefix, whose segments are not fetched
				// again; the cached folder stands for the path until a later segment is fetched.
				start_index = maxEnd;
				// If the whole path was cached, this stub with only Type and Id set is what the
				// caller gets back.
				folderItem = new BoxFolderItem { Type = "folder", Id = folder_id };
			}

			// "0" is the id of a Box user's root folder, so an uncached walk starts there.
			if ( folder_id == null )
				folder_id = "0";

			int i = start_index;
			while ( i < split.Length )
			{
				if ( !string.IsNullOrEmpty( split[i] ) )
				{
					BoxFolderItem rt = await BoxHelper.GetFolder( cancellationToken, config, folder_id, split[i] );
					if ( rt == null )
						throw new MissingException( "folder missing", null );

					// With a trailing slash the last index holds an empty segment, so "/a/f/"
					// throws here when f is a file.
					if (i != split.Length -1 && rt.IsFolder == false)
						throw new PermanentException( "bad path hierarchy", null );

					if ( rt.IsFolder )
					{
						// The key runs from start_path, not start_index, so after resuming from
						// cached "a/b" the folder c is stored under the full key "a/b/c".
						BoxHelper.AddCachedFolderItem(split, start_path, (i-start_path+1), rt.Id );
					}

					folderItem = rt;
					folder_id = folderItem.Id;
				}
				++ i;
			}

			// Reached when nothing was fetched or cached, for a path with no segments.
			if ( folderItem == null )
				return BoxFolderItem.getRootFolder();
			else
				return folderItem;
		}

	}

	/// <summary>
	/// Each method sends one Box request with the config's access token as a bearer header.
	/// </summary>
	public static class BoxHelperBase
	{
		/// <summary>
		/// Turns a finished send into its response or a typed exception. Callers can retry
		/// NetworkException and TokenExpiredException, which derive from TemporaryException, and
		/// give up on PermanentException. A WebException or HttpRequestException failure (no
		/// connection) becomes NetworkException; any other fault is rethrown as it is.
		/// </summary>
		public static HttpResponseMessage MapException( string path, Task<HttpResponseMessage> rt ) {
			if ( rt.Exception != null )
			{
				if ( rt.Exception.InnerException is WebException || rt.Exception.InnerException is HttpRequestException )
					throw new NetworkException( string.Format( "network access failed for box {0}", path ), rt.Exception.InnerException, null );
				else
					throw rt.Exception.InnerException; // unknown
			}

			// A canceled send has a null Exception, so reading Result throws an AggregateException
			// wrapping the cancellation instead of a mapped type.
			HttpResponseMessage msg = rt.Result;

			if ( msg.IsSuccessStatusCode )
				return msg;

			string message = msg.ReasonPhrase;
			// The body is read only to enrich the message; if reading fails, the failure is logged
			// and the reason phrase stands alone.
			try
			{
				message = message + ": " + msg.Content.ReadAsStringAsync().Result;
			} catch (Exception e) {
				Logger.WriteLine( "There was a problem when reading as string the reply content, {0}", e );
			}

			switch (msg.StatusCode)
			{
				case HttpStatusCode.BadRequest: // 400
					// some box error, or the request is malformed 
					throw new PermanentException( "bad request for box " + path + ": " + message, null );
				case HttpStatusCode.Unauthorized: // 401
					// auth token issue, generate a new one
					throw new TokenExpiredException( "token expired for box " + path + ": " + message, null );
				case HttpStatusCode.Forbidden: // 403
					// probably the account is banned, or quota number of files reached
					throw new PermanentAccountException( "forbidden for box " + path + ": " + message, null );
				case HttpStatusCode.NotFound: // 404
					// folder_id missing? maybe another client deleted it
					throw new MissingException( "file not found " + path + ": " + message, null );
				case HttpStatusCode.MethodNotAllowed: // 405
					// box error
					throw new PermanentException( "invalid method " + path + ": " + message, null );
				case HttpStatusCode.Conflict: // 409
					// another client touched the folder tree?
					throw new PermanentException( "conflict " + path + ": " + message, null );
				case HttpStatusCode.PreconditionFailed: // 412
					// we asked for a folder update when no update was available
					throw new PermanentException( "precondition_failed " + path + ": " + message, null );
				// 429 is mapped as retryable.
				case HttpStatusCode.TooManyRequests: // rate_limit_exceeded
					// box is angry, slow down
					throw new NetworkException( "rate limited " + path + ": " + message, null );
				case HttpStatusCode.InternalServerError: // 500
					// box is broken, try again later
					throw new NetworkException( "box internal server error " + path + ": " + message, null );
				// OutOfSpaceException derives from TemporaryException, unlike the types thrown for
				// 403 and 404, which derive from PermanentException.
				case HttpStatusCode.InsufficientStorage:
					// box says we are out of space
					throw new OutOfSpaceException( "user out of space " + path + ": " + message, null );
				// Statuses not listed above, such as 502 or 503, end up here as
				// PermanentException.
				default:
					throw new PermanentException( "box unknown error " + msg.StatusCode + " " + path + ": " + message, null );
			}
		}

		/// <summary>
		/// Serializes to a folder-creation body of the form {"name": ..., "parent": {"id": ...}}.
		/// </summary>
		[DataContract]
		private class BoxRequest_CreateFolder
		{
			[DataMember( Name = "name" )]
			public string Name;
			[DataMember( Name = "parent" )]
			public BoxRequest_CreateFolder_Parent Parent;

			[DataContract]
			public class BoxRequest_CreateFolder_Parent
			{
				[DataMember( Name = "id" )]
				public string Id;
			}
		}

		static DateTime NextTokenExpireTime = DateTime.Now;

		/// <summary>
		/// With offset 100 and limit 100 the request is
		/// .../folders/{folder_id}/items?offset=100&amp;limit=100. The body is buffered into a byte
		/// array so the request and response are disposed before BoxFolderItems is deserialized
		/// from memory.
		/// </summary>
		public static async Task<BoxFolderItems> ListFolder( CancellationToken cancellationToken, LDCloudConfig config, string folder_id, int offset, int limit )
		{
			Dictionary<string, string> query_fields = new Dictionary<string, string>();
			query_fields.Add( "offset", offset.ToString() );
			query_fields.Add( "limit", limit.ToString() );

			UriBuilder builder = new UriBuilder( string.Format( "https://api.box.com/2.0/folders/{0}/items", folder_id ) )
			{
				Query = string.Join( "&", from p in query_fields select p.Key + "=" + p.Value )
			};

			HttpRequestMessage req = new HttpRequestMessage( HttpMethod.Get, builder.ToString() );
			req.Headers.Authorization = new AuthenticationHeaderValue( "Bearer", config.AccessToken );

			// ContinueWith runs MapException whether the send faulted or not; an exception it
			// throws faults the continuation and surfaces at this await.
			HttpResponseMessage msg = await StallableHttp.Client.SendAsync( req, HttpCompletionOption.ResponseContentRead, cancellationToken ).ContinueWith( t => MapException( string.Format( "folder_id: {0}", folder_id ), t ) );

			byte[] buf = await msg.Content.ReadAsByteArrayAsync();
			req.Dispose();
			msg.Dispose();

			using ( var response = new MemoryStream( buf ) )
			{
				return CloudSerializer.JsonDeserialize<BoxFolderItems>( response );
			}
		}

		/// <summary>
		/// Returns the send task itself; the default completion option reads the whole content
		/// before it completes, and neither request nor response is disposed here.
		/// </summary>
		public static Task<HttpResponseMessage> GetFileContent( CancellationToken cancellationToken, LDCloudConfig config, string file_id )
		{
			Uri uri = new Uri( string.Format( "https://api.box.com/2.0/files/{0}/content", file_id ) );
			HttpRequestMessage req = new HttpRequestMessage( HttpMethod.Get, uri );
			req.Headers.Authorization = new AuthenticationHeaderValue( "Bearer", config.AccessToken );

			return StallableHttp.Client.SendAsync( req, cancellationToken ).ContinueWith( t => MapException( string.Format( "https://api.box.com/2.0/files/{0}/content", file_id ), t ) );
		}

		/// <summary>
		/// Requests only the folder's shared_link field and builds a Uri from its Url; this call
		/// takes no cancellation token.
		/// </summary>
		public static async Task<Uri> GetSharedFolderUrl( LDCloudConfig config, string folderId )
		{
			var uriString = string.Format( "https://api.box.com/2.0/folders/{0}?fields=shared_link", folderId );
			var uri = new Uri( uriString );
			HttpRequestMessage req = new HttpRequestMessage( HttpMethod.Get, uri );
			req.Headers.Authorization = new AuthenticationHeaderValue( "Bearer", config.AccessToken );

			var msg = await StallableHttp.Client.SendAsync( req, HttpCompletionOption.ResponseHeadersRead ).ContinueWith( t => MapException( uriString, t ) );

			var folderObject = CloudSerializer.JsonDeserialize<BoxFolder>( await msg.Content.ReadAsStreamAsync() );
			return new Uri( folderObject.SharedLink.Url );
		}

		/// <summary>
		/// Requests only space_amount and space_used and returns them with space_amount as the
		/// available space.
		/// </summary>
		public static async  Task<CloudQuota> GetAvailableQuota( LDCloudConfig config, CancellationToken ct )
		{
			var uriString = "https://api.box.com/2.0/users/me?fields=space_amount,space_used";
			var uri = new Uri( uriString );

			HttpRequestMessage req = new HttpRequestMessage( HttpMethod.Get, uri );
			req.Headers.Authorization = new AuthenticationHeaderValue( "Bearer", config.AccessToken );

			var msg = await StallableHttp.Client.SendAsync( req, HttpCompletionOption.ResponseHeadersRead ).ContinueWith( t => MapException( uriString, t ) );

			var currentUserInfo = CloudSerializer.JsonDeserialize<CurrentUserInfo>( await msg.Content.ReadAsStreamAsync() );

			return new CloudQuota( currentUserInfo.SpaceAmount, currentUserInfo.SpaceUsed );
		}
	}



}
