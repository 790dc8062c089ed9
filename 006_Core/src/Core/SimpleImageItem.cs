/*
 * Plain data holder pairing a thumbnail's URL, referrer and size with the full image's URL,
 * referrer and display size.
 */
using Core.Html;



namespace Core
{
    public class SimpleImageItem
    {
        public string ThumbnailUrl;
        public string ThumbnailReferrerUrl;
        public int ThumbnailWidth;
        public int ThumbnailHeight;

        public string OriginalImageUrl;
        public string OriginalImageReferrerUrl;
        public int DisplayWidth;
        public int DisplayHeight;
    }
}
