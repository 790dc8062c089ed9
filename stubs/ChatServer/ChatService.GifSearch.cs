// Stands in for the GIF search web service (api.giphy.com's /v1/gifs/search), which is not
// rebuilt: it answers a search (q, limit; the api_key is taken as it comes, any key) with the GIFs
// of Searches/Gifs/ whose names hold the term, at most `limit` of them (25 when not given), in the
// service's JSON: data[].images.fixed_height (the GIF) and .fixed_height_still (its still: here the
// same file, whose first frame is what a still shows), each with the url and the GIF's real width
// and height (strings, as the service gives them), with the pagination and meta beside; no match
// gives an empty data.
using System.Collections.Specialized;
using System.Linq;
using System.Text;
using Newtonsoft.Json;

namespace ChatServer
{
    public partial class ChatService
    {
        int GifSearch(string path, NameValueCollection query, out byte[] answer, out string type)
        {
            int limit;
            if (path != "/v1/gifs/search")
                return NotFound(out answer, out type);
            if (!int.TryParse(query["limit"], out limit))
                limit = 25;
            var found = FindPictures("Gifs", query["q"]);
            var data = found.Take(limit).Select(p =>
            {
                var image = new { url = p.Url, width = p.Width.ToString(), height = p.Height.ToString() };
                return new { type = "gif", images = new { fixed_height = image, fixed_height_still = image } };
            }).ToList();
            answer = Encoding.UTF8.GetBytes(JsonConvert.SerializeObject(new
            {
                data,
                pagination = new { total_count = found.Count, count = data.Count, offset = 0 },
                meta = new { status = 200, msg = "OK" },
            }));
            type = "application/json";
            return 200;
        }
    }
}
