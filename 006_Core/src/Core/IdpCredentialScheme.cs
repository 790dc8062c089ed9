using System.Threading.Tasks;
using Core.Messaging;
using Gartevia;

namespace Core
{
    /// <summary>
    /// A way of proving an identity to the identity provider with a code sent to it (a PIN by SMS,
    /// a link or code by email): SubmitForConfirmationAsync asks the provider to send the code and
    /// gives the identity the code will confirm (SignupViewModel, then DeviceRegistration).
    /// </summary>
    public abstract class IdpCredentialScheme
    {
        protected IdpCredentialScheme(WsRpcClient<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer> client)
        {
            Client = client;
        }

        protected WsRpcClient<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer> Client { get; private set; }

        protected abstract RawIdentity Identity { get; }

        /// <summary>
        /// Asks the provider to send the identity its code (AppSupport.RequestConfirmationAsync);
        /// the purpose ("signup", "linkaccountsignup") is the sign-up's, logged with the request.
        /// </summary>
        public async Task<RawIdentity> SubmitForConfirmationAsync(string purpose)
        {
            var identity = Identity;
            Logger.WriteLine("Requesting a code for {0} ({1})", identity, purpose);
            await AppSupport.Shared.RequestConfirmationAsync(identity);
            return identity;
        }
    }
}
