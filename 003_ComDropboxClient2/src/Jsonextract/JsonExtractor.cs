/*
 * Binds an abstract Java JSON extractor class so managed subclasses can be created from C# and
 * called back from Java. The default constructor creates the matching Java object unless a handle
 * is already attached. Extract calls arriving from Java are routed through a lazily created
 * delegate to the managed Extract override, whose result is handed back as a new local reference.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2.Jsonextract 
{
	[Register ("com/dropbox/client2/jsonextract/JsonExtractor", DoNotGenerateAcw=true)]
	public abstract class JsonExtractor : Java.Lang.Object {
		/// <summary>
		/// Filled by FindClass on the first access of class_ref and reused afterwards.
		/// </summary>
		internal static IntPtr java_class_handle;
		static IntPtr id_ctor;

		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/dropbox/client2/jsonextract/JsonExtractor", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get {
				return class_ref;
			}
		}

		protected override Type ThresholdType {
			get {
				return typeof (JsonExtractor);
			}
		}

		protected JsonExtractor (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "()V", "")]
		public JsonExtractor () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a Java peer is already attached to this wrapper, no second Java object is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass, the Java instance is created from the subclass's own
			// registered type so that Java calls reach its overrides. StartCreateInstance must run
			// before FinishCreateInstance.
			if (GetType () != typeof (JsonExtractor)) {
				SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V", new JValue [0]), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V", new JValue [0]);
				return;
			}

			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor, new JValue [0]), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new JValue [0]);
		}

		static Delegate cb_extract_Lcom_dropbox_client2_jsonextract_JsonThing_;
		#pragma warning disable 0169
		[Register ("extract", "(Lcom/dropbox/client2/jsonextract/JsonThing;)Ljava/lang/Object;", "GetExtract_Lcom_dropbox_client2_jsonextract_JsonThing_Handler")]
		public abstract Java.Lang.Object Extract (Com.Dropbox.Client2.Jsonextract.JsonThing p0);

		/// <summary>
		/// Named in the Register attribute on Extract, so the runtime can fetch this delegate when
		/// binding the native method; it is built once and reused.
		/// </summary>
		static Delegate GetExtract_Lcom_dropbox_client2_jsonextract_JsonThing_Handler ()
		{
			if (cb_extract_Lcom_dropbox_client2_jsonextract_JsonThing_ == null)
				cb_extract_Lcom_dropbox_client2_jsonextract_JsonThing_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Extract_Lcom_dropbox_client2_jsonextract_JsonThing_);
			return cb_extract_Lcom_dropbox_client2_jsonextract_JsonThing_;
		}

		static IntPtr n_Extract_Lcom_dropbox_client2_jsonextract_JsonThing_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			JsonExtractor __this = GetObject<JsonExtractor> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Both incoming references stay owned by the Java caller, hence DoNotTransfer.
			Com.Dropbox.Client2.Jsonextract.JsonThing p0 = GetObject<Com.Dropbox.Client2.Jsonextract.JsonThing> (native_p0, JniHandleOwnership.DoNotTransfer);
			// The managed result becomes a new local reference, which Java receives as the return
			// value of extract.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Extract (p0));
			return __ret;
		}
		#pragma warning restore 0169
	}
}
