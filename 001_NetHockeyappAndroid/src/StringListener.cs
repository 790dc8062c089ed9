/*
 * Binds the Java StringListener class so managed code can call getStringForResource on a Java
 * object, and so managed subclasses can override it and be called from Java. The class handle and
 * the method IDs are looked up on first use and cached in statics. Java calls arrive at
 * n_GetStringForResource_I, which finds the managed instance and turns its string result into a
 * new Java string.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Net.Hockeyapp.Android
{
	[Register ("net/hockeyapp/android/StringListener", DoNotGenerateAcw=true)]
	public abstract class StringListener : Java.Lang.Object
	{
		internal static IntPtr java_class_handle;
		/// <summary>
		/// FindClass caches the class through the ref field, so the lookup runs only once.
		/// </summary>
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("net/hockeyapp/android/StringListener", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (StringListener); }
		}

		protected StringListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		[Register (".ctor", "()V", "")]
		public StringListener () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A Java peer is already attached, so no second Java object is created.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass is created through its own generated Java type, so Java calls
			// reach its overrides.
			if (GetType () != typeof (StringListener)) {
				SetHandle (
					JNIEnv.StartCreateInstance (GetType (), "()V", new JValue [0]),
					JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V", new JValue [0]);
				return;
			}

			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
				JNIEnv.StartCreateInstance (class_ref, id_ctor, new JValue [0]),
				JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new JValue [0]);
		}

		static Delegate cb_getStringForResource_I;
		static Delegate GetGetStringForResource_IHandler ()
		{
			if (cb_getStringForResource_I == null)
				cb_getStringForResource_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr>) n_GetStringForResource_I);
			return cb_getStringForResource_I;
		}

		static IntPtr n_GetStringForResource_I (IntPtr jnienv, IntPtr native__this, int p0)
		{
			StringListener __this = Java.Lang.Object.GetObject<StringListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The new Java string reference is returned directly to the Java caller.
			return JNIEnv.NewString (__this.GetStringForResource (p0));
		}

		static IntPtr id_getStringForResource_I;
		[Register ("getStringForResource", "(I)Ljava/lang/String;", "GetGetStringForResource_IHandler")]
		public virtual string GetStringForResource (int p0)
		{
			if (id_getStringForResource_I == IntPtr.Zero)
				id_getStringForResource_I = JNIEnv.GetMethodID (class_ref, "getStringForResource", "(I)Ljava/lang/String;");

			JValue[] __args = new JValue [1];
			__args [0] = new JValue (p0);

			// If the object is exactly a StringListener, a virtual call is made. Otherwise a
			// nonvirtual call runs the Java base method, so an override that calls base does not
			// loop back into itself.
			if (GetType () == ThresholdType)
				return JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getStringForResource_I, __args), JniHandleOwnership.TransferLocalRef);

			IntPtr methodId = JNIEnv.GetMethodID (ThresholdClass, "getStringForResource", "(I)Ljava/lang/String;");
			return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, methodId, __args), JniHandleOwnership.TransferLocalRef);
		}
	}
}
