/*
 * Chooses the image search backend and exposes the GIF and Imoji searches as delegates. Search
 * sends version 0 to the Google scraper with the transparency flag and every other version to
 * CloudImageSearch. SearchGif and SearchImoji each return a new async lambda that awaits the
 * matching service, so a caller can store it and invoke it later.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Core.CoreShared.ImageSearch {
    public static class ImageSearch {
        public static Task<List<PreparedImage>> Search(long version, String safeSearchTerm, bool transparent) {
            Task<List<PreparedImage>> task = null;

            if (version == 0) {
                Console.WriteLine("Version 0: Google Image Search");
                task = GoogleImageSearch.Search(safeSearchTerm, transparent);
            } else {
                Console.WriteLine("Cloud Image Search");
                task = CloudImageSearch.Search(safeSearchTerm, transparent);
            }

            return task;
        }

        public static Func<String, Task<List<PreparedGIF>>> SearchGif() {
            return async (safeSearchTerm) => {
                return await GiphyImageSearch.SearchGif(safeSearchTerm);
            };
        }
        
        public static Func<String, Task<List<PreparedImage>>> SearchImoji()
        {
            return async (safeSearchTerm) => {
                return await ImojiImageSearch.SearchImoji(safeSearchTerm);
            };
        }
    }
}
