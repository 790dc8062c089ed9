namespace Gartevia
{
    /// <summary>
    /// The identity providers an account's identities come from, by the name a principal gives
    /// them (RawIdentity.Identifier).
    /// </summary>
    public static class IdentityProviders
    {
        public const string Facebook = "fb";
    }
}
