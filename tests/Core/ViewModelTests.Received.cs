/*
 * Tests how received messages are handled. Each one is fed to the shared GarteviaMessageProcessor
 * as if it came live, then the result is read back from the store or watched through the
 * EventCoordinator's events. KnownChat stores a chat first, Message builds messages with rising
 * timestamps, and ObjFor finds the stored object a message became through the reference keyed by
 * feed and typed id. Tests change shared app state such as InitialInstall and handlers, and each
 * uses its own chat key to stay apart from the others.
 */
using System;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using Core;
using Core.App;
using Core.Messaging;
using Core.Model;
using Gartevia;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// Messages received into the app's pipeline (as a push or a sync hands them in), each to
    /// the processor of its type, read back from the app's store.
    /// </summary>
    public partial class ViewModelTests
    {
        /// <summary>
        /// Every message in these tests goes through the one processor of the shared pipeline.
        /// </summary>
        static GarteviaMessageProcessor Processor
        {
            get { return Pipeline.SharedInstance.Client.MessageProcessor; }
        }

        // A chat known from an earlier sync (with its picture, so none is made for it).
        static async Task<LDFeed> KnownChat(string key)
        {
            // Startup is awaited here too, so a test that begins with KnownChat needs nothing else
            // before using the pipeline.
            await AppSupport.StartupApplicationTask;
            // The chat's key is the UTF-8 of the test's own key, so each test works in a chat of
            // its own.
            var ld = new LDFeed { Account = "ann", Kind = "chat", Key = Encoding.UTF8.GetBytes(key) };
            // The encoded identifier comes from an LDMessage carrying the feed, and the tests
            // later look the Feed up by this same key.
            var encoded = new LDMessage { Feed = ld }.EncodedFeed;
            await Processor.ProcessActionAsync((storage, commit) =>
                storage.InsertObject(new Feed { Identifier = encoded, ThumbnailHash = new byte[] { 7 } }));
            return ld;
        }

        /// <summary>
        /// Holds the last timestamp handed out, in milliseconds, and is shared by every test in the
        /// class.
        /// </summary>
        static long _LastMillis;

        // Each message is newer than the one before (a message no newer than its record is taken
        // as one processed already).
        static LDMessage Message(LDFeed feed, string type, byte[] id, string owner, string json, long millis = 0)
        {
            // With millis at 0, the timestamp is the larger of the current time and one past the
            // last one given, so a clock reading 1000 twice yields 1000 and then 1001. An explicit
            // millis is used as given and leaves _LastMillis alone. Either value is multiplied by
            // 1000 for Timestamp.
            return new LDMessage
            {
                Feed = feed,
                Id = new LDTypedId { Type = type, Id = id },
                Timestamp = (millis == 0 ? (_LastMillis = Math.Max(JavaMilliTime.Now, _LastMillis + 1)) : millis) * 1000,
                Owner = owner,
                Body = Encoding.UTF8.GetBytes(json),
            };
        }

        /// <summary>
        /// Returns null when the message left no reference, as for one not yet applied or since
        /// deleted.
        /// </summary>
        static DbObj ObjFor(LDMessage msg)
        {
            return Shared.Storage.Locked(sc =>
            {
                var feed = sc.GetObjectByKey<Feed>(msg.EncodedFeed);
                // The reference is keyed by the stored feed's decoded feed together with the typed
                // id, and its Id then leads to the DbObj.
                var reference = sc.GetObjectByKey<MMessage>(LDMessage.EncodeFeedIdTypedId(feed.DecodedFeed, msg.Id));
                return reference == null ? null : sc.GetObjectByKey<DbObj>(reference.Id);
            });
        }

        [Fact]
        public async Task ASentTextShowsInItsChatAtOnceAndWaitsInTheOutboxWithItsCopyFromTheServiceLeftToTheSend()
        {
            // With no account signed in, the service's channel never opens: the text stays queued.
            var chat = await KnownChat("sending");
            // The test picks the text's typed id, byte 30, so the service's copy below can carry
            // the same id.
            var request = new LDOverwriteMessageRequest { Feed = chat, Id = new LDTypedId { Type = "text", Id = new byte[] { 30 } }, Body = Encoding.UTF8.GetBytes("{\"text\":\"on my way\"}") };
            // The text and its outgoing record are expected to be stored by the time SendMessage
            // returns, since the checks run right after it.
            await Pipeline.SharedInstance.Client.MessageSender.SendMessage(request);

            // Only the feed and id of this LDMessage matter to ObjFor.
            var shown = ObjFor(new LDMessage { Feed = chat, Id = request.Id });
            Assert.Equal("on my way", shown.Text);
            var outgoing = Shared.Storage.Locked(sc => sc.GetObjectById<MOutgoing>(shown.OutgoingId));
            // The outgoing record's Data holds the serialized handler, and its request must match
            // the one sent.
            var queued = JsonUtils.DeserializeObject<MessageOverwriteHandler>(outgoing.Data);
            Assert.Equal(request.Body, queued.Request.Body);
            Assert.Equal(chat.Encoded, queued.Request.Feed.Encoded);

            // The service's copy that comes back while the send is pending is left to the send.
            await Processor.ProcessLiveReceived(Message(chat, "text", request.Id.Id, null, "{\"text\":\"on my way\"}"));
            // The object still points at the same outgoing record, so the copy did not replace the
            // pending send.
            Assert.Equal(outgoing.Id, ObjFor(new LDMessage { Feed = chat, Id = request.Id }).OutgoingId);
        }

        [Fact]
        public async Task AChatsMembersAndNameFollowWhatTheServiceSends()
        {
            var chat = await KnownChat("members");
            await AddPerson("member-gil", "Gil");
            await AddPerson("member-hal", "Hal");
            // The cache is cleared on every read, so each call sees what the processor last
            // stored.
            Func<Feed> stored = () => Shared.Storage.Locked(sc => { sc.ClearCache(); return sc.GetObjectByKey<Feed>(chat.Encoded); });
            // Member names are sorted so the comparison doesn't depend on stored order.
            Func<string[]> members = () => Shared.Storage.Locked(sc => sc.App.IdentitiesForFeed(stored())).Select(i => i.Name).OrderBy(n => n).ToArray();
            // This is one base time for the test's messages, and each later change to a record
            // uses a larger millis so it counts as newer.
            var now = JavaMilliTime.Now;
            // The chat's screens are told of its new name.
            var names = new System.Collections.Concurrent.BlockingCollection<string>();
            // Only changes to this test's chat are collected, since other chats' changes arrive on
            // the same event.
            EventCoordinator.FeedChangedHandler told = (s, e) => { if (e.Feed.Identifier == chat.Encoded) names.Add(e.Feed.Name); };
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged += told;

            // A member message's id is the member's account in UTF-8. Both adds share one
            // timestamp because they are different records.
            await Processor.ProcessLiveReceived(Message(chat, "!member", Encoding.UTF8.GetBytes("member-gil"), "ann", "{\"adderAccount\":\"ann\"}", now));
            await Processor.ProcessLiveReceived(Message(chat, "!member", Encoding.UTF8.GetBytes("member-hal"), "ann", "{\"adderAccount\":\"ann\"}", now));
            // The details record has its own id, 20, which is reused below so the later rename
            // replaces it.
            await Processor.ProcessLiveReceived(Message(chat, "!feed_details", new byte[] { 20 }, "ann", "{\"name\":\"Trip\"}", now + 1));
            Assert.Equal(new[] { "Gil", "Hal" }, members());
            Assert.Equal("Trip", stored().Name);
            string name = null;
            // Notices are taken until one carries the new name, waiting up to ten seconds for
            // each, because earlier notices for the chat may carry another name.
            while (name != "Trip" && names.TryTake(out name, 10000)) { }
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged -= told;
            Assert.Equal("Trip", name);

            // The removal reuses the member's id with a later time and is marked Deleted.
            var removal = Message(chat, "!member", Encoding.UTF8.GetBytes("member-hal"), "ann", "{}", now + 2);
            removal.Deleted = true;
            await Processor.ProcessLiveReceived(removal);
            // With its name cleared, the chat is named after its members.
            await Processor.ProcessLiveReceived(Message(chat, "!feed_details", new byte[] { 20 }, "ann", "{\"name\":\"\"}", now + 3));
            // The cleared name leaves the one remaining member to name the chat.
            Assert.Equal(new[] { "Gil" }, members());
            Assert.Equal("Gil", stored().Name);
        }

        [Fact]
        public async Task APersonsChatIsFoundByThemSoTheirProfileOpensItRatherThanANewOne()
        {
            var chat = await KnownChat("direct");
            // AddPerson's returned identity is what the chat is later looked up by.
            var kit = await AddPerson("direct-kit", "Kit");
            await Processor.ProcessLiveReceived(Message(chat, "!member", Encoding.UTF8.GetBytes("direct-kit"), "ann", "{\"adderAccount\":\"ann\"}"));

            // Given only that person, the lookup returns the stored chat they belong to.
            var found = await ActionUtility.GetFeedForIdentities(new System.Collections.Generic.List<Identity> { kit });
            Assert.Equal(chat.Encoded, found.Identifier);
        }

        [Fact]
        public async Task AMembersReadReceiptMovesHowFarTheyHaveReadForwardOnly()
        {
            var chat = await KnownChat("receipts");
            await AddPerson("reader-ida", "Ida");
            await Processor.ProcessLiveReceived(Message(chat, "!member", Encoding.UTF8.GetBytes("reader-ida"), "ann", "{\"adderAccount\":\"ann\"}"));
            // Both receipts share one id, so the second is an update of the first with a later
            // timestamp from Message.
            await Processor.ProcessLiveReceived(Message(chat, "lastRead", new byte[] { 60 }, "reader-ida", "{\"lastReadTime\":5000}"));
            // The update's read time of 4000 is earlier than 5000, so the stored value must not
            // move back.
            await Processor.ProcessLiveReceived(Message(chat, "lastRead", new byte[] { 60 }, "reader-ida", "{\"lastReadTime\":4000}"));

            var lastRead = Shared.Storage.Locked(sc =>
            {
                sc.ClearCache();
                var feed = sc.GetObjectByKey<Feed>(chat.Encoded);
                var ida = sc.GetObjectByKey<Identity>("gartevia:reader-ida");
                // The member row is keyed by IdentityFeed, built from the feed's and identity's
                // ids.
                return sc.GetObjectByKey<FeedMember>(new FeedMember { FeedId = feed.Id, IdentityId = ida.Id }.IdentityFeed).LastRead;
            });
            Assert.Equal(5000, lastRead);
        }

        [Fact]
        public async Task NewMessagesFromOthersCountAsUnreadInTheChatList()
        {
            var chat = await KnownChat("unread");
            // Signing in marks what the service sent before as read (here: before a minute ago).
            AppSupport.InitialInstall = JavaMilliTime.Now - 60000;
            var hi = Message(chat, "text", new byte[] { 50 }, "ann", "{\"text\":\"hi\"}");
            await Processor.ProcessLiveReceived(hi);
            await Processor.ProcessLiveReceived(Message(chat, "text", new byte[] { 51 }, "ann", "{\"text\":\"are you there?\"}"));
            // An edit of a message already counted is not a new one.
            await Processor.ProcessLiveReceived(Message(chat, "text", new byte[] { 50 }, "ann", "{\"text\":\"hello\"}"));

            // The feed's row id is taken from a stored message, since the listing's rows carry
            // that id.
            var feedId = ObjFor(hi).FeedId;
            // Up to 1000 chats are listed, and this test's row is picked out by its feed id.
            var row = Shared.Storage.Locked(sc => sc.App.ListFeedsWithPictures<global::Core.AppModel.AppStorageContext.FeedWithPictures>(1000)).Single(r => r.FeedId == feedId);
            // The count is two distinct messages, since the edit of the first adds no third.
            Assert.Equal(2, row.UnreadCount);
        }

        [Fact]
        public async Task ANewMessageFromSomeoneElseIsNotified()
        {
            var chat = await KnownChat("notified");
            AppSupport.InitialInstall = JavaMilliTime.Now - 60000;
            var notified = new System.Collections.Generic.List<DbObj>();
            // The handler is shared app state, so it is cleared in finally whatever the outcome.
            AppSupport.ObjNotificationHandler = (storage, obj, timestamp) => notified.Add(obj);
            try
            {
                await Processor.ProcessLiveReceived(Message(chat, "text", new byte[] { 70 }, "ann", "{\"text\":\"ping\"}"));
            }
            finally
            {
                AppSupport.ObjNotificationHandler = null;
            }
            // Exactly one notification is raised, for the received message.
            Assert.Equal("ping", Assert.Single(notified).Text);
        }

        [Fact]
        public async Task LikesOnAMessageAreTalliedPerPersonAndAWithdrawnOrDeletedLikeIsTakenOff()
        {
            var chat = await KnownChat("likes");
            var text = Message(chat, "text", new byte[] { 1 }, "ann", "{\"text\":\"hi\"}");
            await Processor.ProcessLiveReceived(text);

            // A like's id is made by the sender from the liked message and the liker's account.
            var fromBob = Message(chat, "like", LikeSender.MakeLikeKey(text.Id, "bob").Id, "bob", "{\"Tally\":2}");
            // MakeLikeKey ties each like to the liked message and the liker, so each person holds
            // one like record per message.
            var fromCy = Message(chat, "like", LikeSender.MakeLikeKey(text.Id, "cy").Id, "cy", "{\"Tally\":1}");
            await Processor.ProcessLiveReceived(fromBob);
            await Processor.ProcessLiveReceived(fromCy);
            // The count is the sum of the tallies, 2 plus 1 giving 3.
            Assert.Equal(3, ObjFor(text).LikeCount);

            // Reusing the first liker's id with Tally 0 replaces their 2, giving 3 - 2 + 0 = 1.
            var withdrawn = Message(chat, "like", fromBob.Id.Id, "bob", "{\"Tally\":0}");
            await Processor.ProcessLiveReceived(withdrawn);
            Assert.Equal(1, ObjFor(text).LikeCount);

            // A like deleted by its sender is taken off too.
            var deleted = Message(chat, "like", fromCy.Id.Id, "cy", "{}");
            // Marked Deleted, the remaining like is taken off despite the empty body, bringing the
            // count to 0.
            deleted.Deleted = true;
            await Processor.ProcessLiveReceived(deleted);
            Assert.Equal(0, ObjFor(text).LikeCount);
        }

        [Fact]
        public async Task ACommentIsTiedToItsMessageAndCountedOnce()
        {
            var chat = await KnownChat("comments");
            var text = Message(chat, "text", new byte[] { 2 }, "ann", "{\"text\":\"hi\"}");
            await Processor.ProcessLiveReceived(text);

            // The comment points at its parent by referenceId, the base64 of the parent's encoded
            // typed id.
            var json = "{\"text\":\"nice\",\"referenceId\":\"" + Convert.ToBase64String(text.Id.Encoded) + "\"}";
            var comment = Message(chat, "comment", new byte[] { 3 }, "bob", json);
            await Processor.ProcessLiveReceived(comment);
            // The same comment edited comes again: it is not counted twice.
            await Processor.ProcessLiveReceived(Message(chat, "comment", new byte[] { 3 }, "bob", json.Replace("nice", "nicer")));

            var parent = ObjFor(text);
            // The comment arrived twice but is counted once.
            Assert.Equal(1, parent.CommentCount);
            var stored = ObjFor(comment);
            Assert.Equal(parent.Id, stored.ParentId);
            // The second arrival replaced the stored text.
            Assert.Equal("nicer", stored.Text);
        }

        [Fact]
        public async Task ALikeAndACommentThatArriveBeforeTheirMessageAreAppliedWhenItArrives()
        {
            var chat = await KnownChat("early");
            var text = Message(chat, "text", new byte[] { 8 }, "ann", "{\"text\":\"hi\"}");
            // The like arrives before the text it refers to, but its id is already made from that
            // text's id.
            await Processor.ProcessLiveReceived(Message(chat, "like", LikeSender.MakeLikeKey(text.Id, "bob").Id, "bob", "{\"Tally\":1}"));
            var comment = Message(chat, "comment", new byte[] { 9 }, "bob",
                "{\"text\":\"first\",\"referenceId\":\"" + Convert.ToBase64String(text.Id.Encoded) + "\"}");
            await Processor.ProcessLiveReceived(comment);
            // While its parent is missing, a comment leaves no stored object.
            Assert.Null(ObjFor(comment));

            // Receiving the parent applies the waiting like and comment to it.
            await Processor.ProcessLiveReceived(text);
            var parent = ObjFor(text);
            Assert.Equal(1, parent.LikeCount);
            Assert.Equal(1, parent.CommentCount);
            Assert.Equal(parent.Id, ObjFor(comment).ParentId);
        }

        [Fact]
        public async Task MessagesTheirSendersDeleteLeaveTheChatWhichShowsTheOneBefore()
        {
            var chat = await KnownChat("deletes");
            var first = Message(chat, "text", new byte[] { 40 }, "ann", "{\"text\":\"first\"}");
            var second = Message(chat, "text", new byte[] { 41 }, "ann", "{\"text\":\"second\"}");
            var comment = Message(chat, "comment", new byte[] { 42 }, "bob",
                "{\"text\":\"oops\",\"referenceId\":\"" + Convert.ToBase64String(first.Id.Encoded) + "\"}");
            await Processor.ProcessLiveReceived(first);
            await Processor.ProcessLiveReceived(second);
            await Processor.ProcessLiveReceived(comment);
            // The cache is cleared on each call, so the feed's latest state is read.
            Func<Feed> stored = () => Shared.Storage.Locked(sc => { sc.ClearCache(); return sc.GetObjectByKey<Feed>(chat.Encoded); });
            // The comment, received last, is what the chat shows.
            Assert.Equal(ObjFor(comment).Id, stored().RenderableObjId);

            // A delete names its target by referenceId, just as a comment does, and here it is
            // sent by the target's own sender.
            await Processor.ProcessLiveReceived(Message(chat, "delete", new byte[] { 43 }, "bob",
                "{\"referenceId\":\"" + Convert.ToBase64String(comment.Id.Encoded) + "\"}"));
            // With the comment gone, the chat shows the latest remaining message.
            Assert.Equal(ObjFor(second).Id, stored().RenderableObjId);
            await Processor.ProcessLiveReceived(Message(chat, "delete", new byte[] { 44 }, "ann",
                "{\"referenceId\":\"" + Convert.ToBase64String(second.Id.Encoded) + "\"}"));

            Assert.Null(ObjFor(comment));
            Assert.Null(ObjFor(second));
            // Deleting the comment also lowered its parent's comment count.
            Assert.Equal(0, ObjFor(first).CommentCount);
            // After both deletes, only the first message is left to show.
            Assert.Equal(ObjFor(first).Id, stored().RenderableObjId);
        }

        [Fact]
        public async Task AGameChallengeIsAnnouncedPendingAndItsFirstResultDecidesTheWinner()
        {
            var chat = await KnownChat("challenges");
            // Opted out of challenge notices, so no notice looks the other player's profile up.
            await GamesUtil.OptInToGaming(false, notifyServer: false);
            // The challenge's id is its JSON-serialized LDGameChallengeId.
            var id = Encoding.UTF8.GetBytes(JsonUtils.SerializeObject(new LDGameChallengeId { Account = "ann", Id = new byte[] { 4 } }));
            var game = "\"gameId\":{\"it\":\"App\",\"c\":\"maker\"}";
            var updates = new System.Collections.Generic.List<GameChallenge>();
            // Every challenge update is collected, and the final check keeps only those with this
            // challenge's key.
            AppPipelineProvider.Instance.EventCoordinator.ChallengeUpdated += (s, e) => updates.Add(e.Challenge);

            await Processor.ProcessLiveReceived(Message(chat, "challenge", id, "ann",
                "{\"state\":\"Pending\",\"initiator\":\"ann\",\"receiver\":\"bob\"," + game + "}"));
            // The first Complete result, 3 to 5, makes the receiver the winner.
            await Processor.ProcessLiveReceived(Message(chat, "challenge", id, "ann",
                "{\"state\":\"Complete\",\"initiator\":\"ann\",\"receiver\":\"bob\",\"initiatorScore\":3,\"receiverScore\":5," + game + "}"));
            // A later result for a decided match changes nothing.
            await Processor.ProcessLiveReceived(Message(chat, "challenge", id, "ann",
                "{\"state\":\"Complete\",\"initiator\":\"ann\",\"receiver\":\"bob\",\"initiatorScore\":9,\"receiverScore\":0," + game + "}"));

            // Deserializing and serializing the id again gives the key the challenge is stored
            // under.
            var key = JsonUtils.SerializeObject(JsonUtils.DeserializeObject<LDGameChallengeId>(id));
            var challenge = Shared.Storage.Locked(sc => sc.GetObjectByKey<GameChallenge>(key));
            Assert.Equal(MatchState.Completed, challenge.State);
            Assert.Equal(MatchWinner.Receiver, challenge.Winner);
            Assert.Equal(5, challenge.ReceiverScore);
            // Only one of the three arrivals is reported as an update for this challenge.
            Assert.Single(updates, c => c.EncodedChallengeId == key);
        }

        [Fact]
        public async Task AContactsProfileNamesThePersonAndLinksTheirAddressesUnlessItIsOlder()
        {
            var chat = await KnownChat("contacts");
            // The profile's v orders its versions: 2 here, then 1 and 3 below. It also carries a
            // name, a blocked flag and a list of linked addresses.
            await Processor.ProcessLiveReceived(Message(chat, "!contact", new byte[] { 10 }, "dan",
                "{\"c\":{\"a\":\"contact-dan\",\"n\":\"Dan\",\"v\":2,\"b\":false,\"i\":[{\"t\":\"email\",\"p\":\"dan@example.com\"}]}}"));
            // An older profile that comes late changes nothing; a newer one renames and blocks.
            await Processor.ProcessLiveReceived(Message(chat, "!contact", new byte[] { 11 }, "dan",
                "{\"c\":{\"a\":\"contact-dan\",\"n\":\"Old Dan\",\"v\":1,\"b\":false}}"));
            // The version 1 profile, arriving after version 2, left the name unchanged.
            var dan = Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>("gartevia:contact-dan"));
            Assert.Equal("Dan", dan.Name);
            await Processor.ProcessLiveReceived(Message(chat, "!contact", new byte[] { 12 }, "dan",
                "{\"c\":{\"a\":\"contact-dan\",\"n\":\"Daniel\",\"v\":3,\"b\":true}}"));

            dan = Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>("gartevia:contact-dan"));
            // Version 3 renames the person and sets Blocked.
            Assert.Equal("Daniel", dan.Name);
            Assert.True(dan.Blocked);
            var account = Shared.Storage.Locked(sc => sc.GetObjectByKey<MAccount>("contact-dan"));
            // The account points at the person's identity and keeps the address from version 2's
            // list, which the later versions left out without removing it.
            Assert.Equal(dan.Id, account.MasterIdentity);
            Assert.Contains("email:dan@example.com", account.LinkedIdentities);
        }

        [Fact]
        public async Task AnUnnamedChatTakesItsMembersNameWhenTheirContactDetailsArrive()
        {
            var chat = await KnownChat("named-later");
            // A member with no name yet joins a chat that has none.
            await Processor.ProcessLiveReceived(Message(chat, "!member", Encoding.UTF8.GetBytes("member-ivy"), "ann", "{\"adderAccount\":\"ann\"}"));
            await Processor.ProcessLiveReceived(Message(chat, "!contact", new byte[] { 14 }, "ivy", "{\"c\":{\"a\":\"member-ivy\",\"n\":\"Ivy\",\"v\":1,\"b\":false}}"));
            // The chat is renamed in an action of its own, after the contact's.
            await Processor.ProcessActionAsync((storage, commit) => { });
            // Awaiting an empty action lets the separate rename finish before the check.
            Assert.Equal("Ivy", Shared.Storage.Locked(sc => { sc.ClearCache(); return sc.GetObjectByKey<Feed>(chat.Encoded); }).Name);
        }

        [Fact]
        public async Task SomeoneTypingInAChatIsShownByNameWhileTheirActivityLasts()
        {
            var chat = await KnownChat("typing");
            await AddPerson("typing-eve", "Eve");
            await AddPerson("typing-fay", "Fay");
            var feedId = Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(chat.Encoded)).Id;
            // Activity watchers are registered per feed id.
            var activity = AppPipelineProvider.Instance.EventCoordinator.FeedActivity;
            var seen = new System.Collections.Concurrent.BlockingCollection<EventCoordinator.UserActivityEventArgs>();
            activity.AddWatcherForFeedActivity(feedId, (s, e) => seen.Add(e));

            // Realtime activity is not awaited; the test waits on the watcher instead. d sets how
            // long the activity lasts.
            Processor.ProcessLiveReceived(new LDRealtimeMessage { Type = "feedActivity", Feed = chat, Sender = "typing-eve",
                Timestamp = JavaMilliTime.Now * 1000, Body = Encoding.UTF8.GetBytes("{\"a\":\"typing\",\"d\":30}") });
            // Fay's activity lapsed a minute ago: it is told, but it is not current.
            Processor.ProcessLiveReceived(new LDRealtimeMessage { Type = "feedActivity", Feed = chat, Sender = "typing-fay",
                Timestamp = (JavaMilliTime.Now - 60000) * 1000, Body = Encoding.UTF8.GetBytes("{\"a\":\"typing\",\"d\":5}") });

            EventCoordinator.UserActivityEventArgs eve, fay;
            // Both activities are reported, each waited on for up to ten seconds, and the first
            // taken is expected to be the first sent.
            Assert.True(seen.TryTake(out eve, 10000));
            Assert.True(seen.TryTake(out fay, 10000));
            Assert.Equal("Eve", eve.SenderName);
            Assert.Equal("typing", eve.State);
            // Only the sender whose activity is current is listed for the chat.
            Assert.Equal(new[] { "typing-eve" }, activity.CurrentActivityForFeed(feedId).Keys);
        }

        [Fact]
        public async Task ASyncedPreferenceIsSavedUnderItsKeyAndALaterOneReplacesIt()
        {
            var chat = await KnownChat("preferences");
            // Both preferences use the same key under different ids, and the later one's value
            // wins.
            await Processor.ProcessLiveReceived(Message(chat, "preference", new byte[] { 5 }, "ann", "{\"key\":\"sound\",\"value\":\"off\"}"));
            await Processor.ProcessLiveReceived(Message(chat, "preference", new byte[] { 6 }, "ann", "{\"key\":\"sound\",\"value\":\"on\"}"));
            Assert.Equal("on", AppPreferences.Load("SynchronizedPreferences").Get<string>("sound", null));
            // It is in the preferences' file: read again from there, it is the same.
            AppPreferences.ClearCache();
            Assert.Equal("on", AppPreferences.Load("SynchronizedPreferences").Get<string>("sound", null));
        }

        [Fact]
        public async Task NearbySharingSettingsAreStoredAndTheChangeIsAnnounced()
        {
            var chat = await KnownChat("nearby");
            var changed = new TaskCompletionSource<bool>();
            AppPipelineProvider.Instance.EventCoordinator.NearbyChanged += (s, e) => changed.TrySetResult(true);
            // The settings carry a latitude, which is stored on the object and read back below.
            var settings = Message(chat, "!broadcastsettings", new byte[] { 7 }, "ann", "{\"broadcastSettings\":{},\"latitude\":47.6,\"longitude\":-122.3}");
            await Processor.ProcessLiveReceived(settings);

            // The announcement is awaited for up to ten seconds, and the assertion fails if the
            // delay finishes first.
            Assert.Same(changed.Task, await Task.WhenAny(changed.Task, Task.Delay(10000)));
            Assert.Equal(47.6, ObjFor(settings).Latitude);
        }

        // A chat's screen whose first refresh has run before Attach returns: the four workers of
        // LimitedActionRunner's pool each take one of four jobs queued behind the refresh and hold
        // it until all four are taken, so the worker that took the refresh is done with it.
        class ChatRefreshedWhileOpening : FeedContentViewModel
        {
            public ChatRefreshedWhileOpening(long feedId) : base(feedId) { }

            /// <summary>
            /// The base attach queues the first refresh, and this override then blocks until four
            /// pool jobs are all running.
            /// </summary>
            protected override void OnAttach()
            {
                base.OnAttach();
                // The count matches the pool's four workers: each job signals, then waits for the
                // rest, so all four must run at once for any to finish.
                var workers = new System.Threading.CountdownEvent(4);
                for (int i = 0; i < 4; i++)
                    new global::Core.Util.LimitedActionRunner(() => { workers.Signal(); workers.Wait(); }).Execute();
                workers.Wait();
            }
        }

        [Fact]
        public async Task AnOpenedChatShowsItsMessagesThoughItsFirstRefreshRunsBeforeTheOpeningEnds()
        {
            var chat = await KnownChat("first-load");
            var feedId = Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(chat.Encoded)).Id;
            var told = new TaskCompletionSource<bool>();
            // The watcher is added before the message is received so its notice can't be missed.
            AppPipelineProvider.Instance.EventCoordinator.AddObjWatcherForFeed(feedId, (s, e) => told.TrySetResult(true));
            await Processor.ProcessLiveReceived(Message(chat, "text", new byte[] { 8 }, "ann", "{\"text\":\"welcome\"}"));
            // The screen is made once the message's change is told, so the change starts no
            // refresh of its own that would load the chat after the opening.
            await told.Task.WaitAsync(TimeSpan.FromSeconds(10));
            var screen = new ChatRefreshedWhileOpening(feedId);

            screen.Attach();
            // Loaded is polled for up to ten seconds.
            Assert.True(System.Threading.SpinWait.SpinUntil(() => screen.Loaded, 10000));
            // The single post holds exactly one object, the received text.
            Assert.Equal("welcome", Assert.Single(screen.Posts.Items.SelectMany(p => p.Objects)).Text);
            screen.Destroy();
        }
    }
}
