/*
 * Calls the OneDrive Live v5.0 REST API to list a folder's files, fetch a file's content, read a
 * folder's shared link and read the storage quota, each sent through StallableHttp.Client with the
 * access token as a Bearer header. Every send is continued with MapException, which hands back a
 * successful response or turns transport faults and HTTP error statuses into the program's own
 * exception types. Response bodies are decoded with DataContractJsonSerializer into data-contract
 * types.
 */
using System;
using System.Net;
using System.Net.Http;
using System.Web;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Collections.Generic;
using Gartevia;
using Core;
using Core.Html;
using Core.Protocol;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Json;

namespace Core.CloudStorage.OneDrive
{
    public static class OneDriveHelperBase
    {
        /// <summary>
        /// Contract for a folder-creation body: a "name" member, plus a nested contract whose only
        /// member is "id".
        /// </summary>
        [DataContract]
        class OneDriveRequest_CreateFolder
        {
            [DataMember(Name="name")]
            public string Name;

            [DataContract]
            public class OneDriveRequest_CreateFolder_Parent
            {
                [DataMember(Name="id")]
                public string Id;
            }
        }

        /// <summary>
        /// Quota response contract; GetQuotaStatus divides both values by 1024 before building a
        /// CloudQuota.
        /// </summary>
        [DataContract]
        class OneDriveRequest_Quota
        {
            [DataMember(Name="quota")]
            public long Quota;

            [DataMember(Name="available")]
            public long Available;
        }

        /// <summary>
        /// Takes a finished send task and returns its response only when the status is a success;
        /// every other outcome throws, and path is used only to label messages.
        /// </summary>
        public static HttpResponseMessage MapException(string path, Task<HttpResponseMessage> rt)
        {
            // A faulted task is rethrown as its inner exception; only a WebException or
            // HttpRequestException is wrapped as NetworkException, with the path for context.
            if (rt.Exception != null) {
                if (rt.Exception.InnerException is WebException || rt.Exception.InnerException is HttpRequestException) {
                    throw new NetworkException(string.Format("network access failed for onedrive {0}", path), rt.Exception.InnerException);
                }
                throw rt.Exception.InnerException;
            }

            // A canceled task has no Exception, so reading Result here throws an
            // AggregateException around the cancellation instead of a mapped exception.
            var resp = rt.Result;
            if (resp.IsSuccessStatusCode) {
                return resp;
            }

            // The message detail is the reason phrase plus the body text. The body is read
            // synchronously, and if that read fails it is only logged, so the status is still
            // mapped with the reason phrase alone.
            string extra = resp.ReasonPhrase;
            try {
                extra = extra + ": " + resp.Content.ReadAsStringAsync().Result;
            } catch (Exception ex) {
                Logger.WriteLine("There was a problem when reading as string the reply content, {0}", ex);
            }

            // Network-type conditions (throttling, a locked resource, client connection issues,
            // server errors and unavailability) raise NetworkException. 401 raises
            // TokenExpiredException, 403 PermanentAccountException, 409 MissingException and 507
            // OutOfSpaceException, and the other listed client errors raise PermanentException.
            switch (resp.StatusCode) {
            case HttpStatusCode.BadRequest:
            throw new PermanentException("Bad request for OneDrive " + path + ": " + extra);
            case HttpStatusCode.Unauthorized:
            throw new TokenExpiredException("The token was invalid, missing, or expired for OneDrive " + path + ": " + extra);
            case HttpStatusCode.Forbidden:
            throw new PermanentAccountException("The token was not authorized for OneDrive " + path + ": " + extra);
            case HttpStatusCode.NotFound:
            throw new PermanentException("The resource not found " + path + ": " + extra);
            case HttpStatusCode.MethodNotAllowed:
            throw new PermanentException("An invalid method used " + path + ": " + extra);
            case HttpStatusCode.RequestTimeout:
            throw new PermanentException("The request time out " + path + ": " + extra);
            case HttpStatusCode.Conflict:
            throw new MissingException("The request failed, due to an edit conflict " + path + ": " + extra);
            case HttpStatusCode.Gone:
            throw new PermanentException("The endpoint or scenario is no longer supported " + path + ": " + extra);
            case HttpStatusCode.RequestEntityTooLarge:
            throw new PermanentException("The request entity body was too large " + path + ": " + extra);
            case HttpStatusCode.UnsupportedMediaType:
            throw new PermanentException("The request entity body was an invalid media type " + path + ": " + extra);
            // 420 and 499 are not HttpStatusCode members, so they are matched as cast integers.
            case (HttpStatusCode)420:
            throw new NetworkException("The request was throttled " + path + ": " + extra);
            case HttpStatusCode.Locked:
            throw new NetworkException("The requested resource is locked and can't be updated " + path + ": " + extra);
            case (HttpStatusCode)499:
            throw new NetworkException("There is a connection issue with the client " + path + ": " + extra);
            case HttpStatusCode.InternalServerError:
            throw new NetworkException("The server has unexpected error " + path + ": " + extra);
            case HttpStatusCode.ServiceUnavailable:
            throw new NetworkException("The server is unavailable " + path + ": " + extra);
            case HttpStatusCode.InsufficientStorage:
            throw new OutOfSpaceException("The user doesn't have enough available storage " + path + ": " + extra);
            }

            // Unlisted statuses end here; enum formatting gives the name, so 502 reads "OneDrive
            // unknown error BadGateway".
            throw new PermanentException("OneDrive unknown error " + resp.StatusCode + " " + path + ": " + extra);
        }

        /// <summary>
        /// Builds the files URL with folder_id placed into the path as given, so the root id
        /// "me/skydrive" used by GetFolderItem yields a path ending in me/skydrive/files. The token
        /// goes both in the access_token query and in the Authorization header.
        /// </summary>
        public static async Task<OneDriveFolderItems> ListFolder(CancellationToken cancellationToken, LDCloudConfig config, string folder_id)
        {
            var headers = new Dictionary<string, string>();
            var builder = new UriBuilder(string.Format("https://apis.live.net/v5.0/{0}/files", folder_id));
            var query = HttpUtility.ParseQueryString(builder.Query);
            query["access_token"] = config.AccessToken;
            builder.Query = query.ToString();
            var uriString = builder.ToString();

            var req = new HttpRequestMessage(HttpMethod.Get, uriString);
            req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", config.AccessToken);
            // MapException runs on the completed send task, so an error status throws a typed
            // exception before any body is read.
            var r = await StallableHttp.Client.SendAsync(req, cancellationToken).ContinueWith(t => MapException(string.Format("folder_id: {0}", folder_id), t));
            // The whole body is buffered as bytes and then deserialized into OneDriveFolderItems,
            // whose Data array GetFolder uses for its item count.
            var bytes = await r.Content.ReadAsByteArrayAsync();
            var serializer = new DataContractJsonSerializer(typeof(OneDriveFolderItems));
            return (OneDriveFolderItems)serializer.ReadObject(new MemoryStream(bytes));
        }

        static DateTime NextTokenExpireTime = DateTime.Now;

        /// <summary>
        /// Returns the mapped response task without awaiting or reading it, leaving the caller to
        /// read the content and dispose the response.
        /// </summary>
        public static Task<HttpResponseMessage> GetFileContent(CancellationToken cancellationToken, LDCloudConfig config, string file_id)
        {
            var builder = new UriBuilder(string.Format("https://apis.live.net/v5.0/{0}/content", file_id));
            var query = HttpUtility.ParseQueryString(builder.Query);
            query["scope"] = "wl_skydrive";
            query["access_token"] = config.AccessToken;
            var uriString = builder.ToString();

            var req = new HttpRequestMessage(HttpMethod.Get, uriString);
            req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", config.AccessToken);
            return StallableHttp.Client.SendAsync(req, cancellationToken).ContinueWith(t => MapException(string.Format("https://apis.live.net/v5.0/{0}/content", file_id), t));
        }

        /// <summary>
        /// Reads the folder's metadata and returns its SharedWithNameList as a Uri, or null when
        /// that member is absent; the request uses CancellationToken.None.
        /// </summary>
        public static async Task<Uri> GetSharedFolderUrl(LDCloudConfig config, string folderId)
        {
            var cancellationToken = CancellationToken.None;
            var uriString = string.Format("https://apis.live.net/v5.0/{0}", folderId);
            var uri = new Uri(uriString);
            var req = new HttpRequestMessage(HttpMethod.Get, uri);
            req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", config.AccessToken);
            var r = await StallableHttp.Client.SendAsync(req, cancellationToken).ContinueWith(t => MapException(uriString, t));
            var s = await r.Content.ReadAsStreamAsync();
            var folder = (OneDriveFolderItem)new DataContractJsonSerializer(typeof(OneDriveFolderItem)).ReadObject(s);
            if (folder.SharedWithNameList != null) {
                // A present value that is not an absolute URI makes the Uri constructor throw
                // UriFormatException.
                return new Uri(folder.SharedWithNameList);
            }
            return null;
        }

        public static async Task<CloudQuota> GetQuotaStatus(CancellationToken token, LDCloudConfig config)
        {
            var cancellationToken = CancellationToken.None;
            var uri = new Uri("https://apis.live.net/v5.0/me/skydrive/quota");
            var req = new HttpRequestMessage(HttpMethod.Get, uri);
            req.Headers.Authorization = new System.Net.Http.Headers.AuthenticationHeaderValue("Bearer", config.AccessToken);
            var r = await StallableHttp.Client.SendAsync(req, cancellationToken).ContinueWith(t => MapException("https://apis.live.net/v5.0/me/skydrive/quota", t));
            var s = await r.Content.ReadAsStreamAsync();
            var quotaInfo = (OneDriveRequest_Quota)new DataContractJsonSerializer(typeof(OneDriveRequest_Quota)).ReadObject(s);
            // Integer division truncates: quota 5000 gives 4, and available 1023 gives 0.
            return new CloudQuota(quotaInfo.Quota / 1024, quotaInfo.Available / 1024);
        }
    }
}
