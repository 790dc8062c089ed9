/*
 * Queries the Giphy search endpoint for up to ten GIFs and turns each into a PreparedGIF. The
 * nested DataContract types mirror the JSON: data, then images, then fixed_height and
 * fixed_height_still renditions with url, width and height. Newtonsoft maps them by their
 * DataMember names. Exceptions from the request or from parsing are not caught here and reach the
 * caller.
 */
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Runtime.Serialization;
using Newtonsoft.Json;

namespace Core.CoreShared.ImageSearch {
    class GiphyImageSearch {
        [DataContract]
        public class GifList {
            [DataMember(Name = "data")]
            public List<GifEntry> Data;
        }
        [DataContract]
        public class GifEntry {
            [DataMember(Name = "images")]
            public GifImages Images;
        }
        [DataContract]
        public class GifImages {
            /// <summary>
            /// The moving fixed_height rendition is exposed as Fullsize and the still frame as
            /// Thumb.
            /// </summary>
            [DataMember(Name = "fixed_height")]
            public GifData Fullsize;
            [DataMember(Name = "fixed_height_still")]
            public GifData Thumb;
        }
        [DataContract]
        public class GifData {
            [DataMember(Name = "url")]
            public string Url;
            [DataMember(Name = "width")]
            public int Width;
            [DataMember(Name = "height")]
            public int Height;
        }

        public static async System.Threading.Tasks.Task<List<PreparedGIF>> SearchGif(string searchTerm) {
			// The term comes escaped (ImageSearch.SearchGif's safeSearchTerm); a null one is sent as an empty query.
			var request = new HttpRequestMessage(HttpMethod.Get, "https://api.giphy.com/v1/gifs/search?q=" + (searchTerm ?? String.Empty) + "&api_key=YOUR_GIPHY_API_KEY&limit=10");

            // Goes through the app-wide shared HttpClient. The response body is read whatever the
            // status code.
            var response = await Services.SharedHttpClient.SendAsync(request);
            var content = await response.Content.ReadAsStringAsync();
            // Because the classes carry DataContract, Newtonsoft reads only the DataMember fields,
            // using their Name values as JSON keys.
            var gif = JsonConvert.DeserializeObject<GifList>(content);

            var hits = new List<PreparedGIF>();

			// Width and height come from the still thumbnail, not the fixed-height animation. The
			// thumbnail URL goes first and the animated URL second.
			foreach ( GifEntry r in gif.Data )
				hits.Add(new PreparedGIF(r.Images.Thumb.Width, r.Images.Thumb.Height, r.Images.Thumb.Url, r.Images.Fullsize.Url));

            return hits;
        }
    }
}
