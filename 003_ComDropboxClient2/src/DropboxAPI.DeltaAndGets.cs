/*
 * Connects managed C# code and the Java DropboxAPI class through JNI for the delta,
 * chunked-uploader, file download, file stream, map lookup and thumbnail methods. Each public
 * virtual method looks up its Java method ID once, turns managed arguments into JNI local
 * references, calls into Java, wraps the returned object, and deletes the references it created.
 * For calls going the other way, a static handler builds and caches a delegate to an n_ method,
 * which resolves the managed instance and arguments from JNI handles and calls the virtual method,
 * so a C# override is reached from Java. Cached method IDs and delegates sit in static fields
 * shared by every instance.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;

namespace Com.Dropbox.Client2
{
	public partial class DropboxAPI : global::Java.Lang.Object {

		/// <summary>
		/// The Register attribute on Delta names this handler, which supplies the delegate that
		/// Java's native delta method is bound to on a managed subclass. The delegate is created on
		/// the first call and returned from the static field afterwards.
		/// </summary>
		static Delegate GetDelta_Ljava_lang_String_Handler ()
		{
			// JNINativeWrapper.CreateDelegate wraps n_Delta_Ljava_lang_String_ so it can be
			// invoked from native code. The Func type lists the JNI environment, the Java this,
			// the string argument and the returned reference, all as IntPtr.
			if (cb_delta_Ljava_lang_String_ == null)
				cb_delta_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Delta_Ljava_lang_String_);
			return cb_delta_Ljava_lang_String_;
		}

		/// <summary>
		/// Runs when Java calls delta on an object that has a managed peer. DoNotTransfer is used
		/// because these references belong to the calling JNI frame, so the managed wrappers must
		/// not free them.
		/// </summary>
		static IntPtr n_Delta_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// The managed result is handed back to Java as a new local JNI reference, which the
			// Java caller then owns.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.Delta (p0));
			return __ret;
		}

		/// <summary>
		/// The JNI signature string must match the Java method exactly. The same string is repeated
		/// in both GetMethodID calls below.
		/// </summary>
		[Register ("delta", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$DeltaPage;", "GetDelta_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.DeltaPage Delta (string p0)
		{
			// The method ID is resolved against class_ref on the first call only and reused from
			// the static field after that.
			if (id_delta_Ljava_lang_String_ == IntPtr.Zero)
				id_delta_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "delta", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$DeltaPage;");
			// NewString creates a local reference that this method owns. It is released once the
			// Java call returns, so repeated calls do not fill the local reference table.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Dropbox.Client2.DropboxAPI.DeltaPage __ret;
			// When the object's runtime type is exactly ThresholdType, a normal virtual call
			// reaches Java's implementation. For a managed subclass, a virtual call would be
			// routed back through the registered n_ method to the C# override and recurse. The
			// else branch therefore uses CallNonvirtualObjectMethod on ThresholdClass, so
			// base.Delta in an override reaches the Java code. That branch looks up the method ID
			// on every call. In both branches TransferLocalRef gives the returned reference to the
			// wrapper.
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DeltaPage> (JNIEnv.CallObjectMethod  (Handle, id_delta_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DeltaPage> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "delta", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$DeltaPage;"), new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			// Java no longer needs the argument once the call returns, so its local reference can
			// be deleted before returning.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// Handler for the two-argument getChunkedUploader overload. The J in the name stands for
		/// the Java long parameter, which the delegate receives as a plain long rather than a
		/// handle.
		/// </summary>
		static Delegate GetGetChunkedUploader_Ljava_io_InputStream_JHandler ()
		{
			if (cb_getChunkedUploader_Ljava_io_InputStream_J == null)
				cb_getChunkedUploader_Ljava_io_InputStream_J = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, long, IntPtr>) n_GetChunkedUploader_Ljava_io_InputStream_J);
			return cb_getChunkedUploader_Ljava_io_InputStream_J;
		}

		static IntPtr n_GetChunkedUploader_Ljava_io_InputStream_J (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, long p1)
		{
			global::Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// InputStreamInvoker.FromJniHandle presents the Java InputStream as a
			// System.IO.Stream, so a managed override can read it as an ordinary stream.
			global::System.IO.Stream p0 = global::Android.Runtime.InputStreamInvoker.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetChunkedUploader (p0, p1));
			return __ret;
		}

		/// <summary>
		/// This overload takes a stream and a long. The next overload adds an int, and each has its
		/// own cached ID and handler because the JNI signatures differ.
		/// </summary>
		[Register ("getChunkedUploader", "(Ljava/io/InputStream;J)Lcom/dropbox/client2/DropboxAPI$ChunkedUploader;", "GetGetChunkedUploader_Ljava_io_InputStream_JHandler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.ChunkedUploader GetChunkedUploader (global::System.IO.Stream p0, long p1)
		{
			if (id_getChunkedUploader_Ljava_io_InputStream_J == IntPtr.Zero)
				id_getChunkedUploader_Ljava_io_InputStream_J = JNIEnv.GetMethodID (class_ref, "getChunkedUploader", "(Ljava/io/InputStream;J)Lcom/dropbox/client2/DropboxAPI$ChunkedUploader;");
			// InputStreamAdapter.ToLocalJniHandle exposes the managed Stream to Java as an
			// InputStream through a local reference. That reference is deleted after the call. The
			// long needs no conversion and goes straight into a JValue.
			IntPtr native_p0 = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (p0);
			global::Com.Dropbox.Client2.DropboxAPI.ChunkedUploader __ret;
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.ChunkedUploader> (JNIEnv.CallObjectMethod  (Handle, id_getChunkedUploader_Ljava_io_InputStream_J, new JValue (native_p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.ChunkedUploader> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getChunkedUploader", "(Ljava/io/InputStream;J)Lcom/dropbox/client2/DropboxAPI$ChunkedUploader;"), new JValue (native_p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// Handler for the three-argument overload, whose JI suffix matches the trailing long and
		/// int in the JNI signature. It uses a separate cached delegate field from the two-argument
		/// overload.
		/// </summary>
		static Delegate GetGetChunkedUploader_Ljava_io_InputStream_JIHandler ()
		{
			if (cb_getChunkedUploader_Ljava_io_InputStream_JI == null)
				cb_getChunkedUploader_Ljava_io_InputStream_JI = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, long, int, IntPtr>) n_GetChunkedUploader_Ljava_io_InputStream_JI);
			return cb_getChunkedUploader_Ljava_io_InputStream_JI;
		}

		static IntPtr n_GetChunkedUploader_Ljava_io_InputStream_JI (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, long p1, int p2)
		{
			global::Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Java stream is wrapped without taking ownership. The long and int arrive as
			// values and are passed through unchanged.
			global::System.IO.Stream p0 = global::Android.Runtime.InputStreamInvoker.FromJniHandle (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetChunkedUploader (p0, p1, p2));
			return __ret;
		}

		[Register ("getChunkedUploader", "(Ljava/io/InputStream;JI)Lcom/dropbox/client2/DropboxAPI$ChunkedUploader;", "GetGetChunkedUploader_Ljava_io_InputStream_JIHandler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.ChunkedUploader GetChunkedUploader (global::System.IO.Stream p0, long p1, int p2)
		{
			if (id_getChunkedUploader_Ljava_io_InputStream_JI == IntPtr.Zero)
				id_getChunkedUploader_Ljava_io_InputStream_JI = JNIEnv.GetMethodID (class_ref, "getChunkedUploader", "(Ljava/io/InputStream;JI)Lcom/dropbox/client2/DropboxAPI$ChunkedUploader;");
			// As in the two-argument overload, only the stream needs a local reference. The int p2
			// is passed directly in a third JValue.
			IntPtr native_p0 = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (p0);
			global::Com.Dropbox.Client2.DropboxAPI.ChunkedUploader __ret;
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.ChunkedUploader> (JNIEnv.CallObjectMethod  (Handle, id_getChunkedUploader_Ljava_io_InputStream_JI, new JValue (native_p0), new JValue (p1), new JValue (p2)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.ChunkedUploader> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getChunkedUploader", "(Ljava/io/InputStream;JI)Lcom/dropbox/client2/DropboxAPI$ChunkedUploader;"), new JValue (native_p0), new JValue (p1), new JValue (p2)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// Handler for getFile. The Func lists six IntPtr inputs (environment, this and four object
		/// arguments) and an IntPtr result.
		/// </summary>
		static Delegate GetGetFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_Handler ()
		{
			if (cb_getFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_ == null)
				cb_getFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_GetFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_);
			return cb_getFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_;
		}

		/// <summary>
		/// Each of the four object handles is turned into its managed form before GetFile is
		/// called: the two strings, the output stream wrapped by OutputStreamInvoker, and the
		/// ProgressListener resolved to its managed peer.
		/// </summary>
		static IntPtr n_GetFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, IntPtr native_p3)
		{
			global::Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			global::System.IO.Stream p2 = global::Android.Runtime.OutputStreamInvoker.FromJniHandle (native_p2, JniHandleOwnership.DoNotTransfer);
			global::Com.Dropbox.Client2.ProgressListener p3 = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.ProgressListener> (native_p3, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetFile (p0, p1, p2, p3));
			return __ret;
		}

		[Register ("getFile", "(Ljava/lang/String;Ljava/lang/String;Ljava/io/OutputStream;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$DropboxFileInfo;", "GetGetFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo GetFile (string p0, string p1, global::System.IO.Stream p2, global::Com.Dropbox.Client2.ProgressListener p3)
		{
			// The ID is cached on first use. The long signature includes every parameter type, so
			// an overload with different parameters would need its own ID field.
			if (id_getFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_ == IntPtr.Zero)
				id_getFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_ = JNIEnv.GetMethodID (class_ref, "getFile", "(Ljava/lang/String;Ljava/lang/String;Ljava/io/OutputStream;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$DropboxFileInfo;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			// OutputStreamAdapter lets Java write into the managed Stream. The listener p3 is
			// already a Java object and goes into its JValue as it is, so no extra local reference
			// is created for it.
			IntPtr native_p2 = global::Android.Runtime.OutputStreamAdapter.ToLocalJniHandle (p2);
			global::Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo __ret;
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo> (JNIEnv.CallObjectMethod  (Handle, id_getFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_, new JValue (native_p0), new JValue (native_p1), new JValue (native_p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFile", "(Ljava/lang/String;Ljava/lang/String;Ljava/io/OutputStream;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$DropboxFileInfo;"), new JValue (native_p0), new JValue (native_p1), new JValue (native_p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
			// Only the three references created above are deleted. p3's handle belongs to its
			// managed wrapper and is not released here.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			JNIEnv.DeleteLocalRef (native_p2);
			return __ret;
		}

		/// <summary>
		/// Handler for getFileStream, which takes two strings and returns a DropboxInputStream.
		/// </summary>
		static Delegate GetGetFileStream_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_getFileStream_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_getFileStream_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_GetFileStream_Ljava_lang_String_Ljava_lang_String_);
			return cb_getFileStream_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Both string handles are read into managed strings without taking ownership, then passed
		/// to the virtual GetFileStream so an override can handle the call.
		/// </summary>
		static IntPtr n_GetFileStream_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetFileStream (p0, p1));
			return __ret;
		}

		[Register ("getFileStream", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$DropboxInputStream;", "GetGetFileStream_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.DropboxInputStream GetFileStream (string p0, string p1)
		{
			if (id_getFileStream_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_getFileStream_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "getFileStream", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$DropboxInputStream;");
			// Two local string references are created here. Both are deleted after the call,
			// whichever branch runs.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			global::Com.Dropbox.Client2.DropboxAPI.DropboxInputStream __ret;
			// The same dispatch rule as Delta applies: a virtual call for the bound type itself, a
			// nonvirtual call on ThresholdClass for managed subclasses.
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DropboxInputStream> (JNIEnv.CallObjectMethod  (Handle, id_getFileStream_Ljava_lang_String_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.DropboxInputStream> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getFileStream", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$DropboxInputStream;"), new JValue (native_p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
		}

		/// <summary>
		/// The empty handler name and static modifier mean Java cannot call into a C# override of
		/// this method. It is always invoked on class_ref, with no ThresholdType check, because
		/// static calls are not dispatched virtually.
		/// </summary>
		[Register ("getFromMapAsBoolean", "(Ljava/util/Map;Ljava/lang/String;)Z", "")]
		protected static unsafe bool GetFromMapAsBoolean (global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object> p0, string p1)
		{
			// GetStaticMethodID is needed here instead of GetMethodID because the Java method is
			// static.
			if (id_getFromMapAsBoolean_Ljava_util_Map_Ljava_lang_String_ == IntPtr.Zero)
				id_getFromMapAsBoolean_Ljava_util_Map_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getFromMapAsBoolean", "(Ljava/util/Map;Ljava/lang/String;)Z");
			// JavaDictionary.ToLocalJniHandle turns the managed dictionary into a Java Map
			// reference, which is deleted after the call together with the key string.
			IntPtr native_p0 = global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			// The Java boolean result comes back as a C# bool, so no object wrapper or ownership
			// transfer is involved.
			bool __ret = JNIEnv.CallStaticBooleanMethod  (class_ref, id_getFromMapAsBoolean_Ljava_util_Map_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1));
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
		}

		/// <summary>
		/// Same pattern as GetFromMapAsBoolean, but CallStaticLongMethod returns the Java long
		/// value directly.
		/// </summary>
		[Register ("getFromMapAsLong", "(Ljava/util/Map;Ljava/lang/String;)J", "")]
		protected static unsafe long GetFromMapAsLong (global::System.Collections.Generic.IDictionary<string, global::Java.Lang.Object> p0, string p1)
		{
			if (id_getFromMapAsLong_Ljava_util_Map_Ljava_lang_String_ == IntPtr.Zero)
				id_getFromMapAsLong_Ljava_util_Map_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "getFromMapAsLong", "(Ljava/util/Map;Ljava/lang/String;)J");
			IntPtr native_p0 = global::Android.Runtime.JavaDictionary<string, global::Java.Lang.Object>.ToLocalJniHandle (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			// Both local references stay alive until this call returns and are deleted right after
			// it.
			long __ret = JNIEnv.CallStaticLongMethod  (class_ref, id_getFromMapAsLong_Ljava_util_Map_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1));
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
		}

		/// <summary>
		/// Handler for getThumbnail. The Func has seven IntPtr inputs (environment, this and five
		/// object arguments) and an IntPtr result.
		/// </summary>
		static Delegate GetGetThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_Handler ()
		{
			if (cb_getThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_ == null)
				cb_getThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_GetThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_);
			return cb_getThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_;
		}

		/// <summary>
		/// Resolves the path string, the output stream, the ThumbSize and ThumbFormat objects and
		/// the listener to their managed forms without taking ownership. It then calls the virtual
		/// GetThumbnail with them.
		/// </summary>
		static IntPtr n_GetThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2, IntPtr native_p3, IntPtr native_p4)
		{
			global::Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::System.IO.Stream p1 = global::Android.Runtime.OutputStreamInvoker.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Com.Dropbox.Client2.DropboxAPI.ThumbSize p2 = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.ThumbSize> (native_p2, JniHandleOwnership.DoNotTransfer);
			global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat p3 = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.ThumbFormat> (native_p3, JniHandleOwnership.DoNotTransfer);
			global::Com.Dropbox.Client2.ProgressListener p4 = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.ProgressListener> (native_p4, JniHandleOwnership.DoNotTransfer);
			// The returned managed object goes back to the Java caller as a new local reference.
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.GetThumbnail (p0, p1, p2, p3, p4));
			return __ret;
		}

	}
}
