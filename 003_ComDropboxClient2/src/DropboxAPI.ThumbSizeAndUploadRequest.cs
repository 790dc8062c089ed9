/*
 * Exposes a Java enum of thumbnail sizes and a Java upload-request interface to managed code
 * through JNI. Each enum constant is read or written through a static property. That property
 * resolves its Java field ID once, caches it, and wraps the returned reference so the wrapper owns
 * it. The upload-request invoker wraps any Java object that passes an instance-of check and holds
 * a global reference to that object's runtime class. It resolves the abort and upload method IDs
 * against that class on their first call. The interface's Register attributes name handler
 * factories on the invoker, which build delegates that let Java call into managed implementations.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2 {
	public partial class DropboxAPI {
		public sealed partial class ThumbSize : Java.Lang.Enum {

			[Register ("BESTFIT_1024x768")]
			public static ThumbSize BESTFIT1024x768 {
				get {
					// The field ID is looked up only while the cached value is zero; afterwards
					// every get reuses it. The getter and setter share the cache, so either one
					// may fill it first.
					if (BESTFIT_1024x768_jfieldId == IntPtr.Zero)
						BESTFIT_1024x768_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BESTFIT_1024x768", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					// GetStaticObjectField returns a local reference, and TransferLocalRef hands
					// it to the wrapper, so no separate DeleteLocalRef is needed on this path.
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BESTFIT_1024x768_jfieldId);
					return Java.Lang.Object.GetObject<ThumbSize> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (BESTFIT_1024x768_jfieldId == IntPtr.Zero)
						BESTFIT_1024x768_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BESTFIT_1024x768", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					// The value becomes a local handle only for the duration of the JNI call. It
					// is released right after, because the Java field holds the object once
					// SetStaticField returns.
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, BESTFIT_1024x768_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// Same lazy field-ID lookup and reference handling as the 1024x768 constant, with its
			/// own cache field for the 320x240 field.
			/// </summary>
			[Register ("BESTFIT_320x240")]
			public static ThumbSize BESTFIT320x240 {
				get {
					if (BESTFIT_320x240_jfieldId == IntPtr.Zero)
						BESTFIT_320x240_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BESTFIT_320x240", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BESTFIT_320x240_jfieldId);
					return Java.Lang.Object.GetObject<ThumbSize> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (BESTFIT_320x240_jfieldId == IntPtr.Zero)
						BESTFIT_320x240_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BESTFIT_320x240", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, BESTFIT_320x240_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			[Register ("BESTFIT_480x320")]
			public static ThumbSize BESTFIT480x320 {
				get {
					if (BESTFIT_480x320_jfieldId == IntPtr.Zero)
						BESTFIT_480x320_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BESTFIT_480x320", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BESTFIT_480x320_jfieldId);
					return Java.Lang.Object.GetObject<ThumbSize> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (BESTFIT_480x320_jfieldId == IntPtr.Zero)
						BESTFIT_480x320_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BESTFIT_480x320", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, BESTFIT_480x320_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			[Register ("BESTFIT_640x480")]
			public static ThumbSize BESTFIT640x480 {
				get {
					if (BESTFIT_640x480_jfieldId == IntPtr.Zero)
						BESTFIT_640x480_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BESTFIT_640x480", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BESTFIT_640x480_jfieldId);
					return Java.Lang.Object.GetObject<ThumbSize> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (BESTFIT_640x480_jfieldId == IntPtr.Zero)
						BESTFIT_640x480_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BESTFIT_640x480", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, BESTFIT_640x480_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			[Register ("BESTFIT_960x640")]
			public static ThumbSize BESTFIT960x640 {
				get {
					if (BESTFIT_960x640_jfieldId == IntPtr.Zero)
						BESTFIT_960x640_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BESTFIT_960x640", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, BESTFIT_960x640_jfieldId);
					return Java.Lang.Object.GetObject<ThumbSize> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (BESTFIT_960x640_jfieldId == IntPtr.Zero)
						BESTFIT_960x640_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "BESTFIT_960x640", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, BESTFIT_960x640_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// The ICON constants follow the same pattern, and each has its own cached field ID.
			/// Reading one constant therefore resolves only that constant's field.
			/// </summary>
			[Register ("ICON_128x128")]
			public static ThumbSize ICON128x128 {
				get {
					if (ICON_128x128_jfieldId == IntPtr.Zero)
						ICON_128x128_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ICON_128x128", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ICON_128x128_jfieldId);
					return Java.Lang.Object.GetObject<ThumbSize> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (ICON_128x128_jfieldId == IntPtr.Zero)
						ICON_128x128_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ICON_128x128", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, ICON_128x128_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			[Register ("ICON_256x256")]
			public static ThumbSize ICON256x256 {
				get {
					if (ICON_256x256_jfieldId == IntPtr.Zero)
						ICON_256x256_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ICON_256x256", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ICON_256x256_jfieldId);
					return Java.Lang.Object.GetObject<ThumbSize> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (ICON_256x256_jfieldId == IntPtr.Zero)
						ICON_256x256_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ICON_256x256", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, ICON_256x256_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			[Register ("ICON_32x32")]
			public static ThumbSize ICON32x32 {
				get {
					if (ICON_32x32_jfieldId == IntPtr.Zero)
						ICON_32x32_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ICON_32x32", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ICON_32x32_jfieldId);
					return Java.Lang.Object.GetObject<ThumbSize> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (ICON_32x32_jfieldId == IntPtr.Zero)
						ICON_32x32_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ICON_32x32", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, ICON_32x32_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			[Register ("ICON_64x64")]
			public static ThumbSize ICON64x64 {
				get {
					if (ICON_64x64_jfieldId == IntPtr.Zero)
						ICON_64x64_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ICON_64x64", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ICON_64x64_jfieldId);
					return Java.Lang.Object.GetObject<ThumbSize> (__ret, JniHandleOwnership.TransferLocalRef);
				}
				set {
					if (ICON_64x64_jfieldId == IntPtr.Zero)
						ICON_64x64_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ICON_64x64", "Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetStaticField (class_ref, ICON_64x64_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				}
			}

			/// <summary>
			/// FindClass fills java_class_handle on first use through the ref argument and returns
			/// that cached handle afterwards. Every property and method of this enum goes through
			/// this one class reference.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$ThumbSize", ref java_class_handle);
				}
			}

			/// <summary>
			/// Reports the enum's Java class as this wrapper's threshold class, reusing the shared
			/// class reference.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get {
					return class_ref;
				}
			}

			protected override Type ThresholdType {
				get {
					return typeof (ThumbSize);
				}
			}

			/// <summary>
			/// Used when an existing Java reference is wrapped; transfer states whether the wrapper
			/// takes ownership of that reference.
			/// </summary>
			internal ThumbSize (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
			{
			}

			[Register ("toAPISize", "()Ljava/lang/String;", "")]
			public string ToAPISize ()
			{
				if (id_toAPISize == IntPtr.Zero)
					id_toAPISize = JNIEnv.GetMethodID (class_ref, "toAPISize", "()Ljava/lang/String;");
				// CallObjectMethod yields a local string reference. GetString turns it into a
				// managed string and, because of TransferLocalRef, takes over that reference.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_toAPISize), JniHandleOwnership.TransferLocalRef);
			}

			[Register ("valueOf", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$ThumbSize;", "")]
			public static ThumbSize ValueOf (string p0)
			{
				if (id_valueOf_Ljava_lang_String_ == IntPtr.Zero)
					id_valueOf_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "valueOf", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
				// The managed name is copied into a new Java string. Its local reference must stay
				// valid through the call, so it is deleted only after the result has been wrapped.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				JValue[] __args = new JValue [1];
				__args [0] = new JValue (native_p0);
				ThumbSize __ret = Java.Lang.Object.GetObject<ThumbSize> (JNIEnv.CallStaticObjectMethod (class_ref, id_valueOf_Ljava_lang_String_, __args), JniHandleOwnership.TransferLocalRef);
				JNIEnv.DeleteLocalRef (native_p0);
				return __ret;
			}

			[Register ("values", "()[Lcom/dropbox/client2/DropboxAPI$ThumbSize;", "")]
			public static ThumbSize[] Values ()
			{
				if (id_values == IntPtr.Zero)
					id_values = JNIEnv.GetStaticMethodID (class_ref, "values", "()[Lcom/dropbox/client2/DropboxAPI$ThumbSize;");
				// values() returns a Java array. GetArray copies its elements into a managed
				// ThumbSize array and takes over the local array reference.
				return (ThumbSize[]) JNIEnv.GetArray (JNIEnv.CallStaticObjectMethod (class_ref, id_values), JniHandleOwnership.TransferLocalRef, typeof (ThumbSize));
			}
		}

		[Register ("com/dropbox/client2/DropboxAPI$UploadRequest", DoNotGenerateAcw=true)]
		internal class IUploadRequestInvoker : Java.Lang.Object, IUploadRequest {
			/// <summary>
			/// Resolved once when the type is first used; Validate checks incoming handles against
			/// this interface class.
			/// </summary>
			static IntPtr java_class_ref = JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$UploadRequest");
			/// <summary>
			/// Global reference to this particular object's runtime class. It is set in the
			/// constructor, released in Dispose, and used for method-ID lookups.
			/// </summary>
			IntPtr class_ref;
	
			public static IUploadRequest GetObject (IntPtr handle, JniHandleOwnership transfer)
			{
				return Java.Lang.Object.GetObject<IUploadRequest> (handle, transfer);
			}
	
			/// <summary>
			/// Runs inside the base-constructor call, so a handle of the wrong Java type is
			/// rejected with InvalidCastException before the wrapper keeps it.
			/// </summary>
			static IntPtr Validate (IntPtr handle)
			{
				if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
					throw new InvalidCastException (string.Format ("Unable to convert instance of type '{0}' to type '{1}'.",
				        JNIEnv.GetClassNameFromInstance (handle),
				        "com.dropbox.client2.DropboxAPI.UploadRequest"));
				return handle;
			}
	
			protected override void Dispose (bool disposing)
			{
				// Zeroing the field after the delete makes a repeated Dispose skip the
				// global-reference deletion.
				if (this.class_ref != IntPtr.Zero)
					JNIEnv.DeleteGlobalRef (this.class_ref);
				this.class_ref = IntPtr.Zero;
				base.Dispose (disposing);
			}
			
			public IUploadRequestInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
			{
				// GetObjectClass yields a local reference, which is promoted to a global one so it
				// stays valid beyond this constructor. The local copy is then dropped.
				IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
				this.class_ref = JNIEnv.NewGlobalRef (local_ref);
				JNIEnv.DeleteLocalRef (local_ref);
			}
			
			protected override IntPtr ThresholdClass {
				get {
					return this.class_ref;
				}
			}
			
			protected override Type ThresholdType {
				get {
					return typeof (IUploadRequestInvoker);
				}
			}
			
			/// <summary>
			/// Cached delegate used when Java calls abort on a managed implementation; it is
			/// created once on first request.
			/// </summary>
			static Delegate cb_abort;
			#pragma warning disable 0169
			/// <summary>
			/// Located by name through the handler string in the Register attribute on
			/// IUploadRequest.Abort.
			/// </summary>
			static Delegate GetAbortHandler ()
			{
				if (cb_abort == null)
					cb_abort = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Abort);
				return cb_abort;
			}
		
			static void n_Abort (IntPtr jnienv, IntPtr native__this)
			{
				// DoNotTransfer leaves the incoming this-reference owned by the Java caller.
				IUploadRequest __this = GetObject<IUploadRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				__this.Abort ();
			}
			#pragma warning restore 0169
			/// <summary>
			/// The method ID is per instance because class_ref is this object's own runtime class,
			/// not a shared static one.
			/// </summary>
			IntPtr id_abort;
			public void Abort ()
			{
				if (id_abort == IntPtr.Zero)
					id_abort = JNIEnv.GetMethodID (class_ref, "abort", "()V");
				JNIEnv.CallVoidMethod (Handle, id_abort);
			}
			
			static Delegate cb_upload;
			#pragma warning disable 0169
			/// <summary>
			/// Same once-only delegate creation as the abort handler, for Java calls to upload.
			/// </summary>
			static Delegate GetUploadHandler ()
			{
				if (cb_upload == null)
					cb_upload = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_Upload);
				return cb_upload;
			}
		
			static IntPtr n_Upload (IntPtr jnienv, IntPtr native__this)
			{
				IUploadRequest __this = GetObject<IUploadRequest> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				// The managed Entry is turned into a new local reference that Java receives as the
				// upload result.
				return JNIEnv.ToLocalJniHandle (__this.Upload ());
			}
			#pragma warning restore 0169
			IntPtr id_upload;
			public Com.Dropbox.Client2.DropboxAPI.Entry Upload ()
			{
				if (id_upload == IntPtr.Zero)
					id_upload = JNIEnv.GetMethodID (class_ref, "upload", "()Lcom/dropbox/client2/DropboxAPI$Entry;");
				// TransferLocalRef hands the local reference returned by the Java upload call to
				// the Entry wrapper.
				return Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallObjectMethod  (Handle, id_upload), JniHandleOwnership.TransferLocalRef);
			}
			
		}

		/// <summary>
		/// The third Register argument names the invoker type. That type wraps Java objects
		/// implementing this interface when they cross into managed code.
		/// </summary>
		[Register ("com/dropbox/client2/DropboxAPI$UploadRequest", "", "Com.Dropbox.Client2.DropboxAPI/IUploadRequestInvoker")]
		public interface IUploadRequest : IJavaObject {
			[Register ("abort", "()V", "GetAbortHandler:Com.Dropbox.Client2.DropboxAPI/IUploadRequestInvoker, Dropbox")]
			void Abort ();

			[Register ("upload", "()Lcom/dropbox/client2/DropboxAPI$Entry;", "GetUploadHandler:Com.Dropbox.Client2.DropboxAPI/IUploadRequestInvoker, Dropbox")]
			Com.Dropbox.Client2.DropboxAPI.Entry Upload ();
		}
	}
}
