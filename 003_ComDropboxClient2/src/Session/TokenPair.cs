using System;
using Android.Runtime;

namespace Com.Dropbox.Client2.Session {
	/// <summary>
	/// Binding of the Java class com/dropbox/client2/session/TokenPair: a key and its secret, the
	/// base of AppKeyPair and AccessTokenPair (TokenPairInvoker wraps a bare Java instance).
	/// </summary>
	[global::Android.Runtime.Register ("com/dropbox/client2/session/TokenPair", DoNotGenerateAcw=true)]
	public abstract class TokenPair : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/dropbox/client2/session/TokenPair", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (TokenPair); }
		}

		protected TokenPair (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
