/*
 * Serializes a long-to-long map as a 64-bit count followed by key/value pairs, all little-endian
 * via BinaryWriter, and reads that layout back into a dictionary.
 */
namespace Core.AppModel {
    using System;
    using System.Collections.Generic;
    using System.IO;

    public static class LikeEncoder {
        public static byte[] Encode(Dictionary<long, long> likeMap) {
            // The capacity is only a hint; the real size is 8 + 16 per entry, e.g. 2 entries give
            // 40 bytes.
            using (var ms = new MemoryStream(likeMap.Count * 8 + 1)) {
                using (var w = new BinaryWriter(ms)) {
                    w.Write((long)likeMap.Count);
                    foreach (var kvp in likeMap) {
                        w.Write(kvp.Key);
                        w.Write(kvp.Value);
                    }
                    return ms.ToArray();
                }
            }
        }

        public static Dictionary<long, long> Decode(byte[] encoded) {
            var likeMap = new Dictionary<long, long>();
            // Null or empty input yields an empty map instead of an error.
            if (encoded == null || encoded.Length == 0) {
                return likeMap;
            }
            using (var ms = new MemoryStream(encoded)) {
                using (var r = new BinaryReader(ms)) {
                    var count = r.ReadInt64();
                    // Input shorter than the count claims makes BinaryReader throw
                    // EndOfStreamException.
                    for (int i = 0; i < count; i++) {
                        var id = r.ReadInt64();
                        var time = r.ReadInt64();
                        // Indexer assignment means a repeated id keeps the last time read.
                        likeMap[id] = time;
                    }
                    return likeMap;
                }
            }
        }
    }
}
