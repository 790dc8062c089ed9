/*
 * Binds the Java class net/hockeyapp/android/CrashManagerListener to a .NET abstract class, so
 * that C# code can subclass it and Java can call the subclass's overrides. Each Java method is
 * bound in two directions. A public virtual member calls into Java through JNI, and a static n_
 * callback, handed out by a cached-delegate getter named in the Register attribute, lets Java
 * reach a managed override. The JNI class reference and method IDs are kept in static fields and
 * looked up on first use. Each virtual member compares GetType() with ThresholdType to decide
 * between a virtual and a nonvirtual Java call.
 */
using System;
using Android.Runtime;

namespace Net.Hockeyapp.Android
{
	// Metadata.xml XPath class reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']"
	[global::Android.Runtime.Register ("net/hockeyapp/android/CrashManagerListener", DoNotGenerateAcw=true)]
	public abstract partial class CrashManagerListener : StringListener {
		/// <summary>
		/// Cache for the Java class reference, filled through the ref argument of JNIEnv.FindClass;
		/// 'new' hides the field of the same name inherited from StringListener, so this class
		/// resolves its own Java class.
		/// </summary>
		internal static new IntPtr java_class_handle;
		internal static new IntPtr class_ref {
			get {
				// The first call looks the class up and stores it in java_class_handle; later
				// calls reuse the cached handle.
				return JNIEnv.FindClass ("net/hockeyapp/android/CrashManagerListener", ref java_class_handle);
			}
		}

		/// <summary>
		/// The Java class whose method bodies run when a managed subclass calls a base member; used
		/// as the target of every nonvirtual call below.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Compared with GetType() in each member: only an exact match means no managed subclass
		/// sits between the caller and the Java implementation.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (CrashManagerListener); }
		}

		/// <summary>
		/// Wraps an existing Java object; 'transfer' says whether this wrapper takes over the JNI
		/// reference it is given.
		/// </summary>
		protected CrashManagerListener (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer) {}

		static IntPtr id_ctor;
		// Metadata.xml XPath constructor reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/constructor[@name='CrashManagerListener' and count(parameter)=0]"
		[Register (".ctor", "()V", "")]
		public CrashManagerListener () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means the base constructor has already bound this object to a Java
			// instance, for example one created from the Java side, so a second Java object must
			// not be made.
			if (Handle != IntPtr.Zero)
				return;

			try {
				// The C# class is abstract, so GetType() here is the type of the subclass being
				// built, and this branch creates a Java object of that subclass's own Java type
				// through its no-argument constructor signature.
				if (GetType () != typeof (CrashManagerListener)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V", new JValue[0]),
							JniHandleOwnership.TransferLocalRef);
					// Allocation and the constructor call are split, with SetHandle between them,
					// so the managed object is already tied to the Java object when the Java
					// constructor runs.
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}
				// The constructor method ID is looked up once and cached for later instances.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Holds the delegate Java invokes for getContact. It is created once and reused so the
		/// same callback object is always handed out; warning 0169 is silenced because these
		/// members are reached only by the name given in the Register attribute.
		/// </summary>
		static Delegate cb_getContact;
#pragma warning disable 0169
		static Delegate GetGetContactHandler ()
		{
			if (cb_getContact == null)
				cb_getContact = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetContact);
			return cb_getContact;
		}

		/// <summary>
		/// Entry point when Java calls getContact on an object whose managed class overrides
		/// Contact. GetObject finds the managed peer of native__this without taking ownership of
		/// that reference (DoNotTransfer), and the C# string is returned to Java as a new Java
		/// string.
		/// </summary>
		static IntPtr n_GetContact (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Contact);
		}
#pragma warning restore 0169

		static IntPtr id_getContact;
		/// <summary>
		/// Reading Contact from C# calls the Java getContact and converts the returned Java string
		/// to a C# string.
		/// </summary>
		public virtual string Contact {
			// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='getContact' and count(parameter)=0]"
			[Register ("getContact", "()Ljava/lang/String;", "GetGetContactHandler")]
			get {
				// Method ID resolved against class_ref on the first read and cached for all later
				// reads.
				if (id_getContact == IntPtr.Zero)
					id_getContact = JNIEnv.GetMethodID (class_ref, "getContact", "()Ljava/lang/String;");
				// Worked case: a subclass MyListener overrides Contact and calls base.Contact.
				// GetType() is MyListener, not ThresholdType, so the else branch runs Java's own
				// getContact nonvirtually. A virtual call would dispatch to the override on the
				// Java side, back through n_GetContact into MyListener.Contact, and loop.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getContact), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getContact", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Callback delegate for getDescription, built once on first request in the same way as
		/// cb_getContact.
		/// </summary>
		static Delegate cb_getDescription;
#pragma warning disable 0169
		static Delegate GetGetDescriptionHandler ()
		{
			if (cb_getDescription == null)
				cb_getDescription = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetDescription);
			return cb_getDescription;
		}

		static IntPtr n_GetDescription (IntPtr jnienv, IntPtr native__this)
		{
			// Resolves the managed peer without owning the reference, then returns Description as
			// a new Java string.
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.Description);
		}
#pragma warning restore 0169

		static IntPtr id_getDescription;
		/// <summary>
		/// Same two-way pattern as Contact, bound to the Java method getDescription.
		/// </summary>
		public virtual string Description {
			// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='getDescription' and count(parameter)=0]"
			[Register ("getDescription", "()Ljava/lang/String;", "GetGetDescriptionHandler")]
			get {
				if (id_getDescription == IntPtr.Zero)
					id_getDescription = JNIEnv.GetMethodID (class_ref, "getDescription", "()Ljava/lang/String;");
				// Exact type match: a plain virtual JNI call. Subclass: a nonvirtual call to the
				// Java base implementation, which avoids re-entering the managed override.
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getDescription), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getDescription", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Callback delegate for getUserID, created lazily and kept for reuse.
		/// </summary>
		static Delegate cb_getUserID;
#pragma warning disable 0169
		static Delegate GetGetUserIDHandler ()
		{
			if (cb_getUserID == null)
				cb_getUserID = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetUserID);
			return cb_getUserID;
		}

		static IntPtr n_GetUserID (IntPtr jnienv, IntPtr native__this)
		{
			// Runs when Java calls getUserID on a managed subclass; the managed value goes back to
			// Java as a new Java string.
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewString (__this.UserID);
		}
#pragma warning restore 0169

		static IntPtr id_getUserID;
		/// <summary>
		/// Reads the user ID from Java's getUserID, dispatched as described for Contact.
		/// </summary>
		public virtual string UserID {
			// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='getUserID' and count(parameter)=0]"
			[Register ("getUserID", "()Ljava/lang/String;", "GetGetUserIDHandler")]
			get {
				// The ID is cached after the first lookup; the signature "()Ljava/lang/String;"
				// must match the Java method exactly or the lookup fails.
				if (id_getUserID == IntPtr.Zero)
					id_getUserID = JNIEnv.GetMethodID (class_ref, "getUserID", "()Ljava/lang/String;");
				if (GetType () == ThresholdType)
					return JNIEnv.GetString (JNIEnv.CallObjectMethod  (Handle, id_getUserID), JniHandleOwnership.TransferLocalRef);
				else
					return JNIEnv.GetString (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getUserID", "()Ljava/lang/String;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// First of the boolean callbacks: its delegate type is Func&lt;IntPtr, IntPtr, bool&gt;,
		/// so the result crosses to Java as a boolean with no string conversion.
		/// </summary>
		static Delegate cb_ignoreDefaultHandler;
#pragma warning disable 0169
		static Delegate GetIgnoreDefaultHandlerHandler ()
		{
			if (cb_ignoreDefaultHandler == null)
				cb_ignoreDefaultHandler = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IgnoreDefaultHandler);
			return cb_ignoreDefaultHandler;
		}

		static bool n_IgnoreDefaultHandler (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Returns the managed override's answer directly to the Java caller.
			return __this.IgnoreDefaultHandler ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for ignoreDefaultHandler, whose JNI signature "()Z" is a no-argument method
		/// returning boolean.
		/// </summary>
		static IntPtr id_ignoreDefaultHandler;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='ignoreDefaultHandler' and count(parameter)=0]"
		[Register ("ignoreDefaultHandler", "()Z", "GetIgnoreDefaultHandlerHandler")]
		public virtual bool IgnoreDefaultHandler ()
		{
			if (id_ignoreDefaultHandler == IntPtr.Zero)
				id_ignoreDefaultHandler = JNIEnv.GetMethodID (class_ref, "ignoreDefaultHandler", "()Z");
			// CallBooleanMethod returns a C# bool directly, so, unlike the string members, there
			// is no reference to release.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_ignoreDefaultHandler);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "ignoreDefaultHandler", "()Z"));
		}

		/// <summary>
		/// Delegate for includeDeviceData, built on first request and reused afterwards.
		/// </summary>
		static Delegate cb_includeDeviceData;
#pragma warning disable 0169
		static Delegate GetIncludeDeviceDataHandler ()
		{
			if (cb_includeDeviceData == null)
				cb_includeDeviceData = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IncludeDeviceData);
			return cb_includeDeviceData;
		}

		static bool n_IncludeDeviceData (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Hands the managed override's result for includeDeviceData back to Java.
			return __this.IncludeDeviceData ();
		}
#pragma warning restore 0169

		static IntPtr id_includeDeviceData;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='includeDeviceData' and count(parameter)=0]"
		[Register ("includeDeviceData", "()Z", "GetIncludeDeviceDataHandler")]
		public virtual bool IncludeDeviceData ()
		{
			// ID resolved once against class_ref; the nonvirtual path below looks it up again on
			// ThresholdClass on every call.
			if (id_includeDeviceData == IntPtr.Zero)
				id_includeDeviceData = JNIEnv.GetMethodID (class_ref, "includeDeviceData", "()Z");
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_includeDeviceData);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "includeDeviceData", "()Z"));
		}

		/// <summary>
		/// Callback for the void method onConfirmedCrashesFound; Action&lt;IntPtr, IntPtr&gt;
		/// matches a Java method with no arguments and no return value.
		/// </summary>
		static Delegate cb_onConfirmedCrashesFound;
#pragma warning disable 0169
		static Delegate GetOnConfirmedCrashesFoundHandler ()
		{
			if (cb_onConfirmedCrashesFound == null)
				cb_onConfirmedCrashesFound = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnConfirmedCrashesFound);
			return cb_onConfirmedCrashesFound;
		}

		static void n_OnConfirmedCrashesFound (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Runs the managed override; nothing is returned to Java.
			__this.OnConfirmedCrashesFound ();
		}
#pragma warning restore 0169

		static IntPtr id_onConfirmedCrashesFound;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='onConfirmedCrashesFound' and count(parameter)=0]"
		[Register ("onConfirmedCrashesFound", "()V", "GetOnConfirmedCrashesFoundHandler")]
		public virtual void OnConfirmedCrashesFound ()
		{
			// Void methods follow the same lazy-ID and dispatch rules as the getters, using
			// CallVoidMethod or CallNonvirtualVoidMethod.
			if (id_onConfirmedCrashesFound == IntPtr.Zero)
				id_onConfirmedCrashesFound = JNIEnv.GetMethodID (class_ref, "onConfirmedCrashesFound", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onConfirmedCrashesFound);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onConfirmedCrashesFound", "()V"));
		}

		/// <summary>
		/// Callback for onCrashesFound, which, unlike the other on-methods, returns a boolean to
		/// Java.
		/// </summary>
		static Delegate cb_onCrashesFound;
#pragma warning disable 0169
		static Delegate GetOnCrashesFoundHandler ()
		{
			if (cb_onCrashesFound == null)
				cb_onCrashesFound = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_OnCrashesFound);
			return cb_onCrashesFound;
		}

		static bool n_OnCrashesFound (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The bool from the managed override becomes the return value of the Java
			// onCrashesFound call.
			return __this.OnCrashesFound ();
		}
#pragma warning restore 0169

		static IntPtr id_onCrashesFound;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='onCrashesFound' and count(parameter)=0]"
		[Register ("onCrashesFound", "()Z", "GetOnCrashesFoundHandler")]
		public virtual bool OnCrashesFound ()
		{
			if (id_onCrashesFound == IntPtr.Zero)
				id_onCrashesFound = JNIEnv.GetMethodID (class_ref, "onCrashesFound", "()Z");
			// A subclass calling base.OnCrashesFound() takes the else branch and gets the result
			// of the Java class's own onCrashesFound.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_onCrashesFound);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onCrashesFound", "()Z"));
		}

		/// <summary>
		/// Callback delegate for onCrashesNotSent, created once on first request.
		/// </summary>
		static Delegate cb_onCrashesNotSent;
#pragma warning disable 0169
		static Delegate GetOnCrashesNotSentHandler ()
		{
			if (cb_onCrashesNotSent == null)
				cb_onCrashesNotSent = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnCrashesNotSent);
			return cb_onCrashesNotSent;
		}

		static void n_OnCrashesNotSent (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Invokes the managed override when Java reports onCrashesNotSent.
			__this.OnCrashesNotSent ();
		}
#pragma warning restore 0169

		static IntPtr id_onCrashesNotSent;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='onCrashesNotSent' and count(parameter)=0]"
		[Register ("onCrashesNotSent", "()V", "GetOnCrashesNotSentHandler")]
		public virtual void OnCrashesNotSent ()
		{
			// The ID is cached in id_onCrashesNotSent, so only the first call pays for the JNI
			// lookup.
			if (id_onCrashesNotSent == IntPtr.Zero)
				id_onCrashesNotSent = JNIEnv.GetMethodID (class_ref, "onCrashesNotSent", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onCrashesNotSent);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onCrashesNotSent", "()V"));
		}

		/// <summary>
		/// Callback delegate for onCrashesSent, cached like the others.
		/// </summary>
		static Delegate cb_onCrashesSent;
#pragma warning disable 0169
		static Delegate GetOnCrashesSentHandler ()
		{
			if (cb_onCrashesSent == null)
				cb_onCrashesSent = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnCrashesSent);
			return cb_onCrashesSent;
		}

		static void n_OnCrashesSent (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Invokes the managed override when Java calls onCrashesSent.
			__this.OnCrashesSent ();
		}
#pragma warning restore 0169

		static IntPtr id_onCrashesSent;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='onCrashesSent' and count(parameter)=0]"
		[Register ("onCrashesSent", "()V", "GetOnCrashesSentHandler")]
		public virtual void OnCrashesSent ()
		{
			if (id_onCrashesSent == IntPtr.Zero)
				id_onCrashesSent = JNIEnv.GetMethodID (class_ref, "onCrashesSent", "()V");
			// Exact-type instances dispatch virtually; subclass instances reach the Java base body
			// nonvirtually.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onCrashesSent);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onCrashesSent", "()V"));
		}

		/// <summary>
		/// Callback delegate for onNewCrashesFound, cached after the first request.
		/// </summary>
		static Delegate cb_onNewCrashesFound;
#pragma warning disable 0169
		static Delegate GetOnNewCrashesFoundHandler ()
		{
			if (cb_onNewCrashesFound == null)
				cb_onNewCrashesFound = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnNewCrashesFound);
			return cb_onNewCrashesFound;
		}

		static void n_OnNewCrashesFound (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards Java's onNewCrashesFound call to the managed override.
			__this.OnNewCrashesFound ();
		}
#pragma warning restore 0169

		static IntPtr id_onNewCrashesFound;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='onNewCrashesFound' and count(parameter)=0]"
		[Register ("onNewCrashesFound", "()V", "GetOnNewCrashesFoundHandler")]
		public virtual void OnNewCrashesFound ()
		{
			// Lazy method-ID lookup; the "()V" signature marks a no-argument void method.
			if (id_onNewCrashesFound == IntPtr.Zero)
				id_onNewCrashesFound = JNIEnv.GetMethodID (class_ref, "onNewCrashesFound", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onNewCrashesFound);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onNewCrashesFound", "()V"));
		}

		/// <summary>
		/// Callback delegate for onUserDeniedCrashes, made once and reused.
		/// </summary>
		static Delegate cb_onUserDeniedCrashes;
#pragma warning disable 0169
		static Delegate GetOnUserDeniedCrashesHandler ()
		{
			if (cb_onUserDeniedCrashes == null)
				cb_onUserDeniedCrashes = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_OnUserDeniedCrashes);
			return cb_onUserDeniedCrashes;
		}

		static void n_OnUserDeniedCrashes (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// Forwards Java's onUserDeniedCrashes call to the managed override.
			__this.OnUserDeniedCrashes ();
		}
#pragma warning restore 0169

		static IntPtr id_onUserDeniedCrashes;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='onUserDeniedCrashes' and count(parameter)=0]"
		[Register ("onUserDeniedCrashes", "()V", "GetOnUserDeniedCrashesHandler")]
		public virtual void OnUserDeniedCrashes ()
		{
			// ID is cached on the first call; later calls skip the lookup.
			if (id_onUserDeniedCrashes == IntPtr.Zero)
				id_onUserDeniedCrashes = JNIEnv.GetMethodID (class_ref, "onUserDeniedCrashes", "()V");
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_onUserDeniedCrashes);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "onUserDeniedCrashes", "()V"));
		}

		/// <summary>
		/// Last boolean callback, for shouldAutoUploadCrashes; built lazily like the rest.
		/// </summary>
		static Delegate cb_shouldAutoUploadCrashes;
#pragma warning disable 0169
		static Delegate GetShouldAutoUploadCrashesHandler ()
		{
			if (cb_shouldAutoUploadCrashes == null)
				cb_shouldAutoUploadCrashes = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_ShouldAutoUploadCrashes);
			return cb_shouldAutoUploadCrashes;
		}

		static bool n_ShouldAutoUploadCrashes (IntPtr jnienv, IntPtr native__this)
		{
			global::Net.Hockeyapp.Android.CrashManagerListener __this = global::Java.Lang.Object.GetObject<global::Net.Hockeyapp.Android.CrashManagerListener> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The managed override's bool becomes the return value of Java's
			// shouldAutoUploadCrashes.
			return __this.ShouldAutoUploadCrashes ();
		}
#pragma warning restore 0169

		static IntPtr id_shouldAutoUploadCrashes;
		// Metadata.xml XPath method reference: path="/api/package[@name='net.hockeyapp.android']/class[@name='CrashManagerListener']/method[@name='shouldAutoUploadCrashes' and count(parameter)=0]"
		[Register ("shouldAutoUploadCrashes", "()Z", "GetShouldAutoUploadCrashesHandler")]
		public virtual bool ShouldAutoUploadCrashes ()
		{
			// Same lazy lookup as the other members; a wrong name or signature string here only
			// shows up at run time, when GetMethodID is first called.
			if (id_shouldAutoUploadCrashes == IntPtr.Zero)
				id_shouldAutoUploadCrashes = JNIEnv.GetMethodID (class_ref, "shouldAutoUploadCrashes", "()Z");
			// A base call from a subclass goes nonvirtually to the Java implementation, so the
			// managed override is not entered again.
			if (GetType () == ThresholdType)
				return JNIEnv.CallBooleanMethod  (Handle, id_shouldAutoUploadCrashes);
			else
				return JNIEnv.CallNonvirtualBooleanMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "shouldAutoUploadCrashes", "()Z"));
		}

	}
}
