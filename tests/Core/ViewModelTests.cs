using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Core;
using Core.App;
using Core.Model;
using Xunit;

namespace Tests.Core
{
    /// <summary>
    /// View models and the start-up task on the app's own database, made in a folder of the test's
    /// (the app's data folder is the home folder on the host).
    /// </summary>
    [Collection("AppHome")]
    public partial class ViewModelTests
    {
        // The app's data folder is read from HOME at each connection, and the app runs on in the
        // background once started: one folder serves every test of the process that uses it.
        internal static readonly string Home;

        static ViewModelTests()
        {
            Home = Path.Combine(Path.GetTempPath(), "viewmodel-tests-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(Path.Combine(Home, "Documents"));
            Environment.SetEnvironmentVariable("HOME", Home);
        }

        static void AddContact(string principal, string name)
        {
            global::Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((sc, commit) => ContactProcessor.AddOrUpdateIdentity(sc, commit, principal, name,
                hasCustomName: true, display: global::Core.AppModel.DisplayIdentityType.ExplicitShow)).Wait();
        }

        // Sets the filter and waits for the list the filter gives (it is worked out off the
        // caller's thread).
        static string[] Filter(ContactsViewModel contacts, string text)
        {
            var before = contacts.Items;
            contacts.FilterText = text;
            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (ReferenceEquals(contacts.Items, before) && DateTime.UtcNow < deadline)
                Thread.Sleep(20);
            return contacts.Items.Select(c => c.ContactName).OrderBy(n => n).ToArray();
        }

        // A person with an account of the service (a real one, as a synced account is), known by
        // the account's own identity.
        static Task<Identity> AddPerson(string account, string name)
        {
            Identity person = null;
            return global::Core.Messaging.Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                storage.InsertObject(new MAccount { Account = account, Real = true });
                person = ContactProcessor.AddOrUpdateIdentity(storage, commit, RawIdentity.Create(account, RawIdentity.IdentityType.Gartevia), name, account: account);
            }).ContinueWith(t => { t.Wait(); return person; });
        }

        static long[] MemberIds(Feed feed)
        {
            return Shared.Storage.Locked(sc => sc.App.IdentitiesForFeed(feed)).Where(i => !i.Owned).Select(i => i.Id).OrderBy(id => id).ToArray();
        }

        static System.Collections.Generic.List<AddFeedMembersViewModel.SelectedEntity> Chosen(params Identity[] people)
        {
            return people.Select(p => new AddFeedMembersViewModel.SelectedEntity { Identity = p }).ToList();
        }

        [Fact]
        public async Task ChoosingMembersMakesAChatOfThemAndTheSameMembersGiveThatChatBack()
        {
            await AppSupport.StartupApplicationTask;
            var ann = await AddPerson("member-ann", "Ann");
            var bob = await AddPerson("member-bob", "Bob");
            var viewModel = new AddFeedMembersViewModel();

            // A new chat (the start-chat screen, no chat yet) has the chosen people as members.
            var chat = await viewModel.GetChatWithIdentities(null, Chosen(ann, bob), AddFeedMembersViewModel.FeedReuse.Prompt);
            Assert.Equal(new[] { ann.Id, bob.Id }.OrderBy(id => id), MemberIds(chat));

            // The same people, in another order and read again, are that chat's members: it comes back.
            var again = Chosen(Shared.Storage.Locked(sc => sc.GetObjectById<Identity>(bob.Id)), ann);
            var reused = await viewModel.GetChatWithIdentities(null, again, AddFeedMembersViewModel.FeedReuse.Prompt, chat);
            Assert.Equal(chat.Id, reused.Id);
        }

        [Fact]
        public async Task PeoplePickedForAChatJoinIt()
        {
            await AppSupport.StartupApplicationTask;
            var ann = await AddPerson("other-ann", "Ann");
            var bob = await AddPerson("other-bob", "Bob");
            var cy = await AddPerson("other-cy", "Cy");
            var viewModel = new AddFeedMembersViewModel();
            var chat = await viewModel.GetChatWithIdentities(null, Chosen(ann, bob), AddFeedMembersViewModel.FeedReuse.Create);

            // The chat's settings pick Cy to add to it.
            var joined = await viewModel.GetChatWithIdentities(null, Chosen(cy), AddFeedMembersViewModel.FeedReuse.Prompt, chat);
            Assert.Equal(chat.Id, joined.Id);
            Assert.Equal(new[] { ann.Id, bob.Id, cy.Id }.OrderBy(id => id), MemberIds(chat));
        }

        [Fact]
        public async Task ANewChatInvitesATypedAddressIsNamedAfterItsMembersAndItsScreensAreToldOfEachChange()
        {
            await AppSupport.StartupApplicationTask;
            var gil = await AddPerson("newchat-gil", "Gil Ray");
            var feeds = new System.Collections.Concurrent.BlockingCollection<long>();
            var members = new System.Collections.Concurrent.BlockingCollection<long>();
            AppPipelineProvider.Instance.EventCoordinator.FeedChanged += (s, e) => feeds.Add(e.Feed.Id);
            AppPipelineProvider.Instance.EventCoordinator.FeedMemberChanged += (s, e) => members.Add(e.Member.FeedId);
            Func<long, System.Collections.Concurrent.BlockingCollection<long>, bool> told = (id, seen) =>
            {
                long next;
                while (seen.TryTake(out next, 10000))
                    if (next == id)
                        return true;
                return false;
            };
            var typed = new AddFeedMembersViewModel.SelectedEntity { Text = "kim@example.com" };

            var chat = await new AddFeedMembersViewModel().GetChatWithIdentities(null, Chosen(gil).Append(typed).ToList(), AddFeedMembersViewModel.FeedReuse.Prompt);
            Func<Feed> stored = () => Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(chat.Id));
            Assert.Equal("Gil", stored().Name);
            Assert.Equal(1, stored().MemberCount);
            Assert.True(told(chat.Id, feeds));
            // The typed address is a contact now, invited to the chat by its hash.
            var kim = Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>("email:kim@example.com"));
            var invited = Shared.Storage.Locked(sc => sc.DatabaseConnection.Table<MOutgoing>().ToList())
                .Where(o => o.DataType == global::Core.Messaging.ControlMessageHandler.HANDLER_TYPE)
                .Select(o => JsonUtils.DeserializeObject<global::Core.Messaging.ControlMessageHandler>(o.Data).Request.Message?.AddPendingInvitation)
                .Where(i => i != null && i.Feed.Encoded == chat.Identifier);
            Assert.Equal(Gartevia.LDIdentityHash.Create(kim.ParsedPrincipal).Hash, Assert.Single(invited).IdentityHash.Hash);

            await FeedUtils.RemoveMemberFromFeed(chat, gil.Id);
            Assert.True(told(chat.Id, members));
            Assert.Equal(0, stored().MemberCount);
        }

        [Fact]
        public async Task TheContactsListFiltersStoredContactsByNameAndAddress()
        {
            await AppSupport.StartupApplicationTask;
            AddContact("email:ann@example.com", "Ann Lee");
            AddContact("email:bob@example.com", "Bob Ray");
            AddContact("phone:+15550100199", "Cy Wu");

            var contacts = new ContactsViewModel();
            Assert.Equal(new[] { "Ann Lee" }, Filter(contacts, "lee"));
            Assert.Equal(new[] { "Bob Ray" }, Filter(contacts, "bob@ex"));
            Assert.Equal(new[] { "Cy Wu" }, Filter(contacts, "+1555"));
            // One letter matches only where a name or an address begins with it.
            Assert.Equal(new[] { "Bob Ray" }, Filter(contacts, "b"));
        }

        [Fact]
        public async Task AContactTheServiceLinksIsListedOnceAndFoundByEachOfTheirAddresses()
        {
            var chat = await KnownChat("linked-contacts");
            ContactManager.Instance.ImportContacts(new[] { new BasicContact { DisplayName = "Eva", Raw = RawIdentity.Create("eva@example.com"), AddressBookIdentifier = "book-eva" } });
            await Processor.ProcessLiveReceived(Message(chat, "!contact", new byte[] { 13 }, "eva",
                "{\"c\":{\"a\":\"contact-eva\",\"n\":\"Eva Moss\",\"v\":1,\"b\":false,\"t\":1,\"i\":[{\"t\":\"email\",\"p\":\"eva@example.com\"}]}}"));
            // The address-book entry is now known to have the app: the address book's sync takes it.
            Assert.Contains("email:eva@example.com", Shared.Storage.Locked(sc => sc.App.ListContactsToSync<Identity>(-1)).Select(i => i.Principal));

            var contacts = new ContactsViewModel();
            // One row, the person's, which names both of their identities.
            Assert.Equal("Eva Moss", Assert.Single(contacts.InitialVisibleItems, c => c.LinkedIdentities.Contains("email:eva@example.com")).ContactName);
            Assert.Equal(new[] { "Eva Moss" }, Filter(contacts, "eva@ex"));
            Assert.Equal(new[] { "Eva Moss" }, Filter(contacts, "eva mo"));

            // An address added as a contact is looked up for a chat with it (there is none yet).
            var ola = await ActionUtility.AddContactAsync("Ola", RawIdentity.Create("ola@example.com"));
            Assert.Null(await ActionUtility.GetFeedForIdentities(new System.Collections.Generic.List<Identity> { ola }));
        }

        [Fact]
        public async Task AnAddressBookEntryOfAUserIsListedAmongTheAddressBookFriendsWhicheverTheServiceOrTheBookNamedFirst()
        {
            var chat = await KnownChat("address-book-friends");
            ContactManager.Instance.ImportContacts(new[]
            {
                new BasicContact { DisplayName = "Hal Book", Raw = RawIdentity.Create("+12065550142"), AddressBookIdentifier = "book-hal" },
                new BasicContact { DisplayName = "Ivy Book", Raw = RawIdentity.Create("+12065550143"), AddressBookIdentifier = "book-ivy" },
            });
            await Processor.ProcessLiveReceived(Message(chat, "!contact", new byte[] { 14 }, "hal",
                "{\"c\":{\"a\":\"contact-hal\",\"n\":\"Hal Moss\",\"v\":1,\"b\":false,\"t\":1,\"i\":[{\"t\":\"phone\",\"p\":\"+12065550142\"}]}}"));
            // Jo's account is linked before the address book names Jo.
            await Processor.ProcessLiveReceived(Message(chat, "!contact", new byte[] { 15 }, "jo",
                "{\"c\":{\"a\":\"contact-jo\",\"n\":\"Jo Moss\",\"v\":1,\"b\":false,\"t\":1,\"i\":[{\"t\":\"phone\",\"p\":\"+12065550144\"}]}}"));
            ContactManager.Instance.ImportContacts(new[] { new BasicContact { DisplayName = "Jo Book", Raw = RawIdentity.Create("+12065550144"), AddressBookIdentifier = "book-jo" } });

            // A user (one with an app time: already a friend) and one to invite.
            var listed = new AddressBookInviteViewModel(null).AllItems.Where(c => c.Id > 0).ToList();
            Assert.NotNull(Assert.Single(listed, c => c.AddressBookName == "Hal Book").HasAppDate);
            Assert.NotNull(Assert.Single(listed, c => c.AddressBookName == "Jo Book").HasAppDate);
            Assert.Null(Assert.Single(listed, c => c.AddressBookName == "Ivy Book").HasAppDate);
        }

        [Fact]
        public async Task AChatWithoutAPictureShowsADefaultPictureFromTheAssets()
        {
            await DatabaseHelpers.DatabaseCreationTask;
            var hash = new Feed { Identifier = "chat-without-picture" }.ThumbnailHash;
            Assert.NotNull(hash);
            Assert.True(File.Exists(GarteviaBlobProcessor.LocalPathForBlob(hash)));
        }

        [Fact]
        public async Task TheStartupTaskReachesItsEndOnTheHost()
        {
            var startup = AppSupport.StartupApplicationTask;
            Assert.Same(startup, await Task.WhenAny(startup, Task.Delay(TimeSpan.FromSeconds(30))));
            await startup;
            Assert.True(AppSupport.LazyStartupApplicationTask.IsCompleted);
            Assert.True(DatabaseHelpers.DatabaseExists);
        }
    }
}
