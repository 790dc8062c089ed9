using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Html;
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
        /// As above, for a person known by their account.
        /// </summary>
        public Task<Identity> NavigateProfileFromCreateFeed(IContextProvider ctx, string account)
        {
            return NavigateProfileFromCreateFeed(ctx, new TransientIdentity(RawIdentity.Create(account, RawIdentity.IdentityType.Gartevia)), null, null);
        }
    }
}
