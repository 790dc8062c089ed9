/*
 * Lets a managed subclass implement a Java Binder-based service class, so that Java code calling
 * the service's methods reaches C# overrides through JNI. Each abstract member carries a Register
 * attribute naming its Java method, its JNI signature and a static getter that lazily builds and
 * caches a delegate around a matching n_ method. When Java calls in, that n_ method finds the
 * managed instance for the JNI handle, converts the arguments, calls the abstract member and
 * converts the result back. Array arguments are copied back to Java after the call. The
 * constructor must attach a Java peer before any call uses Handle.
 */
using System;
using System.Text;
using Android.Runtime;
using Java.Interop;

namespace Zaldaria.Osm {
	/// <summary>
	///<para>Abstract stub for a zaldaria/osm/IOsmService</para>
	/// </summary>
	/// <java-name>zaldaria/osm/IOsmService$Stub</java-name>
	[global::Android.Runtime.Register ("zaldaria/osm/IOsmService$Stub", DoNotGenerateAcw=true)]
	public abstract class OsmServiceStub : global::Android.OS.Binder, global::Zaldaria.Osm.IOsmService {
		/// <summary>
		/// Cached JNI reference to the Java stub class. It stays IntPtr.Zero until class_ref is
		/// first read; FindClass then fills it through the ref argument, and later reads reuse it.
		/// Every instance and every method-ID lookup in this class shares it.
		/// </summary>
		internal static IntPtr java_class_handle;
		/// <summary>
		/// Resolves the Java class by its JNI name, which uses slashes as package separators and $
		/// to mark the nested Stub class. Every GetMethodID call in this class starts from this
		/// value.
		/// </summary>
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("zaldaria/osm/IOsmService$Stub", ref java_class_handle);
			}
		}

		/// <summary>
		/// Names the Java class whose own asBinder AsBinder calls nonvirtually when the runtime
		/// type is a managed subclass. Returning class_ref ties those calls to the stub class
		/// rather than to the subclass's Java type.
		/// </summary>
		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		/// <summary>
		/// AsBinder compares this with GetType() to choose between a virtual and a nonvirtual Java
		/// call. A subclass that keeps this override sends its instances down the nonvirtual path.
		/// </summary>
		protected override global::System.Type ThresholdType {
			get { return typeof (OsmServiceStub); }
		}

		/// <summary>
		/// Used when a managed wrapper is made for a Java object that already exists. transfer
		/// states whether the wrapper takes over javaReference or leaves it with the caller. No
		/// Java object is created here.
		/// </summary>
		protected OsmServiceStub (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// JNI method ID of the Java no-argument constructor. It is looked up on first need and
		/// kept for later constructions; zero means it has not been looked up yet.
		/// </summary>
		static IntPtr id_ctor;
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public unsafe OsmServiceStub () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A non-zero Handle means a Java peer is already attached. The constructor stops here
			// so that it does not create a second Java object for the same managed instance.
			if (Handle != IntPtr.Zero)
				return;

			try {

				// When the instance is a managed subclass, the Java object is created from the
				// subclass's own Java type, found from GetType(), so Java calls on it reach the
				// subclass's overrides. The early return keeps the stub class itself from also
				// being instantiated.
				if (GetType () != typeof (OsmServiceStub)) {
					SetHandle (
							JNIEnv.StartCreateInstance (GetType (), "()V"),
							JniHandleOwnership.TransferLocalRef);
					// StartCreateInstance only allocates the Java object, and SetHandle registers
					// it before FinishCreateInstance runs the Java constructor. A callback made
					// during that constructor can therefore already find this managed instance.
					JNIEnv.FinishCreateInstance (Handle, "()V");
					return;
				}

				// The constructor ID is fetched from class_ref on first use and reused by later
				// constructions that take this branch.
				if (id_ctor == IntPtr.Zero)
					id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
				// TransferLocalRef hands the local reference returned by StartCreateInstance to
				// this object, which keeps its own reference to the Java peer from then on.
				SetHandle (
						JNIEnv.StartCreateInstance (class_ref, id_ctor),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for the Java asBinder callback. It is null until GetAsBinderHandler
		/// first runs.
		/// </summary>
		static Delegate cb_asBinder;
#pragma warning disable 0169
		/// <summary>
		/// The Register attribute on AsBinder names this method, so the runtime calls it by name
		/// when binding the Java method to managed code. The delegate is built once, and the static
		/// field keeps it reachable for as long as Java may call it.
		/// </summary>
		static Delegate GetAsBinderHandler ()
		{
			if (cb_asBinder == null)
				cb_asBinder = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_AsBinder);
			return cb_asBinder;
		}

		/// <summary>
		/// Entry point for Java calls to asBinder. It finds or creates the managed wrapper for
		/// native__this without taking ownership of that reference, calls the virtual AsBinder, and
		/// returns the result as a new local JNI reference for Java to receive.
		/// </summary>
		static IntPtr n_AsBinder (IntPtr jnienv, IntPtr native__this)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.AsBinder ());
		}
#pragma warning restore 0169

		static IntPtr id_asBinder;
		[global::Android.Runtime.Register ("asBinder", "()Landroid/os/IBinder;", "GetAsBinderHandler")]
		public virtual unsafe global::Android.OS.IBinder AsBinder ()
		{
			// The method ID is looked up once on class_ref and cached. The nonvirtual branch below
			// does not use this cache; it looks up its own ID from ThresholdClass on each call.
			if (id_asBinder == IntPtr.Zero)
				id_asBinder = JNIEnv.GetMethodID (class_ref, "asBinder", "()Landroid/os/IBinder;");
			try {
				// A virtual call is used only when the runtime type equals ThresholdType. For a
				// subclass the call is nonvirtual on ThresholdClass, so a subclass override of
				// AsBinder that calls base reaches the Java implementation instead of dispatching
				// back into the same override.
				if (GetType () == ThresholdType)
					return global::Java.Lang.Object.GetObject<global::Android.OS.IBinder> (JNIEnv.CallObjectMethod (Handle, id_asBinder), JniHandleOwnership.TransferLocalRef);
				else
					return global::Java.Lang.Object.GetObject<global::Android.OS.IBinder> (JNIEnv.CallNonvirtualObjectMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "asBinder", "()Landroid/os/IBinder;")), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		/// <summary>
		/// Cached delegate for the Java onTransact callback, through which each incoming Binder
		/// transaction arrives.
		/// </summary>
		static Delegate cb_onTransact_ILandroid_os_Parcel_Landroid_os_Parcel_I;
#pragma warning disable 0169
		static Delegate GetOnTransact_ILandroid_os_Parcel_Landroid_os_Parcel_IHandler ()
		{
			if (cb_onTransact_ILandroid_os_Parcel_Landroid_os_Parcel_I == null)
				cb_onTransact_ILandroid_os_Parcel_Landroid_os_Parcel_I = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, int, IntPtr, IntPtr, int, bool>) n_OnTransact_ILandroid_os_Parcel_Landroid_os_Parcel_I);
			return cb_onTransact_ILandroid_os_Parcel_Landroid_os_Parcel_I;
		}

		/// <summary>
		/// Unpacks a Binder transaction from Java: p0 is the transaction code, p1 the parcel with
		/// the request data, p2 the parcel for the reply and p3 the flags. Both parcels are wrapped
		/// without taking ownership, and the managed OnTransact result tells Java whether the code
		/// was handled.
		/// </summary>
		static bool n_OnTransact_ILandroid_os_Parcel_Landroid_os_Parcel_I (IntPtr jnienv, IntPtr native__this, int p0, IntPtr native_p1, IntPtr native_p2, int p3)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Parcel p1 = global::Java.Lang.Object.GetObject<global::Android.OS.Parcel> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Parcel p2 = global::Java.Lang.Object.GetObject<global::Android.OS.Parcel> (native_p2, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.OnTransact (p0, p1, p2, p3);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_addIdentitiesToFeed_Landroid_net_Uri_arrayJ;
#pragma warning disable 0169
		static Delegate GetAddIdentitiesToFeed_Landroid_net_Uri_arrayJHandler ()
		{
			if (cb_addIdentitiesToFeed_Landroid_net_Uri_arrayJ == null)
				cb_addIdentitiesToFeed_Landroid_net_Uri_arrayJ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_AddIdentitiesToFeed_Landroid_net_Uri_arrayJ);
			return cb_addIdentitiesToFeed_Landroid_net_Uri_arrayJ;
		}

		/// <summary>
		/// Handles Java calls to addIdentitiesToFeed. The feed Uri is wrapped, the long[] is copied
		/// into a new managed array, and the boolean from AddIdentitiesToFeed goes straight back to
		/// Java.
		/// </summary>
		static bool n_AddIdentitiesToFeed_Landroid_net_Uri_arrayJ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			// GetArray copies the Java elements into managed memory. Changes made by
			// AddIdentitiesToFeed touch only that copy until CopyArray writes them back. A null
			// Java array gives a null p1.
			long[] p1 = (long[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (long));
			bool __ret = __this.AddIdentitiesToFeed (p0, p1);
				// Writing the managed array back after the call makes in-place edits visible to
				// the Java caller. The null check skips the write when Java passed no array, since
				// there is nothing to write into.
				if (p1 != null)
					JNIEnv.CopyArray (p1, native_p1);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_addRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String_;
#pragma warning disable 0169
		static Delegate GetAddRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String_Handler ()
		{
			if (cb_addRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String_ == null)
				cb_addRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_AddRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String_);
			return cb_addRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String_;
		}

		/// <summary>
		/// Follows the same path as the long-array handler, but the Java String[] becomes a managed
		/// string[]. Its elements are copied back after AddRawIdentitiesToFeed returns, so a
		/// replaced string slot shows up in the Java array.
		/// </summary>
		static bool n_AddRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			string[] p1 = (string[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (string));
			bool __ret = __this.AddRawIdentitiesToFeed (p0, p1);
				if (p1 != null)
					JNIEnv.CopyArray (p1, native_p1);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_createControlFeed;
#pragma warning disable 0169
		static Delegate GetCreateControlFeedHandler ()
		{
			if (cb_createControlFeed == null)
				cb_createControlFeed = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_CreateControlFeed);
			return cb_createControlFeed;
		}

		/// <summary>
		/// Takes no arguments beyond the instance. The Uri returned by CreateControlFeed is turned
		/// into a new local reference, which Java receives as the method's result.
		/// </summary>
		static IntPtr n_CreateControlFeed (IntPtr jnienv, IntPtr native__this)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.ToLocalJniHandle (__this.CreateControlFeed ());
		}
#pragma warning restore 0169

		static Delegate cb_createControlFeedWithMembers_arrayJ;
#pragma warning disable 0169
		static Delegate GetCreateControlFeedWithMembers_arrayJHandler ()
		{
			if (cb_createControlFeedWithMembers_arrayJ == null)
				cb_createControlFeedWithMembers_arrayJ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_CreateControlFeedWithMembers_arrayJ);
			return cb_createControlFeedWithMembers_arrayJ;
		}

		/// <summary>
		/// Converts the member ids, calls CreateControlFeedWithMembers and converts its Uri to a
		/// JNI handle before copying the ids back. The returned handle is therefore fixed before
		/// the array write-back runs.
		/// </summary>
		static IntPtr n_CreateControlFeedWithMembers_arrayJ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			long[] p0 = (long[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (long));
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CreateControlFeedWithMembers (p0));
				if (p0 != null)
					JNIEnv.CopyArray (p0, native_p0);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_createFeed_Ljava_lang_String_Landroid_net_Uri_arrayJ;
#pragma warning disable 0169
		static Delegate GetCreateFeed_Ljava_lang_String_Landroid_net_Uri_arrayJHandler ()
		{
			if (cb_createFeed_Ljava_lang_String_Landroid_net_Uri_arrayJ == null)
				cb_createFeed_Ljava_lang_String_Landroid_net_Uri_arrayJ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_CreateFeed_Ljava_lang_String_Landroid_net_Uri_arrayJ);
			return cb_createFeed_Ljava_lang_String_Landroid_net_Uri_arrayJ;
		}

		/// <summary>
		/// Handles createFeed with three arguments: a Java string copied into a managed string, a
		/// Uri wrapper and a copied long[]. Only the long[] is written back after the call, because
		/// strings are immutable on both sides.
		/// </summary>
		static IntPtr n_CreateFeed_Ljava_lang_String_Landroid_net_Uri_arrayJ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string p0 = JNIEnv.GetString (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p1 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p1, JniHandleOwnership.DoNotTransfer);
			long[] p2 = (long[]) JNIEnv.GetArray (native_p2, JniHandleOwnership.DoNotTransfer, typeof (long));
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CreateFeed (p0, p1, p2));
				if (p2 != null)
					JNIEnv.CopyArray (p2, native_p2);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_createFeedWithMembers_arrayJ;
#pragma warning disable 0169
		static Delegate GetCreateFeedWithMembers_arrayJHandler ()
		{
			if (cb_createFeedWithMembers_arrayJ == null)
				cb_createFeedWithMembers_arrayJ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_CreateFeedWithMembers_arrayJ);
			return cb_createFeedWithMembers_arrayJ;
		}

		/// <summary>
		/// Same shape as the control-feed handler with members: ids in, Uri out, ids copied back
		/// after the call. An empty Java array gives an empty managed array, and CopyArray then has
		/// no elements to write.
		/// </summary>
		static IntPtr n_CreateFeedWithMembers_arrayJ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			long[] p0 = (long[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (long));
			IntPtr __ret = JNIEnv.ToLocalJniHandle (__this.CreateFeedWithMembers (p0));
				if (p0 != null)
					JNIEnv.CopyArray (p0, native_p0);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_getHotSpots;
#pragma warning disable 0169
		static Delegate GetGetHotSpotsHandler ()
		{
			if (cb_getHotSpots == null)
				cb_getHotSpots = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr>) n_GetHotSpots);
			return cb_getHotSpots;
		}

		/// <summary>
		/// NewArray builds a Java array from the OsmHotSpot[] that GetHotSpots returns, using the
		/// Java object behind each element. There is no input array, so nothing is copied back.
		/// </summary>
		static IntPtr n_GetHotSpots (IntPtr jnienv, IntPtr native__this)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return JNIEnv.NewArray (__this.GetHotSpots ());
		}
#pragma warning restore 0169

		static Delegate cb_getLocalBlobPath_Landroid_net_Uri_;
#pragma warning disable 0169
		static Delegate GetGetLocalBlobPath_Landroid_net_Uri_Handler ()
		{
			if (cb_getLocalBlobPath_Landroid_net_Uri_ == null)
				cb_getLocalBlobPath_Landroid_net_Uri_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetLocalBlobPath_Landroid_net_Uri_);
			return cb_getLocalBlobPath_Landroid_net_Uri_;
		}

		/// <summary>
		/// NewString copies the string from GetLocalBlobPath into a new Java string, and that
		/// reference is what Java receives.
		/// </summary>
		static IntPtr n_GetLocalBlobPath_Landroid_net_Uri_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			IntPtr __ret = JNIEnv.NewString (__this.GetLocalBlobPath (p0));
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_getLocalBlobPaths_arrayLandroid_net_Uri_;
#pragma warning disable 0169
		static Delegate GetGetLocalBlobPaths_arrayLandroid_net_Uri_Handler ()
		{
			if (cb_getLocalBlobPaths_arrayLandroid_net_Uri_ == null)
				cb_getLocalBlobPaths_arrayLandroid_net_Uri_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_GetLocalBlobPaths_arrayLandroid_net_Uri_);
			return cb_getLocalBlobPaths_arrayLandroid_net_Uri_;
		}

		/// <summary>
		/// Uri[] in, string[] out. Each Java Uri in the array is wrapped in the managed copy, the
		/// returned managed strings become a new Java String[], and the Uri array is written back
		/// afterwards.
		/// </summary>
		static IntPtr n_GetLocalBlobPaths_arrayLandroid_net_Uri_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri[] p0 = (global::Android.Net.Uri[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (global::Android.Net.Uri));
			IntPtr __ret = JNIEnv.NewArray (__this.GetLocalBlobPaths (p0));
				if (p0 != null)
					JNIEnv.CopyArray (p0, native_p0);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_getSyncLimit_Landroid_net_Uri_;
#pragma warning disable 0169
		static Delegate GetGetSyncLimit_Landroid_net_Uri_Handler ()
		{
			if (cb_getSyncLimit_Landroid_net_Uri_ == null)
				cb_getSyncLimit_Landroid_net_Uri_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, long>) n_GetSyncLimit_Landroid_net_Uri_);
			return cb_getSyncLimit_Landroid_net_Uri_;
		}

		/// <summary>
		/// The result needs no conversion, because a JNI jlong and a C# long are both 64-bit signed
		/// integers, so the value is returned as is.
		/// </summary>
		static long n_GetSyncLimit_Landroid_net_Uri_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			long __ret = __this.GetSyncLimit (p0);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_isBlobAvailable_Landroid_net_Uri_;
#pragma warning disable 0169
		static Delegate GetIsBlobAvailable_Landroid_net_Uri_Handler ()
		{
			if (cb_isBlobAvailable_Landroid_net_Uri_ == null)
				cb_isBlobAvailable_Landroid_net_Uri_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool>) n_IsBlobAvailable_Landroid_net_Uri_);
			return cb_isBlobAvailable_Landroid_net_Uri_;
		}

		/// <summary>
		/// A bool return maps directly to the JNI boolean result, so the value from IsBlobAvailable
		/// is returned without making any handle.
		/// </summary>
		static bool n_IsBlobAvailable_Landroid_net_Uri_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.IsBlobAvailable (p0);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_isBlobAvailableMulti_arrayLandroid_net_Uri_;
#pragma warning disable 0169
		static Delegate GetIsBlobAvailableMulti_arrayLandroid_net_Uri_Handler ()
		{
			if (cb_isBlobAvailableMulti_arrayLandroid_net_Uri_ == null)
				cb_isBlobAvailableMulti_arrayLandroid_net_Uri_ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr>) n_IsBlobAvailableMulti_arrayLandroid_net_Uri_);
			return cb_isBlobAvailableMulti_arrayLandroid_net_Uri_;
		}

		/// <summary>
		/// The bool[] from IsBlobAvailableMulti becomes a new Java boolean array. The input Uri[]
		/// is written back only after that conversion.
		/// </summary>
		static IntPtr n_IsBlobAvailableMulti_arrayLandroid_net_Uri_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri[] p0 = (global::Android.Net.Uri[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (global::Android.Net.Uri));
			IntPtr __ret = JNIEnv.NewArray (__this.IsBlobAvailableMulti (p0));
				if (p0 != null)
					JNIEnv.CopyArray (p0, native_p0);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_lookupIdentities_arrayLjava_lang_String_Z;
#pragma warning disable 0169
		static Delegate GetLookupIdentities_arrayLjava_lang_String_ZHandler ()
		{
			if (cb_lookupIdentities_arrayLjava_lang_String_Z == null)
				cb_lookupIdentities_arrayLjava_lang_String_Z = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, bool, IntPtr>) n_LookupIdentities_arrayLjava_lang_String_Z);
			return cb_lookupIdentities_arrayLjava_lang_String_Z;
		}

		/// <summary>
		/// p1 arrives as a plain bool, so only the string array needs converting. The long[] that
		/// LookupIdentities returns becomes a new Java long array, and the strings are then copied
		/// back into the caller's array.
		/// </summary>
		static IntPtr n_LookupIdentities_arrayLjava_lang_String_Z (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, bool p1)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			string[] p0 = (string[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (string));
			IntPtr __ret = JNIEnv.NewArray (__this.LookupIdentities (p0, p1));
				if (p0 != null)
					JNIEnv.CopyArray (p0, native_p0);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_removeIdentitiesFromFeed_Landroid_net_Uri_arrayJ;
#pragma warning disable 0169
		static Delegate GetRemoveIdentitiesFromFeed_Landroid_net_Uri_arrayJHandler ()
		{
			if (cb_removeIdentitiesFromFeed_Landroid_net_Uri_arrayJ == null)
				cb_removeIdentitiesFromFeed_Landroid_net_Uri_arrayJ = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, IntPtr, bool>) n_RemoveIdentitiesFromFeed_Landroid_net_Uri_arrayJ);
			return cb_removeIdentitiesFromFeed_Landroid_net_Uri_arrayJ;
		}

		/// <summary>
		/// Mirrors the add-identities handler. The Uri is wrapped, the long[] is copied in, the
		/// boolean from RemoveIdentitiesFromFeed is returned, and the ids are written back only
		/// when the Java array was not null.
		/// </summary>
		static bool n_RemoveIdentitiesFromFeed_Landroid_net_Uri_arrayJ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			long[] p1 = (long[]) JNIEnv.GetArray (native_p1, JniHandleOwnership.DoNotTransfer, typeof (long));
			bool __ret = __this.RemoveIdentitiesFromFeed (p0, p1);
				if (p1 != null)
					JNIEnv.CopyArray (p1, native_p1);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_requestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle_;
#pragma warning disable 0169
		/// <summary>
		/// Built as an Action rather than a Func because requestBlob returns void, so the JNI
		/// callback has no result to hand back.
		/// </summary>
		static Delegate GetRequestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle_Handler ()
		{
			if (cb_requestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle_ == null)
				cb_requestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_RequestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle_);
			return cb_requestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle_;
		}

		/// <summary>
		/// Wraps the Uri, the Messenger and the Bundle without taking ownership of their references
		/// and passes them to RequestBlob. Nothing is returned, and nothing is copied back because
		/// none of the arguments is an array.
		/// </summary>
		static void n_RequestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Messenger p1 = global::Java.Lang.Object.GetObject<global::Android.OS.Messenger> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Bundle p2 = global::Java.Lang.Object.GetObject<global::Android.OS.Bundle> (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.RequestBlob (p0, p1, p2);
		}
#pragma warning restore 0169

		static Delegate cb_requestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle_;
#pragma warning disable 0169
		static Delegate GetRequestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle_Handler ()
		{
			if (cb_requestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle_ == null)
				cb_requestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_RequestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle_);
			return cb_requestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle_;
		}

		/// <summary>
		/// Two of the three arguments are arrays. The Uri[] and the Bundle[] are each copied into
		/// managed arrays, while the single Messenger is wrapped. After RequestBlobs returns, each
		/// array is written back only if Java passed it non-null, so a null Bundle[] still lets the
		/// Uri[] write-back run.
		/// </summary>
		static void n_RequestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri[] p0 = (global::Android.Net.Uri[]) JNIEnv.GetArray (native_p0, JniHandleOwnership.DoNotTransfer, typeof (global::Android.Net.Uri));
			global::Android.OS.Messenger p1 = global::Java.Lang.Object.GetObject<global::Android.OS.Messenger> (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Android.OS.Bundle[] p2 = (global::Android.OS.Bundle[]) JNIEnv.GetArray (native_p2, JniHandleOwnership.DoNotTransfer, typeof (global::Android.OS.Bundle));
			__this.RequestBlobs (p0, p1, p2);
				if (p0 != null)
					JNIEnv.CopyArray (p0, native_p0);
				if (p2 != null)
					JNIEnv.CopyArray (p2, native_p2);
		}
#pragma warning restore 0169

		static Delegate cb_requestSyncLimit_Landroid_net_Uri_J;
#pragma warning disable 0169
		static Delegate GetRequestSyncLimit_Landroid_net_Uri_JHandler ()
		{
			if (cb_requestSyncLimit_Landroid_net_Uri_J == null)
				cb_requestSyncLimit_Landroid_net_Uri_J = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, IntPtr, long, bool>) n_RequestSyncLimit_Landroid_net_Uri_J);
			return cb_requestSyncLimit_Landroid_net_Uri_J;
		}

		/// <summary>
		/// The long p1 is passed through unchanged; only the Uri needs wrapping before
		/// RequestSyncLimit is called.
		/// </summary>
		static bool n_RequestSyncLimit_Landroid_net_Uri_J (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, long p1)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			bool __ret = __this.RequestSyncLimit (p0, p1);
			return __ret;
		}
#pragma warning restore 0169

		static Delegate cb_sendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri_;
#pragma warning disable 0169
		static Delegate GetSendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri_Handler ()
		{
			if (cb_sendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri_ == null)
				cb_sendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri_);
			return cb_sendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri_;
		}

		/// <summary>
		/// Both Uris are wrapped without taking ownership and handed to SendAnimatedGif in the
		/// order Java passed them.
		/// </summary>
		static void n_SendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p1 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.SendAnimatedGif (p0, p1);
		}
#pragma warning restore 0169

		static Delegate cb_sendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent_;
#pragma warning disable 0169
		static Delegate GetSendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent_Handler ()
		{
			if (cb_sendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent_ == null)
				cb_sendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent_);
			return cb_sendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent_;
		}

		/// <summary>
		/// Wraps the Uri and the Intent and forwards them to SendContentFromIntent. The wrapper
		/// refers to the same Java Intent the caller holds.
		/// </summary>
		static void n_SendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Content.Intent p1 = global::Java.Lang.Object.GetObject<global::Android.Content.Intent> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.SendContentFromIntent (p0, p1);
		}
#pragma warning restore 0169

		static Delegate cb_sendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String_Handler ()
		{
			if (cb_sendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String_ == null)
				cb_sendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_SendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String_);
			return cb_sendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String_;
		}

		/// <summary>
		/// Both trailing Java strings are copied into managed strings, and SendObj is then called
		/// with the Uri first.
		/// </summary>
		static void n_SendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			string p2 = JNIEnv.GetString (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.SendObj (p0, p1, p2);
		}
#pragma warning restore 0169

		static Delegate cb_sendPicture_Landroid_net_Uri_Landroid_net_Uri_;
#pragma warning disable 0169
		static Delegate GetSendPicture_Landroid_net_Uri_Landroid_net_Uri_Handler ()
		{
			if (cb_sendPicture_Landroid_net_Uri_Landroid_net_Uri_ == null)
				cb_sendPicture_Landroid_net_Uri_Landroid_net_Uri_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SendPicture_Landroid_net_Uri_Landroid_net_Uri_);
			return cb_sendPicture_Landroid_net_Uri_Landroid_net_Uri_;
		}

		/// <summary>
		/// Same two-Uri path as the animated-GIF handler, forwarding to SendPicture.
		/// </summary>
		static void n_SendPicture_Landroid_net_Uri_Landroid_net_Uri_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p1 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.SendPicture (p0, p1);
		}
#pragma warning restore 0169

		static Delegate cb_sendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl_;
#pragma warning disable 0169
		static Delegate GetSendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl_Handler ()
		{
			if (cb_sendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl_ == null)
				cb_sendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl_);
			return cb_sendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl_;
		}

		/// <summary>
		/// The Uri and the Rdl are both wrapped, then SendRdl receives them. No value flows back to
		/// Java.
		/// </summary>
		static void n_SendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			// Rdl is looked up as a managed wrapper over the Java zaldaria/osm/Rdl instance that
			// is passed in.
			global::Zaldaria.Osm.Rdl p1 = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.Rdl> (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.SendRdl (p0, p1);
		}
#pragma warning restore 0169

		static Delegate cb_sendText_Landroid_net_Uri_Ljava_lang_String_;
#pragma warning disable 0169
		static Delegate GetSendText_Landroid_net_Uri_Ljava_lang_String_Handler ()
		{
			if (cb_sendText_Landroid_net_Uri_Ljava_lang_String_ == null)
				cb_sendText_Landroid_net_Uri_Ljava_lang_String_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr>) n_SendText_Landroid_net_Uri_Ljava_lang_String_);
			return cb_sendText_Landroid_net_Uri_Ljava_lang_String_;
		}

		/// <summary>
		/// The text is copied from the Java string before SendText runs, so the managed side works
		/// on its own string.
		/// </summary>
		static void n_SendText_Landroid_net_Uri_Ljava_lang_String_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			__this.SendText (p0, p1);
		}
#pragma warning restore 0169

		static Delegate cb_updateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri_;
#pragma warning disable 0169
		static Delegate GetUpdateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri_Handler ()
		{
			if (cb_updateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri_ == null)
				cb_updateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri_ = JNINativeWrapper.CreateDelegate ((Action<IntPtr, IntPtr, IntPtr, IntPtr, IntPtr>) n_UpdateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri_);
			return cb_updateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri_;
		}

		/// <summary>
		/// Keeps the arguments in the order Java sends them: a Uri, a string copied by GetString,
		/// then a second Uri, all passed to UpdateFeedDetails.
		/// </summary>
		static void n_UpdateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri_ (IntPtr jnienv, IntPtr native__this, IntPtr native_p0, IntPtr native_p1, IntPtr native_p2)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p0 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p0, JniHandleOwnership.DoNotTransfer);
			string p1 = JNIEnv.GetString (native_p1, JniHandleOwnership.DoNotTransfer);
			global::Android.Net.Uri p2 = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (native_p2, JniHandleOwnership.DoNotTransfer);
			__this.UpdateFeedDetails (p0, p1, p2);
		}
#pragma warning restore 0169

		static Delegate cb_isLoggedIn;
#pragma warning disable 0169
		/// <summary>
		/// Handler for the getter of the IsLoggedIn property. The binding goes through the Register
		/// attribute placed on the get accessor.
		/// </summary>
		static Delegate GetIsLoggedInHandler ()
		{
			if (cb_isLoggedIn == null)
				cb_isLoggedIn = JNINativeWrapper.CreateDelegate ((Func<IntPtr, IntPtr, bool>) n_IsLoggedIn);
			return cb_isLoggedIn;
		}

		/// <summary>
		/// Reads the abstract IsLoggedIn property and returns its bool directly as the JNI result.
		/// </summary>
		static bool n_IsLoggedIn (IntPtr jnienv, IntPtr native__this)
		{
			global::Zaldaria.Osm.OsmServiceStub __this = global::Java.Lang.Object.GetObject<global::Zaldaria.Osm.OsmServiceStub> (jnienv, native__this, JniHandleOwnership.DoNotTransfer);
			return __this.IsLoggedIn;
		}
#pragma warning restore 0169

		/// <summary>
		/// The Register values give the Java name, the JNI signature and the handler getter. Here
		/// (Landroid/net/Uri;[J)Z reads as a Uri and a long[] in and a boolean out, matching the C#
		/// parameters and return type.
		/// </summary>
		[global::Android.Runtime.Register ("addIdentitiesToFeed", "(Landroid/net/Uri;[J)Z", "GetAddIdentitiesToFeed_Landroid_net_Uri_arrayJHandler")]
		public abstract bool AddIdentitiesToFeed (global::Android.Net.Uri p0, long[] p1);


		[global::Android.Runtime.Register ("addRawIdentitiesToFeed", "(Landroid/net/Uri;[Ljava/lang/String;)Z", "GetAddRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String_Handler")]
		public abstract bool AddRawIdentitiesToFeed (global::Android.Net.Uri p0, string[] p1);


		/// <summary>
		/// ()Landroid/net/Uri; means no parameters and a Uri result. The implementation supplies
		/// the Uri that n_CreateControlFeed hands back to Java.
		/// </summary>
		[global::Android.Runtime.Register ("createControlFeed", "()Landroid/net/Uri;", "GetCreateControlFeedHandler")]
		public abstract global::Android.Net.Uri CreateControlFeed ();


		[global::Android.Runtime.Register ("createControlFeedWithMembers", "([J)Landroid/net/Uri;", "GetCreateControlFeedWithMembers_arrayJHandler")]
		public abstract global::Android.Net.Uri CreateControlFeedWithMembers (long[] p0);


		/// <summary>
		/// The signature lists a String, a Uri and a long[] in the same order that n_CreateFeed
		/// passes p0, p1 and p2.
		/// </summary>
		[global::Android.Runtime.Register ("createFeed", "(Ljava/lang/String;Landroid/net/Uri;[J)Landroid/net/Uri;", "GetCreateFeed_Ljava_lang_String_Landroid_net_Uri_arrayJHandler")]
		public abstract global::Android.Net.Uri CreateFeed (string p0, global::Android.Net.Uri p1, long[] p2);


		[global::Android.Runtime.Register ("createFeedWithMembers", "([J)Landroid/net/Uri;", "GetCreateFeedWithMembers_arrayJHandler")]
		public abstract global::Android.Net.Uri CreateFeedWithMembers (long[] p0);


		/// <summary>
		/// The return type is bound as zaldaria/osm/OsmHotSpot[]. The element type must stay a
		/// Java-bound class for NewArray to work.
		/// </summary>
		[global::Android.Runtime.Register ("getHotSpots", "()[Lzaldaria/osm/OsmHotSpot;", "GetGetHotSpotsHandler")]
		public abstract global::Zaldaria.Osm.OsmHotSpot[] GetHotSpots ();


		/// <summary>
		/// Ljava/lang/String; as the result type is the single Java string that n_GetLocalBlobPath
		/// builds with NewString.
		/// </summary>
		[global::Android.Runtime.Register ("getLocalBlobPath", "(Landroid/net/Uri;)Ljava/lang/String;", "GetGetLocalBlobPath_Landroid_net_Uri_Handler")]
		public abstract string GetLocalBlobPath (global::Android.Net.Uri p0);


		/// <summary>
		/// [Ljava/lang/String; marks a Java String array result, which n_GetLocalBlobPaths produces
		/// from the returned string[].
		/// </summary>
		[global::Android.Runtime.Register ("getLocalBlobPaths", "([Landroid/net/Uri;)[Ljava/lang/String;", "GetGetLocalBlobPaths_arrayLandroid_net_Uri_Handler")]
		public abstract string[] GetLocalBlobPaths (global::Android.Net.Uri[] p0);


		/// <summary>
		/// J in the signature is the JNI code for a long, matching the 64-bit value that
		/// n_GetSyncLimit returns.
		/// </summary>
		[global::Android.Runtime.Register ("getSyncLimit", "(Landroid/net/Uri;)J", "GetGetSyncLimit_Landroid_net_Uri_Handler")]
		public abstract long GetSyncLimit (global::Android.Net.Uri p0);


		[global::Android.Runtime.Register ("isBlobAvailable", "(Landroid/net/Uri;)Z", "GetIsBlobAvailable_Landroid_net_Uri_Handler")]
		public abstract bool IsBlobAvailable (global::Android.Net.Uri p0);


		/// <summary>
		/// [Z denotes a Java boolean array, matching the bool[] that n_IsBlobAvailableMulti
		/// converts with NewArray.
		/// </summary>
		[global::Android.Runtime.Register ("isBlobAvailableMulti", "([Landroid/net/Uri;)[Z", "GetIsBlobAvailableMulti_arrayLandroid_net_Uri_Handler")]
		public abstract bool[] IsBlobAvailableMulti (global::Android.Net.Uri[] p0);


		/// <summary>
		/// The Z after the string array is the boolean flag p1, and [J is the long[] result.
		/// </summary>
		[global::Android.Runtime.Register ("lookupIdentities", "([Ljava/lang/String;Z)[J", "GetLookupIdentities_arrayLjava_lang_String_ZHandler")]
		public abstract long[] LookupIdentities (string[] p0, bool p1);


		[global::Android.Runtime.Register ("removeIdentitiesFromFeed", "(Landroid/net/Uri;[J)Z", "GetRemoveIdentitiesFromFeed_Landroid_net_Uri_arrayJHandler")]
		public abstract bool RemoveIdentitiesFromFeed (global::Android.Net.Uri p0, long[] p1);


		/// <summary>
		/// V marks a void Java method, which is why its handler delegate is an Action with no
		/// result.
		/// </summary>
		[global::Android.Runtime.Register ("requestBlob", "(Landroid/net/Uri;Landroid/os/Messenger;Landroid/os/Bundle;)V", "GetRequestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle_Handler")]
		public abstract void RequestBlob (global::Android.Net.Uri p0, global::Android.OS.Messenger p1, global::Android.OS.Bundle p2);


		/// <summary>
		/// Two array parameters appear here, [Landroid/net/Uri; and [Landroid/os/Bundle;, with a
		/// single Messenger between them. Both arrays are written back after the call.
		/// </summary>
		[global::Android.Runtime.Register ("requestBlobs", "([Landroid/net/Uri;Landroid/os/Messenger;[Landroid/os/Bundle;)V", "GetRequestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle_Handler")]
		public abstract void RequestBlobs (global::Android.Net.Uri[] p0, global::Android.OS.Messenger p1, global::Android.OS.Bundle[] p2);


		/// <summary>
		/// (Landroid/net/Uri;J)Z takes a Uri and a long and returns a boolean, all passed through
		/// n_RequestSyncLimit without array copying.
		/// </summary>
		[global::Android.Runtime.Register ("requestSyncLimit", "(Landroid/net/Uri;J)Z", "GetRequestSyncLimit_Landroid_net_Uri_JHandler")]
		public abstract bool RequestSyncLimit (global::Android.Net.Uri p0, long p1);


		[global::Android.Runtime.Register ("sendAnimatedGif", "(Landroid/net/Uri;Landroid/net/Uri;)V", "GetSendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri_Handler")]
		public abstract void SendAnimatedGif (global::Android.Net.Uri p0, global::Android.Net.Uri p1);


		[global::Android.Runtime.Register ("sendContentFromIntent", "(Landroid/net/Uri;Landroid/content/Intent;)V", "GetSendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent_Handler")]
		public abstract void SendContentFromIntent (global::Android.Net.Uri p0, global::Android.Content.Intent p1);


		[global::Android.Runtime.Register ("sendObj", "(Landroid/net/Uri;Ljava/lang/String;Ljava/lang/String;)V", "GetSendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String_Handler")]
		public abstract void SendObj (global::Android.Net.Uri p0, string p1, string p2);


		[global::Android.Runtime.Register ("sendPicture", "(Landroid/net/Uri;Landroid/net/Uri;)V", "GetSendPicture_Landroid_net_Uri_Landroid_net_Uri_Handler")]
		public abstract void SendPicture (global::Android.Net.Uri p0, global::Android.Net.Uri p1);


		/// <summary>
		/// Lzaldaria/osm/Rdl; names a Java class from the same package, so the managed Rdl type
		/// must be bound to that Java class for the wrapper lookup in n_SendRdl to succeed.
		/// </summary>
		[global::Android.Runtime.Register ("sendRdl", "(Landroid/net/Uri;Lzaldaria/osm/Rdl;)V", "GetSendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl_Handler")]
		public abstract void SendRdl (global::Android.Net.Uri p0, global::Zaldaria.Osm.Rdl p1);


		[global::Android.Runtime.Register ("sendText", "(Landroid/net/Uri;Ljava/lang/String;)V", "GetSendText_Landroid_net_Uri_Ljava_lang_String_Handler")]
		public abstract void SendText (global::Android.Net.Uri p0, string p1);


		/// <summary>
		/// Two Uris surround a String here, and n_UpdateFeedDetails converts each of the three in
		/// that order.
		/// </summary>
		[global::Android.Runtime.Register ("updateFeedDetails", "(Landroid/net/Uri;Ljava/lang/String;Landroid/net/Uri;)V", "GetUpdateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri_Handler")]
		public abstract void UpdateFeedDetails (global::Android.Net.Uri p0, string p1, global::Android.Net.Uri p2);


		/// <summary>
		/// The Register attribute sits on the get accessor because Java exposes this as the method
		/// isLoggedIn with signature ()Z. A subclass implements it as a read-only property.
		/// </summary>
		public abstract bool IsLoggedIn {
			[global::Android.Runtime.Register ("isLoggedIn", "()Z", "GetIsLoggedInHandler")]
			get;
		}

	}

}
