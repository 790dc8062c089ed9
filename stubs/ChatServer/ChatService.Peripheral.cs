// The chat service stand-in's other work: blobs by hash with upload and download tickets on its
// own HTTP port, the REST posts, published items (sticker packs and apps: those of the
// StickerPacks and Apps folders, the apps' pages served on the cluster's port, and those users
// make), item grants, scores kept per game, nearby items by
// distance, the feedback account, and the acknowledgements of what only tells the service
// something (push keys, cloud configuration, flags).
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Core;
using Core.Protocol;
using Gartevia;

namespace ChatServer
{
    public partial class ChatService
    {
        /// <summary>
        /// Blob tickets, RequireBlob and the HTTP Blob method share one store keyed by hash, and a
        /// PUT is kept only when the MD5 of its body equals the hash in its path. Published items
        /// live in State.Items under the string form of their LDItemId: NewItem builds the
        /// container, and Mutable reaches whichever of the app or sticker-pack system blocks is
        /// set. SaveItem, Publish and the folder loaders all set PublishedState to Published with a
        /// millisecond timestamp, which the listing filter compares with LastModified. Grants map a
        /// random token to an item id string. Scores are kept per game and scoreboard key and
        /// ranked in descending order from 1; ScoreOf's percentile is 100 × (count − index) /
        /// count, so the top of four scores gets 100 and the last gets 25. Nearby lookups filter by
        /// expiry and type, then keep items within a haversine distance of the request's radius,
        /// else the broadcast's, else 1000 metres.
        /// </summary>
        const string Published = "Published";

        void RegisterPeripheralHandlers()
        {
            On<LDGetUploadTicketRequest>((session, request) =>
            {
                Me(session);
                var hash = request.Metadata.Hash;
                return new LDGetUploadTicketResponse
                {
                    BlobUploadTicket = new LDBlobUploadTicket
                    {
                        UploadUrl = BlobUrl(hash),
                        UploadHeaders = new Dictionary<string, string> { { "Content-Type", request.Metadata.MimeType ?? "application/octet-stream" } },
                        Cluster = ClusterName,
                        IsPermanent = request.IsPermanent,
                        PermanenceRefTag = request.PermanenceRefTag,
                        AlreadyUploaded = _Store.HasBlob(hash),
                        BlobLinkString = BlobLink(hash),
                    },
                };
            });
            On<LDVerifyUploadCompletedRequest>((session, request) => RequireBlob(request.BlobUploadTicket.BlobLinkString));
            On<LDVerifyExistsAndPermanenceRequest>((session, request) => RequireBlob(request.BlobLinkString));
            On<LDGetDownloadTicketRequest>((session, request) =>
            {
                RequireBlob(request.BlobLinkString);
                return new LDGetDownloadTicketResponse { BlobDownloadTicket = new LDBlobDownloadTicket { Url = BlobUrl(GarteviaBlobProcessor.HashForGarteviaUrl(request.BlobLinkString)) } };
            });

            On<LDListPublishedItemsRequest>((session, request) =>
            {
                var items = State.Items.Values.Where(i => Type(i) == request.ItemType && Mutable(i).LastModifiedTimestamp > (request.LastModified ?? 0)).ToList();
                return new LDListItemsResponse
                {
                    ItemInfoListingContainer = new LDItemInfoListingContainer
                    {
                        AppInfoList = new LDAppInfoListingWrapper { Items = items.Where(i => i.AppInfo != null).Select(i => i.AppInfo).ToList() },
                        StickerPackInfoList = new LDStickerPackInfoListingWrapper { Items = items.Where(i => i.StickerPackInfo != null).Select(i => i.StickerPackInfo).ToList() },
                    },
                };
            });
            On<LDGetItemInfoRequest>((session, request) => new LDGetItemInfoResponse { ItemInfoContainer = Item(request.ItemId) });
            On<LDCreateItemInfoRequest>((session, request) => SaveItem(session, request.ItemType, request.Account, request.ItemId, request.ItemInfoUserMutableContainer));
            On<LDUserUpdateItemInfoRequest>((session, request) => SaveItem(session, request.ItemType, request.Account, request.ItemId, request.ItemInfoUserMutableContainer));
            On<LDDeleteItemRequest>((session, request) =>
            {
                var item = Item(new LDItemId { ItemType = request.ItemType, Creator = Me(session).Id, GivenId = request.ItemId });
                Mutable(item).PublishedState = "Deleted";
                Mutable(item).LastModifiedTimestamp = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                Changed();
                return null;
            });
            On<LDAddItemsToProfileRequest>((session, request) =>
            {
                var me = Me(session);
                foreach (var id in request.Items ?? new List<LDItemId>())
                    if (!me.ProfileItems.Any(i => i.ToString() == id.ToString()))
                        me.ProfileItems.Add(id);
                Changed();
                return null;
            });
            On<LDRemoveItemsFromProfileRequest>((session, request) =>
            {
                var ids = (request.Items ?? new List<LDItemId>()).Select(i => i.ToString()).ToList();
                Me(session).ProfileItems.RemoveAll(i => ids.Contains(i.ToString()));
                Changed();
                return null;
            });
            // A grant is the PIN of an item's share link; whoever opens the link gets the item.
            On<LDGenerateGrantForItemRequest>((session, request) =>
            {
                Item(request.ItemId);
                var grant = State.Grants.FirstOrDefault(g => g.Value == request.ItemId.ToString()).Key;
                if (grant == null)
                {
                    grant = CommonUtils.ToWebSafeBase64(RandomNumberGenerator.GetBytes(12));
                    State.Grants[grant] = request.ItemId.ToString();
                    Changed();
                }
                return new LDGenerateGrantForItemResponse { ShareLink = "omlet://item/add?pin=" + Uri.EscapeDataString(grant) };
            });
            On<LDDoesItemHaveGrantRequest>((session, request) => Value(State.Grants.ContainsValue(request.ItemId.ToString())));
            On<LDDeleteGrantForItemRequest>((session, request) =>
            {
                foreach (var grant in State.Grants.Where(g => g.Value == request.ItemId.ToString()).ToList())
                    State.Grants.Remove(grant.Key);
                Changed();
                return null;
            });
            On<LDGetItemUsingGrantRequest>((session, request) =>
            {
                string item;
                if (request.Grant == null || !State.Grants.TryGetValue(request.Grant, out item))
                    throw new Refusal("ItemNotFound", "no item has this grant");
                return new LDGetItemInfoResponse { ItemInfoContainer = State.Items[item] };
            });

            On<LDReportScoreRequest>((session, request) =>
            {
                var me = Me(session).Id;
                var scores = Scores(request.GameId, request.GameScoreboard);
                double best;
                if (request.Score.HasValue && (!scores.TryGetValue(me, out best) || request.Score.Value > best))
                {
                    scores[me] = request.Score.Value;
                    Changed();
                }
                return ScoreOf(scores, me, request.SimilarScoresGlobal || request.SimilarScoresLocal);
            });
            On<LDGetHighScoreRequest>((session, request) =>
                ScoreOf(Scores(request.GameId, request.GameScoreboard), request.Account ?? Me(session).Id, request.SimilarScoresGlobal || request.SimilarScoresLocal));
            On<LDGetTopScoresRequest>((session, request) => new LDScoresResponse
            {
                LocationType = request.LocationType,
                Scores = Ranked(Scores(request.GameId, request.GameScoreboard)).Take(request.NumScores ?? 20).ToList(),
            });
            On<LDCheckAccountOptedInRequest>((session, request) =>
            {
                Account account;
                return Value(State.Accounts.TryGetValue(request.Account ?? Me(session).Id, out account) && account.OptedInForChallenges);
            });
            On<LDOptInForAllGamesChallengesRequest>((session, request) =>
            {
                Me(session).OptedInForChallenges = request.OptIn;
                Changed();
                return null;
            });
            // The others who take challenges and have played the game.
            On<LDFindGamersRequest>((session, request) =>
            {
                var me = Me(session).Id;
                var scores = Scores(request.GameId, null);
                return new LDFindGamersResponse { Candidates = State.Accounts.Values.Where(a => a.Id != me && a.OptedInForChallenges && scores.ContainsKey(a.Id)).Select(a => a.Id).ToList() };
            });

            On<LDBroadcastItemRequest>((session, request) =>
            {
                var me = Me(session);
                var feed = Readable(session, request.Item.Feed);
                var item = request.Item;
                item.Broadcasted = true;
                item.Expiration = request.Ttl.HasValue ? DateTimeOffset.UtcNow.ToUnixTimeMilliseconds() + request.Ttl : null;
                item.FeedMetadata = new LDNearbyItemFeedMetadata
                {
                    FeedName = feed.Name,
                    ThumbnailLink = feed.ThumbnailLink,
                    ThumbnailDecryptedHash = feed.ThumbnailHash,
                    RequiresPin = request.Pin != null,
                    Latitude = request.Latitude ?? 0,
                    Longitude = request.Longitude ?? 0,
                    BroadcasterAccount = me.Id,
                };
                State.Nearby[feed.Feed.Encoded] = new NearbyItem { Account = me.Id, Item = item, Pin = request.Pin, Radius = request.Radius };
                Changed();
                return new LDBroadcastItemResponse { Pin = request.Pin };
            });
            On<LDUnbroadcastItemRequest>((session, request) =>
            {
                Me(session);
                if (request.Item != null && request.Item.Feed != null && State.Nearby.Remove(request.Item.Feed.Encoded))
                    Changed();
                return null;
            });
            On<LDSubscribeForNearbyItemsRequest>((session, request) => Ack(session));
            On<LDUnsubscribeForNearbyItemsRequest>((session, request) => Ack(session));
            // The items broadcast within their radius of the place asked from, nearest first.
            On<LDFetchNearbyItemsRequest>((session, request) =>
            {
                Me(session);
                var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
                var near = State.Nearby.Values
                    .Where(n => n.Item.Expiration == null || n.Item.Expiration > now)
                    .Where(n => request.ItemType == null || n.Item.ItemType == request.ItemType)
                    .Select(n => new { n.Item, Distance = Distance(request.Latitude ?? 0, request.Longitude ?? 0, n.Item.FeedMetadata.Latitude, n.Item.FeedMetadata.Longitude), Radius = request.Radius ?? n.Radius ?? 1000 })
                    .Where(n => n.Distance <= n.Radius)
                    .OrderBy(n => n.Distance);
                return new LDFetchNearbyItemsResponse { Items = near.Select(n => n.Item).ToList() };
            });

            On<LDGetFeedbackAccountRequest>((session, request) => Value(State.FeedbackAccount));
            // A new chat of that kind, with the caller in it.
            On<LDCreatePlaygroundRequest>((session, request) =>
            {
                var feed = Writable(session, LDFeed.Random(Me(session).Id));
                feed.Name = request.Type;
                WriteDetails(feed, Me(session).Id);
                return new LDCreatePlaygroundResponse { Feed = feed.Feed };
            });
            On<LDFlagUserRequest>((session, request) =>
            {
                Print(String.Format("{0} flags {1}: {2}", Me(session).Id, request.Account, request.Reason));
                return null;
            });
            On<LDRegisterPushNotificationKeyRequest>((session, request) => Ack(session));
            On<LDSetDingTimeoutRequest>((session, request) => Ack(session));
            On<LDRefreshCloudConfigRequest>((session, request) => Ack(session));
            On<LDSetCloudConfigRequest>((session, request) => Ack(session));
            On<LDDisconnectCloudSyncRequest>((session, request) => Ack(session));
            On<LDUpdateChallengeLocationRequest>((session, request) => Ack(session));
        }

        object Ack(Session session)
        {
            Me(session);
            return null;
        }

        string BlobUrl(byte[] hash)
        {
            return String.Format("http://127.0.0.1:{0}/blob/{1}", _ClusterPort, CommonUtils.ToWebSafeBase64(hash));
        }

        static string BlobLink(byte[] hash)
        {
            return String.Format("gartevia://{0}/blob/{1}", ClusterName, CommonUtils.ToWebSafeBase64(hash));
        }

        object RequireBlob(string link)
        {
            if (link == null || !_Store.HasBlob(GarteviaBlobProcessor.HashForGarteviaUrl(link)))
                throw new Refusal("BlobNotFound", link);
            return null;
        }

        // PUT /blob/<hash>: the bytes, when they have that hash; GET: the bytes.
        int Blob(string method, string name, byte[] body, string contentType, out byte[] answer, out string type)
        {
            var hash = CommonUtils.FromBase64String(Uri.UnescapeDataString(name));
            type = "text/plain";
            answer = new byte[0];
            if (method == "PUT" || method == "POST")
            {
                if (!MD5.HashData(body).SequenceEqual(hash))
                {
                    answer = Encoding.UTF8.GetBytes("the bytes have another hash");
                    return 400;
                }
                _Store.WriteBlob(body, contentType);
                Changed();
                return 200;
            }
            answer = _Store.ReadBlob(hash);
            if (answer == null)
                return NotFound(out answer, out type);
            string stored;
            type = State.BlobTypes.TryGetValue(Convert.ToHexString(hash), out stored) ? stored : "application/octet-stream";
            return 200;
        }

        // The REST calls under /a/api/0/: profile/update and access (joining a chat, a nearby
        // one by its PIN) do their work; the other posts are taken, as the client's queue needs.
        int Rest(string method, string path, byte[] body, out byte[] answer, out string type)
        {
            if (method != "POST")
                return NotFound(out answer, out type);
            answer = Encoding.UTF8.GetBytes("{}");
            type = "application/json";
            if (path == "profile/update")
                UpdateProfile(body);
            else if (path == "access")
                return Access(JsonUtils.DeserializeObject<YJACLUpdateRequest>(body));
            return 200;
        }

        int Access(YJACLUpdateRequest request)
        {
            FeedData feed;
            var requester = ByPrincipal(request.Requester);
            if (request.Feed == null || requester == null || !State.Feeds.TryGetValue(request.Feed, out feed))
                return 200;
            NearbyItem nearby;
            var pin = State.Nearby.TryGetValue(request.Feed, out nearby) ? nearby.Pin : feed.JoinPin;
            if (!feed.Members.Contains(requester.Id) && (pin == null ? nearby == null : pin != request.Pin))
                return 403;
            foreach (var entry in request.Batch ?? new List<YJACLUpdateEntry>())
            {
                var account = ByPrincipal(entry.Identity);
                if (entry.Op == "Add" && account != null)
                    AddMember(feed, account.Id, requester.Id);
            }
            return 200;
        }

        // An account by its id or by a principal ("kind:value") of one of its identities.
        Account ByPrincipal(string principal)
        {
            Account account = null;
            if (principal == null || State.Accounts.TryGetValue(principal, out account))
                return account;
            var split = principal.IndexOf(':');
            return split > 0 ? _Store.AccountByHash(Store.HashKey(principal.Substring(0, split), principal.Substring(split + 1))) : null;
        }

        static string Type(LDItemInfoContainer item)
        {
            return item.AppInfo != null ? LDItemId.ITEM_TYPE_APP : LDItemId.ITEM_TYPE_STICKER_PACK;
        }

        static LDItemInfoSystemMutable Mutable(LDItemInfoContainer item)
        {
            var system = ((LDItemInfo)item.AppInfo ?? item.StickerPackInfo).SystemMutableContainer;
            return (LDItemInfoSystemMutable)system.AppInfoSystemMutable ?? system.StickerPackInfoSystemMutable;
        }

        LDItemInfoContainer Item(LDItemId id)
        {
            LDItemInfoContainer item;
            if (id == null || !State.Items.TryGetValue(id.ToString(), out item))
                throw new Refusal("ItemNotFound", id == null ? null : id.ToString());
            return item;
        }

        // A user's item, made or changed: published at once, under the caller's account.
        object SaveItem(Session session, string itemType, string account, string givenId, LDItemInfoUserMutableContainer user)
        {
            var id = new LDItemId { ItemType = itemType, Creator = Me(session).Id, GivenId = givenId };
            LDItemInfoContainer item;
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            if (!State.Items.TryGetValue(id.ToString(), out item))
                State.Items[id.ToString()] = item = NewItem(id, now);
            ((LDItemInfo)item.AppInfo ?? item.StickerPackInfo).UserMutableContainer = user;
            Mutable(item).PublishedState = Published;
            Mutable(item).LastModifiedTimestamp = now;
            Changed();
            return null;
        }

        static LDItemInfoContainer NewItem(LDItemId id, long now)
        {
            if (id.ItemType == LDItemId.ITEM_TYPE_APP)
                return new LDItemInfoContainer
                {
                    AppInfo = new LDAppInfo
                    {
                        ImmutableContainer = new LDItemInfoImmutableContainer { AppInfoImmutable = new LDAppInfoImmutable { ItemId = id } },
                        SystemMutableContainer = new LDItemInfoSystemMutableContainer { AppInfoSystemMutable = new LDAppInfoSystemMutable { CreationTimestamp = now } },
                    },
                };
            return new LDItemInfoContainer
            {
                StickerPackInfo = new LDStickerPackInfo
                {
                    ImmutableContainer = new LDItemInfoImmutableContainer { StickerPackInfoImmutable = new LDStickerPackInfoImmutable { ItemId = id } },
                    SystemMutableContainer = new LDItemInfoSystemMutableContainer { StickerPackInfoSystemMutable = new LDStickerPackInfoSystemMutable { CreationTimestamp = now, Price = new LDPrice { Free = true } } },
                },
            };
        }

        // The packs of the StickerPacks folder beside the program (a folder a pack, a PNG file a
        // sticker), published under the stand-in's own (feedback) account the first time it sees
        // them.
        void LoadStickerPacks()
        {
            var folder = Path.Combine(AppContext.BaseDirectory, "StickerPacks");
            foreach (var pack in Directory.Exists(folder) ? Directory.GetDirectories(folder) : new string[0])
            {
                var id = new LDItemId { ItemType = LDItemId.ITEM_TYPE_STICKER_PACK, Creator = State.FeedbackAccount, GivenId = Path.GetFileName(pack) };
                if (State.Items.ContainsKey(id.ToString()))
                    continue;
                var stickers = new List<LDSticker>();
                foreach (var file in Directory.GetFiles(pack, "*.png").OrderBy(f => f))
                {
                    var png = File.ReadAllBytes(file);
                    var link = BlobLink(_Store.WriteBlob(png, "image/png"));
                    var size = PictureSize(png);
                    stickers.Add(new LDSticker
                    {
                        Id = Path.GetFileNameWithoutExtension(file),
                        Width = size.Width,
                        Height = size.Height,
                        ThumbnailBlobLinkString = link,
                        FullsizeBlobLinkString = link,
                    });
                }
                Publish(id, new LDItemInfoUserMutableContainer
                {
                    StickerPackInfoUserMutable = new LDStickerPackInfoUserMutable { Name = id.GivenId, Stickers = stickers },
                });
            }
        }

        // The apps of the Apps folder beside the program (a folder an app: app.json, its listing
        // as the client reads it, with its pages' addresses relative to the folder; icon.png; the
        // pages), published under the stand-in's own account the first time it sees them.
        void LoadApps()
        {
            foreach (var app in Directory.Exists(AppsFolder) ? Directory.GetDirectories(AppsFolder) : new string[0])
            {
                var id = new LDItemId { ItemType = LDItemId.ITEM_TYPE_APP, Creator = State.FeedbackAccount, GivenId = Path.GetFileName(app) };
                if (State.Items.ContainsKey(id.ToString()))
                    continue;
                var info = JsonUtils.DeserializeObject<LDAppInfoUserMutable>(File.ReadAllText(Path.Combine(app, "app.json")));
                var folder = new Uri(String.Format("http://127.0.0.1:{0}/apps/{1}/", _ClusterPort, Uri.EscapeDataString(id.GivenId)));
                info.WebUrl = info.WebUrl == null ? null : new Uri(folder, info.WebUrl).ToString();
                info.WebDrawer = info.WebDrawer == null ? null : new Uri(folder, info.WebDrawer).ToString();
                info.IconBlobLinkString = BlobLink(_Store.WriteBlob(File.ReadAllBytes(Path.Combine(app, "icon.png")), "image/png"));
                Publish(id, new LDItemInfoUserMutableContainer { AppInfoUserMutable = info });
            }
        }

        static string AppsFolder { get { return Path.Combine(AppContext.BaseDirectory, "Apps"); } }

        void Publish(LDItemId id, LDItemInfoUserMutableContainer user)
        {
            var now = DateTimeOffset.UtcNow.ToUnixTimeMilliseconds();
            var item = State.Items[id.ToString()] = NewItem(id, now);
            ((LDItemInfo)item.AppInfo ?? item.StickerPackInfo).UserMutableContainer = user;
            Mutable(item).PublishedState = Published;
            Mutable(item).LastModifiedTimestamp = now;
        }

        // GET /apps/<app>/<file>, /searches/<kind>/<file>: a file of the Apps folder (an app's
        // pages) or of the Searches folder (a search service's pictures).
        int FolderFile(string folder, string name, out byte[] answer, out string type)
        {
            var file = Path.GetFullPath(Path.Combine(folder, Uri.UnescapeDataString(name)));
            if (!file.StartsWith(folder + Path.DirectorySeparatorChar) || !File.Exists(file))
                return NotFound(out answer, out type);
            answer = File.ReadAllBytes(file);
            type = file.EndsWith(".html") ? "text/html" : file.EndsWith(".png") ? "image/png" : file.EndsWith(".gif") ? "image/gif" : "application/octet-stream";
            return 200;
        }

        Dictionary<string, double> Scores(LDItemId game, string scoreboard)
        {
            var key = (game == null ? "" : game.ToString()) + "/" + (scoreboard ?? "default");
            Dictionary<string, double> scores;
            if (!State.Scores.TryGetValue(key, out scores))
                State.Scores[key] = scores = new Dictionary<string, double>();
            return scores;
        }

        IEnumerable<LDScoreBoardEntry> Ranked(Dictionary<string, double> scores)
        {
            return scores.OrderByDescending(s => s.Value).Select((s, i) =>
            {
                Account account;
                State.Accounts.TryGetValue(s.Key, out account);
                return new LDScoreBoardEntry
                {
                    Account = s.Key,
                    ProfileName = account == null ? null : account.Name,
                    ProfilePictureLink = account == null ? null : account.PictureLink,
                    ProfileDecryptedHash = account == null ? null : account.PictureHash,
                    Score = s.Value,
                    Rank = i + 1,
                };
            });
        }

        // One scoreboard for everywhere: the global and local blocks are the same.
        LDScoreResponse ScoreOf(Dictionary<string, double> scores, string account, bool similar)
        {
            var ranked = Ranked(scores).ToList();
            var index = ranked.FindIndex(e => e.Account == account);
            if (index < 0)
                return new LDScoreResponse();
            var entry = ranked[index];
            var percentile = 100.0 * (ranked.Count - index) / ranked.Count;
            var near = similar ? ranked.Skip(Math.Max(0, index - 2)).Take(5).ToList() : null;
            return new LDScoreResponse
            {
                GlobalScore = entry.Score, GlobalRank = entry.Rank, GlobalPercentile = percentile, GlobalSimilarScores = near,
                LocalScore = entry.Score, LocalRank = entry.Rank, LocalPercentile = percentile, LocalSimilarScores = near,
            };
        }

        // Metres between two places on the earth's surface (haversine).
        static double Distance(double latitude1, double longitude1, double latitude2, double longitude2)
        {
            var radians = Math.PI / 180;
            var a = Math.Pow(Math.Sin((latitude2 - latitude1) * radians / 2), 2)
                + Math.Cos(latitude1 * radians) * Math.Cos(latitude2 * radians) * Math.Pow(Math.Sin((longitude2 - longitude1) * radians / 2), 2);
            return 2 * 6371000 * Math.Asin(Math.Sqrt(a));
        }
    }
}
