/*
 * Wraps a Java JsonThing object for managed code: class_ref finds the Java class, and the two
 * Threshold properties report that class and this managed type to the Java.Lang.Object binding
 * base.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2.Jsonextract {
	/// <summary>
	/// Binding of the Java class com/dropbox/client2/jsonextract/JsonThing: a parsed JSON value that
	/// the extractors read.
	/// </summary>
	[global::Android.Runtime.Register ("com/dropbox/client2/jsonextract/JsonThing", DoNotGenerateAcw=true)]
	public sealed class JsonThing : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// The first call stores the class handle in java_class_handle; later calls reuse
				// it instead of looking the class up again.
				return JNIEnv.FindClass ("com/dropbox/client2/jsonextract/JsonThing", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (JsonThing); }
		}

		internal JsonThing (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
