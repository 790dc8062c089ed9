namespace Core
{
    /// <summary>
    /// A phone number being signed up with (PhoneIdpCredentialScheme), told apart from other
    /// identities by its class when the account is claimed.
    /// </summary>
    public class PhoneIdentity : RawIdentity
    {
        public PhoneIdentity(string phoneNumber)
            : base(phoneNumber, IdentityType.PhoneNumber)
        {
        }
    }
}
