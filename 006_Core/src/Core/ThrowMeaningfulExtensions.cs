/*
 * Turns a failed HTTP reply into an exception whose type tells callers whether a retry could help.
 * Each exception carries the request URI, the response body, the reason phrase and the numeric
 * status code.
 */
using System;
using System.Net.Http;

namespace Core {
    public class PermanentHttpException : DorrobexHttpException {
        public PermanentHttpException(Uri uri, string message, string reason, int code)
            : base(uri, message, reason, code) {}
    }

    public class TemporaryHttpException : DorrobexHttpException {
        public TemporaryHttpException(Uri uri, string message, string reason, int code)
            : base(uri, message, reason, code) {}
    }

    public static class ThrowMeaningfulExtensions {
        public static void ThrowMeaningful(this HttpResponseMessage reply) {
            if (reply.IsSuccessStatusCode) {
                return;
            }

            // This text is used if the body cannot be read. The read blocks on .Result, and any
            // failure is swallowed so that the status alone decides the exception type.
            string content = "[(no content or connection failure)]";
            try {
                content = reply.Content.ReadAsStringAsync().Result;
            }
            catch (Exception) {}

            // For example, 404 gives a permanent exception, while 500, 503 or a non-success 3xx
            // gives a temporary one.
            if ((int) reply.StatusCode >= 400 && (int) reply.StatusCode < 500) {
                throw new PermanentHttpException(reply.RequestMessage.RequestUri,
                    content,
                    reply.ReasonPhrase,
                    (int) reply.StatusCode);
            }
            else {
                throw new TemporaryHttpException(reply.RequestMessage.RequestUri,
                    content,
                    reply.ReasonPhrase,
                    (int) reply.StatusCode);
            }
        }
    }
}
