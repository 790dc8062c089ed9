/*
 * Gives the Java AppKeyPair class a managed wrapper that takes all its behaviour from TokenPair
 * and only supplies the Java class that JNI lookups use.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2.Session {
	/// <summary>
	/// Binding of the Java class com/dropbox/client2/session/AppKeyPair: the app's key and secret.
	/// </summary>
	[global::Android.Runtime.Register ("com/dropbox/client2/session/AppKeyPair", DoNotGenerateAcw=true)]
	public sealed class AppKeyPair : global::Com.Dropbox.Client2.Session.TokenPair {
		/// <summary>
		/// The Java class reference is found on the first use of class_ref and then kept in
		/// java_class_handle for every later call.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/dropbox/client2/session/AppKeyPair", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AppKeyPair); }
		}

		internal AppKeyPair (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
