using System.Threading.Tasks;
using System.Web;
using Core.Messaging;
using Core.Protocol;

namespace Core
{
    /// <summary>
    /// The library's images of one kind under a tag (every image of the kind for an empty tag).
    /// </summary>
    public class GetLibraryImagesForTagOp : QuadeliaOperation<YJLibraryImageList>
    {
        public string TagType { get; set; }

        public string Tag { get; set; }

        public override Task<YJLibraryImageList> ExecuteAsync(GarteviaClient client)
        {
            return client.GetAsync<YJLibraryImageList>(string.Format("/a/api/0/libraryimages/images?type={0}&tag={1}",
                HttpUtility.UrlEncode(TagType), HttpUtility.UrlEncode(Tag ?? string.Empty)));
        }
    }
}
