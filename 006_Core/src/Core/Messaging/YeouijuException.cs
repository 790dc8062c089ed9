using System;

namespace Core.Messaging
{
    /// <summary>
    /// A plain HTTP call to the service that failed: Status is the HTTP status, 0 when no response
    /// came, and Reason the reply's text.
    /// </summary>
    public class YeouijuException : Exception
    {
        public readonly int Status;
        public readonly string Reason;

        public YeouijuException(string message, int status, string reason) : base(message)
        {
            Status = status;
            Reason = reason;
        }

        public bool IsNetworkError
        {
            get { return Status <= 0; }
        }
    }
}
