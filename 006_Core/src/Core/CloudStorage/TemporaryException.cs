using System;

namespace Core.CloudStorage {
	/// <summary>
	/// Thrown for cloud failures that a later retry can fix; RetryAfter, when the service gave
	/// one, is the earliest time to try again.
	/// </summary>
	public class TemporaryException : Exception
	{
		public readonly DateTime? RetryAfter;

		public TemporaryException( string message, Exception e, DateTime? retryAfter ) : base( message, e )
		{
			RetryAfter = retryAfter;
		}
	}
}
