/*
 * Wraps the Java Session$ProxyInfo class as a sealed C# type. The two constructors create a new
 * Java instance, from a string or from a string and an int. Host and Port read and write the Java
 * object's host and port fields directly. Lookups of constructor IDs, field IDs and the class are
 * each cached in static fields on first use.
 */
using System;
using System.Text;

using Android.Runtime;

namespace Com.Dropbox.Client2.Session {
	[Register ("com/dropbox/client2/session/Session$ProxyInfo", DoNotGenerateAcw=true)]
	public sealed class SessionProxyInfo : Java.Lang.Object {
		[Register (".ctor", "(Ljava/lang/String;I)V", "")]
		public SessionProxyInfo (string p0, int p1)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a handle is already set, a Java object is already attached, so no second one is
			// created.
			if (Handle != IntPtr.Zero)
				return;

			// The string becomes a local JNI reference that must outlast the Java constructor
			// call; it is deleted right after FinishCreateInstance.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			if (GetType () != typeof (SessionProxyInfo)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;I)V", new JValue (native_p0), new JValue (p1)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Ljava/lang/String;I)V", new JValue (native_p0), new JValue (p1));
				JNIEnv.DeleteLocalRef (native_p0);
				return;
			}

			// The constructor ID is static, so it is looked up on the first construction only.
			if (id_ctor_Ljava_lang_String_I == IntPtr.Zero)
				id_ctor_Ljava_lang_String_I = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;I)V");
			// Creation happens in two steps. StartCreateInstance allocates the object and the
			// handle is taken with TransferLocalRef, then FinishCreateInstance runs the Java
			// constructor on it.
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_lang_String_I, new JValue (native_p0), new JValue (p1)),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_lang_String_I, new JValue (native_p0), new JValue (p1));
			JNIEnv.DeleteLocalRef (native_p0);
		}

		[Register (".ctor", "(Ljava/lang/String;)V", "")]
		public SessionProxyInfo (string p0)
			: base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			if (Handle != IntPtr.Zero)
				return;

			IntPtr native_p0 = JNIEnv.NewString (p0);
			if (GetType () != typeof (SessionProxyInfo)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "(Ljava/lang/String;)V", new JValue (native_p0)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Ljava/lang/String;)V", new JValue (native_p0));
				JNIEnv.DeleteLocalRef (native_p0);
				return;
			}

			// The single-argument constructor follows the same steps with its own cached
			// constructor ID.
			if (id_ctor_Ljava_lang_String_ == IntPtr.Zero)
				id_ctor_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/String;)V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_lang_String_, new JValue (native_p0)),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Ljava_lang_String_, new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
		}

		private static IntPtr host_jfieldId;
		[Register ("host")]
		public string Host {
			get {
				// A field ID belongs to the class, so one static cache serves every instance, for
				// reads and writes alike.
				if (host_jfieldId == IntPtr.Zero)
					host_jfieldId = JNIEnv.GetFieldID (class_ref, "host", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetObjectField (Handle, host_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (host_jfieldId == IntPtr.Zero)
					host_jfieldId = JNIEnv.GetFieldID (class_ref, "host", "Ljava/lang/String;");
				// The Java field holds its own reference to the new string, so the local one is
				// freed as soon as SetField returns.
				IntPtr jnivalue = JNIEnv.NewString (value);
				JNIEnv.SetField (Handle, host_jfieldId, jnivalue);
				JNIEnv.DeleteLocalRef (jnivalue);
			}
		}

		private static IntPtr port_jfieldId;
		[Register ("port")]
		public int Port {
			get {
				if (port_jfieldId == IntPtr.Zero)
					port_jfieldId = JNIEnv.GetFieldID (class_ref, "port", "I");
				// An int field needs no conversion and leaves no reference to clean up.
				return JNIEnv.GetIntField (Handle, port_jfieldId);
			}
			set {
				if (port_jfieldId == IntPtr.Zero)
					port_jfieldId = JNIEnv.GetFieldID (class_ref, "port", "I");
				JNIEnv.SetField (Handle, port_jfieldId, value);
			}
		}

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				// FindClass with a ref argument fills java_class_handle on first use and returns
				// the cached handle after that.
				return JNIEnv.FindClass ("com/dropbox/client2/session/Session$ProxyInfo", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (SessionProxyInfo); }
		}

		/// <summary>
		/// Wraps an existing Java ProxyInfo reference, such as the one returned by
		/// ISession.ProxyInfo, without creating a new Java object.
		/// </summary>
		internal SessionProxyInfo (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Ljava_lang_String_I;
		static IntPtr id_ctor_Ljava_lang_String_;
	}
}
