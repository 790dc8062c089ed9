// Stand-in for Java.Lang.Throwable and the java.lang exceptions the project catches or throws:
// plain .NET exceptions with Java's message accessors.
using System;
using Android.Runtime;

namespace Java.Lang
{
    public class Throwable : System.Exception, IJavaObject
    {
        public Throwable() { }
        public Throwable(string message) : base(message) { }
        public Throwable(string message, Throwable cause) : base(message, cause) { }
        /// <summary>
        /// Takes the cause's Message, where Java uses cause.toString(), which begins with the class
        /// name.
        /// </summary>
        public Throwable(Throwable cause) : base(cause?.Message, cause) { }
        public Throwable(IntPtr handle, JniHandleOwnership transfer) { Handle = handle; }

        public IntPtr Handle { get; protected set; }

        public virtual string LocalizedMessage => Message;

        public Throwable Cause => InnerException as Throwable;

        public void PrintStackTrace() => Console.Error.WriteLine(ToString());

        /// <summary>
        /// A non-Throwable becomes a new Throwable holding only its message, so the original
        /// exception is lost, where Xamarin.Android's wraps the exception itself.
        /// </summary>
        public static Throwable FromException(System.Exception e) => e as Throwable ?? new Throwable(e?.Message);

        public void Dispose() { }
    }

    public class Exception : Throwable
    {
        public Exception() { }
        public Exception(string message) : base(message) { }
        public Exception(string message, Throwable cause) : base(message, cause) { }
        public Exception(Throwable cause) : base(cause) { }
        public Exception(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class RuntimeException : Exception
    {
        public RuntimeException() { }
        public RuntimeException(string message) : base(message) { }
        public RuntimeException(string message, Throwable cause) : base(message, cause) { }
        public RuntimeException(Throwable cause) : base(cause) { }
        public RuntimeException(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class IllegalArgumentException : RuntimeException
    {
        public IllegalArgumentException() { }
        public IllegalArgumentException(string message) : base(message) { }
        public IllegalArgumentException(string message, Throwable cause) : base(message, cause) { }
        public IllegalArgumentException(Throwable cause) : base(cause) { }
        public IllegalArgumentException(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class IllegalStateException : RuntimeException
    {
        public IllegalStateException() { }
        public IllegalStateException(string message) : base(message) { }
        public IllegalStateException(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class NullPointerException : RuntimeException
    {
        public NullPointerException() { }
        public NullPointerException(string message) : base(message) { }
        public NullPointerException(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class SecurityException : RuntimeException
    {
        public SecurityException() { }
        public SecurityException(string message) : base(message) { }
        public SecurityException(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    /// <summary>
    /// This derives straight from Throwable, so catching Error misses it, unlike Java, where it is
    /// a VirtualMachineError and so an Error.
    /// </summary>
    public class OutOfMemoryError : Throwable
    {
        public OutOfMemoryError() { }
        public OutOfMemoryError(string message) : base(message) { }
        public OutOfMemoryError(IntPtr handle, JniHandleOwnership transfer) : base(handle, transfer) { }
    }

    public class ReflectiveOperationException : Exception
    {
        public ReflectiveOperationException() { }
        public ReflectiveOperationException(string message) : base(message) { }
    }

    public class ClassNotFoundException : ReflectiveOperationException
    {
        public ClassNotFoundException(string message) : base(message) { }
    }

    public class NoSuchFieldException : ReflectiveOperationException
    {
        public NoSuchFieldException(string message) : base(message) { }
    }

    public class NoSuchMethodException : ReflectiveOperationException
    {
        public NoSuchMethodException(string message) : base(message) { }
    }

    public class IllegalAccessException : ReflectiveOperationException
    {
        public IllegalAccessException(string message) : base(message) { }
    }

    public class NumberFormatException : IllegalArgumentException
    {
        public NumberFormatException() { }
        public NumberFormatException(string message) : base(message) { }
    }

    public class ClassCastException : RuntimeException
    {
        public ClassCastException() { }
        public ClassCastException(string message) : base(message) { }
    }

    public class UnsupportedOperationException : RuntimeException
    {
        public UnsupportedOperationException() { }
        public UnsupportedOperationException(string message) : base(message) { }
    }

    public class Error : Throwable
    {
        public Error() { }
        public Error(string message) : base(message) { }
    }

    public class IllegalAccessError : Error
    {
        public IllegalAccessError() { }
        public IllegalAccessError(string message) : base(message) { }
    }
}
