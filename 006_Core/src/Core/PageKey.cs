/*
 * PageTimeKey pairs a millisecond timestamp with raw key bytes and is written as the JSON array
 * [timestamp, web-safe Base64 of the bytes]; Parse reads that array back.
 * FeedPage.TimestampForPageKey extracts only the timestamp from such a string by scanning the
 * text.
 */
using System;

namespace Core {
    public class PageTimeKey
    {
        public readonly long Timestamp;
        public readonly byte[] Key;

        private PageTimeKey(long timestamp, byte[] key) {
            Timestamp = timestamp;
            Key = key;
        }

        public override string ToString() {
            return JsonUtils.SerializeObject(new object[]{
                Timestamp,
                CommonUtils.ToWebSafeBase64(Key),
            }, omitClassNames:false);
        }

        public static PageTimeKey Parse(string key) {
            string[] list = JsonUtils.DeserializeObject<string[]>(key);
            return PageTimeKey.Explicit(Int64.Parse(list[0]), CommonUtils.FromBase64String(list[1]));
        }

        public static PageTimeKey Explicit(long timestamp, byte[] key) {
            return new PageTimeKey(timestamp, key);
        }
    }

    public class FeedPage {
        public static long TimestampForPageKey(string pageKey) {
            if (pageKey[0] != '[') {
                return 0;
            }
            int comma = pageKey.IndexOf(',');
            if (comma == -1) {
                return 0;
            }
            // E.g. [1400000000000,"abc"] yields the text between index 1 and the comma,
            // 1400000000000. A string not starting with '[' or lacking a comma gives 0, but a
            // non-numeric prefix makes Int64.Parse throw.
            string time = pageKey.Substring(1, comma-1);
            return Int64.Parse(time);
        }
    }
}
