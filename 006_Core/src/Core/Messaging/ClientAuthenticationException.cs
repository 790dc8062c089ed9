using System;

namespace Core.Messaging
{
    /// <summary>
    /// A call that needs the user's account was made without one.
    /// </summary>
    public class ClientAuthenticationException : Exception
    {
        public ClientAuthenticationException(string message) : base(message)
        {
        }
    }
}
