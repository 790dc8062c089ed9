using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Html;
using Core.Messaging;
using Gartevia;
using Core.Model;
using Vernacular;

namespace Core
{
    public partial class AppSupport
    {
        /// <summary>
        /// The person the user is about to chat with from a game screen, as a contact: a person
        /// who is not stored yet is added once the user agrees to (accepted, when given, gets the
        /// answer). Null when the user declines.
        /// </summary>
        public async Task<Identity> NavigateProfileFromCreateFeed(IContextProvider ctx, Identity identity, string name, TaskCompletionSource<bool> accepted)
        {
            var stored = App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Identity>(identity.Principal));
            if (stored != null)
            {
                if (accepted != null)
                    accepted.TrySetResult(true);
                return stored;
            }

            var principal = RawIdentity.Parse(identity.Principal);
            var displayName = name ?? identity.Name ?? principal.FakeName;
            var agreed = await PlatformTasks.ConfirmationDialog(ctx,
                Catalog.GetString("Add contact"),
                Catalog.Format(Catalog.GetString("Add {0} to your contacts to chat?", "{0} is a person's name"), displayName),
                Catalog.GetString("Cancel"),
                Catalog.GetString("Add"));
            if (accepted != null)
                accepted.TrySetResult(agreed);
            if (!agreed)
                return null;
            return await ActionUtility.AddContactAsync(displayName, principal);
        }

        /// <summary>
        /// Signs this device in to the account the identity provider confirmed (details): the
        /// device takes the account, the pipeline connects to the account's cluster and the
        /// account's profile is fetched, which names the user's identities. A new account, without a
        /// name on the service, has its own identity (the profile the sign-up waits for) named
        /// defaultName; its addresses stay unnamed, so the profile screen asks for the name.
        /// </summary>
        public async Task ClaimAccountAsync(LDAccountDetailsResponse details, string defaultName)
        {
            await UpdateDeviceWithAccountDetails(details);
            if (details == null || details.AccountDetails == null || details.AccountDetails.Account == null || details.AccountDetails.Cluster == null)
                return;
            Pipeline.SharedInstance.Client.AccountCluster = new GarteviaClient.ClientIdentity() { Account = details.AccountDetails.Account, Cluster = details.AccountDetails.Cluster };
            await RefreshMyProfile();
            await Pipeline.SharedInstance.Client.MessageProcessor.ProcessActionAsync((storage, commit) =>
            {
                var me = storage.GetObjectByKey<Identity>(storage.Messaging.Device.AccountPrincipal);
                if (me != null && me.Name == null)
                    App.ContactProcessor.AddOrUpdateIdentity(storage, commit, RawIdentity.Parse(me.Principal), defaultName);
            });
        }

        /// <summary>
        /// Links the Facebook user signed in with accessToken to this account (the identity
        /// provider's OAuth registration); facebookId is the user's, logged with it.
        /// </summary>
        public Task ConnectFacebook(string accessToken, string facebookId)
        {
            Logger.WriteLine("Connecting Facebook user {0}", facebookId);
            return RegisterOauth2Token(Oauth2Service.Facebook, accessToken);
        }

        /// <summary>
        /// As above, for a person known by their account.
        /// </summary>
        public Task<Identity> NavigateProfileFromCreateFeed(IContextProvider ctx, string account)
        {
            return NavigateProfileFromCreateFeed(ctx, new TransientIdentity(RawIdentity.Create(account, RawIdentity.IdentityType.Gartevia)), null, null);
        }
    }
}
