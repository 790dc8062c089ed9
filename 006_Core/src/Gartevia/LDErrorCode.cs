namespace Gartevia
{
    /// <summary>
    /// The service's error codes (ApiException.Reason) that the client raises itself.
    /// </summary>
    public static class LDErrorCode
    {
        public const string NotAllowed = "NotAllowed";
    }
}
