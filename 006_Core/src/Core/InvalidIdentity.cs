namespace Core
{
    /// <summary>
    /// An identity that cannot be confirmed: a sign-up pending on one fails at once
    /// (SignupViewModel.SubmitConfirmationPin).
    /// </summary>
    public class InvalidIdentity : RawIdentity
    {
        public InvalidIdentity(string value, IdentityType type)
            : base(value, type)
        {
        }
    }
}
