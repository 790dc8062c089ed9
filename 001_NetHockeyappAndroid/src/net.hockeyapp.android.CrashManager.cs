/*
 * Exposes a Java class's static methods to .NET, forwarding each call's arguments over JNI to the
 * matching Java method. Each method resolves the Java class through class_ref, looks up its method
 * ID once and caches it in its own static field, packs the arguments into a JValue array in Java
 * parameter order, and makes the call. String arguments become Java strings before the call and
 * their local references are released after it. The class handle and method IDs are shared by all
 * calls; the wrapper itself enforces no order among Register, Initialize, Execute and the
 * stack-trace methods.
 */
using System;
using Android.Runtime;
using Java.Lang;
using Android.Content;
namespace Net.Hockeyapp.Android {
	// Metadata.xml XPath class reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']"
	[global::Android.Runtime.Register ("net/hockeyapp/android/CrashManager", DoNotGenerateAcw=true)]
	public class CrashManager : global::Java.Lang.Object {
		/// <summary>
		/// Constructor method ID, needed only when a plain CrashManager rather than a subclass is
		/// constructed.
		/// </summary>
		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']/constructor[@name='CrashManager' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe CrashManager () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle already present means a Java object is attached, so construction stops
			// here.
			if (Handle != IntPtr.Zero)
				return;

			// A .NET subclass is created through its own type with signature ()V, so its Java peer
			// is not a plain CrashManager.
			if (GetType () != typeof (CrashManager)) {
				SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V"), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			// SetHandle with TransferLocalRef gives the wrapper ownership of the new local
			// reference before FinishCreateInstance completes construction.
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		internal static IntPtr java_class_handle;
		/// <summary>
		/// Shared class lookup for every call below; FindClass stores the resolved handle in
		/// java_class_handle through the ref parameter for reuse.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("net/hockeyapp/android/CrashManager", ref java_class_handle);
			}
		}

		/// <summary>
		/// ThresholdClass and ThresholdType report the Java class and .NET type this binding maps
		/// to the Java.Lang.Object base.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (CrashManager); }
		}

		/// <summary>
		/// Wraps a Java reference that already exists; transfer decides whether the wrapper takes
		/// ownership of it.
		/// </summary>
		protected CrashManager (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Method ID for deleteStackTraces, zero until its first call.
		/// </summary>
		static IntPtr id_deleteStackTraces_Ljava_lang_ref_WeakReference_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']/method[@name='deleteStackTraces' and count(parameter)=1 and parameter[1][@type='java.lang.ref.WeakReference']]"
		[global::Android.Runtime.Register ("deleteStackTraces", "(Ljava/lang/ref/WeakReference;)V", "")]
		public static unsafe void DeleteStackTraces (Java.Lang.Ref.WeakReference p0)
		{
			// The descriptor (Ljava/lang/ref/WeakReference;)V means one WeakReference argument and
			// a void return.
			if (id_deleteStackTraces_Ljava_lang_ref_WeakReference_ == IntPtr.Zero)
				id_deleteStackTraces_Ljava_lang_ref_WeakReference_ = JNIEnv.GetStaticMethodID (class_ref, "deleteStackTraces", "(Ljava/lang/ref/WeakReference;)V");
			JValue[] __args = new JValue [1];
			// The WeakReference wrapper goes to Java as a JValue built from p0.
			__args [0] = new JValue (p0);
			JNIEnv.CallStaticVoidMethod  (class_ref, id_deleteStackTraces_Ljava_lang_ref_WeakReference_, __args);
		}

		/// <summary>
		/// Each overload and method has its own ID field, named after its parameter types, because
		/// IDs are looked up by name and descriptor together.
		/// </summary>
		static IntPtr id_execute_Landroid_content_Context_Lnet_hockeyapp_android_CrashManagerListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']/method[@name='execute' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='net.hockeyapp.android.CrashManagerListener']]"
		[global::Android.Runtime.Register ("execute", "(Landroid/content/Context;Lnet/hockeyapp/android/CrashManagerListener;)V", "")]
		public static unsafe void Execute (global::Android.Content.Context p0, Net.Hockeyapp.Android.CrashManagerListener p1)
		{
			if (id_execute_Landroid_content_Context_Lnet_hockeyapp_android_CrashManagerListener_ == IntPtr.Zero)
				id_execute_Landroid_content_Context_Lnet_hockeyapp_android_CrashManagerListener_ = JNIEnv.GetStaticMethodID (class_ref, "execute", "(Landroid/content/Context;Lnet/hockeyapp/android/CrashManagerListener;)V");
			// Arguments sit in Java parameter order: the context at index 0 and the listener at
			// index 1, matching the descriptor.
			JValue[] __args = new JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			JNIEnv.CallStaticVoidMethod  (class_ref, id_execute_Landroid_content_Context_Lnet_hockeyapp_android_CrashManagerListener_, __args);
		}

		static IntPtr id_hasStackTraces_Ljava_lang_ref_WeakReference_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']/method[@name='hasStackTraces' and count(parameter)=1 and parameter[1][@type='java.lang.ref.WeakReference']]"
		[global::Android.Runtime.Register ("hasStackTraces", "(Ljava/lang/ref/WeakReference;)I", "")]
		public static unsafe int HasStackTraces (Java.Lang.Ref.WeakReference p0)
		{
			if (id_hasStackTraces_Ljava_lang_ref_WeakReference_ == IntPtr.Zero)
				id_hasStackTraces_Ljava_lang_ref_WeakReference_ = JNIEnv.GetStaticMethodID (class_ref, "hasStackTraces", "(Ljava/lang/ref/WeakReference;)I");
			JValue[] __args = new JValue [1];
			__args [0] = new JValue (p0);
			// CallStaticIntMethod reads the int result; the wrapper returns it unchanged, leaving
			// its meaning to the Java side.
			int __ret = JNIEnv.CallStaticIntMethod  (class_ref, id_hasStackTraces_Ljava_lang_ref_WeakReference_, __args);
			return __ret;
		}

		/// <summary>
		/// ID for the four-argument initialize; the three-argument overload below has a different
		/// descriptor and so its own ID.
		/// </summary>
		static IntPtr id_initialize_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']/method[@name='initialize' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='net.hockeyapp.android.CrashManagerListener']]"
		[global::Android.Runtime.Register ("initialize", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Lnet/hockeyapp/android/CrashManagerListener;)V", "")]
		public static unsafe void Initialize (global::Android.Content.Context p0, string p1, string p2, Net.Hockeyapp.Android.CrashManagerListener p3)
		{
			// The ID is looked up with this exact descriptor, so a Java signature that no longer
			// matches would make the lookup fail.
			if (id_initialize_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_ == IntPtr.Zero)
				id_initialize_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_ = JNIEnv.GetStaticMethodID (class_ref, "initialize", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Lnet/hockeyapp/android/CrashManagerListener;)V");
			// Both strings become Java strings first; each local reference must be freed after the
			// call.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			// Index order follows the descriptor: Context, String, String, listener; a mismatch
			// would pass values to the wrong Java parameters.
			JValue[] __args = new JValue [4];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue (native_p2);
			__args [3] = new JValue (p3);
			JNIEnv.CallStaticVoidMethod  (class_ref, id_initialize_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_, __args);
			// The string references are freed only after the call returns, since the Java method
			// reads them during the call.
			JNIEnv.DeleteLocalRef (native_p1);
			JNIEnv.DeleteLocalRef (native_p2);
		}

		/// <summary>
		/// ID for the three-argument initialize, distinct from the four-argument one because the
		/// descriptor differs.
		/// </summary>
		static IntPtr id_initialize_Landroid_content_Context_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']/method[@name='initialize' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='net.hockeyapp.android.CrashManagerListener']]"
		[global::Android.Runtime.Register ("initialize", "(Landroid/content/Context;Ljava/lang/String;Lnet/hockeyapp/android/CrashManagerListener;)V", "")]
		public static unsafe void Initialize (global::Android.Content.Context p0, string p1, Net.Hockeyapp.Android.CrashManagerListener p2)
		{
			if (id_initialize_Landroid_content_Context_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_ == IntPtr.Zero)
				id_initialize_Landroid_content_Context_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_ = JNIEnv.GetStaticMethodID (class_ref, "initialize", "(Landroid/content/Context;Ljava/lang/String;Lnet/hockeyapp/android/CrashManagerListener;)V");
			// One string argument here, so one Java string to create and later free.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			JValue[] __args = new JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (native_p1);
			// The listener moves to index 2 because this overload has no second string.
			__args [2] = new JValue (p2);
			JNIEnv.CallStaticVoidMethod  (class_ref, id_initialize_Landroid_content_Context_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_, __args);
			// Freed after the call, as in the four-argument overload.
			JNIEnv.DeleteLocalRef (native_p1);
		}

		/// <summary>
		/// ID for the two-argument register, which takes no listener.
		/// </summary>
		static IntPtr id_register_Landroid_content_Context_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']/method[@name='register' and count(parameter)=2 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String']]"
		[global::Android.Runtime.Register ("register", "(Landroid/content/Context;Ljava/lang/String;)V", "")]
		public static unsafe void Register (global::Android.Content.Context p0, string p1)
		{
			if (id_register_Landroid_content_Context_Ljava_lang_String_ == IntPtr.Zero)
				id_register_Landroid_content_Context_Ljava_lang_String_ = JNIEnv.GetStaticMethodID (class_ref, "register", "(Landroid/content/Context;Ljava/lang/String;)V");
			// The Java string for p1 lives only for the duration of the call.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			JValue[] __args = new JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (native_p1);
			// Descriptor (Landroid/content/Context;Ljava/lang/String;)V: a Context and a String
			// in, nothing returned.
			JNIEnv.CallStaticVoidMethod  (class_ref, id_register_Landroid_content_Context_Ljava_lang_String_, __args);
			JNIEnv.DeleteLocalRef (native_p1);
		}

		/// <summary>
		/// ID for the four-argument register, mirroring the four-argument initialize in its
		/// parameter types.
		/// </summary>
		static IntPtr id_register_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']/method[@name='register' and count(parameter)=4 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='java.lang.String'] and parameter[4][@type='net.hockeyapp.android.CrashManagerListener']]"
		[global::Android.Runtime.Register ("register", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Lnet/hockeyapp/android/CrashManagerListener;)V", "")]
		public static unsafe void Register (global::Android.Content.Context p0, string p1, string p2, Net.Hockeyapp.Android.CrashManagerListener p3)
		{
			if (id_register_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_ == IntPtr.Zero)
				id_register_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_ = JNIEnv.GetStaticMethodID (class_ref, "register", "(Landroid/content/Context;Ljava/lang/String;Ljava/lang/String;Lnet/hockeyapp/android/CrashManagerListener;)V");
			// Two Java strings are created here and both are freed after the call, in the same
			// order.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			JValue[] __args = new JValue [4];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue (native_p2);
			__args [3] = new JValue (p3);
			JNIEnv.CallStaticVoidMethod  (class_ref, id_register_Landroid_content_Context_Ljava_lang_String_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_, __args);
			// Without these releases, repeated calls from one native frame would keep growing the
			// local reference table.
			JNIEnv.DeleteLocalRef (native_p1);
			JNIEnv.DeleteLocalRef (native_p2);
		}

		/// <summary>
		/// ID for the three-argument register; its descriptor matches the three-argument initialize
		/// apart from the method name.
		/// </summary>
		static IntPtr id_register_Landroid_content_Context_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']/method[@name='register' and count(parameter)=3 and parameter[1][@type='android.content.Context'] and parameter[2][@type='java.lang.String'] and parameter[3][@type='net.hockeyapp.android.CrashManagerListener']]"
		[global::Android.Runtime.Register ("register", "(Landroid/content/Context;Ljava/lang/String;Lnet/hockeyapp/android/CrashManagerListener;)V", "")]
		public static unsafe void Register (global::Android.Content.Context p0, string p1, Net.Hockeyapp.Android.CrashManagerListener p2)
		{
			if (id_register_Landroid_content_Context_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_ == IntPtr.Zero)
				id_register_Landroid_content_Context_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_ = JNIEnv.GetStaticMethodID (class_ref, "register", "(Landroid/content/Context;Ljava/lang/String;Lnet/hockeyapp/android/CrashManagerListener;)V");
			// One string in, one local reference to free after the call.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			JValue[] __args = new JValue [3];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (native_p1);
			__args [2] = new JValue (p2);
			JNIEnv.CallStaticVoidMethod  (class_ref, id_register_Landroid_content_Context_Ljava_lang_String_Lnet_hockeyapp_android_CrashManagerListener_, __args);
			JNIEnv.DeleteLocalRef (native_p1);
		}

		/// <summary>
		/// ID for submitStackTraces, which takes a WeakReference and a listener.
		/// </summary>
		static IntPtr id_submitStackTraces_Ljava_lang_ref_WeakReference_Lnet_hockeyapp_android_CrashManagerListener_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManager']/method[@name='submitStackTraces' and count(parameter)=2 and parameter[1][@type='java.lang.ref.WeakReference'] and parameter[2][@type='net.hockeyapp.android.CrashManagerListener']]"
		[global::Android.Runtime.Register ("submitStackTraces", "(Ljava/lang/ref/WeakReference;Lnet/hockeyapp/android/CrashManagerListener;)V", "")]
		public static unsafe void SubmitStackTraces (Java.Lang.Ref.WeakReference p0, Net.Hockeyapp.Android.CrashManagerListener p1)
		{
			if (id_submitStackTraces_Ljava_lang_ref_WeakReference_Lnet_hockeyapp_android_CrashManagerListener_ == IntPtr.Zero)
				id_submitStackTraces_Ljava_lang_ref_WeakReference_Lnet_hockeyapp_android_CrashManagerListener_ = JNIEnv.GetStaticMethodID (class_ref, "submitStackTraces", "(Ljava/lang/ref/WeakReference;Lnet/hockeyapp/android/CrashManagerListener;)V");
			// No strings here, so no local references need freeing after the call; both arguments
			// wrap existing Java objects.
			JValue[] __args = new JValue [2];
			__args [0] = new JValue (p0);
			__args [1] = new JValue (p1);
			JNIEnv.CallStaticVoidMethod  (class_ref, id_submitStackTraces_Ljava_lang_ref_WeakReference_Lnet_hockeyapp_android_CrashManagerListener_, __args);
		}
	}
}
