using System;
using System.IO;
using System.Net.Http;
using System.Threading.Tasks;
using Core.MapService;

namespace Core
{
    /// <summary>
    /// Pictures the app makes itself: the map of a check-in's location.
    /// </summary>
    public static class BitmapSupport
    {
        /// <summary>
        /// An image held as its encoded bytes.
        /// </summary>
        public class Bitmap
        {
            readonly byte[] _Encoded;

            public Bitmap(byte[] encoded)
            {
                _Encoded = encoded;
            }

            /// <summary>
            /// A new stream over the image's PNG bytes.
            /// </summary>
            public Stream AsPngStream
            {
                get { return new MemoryStream(_Encoded, false); }
            }
        }

        /// <summary>
        /// The check-in map of the location (MapWebServiceUtils.GetCheckinStaticImageUrl), fetched
        /// from the map service; fails when the service cannot be reached or refuses.
        /// </summary>
        public static async Task<Bitmap> MapFromLocation(GeoLoc location)
        {
            var url = MapWebServiceUtils.GetCheckinStaticImageUrl(location.Latitude, location.Longitude);
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) })
            using (var response = await client.GetAsync(url).ConfigureAwait(false))
            {
                response.EnsureSuccessStatusCode();
                return new Bitmap(await response.Content.ReadAsByteArrayAsync().ConfigureAwait(false));
            }
        }
    }
}
