/*
 * Sealed managed wrapper over the Java AccessTokenPair, built on the TokenPair binding. Its class
 * handle is cached on first lookup, and its overrides name this class and type for the
 * Java.Lang.Object base.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2.Session {
	/// <summary>
	/// Binding of the Java class com/dropbox/client2/session/AccessTokenPair: the token and secret a
	/// linked session holds.
	/// </summary>
	[global::Android.Runtime.Register ("com/dropbox/client2/session/AccessTokenPair", DoNotGenerateAcw=true)]
	public sealed class AccessTokenPair : global::Com.Dropbox.Client2.Session.TokenPair {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/dropbox/client2/session/AccessTokenPair", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AccessTokenPair); }
		}

		/// <summary>
		/// Internal and sealed, so code outside this assembly cannot construct one directly and
		/// must receive it wrapped from a Java reference.
		/// </summary>
		internal AccessTokenPair (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
