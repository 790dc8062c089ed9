using System.Collections.Generic;
using Core;
using Core.Model;
using Core.Messaging;
using Gartevia;

namespace Tests.App
{
    /// <summary>
    /// The app's state after a sign-up: the device holds the account the identity provider
    /// confirmed (stored the way the app stores the provider's answer) and the first profile is
    /// made. Chats are made the way the app makes them.
    /// </summary>
    static class SignedIn
    {
        public const string Account = "tester-account";
        public const string Email = "tester@example.com";

        public static void Ensure(AppHost host)
        {
            host.Wait(AppSupport.StartupApplicationTask);
            if (AppSupport.Shared.HasIdentifiedUserUncached)
                return;
            // The sign-up claims the account the provider confirmed; the account's profile is then
            // asked of the service, which no test reaches: the claim is played up to there.
            AppSupport.Shared.ClaimAccountAsync(new LDAccountDetailsResponse
            {
                AccountDetails = new LDAccountDetails
                {
                    Account = Account,
                    Cluster = "ONE",
                    Identities = new List<LDIdentity> { new LDIdentity { Type = "email", Principal = Email } },
                },
            }, "Tester");
            host.Wait(Pipeline.SharedInstance.Client.MsgClient);
            host.RunUntil(() => AppSupport.Shared.HasIdentifiedUser);
            AppPreferences.Load().Edit().Set<bool>("FirstIdentityRun", true).Save();
        }

        public static Feed StoreChat(AppHost host, string name)
        {
            return host.Wait(ActionUtility.CreateFeedAsync(name, null, null));
        }

        // A friend as the service's contact record stores them: their account's identity, named,
        // and the other identities of the account.
        public static Identity StoreFriend(AppHost host, string account, string name, params RawIdentity[] others)
        {
            Identity friend = null;
            host.Wait(Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                friend = global::Core.App.ContactProcessor.AddOrUpdateIdentity(storage, commit, RawIdentity.Create(account, RawIdentity.IdentityType.Gartevia), name, account: account);
                foreach (var other in others)
                    global::Core.App.ContactProcessor.AddOrUpdateIdentity(storage, commit, other, account: account);
            }));
            return friend;
        }
    }
}
