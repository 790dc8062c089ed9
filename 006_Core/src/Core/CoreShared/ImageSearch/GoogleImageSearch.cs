/*
 * Fetches a Google image results page for a search term and turns the JSON metadata embedded in
 * each result div into a PreparedImage. Search builds the query URL up front, then does all
 * network and parsing work inside a thread-pool task, blocking on the HTTP calls there. The page
 * is requested with a fixed mobile browser User-Agent through StallableHttp.Client and parsed with
 * HtmlAgilityPack. Any exception while walking the result nodes throws away partial results and
 * falls back to CloudImageSearch with transparency off. Callers get null rather than an empty list
 * when nothing was found.
 */
using HtmlAgilityPack;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Runtime.Serialization;
using System.Threading;
using System.Threading.Tasks;
using System.Web;

namespace Core.CoreShared.ImageSearch {
    class GoogleImageSearch {
        public static Task<List<PreparedImage>> Search(String searchTerm, bool transparentOnly = false) {
            String query = String.Empty;
            
            if (transparentOnly) {
                // The transparent variant differs from the plain query only by the trailing tbs
                // parameter.
                query = String.Format("https://www.google.com/search?q={0}&es_sm=119&source=lnms&tbm=isch&sa=X&ei=MjC_U-2SCM--oQTQ4YBg&ved=0CAgQ_AUoAQ&tbm=isch&tbs=ic:trans", searchTerm);
            } else {
                query = String.Format("https://www.google.com/search?q={0}&es_sm=119&source=lnms&tbm=isch&sa=X&ei=MjC_U-2SCM--oQTQ4YBg&ved=0CAgQ_AUoAQ", searchTerm);
            }
            
            // Passing TaskScheduler.Default keeps this work on the thread pool rather than on
            // whatever scheduler is current for the caller.
            return Task<List<PreparedImage>>.Factory.StartNew(() => {

                HtmlDocument htmlDoc = new HtmlDocument();
                using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, query)) {
                    requestMessage.Headers.TryAddWithoutValidation("User-Agent", "Mozilla/5.0 (Linux; Android 4.4; BRARIBEX One Build/KRT16S.H5) AppleWebKit/537.36 (KHTML, like Gecko) Chrome/31.0.1650.59 Mobile Safari/537.36");
                    using (var response = StallableHttp.Client.SendAsync(requestMessage).Result) {
                        response.ThrowMeaningful();
                        htmlDoc.Load(response.Content.ReadAsStreamAsync().Result);
                    }
                }
                
                HtmlNode document = htmlDoc.DocumentNode;
                // If no div matches, SelectNodes returns null, so the foreach below throws and
                // control goes to the fallback in the catch.
                HtmlNodeCollection nodes = document.SelectNodes("//div[contains(@class,'rg_di')]");
                List<PreparedImage> results = new List<PreparedImage>();

                try {
                    foreach (var node in nodes) {
                        // the first node 'a' is just for pressing through to the next image
                        HtmlNode anchor = node.SelectSingleNode("./a");

                        if (anchor == null) {
                            continue;
                        }

                        // the second node is what I'm really after
                        HtmlNode meta = node.SelectSingleNode("./div[@class='rg_meta']");

                        var deserMeta = JsonUtils.DeserializeObject<ImageSearchResult>(meta.InnerHtml);
                        // A missing URL is turned into an exception so it takes the same fallback
                        // path as a parse failure.
                        if (deserMeta.FullsizeUrl == null || deserMeta.ThumbnailUrl == null) {
                            throw new Exception("No images urls - Probably Google changed the html ");
                        }
						
                        results.Add(new PreparedImage(deserMeta.ThumbnailWidth, deserMeta.ThumbnailHeight, deserMeta.ThumbnailUrl, deserMeta.FullsizeUrl));
                    }
                }
                catch (Exception) {
                    // SOME PROBLEM HERE, WE GOT HTML DIFFERENT FROM EXPECTED, defaulting to Bing

                    Logger.WriteLine("Error: HTML from Google Image Search result has changed " );
                    Logger.WriteLine("Fetching Bing now: FIX ME! " );
                    results = CloudImageSearch.Search(searchTerm, false).Result;
                }

                // Empty results, including an empty fallback list, become null.
                return results.Count > 0 ? results : null;
            }, CancellationToken.None, TaskCreationOptions.None, TaskScheduler.Default);
        }

        /// <summary>
        /// The field names map the short keys found in the rg_meta JSON onto readable members.
        /// </summary>
        [DataContract]
        public class ImageSearchResult {
            [DataMember(Name = "ou")]
            public String FullsizeUrl;

            [DataMember(Name = "tu")]
            public String ThumbnailUrl;

            [DataMember(Name = "tw")]
            public int ThumbnailWidth;

            [DataMember(Name = "th")]
            public int ThumbnailHeight;
        }
    }
}
