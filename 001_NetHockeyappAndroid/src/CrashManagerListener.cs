/*
 * Lets managed code wrap an existing Java CrashManagerListener object: the invoker binds to a JNI
 * handle passed in with its ownership rule.
 */
using System;
using Android.Runtime;

namespace Net.Hockeyapp.Android
{
	partial class CrashManagerListener
	{
	}

	/// <summary>
	/// DoNotGenerateAcw means no Java callable wrapper is generated, because this type maps onto
	/// the Java class itself.
	/// </summary>
	[Register ("net/hockeyapp/android/CrashManagerListener", DoNotGenerateAcw=true)]
	internal class CrashManagerListenerInvoker : CrashManagerListener
	{
		public CrashManagerListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer) {}

		protected override global::System.Type ThresholdType {
			get { return typeof (CrashManagerListenerInvoker); }
		}
	}
}
