// Feeds (chats and control feeds): members and pending invitations, messages written with the
// server's timestamps (µs) and pushed to every connected device of every member, the dirty-feed
// sync and the fetches, realtime messages (typing), names, pictures and join links, and the
// direct chats that other apps' messages go to by phone number.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Security.Cryptography;
using System.Text;
using Core;
using Gartevia;

namespace ChatServer
{
    public partial class ChatService
    {
        /// <summary>
        /// Handlers registered by RegisterFeedHandlers look up a feed through Readable, which
        /// refuses any caller who is not in its member set. The alternative is Writable, which
        /// first creates a missing feed that names the caller's own account and then makes the same
        /// check. Every stored change goes through Write, which stamps the message with the next
        /// store timestamp, replaces any message with an equal typed id, moves LastWrite and pushes
        /// the message to every session of every member. AddMember, WriteDetails and removals are
        /// built on Write, so "!member" and "!feed_details" records are ordinary messages. The
        /// dirty-feed query compares LastWrite, or the time kept in Removed for a former member,
        /// with the caller's Since value. The paging queries return at most PageSize messages and
        /// set Partial when more matched, while realtime sends skip storage and reach only the
        /// sessions subscribed to that feed.
        /// </summary>
        const int PageSize = 100;

        void RegisterFeedHandlers()
        {
            On<LDGetDirtyFeedsRequest>((session, request) =>
            {
                var me = Me(session).Id;
                var dirty = new List<LDDirtyFeed>();
                foreach (var feed in State.Feeds.Values)
                {
                    long removed;
                    if (feed.Members.Contains(me) && feed.LastWrite > request.Since)
                        dirty.Add(new LDDirtyFeed { Feed = feed.Feed, Acceptance = "Push", LastWriteTime = feed.LastWrite, LastRenderableTime = feed.LastWrite });
                    else if (feed.Removed.TryGetValue(me, out removed) && removed > request.Since)
                        dirty.Add(new LDDirtyFeed { Feed = feed.Feed, Acceptance = "Push", LastWriteTime = removed });
                }
                return new LDDirtyFeedsResponse { Dirty = dirty.OrderBy(d => d.LastWriteTime).ToList(), Partial = false };
            });
            On<LDGetFeedStateRequest>((session, request) =>
            {
                var feed = Readable(session, request.Feed);
                return new LDFeedStateResponse { LastWriteTime = feed.LastWrite, AcceptanceState = "Push" };
            });
            // Any player's game tallies are open to every account (an opponent's are shown).
            On<LDGetMessageByIdRequest>((session, request) =>
            {
                FeedData feed = null;
                if (request.Feed == null || !request.Feed.IsControlFeed || !CommonUtils.ByteArraysEqual(request.Feed.Key, LDFeed.GAME_ACHIEVEMENTS))
                    feed = Readable(session, request.Feed);
                else if (Me(session) != null)
                    State.Feeds.TryGetValue(request.Feed.Encoded, out feed);
                return new LDGetMessageResponse { Message = feed == null ? null : feed.Messages.FirstOrDefault(m => SameId(m.Id, request.Id)) };
            });
            On<LDGetMessagesByTypeRequest>((session, request) =>
            {
                var feed = Readable(session, request.Feed);
                return new LDGetMessagesWithContinuationResponse { Messages = feed.Messages.Where(m => m.Id.Type == request.Type).ToList() };
            });
            On<LDGetMessagesSinceRequest>((session, request) =>
            {
                var later = Readable(session, request.Feed).Messages.Where(m => m.Timestamp > request.Timestamp).ToList();
                return new LDGetMessagesResponse { Messages = later.Take(PageSize).ToList(), Partial = later.Count > PageSize };
            });
            On<LDGetMessagesBeforeRequest>((session, request) =>
            {
                var before = Readable(session, request.Feed).Messages.Where(m => m.Timestamp < request.Timestamp).Reverse().ToList();
                return new LDGetMessagesResponse { Messages = before.Take(PageSize).ToList(), Partial = before.Count > PageSize };
            });

            On<LDCreateFeedRequest>((session, request) =>
            {
                Writable(session, request.Feed);
                return null;
            });
            On<LDOverwriteMessageRequest>((session, request) =>
            {
                var feed = Writable(session, request.Feed);
                return Value(Write(feed, new LDMessage
                {
                    Id = request.Id,
                    Owner = Me(session).Id,
                    Body = request.Body,
                    Metadata = request.Metadata,
                    Version = request.Version == 0 ? (long?)null : request.Version,
                }));
            });
            On<LDDeleteMessageRequest>((session, request) =>
            {
                var feed = Writable(session, request.Feed);
                return Value(Write(feed, new LDMessage { Id = request.Id, Owner = Me(session).Id, Deleted = true }));
            });

            On<LDAddMemberRequest>((session, request) =>
            {
                var feed = Writable(session, request.Feed);
                if (request.Member == null || !State.Accounts.ContainsKey(request.Member))
                    throw new Refusal("AccountNotFound", request.Member);
                AddMember(feed, request.Member, Me(session).Id);
                return null;
            });
            // The invited identity's account joins now, or when an account takes the identity.
            On<LDAddPendingInvitationRequest>((session, request) =>
            {
                var feed = Writable(session, request.Feed);
                var key = request.IdentityHash != null ? Store.HashKey(request.IdentityHash)
                    : request.Identity != null ? Store.HashKey(request.Identity.Type, request.Identity.Principal) : null;
                if (key == null)
                    throw new Refusal("InvalidIdentity");
                var account = _Store.AccountByHash(key);
                if (account != null)
                    AddMember(feed, account.Id, Me(session).Id);
                else if (!feed.Pending.Any(i => i.Hash == key))
                    feed.Pending.Add(new Invitation { Hash = key, Adder = Me(session).Id });
                Changed();
                return null;
            });
            On<LDRemoveMemberRequest>((session, request) =>
            {
                var feed = Writable(session, request.Feed);
                if (feed.Members.Contains(request.Member))
                {
                    // The removed member's devices take the removal too, then the feed is closed
                    // to them; the members left get a notice naming the remover and the removed.
                    var time = Write(feed, new LDMessage { Id = new LDTypedId { Type = "!member", Id = Encoding.UTF8.GetBytes(request.Member) }, Owner = Me(session).Id, Deleted = true });
                    feed.Members.Remove(request.Member);
                    feed.Removed[request.Member] = time;
                    Write(feed, new LDMessage
                    {
                        Id = new LDTypedId { Type = "removal_notice", Id = RandomNumberGenerator.GetBytes(32) },
                        Owner = Me(session).Id,
                        Body = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(new { removerAccount = Me(session).Id, removedAccount = request.Member })),
                    });
                }
                return null;
            });
            On<LDRemovePendingInvitationRequest>((session, request) =>
            {
                var feed = Writable(session, request.Feed);
                if (request.IdentityHash != null)
                    feed.Pending.RemoveAll(i => i.Hash == Store.HashKey(request.IdentityHash));
                Changed();
                return null;
            });
            On<LDSetFeedNameRequest>((session, request) =>
            {
                var feed = Writable(session, request.Feed);
                feed.Name = request.Name;
                WriteDetails(feed, Me(session).Id);
                return null;
            });
            On<LDSetFeedThumbnailRequest>((session, request) =>
            {
                var feed = Writable(session, request.Feed);
                feed.ThumbnailLink = request.BlobLinkString;
                feed.ThumbnailHash = request.DecryptedHash;
                WriteDetails(feed, Me(session).Id);
                return null;
            });
            On<LDGetJoinFeedLinkRequest>((session, request) =>
            {
                var feed = Writable(session, request.Feed);
                var me = Me(session);
                if (feed.JoinPin == null)
                {
                    feed.JoinPin = RandomNumberGenerator.GetInt32(1000000).ToString("D6");
                    Changed();
                }
                var info = new LDJoinFeedInfo { Feed = feed.Feed, Pin = feed.JoinPin, FeedName = feed.Name, FeedThumbnailLink = feed.ThumbnailLink, AdderAccount = me.Id, AdderName = me.Name, AdderThumbnailLink = me.PictureLink };
                return Value(String.Format("omlet://feed/join/{0}?pin={1}", CommonUtils.ToWebSafeBase64(Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(info))), feed.JoinPin));
            });
            On<LDJoinFeedRequest>((session, request) =>
            {
                FeedData feed;
                if (request.Feed == null || !State.Feeds.TryGetValue(request.Feed.Encoded, out feed) || feed.JoinPin == null || feed.JoinPin != request.Pin)
                    throw new Refusal("Unauthorized", "no such chat, or another PIN");
                AddMember(feed, Me(session).Id, Me(session).Id);
                return null;
            });

            On<LDSubscribeFeedRealtimeRequest>((session, request) =>
            {
                session.RealtimeFeeds.Add(Readable(session, request.Feed).Feed.Encoded);
                return null;
            });
            On<LDUnsubscribeFeedRealtimeRequest>((session, request) =>
            {
                if (request.Feed != null)
                    session.RealtimeFeeds.Remove(request.Feed.Encoded);
                return null;
            });
            // To the other members' devices that watch the feed now; nothing is kept.
            On<LDSendRealtimeRequest>((session, request) =>
            {
                var feed = Writable(session, request.Feed);
                var me = Me(session).Id;
                var time = _Store.NextTimestamp();
                var push = new LDRealtimeMessageDeliveryPush { Message = new LDRealtimeMessage { Type = request.Type, Timestamp = time, Sender = me, Body = request.Body, Feed = feed.Feed } };
                foreach (var member in feed.Members.Where(m => m != me))
                    foreach (var device in SessionsOf(member).Where(s => s.RealtimeFeeds.Contains(feed.Feed.Encoded)))
                        device.Push(push);
                return Value(time);
            });

            On<LDSetSmsParticipationRequest>((session, request) =>
            {
                Me(session).SmsOptOut = request.OptOut;
                Changed();
                return null;
            });
            On<LDGetDirectFeedRequest>((session, request) =>
            {
                var response = new LDGetDirectFeedResponse();
                var feed = DirectFeed(session, request.Sender, request.Recipients, request.FeedKind, out response.Accounts, out response.UnmappedIdentities, out response.OptOutIdentities);
                response.Feed = feed == null ? null : feed.Feed;
                return response;
            });
            On<LDSendDirectMessageRequest>((session, request) =>
            {
                var response = new LDSendDirectMessageResponse();
                var feed = DirectFeed(session, request.Sender, request.Recipients, request.FeedKind, out _, out response.UnmappedIdentities, out response.OptOutIdentities);
                if (feed != null)
                {
                    response.Feed = feed.Feed;
                    response.Timestamp = Write(feed, new LDMessage
                    {
                        Id = request.Id,
                        Owner = Me(session).Id,
                        Body = request.Body,
                        Version = request.Version == 0 ? (long?)null : request.Version,
                    });
                }
                return response;
            });
        }

        // The direct chat of the sender's and the recipients' accounts (found by their identities,
        // in the request's order), keyed as the client keys it and made once with them as its
        // members; null, with the identities no account holds or whose accounts opted out, where
        // there are any.
        FeedData DirectFeed(Session session, LDIdentity sender, List<LDIdentity> recipients, string kind, out List<string> accounts, out List<LDIdentity> unmapped, out List<LDIdentity> optedOut)
        {
            var me = Me(session).Id;
            accounts = new List<string>();
            unmapped = new List<LDIdentity>();
            optedOut = new List<LDIdentity>();
            foreach (var identity in new[] { sender }.Concat(recipients ?? new List<LDIdentity>()))
            {
                var account = identity == null ? null : _Store.AccountByIdentity(identity.Type, identity.Principal);
                if (account == null)
                    unmapped.Add(identity);
                else if (account.SmsOptOut)
                    optedOut.Add(identity);
                else
                    accounts.Add(account.Id);
            }
            if (unmapped.Count > 0 || optedOut.Count > 0)
            {
                accounts = null;
                unmapped = unmapped.Count > 0 ? unmapped : null;
                optedOut = optedOut.Count > 0 ? optedOut : null;
                return null;
            }
            unmapped = optedOut = null;
            var key = FeedUtils.MakeCanonicalFeedKey(accounts.ToList(), kind);
            FeedData feed;
            if (!State.Feeds.TryGetValue(key.Encoded, out feed))
            {
                feed = new FeedData { Feed = key };
                State.Feeds[key.Encoded] = feed;
                foreach (var account in accounts)
                    AddMember(feed, account, me);
            }
            return feed;
        }

        static bool SameId(LDTypedId a, LDTypedId b)
        {
            return a.Type == b.Type && (a.Id ?? new byte[0]).SequenceEqual(b.Id ?? new byte[0]);
        }

        FeedData Readable(Session session, LDFeed requested)
        {
            FeedData feed;
            if (requested == null || !State.Feeds.TryGetValue(requested.Encoded, out feed) || !feed.Members.Contains(Me(session).Id))
                throw new Refusal("Unauthorized", "not a member of this feed");
            return feed;
        }

        // The feed for a write by a member; a feed of the caller's own that is not here yet is
        // made (its creation and its first message may come in either order).
        FeedData Writable(Session session, LDFeed requested)
        {
            var me = Me(session).Id;
            FeedData feed;
            if (requested != null && !State.Feeds.ContainsKey(requested.Encoded) && requested.Account == me)
            {
                feed = new FeedData { Feed = requested };
                State.Feeds[requested.Encoded] = feed;
                AddMember(feed, me, me);
            }
            return Readable(session, requested);
        }

        // The owner's control feed of that key (its contacts), made when first written.
        FeedData ControlFeed(string owner, byte[] key)
        {
            var requested = LDFeed.SpecificControlFeed(owner, key);
            FeedData feed;
            if (!State.Feeds.TryGetValue(requested.Encoded, out feed))
            {
                feed = new FeedData { Feed = requested, Members = { owner } };
                State.Feeds[requested.Encoded] = feed;
            }
            return feed;
        }

        // Keeps the message (in place of any with its id) at a new server time, and sends it to
        // each member's devices; answers the time.
        long Write(FeedData feed, LDMessage message)
        {
            message.Timestamp = _Store.NextTimestamp();
            message.Feed = feed.Feed;
            feed.Messages.RemoveAll(m => SameId(m.Id, message.Id));
            feed.Messages.Add(message);
            feed.LastWrite = message.Timestamp;
            Changed();
            var push = new LDInboxDeliveryMessagePush { Message = message };
            foreach (var member in feed.Members)
                foreach (var device in SessionsOf(member))
                    device.Push(push);
            return message.Timestamp;
        }

        // A "!member" record names the member and who added it; members who share a chat become
        // each other's contacts, so each side knows the other's name.
        void AddMember(FeedData feed, string account, string adder)
        {
            if (feed.Members.Contains(account))
                return;
            var others = feed.Feed.IsControlFeed ? new List<string>() : feed.Members.ToList();
            feed.Members.Add(account);
            feed.Removed.Remove(account);
            Write(feed, new LDMessage
            {
                Id = new LDTypedId { Type = "!member", Id = Encoding.UTF8.GetBytes(account) },
                Owner = adder,
                Body = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(new { adderAccount = adder })),
            });
            foreach (var other in others)
            {
                AddContact(State.Accounts[other], account, null);
                AddContact(State.Accounts[account], other, null);
            }
        }

        void WriteDetails(FeedData feed, string owner)
        {
            Write(feed, new LDMessage
            {
                Id = new LDTypedId { Type = "!feed_details", Id = new byte[0] },
                Owner = owner,
                Body = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(new { name = feed.Name, thumbnailLink = feed.ThumbnailLink, deHash = feed.ThumbnailHash })),
            });
        }
    }
}
