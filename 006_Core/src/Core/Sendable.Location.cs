using System;
using System.Net.Http;
using System.Threading.Tasks;
using Core.Html;
using Core.MapService;
using Core.Model;

namespace Core
{
    public static partial class Sendable
    {
        /// <summary>
        /// A short map link sent as a chat message goes as the place it shows: the link is
        /// followed to the map, the map's data (GoogleMapsJsonOutput) gives the place's position
        /// and name, and a location with a map picture is sent instead. False when the map names
        /// no position.
        /// </summary>
        static async Task<bool> SendLocationToFeed(string mapUrl, long feedId, IContextProvider context)
        {
            var fullUrl = await Task.Run(() => GetRedirectedUrl(mapUrl));
            if (fullUrl == null)
                return false;

            string json;
            using (var client = new HttpClient { Timeout = TimeSpan.FromSeconds(15) })
            {
                var separator = String.IsNullOrEmpty(fullUrl.Query) ? "?" : "&";
                json = await client.GetStringAsync(fullUrl.AbsoluteUri + separator + "output=json");
            }
            var output = JsonUtils.DeserializeObject<GoogleMapsJsonOutput>(json);
            var position = output == null ? null : output.GetPosition();
            if (position == null)
                return false;

            var location = Sendable<ILocationObj>.Create();
            location.Obj.Latitude = position.lat;
            location.Obj.Longitude = position.lng;
            location.Obj.PlaceName = output.GetName() ?? output.GetAddress();
            var mapPicture = MapWebServiceUtils.GetCheckinStaticImageUrl(position.lat, position.lng);
            location.AttachBlob(PlatformUtils.GetReadableStream(new Uri(mapPicture)),
                d => d.ThumbnailHash, "image/png", "location", GarteviaBlobProcessor.THUMBNAIL_CATEGORY);
            await location.SendToFeedAsync(feedId);
            return true;
        }
    }
}
