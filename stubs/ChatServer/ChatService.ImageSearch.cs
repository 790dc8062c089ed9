// Stands in for the web's image search page (www.google.com/search?q=…&tbm=isch), which is not
// rebuilt: it answers the search with a results page listing the pictures of Searches/Images/
// whose names hold the term, each a div of class "rg_di" holding a link to the result
// (/imgres?imgurl=<the picture>&w=…&h=…) and a div of class "rg_meta" whose text is the JSON of
// the picture's addresses and size (ou: full size, tu: thumbnail, the same picture here; tw, th:
// its real width and height). A search for transparent pictures only (tbs=ic:trans) finds the
// same pictures. A term that no name holds gets the page with no results.
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Newtonsoft.Json;

namespace ChatServer
{
    public partial class ChatService
    {
        int ImageSearchPage(string path, NameValueCollection query, out byte[] answer, out string type)
        {
            if (path != "/search")
                return NotFound(out answer, out type);
            var page = new StringBuilder("<!DOCTYPE html><html><head><title>" + WebUtility.HtmlEncode(query["q"]) + "</title></head><body><div id=\"rg\">");
            foreach (var picture in FindPictures("Images", query["q"]))
            {
                var link = String.Format("https://www.google.com/imgres?imgurl={0}&w={1}&h={2}", Uri.EscapeDataString(picture.Url), picture.Width, picture.Height);
                var meta = JsonConvert.SerializeObject(new { ou = picture.Url, tu = picture.Url, tw = picture.Width, th = picture.Height });
                page.AppendFormat("<div class=\"rg_di\"><a href=\"{0}\"><img src=\"{1}\"></a><div class=\"rg_meta\">{2}</div></div>", WebUtility.HtmlEncode(link), picture.Url, meta);
            }
            page.Append("</div></body></html>");
            answer = Encoding.UTF8.GetBytes(page.ToString());
            type = "text/html; charset=UTF-8";
            return 200;
        }
    }
}
