// Stand-in for the Facebook SDK's exceptions and FacebookRequestError: what a Facebook
// request or dialog ended with.
using System;

namespace Xamarin.Facebook
{
    public class FacebookException : Exception
    {
        public FacebookException(string message)
            : base(message)
        {
        }
    }

    // The person cancelled the operation.
    public class FacebookOperationCanceledException : FacebookException
    {
        public FacebookOperationCanceledException(string message)
            : base(message)
        {
        }
    }

    // The Facebook service answered with an error.
    public class FacebookServiceException : FacebookException
    {
        public FacebookServiceException(FacebookRequestError error, string message)
            : base(message)
        {
            RequestError = error;
        }

        public FacebookRequestError RequestError { get; private set; }
    }

    public class FacebookRequestError : Java.Lang.Object
    {
        public FacebookRequestError(int errorCode)
        {
            ErrorCode = errorCode;
        }

        public int ErrorCode { get; private set; }
    }
}
