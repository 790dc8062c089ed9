using System.IO;
using System.Threading.Tasks;
using Android.Graphics;

namespace App.Droid {
    public static partial class OmletBitmapLoader {
        /// <summary>
        /// Decodes a picture from a stream as work on the loader pool. The result is in no cache,
        /// so the caller owns it.
        /// </summary>
        public static Task<CachedBitmap> ReadBitmap(Stream stream) {
            return _LoaderPool.Run(() => new CachedBitmap(BitmapFactory.DecodeStream(stream)));
        }
    }
}
