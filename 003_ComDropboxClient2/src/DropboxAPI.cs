/*
 * Wraps the Java class com/dropbox/client2/DropboxAPI for C# code through JNI. Managed code can
 * build one from a session object, read or write its static SDK_VERSION string, and call its
 * account, copy, copy-reference, folder and delete methods. Each member looks up its JNI field or
 * method ID on first use and keeps it in a static field. It then turns C# string arguments into
 * Java local references, calls into Java, and wraps the returned reference in a managed peer. For
 * managed subclasses, paired cb_/n_ members carry calls made on the Java side back into C#
 * overrides.
 */
using System;
using Android.Runtime;

namespace Com.Dropbox.Client2 {
	[Register ("com/dropbox/client2/DropboxAPI", DoNotGenerateAcw=true)]
	public partial class DropboxAPI : Java.Lang.Object {
		/// <summary>
		/// JNI ID of the static SDK_VERSION field. It is zero until the getter or setter first
		/// runs, and is then shared by both.
		/// </summary>
		static IntPtr SDK_VERSION_jfieldId;

		// Metadata.xml XPath field reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/field[@name='SDK_VERSION']"

		[Register ("SDK_VERSION")]
		public static string SdkVersion {
			get {
				// Looks up the field ID with the descriptor Ljava/lang/String;, so the lookup only
				// matches a String-typed field.
				if (SDK_VERSION_jfieldId == IntPtr.Zero)
					SDK_VERSION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SDK_VERSION", "Ljava/lang/String;");
				// Reading the static object field returns a new local reference that the next line
				// must release.
				IntPtr __ret = JNIEnv.GetStaticObjectField (class_ref, SDK_VERSION_jfieldId);
				// TransferLocalRef lets GetString free the local reference after copying the
				// characters into a managed string.
				return JNIEnv.GetString (__ret, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (SDK_VERSION_jfieldId == IntPtr.Zero)
					SDK_VERSION_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "SDK_VERSION", "Ljava/lang/String;");
				// NewString creates a Java string as a local reference. Freeing it after the store
				// is fine, because the static field keeps its own reference to the string.
				IntPtr native_value = JNIEnv.NewString (value);
				JNIEnv.SetStaticField (class_ref, SDK_VERSION_jfieldId, native_value);
				// Without this release, each assignment would leave one local reference in the
				// current JNI frame until that frame ends.
				JNIEnv.DeleteLocalRef (native_value);
			}
		}

		/// <summary>
		/// Every ID lookup and call in this class goes through this class reference.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				// FindClass with a ref argument stores the class handle in java_class_handle, so
				// the class is resolved once and reused on later reads.
				return JNIEnv.FindClass ("com/dropbox/client2/DropboxAPI", ref java_class_handle);
			}
		}

		/// <summary>
		/// Supplies the Java class that the nonvirtual dispatch paths below call into when the
		/// runtime type is a subclass.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// Every method compares GetType() against this type to pick virtual or nonvirtual
		/// dispatch.
		/// </summary>
		protected override System.Type ThresholdType {
			get { return typeof (DropboxAPI); }
		}

		/// <summary>
		/// Cache filled by FindClass in class_ref. Zero means the class has not been looked up yet.
		/// </summary>
		internal static IntPtr java_class_handle;

		/// <summary>
		/// Wraps a Java object that already exists, such as one returned by
		/// GetObject&lt;DropboxAPI&gt;, instead of creating a new one. The transfer argument says
		/// whether this peer takes over the given reference.
		/// </summary>
		protected DropboxAPI (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// Cached JNI ID of the Java constructor that takes a Session. It is used only when the
		/// exact DropboxAPI type is being built.
		/// </summary>
		static IntPtr id_ctor_Lcom_dropbox_client2_session_Session_;

		// Metadata.xml XPath constructor reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/constructor[@name='DropboxAPI' and count(parameter)=1 and parameter[1][@type='com.dropbox.client2.session.Session']]"
		[Register (".ctor", "(Lcom/dropbox/client2/session/Session;)V", "")]
		public DropboxAPI (Java.Lang.Object p0) : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means a Java peer is already attached, so building another Java
			// object here would leave two objects behind one wrapper.
			if (Handle != IntPtr.Zero)
				return;

			// Makes a local reference for the session argument. The finally block frees it on
			// every path, including the early return in the subclass branch.
			IntPtr native_p0 = JNIEnv.ToLocalJniHandle (p0);
			try {

				// A managed subclass has its own Java class, so the instance is created from
				// GetType() by signature, and the cached constructor ID is not used.
				if (GetType () != typeof (DropboxAPI)) {
					// StartCreateInstance only allocates the object. Attaching the handle before
					// the Java constructor runs lets any callbacks made during construction find
					// this managed peer.
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "(Lcom/dropbox/client2/session/Session;)V", new JValue (native_p0)),
							JniHandleOwnership.TransferLocalRef);
					// Runs the Java constructor on the allocated object with the same session
					// argument. Only after this is the object fully initialised.
					JNIEnv.FinishCreateInstance (Handle, "(Lcom/dropbox/client2/session/Session;)V", new JValue (native_p0));
					return;
				}

				// The constructor ID is looked up under the JNI name <init> with a void return,
				// and is kept for later constructions.
				if (id_ctor_Lcom_dropbox_client2_session_Session_ == IntPtr.Zero)
					id_ctor_Lcom_dropbox_client2_session_Session_ = JNIEnv.GetMethodID (class_ref, "<init>", "(Lcom/dropbox/client2/session/Session;)V");
				// Same two-step creation as the subclass branch, but against the DropboxAPI class
				// itself with the cached constructor ID.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor_Lcom_dropbox_client2_session_Session_, new JValue (native_p0)),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor_Lcom_dropbox_client2_session_Session_, new JValue (native_p0));
			} finally {
				// Frees the argument reference. The Java object keeps whatever reference it needs
				// to the session.
				JNIEnv.DeleteLocalRef (native_p0);
			}
		}

		/// <summary>
		/// Delegate cached by GetGetSessionHandler so that Java callbacks for getSession reuse one
		/// wrapper.
		/// </summary>
		static Delegate cb_getSession;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on Session names this method. The runtime calls it by that name
		/// to get the native entry point for getSession, so nothing else in the code references it.
		/// </summary>
		static Delegate GetGetSessionHandler ()
		{
			// JNINativeWrapper.CreateDelegate wraps n_GetSession so that managed exceptions are
			// handled at the JNI boundary rather than escaping raw into Java.
			if (cb_getSession == null)
				cb_getSession = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetSession);
			return cb_getSession;
		}

		/// <summary>
		/// Entry point Java uses when getSession is called on an object whose managed type
		/// overrides Session. It forwards to the override and returns a Java reference.
		/// </summary>
		static IntPtr n_GetSession (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer: the this-reference belongs to the JNI caller's frame, so the peer
			// lookup must not free it.
			DropboxAPI __this = Java.Lang.Object.GetObject<DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// ToLocalJniHandle hands Java a fresh local reference to the result, which the JNI
			// caller then owns.
			return JNIEnv.ToLocalJniHandle (__this.Session);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached getSession method ID, used on the virtual dispatch path.
		/// </summary>
		static IntPtr id_getSession;
		/// <summary>
		/// The Java method returns a Session, but here the result is typed as a plain
		/// Java.Lang.Object wrapper.
		/// </summary>
		public virtual unsafe Java.Lang.Object Session {
			// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/method[@name='getSession' and count(parameter)=0]"
			[Register ("getSession", "()Lcom/dropbox/client2/session/Session;", "GetGetSessionHandler")]
			get {
				// The descriptor ()Lcom/dropbox/client2/session/Session; means no parameters and a
				// Session return. A mismatch would make the ID lookup fail.
				if (id_getSession == IntPtr.Zero)
					id_getSession = JNIEnv.GetMethodID (class_ref, "getSession", "()Lcom/dropbox/client2/session/Session;");

				// A virtual call on an exact DropboxAPI may run Java overrides. For a subclass,
				// the nonvirtual call runs DropboxAPI's own getSession, so a managed override that
				// calls base does not loop back into itself. The method ID on that path is looked
				// up on every call.
				if (GetType () == ThresholdType)
					return Java.Lang.Object.GetObject<Java.Lang.Object> (JNIEnv.CallObjectMethod  (Handle, id_getSession), JniHandleOwnership.TransferLocalRef);
				else
					return Java.Lang.Object.GetObject<Java.Lang.Object> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "getSession", "()Lcom/dropbox/client2/session/Session;")), JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// Cached delegate for Java callbacks into AccountInfo overrides, created on first request.
		/// </summary>
		static Delegate cb_accountInfo;
#pragma warning disable 0169
		static Delegate GetAccountInfoHandler ()
		{
			if (cb_accountInfo == null)
				cb_accountInfo = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_AccountInfo);
			return cb_accountInfo;
		}

		/// <summary>
		/// Forwards a Java accountInfo call to the managed AccountInfo, possibly overridden, and
		/// returns the account peer as a new local reference.
		/// </summary>
		static IntPtr n_AccountInfo (IntPtr jnienv, IntPtr native__this)
		{
			DropboxAPI __this = Java.Lang.Object.GetObject<DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.AccountInfo ());
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached accountInfo method ID. Its descriptor returns the nested Java type
		/// DropboxAPI$Account.
		/// </summary>
		static IntPtr id_accountInfo;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/method[@name='accountInfo' and count(parameter)=0]"
		[Register ("accountInfo", "()Lcom/dropbox/client2/DropboxAPI$Account;", "GetAccountInfoHandler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.Account AccountInfo ()
		{
			if (id_accountInfo == IntPtr.Zero)
				id_accountInfo = JNIEnv.GetMethodID (class_ref, "accountInfo", "()Lcom/dropbox/client2/DropboxAPI$Account;");

			// Same dispatch rule as Session. TransferLocalRef lets GetObject take over and release
			// the reference that the call returns.
			if (GetType () == ThresholdType)
				return Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Account> (JNIEnv.CallObjectMethod  (Handle, id_accountInfo), JniHandleOwnership.TransferLocalRef);
			else
				return Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Account> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "accountInfo", "()Lcom/dropbox/client2/DropboxAPI$Account;")), JniHandleOwnership.TransferLocalRef);
		}

		/// <summary>
		/// Callback delegate for addFromCopyRef, which takes two strings and returns an Entry.
		/// </summary>
		static Delegate cb_addFromCopyRef_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetAddFromCopyRef_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_addFromCopyRef_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_addFromCopyRef_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_AddFromCopyRef_Ljava_lang_String_Ljava_lang_String_);
			return cb_addFromCopyRef_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Converts both Java string arguments to C# strings without taking ownership, calls
		/// AddFromCopyRef, and returns the Entry as a new local reference.
		/// </summary>
		static IntPtr n_AddFromCopyRef_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			DropboxAPI __this = Java.Lang.Object.GetObject<DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// GetString copies the characters, so the managed string stays valid after the JNI
			// frame ends.
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			 var __ret = JNIEnv.ToLocalJniHandle (__this.AddFromCopyRef (p0, p1));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for addFromCopyRef(String, String) returning DropboxAPI$Entry.
		/// </summary>
		static IntPtr id_addFromCopyRef_Ljava_lang_String_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/method[@name='addFromCopyRef' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("addFromCopyRef", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;", "GetAddFromCopyRef_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.Entry AddFromCopyRef (string p0, string p1)
		{
			if (id_addFromCopyRef_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_addFromCopyRef_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "addFromCopyRef", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;");
			// Both arguments become Java local references before the call and are released after
			// the result is wrapped.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			global::Com.Dropbox.Client2.DropboxAPI.Entry __ret;
			// Virtual call for the exact type, nonvirtual call against ThresholdClass for
			// subclasses. Either way the returned Entry reference is handed to GetObject.
			if (GetType () == ThresholdType)
				__ret = Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallObjectMethod  (Handle, id_addFromCopyRef_Ljava_lang_String_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "addFromCopyRef", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;"), new JValue (native_p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			// Releases the argument strings. The wrapped result in __ret does not depend on them.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
		}

		/// <summary>
		/// Callback delegate for assertAuthenticated. Its Action signature matches a Java method
		/// with no arguments and a void return.
		/// </summary>
		static Delegate cb_assertAuthenticated;
#pragma warning disable 0169
		static Delegate GetAssertAuthenticatedHandler ()
		{
			if (cb_assertAuthenticated == null)
				cb_assertAuthenticated = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr>) n_AssertAuthenticated);
			return cb_assertAuthenticated;
		}

		/// <summary>
		/// Lets a managed subclass override the protected AssertAuthenticated and have Java calls
		/// reach that override.
		/// </summary>
		static void n_AssertAuthenticated (IntPtr jnienv, IntPtr native__this)
		{
			DropboxAPI __this = Java.Lang.Object.GetObject<DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			__this.AssertAuthenticated ();
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for assertAuthenticated with descriptor ()V, meaning no arguments and no
		/// result.
		/// </summary>
		static IntPtr id_assertAuthenticated;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/method[@name='assertAuthenticated' and count(parameter)=0]"
		[Register ("assertAuthenticated", "()V", "GetAssertAuthenticatedHandler")]
		protected virtual unsafe void AssertAuthenticated ()
		{
			if (id_assertAuthenticated == IntPtr.Zero)
				id_assertAuthenticated = JNIEnv.GetMethodID (class_ref, "assertAuthenticated", "()V");

			// Void dispatch: virtual for the exact type, nonvirtual into the DropboxAPI
			// implementation for managed subclasses.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_assertAuthenticated);
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "assertAuthenticated", "()V"));
		}

		/// <summary>
		/// Callback delegate for copy, which takes two strings and returns an Entry.
		/// </summary>
		static Delegate cb_copy_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetCopy_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_copy_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_copy_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_Copy_Ljava_lang_String_Ljava_lang_String_);
			return cb_copy_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards a Java copy call with both string arguments to the managed Copy and returns the
		/// resulting Entry as a local reference.
		/// </summary>
		static IntPtr n_Copy_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			DropboxAPI __this = Java.Lang.Object.GetObject<DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			 var __ret = JNIEnv.ToLocalJniHandle (__this.Copy (p0, p1));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for copy(String, String) returning DropboxAPI$Entry.
		/// </summary>
		static IntPtr id_copy_Ljava_lang_String_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/method[@name='copy' and count(parameter)=2 and parameter[1][@type='java.lang.String'] and parameter[2][@type='java.lang.String']]"
		[Register ("copy", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;", "GetCopy_Ljava_lang_String_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.Entry Copy (string p0, string p1)
		{
			if (id_copy_Ljava_lang_String_Ljava_lang_String_ == IntPtr.Zero)
				id_copy_Ljava_lang_String_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "copy", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;");
			// The argument order is kept: p0 is passed first and p1 second, matching the Java
			// parameter order.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p1 = JNIEnv.NewString (p1);
			global::Com.Dropbox.Client2.DropboxAPI.Entry __ret;
			// Chooses virtual or nonvirtual dispatch as the other methods do. The result reference
			// is taken over by GetObject.
			if (GetType () == ThresholdType)
				__ret = Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallObjectMethod  (Handle, id_copy_Ljava_lang_String_Ljava_lang_String_, new JValue (native_p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "copy", "(Ljava/lang/String;Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;"), new JValue (native_p0), new JValue (native_p1)), JniHandleOwnership.TransferLocalRef);
			// Frees the two argument references once the call has returned.
			JNIEnv.DeleteLocalRef (native_p0);
			JNIEnv.DeleteLocalRef (native_p1);
			return __ret;
		}

		/// <summary>
		/// Callback delegate for createCopyRef, which takes one string and returns a
		/// CreatedCopyRef.
		/// </summary>
		static Delegate cb_createCopyRef_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetCreateCopyRef_Ljava_lang_String_Handler ()
		{
			if (cb_createCopyRef_Ljava_lang_String_ == null)
				cb_createCopyRef_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_CreateCopyRef_Ljava_lang_String_);
			return cb_createCopyRef_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards a Java createCopyRef call to the managed CreateCopyRef with the converted
		/// string argument.
		/// </summary>
		static IntPtr n_CreateCopyRef_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			DropboxAPI __this = Java.Lang.Object.GetObject<DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			 var __ret = JNIEnv.ToLocalJniHandle (__this.CreateCopyRef (p0));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for createCopyRef(String) returning the nested type DropboxAPI$CreatedCopyRef.
		/// </summary>
		static IntPtr id_createCopyRef_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/method[@name='createCopyRef' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("createCopyRef", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$CreatedCopyRef;", "GetCreateCopyRef_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.CreatedCopyRef CreateCopyRef (string p0)
		{
			if (id_createCopyRef_Ljava_lang_String_ == IntPtr.Zero)
				id_createCopyRef_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "createCopyRef", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$CreatedCopyRef;");
			// A single argument reference, released after the call.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Dropbox.Client2.DropboxAPI.CreatedCopyRef __ret;
			// Wraps the returned reference as a CreatedCopyRef peer, dispatching virtually or
			// nonvirtually by runtime type.
			if (GetType () == ThresholdType)
				__ret = Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.CreatedCopyRef> (JNIEnv.CallObjectMethod  (Handle, id_createCopyRef_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.CreatedCopyRef> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "createCopyRef", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$CreatedCopyRef;"), new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// Callback delegate for createFolder, which takes one string and returns an Entry.
		/// </summary>
		static Delegate cb_createFolder_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetCreateFolder_Ljava_lang_String_Handler ()
		{
			if (cb_createFolder_Ljava_lang_String_ == null)
				cb_createFolder_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_CreateFolder_Ljava_lang_String_);
			return cb_createFolder_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards a Java createFolder call to the managed CreateFolder and returns its Entry as a
		/// local reference.
		/// </summary>
		static IntPtr n_CreateFolder_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			DropboxAPI __this = Java.Lang.Object.GetObject<DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			 var __ret = JNIEnv.ToLocalJniHandle (__this.CreateFolder (p0));
			return __ret;
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for createFolder(String) returning DropboxAPI$Entry.
		/// </summary>
		static IntPtr id_createFolder_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/method[@name='createFolder' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("createFolder", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;", "GetCreateFolder_Ljava_lang_String_Handler")]
		public virtual unsafe global::Com.Dropbox.Client2.DropboxAPI.Entry CreateFolder (string p0)
		{
			if (id_createFolder_Ljava_lang_String_ == IntPtr.Zero)
				id_createFolder_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "createFolder", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;");
			IntPtr native_p0 = JNIEnv.NewString (p0);
			global::Com.Dropbox.Client2.DropboxAPI.Entry __ret;
			// Same dispatch split. The returned Entry reference is owned and released by the
			// wrapper that GetObject produces.
			if (GetType () == ThresholdType)
				__ret = Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallObjectMethod  (Handle, id_createFolder_Ljava_lang_String_, new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			else
				__ret = Java.Lang.Object.GetObject<global::Com.Dropbox.Client2.DropboxAPI.Entry> (JNIEnv.CallNonvirtualObjectMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "createFolder", "(Ljava/lang/String;)Lcom/dropbox/client2/DropboxAPI$Entry;"), new JValue (native_p0)), JniHandleOwnership.TransferLocalRef);
			// Frees the argument string after the Java call has used it.
			JNIEnv.DeleteLocalRef (native_p0);
			return __ret;
		}

		/// <summary>
		/// Callback delegate for delete. Its Action signature matches a Java method that takes one
		/// string and returns nothing.
		/// </summary>
		static Delegate cb_delete_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetDelete_Ljava_lang_String_Handler ()
		{
			if (cb_delete_Ljava_lang_String_ == null)
				cb_delete_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr>) n_Delete_Ljava_lang_String_);
			return cb_delete_Ljava_lang_String_;
		}

		/// <summary>
		/// Forwards a Java delete call to the managed Delete. With no result there is nothing to
		/// convert back.
		/// </summary>
		static void n_Delete_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			DropboxAPI __this = Java.Lang.Object.GetObject<DropboxAPI> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			__this.Delete (p0);
		}
#pragma warning restore 0169

		/// <summary>
		/// Cached ID for delete with descriptor (Ljava/lang/String;)V, meaning one string argument
		/// and no result.
		/// </summary>
		static IntPtr id_delete_Ljava_lang_String_;
		// Metadata.xml XPath method reference: path="/api/package[@name='com.dropbox.client2']/class[@name='DropboxAPI']/method[@name='delete' and count(parameter)=1 and parameter[1][@type='java.lang.String']]"
		[Register ("delete", "(Ljava/lang/String;)V", "GetDelete_Ljava_lang_String_Handler")]
		public virtual unsafe void Delete (string p0)
		{
			if (id_delete_Ljava_lang_String_ == IntPtr.Zero)
				id_delete_Ljava_lang_String_ = JNIEnv.GetMethodID (class_ref, "delete", "(Ljava/lang/String;)V");
			// Converts the argument before dispatch. It is released after the void call finishes.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			// Virtual call for an exact DropboxAPI, nonvirtual call into the Java implementation
			// for managed subclasses.
			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod  (Handle, id_delete_Ljava_lang_String_, new JValue (native_p0));
			else
				JNIEnv.CallNonvirtualVoidMethod  (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "delete", "(Ljava/lang/String;)V"), new JValue (native_p0));
			JNIEnv.DeleteLocalRef (native_p0);
		}

		static Delegate cb_delta_Ljava_lang_String_;
		static IntPtr id_delta_Ljava_lang_String_;
		static Delegate cb_getChunkedUploader_Ljava_io_InputStream_J;
		static IntPtr id_getChunkedUploader_Ljava_io_InputStream_J;
		static Delegate cb_getChunkedUploader_Ljava_io_InputStream_JI;
		static IntPtr id_getChunkedUploader_Ljava_io_InputStream_JI;
		static Delegate cb_getFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_;
		static IntPtr id_getFile_Ljava_lang_String_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_ProgressListener_;
		static Delegate cb_getFileStream_Ljava_lang_String_Ljava_lang_String_;
		static IntPtr id_getFileStream_Ljava_lang_String_Ljava_lang_String_;
		static IntPtr id_getFromMapAsBoolean_Ljava_util_Map_Ljava_lang_String_;
		static IntPtr id_getFromMapAsLong_Ljava_util_Map_Ljava_lang_String_;
		static Delegate cb_getThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_;
		static IntPtr id_getThumbnail_Ljava_lang_String_Ljava_io_OutputStream_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_Lcom_dropbox_client2_ProgressListener_;
		static Delegate cb_getThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_;
		static IntPtr id_getThumbnailStream_Ljava_lang_String_Lcom_dropbox_client2_DropboxAPI_ThumbSize_Lcom_dropbox_client2_DropboxAPI_ThumbFormat_;
		static Delegate cb_media_Ljava_lang_String_Z;
		static IntPtr id_media_Ljava_lang_String_Z;
		static Delegate cb_metadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_;
		static IntPtr id_metadata_Ljava_lang_String_ILjava_lang_String_ZLjava_lang_String_;
		static Delegate cb_move_Ljava_lang_String_Ljava_lang_String_;
		static IntPtr id_move_Ljava_lang_String_Ljava_lang_String_;
		static Delegate cb_putFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_;
		static IntPtr id_putFile_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_;
		static Delegate cb_putFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_;
		static IntPtr id_putFileOverwrite_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_;
		static Delegate cb_putFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_;
		static IntPtr id_putFileOverwriteRequest_Ljava_lang_String_Ljava_io_InputStream_JLcom_dropbox_client2_ProgressListener_;
		static Delegate cb_putFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_;
		static IntPtr id_putFileRequest_Ljava_lang_String_Ljava_io_InputStream_JLjava_lang_String_Lcom_dropbox_client2_ProgressListener_;
		static Delegate cb_restore_Ljava_lang_String_Ljava_lang_String_;
		static IntPtr id_restore_Ljava_lang_String_Ljava_lang_String_;
		static Delegate cb_revisions_Ljava_lang_String_I;
		static IntPtr id_revisions_Ljava_lang_String_I;
		static Delegate cb_search_Ljava_lang_String_Ljava_lang_String_IZ;
		static IntPtr id_search_Ljava_lang_String_Ljava_lang_String_IZ;
		static Delegate cb_share_Ljava_lang_String_;
		static IntPtr id_share_Ljava_lang_String_;

#pragma warning restore

	}
}
