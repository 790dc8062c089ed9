using Core.Messaging;
using Gartevia;

namespace Core
{
    /// <summary>
    /// Proving a phone number with a PIN sent to it by SMS.
    /// </summary>
    public class PhoneIdpCredentialScheme : IdpCredentialScheme
    {
        public PhoneIdpCredentialScheme(WsRpcClient<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer> client)
            : base(client)
        {
        }

        public RawIdentity PhoneNumber { get; set; }

        protected override RawIdentity Identity
        {
            get { return new PhoneIdentity(PhoneNumber.Value); }
        }
    }
}
