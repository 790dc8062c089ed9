/*
 * Defines the failures the cloud code throws, in two families by base class: PermanentException
 * with its subclasses, and subclasses of TemporaryException, whose constructor also takes an
 * optional retry time.
 */
using System;

namespace Core.CloudStorage {
	// internal exception
	public class PermanentException : Exception
	{
		public PermanentException( string message, Exception e = null ) : base( message, e )
		{
		}
	}

	// internal exception
	public class PermanentAccountException : PermanentException
	{
		public PermanentAccountException(string message, Exception e = null ) : base( message, e )
		{

		}
	}

	// internal exception
	public class TokenExpiredException : TemporaryException
	{
		public TokenExpiredException( string message, Exception e = null ) : base( message, e, null )
		{

		}
	}

	// internal exception
	public class OutOfSpaceException : TemporaryException
	{
		public OutOfSpaceException( string message, Exception e = null ) : base( message, e, null )
		{

		}
	}

	// internal exception
	public class NetworkException : TemporaryException
	{
		/// <summary>
		/// Only this type passes a caller-given retry time on; TokenExpiredException and
		/// OutOfSpaceException pass null.
		/// </summary>
		public NetworkException( string message, Exception e = null, DateTime? retryAfter = null ) : base( message, e, retryAfter )
		{

		}
	}

	// internal exception
	public class MissingException : PermanentException
	{
		public MissingException( string message, Exception e = null ) : base( message, e )
		{

		}
	}

	// cloud is not connected public exception
	public class CloudNotConnectedException : Exception
	{
		/// <summary>
		/// Always carries the same fixed message and no inner exception.
		/// </summary>
		public CloudNotConnectedException() : base( "Cloud not found exception" )
		{
		}
	}
}
