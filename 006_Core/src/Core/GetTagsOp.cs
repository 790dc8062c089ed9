using System.Threading.Tasks;
using System.Web;
using Core.Messaging;
using Core.Protocol;

namespace Core
{
    /// <summary>
    /// The library's tags of one kind ("Sticker", "Background"), under a tag when one is given.
    /// </summary>
    public class GetTagsOp : QuadeliaOperation<YJTagMap>
    {
        public string TagType { get; set; }

        public string Tag { get; set; }

        public override Task<YJTagMap> ExecuteAsync(GarteviaClient client)
        {
            return client.GetAsync<YJTagMap>(string.Format("/a/api/0/libraryimages/tags?type={0}&tag={1}",
                HttpUtility.UrlEncode(TagType), HttpUtility.UrlEncode(Tag ?? string.Empty)));
        }
    }
}
