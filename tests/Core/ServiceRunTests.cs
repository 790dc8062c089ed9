using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Threading.Tasks;
using ChatServer;
using Core;
using Core.Messaging;
using Core.Protocol;
using Gartevia;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// Jobs that reach the chat service, run as a user runs them: the host's runner in its own
    /// process (as the command line runs it) on a clean data folder, against the chat service
    /// stand-in in this process, with typed input. The other users are devices of the stand-in's
    /// protocol, on the client's socket client.
    /// </summary>
    public class ServiceRunTests : IClassFixture<ServiceRunTests.SignedInAgain>
    {
        static readonly TimeSpan Timeout = TimeSpan.FromSeconds(120);

        // A user's runner: what it prints is kept, a line at a time.
        public sealed class User : IDisposable
        {
            readonly Process _Process;
            readonly List<string> _Lines = new List<string>();
            public readonly string Data;

            public User(string data, string configuration)
            {
                Data = data;
                var run = new ProcessStartInfo("dotnet") { RedirectStandardInput = true, RedirectStandardOutput = true, RedirectStandardError = true };
                run.ArgumentList.Add(Path.Combine(AppContext.BaseDirectory, "Host.dll"));
                run.ArgumentList.Add(data);
                run.Environment["APP_SERVICE_CONFIG"] = configuration;
                _Process = Process.Start(run);
                _Process.OutputDataReceived += (sender, e) => { if (e.Data != null) lock (_Lines) _Lines.Add(e.Data); };
                _Process.ErrorDataReceived += (sender, e) => { };
                _Process.BeginOutputReadLine();
                _Process.BeginErrorReadLine();
            }

            public void Input(string line)
            {
                _Process.StandardInput.WriteLine(line);
                _Process.StandardInput.Flush();
            }

            // What it printed from the last echo of the input line on, once that holds the text.
            public string WaitFor(string input, string text)
            {
                var clock = Stopwatch.StartNew();
                while (true)
                {
                    string printed;
                    lock (_Lines)
                    {
                        var echo = _Lines.LastIndexOf("> " + input);
                        printed = echo < 0 ? "" : string.Join("\n", _Lines.Skip(echo));
                    }
                    if (printed.Contains(text))
                        return printed;
                    Assert.True(clock.Elapsed < Timeout, "no '" + text + "' after '" + input + "'; printed:\n" + printed);
                    Thread.Sleep(100);
                }
            }

            // What it printed from the input on, once that holds the text: a screen the app opens
            // by itself shows with the next input, so the app runs on a second at a time until it
            // does, for a minute at most.
            public string Settled(string input, string text)
            {
                var printed = WaitFor(input, "== ");
                for (var second = 1; second <= 60 && !printed.Contains(text); second++)
                {
                    var wait = "wait 1." + second.ToString("00");
                    Input(wait);
                    WaitFor(wait, "== ");
                    printed = WaitFor(input, "== ");
                }
                return printed;
            }

            // Back on the home screen: a chat another job opened is closed first. The wait is the
            // echo looked for, so each job types its own.
            public void Home(string wait)
            {
                Input(wait);
                if (!WaitFor(wait, "== ").Contains("== HomeActivityPhone"))
                    Input("back");
            }

            public void Dispose()
            {
                _Process.Kill(true);
                _Process.WaitForExit();
            }
        }

        /// <summary>
        /// The stand-in with two accounts: Kim Day's, named on the service from a device of its own,
        /// and the owner's, Lee Owner, with the ID lee.owner and a chat of one text and its join
        /// link. A user signs in again to Kim Day's account on the runner (the sign-in on the PIN
        /// screen takes a minute: one for the jobs that follow it), while a new user signs up on a
        /// runner of their own.
        /// </summary>
        public sealed class SignedInAgain : IDisposable
        {
            public const string Text = "hello by the link";
            public const string OwnerId = "lee.owner";
            readonly string _Folder = Path.Combine(Path.GetTempPath(), "service-run-tests-" + Guid.NewGuid().ToString("N"));
            readonly ChatService _Service;
            readonly List<string> _Printed = new List<string>();
            public readonly User User;
            public readonly User NewUser;
            public readonly WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> Kim;
            public readonly WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> Owner;
            public readonly string KimAccount;
            public readonly LDFeed Chat;
            public readonly string Link;
            // The profile screens as they opened after the PIN.
            public readonly string ProfileScreen;
            public readonly string NewProfileScreen;

            public SignedInAgain()
            {
                _Service = new ChatService(Path.Combine(_Folder, "service"));
                _Service.Print = line => { lock (_Printed) _Printed.Add(line); };
                _Service.Start();

                var kim = Device("+12065550177").Result;
                Kim = kim.Cluster;
                KimAccount = kim.Account;
                var owner = Device("+12065550181", OwnerId).Result;
                using (var http = new HttpClient())
                    foreach (var named in new[] { (kim.Account, "Kim Day"), (owner.Account, "Lee Owner") })
                        http.PostAsync(new Uri(_Service.Configuration.ClusterEndpoints[ChatService.ClusterName][0], "/a/api/0/profile/update"),
                            new StringContent(JsonUtils.SerializeObject(new YJProfileUpdate { Requester = named.Item1, Name = named.Item2 }))).Result.EnsureSuccessStatusCode();

                Chat = LDFeed.Random(owner.Account);
                owner.Cluster.Call(new LDCreateFeedRequest { Feed = Chat }).WaitAsync(Timeout).Wait();
                owner.Cluster.Call(new LDOverwriteMessageRequest
                {
                    Feed = Chat,
                    Id = new LDTypedId { Type = "text", Id = RandomNumberGenerator.GetBytes(32) },
                    Body = Encoding.UTF8.GetBytes("{\"text\":\"" + Text + "\"}"),
                }).WaitAsync(Timeout).Wait();
                Link = owner.Cluster.Call<string>(new LDGetJoinFeedLinkRequest { Feed = Chat }).WaitAsync(Timeout).Result;
                Owner = owner.Cluster;

                User = new User(Path.Combine(_Folder, "user"), _Service.ConfigurationPath);
                NewUser = new User(Path.Combine(_Folder, "new-user"), _Service.ConfigurationPath);
                var signUp = Task.Run(() => ProfileScreenAfterPin(NewUser, "+12065550178"));
                ProfileScreen = ProfileScreenAfterPin(User, "+12065550177");
                NewProfileScreen = signUp.Result;
                User.Input("tap Next");
                User.WaitFor("tap Next", "== HomeActivityPhone");
            }

            // The profile screen the user's runner opens after the PIN of a sign-in by the phone
            // number, printed through the text under the name.
            string ProfileScreenAfterPin(User user, string phone)
            {
                var earlier = PrintedPins(phone).Count;
                user.Input("type phone_number " + phone.Substring(2));
                user.Input("tap Next");
                user.Input("type PinText " + PrintedPin(phone, earlier));
                user.Input("enter PinText");
                user.WaitFor("enter PinText", "== CreateProfileActivity");
                return user.WaitFor("enter PinText", "Welcome to Omlet");
            }

            // The PINs the stand-in printed for the phone number, the latest last.
            List<string> PrintedPins(string phone)
            {
                lock (_Printed)
                    return _Printed.Select(line => Regex.Match(line, "^PIN for " + Regex.Escape(phone) + ": (\\d{4})$")).Where(m => m.Success).Select(m => m.Groups[1].Value).ToList();
            }

            // The PIN printed for the phone number after the earlier ones.
            string PrintedPin(string phone, int earlier)
            {
                var clock = Stopwatch.StartNew();
                while (PrintedPins(phone).Count <= earlier)
                {
                    Assert.True(clock.Elapsed < Timeout, "no PIN for " + phone);
                    Thread.Sleep(100);
                }
                return PrintedPins(phone).Last();
            }

            // A device of another user, signed up by phone (with the ID chosen, if one is given), on
            // the cluster.
            async Task<(WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer> Cluster, string Account)> Device(string phone, string id = null)
            {
                var key = RandomNumberGenerator.GetBytes(32);
                var idp = new WsRpcClient<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer>("idp", "/device", _Service.Configuration, key,
                    new WsRpcEncoder<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer>());
                idp.IncrementInterest();
                var identity = new LDIdentity { Type = "phone", Principal = phone };
                await idp.Call(new LDRegisterWithTokenRequest { Identity = identity }).WaitAsync(Timeout);
                var details = await idp.Call<LDAccountDetailsResponse>(new LDConfirmTokenRequest { Identity = identity, Token = PrintedPin(phone, 0) }).WaitAsync(Timeout);
                if (id != null)
                    await idp.Call<LDAccountDetailsResponse>(new LDLinkOmletIdentityRequest { Identity = new LDIdentity { Type = "omlet", Principal = id } }).WaitAsync(Timeout);
                idp.Abort();
                var cluster = new WsRpcClient<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer>(ChatService.ClusterName, "/device", _Service.Configuration, key,
                    new WsRpcEncoder<LDDeviceToClusterRequestContainer, LDDeviceToClusterResponseContainer>());
                cluster.IncrementInterest();
                return (cluster, details.AccountDetails.Account);
            }

            public void Dispose()
            {
                User.Dispose();
                NewUser.Dispose();
                Kim.Abort();
                Owner.Abort();
                _Service.Dispose();
                try { Directory.Delete(_Folder, true); } catch (IOException) { }
            }
        }

        readonly SignedInAgain _Run;

        public ServiceRunTests(SignedInAgain run)
        {
            _Run = run;
        }

        [Fact]
        public async Task SigningInAgainKeepsTheNameTheAccountHasOnTheService()
        {
            Assert.Contains("\n   Kim Day\n", _Run.ProfileScreen);
            var profile = await _Run.Kim.Call<LDGetProfileDetailsResponse>(new LDGetProfileDetailsRequest()).WaitAsync(Timeout);
            Assert.Equal("Kim Day", profile.ProfileDetails.Name);
        }

        [Fact]
        public void AFirstSignUpAsksTheNewAccountForItsName()
        {
            Assert.Contains("== CreateProfileActivity\n   Set your name\n", _Run.NewProfileScreen);
        }

        [Fact]
        public void AChatsJoinLinkOpensTheChatOnItsMessagesAndOpenedAgainTakesTheStoredChat()
        {
            _Run.User.Input("open " + _Run.Link);
            Assert.Contains(SignedInAgain.Text, _Run.User.Settled("open " + _Run.Link, SignedInAgain.Text));
            _Run.User.Input("back");
            _Run.User.WaitFor("back", "== HomeActivityPhone");
            _Run.User.Input("open " + _Run.Link);
            Assert.Contains(SignedInAgain.Text, _Run.User.Settled("open " + _Run.Link, SignedInAgain.Text));

            using (var db = new SQLite.SQLiteConnection(Path.Combine(_Run.User.Data, "app", "Documents", "omlet.db3"), SQLite.SQLiteOpenFlags.ReadOnly))
                Assert.Equal(1, db.ExecuteScalar<int>("SELECT COUNT(*) FROM MFeed WHERE Identifier = ?", _Run.Chat.Encoded));
        }

        [Fact]
        public void AFriendIsFoundByTheIdTheyChose()
        {
            _Run.User.Home("wait 1");
            _Run.User.Input("tap Contacts");
            _Run.User.Input("tap Add friend");
            _Run.User.WaitFor("tap Add friend", "== LookupFriendActivity");
            _Run.User.Input("type search_bar " + SignedInAgain.OwnerId);
            _Run.User.Input("enter search_bar");

            var found = _Run.User.WaitFor("enter search_bar", "Add friend to your contacts list");
            _Run.User.Input("back");
            Assert.Contains("   Lee Owner\n   Omlet ID: " + SignedInAgain.OwnerId + "\n", found);
        }

        [Fact]
        public void AnAddMeLinkToNoAccountClosesItsPromptAndTheAppRunsOn()
        {
            // The prompt opens and closes while the app is busy: the screen after it is the one below.
            _Run.User.Input("open https://www.friendlink.example/addMe?t=bogus&a=nobody12");
            _Run.User.Input("wait 2");
            Assert.DoesNotContain("== PromptAddFriendActivity", _Run.User.WaitFor("wait 2", "== "));
        }

        [Fact]
        public void AGiftLinkWhosePinTheServiceRefusesSaysTheItemWasNotAdded()
        {
            var open = "open omlet://item/add?pin=nosuchpin";
            _Run.User.Input(open);
            Assert.Contains("-- Toast: Failure: Item not added!", _Run.User.Settled(open, "-- Toast: Failure: Item not added!"));
        }

        [Fact]
        public void AMemberTheOwnerRemovesShowsRemovedByThemInTheirChat()
        {
            // A chat of the user's account with Lee Owner, made from its other device.
            var chat = LDFeed.Random(_Run.KimAccount);
            _Run.Kim.Call(new LDSetFeedNameRequest { Feed = chat, Name = "Removals" }).WaitAsync(Timeout).Wait();
            _Run.Kim.Call(new LDAddMemberRequest { Feed = chat, Member = _Run.Chat.Account }).WaitAsync(Timeout).Wait();
            var link = _Run.Kim.Call<string>(new LDGetJoinFeedLinkRequest { Feed = chat }).WaitAsync(Timeout).Result;
            _Run.User.Input("open " + link);
            _Run.User.Settled("open " + link, "Lee Owner was added.");
            _Run.User.Input("long Lee Owner");
            _Run.User.Input("tap Remove from chat");
            _Run.User.Input("tap OK");
            var removed = _Run.User.Settled("tap OK", "was removed by you.");
            _Run.User.Input("back");
            Assert.Contains("Lee Owner was removed by you.", removed);
        }

        [Fact]
        public void TheChallengesListShowsThisPlayersWinsAgainstTheOtherPlayerOnTheChallengesTheySent()
        {
            // From their devices, both take challenges: Kim beats a challenge of Lee Owner's, Lee
            // Owner challenges Kim again and Kim challenges Lee Owner, both waiting (the list shows
            // its rows only while a challenge received waits).
            var game = new LDItemId { ItemType = LDItemId.ITEM_TYPE_APP, Creator = "omlet", GivenId = "omlet.superomlet" };
            foreach (var device in new[] { _Run.Kim, _Run.Owner })
                device.Call(new LDOptInForAllGamesChallengesRequest { OptIn = true }).WaitAsync(Timeout).Wait();
            var beaten = new LDGameChallengeId { Account = _Run.Chat.Account, Id = RandomNumberGenerator.GetBytes(16) };
            _Run.Owner.Call(new LDExtendChallengeRequest { Id = beaten, GameId = game, ReceiverAccount = _Run.KimAccount, Score = 100 }).WaitAsync(Timeout).Wait();
            _Run.Kim.Call(new LDGameChallengeCompleteRequest { Id = beaten, Score = 150 }).WaitAsync(Timeout).Wait();
            _Run.Owner.Call(new LDExtendChallengeRequest { Id = new LDGameChallengeId { Account = _Run.Chat.Account, Id = RandomNumberGenerator.GetBytes(16) }, GameId = game, ReceiverAccount = _Run.KimAccount, Score = 90 }).WaitAsync(Timeout).Wait();
            _Run.Kim.Call(new LDExtendChallengeRequest { Id = new LDGameChallengeId { Account = _Run.KimAccount, Id = RandomNumberGenerator.GetBytes(16) }, GameId = game, ReceiverAccount = _Run.Chat.Account, Score = 120 }).WaitAsync(Timeout).Wait();

            // From the home screen, through the games beta, to Challenge Requests.
            _Run.User.Home("wait 1.5");
            _Run.User.Input("tap Games");
            _Run.User.Input("tap Join Game Beta");
            _Run.User.Settled("tap Join Game Beta", "Challenge Requests");
            _Run.User.Input("tap Challenge Requests");
            var list = _Run.User.Settled("tap Challenge Requests", " win");
            _Run.User.Input("tap Chats");

            // Each row, the sent challenge's first (the newest), shows Kim's win and Lee Owner's none.
            var rows = Regex.Matches(list.Substring(list.LastIndexOf("\n== ")), "Lee Owner\n   challenged you via Super Omlet\n   .+\n   (.+)\n   (.+)\n");
            Assert.Equal("1 win, 0 wins; 1 win, 0 wins", string.Join("; ", rows.Select(row => row.Groups[1] + ", " + row.Groups[2])));
        }

        [Fact]
        public void AnotherAppsMessageToAPhoneNumberReachesThatNumbersAccountInTheDirectChatTheServiceFinds()
        {
            // Both accounts take part, set from their other devices.
            foreach (var device in new[] { _Run.Kim, _Run.Owner })
                device.Call(new LDSetSmsParticipationRequest { OptOut = false }).WaitAsync(Timeout).Wait();
            var lookUp = "call isMessagingAvailable +12065550177 +12065550181 true";
            var send = "call sendMessage +12065550177 +12065550181 text {\"text\":\"over_sms\"} sms7 null";
            // An app the service does not let in is refused.
            _Run.User.Input("bind com.example.notes zaldaria.intent.action.OOB_BIND_SERVICE");
            var refused = "call sendMessage +12065550177 +12065550181 text {\"text\":\"not_let_in\"} sms6 null";
            _Run.User.Input(refused);
            Assert.Contains("-- sendMessage threw Package com.example.notes not allowed", _Run.User.WaitFor(refused, "-- sendMessage"));
            _Run.User.Input("bind com.briveria.launcher zaldaria.intent.action.OOB_BIND_SERVICE");
            _Run.User.Input(lookUp);
            _Run.User.Input(send);
            var sent = _Run.User.WaitFor(send, "-- sendMessage:");

            // The owner reads the direct chat of the two accounts until the message is in.
            var chat = FeedUtils.MakeCanonicalFeedKey(new List<string> { _Run.KimAccount, _Run.Chat.Account }, "s");
            var clock = Stopwatch.StartNew();
            LDMessage received;
            while ((received = _Run.Owner.Call<LDGetMessagesResponse>(new LDGetMessagesSinceRequest { Feed = chat }).WaitAsync(Timeout).Result.Messages.SingleOrDefault(m => m.Id.Type == "text")) == null)
            {
                Assert.True(clock.Elapsed < Timeout, "no message in the direct chat");
                Thread.Sleep(100);
            }
            Assert.Contains("-- isMessagingAvailable: 0", _Run.User.WaitFor(lookUp, "-- isMessagingAvailable:"));
            Assert.Contains("-- sendMessage: True", sent);
            Assert.Equal(_Run.KimAccount, received.Owner);
            var obj = JsonUtils.DeserializeObject<global::Core.Model.DbObj>(received.Body);
            Assert.Equal("over_sms", obj.Text);
            Assert.Equal("{\"smsInfo\":{\"i\":\"sms7\",\"m\":null}}", obj.EncodedJson);
        }
    }
}
