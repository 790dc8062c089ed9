/*
 * Prepares a picture item for display: blob hashes become absolute URLs, the sender identity is
 * looked up by id and cached, and the server timestamp is formatted.
 */
using Core.Model;

namespace Core
{
    public class PictureItemParameters : DbObj
    {
        private Identity _Sender;
        public string CurrentDisplayBlobPath;

        public PictureItemParameters()
        {
        }

        public string FullSizeUrl
        {
            get
            {
                return PlatformUtils.UrlForBlob(FullSizeHash, null, true).AbsoluteUri;
            }
        }

        public string ThumbnailUrl
        {
            get
            {
                return PlatformUtils.UrlForBlob(ThumbnailHash, null, true).AbsoluteUri;
            }
        }

        public Identity Sender
        {
            get
            {
                // The lookup under the storage lock runs only while _Sender is null. A null result
                // is not cached, so the lookup runs again on the next get.
                return _Sender ?? (_Sender = App.Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(SenderId)));
            }
        }

        public string DisplayDatetime
        {
            get
            {
                return CommonUtils.FormatTimestamp(ServerTimestamp);
            }
        }
    }
}
