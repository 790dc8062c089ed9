/*
 * Acts as the managed base for a binder that serves the out-of-band messaging calls: a subclass
 * supplies the abstract members, and the constructor gives each instance a new Java peer. The same
 * object is therefore both the service implementation and, through AsBinder, the IBinder that
 * clients receive.
 */
using System;
using Android.Runtime;

namespace Zaldaria.Osm {
	/// <summary>
	///<para>Abstract stub for a zaldaria/osm/IOobService, the binder an out-of-band messaging
	/// service hands its clients (as OsmServiceStub is for IOsmService).</para>
	/// </summary>
	/// <java-name>zaldaria/osm/IOobService$Stub</java-name>
	[global::Android.Runtime.Register ("zaldaria/osm/IOobService$Stub", DoNotGenerateAcw=true)]
	public abstract class OobServiceStub : global::Android.OS.Binder, global::Zaldaria.Osm.IOobService {
		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("zaldaria/osm/IOobService$Stub", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override global::System.Type ThresholdType {
			get { return typeof (OobServiceStub); }
		}

		/// <summary>
		/// Adopts a Java reference that already exists, under the given ownership rule, instead of
		/// creating a new object.
		/// </summary>
		protected OobServiceStub (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		static IntPtr id_ctor;
		[global::Android.Runtime.Register (".ctor", "()V", "")]
		public OobServiceStub () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// A handle that is already set means the peer exists, so the constructor must not
			// create a second Java object.
			if (Handle != IntPtr.Zero)
				return;

			// Each concrete subclass gets a Java instance of its own registered type, found
			// through GetType(), so calls made on the Java side reach its overrides.
			// StartCreateInstance allocates the object and SetHandle takes over the local
			// reference. Only after that does FinishCreateInstance run the ()V constructor.
			if (GetType () != typeof (OobServiceStub)) {
				SetHandle (
						JNIEnv.StartCreateInstance (GetType (), "()V"),
						JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V");
				return;
			}

			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (
					JNIEnv.StartCreateInstance (class_ref, id_ctor),
					JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor);
		}

		/// <summary>
		/// The stub is its own binder: a client in this process gets the stub itself.
		/// </summary>
		[global::Android.Runtime.Register ("asBinder", "()Landroid/os/IBinder;", "")]
		public virtual global::Android.OS.IBinder AsBinder ()
		{
			return this;
		}

		public abstract bool SmsParticipation { get; set; }

		public abstract void CancelAvailabilityChecks ();

		public abstract bool IsIdentityAvailableForSending (string p0);

		public abstract int IsMessagingAvailable (string p0, string[] p1, bool p2);

		public abstract void MarkConversationRead (string p0, string[] p1, long p2);

		public abstract bool SendMessage (string p0, string[] p1, string p2, string p3, string p4, string p5);
	}
}
