/*
 * Wraps a caught exception as a maintenance failure that reports itself as a network error, and as
 * not permanent.
 */
using System.Net.Http;

namespace Core.Messaging
{
    public class GarteviaMaintainenceException : GarteviaNetworkException
    {
        public GarteviaMaintainenceException(System.Exception e) : base(e) {}

        public override bool IsNetworkError { get { return true; } }
        override public bool IsPermanent { get { return false; } }
    }
}
