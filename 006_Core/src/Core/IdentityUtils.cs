/*
 * Helper functions over the user's own identities and contact profiles. OwnedIdentitiesOfType
 * reads the owned identity strings from app storage, parses them and filters them by type, and the
 * Galvorio and China-phone checks build on it. The profile functions send requests through the
 * shared message client, choosing the request type by identity type.
 * AddOrRefreshUnboundSingleIdentity writes the returned account, its linked identities and the
 * principal into storage inside one message-processor action.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Core.Model;
using PhoneNumbers;
using Core.Messaging;
using Core.Html;

namespace Core
{
    public static class IdentityUtils
    {
        public static bool IsSystemAccount(Identity identity)
        {
            // A null identity is not a system account; otherwise only an exact match on the
            // Principal string counts.
            return identity != null && identity.Principal == "ld:system";
        }

        /// <summary>
        /// Kept as a static delegate and handed to Storage.Locked to read the device's owned
        /// identity strings.
        /// </summary>
        static Func<AppModel.AppStorageContext, List<string>> s_GetOwnedIdentitiesString = (sc) => sc.Messaging.Device.OwnedIdentities;

        public static List<RawIdentity> OwnedIdentitiesOfType(RawIdentity.IdentityType type)
        {
            var identities = new List<RawIdentity>();
            var ownedIdentitiesAsStrings = Core.App.Shared.Storage.Locked(s_GetOwnedIdentitiesString);
            // An entry that fails to parse is logged and skipped, so one bad string does not stop
            // the rest. The result keeps storage order and is empty when nothing matches.
            foreach (var id in ownedIdentitiesAsStrings)
            {
                try
                {
                    var identity = RawIdentity.Parse(id);
                    if (identity.Type == type) {
                       identities.Add(identity);
                    }
                }
                catch (Exception e)
                {
                    Logger.WriteLine("Error parsing owned identity {0}: {1}", id, e);
                }
            }
            return identities;
        }

        /// <summary>
        /// Only the two Show values count as visible; any other Display value, NotSet included,
        /// hides the contact. The identity must not be null.
        /// </summary>
        public static bool IsContactVisible(Identity identity)
        {
            var display = identity.Display;
            return (display == DisplayIdentityType.ImplicitShow || display == DisplayIdentityType.ExplicitShow);
        }

        public static async Task<Gartevia.LDContactProfile> GetIdentityProfile(RawIdentity identity)
        {
            WsRpcClient<Gartevia.LDDeviceToClusterRequestContainer, Gartevia.LDDeviceToClusterResponseContainer> client = await Pipeline.SharedInstance.Client.MsgClient;
            // Gartevia identities are looked up by account value. Every other type is looked up by
            // identity hash.
            if (identity.Type == RawIdentity.IdentityType.Gartevia)
            {
                var resp = await client.Call<Gartevia.LDGetOmletContactProfileResponse>(new Gartevia.LDGetOmletContactProfileRequest { RequestedAccount = identity.Value });
                Gartevia.LDContactProfile contactProfile = resp.ContactProfile;
                // A profile without a Name is treated as no profile, so callers get null both when
                // the server returns none and when it returns one with no name.
                return ((contactProfile != null) && (contactProfile.Name != null)) ? contactProfile : null;
            }
            else
            {
                var resp = await client.Call<Gartevia.LDGetContactProfileResponse>(new Gartevia.LDGetContactProfileRequest { IdentityHash = Gartevia.LDIdentityHash.Create(identity) });
                Gartevia.LDContactProfile contactProfile = (resp.ContactProfile != null) ? resp.ContactProfile : null;
                return ((contactProfile != null) && (contactProfile.Name != null)) ? contactProfile : null;
            }
        }

        public static async Task<Gartevia.LDContactProfile> LookupProfileTask(IContextProvider ctx, RawIdentity identity)
        {
            // When the foreground is not active, the method awaits a TaskCompletionSource that
            // nothing here completes. The returned task then does not finish and no profile
            // request is sent.
            if (!await ctx.ForegroundActive())
            {
                await new TaskCompletionSource<bool>().Task;
            }
            return await GetIdentityProfile(identity);
        }

        public static bool HasGalvorioOwnedIdentities()
        {
            var galvorioOwnedIdentities = OwnedIdentitiesOfType(RawIdentity.IdentityType.Galvorio);
            return (galvorioOwnedIdentities.Count > 0);
        }

        public static bool HasChinaPhoneOwnedIdentities()
        {
            var phoneOwnedIdentities = OwnedIdentitiesOfType(RawIdentity.IdentityType.PhoneNumber);

            foreach (var identity in phoneOwnedIdentities)
            {
                // check for the identification of the number (may include a different country code character,
                //     with or without a leading '+') - therefore we need to attempt to parse these
                //         first to validate if the country code is for China or not
                var n = PhoneNumberUtil.GetInstance().Parse (identity.Value, null);
                // Parse is given no default region, so the country code comes from the number text
                // itself. Only country code 86 returns true, and the first match ends the loop.
                if (n != null && n.CountryCode == 86) {
                    return true;
                }
            }
            return false;
        }

        public static async Task AddOrRefreshUnboundSingleIdentity(RawIdentity principal)
        {
            WsRpcClient<Gartevia.LDDeviceToClusterRequestContainer, Gartevia.LDDeviceToClusterResponseContainer> client = await Pipeline.SharedInstance.Client.MsgClient;
            var details = await client.Call<Gartevia.LDGetContactProfileResponse>(new Gartevia.LDGetContactProfileRequest { IdentityHash = Gartevia.LDIdentityHash.Create(principal) });
            // Nothing is stored unless the server returns both an account and a contact profile.
            if (details.Account != null && details.ContactProfile != null)
            {
                await Pipeline.SharedInstance.Client.MessageProcessor
                    .ProcessActionAsync((storage, commit) =>
                    {
                        // The Gartevia account is stored first. The favourite check and the
                        // feed-name update both use the identity returned here.
                        Identity identity = Core.App.ContactProcessor.AddOrUpdateIdentity((AppModel.AppStorageContext)storage, commit, RawIdentity.Create(details.Account, RawIdentity.IdentityType.Gartevia), details.ContactProfile.Name, GarteviaBlobProcessor.HashForGarteviaUrl(details.ContactProfile.ProfilePictureLink), details.ContactProfile.Version, details.Account, true, details.ContactProfile.HasAppTime);

                        // A blob source for the picture is registered only when the profile has a
                        // picture link.
                        if (details.ContactProfile.ProfilePictureLink != null)
                        {
                            storage.Blob.EnsurePermanentBlobSource(details.ContactProfile.ProfilePictureLink, details.ContactProfile.ProfileDecryptedHash, "image/jpeg", null);
                        }
                        
                        if (identity.Favorite)
                        {
                            // The notification is chained onto commit, so it runs after the
                            // action's changes are committed rather than during the action.
                            commit.ContinueWith(t => App.AppPipelineProvider.Instance.EventCoordinator.NotifyFavoritesChanged());
                        }

                        if (details.ContactProfile.Identities != null)
                        {
                            // Each identity listed under the account is linked to details.Account
                            // with no name, picture or version of its own.
                            foreach (var identityUnderGarteviaAccount in details.ContactProfile.Identities)
                            {
                                Core.App.ContactProcessor.AddOrUpdateIdentity((AppModel.AppStorageContext)storage, commit, identityUnderGarteviaAccount.ToRawIdentity(), null, null, null, details.Account, false, null, DisplayIdentityType.NotSet, true);
                            }
                        }

                        // The principal that was looked up is linked last, to the same account, so
                        // it is stored even if it is absent from the Identities list.
                        Core.App.ContactProcessor.AddOrUpdateIdentity((AppModel.AppStorageContext)storage, commit, principal, null, null, null, details.Account, false, null, DisplayIdentityType.NotSet, true);

                        ActionUtility.UpdateFeedNamesWithMember(identity);
                    });
            }
        }
    }
}
