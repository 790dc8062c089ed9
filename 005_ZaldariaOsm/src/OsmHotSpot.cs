/*
 * Wraps a Java OsmHotSpot. It either adopts a reference that Java already holds or, from managed
 * code, creates a fresh Java object through the no-argument constructor.
 */
using System;
using Android.Runtime;

namespace Zaldaria.Osm {
	/// <summary>
	/// Binding of the Java class zaldaria/osm/OsmHotSpot: a place the service reports from
	/// getHotSpots, carried across the binder as a parcelable.
	/// </summary>
	[Register ("zaldaria/osm/OsmHotSpot", DoNotGenerateAcw = true)]
	public partial class OsmHotSpot : Java.Lang.Object, Android.OS.IParcelable {

		internal static IntPtr java_class_handle;
		static IntPtr id_ctor;

		internal static IntPtr class_ref {
			get { return JNIEnv.FindClass ("zaldaria/osm/OsmHotSpot", ref java_class_handle); }
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (OsmHotSpot); }
		}

		protected OsmHotSpot (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		[Register (".ctor", "()V", "")]
		public OsmHotSpot () : base (IntPtr.Zero, JniHandleOwnership.DoNotTransfer)
		{
			// If a handle was already set, no new Java object is made.
			if (Handle != IntPtr.Zero)
				return;

			// A managed subclass creates an instance of its own Java type so that its overrides
			// are reachable. A plain OsmHotSpot calls the ()V constructor and looks up its ID only
			// once, into id_ctor. The empty JValue arrays are the constructor's zero arguments.
			if (GetType () != typeof (OsmHotSpot)) {
				SetHandle (JNIEnv.StartCreateInstance (GetType (), "()V", new JValue [0]), JniHandleOwnership.TransferLocalRef);
				JNIEnv.FinishCreateInstance (Handle, "()V", new JValue [0]);
				return;
			}

			if (id_ctor == IntPtr.Zero)
				id_ctor = JNIEnv.GetMethodID (class_ref, "<init>", "()V");
			SetHandle (JNIEnv.StartCreateInstance (class_ref, id_ctor, new JValue [0]), JniHandleOwnership.TransferLocalRef);
			JNIEnv.FinishCreateInstance (Handle, class_ref, id_ctor, new JValue [0]);
		}
	}
}
