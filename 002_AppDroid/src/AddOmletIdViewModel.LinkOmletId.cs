using System;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Core;
using Core.Html;

namespace App.Droid
{
    public partial class AddOmletIdViewModel
    {
        /// <summary>
        /// Checks the chosen ID (6-20 of a-z, 0-9, dot and underscore, starting with a letter or a
        /// number) and asks the identity service to link it to this account. A refusal from the
        /// service means the ID is taken; any other failure is reported as something gone wrong.
        /// </summary>
        public async Task<OmletIdResult> LinkOmletId (IContextProvider context, string omletId)
        {
            if (IdentityUtils.OwnedIdentitiesOfType (RawIdentity.IdentityType.OmletId).Count > 0)
                return new OmletIdResult (false, LocalizedOmletIdMsg_AlreadyHave);

            omletId = (omletId ?? string.Empty).Trim ().ToLowerInvariant ();
            if (omletId.Length < 6 || omletId.Length > 20 || !Regex.IsMatch (omletId, "^[a-z0-9._]+$"))
                return new OmletIdResult (false, LocalizedOmletIdMsg_Invalid);
            if (!char.IsLetterOrDigit (omletId [0]))
                return new OmletIdResult (false, LocalizedOmletIdMsg_FirstWordInvalid);

            var identity = RawIdentity.Create (omletId, RawIdentity.IdentityType.OmletId);
            // The identity provider's socket connects only while someone holds interest in it.
            var idpClient = await Core.Messaging.Pipeline.SharedInstance.Client.IdpClient;
            idpClient.IncrementInterest ();
            try {
                var details = await idpClient.Call<Gartevia.LDAccountDetailsResponse> (new Gartevia.LDLinkOmletIdentityRequest {
                    Account = AppSupport.Shared.MyAccount,
                    Identity = new Gartevia.LDIdentity { Principal = identity.Value, Type = identity.WireType },
                });
                // The account's identities, the new ID among them, become the device's owned ones.
                if (details != null)
                    await AppSupport.UpdateDeviceWithAccountDetails (details);
                return new OmletIdResult (true, null);
            } catch (Core.Messaging.ApiException) {
                return new OmletIdResult (false, LocalizedOmletIdMsg_Exist);
            } catch (Exception) {
                return new OmletIdResult (false, LocalizedOmletIdMsg_SomethingWrong);
            } finally {
                idpClient.DecrementInterest ();
            }
        }
    }
}
