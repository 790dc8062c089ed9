/*
 * Wraps an existing Java DropboxAPI$Account object so managed code can hold and pass it; the only
 * way in is the constructor that takes a Java reference.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2 {
	public partial class DropboxAPI {
		/// <summary>
		/// Binding of the Java class com/dropbox/client2/DropboxAPI$Account: what accountInfo answers.
		/// </summary>
		[global::Android.Runtime.Register ("com/dropbox/client2/DropboxAPI$Account", DoNotGenerateAcw=true)]
		public class Account : global::Java.Lang.Object {
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					// FindClass looks the class up on first use, keeps the reference in
					// java_class_handle, and reuses that stored value on later calls.
					return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$Account", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (Account); }
			}

			protected Account (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}
	}
}
