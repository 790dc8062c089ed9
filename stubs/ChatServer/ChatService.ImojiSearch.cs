// Stands in for the imoji (sticker) search service (api.imoji.io), which is not rebuilt: its
// sign-in, POST /v2/oauth/token, gives a token to any client credentials (HTTP Basic, grant_type
// client_credentials), and its search, GET /v2/imoji/search, takes only a token it gave and answers
// the pictures of Searches/Imojis/ whose names hold the query, from offset, at most limit of them,
// each with its tags (the words of its name) and its PNG addresses by the service's size names
// ("512", "320"): the stand-in has one picture an imoji, so both serve that file as it is. A token
// lasts an hour (expires_in); the tokens are kept in memory only, so a restart forgets them: a
// token given before is refused, and the client, whose failed search drops its token, signs in
// again on its next search.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Web;
using Newtonsoft.Json;

namespace ChatServer
{
    public partial class ChatService
    {
        const int ImojiTokenLifetime = 3600;
        // The tokens the sign-in gave, each with when it expires.
        readonly Dictionary<string, DateTime> _ImojiTokens = new Dictionary<string, DateTime>();

        int ImojiSearch(HttpListenerRequest request, byte[] body, out byte[] answer, out string type)
        {
            type = "application/json";
            object json;
            int status = 200;
            var path = request.Url.AbsolutePath;
            if (request.HttpMethod == "POST" && path == "/v2/oauth/token")
            {
                var form = HttpUtility.ParseQueryString(Encoding.UTF8.GetString(body));
                var authorization = request.Headers["Authorization"] ?? "";
                if (form["grant_type"] != "client_credentials" || !authorization.StartsWith("Basic "))
                {
                    status = 400;
                    json = new { error = "invalid_request", error_description = "client credentials are needed" };
                }
                else
                {
                    var token = Convert.ToHexString(System.Security.Cryptography.RandomNumberGenerator.GetBytes(16)).ToLowerInvariant();
                    _ImojiTokens[token] = DateTime.UtcNow.AddSeconds(ImojiTokenLifetime);
                    json = new { access_token = token, token_type = "bearer", expires_in = ImojiTokenLifetime };
                }
            }
            else if (request.HttpMethod == "GET" && path == "/v2/imoji/search")
            {
                var query = request.QueryString;
                DateTime expires;
                int limit, offset;
                if (query["access_token"] == null || !_ImojiTokens.TryGetValue(query["access_token"], out expires) || expires < DateTime.UtcNow)
                {
                    status = 401;
                    json = new { error = "invalid_token", error_description = "the access token is not valid" };
                }
                else
                {
                    if (!int.TryParse(query["offset"], out offset))
                        offset = 0;
                    if (!int.TryParse(query["limit"], out limit))
                        limit = int.MaxValue;
                    json = new
                    {
                        results = FindPictures("Imojis", query["query"]).Skip(offset).Take(limit).Select(p => new
                        {
                            tags = Uri.UnescapeDataString(Path.GetFileNameWithoutExtension(p.Url)).Split(' ', StringSplitOptions.RemoveEmptyEntries),
                            urls = new { png = new Dictionary<string, string> { { "512", p.Url }, { "320", p.Url } } },
                        }).ToList(),
                    };
                }
            }
            else
                return NotFound(out answer, out type);
            answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(json));
            return status;
        }
    }
}
