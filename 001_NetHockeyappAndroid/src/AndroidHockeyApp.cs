/*
 * Exposes the Java crash handler class `net/hockeyapp/android/ExceptionHandler` to .NET through
 * JNI, plus an internal wrapper for Java `StringListener` objects. Each .NET call looks up its JNI
 * method ID once, caches it in a static field and then invokes the Java method on the object's
 * handle. For Java-to-.NET calls, the `Register` attributes name `Get…Handler` methods, which
 * return delegates to the static `n_…` callbacks, and these forward to the virtual .NET methods.
 * `ThresholdType` and `ThresholdClass` decide whether a call dispatches virtually or goes straight
 * to the Java base implementation.
 */
using System;
using Android.Runtime;

namespace Net.Hockeyapp.Android {
	[global::Android.Runtime.RegisterAttribute ("net/hockeyapp/android/ExceptionHandler", DoNotGenerateAcw=true)]
	public class ExceptionHandler : Java.Lang.Object, Java.Lang.Thread.IUncaughtExceptionHandler {
		/// <summary>
		/// Cached JNI class reference, which stays zero until `class_ref` is first read; `new`
		/// hides the base class field of the same name.
		/// </summary>
		internal static new nint java_class_handle;
		/// <summary>
		/// Passing the field by `ref` lets `FindClass` look the class up on the first read and
		/// return the cached handle on later reads.
		/// </summary>
		internal static unsafe nint class_ref {
			get {
				return JNIEnv.FindClass ("net/hockeyapp/android/ExceptionHandler", ref java_class_handle);
			}
		}
		/// <summary>
		/// `SetListener` and `UncaughtException` compare `GetType()` with `ThresholdType`, and in
		/// the subclass case they call the method as defined on this Java class.
		/// </summary>
		protected override unsafe nint ThresholdClass {
			get {
				return class_ref;
			}
		}
		protected override global::System.Type ThresholdType {
			get {
				return typeof (ExceptionHandler);
			}
		}
		/// <summary>
		/// Used to wrap a Java object that already exists; `transfer` tells the wrapper whether it
		/// takes ownership of the JNI reference.
		/// </summary>
		protected ExceptionHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}
		 /// <summary>
		 /// `cb_` fields cache the callback delegates; `id_` fields cache JNI method IDs, where
		 /// `IntPtr.Zero` means not yet looked up.
		 /// </summary>
		 static Delegate cb_setListener_Lnet_hockeyapp_android_CrashManagerListener_;
		static IntPtr id_ctor_Ljava_lang_Thread_UncaughtExceptionHandler_Lnet_hockeyapp_android_CrashManagerListener_Z;
		static IntPtr id_saveException_Ljava_lang_Throwable_Lnet_hockeyapp_android_CrashManagerListener_;
		static IntPtr id_setListener_Lnet_hockeyapp_android_CrashManagerListener_;
		static Delegate cb_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_;
		static IntPtr id_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_;
		[global::Android.Runtime.RegisterAttribute (".ctor", "(Ljava/lang/Thread$UncaughtExceptionHandler;Lnet/hockeyapp/android/CrashManagerListener;Z)V", "")]
		public unsafe ExceptionHandler (global::Java.Lang.Thread.IUncaughtExceptionHandler p0, global::Net.Hockeyapp.Android.CrashManagerListener p1, bool p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle is already set when the object is wrapping an existing Java instance, so no
			// second Java object is created.
			if (((Java.Lang.Object) this).Handle != IntPtr.Zero)
				return;

			// For a .NET subclass, the Java object is created from the subclass's own type with
			// the same constructor signature, so its Java peer class is the one instantiated.
			if (((object) this).GetType () != typeof (ExceptionHandler)) {
				((Java.Lang.Object) this).SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (((object) this).GetType (), "(Ljava/lang/Thread$UncaughtExceptionHandler;Lnet/hockeyapp/android/CrashManagerListener;Z)V", new JValue (p0), new JValue (p1), new JValue (p2)), JniHandleOwnership.TransferLocalRef);
				global::Android.Runtime.JNIEnv.FinishCreateInstance (((Java.Lang.Object) this).Handle, "(Ljava/lang/Thread$UncaughtExceptionHandler;Lnet/hockeyapp/android/CrashManagerListener;Z)V", new JValue (p0), new JValue (p1), new JValue (p2));
				return;
			}

			// Resolve the constructor ID once; later constructions reuse it.
			if (id_ctor_Ljava_lang_Thread_UncaughtExceptionHandler_Lnet_hockeyapp_android_CrashManagerListener_Z == IntPtr.Zero)
				id_ctor_Ljava_lang_Thread_UncaughtExceptionHandler_Lnet_hockeyapp_android_CrashManagerListener_Z = JNIEnv.GetMethodID (class_ref, "<init>", "(Ljava/lang/Thread$UncaughtExceptionHandler;Lnet/hockeyapp/android/CrashManagerListener;Z)V");
			((Java.Lang.Object) this).SetHandle (global::Android.Runtime.JNIEnv.StartCreateInstance (class_ref, id_ctor_Ljava_lang_Thread_UncaughtExceptionHandler_Lnet_hockeyapp_android_CrashManagerListener_Z, new JValue (p0), new JValue (p1), new JValue (p2)), JniHandleOwnership.TransferLocalRef);
			// `StartCreateInstance` allocates the object and `FinishCreateInstance` runs the Java
			// constructor; `TransferLocalRef` hands the new local reference to this wrapper.
			global::Android.Runtime.JNIEnv.FinishCreateInstance (((Java.Lang.Object) this).Handle, class_ref, id_ctor_Ljava_lang_Thread_UncaughtExceptionHandler_Lnet_hockeyapp_android_CrashManagerListener_Z, new JValue (p0), new JValue (p1), new JValue (p2));
		}


		/// <summary>
		/// Static Java method, so it is called on `class_ref` with no instance handle.
		/// </summary>
		[global::Android.Runtime.RegisterAttribute ("saveException", "(Ljava/lang/Throwable;Lnet/hockeyapp/android/CrashManagerListener;)V", "")]
		public static unsafe void SaveException (global::Java.Lang.Throwable p0, global::Net.Hockeyapp.Android.CrashManagerListener p1)
		{
			if (id_saveException_Ljava_lang_Throwable_Lnet_hockeyapp_android_CrashManagerListener_ == IntPtr.Zero)
				id_saveException_Ljava_lang_Throwable_Lnet_hockeyapp_android_CrashManagerListener_ = JNIEnv.GetStaticMethodID (class_ref, "saveException", "(Ljava/lang/Throwable;Lnet/hockeyapp/android/CrashManagerListener;)V");
			global::Android.Runtime.JNIEnv.CallStaticVoidMethod  (class_ref, id_saveException_Ljava_lang_Throwable_Lnet_hockeyapp_android_CrashManagerListener_, new JValue (p0), new JValue (p1));
		}

		/// <summary>
		/// Named in the `Register` attribute of `SetListener`; the delegate is created on first
		/// request and the same one is returned afterwards.
		/// </summary>
		private static Delegate GetSetListener_Lnet_hockeyapp_android_CrashManagerListener_Handler ()
		{
			if (cb_setListener_Lnet_hockeyapp_android_CrashManagerListener_ == null)
				cb_setListener_Lnet_hockeyapp_android_CrashManagerListener_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_SetListener_Lnet_hockeyapp_android_CrashManagerListener_);
			return cb_setListener_Lnet_hockeyapp_android_CrashManagerListener_;
		}

		/// <summary>
		/// Entry point when Java calls `setListener`; `DoNotTransfer` leaves the JNI references
		/// owned by the Java caller, and the call is forwarded to the possibly overridden .NET
		/// method.
		/// </summary>
		static void n_SetListener_Lnet_hockeyapp_android_CrashManagerListener_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Net.Hockeyapp.Android.ExceptionHandler __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.ExceptionHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Net.Hockeyapp.Android.CrashManagerListener p0 = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.SetListener (p0);
		}
		[global::Android.Runtime.RegisterAttribute ("setListener", "(Lnet/hockeyapp/android/CrashManagerListener;)V", "GetSetListener_Lnet_hockeyapp_android_CrashManagerListener_Handler")]
		public virtual unsafe void SetListener (global::Net.Hockeyapp.Android.CrashManagerListener p0)
		{
			if (id_setListener_Lnet_hockeyapp_android_CrashManagerListener_ == IntPtr.Zero)
				id_setListener_Lnet_hockeyapp_android_CrashManagerListener_ = JNIEnv.GetMethodID (class_ref, "setListener", "(Lnet/hockeyapp/android/CrashManagerListener;)V");
			// For the exact type a normal virtual call is made. For a subclass, a nonvirtual call
			// runs the Java implementation, so an override that calls base does not dispatch back
			// into itself. That branch looks up the method ID on every call instead of using the
			// cache.
			if (((object) this).GetType () == ThresholdType)
				global::Android.Runtime.JNIEnv.CallVoidMethod  (((Java.Lang.Object) this).Handle, id_setListener_Lnet_hockeyapp_android_CrashManagerListener_, new JValue (p0));
			else
				global::Android.Runtime.JNIEnv.CallNonvirtualVoidMethod  (((Java.Lang.Object) this).Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "setListener", "(Lnet/hockeyapp/android/CrashManagerListener;)V"), new JValue (p0));
		}

		/// <summary>
		/// Same pattern as the `setListener` handler: one cached delegate, returned on each
		/// request.
		/// </summary>
		private static Delegate GetUncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_Handler ()
		{
			if (cb_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_ == null)
				cb_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_UncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_);
			return cb_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_;
		}

		/// <summary>
		/// Java invokes this when the handler receives an uncaught exception; both arguments are
		/// wrapped without taking ownership before reaching the .NET override.
		/// </summary>
		static void n_UncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Net.Hockeyapp.Android.ExceptionHandler __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.ExceptionHandler> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Thread p0 = global::Java.Lang.Object.GetObject<global::Java.Lang.Thread> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Java.Lang.Throwable p1 = global::Java.Lang.Object.GetObject<global::Java.Lang.Throwable> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.UncaughtException (p0, p1);
		}
		[global::Android.Runtime.RegisterAttribute ("uncaughtException", "(Ljava/lang/Thread;Ljava/lang/Throwable;)V", "GetUncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_Handler")]
		public virtual unsafe void UncaughtException (global::Java.Lang.Thread p0, global::Java.Lang.Throwable p1)
		{
			if (id_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_ == IntPtr.Zero)
				id_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_ = JNIEnv.GetMethodID (class_ref, "uncaughtException", "(Ljava/lang/Thread;Ljava/lang/Throwable;)V");
			// Same exact-type versus subclass dispatch as `SetListener`: virtual for
			// `ExceptionHandler` itself, nonvirtual to the Java method otherwise.
			if (((object) this).GetType () == ThresholdType)
				global::Android.Runtime.JNIEnv.CallVoidMethod  (((Java.Lang.Object) this).Handle, id_uncaughtException_Ljava_lang_Thread_Ljava_lang_Throwable_, new JValue (p0), new JValue (p1));
			else
				global::Android.Runtime.JNIEnv.CallNonvirtualVoidMethod  (((Java.Lang.Object) this).Handle, ThresholdClass, global::Android.Runtime.JNIEnv.GetMethodID (ThresholdClass, "uncaughtException", "(Ljava/lang/Thread;Ljava/lang/Throwable;)V"), new JValue (p0), new JValue (p1));
		}

	}

	/// <summary>
	/// Wraps an existing Java `StringListener` handle so it can be used as a `StringListener` in
	/// .NET.
	/// </summary>
	[global::Android.Runtime.RegisterAttribute ("net/hockeyapp/android/StringListener", DoNotGenerateAcw=true)]
	internal class StringListenerInvoker : StringListener {
		public StringListenerInvoker (IntPtr handle, JniHandleOwnership transfer) : base (handle, transfer)
		{
		}
		/// <summary>
		/// Reports the wrapper's own type, so type checks against `ThresholdType` see an instance
		/// of this class as the exact type.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get {
				return typeof (StringListenerInvoker);
			}
		}
	}
}
