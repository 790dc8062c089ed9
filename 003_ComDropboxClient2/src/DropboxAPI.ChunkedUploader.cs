/*
 * Gives managed code a typed wrapper around a Java DropboxAPI$ChunkedUploader. The class handle is
 * looked up once and cached in a static field, and both threshold properties report this exact
 * class and type to the Java.Lang.Object base.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2 {
	public partial class DropboxAPI {
		/// <summary>
		/// Binding of the Java class com/dropbox/client2/DropboxAPI$ChunkedUploader: what
		/// getChunkedUploader answers, an upload sent in parts.
		/// </summary>
		[global::Android.Runtime.Register ("com/dropbox/client2/DropboxAPI$ChunkedUploader", DoNotGenerateAcw=true)]
		public class ChunkedUploader : global::Java.Lang.Object {
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$ChunkedUploader", ref java_class_handle);
				}
			}

			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (ChunkedUploader); }
			}

			/// <summary>
			/// Adopts an existing Java reference; transfer states how ownership of javaReference
			/// passes to the new wrapper.
			/// </summary>
			protected ChunkedUploader (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}
		}
	}
}
