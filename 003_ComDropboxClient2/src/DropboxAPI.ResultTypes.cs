/*
 * Exposes Java result objects of the Dropbox client library to C# through JNI. Each nested class
 * wraps a Java object handle and forwards property reads and writes to Java fields or getter
 * methods, and forwards constructors and static factories to Java constructors and static methods.
 * Field and method IDs are looked up on first use and cached in static fields, and each class
 * reference comes from JNIEnv.FindClass, which fills a java_class_handle. Strings, lists and
 * streams become temporary JNI local references that are deleted after the call, and returned
 * local references are handed to managed wrappers with TransferLocalRef. DropboxInputStream also
 * registers callbacks so that Java calls to its overridable methods reach managed overrides.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2 {
	public partial class DropboxAPI : global::Java.Lang.Object {
		public sealed partial class CreatedCopyRef : global::Java.Lang.Object {

			/// <summary>
			/// Reads and writes the Java instance field copyRef directly, not through a getter, so
			/// each access crosses JNI.
			/// </summary>
			[global::Android.Runtime.Register ("copyRef")]
			public unsafe string CopyRef {
				get {
					// A zero ID means the field has not been resolved yet. The lookup runs once
					// and later accesses reuse the cached ID.
					if (copyRef_jfieldId == IntPtr.Zero)
						copyRef_jfieldId = JNIEnv.GetFieldID (class_ref, "copyRef", "Ljava/lang/String;");
					IntPtr __ret = JNIEnv.GetObjectField (Handle, copyRef_jfieldId);
					// TransferLocalRef lets GetString release the local reference once the text is
					// copied, so repeated reads do not pile up local references.
					return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
				} 
				set {
					if (copyRef_jfieldId == IntPtr.Zero)
						copyRef_jfieldId = JNIEnv.GetFieldID (class_ref, "copyRef", "Ljava/lang/String;");
					// NewString makes a local reference to a new Java string. The Java field keeps
					// its own reference after SetField, so the local one is deleted right after to
					// free the local reference slot.
					IntPtr native_value = JNIEnv.NewString (value);
					JNIEnv.SetField (Handle, copyRef_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				} 
			}


			/// <summary>
			/// Same pattern as CopyRef for the Java field expiration. The value stays a plain
			/// string and is not parsed into a date.
			/// </summary>
			[global::Android.Runtime.Register ("expiration")]
			public unsafe string Expiration {
				get {
					if (expiration_jfieldId == IntPtr.Zero)
						expiration_jfieldId = JNIEnv.GetFieldID (class_ref, "expiration", "Ljava/lang/String;");
					IntPtr __ret = JNIEnv.GetObjectField (Handle, expiration_jfieldId);
					return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
				} 
				set {
					if (expiration_jfieldId == IntPtr.Zero)
						expiration_jfieldId = JNIEnv.GetFieldID (class_ref, "expiration", "Ljava/lang/String;");
					IntPtr native_value = JNIEnv.NewString (value);
					JNIEnv.SetField (Handle, expiration_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				} 
			}

			/// <summary>
			/// FindClass fills java_class_handle on first use and returns it afterwards. Every
			/// field and method ID lookup in this class resolves against this reference.
			/// </summary>
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$CreatedCopyRef", ref java_class_handle);
				}
			}
			/// <summary>
			/// ThresholdClass and ThresholdType tell the base Java.Lang.Object which Java class and
			/// managed type this binding stands for.
			/// </summary>
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (CreatedCopyRef); }
			}

			/// <summary>
			/// Wraps an existing Java reference, and is the path used when GetObject builds a
			/// wrapper for an object returned from Java.
			/// </summary>
			internal CreatedCopyRef (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Creates a new Java object, passing p0 and p1 in that order to the Java constructor
			/// taking two strings.
			/// </summary>
			[global::Android.Runtime.Register (".ctor", "(Ljava/lang/String;Ljava/lang/String;)V", "")]
			public unsafe CreatedCopyRef (string p0, string p1)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				// Returns at once when a Java instance is already bound to this wrapper, so no
				// second Java object is created.
				if (Handle != IntPtr.Zero)
					return;

				// Both strings are converted before choosing a branch, and each branch deletes
				// them after construction.
				IntPtr native_p0 = JNIEnv.NewString (p0);
				IntPtr native_p1 = JNIEnv.NewString (p1);
				// For a runtime type other than CreatedCopyRef, StartCreateInstance finds the Java
				// class from that type and matches the constructor by its signature string instead
				// of using the cached ID.
				if (GetType () != typeof (CreatedCopyRef)) {
					// SetHandle binds the new object to this wrapper before FinishCreateInstance
					// runs the Java constructor with the same arguments.
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;Ljava/lang/String;)V", new JValue (native_p0), new JValue (native_p1)),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(Ljava/lang/String;Ljava/lang/String;)V", new JValue (native_p0), new JValue (native_p1));
					JNIEnv.DeleteLocalRef (native_p0);
					JNIEnv.DeleteLocalRef (native_p1);
					return;
				}
				// The constructor is looked up under the JNI name "<init>" with the two-string
				// signature and cached for later instances.
				if (id_ctor_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
					id_ctor_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;Ljava/lang/String;)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_lang_String_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_lang_String_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1));
				JNIEnv.DeleteLocalRef (native_p0);
				JNIEnv.DeleteLocalRef (native_p1);
			}

			/// <summary>
			/// Calls the static Java factory with the JsonThing handle and wraps the returned local
			/// reference as a CreatedCopyRef, with the wrapper taking ownership of that reference.
			/// </summary>
			[global::Android.Runtime.Register ("extractFromJson", "(Lcom/dropbox/client2/jsonextract/JsonThing;)Lcom/dropbox/client2/DropboxAPI$CreatedCopyRef;", "")]
			public static unsafe global::Com.Dropbox.Client2.DropboxAPI.CreatedCopyRef ExtractFromJson (global::Com.Dropbox.Client2.Jsonextract.JsonThing p0)
			{
				if (id_extractFromJson_Lcom_dropbox_client2_jsonextract_JsonThing_ == IntPtr.Zero)
					id_extractFromJson_Lcom_dropbox_client2_jsonextract_JsonThing_ = JNIEnv.GetStaticMethodID (class_ref, "extractFromJson", "(Lcom/dropbox/client2/jsonextract/JsonThing;)Lcom/dropbox/client2/DropboxAPI$CreatedCopyRef;");
				global::Com.Dropbox.Client2.DropboxAPI.CreatedCopyRef __ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.CreatedCopyRef> (JNIEnv.CallStaticObjectMethod  (class_ref, id_extractFromJson_Lcom_dropbox_client2_jsonextract_JsonThing_, new JValue (p0)), JniHandleOwnership.TransferLocalRef);
				return __ret;
			}

		}

		/// <summary>
		/// Binds an existing Java class, so DoNotGenerateAcw stops a Java callable wrapper from
		/// being generated. All four values live in public Java fields.
		/// </summary>
		[global::Android.Runtime.Register ("com/dropbox/client2/DropboxAPI$DeltaPage", DoNotGenerateAcw=true)]
		public sealed class DeltaPage : global::Java.Lang.Object {
			static IntPtr cursor_jfieldId;

			/// <summary>
			/// Reads and writes the Java String field cursor with the same get-convert-release and
			/// create-set-delete steps as the other string fields.
			/// </summary>
			[global::Android.Runtime.Register ("cursor")]
			public unsafe string Cursor {
				get {
					if (cursor_jfieldId == IntPtr.Zero)
						cursor_jfieldId = JNIEnv.GetFieldID (class_ref, "cursor", "Ljava/lang/String;");
					IntPtr __ret = JNIEnv.GetObjectField (Handle, cursor_jfieldId);
					return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
				} 
				set {
					if (cursor_jfieldId == IntPtr.Zero)
						cursor_jfieldId = JNIEnv.GetFieldID (class_ref, "cursor", "Ljava/lang/String;");
					IntPtr native_value = JNIEnv.NewString (value);
					JNIEnv.SetField (Handle, cursor_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				} 
			}


			static IntPtr entries_jfieldId;

			[global::Android.Runtime.Register ("entries")]
			public unsafe global::System.Collections.IList Entries {
				get {
					if (entries_jfieldId == IntPtr.Zero)
						entries_jfieldId = JNIEnv.GetFieldID (class_ref, "entries", "Ljava/util/List;");
					IntPtr __ret = JNIEnv.GetObjectField (Handle, entries_jfieldId);
					// JavaList.FromJniHandle turns the java.util.List reference into an IList and
					// takes over the local reference.
					return global::Android.Runtime.JavaList.FromJniHandle (__ret, JniHandleOwnership.TransferLocalRef);
				} 
				set {
					if (entries_jfieldId == IntPtr.Zero)
						entries_jfieldId = JNIEnv.GetFieldID (class_ref, "entries", "Ljava/util/List;");
					// Converts the managed IList into a Java List local reference. It is deleted
					// once SetField has stored it in the object.
					IntPtr native_value = global::Android.Runtime.JavaList.ToLocalJniHandle (value);
					JNIEnv.SetField (Handle, entries_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				} 
			}


			static IntPtr hasMore_jfieldId;

			/// <summary>
			/// The signature "Z" is a Java boolean. Primitives need no local references, so nothing
			/// is deleted here.
			/// </summary>
			[global::Android.Runtime.Register ("hasMore")]
			public unsafe bool HasMore {
				get {
					if (hasMore_jfieldId == IntPtr.Zero)
						hasMore_jfieldId = JNIEnv.GetFieldID (class_ref, "hasMore", "Z");
					return JNIEnv.GetBooleanField (Handle, hasMore_jfieldId);
				} 
				set {
					if (hasMore_jfieldId == IntPtr.Zero)
						hasMore_jfieldId = JNIEnv.GetFieldID (class_ref, "hasMore", "Z");
					JNIEnv.SetField (Handle, hasMore_jfieldId, value);
				}
			}


			static IntPtr reset_jfieldId;

			/// <summary>
			/// Boolean field reset, accessed the same way as hasMore.
			/// </summary>
			[global::Android.Runtime.Register ("reset")]
			public unsafe bool Reset {
				get {
					if (reset_jfieldId == IntPtr.Zero)
						reset_jfieldId = JNIEnv.GetFieldID (class_ref, "reset", "Z");
					return JNIEnv.GetBooleanField (Handle, reset_jfieldId);
				} 
				set {
					if (reset_jfieldId == IntPtr.Zero)
						reset_jfieldId = JNIEnv.GetFieldID (class_ref, "reset", "Z");
					JNIEnv.SetField (Handle, reset_jfieldId, value);
				}
			}

			/// <summary>
			/// Filled by FindClass on the first class_ref access and reused afterwards.
			/// </summary>
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$DeltaPage", ref java_class_handle);
				}
			}
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (DeltaPage); }
			}

			internal DeltaPage (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			static IntPtr id_ctor_ZLjava_util_List_Ljava_lang_String_Z;
			/// <summary>
			/// The Java signature (ZLjava/util/List;Ljava/lang/String;Z)V takes bool, List, String,
			/// bool, matching p0 to p3. Only the list and the string need local references.
			/// </summary>
			[global::Android.Runtime.Register (".ctor", "(ZLjava/util/List;Ljava/lang/String;Z)V", "")]
			public unsafe DeltaPage (bool p0, global::System.Collections.IList p1, string p2, bool p3)
				: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
			{
				if (Handle != IntPtr.Zero)
					return;

				IntPtr native_p1 = global::Android.Runtime.JavaList.ToLocalJniHandle (p1);
				IntPtr native_p2 = JNIEnv.NewString (p2);
				// A runtime type other than DeltaPage creates the Java object from that type by
				// signature, as in CreatedCopyRef.
				if (GetType () != typeof (DeltaPage)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(ZLjava/util/List;Ljava/lang/String;Z)V", new JValue (p0), new JValue (native_p1), new JValue (native_p2), new JValue (p3)),
							JniHandleOwnership.TransferLocalRef);
					JNIEnv.FinishCreateInstance (Handle, "(ZLjava/util/List;Ljava/lang/String;Z)V", new JValue (p0), new JValue (native_p1), new JValue (native_p2), new JValue (p3));
					JNIEnv.DeleteLocalRef (native_p1);
					JNIEnv.DeleteLocalRef (native_p2);
					return;
				}
				if (id_ctor_ZLjava_util_List_Ljava_lang_String_Z == IntPtr.Zero)
					id_ctor_ZLjava_util_List_Ljava_lang_String_Z = JNIEnv.GetMethodID (class_ref, "<init>", "(ZLjava/util/List;Ljava/lang/String;Z)V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_ZLjava_util_List_Ljava_lang_String_Z, new JValue (p0), new JValue (native_p1), new JValue (native_p2), new JValue (p3)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_ZLjava_util_List_Ljava_lang_String_Z, new JValue (p0), new JValue (native_p1), new JValue (native_p2), new JValue (p3));
				// The Java object holds its own references to the list and string once
				// constructed, so the temporary local references are released.
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
			}

			static IntPtr id_extractFromJson_Lcom_dropbox_client2_jsonextract_JsonThing_Lcom_dropbox_client2_jsonextract_JsonExtractor_;
			/// <summary>
			/// Calls the static Java factory with a JsonThing and a JsonExtractor and wraps the
			/// resulting DeltaPage. Both arguments are passed as their existing Java handles.
			/// </summary>
			[global::Android.Runtime.Register ("extractFromJson", "(Lcom/dropbox/client2/jsonextract/JsonThing;Lcom/dropbox/client2/jsonextract/JsonExtractor;)Lcom/dropbox/client2/DropboxAPI$DeltaPage;", "")]
			public static unsafe global::Com.Dropbox.Client2.DropboxAPI.DeltaPage ExtractFromJson (global::Com.Dropbox.Client2.Jsonextract.JsonThing p0, global::Com.Dropbox.Client2.Jsonextract.JsonExtractor p1)
			{
				if (id_extractFromJson_Lcom_dropbox_client2_jsonextract_JsonThing_Lcom_dropbox_client2_jsonextract_JsonExtractor_ == IntPtr.Zero)
					id_extractFromJson_Lcom_dropbox_client2_jsonextract_JsonThing_Lcom_dropbox_client2_jsonextract_JsonExtractor_ = JNIEnv.GetStaticMethodID (class_ref, "extractFromJson", "(Lcom/dropbox/client2/jsonextract/JsonThing;Lcom/dropbox/client2/jsonextract/JsonExtractor;)Lcom/dropbox/client2/DropboxAPI$DeltaPage;");
				global::Com.Dropbox.Client2.DropboxAPI.DeltaPage __ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DeltaPage> (JNIEnv.CallStaticObjectMethod  (class_ref, id_extractFromJson_Lcom_dropbox_client2_jsonextract_JsonThing_Lcom_dropbox_client2_jsonextract_JsonExtractor_, new JValue (p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
				return __ret;
			}

		}

		/// <summary>
		/// Read-only view over Java getter methods. Its one constructor is internal, so instances
		/// come from Java results wrapped through GetObject.
		/// </summary>
		[global::Android.Runtime.Register ("com/dropbox/client2/DropboxAPI$DropboxFileInfo", DoNotGenerateAcw=true)]
		public sealed class DropboxFileInfo : global::Java.Lang.Object {
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$DropboxFileInfo", ref java_class_handle);
				}
			}
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (DropboxFileInfo); }
			}

			internal DropboxFileInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

			/// <summary>
			/// Cached method ID for getCharset, resolved on the first Charset read.
			/// </summary>
			static IntPtr id_getCharset;
			public unsafe string Charset {
				[global::Android.Runtime.Register ("getCharset", "()Ljava/lang/String;", "GetGetCharsetHandler")]
				get {
					if (id_getCharset == IntPtr.Zero)
						id_getCharset = JNIEnv.GetMethodID (class_ref, "getCharset", "()Ljava/lang/String;");
					// The getter calls the Java method on each read, and the returned string is
					// copied with its local reference released.
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getCharset), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr id_getContentLength;
			public unsafe long ContentLength {
				[global::Android.Runtime.Register ("getContentLength", "()J", "GetGetContentLengthHandler")]
				get {
					if (id_getContentLength == IntPtr.Zero)
						id_getContentLength = JNIEnv.GetMethodID (class_ref, "getContentLength", "()J");
					// The Java signature "J" is a 64-bit long, returned directly as a C# long.
					return JNIEnv.CallLongMethod (Handle, id_getContentLength);
				}
			}

			static IntPtr id_getFileSize;
			public unsafe long FileSize {
				[global::Android.Runtime.Register ("getFileSize", "()J", "GetGetFileSizeHandler")]
				get {
					if (id_getFileSize == IntPtr.Zero)
						id_getFileSize = JNIEnv.GetMethodID (class_ref, "getFileSize", "()J");
					return JNIEnv.CallLongMethod (Handle, id_getFileSize);
				}
			}

			static IntPtr id_getMetadata;
			/// <summary>
			/// Wraps the Entry returned by getMetadata, with ownership of the local reference
			/// passing to the wrapper.
			/// </summary>
			public unsafe global::Com.Dropbox.Client2.DropboxAPI.Entry Metadata {
				[global::Android.Runtime.Register ("getMetadata", "()Lcom/dropbox/client2/DropboxAPI$Entry;", "GetGetMetadataHandler")]
				get {
					if (id_getMetadata == IntPtr.Zero)
						id_getMetadata = JNIEnv.GetMethodID (class_ref, "getMetadata", "()Lcom/dropbox/client2/DropboxAPI$Entry;");
					return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallObjectMethod  (Handle, id_getMetadata), JniHandleOwnership.TransferLocalRef);
				}
			}

			static IntPtr id_getMimeType;
			public unsafe string MimeType {
				[global::Android.Runtime.Register ("getMimeType", "()Ljava/lang/String;", "GetGetMimeTypeHandler")]
				get {
					if (id_getMimeType == IntPtr.Zero)
						id_getMimeType = JNIEnv.GetMethodID (class_ref, "getMimeType", "()Ljava/lang/String;");
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getMimeType), JniHandleOwnership.TransferLocalRef);
				}
			}

		}

		/// <summary>
		/// Unlike the sealed classes above, this class can be subclassed. Its members are virtual,
		/// with connector handlers named in the Register attributes so that Java calls can reach
		/// managed overrides.
		/// </summary>
		[global::Android.Runtime.Register ("com/dropbox/client2/DropboxAPI$DropboxInputStream", DoNotGenerateAcw=true)]
		public class DropboxInputStream : global::Java.IO.FilterInputStream {
			internal static IntPtr java_class_handle;
			internal static IntPtr class_ref {
				get {
					return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI$DropboxInputStream", ref java_class_handle);
				}
			}
			protected override IntPtr ThresholdClass {
				get { return class_ref; }
			}

			protected override global::System.Type ThresholdType {
				get { return typeof (DropboxInputStream); }
			}

			/// <summary>
			/// Protected, so it is reachable from subclasses and from the runtime when it wraps a
			/// Java reference.
			/// </summary>
			protected DropboxInputStream(IntPtr javaReference, JniHandleOwnership transfer) : base(javaReference, transfer) {}

			static Delegate cb_getFileInfo;
#pragma warning disable 0169
			/// <summary>
			/// Named as the connector in the FileInfo Register attribute. The wrapped delegate is
			/// built once and kept in a static field, so every request gets the same delegate and
			/// it stays reachable.
			/// </summary>
			static Delegate GetGetFileInfoHandler ()
			{
				if (cb_getFileInfo == null)
					cb_getFileInfo = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetFileInfo);
				return cb_getFileInfo;
			}

			/// <summary>
			/// Entry point for Java calls to getFileInfo. It finds the managed peer without taking
			/// ownership of the Java reference, reads the virtual FileInfo so an override runs, and
			/// returns the result as a new local handle.
			/// </summary>
			static IntPtr n_GetFileInfo (IntPtr jnienv, IntPtr native__this)
			{
				global::Com.Dropbox.Client2.DropboxAPI.DropboxInputStream __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DropboxInputStream> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				return JNIEnv.ToLocalJniHandle (__this.FileInfo);
			}
#pragma warning restore 0169

			static IntPtr id_getFileInfo;
			public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo FileInfo {
				[global::Android.Runtime.Register ("getFileInfo", "()Lcom/dropbox/client2/DropboxAPI$DropboxFileInfo;", "GetGetFileInfoHandler")]
				get {
					if (id_getFileInfo == IntPtr.Zero)
						id_getFileInfo = JNIEnv.GetMethodID (class_ref, "getFileInfo", "()Lcom/dropbox/client2/DropboxAPI$DropboxFileInfo;");
					// When the runtime type is this binding's own type, a normal virtual call is
					// made. For a managed subclass, CallNonvirtualObjectMethod runs the Java
					// implementation on ThresholdClass directly, so base.FileInfo in an override
					// does not dispatch back into the override. That branch looks up the method ID
					// on every call.
					if (GetType () == ThresholdType)
						return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo> (JNIEnv.CallObjectMethod  (Handle, id_getFileInfo), JniHandleOwnership.TransferLocalRef);
					else
						return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFileInfo", "()Lcom/dropbox/client2/DropboxAPI$DropboxFileInfo;")), JniHandleOwnership.TransferLocalRef);
				}
			}

			static Delegate cb_copyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_;
#pragma warning disable 0169
			/// <summary>
			/// Connector for copyStreamToOutput, built once and cached in the same way as the
			/// getFileInfo handler.
			/// </summary>
			static Delegate GetCopyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_Handler ()
			{
				if (cb_copyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_ == null)
					cb_copyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_CopyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_);
				return cb_copyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_;
			}

			/// <summary>
			/// Java-to-managed entry point. The Java OutputStream is wrapped as a .NET Stream by
			/// OutputStreamInvoker, and the listener is wrapped through GetObject. Both use
			/// DoNotTransfer because the caller still owns those references.
			/// </summary>
			static void n_CopyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
			{
				global::Com.Dropbox.Client2.DropboxAPI.DropboxInputStream __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DropboxInputStream> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
				global::System.IO.Stream p0 = global::Android.Runtime.OutputStreamInvoker.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
				global::Com.Dropbox.Client2.ProgressListener p1 = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.ProgressListener> (native_p1, JniHandleOwnership.DoNotTransfer);
				// Dispatches through the virtual method, so a managed override receives the call.
				__this.CopyStreamToOutput (p0, p1);
			}
#pragma warning restore 0169

			static IntPtr id_copyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_;
			[global::Android.Runtime.Register ("copyStreamToOutput", "(Ljava/io/OutputStream;Lcom/dropbox/client2/ProgressListener;)V", "GetCopyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_Handler")]
			public virtual unsafe void CopyStreamToOutput (global::System.IO.Stream p0, global::Com.Dropbox.Client2.ProgressListener p1)
			{
				if (id_copyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_ == IntPtr.Zero)
					id_copyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_ = JNIEnv.GetMethodID (class_ref, "copyStreamToOutput", "(Ljava/io/OutputStream;Lcom/dropbox/client2/ProgressListener;)V");
				// OutputStreamAdapter wraps the .NET Stream in a Java OutputStream local
				// reference. The listener p1 is already a Java object and is passed as its handle.
				IntPtr native_p0 = global::Android.Runtime.OutputStreamAdapter.ToLocalJniHandle (p0);
				// Same virtual versus nonvirtual choice as in FileInfo, so overrides that call
				// base reach the Java implementation.
				if (GetType () == ThresholdType)
					JNIEnv.CallVoidMethod  (Handle, id_copyStreamToOutput_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_, new JValue (native_p0), new JValue (p1));
				else
					JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "copyStreamToOutput", "(Ljava/io/OutputStream;Lcom/dropbox/client2/ProgressListener;)V"), new JValue (native_p0), new JValue (p1));
				// The adapter reference is released after either branch finishes.
				JNIEnv.DeleteLocalRef (native_p0);
			}

		}

		[global::Android.Runtime.Register ("com/dropbox/client2/DropboxAPI$DropboxLink", DoNotGenerateAcw=true)]
		public partial class DropboxLink : global::Java.Lang.Object {
			static IntPtr expires_jfieldId;

			/// <summary>
			/// Reads and writes the Java Date field expires as a Java.Util.Date wrapper rather than
			/// a .NET DateTime.
			/// </summary>
			[global::Android.Runtime.Register ("expires")]
			public unsafe global::Java.Util.Date Expires {
				get {
					if (expires_jfieldId == IntPtr.Zero)
						expires_jfieldId = JNIEnv.GetFieldID (class_ref, "expires", "Ljava/util/Date;");
					IntPtr __ret = JNIEnv.GetObjectField (Handle, expires_jfieldId);
					return global::Java.Lang.Object.GetObject<global::Java.Util.Date> (__ret, JniHandleOwnership.TransferLocalRef);
				} 
				set {
					if (expires_jfieldId == IntPtr.Zero)
						expires_jfieldId = JNIEnv.GetFieldID (class_ref, "expires", "Ljava/util/Date;");
					// Converts the Date wrapper to a local JNI reference. It is deleted after
					// SetField because the Java field holds its own reference.
					IntPtr native_value = JNIEnv.ToLocalJniHandle (value);
					JNIEnv.SetField (Handle, expires_jfieldId, native_value);
					JNIEnv.DeleteLocalRef (native_value);
				} 
			}


			static IntPtr url_jfieldId;

			internal static IntPtr java_class_handle;
		}

	}
}
