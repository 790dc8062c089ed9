using System;
using System.Threading.Tasks;

namespace Core
{
  public partial class SideSwipeGalleryViewModel
  {
    /// <summary>
    /// The local file of the shown picture at full size, fetched when it is not here yet; null
    /// when the picture has no full-size blob or it cannot be had.
    /// </summary>
    async Task<string> GetCurrentPictureFullSizeBlobPath ()
    {
      var hash = CurrentPicture.FullSizeHash;
      if (hash == null)
        return null;
      var feed = Feed;
      try {
        return await AppSupport.Shared.GetBlobPath (feed == null ? null : feed.Identifier, hash, true);
      } catch (Exception ex) {
        Logger.WriteLine ("Failed to get the full-size picture: {0}", ex);
        return null;
      }
    }
  }
}
