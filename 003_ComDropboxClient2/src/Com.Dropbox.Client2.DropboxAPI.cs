/*
 * Exposes a Java API for uploading, restoring, listing revisions, searching and sharing to managed
 * code over JNI, and lets managed subclasses override those same methods for Java callers. Each
 * operation follows one pattern. A public virtual method turns its arguments into JNI local
 * references, looks up and caches a Java method ID, calls the Java method and wraps the returned
 * handle. A static n_ method does the reverse for calls that arrive from Java, and a static
 * Get...Handler method builds and caches the delegate that routes those calls to it. The id_ and
 * cb_ caches are static and shared by all instances.
 */
using System;
using System.Collections.Generic;
using Android.Runtime;


namespace Com.Dropbox.Client2 {
	public partial class DropboxAPI : global::Java.Lang.Object {

		/// <summary>
		/// Entry point for Java calls to putFileOverwrite on an object that has a managed
		/// counterpart. The arguments arrive as raw handles, with the long p2 passed by value. Each
		/// handle is wrapped with DoNotTransfer because the caller still owns those references. The
		/// result goes back as a fresh local reference, so the Java side gets its own reference to
		/// the returned Entry.
		/// </summary>
		static IntPtr n_PutFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, long p2, IntPtr native_p3)
		{
			DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			// The Java InputStream is wrapped as a System.IO.Stream so a managed override can read
			// it with ordinary stream calls.
			global::System.IO.Stream p1 = global::Android.Runtime.InputStreamInvoker.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Com.Dropbox.Client2.ProgressListener p3 = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.ProgressListener> (native_p3, JniHandleOwnership.DoNotTransfer);
			// Calls the virtual method, so a managed subclass override runs here instead of the
			// Java body.
			Com.Dropbox.Client2.DropboxAPI.Entry __ret = __this.PutFileOverwrite (p0, p1, p2, p3);
			return JNIEnv.ToLocalJniHandle (__ret);
		}

		/// <summary>
		/// The JNI signature reads as String, InputStream, long (J) and ProgressListener, returning
		/// the nested Entry class. It must match the Java method exactly, or the method ID lookup
		/// below fails.
		/// </summary>
		[Register ("putFileOverwrite", "(Ljava/lang/String;Ljava/io/InputStream;JLcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$Entry;", "GetPutFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.Entry PutFileOverwrite (string p0, global::System.IO.Stream p1, long p2, global::Com.Dropbox.Client2.ProgressListener p3)
		{
			// The method ID is looked up once against class_ref and kept in a static field, so
			// later calls skip the name and signature lookup.
			if (id_putFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_ == IntPtr.Zero)
				id_putFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_ = JNIEnv.GetMethodID (class_ref, "putFileOverwrite", "(Ljava/lang/String;Ljava/io/InputStream;JLcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$Entry;");
			// These local references exist only for the call and are released after it. p3 goes
			// straight into a JValue without a new reference, because it is already a Java object
			// wrapper.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (p1);
			global::Com.Dropbox.Client2.DropboxAPI.Entry __ret;
			// When the runtime type is exactly the bound type, a normal virtual call lets Java
			// dispatch. For a managed subclass, a nonvirtual call against ThresholdClass runs the
			// Java base implementation, since a virtual call there could dispatch back into the
			// managed override and recurse. The method ID in that branch is looked up on every
			// call and is not cached. TransferLocalRef hands the returned reference to the
			// wrapper, so it is not deleted here.
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallObjectMethod  (Handle, id_putFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_, new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putFileOverwrite", "(Ljava/lang/String;Ljava/io/InputStream;JLcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$Entry;"), new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
			// Deleting the argument references after the call keeps the JNI local reference table
			// from filling up during repeated calls. They must stay alive until the call has
			// returned.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
		}

		/// <summary>
		/// Builds the delegate for putFileOverwriteRequest on first use and caches it, so the
		/// runtime gets the same delegate instance each time. The Func shape mirrors the native
		/// signature: JNIEnv, this, path string, stream, long p2 and listener, returning a handle.
		/// </summary>
		static Delegate GetPutFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_Handler ()
		{
			if (cb_putFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_ == null)
				cb_putFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, long, IntPtr, IntPtr>) n_PutFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_);
			return cb_putFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_;
		}

		/// <summary>
		/// Unwraps its arguments the same way as the putFileOverwrite connector. The managed call
		/// here returns an IUploadRequest, which is converted to a local reference for Java.
		/// </summary>
		static IntPtr n_PutFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, long p2, IntPtr native_p3)
		{
			DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::System.IO.Stream p1 = global::Android.Runtime.InputStreamInvoker.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Com.Dropbox.Client2.ProgressListener p3 = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.ProgressListener> (native_p3, JniHandleOwnership.DoNotTransfer);
			Com.Dropbox.Client2.DropboxAPI.IUploadRequest __ret = __this.PutFileOverwriteRequest (p0, p1, p2, p3);
			return JNIEnv.ToLocalJniHandle (__ret);
		}

		/// <summary>
		/// Works like PutFileOverwrite, except the Java method returns an UploadRequest object
		/// rather than an Entry. That result is surfaced as the IUploadRequest interface.
		/// </summary>
		[Register ("putFileOverwriteRequest", "(Ljava/lang/String;Ljava/io/InputStream;JLcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$UploadRequest;", "GetPutFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.IUploadRequest PutFileOverwriteRequest (string p0, global::System.IO.Stream p1, long p2, global::Com.Dropbox.Client2.ProgressListener p3)
		{
			if (id_putFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_ == IntPtr.Zero)
				id_putFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_ = JNIEnv.GetMethodID (class_ref, "putFileOverwriteRequest", "(Ljava/lang/String;Ljava/io/InputStream;JLcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$UploadRequest;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (p1);
			global::Com.Dropbox.Client2.DropboxAPI.IUploadRequest __ret;
			// Chooses virtual or nonvirtual dispatch by the same ThresholdType comparison as
			// PutFileOverwrite.
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.IUploadRequest> (JNIEnv.CallObjectMethod  (Handle, id_putFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_, new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.IUploadRequest> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putFileOverwriteRequest", "(Ljava/lang/String;Ljava/io/InputStream;JLcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$UploadRequest;"), new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
		}

		/// <summary>
		/// This delegate type has one more IntPtr than the overwrite variant, because
		/// putFileRequest takes an extra String between the long and the listener. The order is
		/// JNIEnv, this, p0, p1, long p2, p3, p4, then the result.
		/// </summary>
		static Delegate GetPutFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_Handler ()
		{
			if (cb_putFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_ == null)
				cb_putFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, long, IntPtr, IntPtr, IntPtr>) n_PutFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_);
			return cb_putFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_;
		}

		static IntPtr n_PutFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, long p2, IntPtr native_p3, IntPtr native_p4)
		{
			DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::System.IO.Stream p1 = global::Android.Runtime.InputStreamInvoker.FromJniHandle (native_p1, JniHandleOwnership.DoNotTransfer);
			// p3 is the second string argument. Its position after the long matches the JNI
			// signature, where J comes before Ljava/lang/String;.
			string p3 = JNIEnv.GetString (native_p3, JniHandleOwnership.DoNotTransfer);
			global::Com.Dropbox.Client2.ProgressListener p4 = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.ProgressListener> (native_p4, JniHandleOwnership.DoNotTransfer);
			Com.Dropbox.Client2.DropboxAPI.IUploadRequest __ret = __this.PutFileRequest (p0, p1, p2, p3, p4);
			return JNIEnv.ToLocalJniHandle (__ret);
		}

		[Register ("putFileRequest", "(Ljava/lang/String;Ljava/io/InputStream;JLjava/lang/String;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$UploadRequest;", "GetPutFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.IUploadRequest PutFileRequest (string p0, global::System.IO.Stream p1, long p2, string p3, global::Com.Dropbox.Client2.ProgressListener p4)
		{
			if (id_putFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_ == IntPtr.Zero)
				id_putFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_ = JNIEnv.GetMethodID (class_ref, "putFileRequest", "(Ljava/lang/String;Ljava/io/InputStream;JLjava/lang/String;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$UploadRequest;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = global::Android.Runtime.InputStreamAdapter.ToLocalJniHandle (p1);
			// p3 needs its own Java string reference, so this method creates and later deletes
			// three local references instead of two.
			IntPtr native_p3 = JNIEnv.NewString (p3);
			global::Com.Dropbox.Client2.DropboxAPI.IUploadRequest __ret;
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.IUploadRequest> (JNIEnv.CallObjectMethod  (Handle, id_putFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_, new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (native_p3), new JValue (p4)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.IUploadRequest> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "putFileRequest", "(Ljava/lang/String;Ljava/io/InputStream;JLjava/lang/String;Lcom/dropbox/client2/ProgressListener;)Lcom/dropbox/client2/DropboxAPI$UploadRequest;"), new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (native_p3), new JValue (p4)), JniHandleOwnership.TransferLocalRef);
			// All three created references are released. p4, the listener, was never given a new
			// reference, so it needs no release.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			JNIEnv.DeleteLocalRef (native_p3);
			return __ret;
		}

		/// <summary>
		/// Lazily creates and caches the delegate that routes Java restore calls to n_Restore. The
		/// Func carries two string handles between this and the result.
		/// </summary>
		static Delegate GetRestore_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_restore_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_restore_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_Restore_Ljava_lang_String_Ljava_lang_String_);
			return cb_restore_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Both strings are copied into managed strings before the virtual Restore call. The
		/// returned Entry goes back as a new local reference.
		/// </summary>
		static IntPtr n_Restore_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			Com.Dropbox.Client2.DropboxAPI.Entry __ret = __this.Restore (p0, p1);
			return JNIEnv.ToLocalJniHandle (__ret);
		}

		/// <summary>
		/// Takes two strings, per the (String, String) signature, and returns an Entry. Both
		/// arguments become Java strings that are deleted after the call.
		/// </summary>
		[Register ("restore", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;", "GetRestore_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.Entry Restore (string p0, string p1)
		{
			if (id_restore_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_restore_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "restore", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			global::Com.Dropbox.Client2.DropboxAPI.Entry __ret;
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallObjectMethod  (Handle, id_restore_Ljava_lang_String_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "restore", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;"), new JValue (native_p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
		}

		static Delegate GetRevisions_Ljava_lang_String_IHandler ()
		{
			if (cb_revisions_Ljava_lang_String_I == null)
				cb_revisions_Ljava_lang_String_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, int, IntPtr>) n_Revisions_Ljava_lang_String_I);
			return cb_revisions_Ljava_lang_String_I;
		}

		/// <summary>
		/// The int p1 is passed by value, so only the string needs unwrapping. JavaList converts
		/// the managed IList result into a Java List handle.
		/// </summary>
		static IntPtr n_Revisions_Ljava_lang_String_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int p1)
		{
			DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IList<Com.Dropbox.Client2.DropboxAPI.Entry> __ret = __this.Revisions (p0, p1);
			return global::Android.Runtime.JavaList<Com.Dropbox.Client2.DropboxAPI.Entry>.ToLocalJniHandle (__ret);
		}

		/// <summary>
		/// In Java this returns java.util.List. The handle is wrapped as JavaList&lt;Entry&gt;,
		/// which presents it to managed code as an IList of Entry.
		/// </summary>
		[Register ("revisions", "(Ljava/lang/String;I)Ljava/util/List;", "GetRevisions_Ljava_lang_String_IHandler")]
		public virtual unsafe global::System.Collections.Generic.IList<global::Com.Dropbox.Client2.DropboxAPI.Entry> Revisions (string p0, int p1)
		{
			if (id_revisions_Ljava_lang_String_I == IntPtr.Zero)
				id_revisions_Ljava_lang_String_I = JNIEnv.GetMethodID (class_ref, "revisions", "(Ljava/lang/String;I)Ljava/util/List;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::System.Collections.Generic.IList<Com.Dropbox.Client2.DropboxAPI.Entry> __ret;
			// FromJniHandle takes over the returned local reference through TransferLocalRef. It
			// is the list counterpart of the GetObject call used by the single-object methods.
			if (GetType () == ThresholdType)
				__ret = global::Android.Runtime.JavaList<Com.Dropbox.Client2.DropboxAPI.Entry>.FromJniHandle (JNIEnv.CallObjectMethod  (Handle, id_revisions_Ljava_lang_String_I, new JValue (native_p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Android.Runtime.JavaList<Com.Dropbox.Client2.DropboxAPI.Entry>.FromJniHandle (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "revisions", "(Ljava/lang/String;I)Ljava/util/List;"), new JValue (native_p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// The Func here is IntPtr, IntPtr, IntPtr, IntPtr, int, bool, IntPtr. That corresponds to
		/// JNIEnv, this, two strings, the int p2 and the boolean p3 (Z in the signature), then the
		/// result handle.
		/// </summary>
		static Delegate GetSearch_Ljava_lang_String_Ljava_lang_String_IZHandler ()
		{
			if (cb_search_Ljava_lang_String_Ljava_lang_String_IZ == null)
				cb_search_Ljava_lang_String_Ljava_lang_String_IZ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, int, bool, IntPtr>) n_Search_Ljava_lang_String_Ljava_lang_String_IZ);
			return cb_search_Ljava_lang_String_Ljava_lang_String_IZ;
		}

		/// <summary>
		/// Only the two strings need conversion. The int and the bool arrive as plain values and go
		/// straight to the virtual Search.
		/// </summary>
		static IntPtr n_Search_Ljava_lang_String_Ljava_lang_String_IZ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, int p2, bool p3)
		{
			DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			global::System.Collections.Generic.IList<Com.Dropbox.Client2.DropboxAPI.Entry> __ret = __this.Search (p0, p1, p2, p3);
			return global::Android.Runtime.JavaList<Com.Dropbox.Client2.DropboxAPI.Entry>.ToLocalJniHandle (__ret);
		}

		/// <summary>
		/// As in Revisions, the Java list result is exposed as an IList of Entry. Two string
		/// references are created before the call and deleted after it.
		/// </summary>
		[Register ("search", "(Ljava/lang/String;Ljava/lang/String;IZ)Ljava/util/List;", "GetSearch_Ljava_lang_String_Ljava_lang_String_IZHandler")]
		public virtual unsafe global::System.Collections.Generic.IList<global::Com.Dropbox.Client2.DropboxAPI.Entry> Search (string p0, string p1, int p2, bool p3)
		{
			if (id_search_Ljava_lang_String_Ljava_lang_String_IZ == IntPtr.Zero)
				id_search_Ljava_lang_String_Ljava_lang_String_IZ = JNIEnv.GetMethodID (class_ref, "search", "(Ljava/lang/String;Ljava/lang/String;IZ)Ljava/util/List;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			global::System.Collections.Generic.IList<Com.Dropbox.Client2.DropboxAPI.Entry> __ret;
			if (GetType () == ThresholdType)
				__ret = global::Android.Runtime.JavaList<Com.Dropbox.Client2.DropboxAPI.Entry>.FromJniHandle (JNIEnv.CallObjectMethod  (Handle, id_search_Ljava_lang_String_Ljava_lang_String_IZ, new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Android.Runtime.JavaList<Com.Dropbox.Client2.DropboxAPI.Entry>.FromJniHandle (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "search", "(Ljava/lang/String;Ljava/lang/String;IZ)Ljava/util/List;"), new JValue (native_p0), new JValue (native_p1), new JValue (p2), new JValue (p3)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
		}

		/// <summary>
		/// Caches the delegate that connects Java share calls to n_Share. The Func is JNIEnv, this,
		/// one string, then the result.
		/// </summary>
		static Delegate GetShare_Ljava_lang_String_Handler ()
		{
			if (cb_share_Ljava_lang_String_ == null)
				cb_share_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_Share_Ljava_lang_String_);
			return cb_share_Ljava_lang_String_;
		}

		/// <summary>
		/// The simplest of the connectors: one string comes in, and a DropboxLink goes out as a new
		/// local reference.
		/// </summary>
		static IntPtr n_Share_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			DropboxAPI __this = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			Com.Dropbox.Client2.DropboxAPI.DropboxLink __ret = __this.Share (p0);
			return JNIEnv.ToLocalJniHandle (__ret);
		}

		/// <summary>
		/// Takes a single string argument and returns the nested DropboxLink class, as the
		/// signature states.
		/// </summary>
		[Register ("share", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$DropboxLink;", "GetShare_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.DropboxLink Share (string p0)
		{
			if (id_share_Ljava_lang_String_ == IntPtr.Zero)
				id_share_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "share", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$DropboxLink;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Dropbox.Client2.DropboxAPI.DropboxLink __ret;
			// Makes the same virtual or nonvirtual choice as the other methods, with just one
			// argument.
			if (GetType () == ThresholdType)
				__ret = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.DropboxLink> (JNIEnv.CallObjectMethod  (Handle, id_share_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = global::Java.Lang.Object.GetObject<Com.Dropbox.Client2.DropboxAPI.DropboxLink> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "share", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$DropboxLink;"), new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			// Only one local reference was created, so only one is released before the wrapped
			// link is returned.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}
	}
}
