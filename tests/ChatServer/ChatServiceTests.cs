/*
 * Runs the chat service inside the test process against a fresh temporary folder and drives it end
 * to end through simulated devices. Each device has two socket clients: one to the identity
 * endpoint and one to the cluster. The constructor starts the service and keeps every line it
 * prints. The PIN and link helpers read those lines, so a test must trigger a registration before
 * asking for its code. SignUp chains these steps into a device that owns an account. Each test
 * aborts its clients before asserting, and Dispose stops the service and removes its folder.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using ChatServer;
using Core;
using Core.App;
using Core.Messaging;
using Gartevia;
using Xunit;

namespace Tests.ChatServer
{
    // The chat service stand-in in this process, and the client's own socket client
    // (WsRpcClient, with the configuration the stand-in writes) on both of its endpoints.
    public class ChatServiceTests : IDisposable
    {
        /// <summary>
        /// Bound that WaitAsync applies to every call and wait, so a request the service never
        /// answers fails the test after 30 seconds instead of hanging it.
        /// </summary>
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(30);
        /// <summary>
        /// A new folder per instance, named with a 32-hex-digit GUID, so separate tests never share
        /// service state; Dispose deletes it recursively.
        /// </summary>
        readonly string _Folder = Path.Combine(Path.GetTempPath(), "chat-service-" + Guid.NewGuid().ToString("N"));
        readonly ChatService _Service;
        /// <summary>
        /// Every printed line, in order. It is written by the service's Print callback and read by
        /// the test thread, so each access locks the list itself.
        /// </summary>
        readonly List<string> _Printed = new List<string>();

        /// <summary>
        /// xUnit builds one instance per test, so each test gets its own newly started service,
        /// folder and print log.
        /// </summary>
        public ChatServiceTests()
        {
            _Service = new ChatService(_Folder);
            // Print is set before Start, so no line printed at start-up or by a later request
            // escapes the helpers that scan _Printed.
            _Service.Print = line => { lock (_Printed) _Printed.Add(line); };
            _Service.Start();
        }

        public void Dispose()
        {
            // The service is disposed first; then its folder is removed together with everything
            // in it.
            _Service.Dispose();
            Directory.Delete(_Folder, true);
        }

        /// <summary>
        /// One simulated client installation: its identity client, its cluster client and, once
        /// signed up, its account id.
        /// </summary>
        class Device
        {
            public WsRpcClient<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer> Idp;
            public WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> Cluster;
            public string Account;
        }

        /// <summary>
        /// Both clients read the configuration file the running service wrote and share one random
        /// 32-byte key, so both connections belong to the same device. Only the identity client's
        /// interest is raised here; SignUp raises the cluster client's once an account exists.
        /// </summary>
        Device NewDevice()
        {
            // The configuration file is opened afresh for each device from the path the service
            // exposes.
            var configuration = new ClusterIdentities(File.OpenRead(_Service.ConfigurationPath));
            var key = RandomNumberGenerator.GetBytes(32);
            var device = new Device
            {
                Idp = new WsRpcClient<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer>("idp", "/device", configuration, key,
                    new WsRpcEncoder<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer>()),
                Cluster = new WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer>(ChatService.ClusterName, "/device", configuration, key,
                    new WsRpcEncoder<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer>()),
            };
            device.Idp.IncrementInterest();
            return device;
        }

        /// <summary>
        /// Returns the URL from the latest printed confirmation line for this address. The address
        /// is regex-escaped so '.' matches literally. Last throws if no such line has been printed
        /// yet, so this must follow the registration that prints it.
        /// </summary>
        string PrintedLink(string email)
        {
            lock (_Printed)
                return _Printed.Select(line => Regex.Match(line, "^Confirmation link for " + Regex.Escape(email) + ": (http://\\S+)$")).Last(m => m.Success).Groups[1].Value;
        }

        /// <summary>
        /// Returns the four-digit PIN from the latest matching line. Escaping matters here: an
        /// unescaped leading '+' would act as a regex quantifier. If the same number registers
        /// twice, the newest PIN wins.
        /// </summary>
        string PrintedPin(string phone)
        {
            lock (_Printed)
                return _Printed.Select(line => Regex.Match(line, "^PIN for " + Regex.Escape(phone) + ": (\\d{4})$")).Last(m => m.Success).Groups[1].Value;
        }

        /// <summary>
        /// Registers a phone identity and confirms it with the PIN the service printed. It then
        /// stores the account id from the confirmation. Only after that does it raise interest on
        /// the cluster client.
        /// </summary>
        async Task<Device> SignUp(string phone)
        {
            var device = NewDevice();
            var identity = new LDIdentity { Type = "phone", Principal = phone };
            await device.Idp.Call(new LDRegisterWithTokenRequest { Identity = identity }).WaitAsync(Timeout);
            var details = await device.Idp.Call<LDAccountDetailsResponse>(new LDConfirmTokenRequest { Identity = identity, Token = PrintedPin(phone) }).WaitAsync(Timeout);
            device.Account = details.AccountDetails.Account;
            device.Cluster.IncrementInterest();
            return device;
        }

        /// <summary>
        /// Checks three things: a wrong token is refused with a reason starting with "Token"; the
        /// right one gives an account on the service's cluster that carries the phone identity; and
        /// the cluster then serves a profile for that account.
        /// </summary>
        [Fact]
        public async Task SigningUpByPhoneTakesThePrintedPinAndGivesAnAccountOnTheCluster()
        {
            var device = NewDevice();
            var identity = new LDIdentity { Type = "phone", Principal = "+12065550123" };
            await device.Idp.Call(new LDRegisterWithTokenRequest { Identity = identity }).WaitAsync(Timeout);
            var pin = PrintedPin("+12065550123");

            // The wrong token is always four digits that differ from the real PIN: 0001 if the PIN
            // is 0000, otherwise 0000. Because it is tried first, the later success also shows
            // that one failed attempt leaves the PIN usable.
            var wrong = await Assert.ThrowsAsync<ApiException>(() => device.Idp.Call<LDAccountDetailsResponse>(
                new LDConfirmTokenRequest { Identity = identity, Token = pin == "0000" ? "0001" : "0000" }).WaitAsync(Timeout));
            var details = await device.Idp.Call<LDAccountDetailsResponse>(new LDConfirmTokenRequest { Identity = identity, Token = pin }).WaitAsync(Timeout);
            device.Cluster.IncrementInterest();
            var profile = await device.Cluster.Call<LDGetProfileDetailsResponse>(new LDGetProfileDetailsRequest()).WaitAsync(Timeout);
            // Clients are aborted before the asserts, so a failing assert leaves no connection
            // open.
            device.Idp.Abort();
            device.Cluster.Abort();

            Assert.StartsWith("Token", wrong.Reason);
            Assert.Equal(ChatService.ClusterName, details.AccountDetails.Cluster);
            Assert.Contains(details.AccountDetails.Identities, i => i.Type == "phone" && i.Principal == "+12065550123");
            Assert.NotNull(profile.ProfileDetails);
        }

        /// <summary>
        /// A creates a chat, invites B's phone number as a pending member and writes a text. B must
        /// receive that text as a live push, see the chat among its dirty feeds, and find in the
        /// chat both a member record for B's account and the text with the send timestamp.
        /// </summary>
        [Fact]
        public async Task ATextInANewChatReachesTheInvitedPhoneNumbersAccount()
        {
            var a = await SignUp("+12065550101");
            var b = await SignUp("+12065550102");
            // Completed by the first pushed message of type text; TrySetResult ignores anything
            // later, so extra pushes cannot fault it.
            var pushed = new TaskCompletionSource<LDMessage>();
            // B subscribes to inbox-delivery pushes before anything is sent. A push that arrives
            // early is still kept by the completion source.
            await b.Cluster.CallForServices(null, new Dictionary<string, Action<object>>
            {
                { LDInboxDeliveryMessagePush.JsonTypeName, push => { var m = ((LDInboxDeliveryMessagePush)push).Message; if (m.Id.Type == "text") pushed.TrySetResult(m); } },
            }).WaitAsync(Timeout);
            // B's first request on the cluster: from then on the stand-in pushes to this session.
            await b.Cluster.Call<LDDirtyFeedsResponse>(new LDGetDirtyFeedsRequest()).WaitAsync(Timeout);

            // A random chat feed owned by A's account.
            var chat = LDFeed.Random(a.Account);
            await a.Cluster.Call(new LDCreateFeedRequest { Feed = chat }).WaitAsync(Timeout);
            // B is invited by a hash of the phone number, not by account id, so the service has to
            // map that hash to B's account for the push to reach B.
            await a.Cluster.Call(new LDAddPendingInvitationRequest { Feed = chat, IdentityHash = LDIdentityHash.Create(RawIdentity.Create("+12065550102", RawIdentity.IdentityType.PhoneNumber)) }).WaitAsync(Timeout);
            // The call's result, cast to long, is the send timestamp; the pushed message and the
            // fetched message must both carry exactly this value.
            var sent = (long)await a.Cluster.Call(new LDOverwriteMessageRequest
            {
                Feed = chat,
                Id = new LDTypedId { Type = "text", Id = RandomNumberGenerator.GetBytes(32) },
                Body = Encoding.UTF8.GetBytes("{\"text\":\"hello\"}"),
            }).WaitAsync(Timeout);
            var received = await pushed.Task.WaitAsync(Timeout);
            var dirty = await b.Cluster.Call<LDDirtyFeedsResponse>(new LDGetDirtyFeedsRequest()).WaitAsync(Timeout);
            var fetched = await b.Cluster.Call<LDGetMessagesResponse>(new LDGetMessagesSinceRequest { Feed = chat }).WaitAsync(Timeout);
            foreach (var device in new[] { a, b })
            {
                device.Idp.Abort();
                device.Cluster.Abort();
            }

            Assert.Equal("{\"text\":\"hello\"}", Encoding.UTF8.GetString(received.Body));
            Assert.Equal(a.Account, received.Owner);
            Assert.Equal(sent, received.Timestamp);
            Assert.Contains(dirty.Dirty, d => d.Feed.Encoded == chat.Encoded);
            // The member message's id holds B's account id as UTF-8 bytes, which shows the pending
            // invitation was resolved to B's account.
            Assert.Contains(fetched.Messages, m => m.Id.Type == "!member" && Encoding.UTF8.GetString(m.Id.Id) == b.Account);
            Assert.Contains(fetched.Messages, m => m.Id.Type == "text" && m.Timestamp == sent);
        }

        /// <summary>
        /// A uploads B's number to the address book before B links a chosen ID. The test then
        /// checks that the ID appears both in the contact record in A's contacts control feed and
        /// in the contact profile A reads for B.
        /// </summary>
        [Fact]
        public async Task AnIdChosenAfterAContactKnewTheAccountIsInTheContactsRecordAndTheProfile()
        {
            var a = await SignUp("+12065550101");
            var b = await SignUp("+12065550102");
            // A knows B by B's number; then B chooses an ID.
            await a.Cluster.Call(new LDUploadAddressBookEntriesRequest { IdentityHashes = new List<LDIdentityHash> { LDIdentityHash.Create(RawIdentity.Create("+12065550102", RawIdentity.IdentityType.PhoneNumber)) } }).WaitAsync(Timeout);
            // The link is made on B's identity client, yet the change must show up in data A reads
            // from the cluster.
            await b.Idp.Call<LDAccountDetailsResponse>(new LDLinkOmletIdentityRequest { Identity = new LDIdentity { Type = "omlet", Principal = "boris_b" } }).WaitAsync(Timeout);
            var contacts = await a.Cluster.Call<LDGetMessagesResponse>(new LDGetMessagesSinceRequest { Feed = LDFeed.SpecificControlFeed(a.Account, LDFeed.CONTACTS) }).WaitAsync(Timeout);
            var profile = await a.Cluster.Call<LDGetOmletContactProfileResponse>(new LDGetOmletContactProfileRequest { RequestedAccount = b.Account }).WaitAsync(Timeout);
            foreach (var device in new[] { a, b })
            {
                device.Idp.Abort();
                device.Cluster.Abort();
            }

            // Takes the latest contact message in A's contacts feed, deserializes its body as a
            // stored object and reads its details through IContactObj; the cast throws if the body
            // is not a contact object.
            var record = ((global::Core.Model.IContactObj)JsonUtils.DeserializeObject<global::Core.Model.DbObj>(contacts.Messages.Last(m => m.Id.Type == "!contact").Body)).Details;
            Assert.Contains(record.Identities, i => i.Type == "omlet" && i.Principal == "boris_b");
            Assert.Contains(profile.ContactProfile.Identities, i => i.Type == "omlet" && i.Principal == "boris_b");
        }

        /// <summary>
        /// Both sign-up by e-mail and adding an e-mail address complete out of band: the service
        /// prints a link, and the test opens it over HTTP. First a new address gets an account once
        /// its link is opened, and the link is dead afterwards. Then an address added to an
        /// existing phone account joins that account's identities.
        /// </summary>
        [Fact]
        public async Task AnEmailAddressIsConfirmedByItsPrintedLinkForANewAccountAndForAnAccountThatAddsIt()
        {
            var http = new HttpClient();
            var c = NewDevice();
            var told = new TaskCompletionSource<object>();
            // Any push on C's identity client counts as notice that the link was opened; the test
            // waits for it before asking whether the identity is linked.
            c.Idp.Push += push => told.TrySetResult(push);
            await c.Idp.Call(new LDRegisterWithTokenRequest { Identity = new LDIdentity { Type = "email", Principal = "carol@example.org" } }).WaitAsync(Timeout);
            var opened = await http.GetAsync(PrintedLink("carol@example.org")).WaitAsync(Timeout);
            await told.Task.WaitAsync(Timeout);
            var signedUp = await c.Idp.Call<LDAccountDetailsResponse>(new LDCheckIdentityLinkedRequest()).WaitAsync(Timeout);
            // The address registered only once, so PrintedLink returns the same link. Opening it a
            // second time must give 404, which makes a confirmation link single-use.
            var openedAgain = await http.GetAsync(PrintedLink("carol@example.org")).WaitAsync(Timeout);

            // A, signed in by phone, adds an e-mail address to A's account (Account Management).
            var a = NewDevice();
            var phone = new LDIdentity { Type = "phone", Principal = "+12065550101" };
            await a.Idp.Call(new LDRegisterWithTokenRequest { Identity = phone }).WaitAsync(Timeout);
            var account = (await a.Idp.Call<LDAccountDetailsResponse>(new LDConfirmTokenRequest { Identity = phone, Token = PrintedPin(phone.Principal) }).WaitAsync(Timeout)).AccountDetails.Account;
            // Passing the account makes this registration add the address to that account instead
            // of creating a new one, as the later assert on the account id checks.
            await a.Idp.Call(new LDRegisterWithTokenRequest { Account = account, Identity = new LDIdentity { Type = "email", Principal = "alice@example.org" } }).WaitAsync(Timeout);
            await http.GetAsync(PrintedLink("alice@example.org")).WaitAsync(Timeout);
            var linked = await a.Idp.Call<LDAccountDetailsResponse>(new LDCheckIdentityLinkedRequest()).WaitAsync(Timeout);
            a.Idp.Abort();
            c.Idp.Abort();

            Assert.Equal(HttpStatusCode.OK, opened.StatusCode);
            Assert.Equal(HttpStatusCode.NotFound, openedAgain.StatusCode);
            Assert.Equal(ChatService.ClusterName, signedUp.AccountDetails.Cluster);
            Assert.Contains(signedUp.AccountDetails.Identities, i => i.Type == "email" && i.Principal == "carol@example.org");
            Assert.Equal(account, linked.AccountDetails.Account);
            Assert.Contains(linked.AccountDetails.Identities, i => i.Type == "email" && i.Principal == "alice@example.org");
            Assert.Contains(linked.AccountDetails.Identities, i => i.Type == "phone" && i.Principal == "+12065550101");
        }

        /// <summary>
        /// Covers the whole challenge flow. A challenge to an opponent who has not opted in is
        /// refused. After opting in, the opponent gets it in the challenges feed as Pending. The
        /// opponent's answer completes it and closes it to further answers, and A's tallies against
        /// B record the win.
        /// </summary>
        [Fact]
        public async Task AChallengeReachesTheOpponentWhoseAnswerGivesBothTheResultAndTheTallies()
        {
            var a = await SignUp("+12065550101");
            var b = await SignUp("+12065550102");
            var game = new LDItemId { ItemType = LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.superomlet" };
            // The challenge id is the initiator's account plus 8 random bytes, so every run sends
            // a new challenge.
            var id = new LDGameChallengeId { Account = a.Account, Id = RandomNumberGenerator.GetBytes(8) };
            var extend = new LDExtendChallengeRequest { Id = id, ReceiverAccount = b.Account, GameId = game, Score = 180 };
            // The same request object is sent twice: first refused with UserNotOptedIn, then
            // accepted once B opts in to challenges for all games.
            var optedOut = await Assert.ThrowsAsync<ApiException>(() => a.Cluster.Call(extend).WaitAsync(Timeout));
            await b.Cluster.Call(new LDOptInForAllGamesChallengesRequest { OptIn = true }).WaitAsync(Timeout);
            await a.Cluster.Call(extend).WaitAsync(Timeout);
            var received = await b.Cluster.Call<LDGetMessagesResponse>(new LDGetMessagesSinceRequest { Feed = LDFeed.SpecificControlFeed(b.Account, LDFeed.GAME_CHALLENGES) }).WaitAsync(Timeout);
            await b.Cluster.Call(new LDGameChallengeCompleteRequest { Id = id, Score = 150 }).WaitAsync(Timeout);
            // A second answer to an already answered challenge is refused with ChallengeExpired.
            var answeredAgain = await Assert.ThrowsAsync<ApiException>(() => b.Cluster.Call(new LDGameChallengeCompleteRequest { Id = id, Score = 200 }).WaitAsync(Timeout));
            var result = await a.Cluster.Call<LDGetMessagesResponse>(new LDGetMessagesSinceRequest { Feed = LDFeed.SpecificControlFeed(a.Account, LDFeed.GAME_CHALLENGES) }).WaitAsync(Timeout);
            // B reads A's tallies against B in this game, as an opponent's are shown.
            var key = game.CreateKey().Concat(Encoding.UTF8.GetBytes("^" + b.Account)).ToArray();
            var tally = await b.Cluster.Call<LDGetMessageResponse>(new LDGetMessageByIdRequest { Feed = LDFeed.SpecificControlFeed(a.Account, LDFeed.GAME_ACHIEVEMENTS), Id = new LDTypedId { Type = "!vsStats", Id = key } }).WaitAsync(Timeout);
            foreach (var device in new[] { a, b })
            {
                device.Idp.Abort();
                device.Cluster.Abort();
            }

            Assert.Equal("GameChallengeService_UserNotOptedIn", optedOut.Reason);
            Assert.Equal("GameChallengeService_ChallengeExpired", answeredAgain.Reason);
            var challenge = received.Messages.Single(m => m.Id.Type == "challenge");
            Assert.Equal(JsonUtils.SerializeObject(id), JsonUtils.SerializeObject(JsonUtils.DeserializeObject<LDGameChallengeId>(challenge.Id.Id)));
            var sent = JsonUtils.DeserializeObject<ChallengeProcessor.GameChallengeMessage>(challenge.Body);
            // The score literals are written as long because comparing a boxed int with a boxed
            // long for equality gives false.
            Assert.Equal(new object[] { "Pending", a.Account, b.Account, 180L }, new object[] { sent.State, sent.Initiator, sent.Receiver, sent.InitiatorScore });
            Assert.Equal(game.CreateKey(), sent.EncodedGameId);
            var answered = JsonUtils.DeserializeObject<ChallengeProcessor.GameChallengeMessage>(result.Messages.Last(m => m.Id.Type == "challenge").Body);
            Assert.Equal(new object[] { "Complete", 180L, 150L }, new object[] { answered.State, answered.InitiatorScore, answered.ReceiverScore });
            var stats = JsonUtils.DeserializeObject<GamesUtil.GameChallengeStatsObj>(tally.Message.Body);
            // A scored 180 against B's 150 and started the challenge: one win, no loss, one
            // initiated.
            Assert.Equal(new[] { 1L, 0L, 1L }, new[] { stats.Won, stats.Lost, stats.Initiated });
        }

        /// <summary>
        /// The published app listing must hold exactly one item whose given id is Notes. That item
        /// must pass the Android filter, be in the Published state and have an icon link in the
        /// service's blob scheme. Its web URL must serve an HTML page titled Notes.
        /// </summary>
        [Fact]
        public async Task TheAppsFolderIsPublishedWithItsPageServed()
        {
            var a = await SignUp("+12065550101");
            var listed = await a.Cluster.Call<LDListItemsResponse>(new LDListPublishedItemsRequest { ItemType = LDItemId.ITEM_TYPE_APP }).WaitAsync(Timeout);
            a.Idp.Abort();
            a.Cluster.Abort();
            var app = listed.ItemInfoListingContainer.AppInfoList.Items.Single(i => i.ImmutableContainer.AppInfoImmutable.ItemId.GivenId == "Notes");
            // The page is fetched with a plain HttpClient after both socket clients are aborted,
            // so it is served over ordinary HTTP without the session.
            var page = await new HttpClient().GetAsync(app.UserMutableContainer.AppInfoUserMutable.WebUrl).WaitAsync(Timeout);

            Assert.True(OmletItemUtils.filterAndroidApp(app));
            Assert.Equal("Published", app.SystemMutableContainer.AppInfoSystemMutable.PublishedState);
            Assert.StartsWith("gartevia://", app.UserMutableContainer.AppInfoUserMutable.IconBlobLinkString);
            Assert.Equal("text/html", page.Content.Headers.ContentType.MediaType);
            Assert.Contains("<title>Notes</title>", await page.Content.ReadAsStringAsync());
        }
    }
}
