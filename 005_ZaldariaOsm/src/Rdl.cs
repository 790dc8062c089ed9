/*
 * Wraps the Java class zaldaria/osm/Rdl, a Parcelable, so managed code can create instances, read
 * and write its public Java fields, and take part in describeContents and writeToParcel. Every
 * accessor follows the same pattern: it looks up a JNI field or method ID on first use, caches it
 * in a static, and then acts on the Java object behind Handle. The static class_ref handle
 * underlies every lookup. Java-to-managed calls come in through the n_ callbacks, which find the
 * managed peer and forward to the virtual methods.
 */
using System;
using System.Text;
using Android.Runtime;

namespace Zaldaria.Osm {
	[Register ("zaldaria/osm/Rdl", DoNotGenerateAcw = true)]
	public partial class Rdl : Java.Lang.Object, Android.OS.IParcelable {

		/// <summary>
		/// Each ID below starts at zero, meaning "not yet looked up"; after the first lookup it is
		/// shared by every instance, since IDs belong to the class rather than to an object.
		/// </summary>
		static IntPtr CREATOR_jfieldId;
		static IntPtr VERSION_jfieldId;
		static IntPtr appName_jfieldId;
		static IntPtr callback_jfieldId;
		static IntPtr displayCaption_jfieldId;
		static IntPtr displayText_jfieldId;
		static IntPtr displayThumbnailUri_jfieldId;
		static IntPtr displayTitle_jfieldId;
		static IntPtr json_jfieldId;
		static IntPtr noun_jfieldId;
		static IntPtr webCallback_jfieldId;
		/// <summary>
		/// Holds the class reference that class_ref fills on first use, so FindClass resolves the
		/// class name only once.
		/// </summary>
		internal static IntPtr java_class_handle;
		static IntPtr id_ctor_Landroid_os_Parcel_;
		static IntPtr id_ctor;
		static Delegate cb_describeContents;
		static IntPtr id_describeContents;
		static Delegate cb_writeToParcel_Landroid_os_Parcel_I;
		static IntPtr id_writeToParcel_Landroid_os_Parcel_I;

		/// <summary>
		/// Used when a Java object already exists: the wrapper adopts javaReference, and transfer
		/// says whether it takes ownership of that reference.
		/// </summary>
		protected Rdl (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "()V", "")]
		public Rdl () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A nonzero Handle means a Java peer is already attached, so no second Java object is
			// made.
			if (Handle != IntPtr.Zero)
				return;

			// For a managed subclass, the Java instance is created from the subclass's own Java
			// type, so that Java calls reach its overrides. Only the exact bound type is created
			// through the cached "<init>" ID of zaldaria/osm/Rdl.
			if (GetType () != typeof (Rdl)) {
				// Creation is split in two: the handle is stored here before FinishCreateInstance
				// runs the Java constructor, so calls back from that constructor can already reach
				// this object.
				SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V", new JValue [0]), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V", new JValue [0]);
				return;
			}

			// The cached "<init>" ID is used only on this exact-type path, because it belongs to
			// Rdl and not to a subclass's Java type.
			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor, new JValue [0]), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new JValue [0]);
		}

		[Register ("CREATOR")]
		public static Android.OS.IParcelableCreator Creator {
			get {
				if (CREATOR_jfieldId == IntPtr.Zero)
					CREATOR_jfieldId = JNIEnv.GetStaticFieldID (class_ref, "CREATOR", "Landroid/os/Parcelable$Creator;");
				// The static CREATOR field is read again on every access, so each get returns a
				// fresh wrapper. TransferLocalRef lets the wrapper take over and release the local
				// reference.
				IntPtr handle = JNIEnv.GetStaticObjectField (class_ref, CREATOR_jfieldId);
				return Java.Lang.Object.GetObject<Android.OS.IParcelableCreator> (handle, JniHandleOwnership.TransferLocalRef);
			}
		}

		/// <summary>
		/// VERSION is an instance int field on the Java side despite its name, so both accessors go
		/// through Handle.
		/// </summary>
		[Register ("VERSION")]
		public int Version {
			get {
				if (VERSION_jfieldId == IntPtr.Zero)
					VERSION_jfieldId = JNIEnv.GetFieldID (class_ref, "VERSION", "I");
				// Nothing is cached on the managed side: each get reads the live Java field, so
				// changes made from Java are seen at once.
				return JNIEnv.GetIntField (Handle, VERSION_jfieldId);
			}
			set {
				if (VERSION_jfieldId == IntPtr.Zero)
					VERSION_jfieldId = JNIEnv.GetFieldID (class_ref, "VERSION", "I");
				JNIEnv.SetField (Handle, VERSION_jfieldId, value);
			}
		}

		[Register ("appName")]
		public string AppName {
			get {
				if (appName_jfieldId == IntPtr.Zero)
					appName_jfieldId = JNIEnv.GetFieldID (class_ref, "appName", "Ljava/lang/String;");
				IntPtr handle = JNIEnv.GetObjectField (Handle, appName_jfieldId);
				return JNIEnv.GetString (handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (appName_jfieldId == IntPtr.Zero)
					appName_jfieldId = JNIEnv.GetFieldID (class_ref, "appName", "Ljava/lang/String;");
				// NewString makes a Java string as a local reference. The finally block deletes it
				// even if SetField throws, so repeated sets do not build up local references. The
				// field itself keeps the string alive.
				IntPtr handle = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, appName_jfieldId, handle);
				} finally {
					JNIEnv.DeleteLocalRef (handle);
				}
			}
		}

		[Register ("callback")]
		public Android.Net.Uri Callback {
			get {
				if (callback_jfieldId == IntPtr.Zero)
					callback_jfieldId = JNIEnv.GetFieldID (class_ref, "callback", "Landroid/net/Uri;");
				IntPtr handle = JNIEnv.GetObjectField (Handle, callback_jfieldId);
				// GetObject returns a managed wrapper for the Uri and takes over the local
				// reference returned by GetObjectField.
				return Java.Lang.Object.GetObject<Android.Net.Uri> (handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (callback_jfieldId == IntPtr.Zero)
					callback_jfieldId = JNIEnv.GetFieldID (class_ref, "callback", "Landroid/net/Uri;");
				// ToLocalJniHandle gives a new local reference to the Java object behind value. It
				// is released after the store, like the string setters.
				IntPtr handle = JNIEnv.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, callback_jfieldId, handle);
				} finally {
					JNIEnv.DeleteLocalRef (handle);
				}
			}
		}

		[Register ("displayCaption")]
		public string DisplayCaption {
			get {
				if (displayCaption_jfieldId == IntPtr.Zero)
					displayCaption_jfieldId = JNIEnv.GetFieldID (class_ref, "displayCaption", "Ljava/lang/String;");
				IntPtr handle = JNIEnv.GetObjectField (Handle, displayCaption_jfieldId);
				return JNIEnv.GetString (handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (displayCaption_jfieldId == IntPtr.Zero)
					displayCaption_jfieldId = JNIEnv.GetFieldID (class_ref, "displayCaption", "Ljava/lang/String;");
				IntPtr handle = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, displayCaption_jfieldId, handle);
				} finally {
					JNIEnv.DeleteLocalRef (handle);
				}
			}
		}

		[Register ("displayText")]
		public string DisplayText {
			get {
				if (displayText_jfieldId == IntPtr.Zero)
					displayText_jfieldId = JNIEnv.GetFieldID (class_ref, "displayText", "Ljava/lang/String;");
				IntPtr handle = JNIEnv.GetObjectField (Handle, displayText_jfieldId);
				return JNIEnv.GetString (handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (displayText_jfieldId == IntPtr.Zero)
					displayText_jfieldId = JNIEnv.GetFieldID (class_ref, "displayText", "Ljava/lang/String;");
				IntPtr handle = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, displayText_jfieldId, handle);
				} finally {
					JNIEnv.DeleteLocalRef (handle);
				}
			}
		}

		[Register ("displayThumbnailUri")]
		public Android.Net.Uri DisplayThumbnailUri {
			get {
				if (displayThumbnailUri_jfieldId == IntPtr.Zero)
					displayThumbnailUri_jfieldId = JNIEnv.GetFieldID (class_ref, "displayThumbnailUri", "Landroid/net/Uri;");
				IntPtr handle = JNIEnv.GetObjectField (Handle, displayThumbnailUri_jfieldId);
				return Java.Lang.Object.GetObject<Android.Net.Uri> (handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (displayThumbnailUri_jfieldId == IntPtr.Zero)
					displayThumbnailUri_jfieldId = JNIEnv.GetFieldID (class_ref, "displayThumbnailUri", "Landroid/net/Uri;");
				IntPtr handle = JNIEnv.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, displayThumbnailUri_jfieldId, handle);
				} finally {
					JNIEnv.DeleteLocalRef (handle);
				}
			}
		}

		[Register ("displayTitle")]
		public string DisplayTitle {
			get {
				if (displayTitle_jfieldId == IntPtr.Zero)
					displayTitle_jfieldId = JNIEnv.GetFieldID (class_ref, "displayTitle", "Ljava/lang/String;");
				IntPtr handle = JNIEnv.GetObjectField (Handle, displayTitle_jfieldId);
				return JNIEnv.GetString (handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (displayTitle_jfieldId == IntPtr.Zero)
					displayTitle_jfieldId = JNIEnv.GetFieldID (class_ref, "displayTitle", "Ljava/lang/String;");
				IntPtr handle = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, displayTitle_jfieldId, handle);
				} finally {
					JNIEnv.DeleteLocalRef (handle);
				}
			}
		}

		[Register ("json")]
		public Org.Json.JSONObject Json {
			get {
				if (json_jfieldId == IntPtr.Zero)
					json_jfieldId = JNIEnv.GetFieldID (class_ref, "json", "Lorg/json/JSONObject;");
				IntPtr handle = JNIEnv.GetObjectField (Handle, json_jfieldId);
				return Java.Lang.Object.GetObject<Org.Json.JSONObject> (handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (json_jfieldId == IntPtr.Zero)
					json_jfieldId = JNIEnv.GetFieldID (class_ref, "json", "Lorg/json/JSONObject;");
				// The same pattern is used for the JSONObject: the Java field ends up pointing at
				// the same Java object that the managed wrapper refers to.
				IntPtr handle = JNIEnv.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, json_jfieldId, handle);
				} finally {
					JNIEnv.DeleteLocalRef (handle);
				}
			}
		}

		[Register ("noun")]
		public string Noun {
			get {
				if (noun_jfieldId == IntPtr.Zero)
					noun_jfieldId = JNIEnv.GetFieldID (class_ref, "noun", "Ljava/lang/String;");
				IntPtr handle = JNIEnv.GetObjectField (Handle, noun_jfieldId);
				return JNIEnv.GetString (handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (noun_jfieldId == IntPtr.Zero)
					noun_jfieldId = JNIEnv.GetFieldID (class_ref, "noun", "Ljava/lang/String;");
				IntPtr handle = JNIEnv.NewString (value);
				try {
					JNIEnv.SetField (Handle, noun_jfieldId, handle);
				} finally {
					JNIEnv.DeleteLocalRef (handle);
				}
			}
		}

		[Register ("webCallback")]
		public Android.Net.Uri WebCallback {
			get {
				if (webCallback_jfieldId == IntPtr.Zero)
					webCallback_jfieldId = JNIEnv.GetFieldID (class_ref, "webCallback", "Landroid/net/Uri;");
				IntPtr handle = JNIEnv.GetObjectField (Handle, webCallback_jfieldId);
				return Java.Lang.Object.GetObject<Android.Net.Uri> (handle, JniHandleOwnership.TransferLocalRef);
			}
			set {
				if (webCallback_jfieldId == IntPtr.Zero)
					webCallback_jfieldId = JNIEnv.GetFieldID (class_ref, "webCallback", "Landroid/net/Uri;");
				IntPtr handle = JNIEnv.ToLocalJniHandle (value);
				try {
					JNIEnv.SetField (Handle, webCallback_jfieldId, handle);
				} finally {
					JNIEnv.DeleteLocalRef (handle);
				}
			}
		}

		/// <summary>
		/// FindClass with a ref argument fills java_class_handle on the first call and returns the
		/// cached handle after that.
		/// </summary>
		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("zaldaria/osm/Rdl", ref java_class_handle); }
		}

		/// <summary>
		/// ThresholdClass and ThresholdType mark Rdl as the bound type. DescribeContents compares
		/// against them to choose between a virtual and a nonvirtual call.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (Rdl); }
		}

		/// <summary>
		/// The delegate is built once and reused. It is the handler named in the Register attribute
		/// on DescribeContents, so Java calls on a managed subclass reach its override.
		/// </summary>
		static Delegate GetDescribeContentsHandler ()
		{
			if (cb_describeContents == null)
				cb_describeContents = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int>) n_DescribeContents);
			return cb_describeContents;
		}

		static int n_DescribeContents (IntPtr jnienv, IntPtr native__this)
		{
			// DoNotTransfer is used because the JNI reference to this belongs to the Java caller
			// and must not be released here.
			Rdl __this = Java.Lang.Object.GetObject<Rdl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.DescribeContents ();
		}

		[Register ("describeContents", "()I", "GetDescribeContentsHandler")]
		public virtual int DescribeContents ()
		{
			if (id_describeContents == IntPtr.Zero)
				id_describeContents = JNIEnv.GetMethodID (class_ref, "describeContents", "()I");

			// For the exact type, a normal virtual call is safe. For a subclass, the call is made
			// nonvirtually on Rdl's Java method, so a managed override that calls base does not
			// loop back into itself through Java dispatch.
			if (GetType () == ThresholdType)
				return JNIEnv.CallIntMethod (Handle, id_describeContents);
			// This branch looks up the method ID on each call instead of using
			// id_describeContents.
			return JNIEnv.CallNonvirtualIntMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "describeContents", "()I"));
		}

		static Delegate GetWriteToParcel_Landroid_os_Parcel_IHandler ()
		{
			// Like the describeContents handler, this delegate is created once and cached for
			// every later Java call into writeToParcel.
			if (cb_writeToParcel_Landroid_os_Parcel_I == null)
				cb_writeToParcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, int>) n_WriteToParcel_Landroid_os_Parcel_I);
			return cb_writeToParcel_Landroid_os_Parcel_I;
		}

		static void n_WriteToParcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, int native_p1)
		{
			Rdl __this = Java.Lang.Object.GetObject<Rdl> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			// The Parcel is wrapped with DoNotTransfer because Java still owns it. The int flags
			// are cast directly to ParcelableWriteFlags, so they keep their bit values unchanged.
			Android.OS.Parcel p0 = Java.Lang.Object.GetObject<Android.OS.Parcel> (native_p0, JniHandleOwnership.DoNotTransfer);
			Android.OS.ParcelableWriteFlags p1 = (Android.OS.ParcelableWriteFlags) native_p1;
			__this.WriteToParcel (p0, p1);
		}
	}
}
