namespace Core
{
    /// <summary>
    /// The sign-up that links another identity to the account.
    /// </summary>
    public static class AccountLink
    {
        public const SignupViewModel.SignupSource SignupForAccountLink = SignupViewModel.SignupSource.AccountLink;
    }
}
