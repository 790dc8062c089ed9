using System.IO;

namespace Core
{
    public static partial class PlatformUtils
    {
        /// <summary>
        /// The blob's file name under the blobs folder, as GarteviaBlobProcessor.LocalPathForBlob
        /// lays it out (the hash string's first two characters, then the hash string), so a file
        /// stored under it is found by its hash; null for no hash.
        /// </summary>
        public static string MaybeConvertHashBytesToString(byte[] hash)
        {
            if (hash == null)
                return null;
            var hashString = CommonUtils.HashAsString(hash);
            return Path.Combine(hashString.Substring(0, 2), hashString);
        }
    }
}
