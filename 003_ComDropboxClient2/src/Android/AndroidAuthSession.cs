/*
 * Wraps a Java authentication-session class through JNI so managed code can create sessions and
 * call three of its methods, and so Java can call back into managed overrides of them. The Java
 * class handle and the method IDs are looked up on first use and cached in static fields for later
 * calls. Each public method calls the Java method virtually when the object is exactly this type.
 * For a managed subclass it makes a non-virtual call on the threshold class instead, so a managed
 * override that calls the base does not loop back into itself. Each Get...Handler method and n_
 * callback form the reverse path: Java invokes the cached delegate, which finds the managed
 * wrapper for the Java object and forwards to the virtual method.
 */
using System;
using Android.Runtime;
using Com.Dropbox.Client2.Session;


namespace Com.Dropbox.Client2.Android
{
	// Metadata.xml XPath class reference: path="/api/package[@name='com.dropbox.client2.android']/class[@name='AndroidAuthSession']"
	[global::Android.Runtime.Register ("com/dropbox/client2/android/AndroidAuthSession", DoNotGenerateAcw=true)]
	public class AndroidAuthSession : global::Com.Dropbox.Client2.Session.AbstractSession {
		/// <summary>
		/// Cached Java class handle, passed by ref to FindClass in class_ref so the lookup can
		/// store the handle for later calls.
		/// </summary>
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("com/dropbox/client2/android/AndroidAuthSession", ref java_class_handle);
			}
		}

		/// <summary>
		/// The threshold class and type are compared with GetType() in every method below to choose
		/// between a virtual and a non-virtual Java call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (AndroidAuthSession); }
		}

		/// <summary>
		/// Used when wrapping a Java object that already exists; transfer decides whether this
		/// wrapper takes over the given reference.
		/// </summary>
		protected AndroidAuthSession (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.dropbox.client2.android']/class[@name='AndroidAuthSession']/constructor[@name='AndroidAuthSession' and count(parameter)=2 and parameter[1][@type='com.dropbox.client2.session.AppKeyPair'] and parameter[2][@type='com.dropbox.client2.session.Session.AccessType']]"
		[Register (".ctor", "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;)V", "")]
		public unsafe AndroidAuthSession (global::Com.Dropbox.Client2.Session.AppKeyPair p0, global::Com.Dropbox.Client2.Session.SessionAccessType p1) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// The base is given IntPtr.Zero, so a non-zero handle means a Java peer is already
			// attached and a second Java instance must not be created.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass needs its own Java type created, so the instance is built from
			// the subclass type and the constructor signature rather than from the cached class
			// and method ID.
			if (((object) this).GetType () != typeof (AndroidAuthSession)) {
				// The handle is set between the start and finish steps, so the finishing
				// constructor call runs on this wrapper's Java object.
				SetHandle (JNIEnv.StartCreateInstance (((object) this).GetType (), "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;)V", new JValue (p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;)V", new JValue (p0), new JValue (p1));
				return;
			}


			// Zero means the constructor's method ID has not been looked up yet; once found it is
			// reused by every later construction.
			if (id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_ == IntPtr.Zero)
				id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;)V");
			// TransferLocalRef lets the wrapper take over the local reference returned by the
			// creation call.
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_, new JValue (p0), new JValue (p1)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_, new JValue (p0), new JValue (p1));
		}

		static IntPtr id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_Lcom_dropbox_client2_session_AccessTokenPair_;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.dropbox.client2.android']/class[@name='AndroidAuthSession']/constructor[@name='AndroidAuthSession' and count(parameter)=3 and parameter[1][@type='com.dropbox.client2.session.AppKeyPair'] and parameter[2][@type='com.dropbox.client2.session.Session.AccessType'] and parameter[3][@type='com.dropbox.client2.session.AccessTokenPair']]"
		[Register (".ctor", "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;Lcom/dropbox/client2/session/AccessTokenPair;)V", "")]
		public unsafe AndroidAuthSession (global::Com.Dropbox.Client2.Session.AppKeyPair p0, global::Com.Dropbox.Client2.Session.SessionAccessType p1, global::Com.Dropbox.Client2.Session.AccessTokenPair p2) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// Same early return as the two-argument constructor; this overload also passes an
			// AccessTokenPair to the Java constructor.
			if (Handle != IntPtr.Zero)
				return;

			// Subclass path as in the two-argument constructor, using the three-parameter
			// signature.
			if (((object) this).GetType () != typeof (AndroidAuthSession)) {
				SetHandle (JNIEnv.StartCreateInstance (((object) this).GetType (), "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;Lcom/dropbox/client2/session/AccessTokenPair;)V", new JValue (p0), new JValue (p1), new JValue (p2)), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;Lcom/dropbox/client2/session/AccessTokenPair;)V", new JValue (p0), new JValue (p1), new JValue (p2));
				return;
			}


			// Separate cache from the two-argument constructor because the signatures differ, so
			// each needs its own method ID.
			if (id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_Lcom_dropbox_client2_session_AccessTokenPair_ == IntPtr.Zero)
				id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_Lcom_dropbox_client2_session_AccessTokenPair_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/dropbox/client2/session/AppKeyPair;Lcom/dropbox/client2/session/Session$AccessType;Lcom/dropbox/client2/session/AccessTokenPair;)V");
			// Local reference ownership moves to the wrapper here as well.
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_Lcom_dropbox_client2_session_AccessTokenPair_, new JValue (p0), new JValue (p1), new JValue (p2)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_dropbox_client2_session_AppKeyPair_Lcom_dropbox_client2_session_Session_AccessType_Lcom_dropbox_client2_session_AccessTokenPair_, new JValue (p0), new JValue (p1), new JValue (p2));
		}

		/// <summary>
		/// Delegate that Java calls for authenticationSuccessful, built once and then reused.
		/// </summary>
		static Delegate cb_authenticationSuccessful;
#pragma warning disable 0169
		/// <summary>
		/// Named in the Register attribute on AuthenticationSuccessful; it builds the delegate on
		/// the first request and returns the same one afterwards.
		/// </summary>
		static Delegate GetAuthenticationSuccessfulHandler ()
		{
			if (cb_authenticationSuccessful == null)
				cb_authenticationSuccessful = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_AuthenticationSuccessful);
			return cb_authenticationSuccessful;
		}

		static bool n_AuthenticationSuccessful (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer because the caller still owns the reference to the Java object; only
			// the managed wrapper is looked up.
			global::Com.Dropbox.Client2.Android.AndroidAuthSession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Android.AndroidAuthSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Calls the virtual method, so a managed override runs when one exists.
			return __this.AuthenticationSuccessful ();
		}
#pragma warning restore 0169

		static IntPtr id_authenticationSuccessful;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2.android']/class[@name='AndroidAuthSession']/method[@name='authenticationSuccessful' and count(parameter)=0]"
		[Register ("authenticationSuccessful", "()Z", "GetAuthenticationSuccessfulHandler")]
		public virtual bool AuthenticationSuccessful ()
		{
			// The method ID is looked up once on class_ref and cached.
			if (id_authenticationSuccessful == IntPtr.Zero)
				id_authenticationSuccessful = JNIEnv.GetMethodID (class_ref, "authenticationSuccessful", "()Z");
			// Exact type gives a normal virtual call. A subclass gets a non-virtual call to the
			// Java implementation, whose method ID is looked up again on every such call.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_authenticationSuccessful);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "authenticationSuccessful", "()Z"));
		}

		/// <summary>
		/// Delegate for Java calls to finishAuthentication, created once by the handler below.
		/// </summary>
		static Delegate cb_finishAuthentication;
#pragma warning disable 0169
		static Delegate GetFinishAuthenticationHandler ()
		{
			if (cb_finishAuthentication == null)
				cb_finishAuthentication = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_FinishAuthentication);
			return cb_finishAuthentication;
		}

		static IntPtr n_FinishAuthentication (IntPtr jnienv, IntPtr native__this)
		{
			// Finds the wrapper without taking ownership of the caller's reference.
			global::Com.Dropbox.Client2.Android.AndroidAuthSession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Android.AndroidAuthSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed result is turned into a new Java string reference that is returned to
			// Java.
			return JNIEnv.NewString (__this.FinishAuthentication ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for finishAuthentication; zero until the first call.
		/// </summary>
		static IntPtr id_finishAuthentication;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2.android']/class[@name='AndroidAuthSession']/method[@name='finishAuthentication' and count(parameter)=0]"
		[Register ("finishAuthentication", "()Ljava/lang/String;", "GetFinishAuthenticationHandler")]
		public virtual string FinishAuthentication ()
		{
			if (id_finishAuthentication == IntPtr.Zero)
				id_finishAuthentication = JNIEnv.GetMethodID (class_ref, "finishAuthentication", "()Ljava/lang/String;");
			// Same dispatch choice as AuthenticationSuccessful. In both branches GetString takes
			// over the returned local reference and converts it to a managed string.
			if (GetType () == ThresholdType)
				return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_finishAuthentication), JniHandleOwnership.TransferLocalRef);
			else
				return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "finishAuthentication", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Delegate for Java calls to startAuthentication taking a Context, created once.
		/// </summary>
		static Delegate cb_startAuthentication_Landroid_content_Context_;
#pragma warning disable 0169
		static Delegate GetStartAuthentication_Landroid_content_Context_Handler ()
		{
			if (cb_startAuthentication_Landroid_content_Context_ == null)
				cb_startAuthentication_Landroid_content_Context_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_StartAuthentication_Landroid_content_Context_);
			return cb_startAuthentication_Landroid_content_Context_;
		}

		static void n_StartAuthentication_Landroid_content_Context_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Com.Dropbox.Client2.Android.AndroidAuthSession __this = global::Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.Android.AndroidAuthSession> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Context argument is wrapped without taking ownership, just like the session
			// object.
			global::Android.Content.Context p0 = global::Java.Lang.Object.GetObject<global::Android.Content.Context> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Forwards to the virtual method so a managed override receives the call.
			__this.StartAuthentication (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached method ID for startAuthentication(Context); zero until first use.
		/// </summary>
		static IntPtr id_startAuthentication_Landroid_content_Context_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2.android']/class[@name='AndroidAuthSession']/method[@name='startAuthentication' and count(parameter)=1 and parameter[1][@type='android.content.Context']]"
		[Register ("startAuthentication", "(Landroid/content/Context;)V", "GetStartAuthentication_Landroid_content_Context_Handler")]
		public virtual unsafe void StartAuthentication (global::Android.Content.Context p0)
		{
			if (id_startAuthentication_Landroid_content_Context_ == IntPtr.Zero)
				id_startAuthentication_Landroid_content_Context_ = JNIEnv.GetMethodID (class_ref, "startAuthentication", "(Landroid/content/Context;)V");
			// The Context is passed to Java as a JValue in both branches; the non-virtual branch
			// looks up the method ID on the threshold class on each call.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_startAuthentication_Landroid_content_Context_, new JValue (p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "startAuthentication", "(Landroid/content/Context;)V"), new JValue (p0));
		}

	}
}
