/*
 * Binds several methods of a Java DropboxAPI class to managed code: thumbnails, media links,
 * metadata, move and file upload. Each public virtual method turns its arguments into JNI handles,
 * looks up and caches the Java method ID, calls into Java, wraps the returned local reference as a
 * managed object, and then frees the argument references it created. For the Java-to-managed
 * direction, a Register attribute names a static handler getter, which lazily builds and caches a
 * delegate around a static n_ method. That n_ method turns raw JNI handles into managed values,
 * calls the virtual method on the managed peer, and returns the result as a local handle, so a
 * managed subclass's override is reached from Java.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2 {
        public partial class DropboxAPI : Java.Lang.Object {

		/// <summary>
		/// The first two strings give the Java method name and JNI signature this method binds to;
		/// the third names the static getter that supplies the callback delegate Java uses when a
		/// managed subclass overrides the method.
		/// </summary>
		[Register ("getThumbnail", "(Ljava/lang/String;Ljava/io/OutputStream;Lcom/dropbox/client2/DropboxAPI$ThumbSize;Lcom/dropbox/client2/DropboxAPI$ThumbFormat;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$DropboxFileInfo;", "GetGetThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_Handler")]
                public unsafe virtual Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo GetThumbnail (string p0, global::System.IO.Stream p1, Com.Dropbox.Client2.DropboxAPI.ThumbSize p2, Com.Dropbox.Client2.DropboxAPI.ThumbFormat p3, Com.Dropbox.Client2.ProgressListener p4)
                {
			// The method ID is resolved against class_ref only while the field is still
			// IntPtr.Zero, so GetMethodID runs on the first call and later calls reuse the cached
			// ID.
			if (id_getThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_ == IntPtr.Zero)
				id_getThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_ = JNIEnv.GetMethodID (class_ref, "getThumbnail", "(Ljava/lang/String;Ljava/io/OutputStream;Lcom/dropbox/client2/DropboxAPI$ThumbSize;Lcom/dropbox/client2/DropboxAPI$ThumbFormat;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$DropboxFileInfo;");
			// NewString creates a Java string local reference owned by this method, which is why
			// it is deleted after the call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// The managed Stream is exposed to Java as an OutputStream handle; this is a new local
			// reference that is released after the call.
			IntPtr native_p1 = OutputStreamAdapter.ToLocalJniHandle (p1);
			Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo __ret;
			// If the runtime type is exactly the bound type, a normal virtual call through the
			// cached ID is used. Otherwise the object is a managed subclass, and the Java
			// implementation on ThresholdClass is called nonvirtually, so a base call from an
			// override does not dispatch back into the override and recurse. That branch resolves
			// its method ID on every call instead of caching it.
			if (GetType () == ThresholdType)
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo> (JNIEnv.CallObjectMethod  (Handle, id_getThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_, new JValue (native_p0), new JValue (native_p1), new JValue ((Java.Lang.Object) p2), new JValue ((Java.Lang.Object) p3), new JValue ((Java.Lang.Object) p4)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.DropboxFileInfo> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getThumbnail", "(Ljava/lang/String;Ljava/io/OutputStream;Lcom/dropbox/client2/DropboxAPI$ThumbSize;Lcom/dropbox/client2/DropboxAPI$ThumbFormat;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$DropboxFileInfo;"), new JValue (native_p0), new JValue (native_p1), new JValue ((Java.Lang.Object) p2), new JValue ((Java.Lang.Object) p3), new JValue ((Java.Lang.Object) p4)), JniHandleOwnership.TransferLocalRef);
			// Argument references are freed only after the Java call and the wrapping of its
			// result, because Java must still see valid handles during the call. Each local
			// reference also holds a JNI local-reference slot until it is deleted.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			// The returned wrapper owns the Java result's local reference because it was obtained
			// with TransferLocalRef.
			return __ret;
                }

        /// <summary>
        /// Builds the delegate once and keeps it in the cb_ field, so later lookups reuse it and
        /// the delegate stays reachable while native code may call it.
        /// </summary>
        static Delegate GetGetThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Handler ()
        {
                        // The Func type arguments follow the JNI signature: the JNIEnv pointer,
                        // the Java this handle, the three object arguments as handles, and a
                        // returned handle, giving six IntPtr type arguments in all.
                        if (cb_getThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_ == null)
                                cb_getThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr> (n_GetThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_));
                        return cb_getThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_;
        }

        /// <summary>
        /// Java enters here when it calls getThumbnailStream on an object with a managed peer.
        /// Every incoming handle uses DoNotTransfer because the references belong to the JNI
        /// caller, not to this method.
        /// </summary>
        static IntPtr n_GetThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
        {
                // Finds or creates the managed object for the Java this handle, so the call below
                // reaches any managed override.
                Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
                Com.Dropbox.Client2.DropboxAPI.ThumbSize p1 = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.ThumbSize> (native_p1, JniHandleOwnership.DoNotTransfer);
                Com.Dropbox.Client2.DropboxAPI.ThumbFormat p2 = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.ThumbFormat> (native_p2, JniHandleOwnership.DoNotTransfer);
		// ToLocalJniHandle turns the managed result into a local reference, which Java receives as
		// the native method's return value.
		return JNIEnv.ToLocalJniHandle (__this.GetThumbnailStream (p0, p1, p2));
        }

	/// <summary>
	/// Binds getThumbnailStream, which takes a path string, a size and a format and returns a
	/// DropboxInputStream wrapper.
	/// </summary>
	[Register ("getThumbnailStream", "(Ljava/lang/String;Lcom/dropbox/client2/DropboxAPI$ThumbSize;Lcom/dropbox/client2/DropboxAPI$ThumbFormat;)Lcom/dropbox/client2/DropboxAPI$DropboxInputStream;", "GetGetThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Handler")]
				public unsafe virtual Com.Dropbox.Client2.DropboxAPI.DropboxInputStream GetThumbnailStream (string p0, Com.Dropbox.Client2.DropboxAPI.ThumbSize p1, Com.Dropbox.Client2.DropboxAPI.ThumbFormat p2)
                {
			// The method ID is cached after the first call, in the same way as in GetThumbnail.
			if (id_getThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_ == IntPtr.Zero)
				id_getThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_ = JNIEnv.GetMethodID (class_ref, "getThumbnailStream", "(Ljava/lang/String;Lcom/dropbox/client2/DropboxAPI$ThumbSize;Lcom/dropbox/client2/DropboxAPI$ThumbFormat;)Lcom/dropbox/client2/DropboxAPI$DropboxInputStream;");
			// Only the string needs a new local reference here; the size and format are already
			// Java objects, and JValue passes their handles.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			Com.Dropbox.Client2.DropboxAPI.DropboxInputStream __ret;
			// The same threshold check selects a virtual call for the exact bound type and a
			// nonvirtual call to ThresholdClass for managed subclasses.
			if (GetType () == ThresholdType)
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.DropboxInputStream> (JNIEnv.CallObjectMethod  (Handle, id_getThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_, new JValue (native_p0), new JValue ((Java.Lang.Object) p1), new JValue ((Java.Lang.Object) p2)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.DropboxInputStream> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getThumbnailStream", "(Ljava/lang/String;Lcom/dropbox/client2/DropboxAPI$ThumbSize;Lcom/dropbox/client2/DropboxAPI$ThumbFormat;)Lcom/dropbox/client2/DropboxAPI$DropboxInputStream;"), new JValue (native_p0), new JValue ((Java.Lang.Object) p1), new JValue ((Java.Lang.Object) p2)), JniHandleOwnership.TransferLocalRef);
			// The single string reference is deleted only after the result is wrapped.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
                }

        /// <summary>
        /// The delegate type follows the signature (Ljava/lang/String;Z): JNIEnv, this and the
        /// string handle as IntPtr, then Z as bool, and a returned IntPtr, so Func&lt;IntPtr,
        /// IntPtr, IntPtr, bool, IntPtr&gt;.
        /// </summary>
        static Delegate GetMedia_Ljava_lang_String_ZHandler ()
        {
                        if (cb_media_Ljava_lang_String_Z == null)
                                cb_media_Ljava_lang_String_Z = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, bool, IntPtr> (n_Media_Ljava_lang_String_Z));
                        return cb_media_Ljava_lang_String_Z;
        }

        /// <summary>
        /// The boolean arrives as a plain value, and only the string handle needs converting.
        /// </summary>
        static IntPtr n_Media_Ljava_lang_String_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, bool p1)
        {
                Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
		// The DropboxLink returned by the managed Media call goes back to Java as a new local
		// handle.
		return JNIEnv.ToLocalJniHandle (__this.Media (p0, p1));
        }

	/// <summary>
	/// Binds media, which takes a string and a boolean and returns a DropboxLink.
	/// </summary>
	[Register ("media", "(Ljava/lang/String;Z)Lcom/dropbox/client2/DropboxAPI$DropboxLink;", "GetMedia_Ljava_lang_String_ZHandler")]
				public unsafe virtual Com.Dropbox.Client2.DropboxAPI.DropboxLink Media (string p0, bool p1)
                {
			// The method ID is looked up once and cached for later calls.
			if (id_media_Ljava_lang_String_Z == IntPtr.Zero)
				id_media_Ljava_lang_String_Z = JNIEnv.GetMethodID (class_ref, "media", "(Ljava/lang/String;Z)Lcom/dropbox/client2/DropboxAPI$DropboxLink;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			Com.Dropbox.Client2.DropboxAPI.DropboxLink __ret;
			// new JValue(p1) passes the bool directly as a jboolean; only native_p0 is a reference
			// this method created.
			if (GetType () == ThresholdType)
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.DropboxLink> (JNIEnv.CallObjectMethod  (Handle, id_media_Ljava_lang_String_Z, new JValue (native_p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.DropboxLink> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "media", "(Ljava/lang/String;Z)Lcom/dropbox/client2/DropboxAPI$DropboxLink;"), new JValue (native_p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
			// The string reference is released after the result is wrapped.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
                }

        /// <summary>
        /// The signature (String, I, String, Z, String) maps to IntPtr, int, IntPtr, bool, IntPtr
        /// after the leading JNIEnv and this pointers, plus the IntPtr result, which gives eight
        /// Func type arguments.
        /// </summary>
        static Delegate GetMetadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_Handler ()
        {
                        if (cb_metadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_ == null)
                                cb_metadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, int, IntPtr, bool, IntPtr, IntPtr> (n_Metadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_));
                        return cb_metadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_;
        }

        /// <summary>
        /// The three string handles are converted to managed strings, while the int and bool are
        /// used as they arrive.
        /// </summary>
        static IntPtr n_Metadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1, IntPtr native_p2, bool p3, IntPtr native_p4)
        {
                Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
                string p2 = JNIEnv.GetString (native_p2, JniHandleOwnership.DoNotTransfer);
                string p4 = JNIEnv.GetString (native_p4, JniHandleOwnership.DoNotTransfer);
		// The parameters are passed to the managed Metadata in their Java order, p0 through p4.
		return JNIEnv.ToLocalJniHandle (__this.Metadata (p0, p1, p2, p3, p4));
        }

	/// <summary>
	/// Binds metadata, whose five parameters mix three strings with an int and a boolean and which
	/// returns an Entry.
	/// </summary>
	[Register ("metadata", "(Ljava/lang/String;ILjava/lang/String;ZLjava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;", "GetMetadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_Handler")]
				public unsafe virtual Com.Dropbox.Client2.DropboxAPI.Entry Metadata (string p0, int p1, string p2, bool p3, string p4)
                {
			// The method ID is resolved against class_ref on the first call only.
			if (id_metadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_ == IntPtr.Zero)
				id_metadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_ = JNIEnv.GetMethodID (class_ref, "metadata", "(Ljava/lang/String;ILjava/lang/String;ZLjava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;");
			// Each of the three strings gets its own local reference, and each is deleted after
			// the call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			IntPtr native_p4 = JNIEnv.NewString (p4);
			Com.Dropbox.Client2.DropboxAPI.Entry __ret;
			// The int and bool go into JValue as primitives, interleaved with the string handles
			// in signature order, because JNI matches arguments by position.
			if (GetType () == ThresholdType)
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallObjectMethod  (Handle, id_metadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_, new JValue (native_p0), new JValue (p1), new JValue (native_p2), new JValue (p3), new JValue (native_p4)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "metadata", "(Ljava/lang/String;ILjava/lang/String;ZLjava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;"), new JValue (native_p0), new JValue (p1), new JValue (native_p2), new JValue (p3), new JValue (native_p4)), JniHandleOwnership.TransferLocalRef);
			// All three string references are freed once the Entry wrapper has taken the result.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p2);
			JNIEnv.DeleteLocalRef (native_p4);
			return __ret;
                }

        /// <summary>
        /// The delegate takes JNIEnv, this and two string handles and returns a handle, so the Func
        /// has five IntPtr type arguments.
        /// </summary>
        static Delegate GetMove_Ljava_lang_String_Ljava_lang_String_Handler ()
        {
                        if (cb_move_Ljava_lang_String_Ljava_lang_String_ == null)
                                cb_move_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr> (n_Move_Ljava_lang_String_Ljava_lang_String_));
                        return cb_move_Ljava_lang_String_Ljava_lang_String_;
        }

        /// <summary>
        /// Both incoming strings are read without taking ownership of their references.
        /// </summary>
        static IntPtr n_Move_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
        {
                Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
                string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
		// The managed Move result is returned to Java as a local handle.
		return JNIEnv.ToLocalJniHandle (__this.Move (p0, p1));
        }

	/// <summary>
	/// Binds move, which takes two strings and returns an Entry.
	/// </summary>
	[Register ("move", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;", "GetMove_Ljava_lang_String_Ljava_lang_String_Handler")]
				public unsafe virtual Com.Dropbox.Client2.DropboxAPI.Entry Move (string p0, string p1)
                {
			// The move method ID is cached after its first lookup.
			if (id_move_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_move_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "move", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;");
			// Two local string references are created here and deleted after the call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			Com.Dropbox.Client2.DropboxAPI.Entry __ret;
			// Virtual dispatch is used for the exact bound type and nonvirtual dispatch through
			// ThresholdClass for managed subclasses.
			if (GetType () == ThresholdType)
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallObjectMethod  (Handle, id_move_Ljava_lang_String_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "move", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;"), new JValue (native_p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			// Both string references are released only after the Java call and the wrapping of its
			// result.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
                }

        /// <summary>
        /// The J in the signature maps to long, so the Func carries a long between the InputStream
        /// handle and the second string handle.
        /// </summary>
        static Delegate GetPutFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_Handler ()
        {
                        if (cb_putFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_ == null)
                                cb_putFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr, long, IntPtr, IntPtr, IntPtr> (n_PutFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_));
                        return cb_putFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_;
        }

        /// <summary>
        /// Java enters here for putFile on an object with a managed peer; the long length arrives
        /// by value.
        /// </summary>
        static IntPtr n_PutFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, long p2, IntPtr native_p3, IntPtr native_p4)
        {
                Com.Dropbox.Client2.DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
                string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
                // InputStreamInvoker presents the incoming Java InputStream handle as a managed
                // Stream without taking ownership of the reference.
                global::System.IO.Stream p1 = global::Android.Runtime.InputStreamInvoker.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer);
                string p3 = JNIEnv.GetString (native_p3, JniHandleOwnership.DoNotTransfer);
                // The listener handle is wrapped as a managed ProgressListener without
                // transferring ownership.
                Com.Dropbox.Client2.ProgressListener p4 = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.ProgressListener> (native_p4, JniHandleOwnership.DoNotTransfer);
		// The parameters are passed to the managed PutFile in their Java order, and the resulting
		// Entry goes back to Java as a local handle.
		return JNIEnv.ToLocalJniHandle (__this.PutFile (p0, p1, p2, p3, p4));
        }

	/// <summary>
	/// Binds putFile, which takes a path string, a stream, a long, another string and a progress
	/// listener and returns an Entry.
	/// </summary>
	[Register ("putFile", "(Ljava/lang/String;Ljava/io/InputStream;JLjava/lang/String;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$Entry;", "GetPutFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_Handler")]
				public unsafe virtual Com.Dropbox.Client2.DropboxAPI.Entry PutFile (string p0, global::System.IO.Stream p1, long p2, string p3, Com.Dropbox.Client2.ProgressListener p4)
                {
			// The putFile method ID is resolved on the first call and cached.
			if (id_putFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_ == IntPtr.Zero)
				id_putFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_ = JNIEnv.GetMethodID (class_ref, "putFile", "(Ljava/lang/String;Ljava/io/InputStream;JLjava/lang/String;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$Entry;");
			// Three local references are created in order, for the first string, the stream and
			// the second string, and each is deleted after the call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// InputStreamAdapter presents the managed Stream to Java as an InputStream handle, the
			// reverse of the conversion in the callback above.
			IntPtr native_p1 = InputStreamAdapter.ToLocalJniHandle (p1);
			IntPtr native_p3 = JNIEnv.NewString (p3);
			Com.Dropbox.Client2.DropboxAPI.Entry __ret;
			// The long p2 is passed as a jlong and the listener is passed by its Java handle
			// through the Java.Lang.Object cast.
			if (GetType () == ThresholdType)
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallObjectMethod  (Handle, id_putFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_, new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (native_p3), new JValue ((Java.Lang.Object) p4)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putFile", "(Ljava/lang/String;Ljava/io/InputStream;JLjava/lang/String;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$Entry;"), new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (native_p3), new JValue ((Java.Lang.Object) p4)), JniHandleOwnership.TransferLocalRef);
			// The references are deleted in the order they were created, once the Entry wrapper
			// owns the result.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			JNIEnv.DeleteLocalRef (native_p3);
			return __ret;
                }

        /// <summary>
        /// The overwrite variant's signature has no second string, so its Func has one IntPtr fewer
        /// than putFile's: JNIEnv, this, string, InputStream, long, listener and the returned
        /// handle.
        /// </summary>
        static Delegate GetPutFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_Handler ()
        {
                        if (cb_putFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_ == null)
                                cb_putFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_ = JNINativeWrapper.CreateDelegate (new Func<IntPtr, IntPtr, IntPtr, IntPtr, long, IntPtr, IntPtr> (n_PutFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_));
                        return cb_putFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_;
        }
        }
}
