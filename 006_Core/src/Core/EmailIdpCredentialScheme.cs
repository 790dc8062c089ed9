using Core.Messaging;
using Gartevia;

namespace Core
{
    /// <summary>
    /// Proving an email address with a code sent to it.
    /// </summary>
    public class EmailIdpCredentialScheme : IdpCredentialScheme
    {
        public EmailIdpCredentialScheme(WsRpcClient<LDDeviceToIdpRequestContainer, LDDeviceToIdpResponseContainer> client)
            : base(client)
        {
        }

        public RawIdentity EmailAddress { get; set; }

        protected override RawIdentity Identity
        {
            get { return EmailAddress; }
        }
    }
}
