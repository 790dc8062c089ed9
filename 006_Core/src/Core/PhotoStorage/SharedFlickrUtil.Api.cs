using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;
using System.Xml.Serialization;

namespace Core.PhotoStorage
{
    /// <summary>
    /// Flickr's API calls, signed with the stored credentials (GenerateSignature): the REST
    /// methods answer in JSON, the upload in XML.
    /// </summary>
    public static partial class SharedFlickrUtil
    {
        const string RestUrl = "https://api.flickr.com/services/rest/";
        const string UploadUrl = "https://up.flickr.com/services/upload/";

        static string Query(IEnumerable<KeyValuePair<string, string>> arguments)
        {
            return "?" + string.Join("&", arguments.Select(a => Uri.EscapeDataString(a.Key) + "=" + Uri.EscapeDataString(a.Value ?? string.Empty)));
        }

        /// <summary>
        /// Calls the REST method; a reply whose stat is not "ok" is thrown as FlickrException.
        /// </summary>
        static async Task<T> CallAsync<T>(string method, params KeyValuePair<string, string>[] arguments)
        {
            var all = new List<KeyValuePair<string, string>> {
                new KeyValuePair<string, string>("method", method),
                new KeyValuePair<string, string>("format", "json"),
                new KeyValuePair<string, string>("nojsoncallback", "1"),
            };
            all.AddRange(arguments);
            var url = RestUrl + Query(all);
            string normalizedUrl, normalizedParameters, authHeader;
            GenerateSignature(url, "POST", out normalizedUrl, out normalizedParameters, out authHeader);
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            {
                request.Headers.TryAddWithoutValidation("Authorization", authHeader);
                using (var response = await client.SendAsync(request))
                {
                    var json = await response.Content.ReadAsStringAsync();
                    var status = JsonUtils.DeserializeObject<TestLoginResponse>(json);
                    if (status == null || status.Status != "ok")
                        throw new FlickrException(status == null ? json : status.message);
                    return JsonUtils.DeserializeObject<T>(json);
                }
            }
        }

        static KeyValuePair<string, string> Argument(string name, string value)
        {
            return new KeyValuePair<string, string>(name, value);
        }

        /// <summary>
        /// Whether the user has to sign in to Flickr (again): there are no stored credentials or
        /// Flickr no longer takes them.
        /// </summary>
        public static async Task<bool> ShouldRefreshCredentials()
        {
            if (Credentials == null)
                return true;
            try
            {
                await CallAsync<TestLoginResponse>("flickr.test.login");
                return false;
            }
            catch (FlickrException e)
            {
                Logger.WriteLine("Flickr credentials refused: {0}", e.Message);
                return true;
            }
        }

        /// <summary>
        /// Uploads the picture file with the title, then gives it the permission; for a photo
        /// meant for an album (inSet) the photo's id is reported to progress as "photo|id".
        /// </summary>
        public static async Task UploadPhotoInBackground(IProgress<string> progress, string path, Permission permission, string title, bool in_set)
        {
            var url = UploadUrl + Query(new[] { Argument("title", title ?? string.Empty) });
            string normalizedUrl, normalizedParameters, authHeader;
            GenerateSignature(url, "POST", out normalizedUrl, out normalizedParameters, out authHeader);

            UploadResponse upload;
            using (var client = new HttpClient())
            using (var request = new HttpRequestMessage(HttpMethod.Post, url))
            using (var file = File.OpenRead(path))
            using (var content = new MultipartFormDataContent())
            {
                content.Add(new StreamContent(file), "photo", Path.GetFileName(path));
                request.Content = content;
                request.Headers.TryAddWithoutValidation("Authorization", authHeader);
                using (var response = await client.SendAsync(request))
                using (var body = await response.Content.ReadAsStreamAsync())
                    upload = (UploadResponse)new XmlSerializer(typeof(UploadResponse)).Deserialize(body);
            }
            if (upload.Status != "ok")
                throw new FlickrException(upload.Error == null ? "Upload failed" : upload.Error.Message);

            await CallAsync<SetPermissionResponse>("flickr.photos.setPerms",
                Argument("photo_id", upload.PhotoId),
                Argument("is_public", permission == Permission.Public ? "1" : "0"),
                Argument("is_friend", permission == Permission.Friends ? "1" : "0"),
                Argument("is_family", permission == Permission.Family ? "1" : "0"));

            if (in_set)
                progress.Report("photo|" + upload.PhotoId);
        }

        /// <summary>
        /// Makes an album (a photo set) of the uploaded photos, the first one its cover, and
        /// gives it; reason is what completed the uploads, logged with it.
        /// </summary>
        public static async Task<PhotoSet> AddPhotosToSet(string title, string description, string reason, List<string> photoIds)
        {
            Logger.WriteLine("Making the Flickr album {0} of {1} photos ({2})", title, photoIds.Count, reason);
            var created = await CallAsync<CreatePhotoSetResponse>("flickr.photosets.create",
                Argument("title", title ?? string.Empty),
                Argument("description", description ?? string.Empty),
                Argument("primary_photo_id", photoIds.First()));
            foreach (var photoId in photoIds.Skip(1))
                await CallAsync<AddPhotoToSetResponse>("flickr.photosets.addPhoto",
                    Argument("photoset_id", created.PhotoSet.id),
                    Argument("photo_id", photoId));
            return created.PhotoSet;
        }
    }
}
