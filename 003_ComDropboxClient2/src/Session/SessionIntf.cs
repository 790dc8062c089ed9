/*
 * Binds the Java session interface to C#. ISession declares the getters and unlink along with the
 * Java method names and signatures to use, and ISessionInvoker implements it over a Java object
 * handle. For calls from C# to Java, each property caches a method ID on the wrapped object's
 * class, invokes it through JNIEnv and takes ownership of the returned local reference. For calls
 * from Java into C#, each GetXxxHandler builds its delegate to an n_Xxx callback once; the
 * callback finds the managed ISession behind the Java handle and converts the result back to a JNI
 * value. Validate runs before the base constructor, and the class reference lives until Dispose.
 */
using System;
using System.Text;

using Android.Runtime;

namespace Com.Dropbox.Client2.Session {
	/// <summary>
	/// The third argument names ISessionInvoker, the class below that wraps Java instances of this
	/// interface.
	/// </summary>
	[Register ("com/dropbox/client2/session/Session", "", "Com.Dropbox.Client2.Session.ISessionInvoker")]
	public interface ISession : global::Android.Runtime.IJavaObject, System.IDisposable {
		string APIServer {
			[Register ("getAPIServer", "()Ljava/lang/String;", "GetGetAPIServerHandler:Com.Dropbox.Client2.Session.ISessionInvoker, Dropbox")] get;
		}


		AccessTokenPair AccessTokenPair {
			[Register ("getAccessTokenPair", "()Lcom/dropbox/client2/session/AccessTokenPair;", "GetGetAccessTokenPairHandler:Com.Dropbox.Client2.Session.ISessionInvoker, Dropbox")] get;
		}


		SessionAccessType AccessType {
			[Register ("getAccessType", "()Lcom/dropbox/client2/session/Session$AccessType;", "GetGetAccessTypeHandler:Com.Dropbox.Client2.Session.ISessionInvoker, Dropbox")] get;
		}


		AppKeyPair AppKeyPair {
			[Register ("getAppKeyPair", "()Lcom/dropbox/client2/session/AppKeyPair;", "GetGetAppKeyPairHandler:Com.Dropbox.Client2.Session.ISessionInvoker, Dropbox")] get;
		}

		string ContentServer {
			[Register ("getContentServer", "()Ljava/lang/String;", "GetGetContentServerHandler:Com.Dropbox.Client2.Session.ISessionInvoker, Dropbox")] get;
		}


		bool IsLinked {
			[Register ("isLinked", "()Z", "GetIsLinkedHandler:Com.Dropbox.Client2.Session.ISessionInvoker, Dropbox")] get;
		}

		Java.Util.Locale Locale {
			[Register ("getLocale", "()Ljava/util/Locale;", "GetGetLocaleHandler:Com.Dropbox.Client2.Session.ISessionInvoker, Dropbox")] get;
		}


		SessionProxyInfo ProxyInfo {
			[Register ("getProxyInfo", "()Lcom/dropbox/client2/session/Session$ProxyInfo;", "GetGetProxyInfoHandler:Com.Dropbox.Client2.Session.ISessionInvoker, Dropbox")] get;
		}

		string WebServer {
			[Register ("getWebServer", "()Ljava/lang/String;", "GetGetWebServerHandler:Com.Dropbox.Client2.Session.ISessionInvoker, Dropbox")] get;
		}


		[Register ("unlink", "()V", "GetUnlinkHandler:Com.Dropbox.Client2.Session.ISessionInvoker, Dropbox")]
		void Unlink ();

	}

	/// <summary>
	/// DoNotGenerateAcw=true means no Java-callable wrapper class is produced for this type; it
	/// only wraps Java objects that already exist.
	/// </summary>
	[global::Android.Runtime.Register ("com/dropbox/client2/session/Session", DoNotGenerateAcw=true)]
	internal class ISessionInvoker : Java.Lang.Object, ISession {

		/// <summary>
		/// This is resolved once, when the type is initialised, and is used only by Validate to
		/// test instances; unlike class_ref, nothing here deletes it.
		/// </summary>
		static IntPtr java_class_ref = JNIEnv.FindClass ("com/dropbox/client2/session/Session");
		/// <summary>
		/// This is a global reference to the wrapped object's runtime class, which can be an
		/// implementing class rather than Session itself. Every method ID below is looked up
		/// against it.
		/// </summary>
		IntPtr class_ref;

		/// <summary>
		/// Returns the managed wrapper for a raw handle; transfer states whether the caller's
		/// reference passes to the wrapper.
		/// </summary>
		public static ISession GetObject (IntPtr handle, JniHandleOwnership transfer)
		{
			return GetObject<ISession> (handle, transfer);
		}



		/// <summary>
		/// Runs as the argument to the base constructor, so an unsuitable handle is rejected before
		/// any wrapper state exists. The exception names the handle's class and
		/// com.dropbox.client2.session.Session.
		/// </summary>
		static IntPtr Validate (IntPtr handle)
		{
			if (!JNIEnv.IsInstanceOf (handle, java_class_ref))
				throw new InvalidCastException (String.Format ("Unable to convert instance of type '{0}' to type '{1}'.", 
						JNIEnv.GetClassNameFromInstance (handle), "com.dropbox.client2.session.Session"));
			return handle;
		}

		/// <summary>
		/// Deletes the global class reference and then zeroes it, so a second Dispose skips
		/// DeleteGlobalRef instead of deleting the same reference twice; base disposal runs last.
		/// </summary>
		protected override void Dispose (bool disposing)
		{
			if (class_ref != IntPtr.Zero)
				JNIEnv.DeleteGlobalRef (class_ref);
			class_ref = IntPtr.Zero;
			base.Dispose (disposing);
		}

		public ISessionInvoker (IntPtr handle, JniHandleOwnership transfer) : base (Validate (handle), transfer)
		{
			// GetObjectClass returns a local reference, which is valid only in the current JNI
			// frame. It is promoted to a global reference and the local one is freed straight
			// away.
			IntPtr local_ref = JNIEnv.GetObjectClass (Handle);
			class_ref = JNIEnv.NewGlobalRef (local_ref);
			JNIEnv.DeleteLocalRef (local_ref);
		}

		/// <summary>
		/// The two threshold members tell the Java.Lang.Object base which Java class and which
		/// managed type this wrapper stands for.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (ISessionInvoker); }
		}


		/// <summary>
		/// The static field keeps one wrapped delegate reachable, and every later request for the
		/// handler reuses it.
		/// </summary>
		static Delegate cb_getAPIServer;
		#pragma warning disable 0169
		/// <summary>
		/// No code here calls the GetXxxHandler methods directly. They are found by name from the
		/// Register strings on ISession, for example GetGetAPIServerHandler paired with
		/// ISessionInvoker and the Dropbox assembly.
		/// </summary>
		static Delegate GetGetAPIServerHandler ()
		{
			if (cb_getAPIServer == null)
				cb_getAPIServer = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAPIServer);
			return cb_getAPIServer;
		}

		/// <summary>
		/// Entry point when Java calls getAPIServer on a managed ISession. DoNotTransfer borrows
		/// native__this without taking ownership, and the string goes back as a new local JNI
		/// reference.
		/// </summary>
		static IntPtr n_GetAPIServer (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.Session.ISession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.ISession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.APIServer);
		}
		#pragma warning restore 0169

		/// <summary>
		/// The method ID is per instance and fetched on the first read, because class_ref is known
		/// only after construction.
		/// </summary>
		IntPtr id_getAPIServer;
		public string APIServer {
			get {
				if (id_getAPIServer == IntPtr.Zero)
					id_getAPIServer = JNIEnv.GetMethodID (class_ref, "getAPIServer", "()Ljava/lang/String;");
				// CallObjectMethod yields a local reference, and TransferLocalRef lets GetString
				// free it after copying the text.
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getAPIServer), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getAccessTokenPair;
		#pragma warning disable 0169
		static Delegate GetGetAccessTokenPairHandler ()
		{
			if (cb_getAccessTokenPair == null)
				cb_getAccessTokenPair = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAccessTokenPair);
			return cb_getAccessTokenPair;
		}

		static IntPtr n_GetAccessTokenPair (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.Session.ISession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.ISession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle turns the managed object into a local reference for the Java
			// caller; the AccessType, AppKeyPair, Locale and ProxyInfo callbacks use the same
			// pattern.
			return JNIEnv.ToLocalJniHandle (__this.AccessTokenPair);
		}
		#pragma warning restore 0169

		IntPtr id_getAccessTokenPair;
		public global::Com.Dropbox.Client2.Session.AccessTokenPair AccessTokenPair {
			get {
				if (id_getAccessTokenPair == IntPtr.Zero)
					id_getAccessTokenPair = JNIEnv.GetMethodID (class_ref, "getAccessTokenPair", "()Lcom/dropbox/client2/session/AccessTokenPair;");
				// GetObject wraps the returned Java object as the managed AccessTokenPair and
				// takes ownership of its local reference; the other object-returning getters
				// follow this shape.
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.AccessTokenPair> (JNIEnv.CallObjectMethod  (Handle, id_getAccessTokenPair), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getAccessType;
		#pragma warning disable 0169
		static Delegate GetGetAccessTypeHandler ()
		{
			if (cb_getAccessType == null)
				cb_getAccessType = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAccessType);
			return cb_getAccessType;
		}

		static IntPtr n_GetAccessType (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.Session.ISession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.ISession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.AccessType);
		}
		#pragma warning restore 0169

		IntPtr id_getAccessType;
		public global::Com.Dropbox.Client2.Session.SessionAccessType AccessType {
			get {
				if (id_getAccessType == IntPtr.Zero)
					id_getAccessType = JNIEnv.GetMethodID (class_ref, "getAccessType", "()Lcom/dropbox/client2/session/Session$AccessType;");
				// The Java type Session$AccessType is the one __TypeRegistrations maps to
				// SessionAccessType.
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.SessionAccessType> (JNIEnv.CallObjectMethod  (Handle, id_getAccessType), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getAppKeyPair;
		#pragma warning disable 0169
		static Delegate GetGetAppKeyPairHandler ()
		{
			if (cb_getAppKeyPair == null)
				cb_getAppKeyPair = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetAppKeyPair);
			return cb_getAppKeyPair;
		}

		static IntPtr n_GetAppKeyPair (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.Session.ISession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.ISession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.AppKeyPair);
		}
		#pragma warning restore 0169

		IntPtr id_getAppKeyPair;
		public global::Com.Dropbox.Client2.Session.AppKeyPair AppKeyPair {
			get {
				if (id_getAppKeyPair == IntPtr.Zero)
					id_getAppKeyPair = JNIEnv.GetMethodID (class_ref, "getAppKeyPair", "()Lcom/dropbox/client2/session/AppKeyPair;");
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.AppKeyPair> (JNIEnv.CallObjectMethod  (Handle, id_getAppKeyPair), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getContentServer;
		#pragma warning disable 0169
		static Delegate GetGetContentServerHandler ()
		{
			if (cb_getContentServer == null)
				cb_getContentServer = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetContentServer);
			return cb_getContentServer;
		}

		static IntPtr n_GetContentServer (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.Session.ISession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.ISession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ContentServer and WebServer repeat the string marshalling of APIServer in both
			// directions.
			return JNIEnv.NewString (__this.ContentServer);
		}
		#pragma warning restore 0169

		IntPtr id_getContentServer;
		public string ContentServer {
			get {
				if (id_getContentServer == IntPtr.Zero)
					id_getContentServer = JNIEnv.GetMethodID (class_ref, "getContentServer", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getContentServer), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_isLinked;
		#pragma warning disable 0169
		static Delegate GetIsLinkedHandler ()
		{
			if (cb_isLinked == null)
				cb_isLinked = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsLinked);
			return cb_isLinked;
		}

		/// <summary>
		/// A boolean crosses JNI as a primitive, so this callback returns the value without
		/// creating any reference.
		/// </summary>
		static bool n_IsLinked (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.Session.ISession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.ISession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsLinked;
		}
		#pragma warning restore 0169

		IntPtr id_isLinked;
		public bool IsLinked {
			get {
				if (id_isLinked == IntPtr.Zero)
					id_isLinked = JNIEnv.GetMethodID (class_ref, "isLinked", "()Z");
				// CallBooleanMethod returns the primitive directly, leaving no local reference to
				// release.
				return JNIEnv.CallBooleanMethod  (Handle, id_isLinked);
			}
		}

		static Delegate cb_getLocale;
		#pragma warning disable 0169
		static Delegate GetGetLocaleHandler ()
		{
			if (cb_getLocale == null)
				cb_getLocale = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetLocale);
			return cb_getLocale;
		}

		static IntPtr n_GetLocale (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.Session.ISession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.ISession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.Locale);
		}
		#pragma warning restore 0169

		IntPtr id_getLocale;
		public global::Java.Util.Locale Locale {
			get {
				if (id_getLocale == IntPtr.Zero)
					id_getLocale = JNIEnv.GetMethodID (class_ref, "getLocale", "()Ljava/util/Locale;");
				return global::Java.Lang.Object.GetObject<global::Java.Util.Locale> (JNIEnv.CallObjectMethod  (Handle, id_getLocale), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getProxyInfo;
		#pragma warning disable 0169
		static Delegate GetGetProxyInfoHandler ()
		{
			if (cb_getProxyInfo == null)
				cb_getProxyInfo = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetProxyInfo);
			return cb_getProxyInfo;
		}

		static IntPtr n_GetProxyInfo (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.Session.ISession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.ISession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.ProxyInfo);
		}
		#pragma warning restore 0169

		IntPtr id_getProxyInfo;
		/// <summary>
		/// Session$ProxyInfo comes back wrapped as SessionProxyInfo, the binding defined alongside
		/// this class.
		/// </summary>
		public global::Com.Dropbox.Client2.Session.SessionProxyInfo ProxyInfo {
			get {
				if (id_getProxyInfo == IntPtr.Zero)
					id_getProxyInfo = JNIEnv.GetMethodID (class_ref, "getProxyInfo", "()Lcom/dropbox/client2/session/Session$ProxyInfo;");
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.SessionProxyInfo> (JNIEnv.CallObjectMethod  (Handle, id_getProxyInfo), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_getWebServer;
		#pragma warning disable 0169
		static Delegate GetGetWebServerHandler ()
		{
			if (cb_getWebServer == null)
				cb_getWebServer = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetWebServer);
			return cb_getWebServer;
		}

		static IntPtr n_GetWebServer (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.Session.ISession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.ISession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.WebServer);
		}
		#pragma warning restore 0169

		IntPtr id_getWebServer;
		public string WebServer {
			get {
				if (id_getWebServer == IntPtr.Zero)
					id_getWebServer = JNIEnv.GetMethodID (class_ref, "getWebServer", "()Ljava/lang/String;");
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getWebServer), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate cb_unlink;
		#pragma warning disable 0169
		static Delegate GetUnlinkHandler ()
		{
			// unlink returns nothing, so its delegate is an Action rather than a Func.
			if (cb_unlink == null)
				cb_unlink = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_Unlink);
			return cb_unlink;
		}

		/// <summary>
		/// Forwards a Java call of unlink to the managed object's Unlink, borrowing the handle
		/// without taking ownership.
		/// </summary>
		static void n_Unlink (IntPtr jnienv, IntPtr native__this)
		{
			global::Com.Dropbox.Client2.Session.ISession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.ISession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Unlink ();
		}
		#pragma warning restore 0169

		IntPtr id_unlink;
		public void Unlink ()
		{
			// The method ID is cached on the first call, as the getters do; CallVoidMethod leaves
			// no result to convert.
			if (id_unlink == IntPtr.Zero)
				id_unlink = JNIEnv.GetMethodID (class_ref, "unlink", "()V");
			JNIEnv.CallVoidMethod  (Handle, id_unlink);
		}

	}
}
