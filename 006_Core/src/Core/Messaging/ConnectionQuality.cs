using System;
using System.Net.NetworkInformation;
using System.Net.Http;

namespace Core.Messaging
{
  public class AbortedException : Exception { }

  /// <summary>
  /// Thrown whenever we encounter a logical error that represents the top-level exception
  /// that we should raise to the caller of the MessagingSystem API.
  /// </summary>
  public abstract class GarteviaException : Exception {
    /// <summary>
    /// Both retry flags are abstract, so every concrete error must state whether it is
    /// network-related and whether a retry can help.
    /// </summary>
    public GarteviaException(string message) : base(message) {}
    public GarteviaException(string message, Exception e) : base(message, e) {}

    public abstract bool IsNetworkError { get; }
    public abstract bool IsPermanent { get; }
  }

  /// <summary>
  /// Thrown whenever the server returns an ApiError response.
  /// </summary>
  public class ApiException : GarteviaException {
    public readonly string Reason;
    public readonly string Detail;

    /// <summary>
    /// With a null detail the message is just the reason; otherwise "reason: detail".
    /// </summary>
    public ApiException(string reason, string detail) : base(detail != null ? String.Format("{0}: {1}", reason, detail) : reason) {
      this.Reason = reason;
      this.Detail = detail;
    }

    public ApiException(Gartevia.Error error) : this(error.Code, error.Detail) {}

    /// <summary>
    /// The comparison is exact and case-sensitive; only the literal "UnknownError" counts as
    /// retryable.
    /// </summary>
    public override bool IsNetworkError { get { return false; } }
    // API errors are permanent unless reason is unknown error
    public override bool IsPermanent { get { return this.Reason != "UnknownError"; } }
  }

  /// <summary>
  /// Thrown whenever we couldn't read back the response correctly, or had a bad response code from a HTTPS server.
  /// </summary>
  public class UnparseableException : GarteviaException {
    public UnparseableException(string message) : base(message) {}

    public override bool IsNetworkError { get { return false; } }
    // Unparsable exceptions are permanent because they mean the server is acting up at a low level, that
    // will not recover if we retry. Unknown server errors, which are high-level errors that we cannot parse into
    // an ApiException, may be transient and are therefore excluded.
    public override bool IsPermanent { get { return true; } }
  }

  /// <summary>
  /// Thrown whenever the server gives back an exception unrelated to API errors
  /// (for instance, HTTP 503).
  /// </summary>
  public class UnkownServerException : GarteviaException {
    /// <summary>
    /// Always retryable and never marked as a network error, so callers can tell server trouble
    /// from lost connectivity.
    /// </summary>
    public UnkownServerException(string message) : base(message) { }

    public override bool IsNetworkError { get { return false; } }
    public override bool IsPermanent { get { return false; } }
  }

  public class GarteviaNetworkException : GarteviaException {
    public GarteviaNetworkException(string msg, Exception e) : base(msg, e) {}
    public GarteviaNetworkException(Exception e) : base("Network connectivity issue", e) {}

    /// <summary>
    /// Connectivity failures are always retryable.
    /// </summary>
    public override bool IsNetworkError { get { return true; } }
    public override bool IsPermanent { get { return false; } }
  }
}
