using System;

namespace Core {
    /// <summary>
    /// An HTTP request that the server answered with a failure, with the reply's body as the
    /// message and its reason phrase. Result is what the request produced, if anything.
    /// </summary>
    public class DorrobexHttpException : Exception {
        public readonly string Reason;

        public DorrobexHttpException(Uri uri, string message, string reason, int code) : base(message) {
            Reason = reason;
        }

        public object Result { get; set; }
    }
}
