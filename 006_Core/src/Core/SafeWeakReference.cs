/*
 * Holds a weak reference suited to the target's kind: Java-backed objects get a Java weak
 * reference, everything else, including null, a CLR WeakReference. Target and IsAlive read
 * whichever one is set, and Clear empties it.
 */
using System;

namespace Core
{
	public class SafeWeakReference // Don't have to implement ISerializable since no way we'll try to put this is a bundle
	{
		readonly WeakReference _CSharpWeakReference;
		readonly Java.Lang.Ref.WeakReference _JavaWeakReference;

		public SafeWeakReference(object o)
		{
			var jo = o as Java.Lang.Object;
			if (jo != null)
			{
				_JavaWeakReference = new Java.Lang.Ref.WeakReference(jo);
				_CSharpWeakReference = null;
			}
			else
			{
				_JavaWeakReference = null;
				_CSharpWeakReference = new WeakReference(o);
			}
		}

		public object Target
		{
			get
			{
				if (_CSharpWeakReference != null)
					return _CSharpWeakReference.Target;
				// Clear disposes the Java reference, leaving a zero handle, so reads after Clear
				// give null instead of touching a released handle.
				if (!_JavaWeakReference.Handle.Equals(IntPtr.Zero))
				{
					return _JavaWeakReference.Get();
				}
				return null;
			}
		}

		public bool IsAlive
		{
			get
			{
				if (_CSharpWeakReference != null)
					return _CSharpWeakReference.IsAlive;
				return ((_JavaWeakReference.Handle.Equals(IntPtr.Zero)) ? null : _JavaWeakReference.Get()) != null;
			}
		}

		public void Clear()
		{
			if (_CSharpWeakReference != null)
				_CSharpWeakReference.Target = null;
			else
			{
				_JavaWeakReference.Clear();
				_JavaWeakReference.Dispose();
			}
		}
	}
}
