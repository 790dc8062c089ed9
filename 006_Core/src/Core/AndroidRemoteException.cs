using Core.Messaging;

namespace Core
{
    /// <summary>
    /// What a refusal of the identity provider means to the sign-up.
    /// </summary>
    public static class AndroidRemoteException
    {
        public enum Code
        {
            Unknown,
            BadCredentials,
        }

        /// <summary>
        /// A refused code or token (a reason about the token, the credentials or the
        /// authorization) is BadCredentials; any other reason is Unknown.
        /// </summary>
        public static Code FromGarteviaException(ApiException exception)
        {
            var reason = exception.Reason ?? string.Empty;
            if (reason.StartsWith("Token") || reason.Contains("Credential") || reason == "Unauthorized")
                return Code.BadCredentials;
            return Code.Unknown;
        }
    }
}
