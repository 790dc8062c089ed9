/*
 * Feed keys are JSON arrays [creator identity, ordered flag as 1 or 0, encoded identifier].
 * TypedFeedKey builds them from random bytes, from control_ names, or from a SHA-256 of an app id
 * and app feed identifier, and parses them back. WellKnownFeeds classifies a feed by its third
 * element, and IsControlFeed and IsSystemFeed test that classification.
 */
using System;
using System.Collections.Generic;
using System.Security.Cryptography;
using System.Text;

namespace Core {
    public class WellKnownFeeds {
        public static WellKnownFeedType ParseWellKnownFeed(string feed) {
            try {
                List<Object> list = JsonUtils.DeserializeObject<List<Object>>(feed);
                // The identifier is compared with fixed encoded constants, and an empty one means
                // the identity feed. Any parse or cast failure, such as a short array or a
                // non-string third element, returns None.
                string key = (string) list[2];

                if (key == "") {
                    return WellKnownFeedType.Identity;
                } else if (key == "Y29udGFjdHM=") {
                    return WellKnownFeedType.Contacts;
                } else if (key == "ZmF2b3JpdGV0aGluZ3M=") {
                    return WellKnownFeedType.FavoriteThings;
                } else if (key == "anVzdG1l") {
                    return WellKnownFeedType.JustMe;
                } else if (key.StartsWith("Y29udHJvbF", StringComparison.Ordinal)) {
                    var buffer = CommonUtils.FromBase64String(key);
                    var keyStr = Encoding.UTF8.GetString(buffer);
                    if (keyStr.StartsWith("control_", StringComparison.Ordinal)) {
                        return WellKnownFeedType.GenericControlFeed;
                    }
                }
                return WellKnownFeedType.None;
            } catch (Exception) {
                return WellKnownFeedType.None;
            }
        }

        public static bool IsControlFeed(string feed) {
            WellKnownFeedType type = WellKnownFeeds.ParseWellKnownFeed(feed);
            // Every recognized type except JustMe counts, so the identity, contacts and
            // favorite-things feeds are control feeds as well.
            return type != WellKnownFeedType.None && type != WellKnownFeedType.JustMe;
        }

	    public static bool IsSystemFeed(string feed) {
		    WellKnownFeedType type = WellKnownFeeds.ParseWellKnownFeed(feed);
		    return type == WellKnownFeedType.Contacts || type == WellKnownFeedType.FavoriteThings || type == WellKnownFeedType.Identity;
	    }
    }

    public class TypedFeedKey
    {
        public readonly IdentityApp Creator;
        public readonly bool Ordered;
        public readonly string EncodedIdentifier;

        private TypedFeedKey(IdentityApp creator, bool ordered, string encodedIdentifier)
        {
            Creator = creator;
            Ordered = ordered;
            EncodedIdentifier = encodedIdentifier;
        }

        public bool IsIdentityFeed {
            get {
                 // Ordered with an empty identifier, matching the empty-key case in
                 // ParseWellKnownFeed.
                 return Ordered && EncodedIdentifier.Length == 0;
            }
        }


        public override string ToString() {
            return JsonUtils.SerializeObject(new object[]{
                Creator.ToString(),
                Ordered ? 1 : 0,
                EncodedIdentifier
            }, omitClassNames:false);
        }

        public static TypedFeedKey Parse(string key) {
            List<Object> list = JsonUtils.DeserializeObject<List<Object>>(key);
            // The flag is accepted boxed as either long or int; any nonzero value means ordered.
            var orderedUnknown = list[1] is long ? (int) ((long) list[1]) : (int) list[1];
            bool ordered = orderedUnknown != 0;
            return Explicit((string) list[0], (string) list[2], ordered);
        }

        public static TypedFeedKey GenerateTypedFeedKey(string identity, bool ordered = false) {
            // 32 random bytes, web-safe Base64 encoded, give a fresh identifier on each call.
            return new TypedFeedKey(IdentityApp.Parse(identity), ordered, CommonUtils.ToWebSafeBase64(CommonUtils.RandomBytes(32)));
        }

        public static TypedFeedKey GenerateControlFeedKey(string identity) {
            var rand = string.Format("{0}{1}", "control_", CommonUtils.RandomHexString(32));
            return new TypedFeedKey(IdentityApp.Parse(identity), ordered: false, encodedIdentifier: EncodeIdentifier(rand));
        }

        /// <summary>
        /// The same feed name gives the same identifier, e.g. Team gives web-safe Base64 of UTF-8
        /// "control_Team".
        /// </summary>
        public static TypedFeedKey GenerateControlFeedKey(string identity, string feedName) {
            var rand = string.Format("{0}{1}", "control_", feedName);
            return new TypedFeedKey(IdentityApp.Parse(identity), ordered: false, encodedIdentifier: EncodeIdentifier(rand));
        }

        public static TypedFeedKey GenerateAppFeedKey(string appId, string appFeedIdentifier, string ownerIdentity) {
            // Hashes "appId:appFeedIdentifier" with SHA-256, turns it into text with HashAsString
            // and prefixes app_ before encoding, so the same pair gives the same identifier.
            var resolvedAppFeedIdentifier = new SHA256Managed().ComputeHash(Encoding.UTF8.GetBytes(
                string.Format("{0}:{1}", appId, appFeedIdentifier)));
            var hash = CommonUtils.HashAsString(resolvedAppFeedIdentifier);
            var rand = string.Format("{0}{1}", "app_", hash);
            return new TypedFeedKey(IdentityApp.Parse(ownerIdentity), ordered: false, encodedIdentifier: EncodeIdentifier(rand));
        }


        public static TypedFeedKey Explicit(string identity, string encodedIdentifier, bool ordered = false) {
            return new TypedFeedKey(IdentityApp.Parse(identity), ordered, encodedIdentifier);
        }

        public static string EncodeIdentifier(string identifier) {
            return CommonUtils.ToWebSafeBase64(Encoding.UTF8.GetBytes(identifier));
        }
    }
}
