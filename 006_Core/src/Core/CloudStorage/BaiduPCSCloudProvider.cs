/*
 * Talks to the Baidu PCS REST file service to read the storage quota, list folders and open
 * downloads, all by GET requests whose query strings are built from key/value pairs with
 * URL-encoded values. Each request goes through a shared HttpClient and is piped through
 * MapException with ContinueWith, so a caller gets either a success response or a typed exception
 * chosen from the HTTP status and the Baidu error code. The nested DataContract classes are the
 * JSON shapes that replies are deserialized into. The two public listing wrappers catch
 * TokenExpiredException, ask the server to refresh the token for Configuration, and rethrow, so
 * the caller has to retry.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Runtime.Serialization;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Core.CloudStorage.BaiduPCS;
using Core.Utilities.Chunks;
using Gartevia;
namespace Core.CloudStorage
{
	public class BaiduPCSCloudProvider : ICloudRestore
	{
		public BaiduPCSCloudProvider(LDCloudConfig config)
		{
			Configuration = config;
		}


		/// <summary>
		/// JSON body of the quota "info" reply: the total allowance and the amount already used,
		/// both as longs.
		/// </summary>
		[DataContract]
		public class BaiduQuota
		{
			[DataMember(Name = "quota")]
			public long Quota;
			[DataMember(Name = "used")]
			public long Used;
		}

		/// <summary>
		/// Sends one GET with method=info and turns the reply into a CloudQuota of free space and
		/// total space.
		/// </summary>
		public async Task<CloudQuota> GetAvailableQuota(CancellationToken ct)
		{
			const string url = "https://pcs.baidu.com/rest/2.0/pcs/quota";
			var parameters = new List<KeyValuePair<string, string>>();
			parameters.Add(new KeyValuePair<string, string>("method", "info"));

			// Only the values are URL-encoded; keys are joined as written, so they must already be
			// query-safe.
			string path = url + "?" + string.Join("&", from p in parameters select p.Key + "=" + WebUtility.UrlEncode(p.Value));

			var req = new HttpRequestMessage(HttpMethod.Get, path);

			// ContinueWith runs MapException whether the send succeeded, failed or faulted, so a
			// non-success status becomes an exception before the body is read; the base url, not
			// the full query, is what appears in error messages.
			HttpResponseMessage rsp = await HttpClientTimeout.Instance.RetryHttpClient.SendAsync(req, ct)
				.ContinueWith(t => MapException(url, t));
			BaiduQuota resp = JsonUtils.DeserializeObject<BaiduQuota>(await rsp.Content.ReadAsStreamAsync());
			// Free space is quota minus used: a reply of quota 100 and used 30 gives
			// CloudQuota(70, 100).
			return new CloudQuota(resp.Quota - resp.Used, resp.Quota);
		}
		/// <summary>
		/// Set only by the constructor because the setter is private; the listing wrappers pass it
		/// when asking for a token refresh.
		/// </summary>
		public LDCloudConfig Configuration
		{
			get;
			private set;
		}

		/// <summary>
		/// Shareable links are not offered, and GetShareableUrlForPath returns null whatever its
		/// arguments.
		/// </summary>
		public bool SupportsShareableUrlForPath()
		{
			return false;
		}

		public async Task<Uri> GetShareableUrlForPath(string path, string Container = null, string SpecifiedId = null, string Tag = null, string mimeType = null)
		{
			return null;
		}

		/// <summary>
		/// Turns a finished send task into either its successful response or a thrown exception; it
		/// never returns a non-success response.
		/// </summary>
		public static HttpResponseMessage MapException(string path, Task<HttpResponseMessage> rt)
		{

			// A failed send has no response to inspect. A WebException or HttpRequestException
			// becomes a NetworkException, and any other inner exception is rethrown as it is.
			if (rt.Exception != null)
			{
				if (rt.Exception.InnerException is WebException || rt.Exception.InnerException is HttpRequestException)
					throw new NetworkException(String.Format("network access failed for onedrive {0}", path), rt.Exception.InnerException);
				throw rt.Exception.InnerException;
			}
			// Reached only when the task did not fault, so reading Result here does not raise the
			// send error.
			var response = rt.Result;
			if (response.IsSuccessStatusCode) return response;
			int baidu_error = 0;
			BaiduPCSError error = null;
			try {
				// The error body is read synchronously; if it cannot be parsed the message is
				// logged and error stays null, leaving only the reason phrase and a Baidu code of
				// 0.
				error = JsonUtils.DeserializeObject<BaiduPCSError>(response.Content.ReadAsStreamAsync().Result);
			} catch (Exception e) {
				Console.WriteLine (e.Message);
			}
			String message = response.ReasonPhrase;
			if (error != null && error.Message != null)
			{
				message += "(" + error.Message + ")";
			}
			if (error != null) {
				baidu_error = error.Code;
			}
			// The lookup key packs the HTTP status above the Baidu code: status 403 with code
			// 31044 gives 403 * 100000 + 31044 = 40331044, which maps to PermanentAccountException
			// "user is not authorized".
			int error_num = (int)response.StatusCode * 100000 + baidu_error;
			MapResponseToException(path, error_num, message);
			// When a Baidu code was present and the combined key matched nothing, the lookup is
			// tried again with the status part alone, for example 40300000 from a 403.
			if (baidu_error != 0)
			{
				error_num = error_num - baidu_error;
				MapResponseToException(path, error_num, message);
			}
			// Reached only when neither lookup threw, so any unrecognised failure ends as a
			// PermanentException carrying the numeric status.
			throw new PermanentException("Baidu PCS unknown error " + ((int)response.StatusCode) + " " + path + ": " + message);
		}

		/// <summary>
		/// Throws the exception for a known combined key and returns normally for any other value.
		/// The cases are split over five switch statements, but because every case throws they act
		/// as one lookup table. The exception type sets how callers react: NetworkException,
		/// PermanentException, PermanentAccountException, OutOfSpaceException or MissingException.
		/// </summary>
		private static void MapResponseToException(string path, int error_num, string message)
		{
			switch (error_num)
			{
				case 50331067:
					throw new NetworkException("file deal failed " + path + ": " + message);
				case 50331068:
					throw new NetworkException("file create failed " + path + ": " + message);
				case 50331069:
					throw new NetworkException("file copy failed " + path + ": " + message);
				case 50331070:
					throw new NetworkException("file delete failed " + path + ": " + message);
				case 50331071:
					throw new NetworkException("get file meta failed " + path + ": " + message);
				case 50331072:
					throw new NetworkException("file move failed " + path + ": " + message);
				case 50331073:
					throw new NetworkException("file rename failed " + path + ": " + message);
				case 50331081:
					throw new PermanentException("superfile create failed " + path + ": " + message);
				case 50331082:
					throw new PermanentException("superfile block list is empty " + path + ": " + message);
				case 50331083:
					throw new PermanentException("superfile update failed " + path + ": " + message);
			}
			switch (error_num)
			{
				case 40331041:
					throw new NetworkException("bduss is invalid " + path + ": " + message);
				case 40331042:
					throw new PermanentAccountException("user is not login " + path + ": " + message);
				case 40331043:
					throw new PermanentAccountException("user is not active " + path + ": " + message);
				case 40331044:
					throw new PermanentAccountException("user is not authorized " + path + ": " + message);
				case 40331045:
					throw new PermanentAccountException("user not exists " + path + ": " + message);
				case 40331046:
					throw new PermanentAccountException("user already exists " + path + ": " + message);
				case 50331212:
					throw new NetworkException("service unavailable " + path + ": " + message);
				case 50331213:
					throw new NetworkException("service unavailable, failed to retry " + path + ": " + message);
				case 50331214:
					throw new NetworkException("put object data error " + path + ": " + message);
				case 50331215:
					throw new NetworkException("put object meta error " + path + ": " + message);
				case 50331216:
					throw new NetworkException("get object data error " + path + ": " + message);
				case 50331217:
					throw new NetworkException("get object meta error " + path + ": " + message);
			}
			switch (error_num)
			{
				case 50331001:
					throw new NetworkException("db query error " + path + ": " + message);
				case 50331002:
					throw new NetworkException("db connect error " + path + ": " + message);
				case 50331003:
					throw new NetworkException("db result set is empty " + path + ": " + message);
				case 50331021:
					throw new NetworkException("network error " + path + ": " + message);
				case 50331022:
					throw new NetworkException("can not access server " + path + ": " + message);
				case 50331025:
					throw new NetworkException("bcs error " + path + ": " + message);
				case 40031061:
					throw new NetworkException("file already exists " + path + ": " + message);
				case 40031062:
					throw new NetworkException("file name is invalid " + path + ": " + message);
				case 40031063:
					throw new NetworkException("file parent path does not exist " + path + ": " + message);
				case 40031065:
					throw new NetworkException("directory is full " + path + ": " + message);
				case 50331101:
					throw new NetworkException("tag internal error " + path + ": " + message);
				case 50331102:
					throw new NetworkException("tag param error " + path + ": " + message);
				case 50331103:
					throw new NetworkException("tag database error " + path + ": " + message);
				case 40331110:
					throw new NetworkException("access denied to set quota " + path + ": " + message);
				case 40331113:
					throw new OutOfSpaceException("the quota is bigger than one of its parent directorys" + path + ": " + message);
				case 40331114:
					throw new OutOfSpaceException("the quota is smaller than one of its sub directorys " + path + ": " + message);
				case 40031201:
					throw new PermanentException("signature error " + path + ": " + message);
				case 40031203:
					throw new NetworkException("acl put error " + path + ": " + message);
				case 40031204:
					throw new NetworkException("acl query error " + path + ": " + message);
				case 40031205:
					throw new NetworkException("acl get error " + path + ": " + message);
				case 40431206:
					throw new NetworkException("acl get error " + path + ": " + message);
				case 40431207:
					throw new NetworkException("bucket already exists " + path + ": " + message);
				case 40431208:
					throw new PermanentException("bad request " + path + ": " + message);
				case 40331218:
					throw new NetworkException("storage exceed limit " + path + ": " + message);
				case 40331219:
					throw new NetworkException("request exceed limit " + path + ": " + message);
				case 40331220:
					throw new NetworkException("transfer exceed limit " + path + ": " + message);
			}
			switch (error_num)
			{
				case 40300004:
					throw new PermanentAccountException("No permission to do this operation " + path + ": " + message);
				case 40300005:
					throw new NetworkException("Unauthorized client IP address " + path + ": " + message);
				case 40031023:
					throw new PermanentException("param error " + path + ": " + message);
				case 40031024:
					throw new PermanentException("app id is empty " + path + ": " + message);
				case 40331064:
					throw new NetworkException("file is not authorized " + path + ": " + message);
				case 40331066:
					throw new NetworkException("file does not exist " + path + ": " + message);
				case 40031111:
					throw new PermanentException("quota only sopport 2 level directories " + path + ": " + message);
				case 40031112:
					throw new OutOfSpaceException("exceed quota " + path + ": " + message);
				case 50031298:
					throw new NetworkException("the value of KEY[VALUE] in pcs response headers is invalid " + path + ": " + message);
				case 50031299:
					throw new NetworkException("no KEY in pcs response headers " + path + ": " + message);
			}
			switch (error_num)
			{
				case 40000003:
					throw new PermanentException("Unsupported open api " + path + ": " + message);
				case 50331141:
					throw new NetworkException("thumbnail failed, internal error " + path + ": " + message);
				case 40100110:
					throw new PermanentException("Access token invalid or no longer valid " + path + ": " + message);
				case 40431079:
					throw new NetworkException("File md5 not found, you should use upload API to upload the whole file. " + path + ": " + message);
				case 40431202:
					throw new MissingException("object not exists " + path + ": " + message);
				case 50031209:
					throw new NetworkException("baidubs internal error " + path + ": " + message);
				case 50131210:
					throw new PermanentException("not implement " + path + ": " + message);
				case 40331211:
					throw new PermanentAccountException("access denied " + path + ": " + message);
			}
		}


		/// <summary>
		/// JSON body of a "list" reply: the entries and a request id, which GetFolderItems reads as
		/// 0 when no id came back.
		/// </summary>
		[DataContract]
		public class BaiduDirectoryInfo
		{
			[DataMember(Name = "List")]
			public List<BaiduFileMeta> BaiduList;
			[DataMember(Name = "Request_id")]
			public long RequestId;
		}

		/// <summary>
		/// One listing entry. IsDir separates folders from files, and Block_list feeds the
		/// estimated size and the MD5 field.
		/// </summary>
		[DataContract]
		public class BaiduFileMeta
		{
			[DataMember(Name = "Fs_id")]
			public long FileId;
			[DataMember(Name = "Path")]
			public string Path;
			[DataMember(Name = "Ctime")]
			public long Ctime;
			[DataMember(Name = "Mtime")]
			public long Mtime;
			[DataMember(Name = "Block_list")]
			public List<String> BlockList;
			[DataMember(Name = "Isdir")]
			public bool IsDir;
		}
		/// <summary>
		/// Returns the Identifier, which is the full server path, of the first entry in the fixed
		/// app-data folder.
		/// </summary>
		public async Task<string> GetBaseDirectory(CancellationToken ct)
		{
			try {
				var files = await GetFolderItems(ct, "/我的应用数据/apps/Omlet/data/");

				// The listing is sorted by time in ascending order, so this is the oldest entry;
				// an empty folder makes First throw InvalidOperationException.
				return files.First ().Identifier.ToString();
			} catch (TokenExpiredException) {
				SharedBaiduPCSUtil.RequestServerToRefreshToken (Configuration);
				throw;
			}
		}

		/// <summary>
		/// Lists one server folder, sorted by time in ascending order, and maps each entry to a
		/// CloudFileInfo.
		/// </summary>
		public async Task<List<CloudFileInfo>> GetFolderItems(CancellationToken ct, string path)
		{
			const string url = "https://pcs.baidu.com/rest/2.0/pcs/file";

			var parameters = new List<KeyValuePair<string, string>>();
			parameters.Add(new KeyValuePair<string, string>("method", "list"));
			parameters.Add(new KeyValuePair<string, string>("path", path));
			parameters.Add(new KeyValuePair<string, string>("by", "time"));
			parameters.Add(new KeyValuePair<string, string>("order", "asc"));
			string request_path = url + "?" + string.Join("&", from p in parameters select p.Key + "=" + WebUtility.UrlEncode(p.Value));

			var req = new HttpRequestMessage(HttpMethod.Get, request_path);

			HttpResponseMessage rsp = await HttpClientTimeout.Instance.RetryHttpClient.SendAsync(req, ct)
				.ContinueWith(t => MapException(url, t));
			BaiduDirectoryInfo resp = JsonUtils.DeserializeObject<BaiduDirectoryInfo>(await rsp.Content.ReadAsStreamAsync());

			// A request id of 0 is read as a reply with no listing, so an empty list is returned
			// without touching BaiduList.
			if (resp.RequestId == 0)
			{
				return new List<CloudFileInfo>();
			}
			var ret = new List<CloudFileInfo>();
			foreach (var file in resp.BaiduList)
			{
				CloudFileInfo info = new CloudFileInfo()
				{
					Identifier = file.Path,
					UniqueReleventPath = file.Path.Substring(8),
					IsDirectory = file.IsDir,
					Size = !file.IsDir ? file.BlockList.Count * OutChunk.KChunkSize : -1,
					Created = CloudFileInfo.ParseBaiduTimeStamp(file.Ctime),
					LastModified = CloudFileInfo.ParseBaiduTimeStamp(file.Mtime),
					MD5 = !file.IsDir && file.BlockList.Count > 0 ? file.BlockList[0] : null
				};
				ret.Add(info);
			}

			return ret;
		}

		public async Task<List<CloudFileInfo>> ListDirectory(string directory, CancellationToken ct)
		{
			try {
				// Same token-refresh-and-rethrow handling as GetBaseDirectory, around a plain
				// folder listing.
				return await GetFolderItems(ct, directory);
			} catch (TokenExpiredException) {
				SharedBaiduPCSUtil.RequestServerToRefreshToken (Configuration);
				throw;
			}
		}


		/// <summary>
		/// Starts a download of the file at the given server path and returns the raw response,
		/// whose content stream the caller reads.
		/// </summary>
		public async Task<HttpResponseMessage> GetContentAsync(string fileId, CancellationToken ct)
		{
			string url = "https://pcs.baidu.com/rest/2.0/pcs/file";

			var parameters = new List<KeyValuePair<string, string>>();
			parameters.Add(new KeyValuePair<string, string>("method", "download"));
			parameters.Add(new KeyValuePair<string, string>("path", fileId));
			string path = url + "?" + string.Join("&", from p in parameters select p.Key + "=" + WebUtility.UrlEncode(p.Value));

			var req = new HttpRequestMessage(HttpMethod.Get, path);
			// Uses DownloadHttpClient instead of RetryHttpClient, and passes fileId to
			// MapException so errors name the file, not the endpoint.
			return await HttpClientTimeout.Instance.DownloadHttpClient.SendAsync(req, ct)
				.ContinueWith(t => MapException(fileId, t));
		}
	}
}
