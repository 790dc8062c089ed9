/*
 * Abstract managed wrapper over the Java ProgressListener. DoNotGenerateAcw is set, so no
 * Java-side wrapper is produced and the Java class is taken as already existing.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2 {
	/// <summary>
	/// Binding of the Java class com/dropbox/client2/ProgressListener: told how far a transfer has
	/// come.
	/// </summary>
	[global::Android.Runtime.Register ("com/dropbox/client2/ProgressListener", DoNotGenerateAcw=true)]
	public abstract class ProgressListener : global::Java.Lang.Object {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/dropbox/client2/ProgressListener", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Returns ProgressListener itself, not GetType(), so a subclass's runtime type differs
		/// from this value.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (ProgressListener); }
		}

		protected ProgressListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
	}
}
