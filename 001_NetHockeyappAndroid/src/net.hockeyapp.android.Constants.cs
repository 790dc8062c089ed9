/*
 * Binds a Java class's static string fields, its static loadFromContext method and its
 * constructors to .NET over JNI. Each property accessor resolves the Java class through class_ref,
 * looks up its field ID once into a matching static IntPtr, and reads or writes the field with
 * string conversion. The class handle and ID fields are static and shared by all instances and
 * threads; IntPtr.Zero marks an ID not yet resolved. The wrapper enforces no order between
 * LoadFromContext and the property reads; a getter returns whatever the Java field holds at that
 * moment.
 */
using System;
using Android.Runtime;
using Java.Lang;
using Android.Content;
namespace Net.Hockeyapp.Android {
	/// <java-name>net/hockeyapp/android/Constants</java-name>
	[global::Android.Runtime.Register ("net/hockeyapp/android/Constants", DoNotGenerateAcw=true)]
	public class Constants : global::Java.Lang.Object {
	    
		/// <java-name>ANDROID_VERSION</java-name>
		[global::Android.Runtime.Register ("ANDROID_VERSION")]
		public static string AndroidVersion {
			// IntPtr.Zero means the field ID is not yet known; the descriptor Ljava/lang/String;
			// asks JNI for a static field of type java.lang.String.
			get {
				if (ANDROID_VERSION_jfieldId == IntPtr.Zero)
					ANDROID_VERSION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ANDROID_VERSION", "Ljava/lang/String;");
				// GetStaticObjectField yields a local reference, and TransferLocalRef lets
				// GetString turn it into a .NET string and release that reference.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, ANDROID_VERSION_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (ANDROID_VERSION_jfieldId == IntPtr.Zero)
					ANDROID_VERSION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "ANDROID_VERSION", "Ljava/lang/String;");
				// NewString makes a Java string from value, returning a local reference this
				// setter must free.
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetStaticField (class_ref, ANDROID_VERSION_jfieldId, native_value);
				// The static field holds its own reference after the store, so the local one is
				// freed here; without this, repeated sets would fill the thread's local reference
				// table until the native frame returns.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		/// <summary>
		/// JNI field ID for ANDROID_VERSION, shared by the getter and setter and filled by
		/// whichever runs first.
		/// </summary>
		static IntPtr ANDROID_VERSION_jfieldId;
		
		/// <java-name>APP_PACKAGE</java-name>
		[global::Android.Runtime.Register ("APP_PACKAGE")]
		public static string AppPackage {
			get {
				if (APP_PACKAGE_jfieldId == IntPtr.Zero)
					APP_PACKAGE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "APP_PACKAGE", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, APP_PACKAGE_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (APP_PACKAGE_jfieldId == IntPtr.Zero)
					APP_PACKAGE_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "APP_PACKAGE", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetStaticField (class_ref, APP_PACKAGE_jfieldId, native_value);
				// Freed after SetStaticField, never before, since the store needs a live
				// reference.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		/// <summary>
		/// Field ID cache for APP_PACKAGE; stays IntPtr.Zero until an accessor first runs.
		/// </summary>
		static IntPtr APP_PACKAGE_jfieldId;
		
		/// <java-name>APP_VERSION</java-name>
		[global::Android.Runtime.Register ("APP_VERSION")]
		public static string AppVersion {
			get {
				if (APP_VERSION_jfieldId == IntPtr.Zero)
					APP_VERSION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "APP_VERSION", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, APP_VERSION_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (APP_VERSION_jfieldId == IntPtr.Zero)
					APP_VERSION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "APP_VERSION", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetStaticField (class_ref, APP_VERSION_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		/// <summary>
		/// Field ID cache for APP_VERSION; each property keeps its own slot because field IDs
		/// differ per field.
		/// </summary>
		static IntPtr APP_VERSION_jfieldId;
		
		/// <java-name>APP_VERSION_NAME</java-name>
		[global::Android.Runtime.Register ("APP_VERSION_NAME")]
		public static string AppVersionName {
			get {
				if (APP_VERSION_NAME_jfieldId == IntPtr.Zero)
					APP_VERSION_NAME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "APP_VERSION_NAME", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, APP_VERSION_NAME_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (APP_VERSION_NAME_jfieldId == IntPtr.Zero)
					APP_VERSION_NAME_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "APP_VERSION_NAME", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetStaticField (class_ref, APP_VERSION_NAME_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		static IntPtr APP_VERSION_NAME_jfieldId;
		
		/// <java-name>FILES_PATH</java-name>
		[global::Android.Runtime.Register ("FILES_PATH")]
		public static string FilesPath {
			get {
				if (FILES_PATH_jfieldId == IntPtr.Zero)
					FILES_PATH_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FILES_PATH", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, FILES_PATH_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (FILES_PATH_jfieldId == IntPtr.Zero)
					FILES_PATH_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "FILES_PATH", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetStaticField (class_ref, FILES_PATH_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		static IntPtr FILES_PATH_jfieldId;
		
		/// <java-name>PHONE_MANUFACTURER</java-name>
		[global::Android.Runtime.Register ("PHONE_MANUFACTURER")]
		public static string PhoneManufacturer {
			get {
				if (PHONE_MANUFACTURER_jfieldId == IntPtr.Zero)
					PHONE_MANUFACTURER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PHONE_MANUFACTURER", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, PHONE_MANUFACTURER_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (PHONE_MANUFACTURER_jfieldId == IntPtr.Zero)
					PHONE_MANUFACTURER_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PHONE_MANUFACTURER", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetStaticField (class_ref, PHONE_MANUFACTURER_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		static IntPtr PHONE_MANUFACTURER_jfieldId;
		
		/// <java-name>PHONE_MODEL</java-name>
		[global::Android.Runtime.Register ("PHONE_MODEL")]
		public static string PhoneModel {
			get {
				if (PHONE_MODEL_jfieldId == IntPtr.Zero)
					PHONE_MODEL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PHONE_MODEL", "Ljava/lang/String;");
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, PHONE_MODEL_jfieldId);
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (PHONE_MODEL_jfieldId == IntPtr.Zero)
					PHONE_MODEL_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "PHONE_MODEL", "Ljava/lang/String;");
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetStaticField (class_ref, PHONE_MODEL_jfieldId, native_value);
				JNIEnv.DeleteLocalRef (native_value);
			}
		}
		/// <summary>
		/// Field ID cache for PHONE_MODEL, the last of the seven cached field IDs.
		/// </summary>
		static IntPtr PHONE_MODEL_jfieldId;
		
		// Metadata.xml XPath class reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='Constants']"
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Every JNI call in this class resolves the Java class here; java_class_handle is passed
		/// by reference so FindClass can keep the resolved handle for later calls.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("net/hockeyapp/android/Constants", ref java_class_handle);
			}
		}

		/// <summary>
		/// Tell the Java.Lang.Object base which Java class and .NET type this binding represents.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (Constants); }
		}

		/// <summary>
		/// Wraps an existing Java object; transfer states whether the wrapper takes over the
		/// caller's reference.
		/// </summary>
		protected Constants (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='Constants']/constructor[@name='Constants' and count(parameter)=0]"
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe Constants () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero handle means a Java object is already attached, so none is created.
			if (Handle != IntPtr.Zero)
				return;

			// A .NET subclass gets a Java object built for its own type with the no-argument
			// signature ()V, rather than a plain Constants.
			if (GetType () != typeof (Constants)) {
				SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V"), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			// TransferLocalRef makes the wrapper own the reference StartCreateInstance returns;
			// FinishCreateInstance then completes construction with the cached <init> ID.
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		static IntPtr id_loadFromContext_Landroid_content_Context_;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='Constants']/method[@name='loadFromContext' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[global::Android.Runtime.Register ("loadFromContext", "(Landroid/content/Context;)V", "")]
		public static unsafe void LoadFromContext (global::Android.Content.Context p0)
		{
			// The descriptor (Landroid/content/Context;)V means one Context argument and no
			// result; the context is passed as the single JValue.
			if (id_loadFromContext_Landroid_content_Context_ == IntPtr.Zero)
				id_loadFromContext_Landroid_content_Context_ = JNIEnv.GetStaticMethodID (class_ref, "loadFromContext", "(Landroid/content/Context;)V");
			JValue[] __args = new JValue [1];
			__args [0] = new JValue (p0);
			JNIEnv.CallStaticVoidMethod  (class_ref, id_loadFromContext_Landroid_content_Context_, __args);
		}
	}
}
