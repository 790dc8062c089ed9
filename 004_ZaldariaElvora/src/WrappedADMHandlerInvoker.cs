/*
 * Forwards managed calls on an existing Java handler object to that object's Java methods through
 * JNI. Each override looks up its Java method ID on first use and keeps it in a static field. It
 * then calls the method on the wrapped handle. The three string callbacks share one helper that
 * turns the string into a Java string, makes the call, and frees the temporary reference.
 */
using System;
using Android.Content;
using Android.Runtime;

namespace Zaldaria.Elvora {
	[Register ("zaldaria/elvora/WrappedADMHandler", DoNotGenerateAcw=true)]
	internal class WrappedADMHandlerInvoker : WrappedADMHandler {

		/// <summary>
		/// These start as IntPtr.Zero and are set on first use; being static, all instances share
		/// one lookup per method.
		/// </summary>
		static IntPtr id_onMessage_Landroid_content_Intent_;
		static IntPtr id_onRegistered_Ljava_lang_String_;
		static IntPtr id_onRegistrationError_Ljava_lang_String_;
		static IntPtr id_onUnregistered_Ljava_lang_String_;

		/// <summary>
		/// Wraps a Java object that already exists; transfer states who owns the handle.
		/// </summary>
		public WrappedADMHandlerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}

		protected override Type ThresholdType {
			get { return typeof (WrappedADMHandlerInvoker); }
		}

		[Register ("onMessage", "(Landroid/content/Intent;)V", "GetOnMessage_Landroid_content_Intent_Handler")]
		protected override void OnMessage (Intent p0)
		{
			if (id_onMessage_Landroid_content_Intent_ == IntPtr.Zero)
				id_onMessage_Landroid_content_Intent_ = JNIEnv.GetMethodID (class_ref, "onMessage", "(Landroid/content/Intent;)V");
			// The cast makes JValue carry the Intent's Java reference.
			var args = new JValue[] { new JValue ((IJavaObject) p0) };
			JNIEnv.CallVoidMethod (Handle, id_onMessage_Landroid_content_Intent_, args);
		}

		[Register ("onRegistered", "(Ljava/lang/String;)V", "GetOnRegistered_Ljava_lang_String_Handler")]
		protected override void OnRegistered (string p0)
		{
			if (id_onRegistered_Ljava_lang_String_ == IntPtr.Zero)
				id_onRegistered_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onRegistered", "(Ljava/lang/String;)V");
			CallWithString (id_onRegistered_Ljava_lang_String_, p0);
		}

		[Register ("onRegistrationError", "(Ljava/lang/String;)V", "GetOnRegistrationError_Ljava_lang_String_Handler")]
		protected override void OnRegistrationError (string p0)
		{
			if (id_onRegistrationError_Ljava_lang_String_ == IntPtr.Zero)
				id_onRegistrationError_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onRegistrationError", "(Ljava/lang/String;)V");
			CallWithString (id_onRegistrationError_Ljava_lang_String_, p0);
		}

		[Register ("onUnregistered", "(Ljava/lang/String;)V", "GetOnUnregistered_Ljava_lang_String_Handler")]
		protected override void OnUnregistered (string p0)
		{
			if (id_onUnregistered_Ljava_lang_String_ == IntPtr.Zero)
				id_onUnregistered_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "onUnregistered", "(Ljava/lang/String;)V");
			CallWithString (id_onUnregistered_Ljava_lang_String_, p0);
		}

		void CallWithString (IntPtr methodId, string value)
		{
			// NewString makes a JNI local reference, so it must be deleted after the call, or
			// repeated callbacks would fill the local reference table.
			IntPtr native = JNIEnv.NewString (value);
			JNIEnv.CallVoidMethod (Handle, methodId, new JValue[] { new JValue (native) });
			JNIEnv.DeleteLocalRef (native);
		}
	}

}
