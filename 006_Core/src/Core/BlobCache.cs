namespace Core
{
    /// <summary>
    /// Where a picture fetched from a web address is kept: the blob file under the address's hash
    /// (ElvoraBlobLoader.GetThumbnailHashForExternalUrl), as LocalBlobCache stores it.
    /// </summary>
    public static class BlobCache
    {
        public static string UrlToLocalPath(string url)
        {
            return GarteviaBlobProcessor.LocalPathForBlob(ElvoraBlobLoader.GetThumbnailHashForExternalUrl(url));
        }
    }
}
