using System;
using Android.Runtime;

namespace Com.Dropbox.Client2.Session {
	/// <summary>
	/// Binding of the Java enum com/dropbox/client2/session/Session$AccessType: which part of the
	/// drive a session may reach.
	/// </summary>
	[global::Android.Runtime.Register ("com/dropbox/client2/session/Session$AccessType", DoNotGenerateAcw=true)]
	public sealed class SessionAccessType : global::Java.Lang.Enum {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/dropbox/client2/session/Session$AccessType", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (SessionAccessType); }
		}

		internal SessionAccessType (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
