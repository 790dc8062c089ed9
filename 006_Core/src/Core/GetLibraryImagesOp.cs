/*
 * Fetches the whole library image list with one GET through the client, which turns the reply into
 * a YJLibraryImageList.
 */
using System.Threading.Tasks;
using Core.Messaging;
using Core.Protocol;

namespace Core
{
    /// <summary>
    /// Every image of the library.
    /// </summary>
    public class GetLibraryImagesOp : QuadeliaOperation<YJLibraryImageList>
    {
        public override Task<YJLibraryImageList> ExecuteAsync(GarteviaClient client)
        {
            return client.GetAsync<YJLibraryImageList>("/a/api/0/libraryimages/images");
        }
    }
}
