using System.Threading.Tasks;
using Gartevia;

namespace Core
{
    /// <summary>
    /// Registering this device to the account of an identity with the code the identity was sent:
    /// the provider's answer (the account's details) is kept as the credentials the account is
    /// then claimed with.
    /// </summary>
    public class DeviceRegistration
    {
        public LDAccountDetailsResponse Credentials { get; private set; }

        public async Task ConfirmRegistrationAsync(RawIdentity identity, string pin)
        {
            Credentials = await AppSupport.Shared.ConfirmCodeAsync(identity, pin);
        }
    }
}
