/*
 * Runs an image search through the app's messaging pipeline and maps each hit to a PreparedImage.
 * It also stores the server's ClientSearchVersion in app preferences. API and network failures are
 * logged and give null instead of a list, so callers must handle null. An empty hit list gives an
 * empty list.
 */
using Core.Messaging;
using Gartevia;
using System;
using System.Collections.Generic;

namespace Core.CoreShared.ImageSearch {
    class CloudImageSearch {
        public static async System.Threading.Tasks.Task<List<PreparedImage>> Search(string searchTerm,
                bool transparentOnly=false) {
            try {
                var request = new LDImageSearchRequest
                {
                    Term = searchTerm
                };

                // Awaits the shared message client before sending, so the call waits until the
                // pipeline's client is ready.
                var client = await Core.Messaging.Pipeline.SharedInstance.Client.MsgClient;

                LDImageSearchResponse response;

                response = await client.Call<LDImageSearchResponse>(request);

                var hits = new List<PreparedImage>();
                // Keeps the server's order and passes width, height, thumbnail URL and full-size
                // URL straight through.
                foreach (LDImageSearchResult result in response.Hits)
                    hits.Add(new PreparedImage(result.Width, result.Height, result.ThumbnailUrl, result.FullsizeUrl));

                // These are saved across sessions.
                long current_client_version = AppPreferences.Load().Get<long>("ImageClientVersion", 0);

                // Writes only when the value differs, which avoids an edit and save on every
                // search whose version is unchanged.
                if (current_client_version != response.ClientSearchVersion) {
                    AppPreferences.Load().Edit().Set("ImageClientVersion", response.ClientSearchVersion).Save();
                }

                return hits;
            } catch (ApiException e) {
                Logger.WriteLine("error: {0}", e);
            } catch (GarteviaNetworkException e) {
                Logger.WriteLine("error: {0}", e);
            }
            // Reached only from the two catch blocks. Any other exception type still propagates to
            // the caller.
            return null;
        }
    }
}
