using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Core.Messaging
{
    public partial class GarteviaClient
    {
        public Task<T> GetAsync<T>(string path)
        {
            return WebRequestAsync<T>(path, "GET", true, null);
        }

        public Task<T> PostAsync<T>(string path, object data)
        {
            return WebRequestAsync<T>(path, "POST", true, data);
        }

        public Task<T> PostAsync<T>(string path, bool authenticated, object data)
        {
            return WebRequestAsync<T>(path, "POST", authenticated, data);
        }

        public Task PostAsync(string path, object data)
        {
            return WebRequestAsync<object>(path, "POST", true, data);
        }

        public Task PostAsync(string path, bool authenticated, object data)
        {
            return WebRequestAsync<object>(path, "POST", authenticated, data);
        }

        /// <summary>
        /// The service's plain HTTP calls. A path is taken from the account's cluster when the
        /// call is authenticated (there must be an account), else from the identity provider. The
        /// body is JSON, or bytes as they are; the reply is read as JSON into T, as bytes for
        /// byte[], not at all for object. A refused call throws YeouijuException with the status
        /// and the reply's text, an unreachable service one with status 0.
        /// </summary>
        public async Task<T> WebRequestAsync<T>(string path, string method, bool authenticated, object data)
        {
            Uri server;
            if (authenticated)
            {
                if (!_AccountCluster.Task.IsCompleted)
                    throw new ClientAuthenticationException(String.Format("No account to call {0} with", path));
                server = _Configuration.ClusterEndpoints[_AccountCluster.Task.Result.Cluster][0];
            }
            else
            {
                server = _Configuration.IdpEndpoints[0];
            }
            var url = new Uri(server, path);

            var request = new HttpRequestMessage(new HttpMethod(method), url);
            if (data is byte[])
                request.Content = new ByteArrayContent((byte[])data);
            else if (data != null)
                request.Content = new StringContent(JsonUtils.SerializeObject(data), Encoding.UTF8, "application/json");

            HttpResponseMessage response;
            try
            {
                response = await StallableHttp.Client.SendAsync(request);
            }
            catch (Exception e) when (e is HttpRequestException || e is TaskCanceledException)
            {
                throw new YeouijuException(String.Format("No response from {0}: {1}", url, e.Message), 0, e.Message);
            }

            if (!response.IsSuccessStatusCode)
            {
                var reason = await response.Content.ReadAsStringAsync();
                throw new YeouijuException(String.Format("Response from {0} with status {1}: {2}", url, (int)response.StatusCode, reason), (int)response.StatusCode, reason);
            }
            if (typeof(T) == typeof(object))
                return default(T);
            if (typeof(T) == typeof(byte[]))
                return (T)(object)await response.Content.ReadAsByteArrayAsync();
            return JsonUtils.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
        }
    }
}
