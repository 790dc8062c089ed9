using System;

namespace Core
{
    /// <summary>
    /// The identity being signed up with cannot be confirmed.
    /// </summary>
    public class InvalidIdentityException : Exception
    {
        public InvalidIdentityException(RawIdentity identity)
            : base(String.Format("The identity {0} cannot be confirmed", identity))
        {
            Identity = identity;
        }

        public RawIdentity Identity { get; private set; }
    }
}
