// Stands in for the outside search services the client asks through the web proxy (the web's image
// search, the GIF search, the imoji search), which are not rebuilt: each searches a folder of the
// stand-in's own pictures (Searches/<kind>/ beside the program, blank pictures named by words),
// and a picture matches a term that its name holds. This part hands each proxied request to the
// service of its host, finds the pictures, and serves them on the cluster's port.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;

namespace ChatServer
{
    public partial class ChatService
    {
        // A request that came through the web proxy (plain, or out of a tunnel of its https side),
        // to the service of the host it names.
        int OutsideService(HttpListenerRequest request, byte[] body, out byte[] answer, out string type)
        {
            switch (request.Url.Host)
            {
                case "www.google.com":
                    return ImageSearchPage(request.Url.AbsolutePath, request.QueryString, out answer, out type);
                case "api.giphy.com":
                    return GifSearch(request.Url.AbsolutePath, request.QueryString, out answer, out type);
                case "api.imoji.io":
                    return ImojiSearch(request, body, out answer, out type);
                default:
                    return StaticMap(request.Url.AbsolutePath, request.QueryString, out answer, out type);
            }
        }

        class SearchPicture
        {
            public string Url;
            public int Width, Height;
        }

        static string SearchesFolder { get { return Path.Combine(AppContext.BaseDirectory, "Searches"); } }

        // The pictures of a kind whose names hold the term (in any case), by name, each with its
        // address and the size its PNG or GIF header gives.
        List<SearchPicture> FindPictures(string kind, string term)
        {
            var folder = Path.Combine(SearchesFolder, kind);
            if (String.IsNullOrWhiteSpace(term) || !Directory.Exists(folder))
                return new List<SearchPicture>();
            return Directory.GetFiles(folder).OrderBy(f => f)
                .Where(f => Path.GetFileNameWithoutExtension(f).IndexOf(term.Trim(), StringComparison.OrdinalIgnoreCase) >= 0)
                .Select(f =>
                {
                    var size = PictureSize(File.ReadAllBytes(f));
                    return new SearchPicture
                    {
                        Url = String.Format("http://127.0.0.1:{0}/searches/{1}/{2}", _ClusterPort, kind, Uri.EscapeDataString(Path.GetFileName(f))),
                        Width = size.Width,
                        Height = size.Height,
                    };
                }).ToList();
        }

        // The width and height a GIF's header gives (little-endian, at 6 and 8), or a PNG's
        // (big-endian, at 16 and 20).
        static (int Width, int Height) PictureSize(byte[] head)
        {
            if (head[0] == 'G')
                return (head[6] | (head[7] << 8), head[8] | (head[9] << 8));
            return ((head[16] << 24) | (head[17] << 16) | (head[18] << 8) | head[19], (head[20] << 24) | (head[21] << 16) | (head[22] << 8) | head[23]);
        }
    }
}
