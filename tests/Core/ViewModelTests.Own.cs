/*
 * Tests actions the user takes as the device's owner: changing the profile name and sending a
 * picture to a chat. The shared Owned task runs once and is awaited by each test that needs it. It
 * marks an identity as the device's own and broadcasts that change. Tests that never await it
 * never get that identity.
 */
using System;
using System.Collections.Generic;
using System.IO;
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
    /// What the user does as themselves: their profile, the pictures they send.
    /// </summary>
    public partial class ViewModelTests
    {
        // An identity this device owns, as a sign-up leaves it, without the account (the
        // service's channel stays closed, and the tests that need no account keep theirs); made
        // once for the tests that need it.
        static readonly Lazy<Task> Owned = new Lazy<Task>(async () =>
        {
            // Lazy runs this body once, and every test awaiting Owned.Value shares the same task,
            // so a failure here fails all of them.
            await AppSupport.StartupApplicationTask;
            var phone = new List<string> { "phone:+15550100100" };
            await Processor.ProcessActionAsync((storage, commit) =>
            {
                // The identity is added or updated from the phone address, flagged Owned and
                // saved, and the messaging side records the same address as owned.
                var identity = ContactProcessor.AddOrUpdateIdentity(storage, commit, RawIdentity.Parse(phone[0]));
                identity.Owned = true;
                storage.UpdateObject(identity);
                storage.Messaging.EnsureOwnedIdentities(phone);
            });
            // The broadcast runs only after the action has completed, with the phone as added and
            // nothing removed.
            YeouijuStorageContext.MessagingContext.BroadcastIdentityChange(phone, new List<string>());
        });

        [Fact]
        public async Task TheUsersNewNameIsToldToTheSignUpWaitingForIt()
        {
            await Owned.Value;
            var changed = new TaskCompletionSource<SignupViewModel.Account.ChangeFlags>();
            // The handler is subscribed before the change so the event can't be missed, and
            // TrySetResult keeps the first flags.
            SignupViewModel.Account.SharedInstance.ProfileChanged += (s, e) => changed.TrySetResult(e.changeFlags);

            await ActionUtility.ChangeProfile("Pat Doe", null);
            // The wait lasts at most ten seconds; if the delay wins, the assertion fails instead
            // of hanging.
            Assert.Same(changed.Task, await Task.WhenAny(changed.Task, Task.Delay(10000)));
            Assert.True(changed.Task.Result.HasFlag(SignupViewModel.Account.ChangeFlags.FullName));
        }

        [Fact]
        public async Task TheUsersNewNameNamesTheAccountsIdentityTheChatsList()
        {
            await Owned.Value;
            // The device's account, for this change only (the service's channel stays closed).
            await Processor.ProcessActionAsync((storage, commit) => storage.Messaging.Device.Account = "own-account");
            // The clearing action is queued right behind the change without waiting, and both are
            // awaited before the check, which needs the change to have used the account.
            var changed = ActionUtility.ChangeProfile("Kim Day", null);
            var restored = Processor.ProcessActionAsync((storage, commit) => storage.Messaging.Device.Account = null);
            await changed;
            await restored;
            // The account's identity is keyed by the gartevia: prefix followed by the account
            // name.
            Assert.Equal("Kim Day", Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>("gartevia:own-account")).Name);
        }

        [Fact]
        public async Task APictureSentToAChatShowsThereAtOnceWithItsBlobsKeptUnderTheirHashes()
        {
            await Owned.Value;
            // KnownChat stores the chat with a picture already, so sending into it makes none for
            // the chat.
            var chat = await KnownChat("picture");
            var feedId = Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(chat.Encoded)).Id;
            byte[] image;
            using (var asset = PlatformUtils.GetAssetStream("Shared/DefaultFeedIcons/0.jpg"))
                image = CommonUtils.ReadAsByteArray(asset);

            // The send targets the feed's row id, not its encoded identifier.
            await Sendable<IPictureObj>.Create(image).SendToFeedAsync(feedId);
            // The Obj table is queried right after the send returns, and exactly one picture row
            // must already be there.
            var shown = Assert.Single(Shared.Storage.Locked(sc => sc.DatabaseConnection.Query<DbObj>("SELECT * FROM Obj WHERE FeedId=? AND Type='picture'", feedId)));
            // Both the full-size and the thumbnail blob are written to the device under their
            // hashes.
            Assert.True(File.Exists(GarteviaBlobProcessor.LocalPathForBlob(shown.FullSizeHash)));
            Assert.True(File.Exists(GarteviaBlobProcessor.LocalPathForBlob(shown.ThumbnailHash)));
        }
    }
}
