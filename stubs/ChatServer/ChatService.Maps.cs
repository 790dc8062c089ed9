// Stands in for the map web service's static-map renderer (maps.googleapis.com/maps/api/staticmap),
// which is not rebuilt: on a port of its own, which takes requests for any host, as a web proxy
// is asked (the client's HTTP_PROXY setting), it answers the static-map path with a blank
// (transparent) PNG of the size asked for (size times scale); anything else is not found.
using System;
using System.Collections.Specialized;
using System.IO;
using BigGustave;

namespace ChatServer
{
    public partial class ChatService
    {
        int StaticMap(string path, NameValueCollection query, out byte[] answer, out string type)
        {
            var size = (query["size"] ?? "").Split('x');
            int width, height, scale;
            if (path != "/maps/api/staticmap" || size.Length != 2 || !int.TryParse(size[0], out width) || !int.TryParse(size[1], out height))
                return NotFound(out answer, out type);
            if (!int.TryParse(query["scale"], out scale))
                scale = 1;
            var png = new MemoryStream();
            PngBuilder.Create(width * scale, height * scale, true).Save(png);
            answer = png.ToArray();
            type = "image/png";
            return 200;
        }
    }
}
