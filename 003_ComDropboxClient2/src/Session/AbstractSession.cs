/*
 * Wraps a Java session class so that .NET code can call its methods through JNI, and so that
 * managed subclasses can override those methods and be called back from Java. Each wrapped Java
 * method has two parts. A method ID is looked up on first use and cached for outgoing calls. A
 * handler creates, once, a delegate for a static n_ callback that the runtime binds when Java
 * invokes a managed override. Every property getter, the token-pair setter and Unlink pick between
 * a virtual JNI call and a nonvirtual one by comparing GetType() with ThresholdType. A constructor
 * must give the object its Java peer first, because every member passes Handle to JNI.
 */
using System;
using Android.Runtime;


namespace Com.Dropbox.Client2.Session {
	/// <java-name>
	/// com/dropbox/client2/session/AbstractSession
	/// </java-name>
	[global::Android.Runtime.Register("com/dropbox/client2/session/AbstractSession", DoNotGenerateAcw = true)]
	public abstract class AbstractSession : global::Java.Lang.Object, global::Com.Dropbox.Client2.Session.ISession {
		/// <summary>
		/// Class reference filled in by JNIEnv.FindClass through class_ref and shared by every
		/// instance; it stays zero until class_ref is first read.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Constructor method IDs, one per signature, looked up only when an instance of exactly
		/// AbstractSession is built with that argument list; they are zero until then.
		/// </summary>
		static IntPtr id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_Lcom_dropbox_client2_session_AccessTokenPair_;
		static IntPtr id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_;
		/// <summary>
		/// Each cb_ field keeps the delegate built by its handler, so the runtime gets the same
		/// delegate on every request. Each id_ field keeps a JNI method ID that is looked up on
		/// first use and reused after that.
		/// </summary>
		static Delegate cb_getAPIServer;
		static IntPtr id_getAPIServer;
		static Delegate cb_getAccessTokenPair;
		static Delegate cb_setAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_;
		static IntPtr id_getAccessTokenPair;
		static IntPtr id_setAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_;
		static Delegate cb_getAccessType;
		static IntPtr id_getAccessType;
		static Delegate cb_getAppKeyPair;
		static IntPtr id_getAppKeyPair;
		static Delegate cb_getContentServer;
		static IntPtr id_getContentServer;
		static Delegate cb_isLinked;
		static IntPtr id_isLinked;
		static Delegate cb_getLocale;
		static IntPtr id_getLocale;
		static Delegate cb_getProxyInfo;
		static IntPtr id_getProxyInfo;
		static Delegate cb_getWebServer;
		static IntPtr id_getWebServer;
		static Delegate cb_unlink;
		static IntPtr id_unlink;

		/// <summary>
		/// Resolves the class by its JNI name on the first read, storing the handle in
		/// java_class_handle, and reuses that handle on later reads.
		/// </summary>
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass("com/dropbox/client2/session/AbstractSession", ref java_class_handle); }
		}

		/// <summary>
		/// Tells the base class which Java class this wrapper binds. The members use it as the
		/// target of nonvirtual calls when the runtime type is a subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Members compare GetType() with this value; equality means no managed subclass can have
		/// overridden the member, so an ordinary virtual JNI call is enough.
		/// </summary>
		protected override Type ThresholdType {
			get { return typeof(AbstractSession); }
		}

		/// <summary>
		/// Wraps an existing Java object reference; transfer decides whether this wrapper takes
		/// over the reference or leaves it with the caller.
		/// </summary>
		protected AbstractSession(IntPtr javaReference, JniHandleOwnership transfer)
			: base(javaReference, transfer)
		{
		}

		/// <java-name>
		/// <init>
		/// </java-name>
		[global::Android.Runtime.Register(".ctor", "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;Lcom/dropbox/client2/session/AccessTokenPair;)V", "")]
		public AbstractSession(global::Com.Dropbox.Client2.Session.AppKeyPair p0, global::Com.Dropbox.Client2.Session.SessionAccessType p1, global::Com.Dropbox.Client2.Session.AccessTokenPair p2)
			: base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The handle can already be set when Java created the object and the runtime is now
			// building its managed peer; creating a second Java object then would leave two peers
			// for one wrapper.
			if (Handle != IntPtr.Zero)
				return;

			const string signature = "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;Lcom/dropbox/client2/session/AccessTokenPair;)V";
			// For a managed subclass, the Java object is created from GetType(), so the Java side
			// is the subclass's own type and its overridden methods route back to managed code.
			// The cached constructor ID is not used here, because it belongs to AbstractSession
			// only.
			if (GetType() != typeof(AbstractSession)) {
				// StartCreateInstance allocates the object and hands back a local reference, which
				// SetHandle takes over through TransferLocalRef. FinishCreateInstance then runs
				// the Java constructor with the same signature and the same three arguments.
				SetHandle(JNIEnv.StartCreateInstance(GetType(), signature, new JValue((IJavaObject)p0), new JValue((IJavaObject)p1), new JValue((IJavaObject)p2)), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance(Handle, signature, new JValue((IJavaObject)p0), new JValue((IJavaObject)p1), new JValue((IJavaObject)p2));
				return;
			}

			// Only the exact-type path caches the constructor ID, so the lookup happens once per
			// process for this signature.
			if (id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_Lcom_dropbox_client2_session_AccessTokenPair_ == IntPtr.Zero)
				id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_Lcom_dropbox_client2_session_AccessTokenPair_ = JNIEnv.GetMethodID(class_ref, "<init>", signature);
			SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_Lcom_dropbox_client2_session_AccessTokenPair_, new JValue((IJavaObject)p0), new JValue((IJavaObject)p1), new JValue((IJavaObject)p2)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_Lcom_dropbox_client2_session_AccessTokenPair_, new JValue((IJavaObject)p0), new JValue((IJavaObject)p1), new JValue((IJavaObject)p2));
		}

		/// <java-name>
		/// <init>
		/// </java-name>
		[global::Android.Runtime.Register(".ctor", "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;)V", "")]
		public AbstractSession(global::Com.Dropbox.Client2.Session.AppKeyPair p0, global::Com.Dropbox.Client2.Session.SessionAccessType p1)
			: base(IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early exit as the three-argument constructor; an object that already has a
			// handle keeps its existing Java peer.
			if (Handle != IntPtr.Zero)
				return;

			const string signature = "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;)V";
			// Mirrors the three-argument constructor without the token pair, including the split
			// between the subclass path and the cached-ID path.
			if (GetType() != typeof(AbstractSession)) {
				SetHandle(JNIEnv.StartCreateInstance(GetType(), signature, new JValue((IJavaObject)p0), new JValue((IJavaObject)p1)), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance(Handle, signature, new JValue((IJavaObject)p0), new JValue((IJavaObject)p1));
				return;
			}

			if (id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_ == IntPtr.Zero)
				id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_ = JNIEnv.GetMethodID(class_ref, "<init>", signature);
			SetHandle(JNIEnv.StartCreateInstance(class_ref, id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_, new JValue((IJavaObject)p0), new JValue((IJavaObject)p1)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance(Handle, class_ref, id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_, new JValue((IJavaObject)p0), new JValue((IJavaObject)p1));
		}

		/// <summary>
		/// The Register attribute on APIServer names this handler. When a subclass overrides the
		/// getter, the runtime calls the handler to obtain the native-method delegate, and the
		/// delegate is created only on the first call.
		/// </summary>
		static Delegate GetGetAPIServerHandler()
		{
			if (cb_getAPIServer == null)
				cb_getAPIServer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetAPIServer);
			return cb_getAPIServer;
		}

		/// <summary>
		/// Runs when Java calls getAPIServer on an object backed by a managed subclass. GetObject
		/// with DoNotTransfer finds the managed peer without taking the caller's reference, and
		/// NewString turns the managed result into a Java string for the return value.
		/// </summary>
		static IntPtr n_GetAPIServer(IntPtr jnienv, IntPtr native__this)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString(__this.APIServer);
		}

		/// <java-name>
		/// getAPIServer
		/// </java-name>
		public virtual string APIServer {
			// Binds this getter to the Java method and its JNI signature, and names the handler
			// the runtime uses to route Java calls to an override.
			[global::Android.Runtime.Register("getAPIServer", "()Ljava/lang/String;", "GetGetAPIServerHandler")]
			get {
				if (id_getAPIServer == IntPtr.Zero)
					id_getAPIServer = JNIEnv.GetMethodID(class_ref, "getAPIServer", "()Ljava/lang/String;");
				// An exact type takes the virtual call. A subclass gets a nonvirtual call to the
				// Java implementation instead, so an override that calls base.APIServer reaches
				// Java code rather than re-entering itself through the Java subclass. The method
				// ID on that path is looked up again on every call. GetString with
				// TransferLocalRef converts the result and takes over the local reference.
				if (GetType() == ThresholdType)
					return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getAPIServer), JniHandleOwnership.TransferLocalRef);
				return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getAPIServer", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetAccessTokenPairHandler()
		{
			if (cb_getAccessTokenPair == null)
				cb_getAccessTokenPair = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetAccessTokenPair);
			return cb_getAccessTokenPair;
		}

		/// <summary>
		/// Java-to-managed callback for the token-pair getter; the managed result goes back to Java
		/// as a new local reference to its Java peer.
		/// </summary>
		static IntPtr n_GetAccessTokenPair(IntPtr jnienv, IntPtr native__this)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle((IJavaObject)__this.AccessTokenPair);
		}

		static Delegate GetSetAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_Handler()
		{
			if (cb_setAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_ == null)
				cb_setAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_ = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr, IntPtr>)n_SetAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_);
			return cb_setAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_;
		}

		/// <summary>
		/// Callback for Java's setter. Neither the receiver nor the argument reference is taken
		/// over (DoNotTransfer), because both belong to the calling Java frame.
		/// </summary>
		static void n_SetAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_(IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Com.Dropbox.Client2.Session.AccessTokenPair p0 = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.AccessTokenPair>(native_p0, JniHandleOwnership.DoNotTransfer);
			__this.AccessTokenPair = p0;
		}

		/// <java-name>
		/// getAccessTokenPair
		/// </java-name>
		public virtual global::Com.Dropbox.Client2.Session.AccessTokenPair AccessTokenPair {
			[global::Android.Runtime.Register("getAccessTokenPair", "()Lcom/dropbox/client2/session/AccessTokenPair;", "GetGetAccessTokenPairHandler")]
			get {
				if (id_getAccessTokenPair == IntPtr.Zero)
					id_getAccessTokenPair = JNIEnv.GetMethodID(class_ref, "getAccessTokenPair", "()Lcom/dropbox/client2/session/AccessTokenPair;");
				// GetObject with TransferLocalRef takes over the reference returned by the call
				// and gives back a managed wrapper for that Java object.
				if (GetType() == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.AccessTokenPair>(JNIEnv.CallObjectMethod(Handle, id_getAccessTokenPair), JniHandleOwnership.TransferLocalRef);
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.AccessTokenPair>(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getAccessTokenPair", "()Lcom/dropbox/client2/session/AccessTokenPair;")), JniHandleOwnership.TransferLocalRef);
			}
			[global::Android.Runtime.Register("setAccessTokenPair", "(Lcom/dropbox/client2/session/AccessTokenPair;)V", "GetSetAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_Handler")]
			set {
				if (id_setAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_ == IntPtr.Zero)
					id_setAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_ = JNIEnv.GetMethodID(class_ref, "setAccessTokenPair", "(Lcom/dropbox/client2/session/AccessTokenPair;)V");
				// The setter follows the same dispatch rule as the getters. The value is passed as
				// a JValue built from its Java peer, so it has to be a Java-backed object.
				if (GetType() == ThresholdType)
					JNIEnv.CallVoidMethod(Handle, id_setAccessTokenPair_Lcom_dropbox_client2_session_AccessTokenPair_, new JValue((IJavaObject)value));
				else
					JNIEnv.CallNonvirtualVoidMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "setAccessTokenPair", "(Lcom/dropbox/client2/session/AccessTokenPair;)V"), new JValue((IJavaObject)value));
			}
		}

		static Delegate GetGetAccessTypeHandler()
		{
			if (cb_getAccessType == null)
				cb_getAccessType = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetAccessType);
			return cb_getAccessType;
		}

		/// <summary>
		/// Turns the managed AccessType result into a local JNI reference for the Java caller.
		/// </summary>
		static IntPtr n_GetAccessType(IntPtr jnienv, IntPtr native__this)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle((IJavaObject)__this.AccessType);
		}

		/// <java-name>
		/// getAccessType
		/// </java-name>
		public virtual global::Com.Dropbox.Client2.Session.SessionAccessType AccessType {
			[global::Android.Runtime.Register("getAccessType", "()Lcom/dropbox/client2/session/Session$AccessType;", "GetGetAccessTypeHandler")]
			get {
				if (id_getAccessType == IntPtr.Zero)
					id_getAccessType = JNIEnv.GetMethodID(class_ref, "getAccessType", "()Lcom/dropbox/client2/session/Session$AccessType;");
				// Virtual call for an exact AbstractSession. Otherwise a nonvirtual call to the
				// Java implementation, for the same reason as in APIServer.
				if (GetType() == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.SessionAccessType>(JNIEnv.CallObjectMethod(Handle, id_getAccessType), JniHandleOwnership.TransferLocalRef);
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.SessionAccessType>(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getAccessType", "()Lcom/dropbox/client2/session/Session$AccessType;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetAppKeyPairHandler()
		{
			if (cb_getAppKeyPair == null)
				cb_getAppKeyPair = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetAppKeyPair);
			return cb_getAppKeyPair;
		}

		/// <summary>
		/// Callback for getAppKeyPair. Like the other object-returning callbacks, it gives Java a
		/// local reference to the managed result's Java peer.
		/// </summary>
		static IntPtr n_GetAppKeyPair(IntPtr jnienv, IntPtr native__this)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle((IJavaObject)__this.AppKeyPair);
		}

		/// <java-name>
		/// getAppKeyPair
		/// </java-name>
		public virtual global::Com.Dropbox.Client2.Session.AppKeyPair AppKeyPair {
			[global::Android.Runtime.Register("getAppKeyPair", "()Lcom/dropbox/client2/session/AppKeyPair;", "GetGetAppKeyPairHandler")]
			get {
				if (id_getAppKeyPair == IntPtr.Zero)
					id_getAppKeyPair = JNIEnv.GetMethodID(class_ref, "getAppKeyPair", "()Lcom/dropbox/client2/session/AppKeyPair;");
				// The key pair is read from the Java object on each access; this wrapper keeps no
				// managed copy.
				if (GetType() == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.AppKeyPair>(JNIEnv.CallObjectMethod(Handle, id_getAppKeyPair), JniHandleOwnership.TransferLocalRef);
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.AppKeyPair>(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getAppKeyPair", "()Lcom/dropbox/client2/session/AppKeyPair;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetContentServerHandler()
		{
			if (cb_getContentServer == null)
				cb_getContentServer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetContentServer);
			return cb_getContentServer;
		}

		/// <summary>
		/// Callback for getContentServer; a new Java string is created from the managed result on
		/// every call.
		/// </summary>
		static IntPtr n_GetContentServer(IntPtr jnienv, IntPtr native__this)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString(__this.ContentServer);
		}

		/// <java-name>
		/// getContentServer
		/// </java-name>
		public virtual string ContentServer {
			[global::Android.Runtime.Register("getContentServer", "()Ljava/lang/String;", "GetGetContentServerHandler")]
			get {
				if (id_getContentServer == IntPtr.Zero)
					id_getContentServer = JNIEnv.GetMethodID(class_ref, "getContentServer", "()Ljava/lang/String;");
				// Same string conversion and dispatch as APIServer; the subclass path repeats the
				// method ID lookup on every call.
				if (GetType() == ThresholdType)
					return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getContentServer), JniHandleOwnership.TransferLocalRef);
				return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getContentServer", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetIsLinkedHandler()
		{
			if (cb_isLinked == null)
				cb_isLinked = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, bool>)n_IsLinked);
			return cb_isLinked;
		}

		/// <summary>
		/// Returns the managed bool directly, with no reference handling, since a JNI boolean is a
		/// primitive.
		/// </summary>
		static bool n_IsLinked(IntPtr jnienv, IntPtr native__this)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsLinked;
		}

		/// <java-name>
		/// isLinked
		/// </java-name>
		public virtual bool IsLinked {
			[global::Android.Runtime.Register("isLinked", "()Z", "GetIsLinkedHandler")]
			get {
				if (id_isLinked == IntPtr.Zero)
					id_isLinked = JNIEnv.GetMethodID(class_ref, "isLinked", "()Z");
				// CallBooleanMethod returns a primitive, so there is no local reference to take
				// over, unlike the object-returning getters.
				if (GetType() == ThresholdType)
					return JNIEnv.CallBooleanMethod(Handle, id_isLinked);
				return JNIEnv.CallNonvirtualBooleanMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "isLinked", "()Z"));
			}
		}

		static Delegate GetGetLocaleHandler()
		{
			if (cb_getLocale == null)
				cb_getLocale = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetLocale);
			return cb_getLocale;
		}

		/// <summary>
		/// Callback for getLocale; the managed Locale goes back to Java as a local reference to its
		/// Java peer.
		/// </summary>
		static IntPtr n_GetLocale(IntPtr jnienv, IntPtr native__this)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle((IJavaObject)__this.Locale);
		}

		/// <java-name>
		/// getLocale
		/// </java-name>
		public virtual global::Java.Util.Locale Locale {
			[global::Android.Runtime.Register("getLocale", "()Ljava/util/Locale;", "GetGetLocaleHandler")]
			get {
				if (id_getLocale == IntPtr.Zero)
					id_getLocale = JNIEnv.GetMethodID(class_ref, "getLocale", "()Ljava/util/Locale;");
				// The Java Locale comes back wrapped as a managed Java.Util.Locale through
				// GetObject, which takes over the returned local reference.
				if (GetType() == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Java.Util.Locale>(JNIEnv.CallObjectMethod(Handle, id_getLocale), JniHandleOwnership.TransferLocalRef);
				return global::Java.Lang.Object.GetObject<global::Java.Util.Locale>(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getLocale", "()Ljava/util/Locale;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetProxyInfoHandler()
		{
			if (cb_getProxyInfo == null)
				cb_getProxyInfo = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetProxyInfo);
			return cb_getProxyInfo;
		}

		/// <summary>
		/// Callback for getProxyInfo; the managed result's Java peer is handed back as a local
		/// reference.
		/// </summary>
		static IntPtr n_GetProxyInfo(IntPtr jnienv, IntPtr native__this)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle((IJavaObject)__this.ProxyInfo);
		}

		/// <java-name>
		/// getProxyInfo
		/// </java-name>
		public virtual global::Com.Dropbox.Client2.Session.SessionProxyInfo ProxyInfo {
			[global::Android.Runtime.Register("getProxyInfo", "()Lcom/dropbox/client2/session/Session$ProxyInfo;", "GetGetProxyInfoHandler")]
			get {
				if (id_getProxyInfo == IntPtr.Zero)
					id_getProxyInfo = JNIEnv.GetMethodID(class_ref, "getProxyInfo", "()Lcom/dropbox/client2/session/Session$ProxyInfo;");
				// Same dispatch as the other object getters; the result is wrapped as
				// SessionProxyInfo.
				if (GetType() == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.SessionProxyInfo>(JNIEnv.CallObjectMethod(Handle, id_getProxyInfo), JniHandleOwnership.TransferLocalRef);
				return global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Session.SessionProxyInfo>(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getProxyInfo", "()Lcom/dropbox/client2/session/Session$ProxyInfo;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetGetWebServerHandler()
		{
			if (cb_getWebServer == null)
				cb_getWebServer = JNINativeWrapper.CreateDelegate((Func<IntPtr, IntPtr, IntPtr>)n_GetWebServer);
			return cb_getWebServer;
		}

		/// <summary>
		/// Callback for getWebServer; builds a new Java string from the managed override's value.
		/// </summary>
		static IntPtr n_GetWebServer(IntPtr jnienv, IntPtr native__this)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString(__this.WebServer);
		}

		/// <java-name>
		/// getWebServer
		/// </java-name>
		public virtual string WebServer {
			[global::Android.Runtime.Register("getWebServer", "()Ljava/lang/String;", "GetGetWebServerHandler")]
			get {
				if (id_getWebServer == IntPtr.Zero)
					id_getWebServer = JNIEnv.GetMethodID(class_ref, "getWebServer", "()Ljava/lang/String;");
				// Same pattern as APIServer and ContentServer: virtual call for an exact type,
				// nonvirtual call for a subclass.
				if (GetType() == ThresholdType)
					return JNIEnv.GetString(JNIEnv.CallObjectMethod(Handle, id_getWebServer), JniHandleOwnership.TransferLocalRef);
				return JNIEnv.GetString(JNIEnv.CallNonvirtualObjectMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "getWebServer", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		static Delegate GetUnlinkHandler()
		{
			if (cb_unlink == null)
				cb_unlink = JNINativeWrapper.CreateDelegate((Action<IntPtr, IntPtr>)n_Unlink);
			return cb_unlink;
		}

		/// <summary>
		/// Runs when Java calls unlink on a managed-subclass instance and forwards the call to the
		/// managed Unlink, which may be overridden.
		/// </summary>
		static void n_Unlink(IntPtr jnienv, IntPtr native__this)
		{
			AbstractSession __this = global::Java.Lang.Object.GetObject<AbstractSession>(jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.Unlink();
		}

		/// <java-name>
		/// unlink
		/// </java-name>
		[global::Android.Runtime.Register("unlink", "()V", "GetUnlinkHandler")]
		public virtual void Unlink()
		{
			// The method ID is cached on first use. Then the same exact-type test as the
			// properties chooses a virtual or a nonvirtual void call, so a subclass override
			// calling base.Unlink runs the Java implementation.
			if (id_unlink == IntPtr.Zero)
				id_unlink = JNIEnv.GetMethodID(class_ref, "unlink", "()V");
			if (GetType() == ThresholdType)
				JNIEnv.CallVoidMethod(Handle, id_unlink);
			else
				JNIEnv.CallNonvirtualVoidMethod(Handle, ThresholdClass, JNIEnv.GetMethodID(ThresholdClass, "unlink", "()V"));
		}
	}
}
