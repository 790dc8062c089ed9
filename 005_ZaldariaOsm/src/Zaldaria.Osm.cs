/*
 * Wraps a Java object of the registered stub type so that managed code can call its three members
 * through JNI. Each member looks up its Java method ID the first time it is used and keeps it in a
 * static field shared by all instances. It then calls the method on this object's Handle and
 * converts the result to a managed bool, Uri or OsmHotSpot array.
 */
using System;
using Android.Runtime;

namespace Zaldaria.Osm
{
	[global::Android.Runtime.Register ("zaldaria/osm/IOsmService$Stub", DoNotGenerateAcw=true)]
	internal partial class OsmServiceStubInvoker : global::Zaldaria.Osm.OsmServiceStub {
		/// <summary>
		/// Takes an existing Java reference, and transfer says how ownership of that reference
		/// passes to this wrapper.
		/// </summary>
		public OsmServiceStubInvoker (IntPtr handle, global::Android.Runtime.JniHandleOwnership transfer) : base (handle, transfer) {}

		static IntPtr id_isLoggedIn;
		public override bool IsLoggedIn {
			// Metadata.xml XPath method reference: path="/api/package[@name='zaldaria.osm']/interface[@name='IOsmService']/method[@name='isLoggedIn' and count(parameter)=0]"
			[Register ("isLoggedIn", "()Z", "GetIsLoggedInHandler")]
			get {
				// A zero ID means the method has not been looked up yet. The lookup uses class_ref
				// with the name and the JNI signature "()Z", so both must match the Java method
				// exactly.
				if (id_isLoggedIn == IntPtr.Zero)
					id_isLoggedIn = JNIEnv.GetMethodID (class_ref, "isLoggedIn", "()Z");
				try {
					return JNIEnv.CallBooleanMethod  (Handle, id_isLoggedIn);
				} finally {
				}
			}
		}

		protected override Type ThresholdType {
			get { return typeof (OsmServiceStubInvoker); }
		}

		static IntPtr id_createControlFeed;
		// Metadata.xml XPath method reference: path="/api/package[@name='zaldaria.osm']/interface[@name='IOsmService']/method[@name='createControlFeed' and count(parameter)=0]"
		[Register ("createControlFeed", "()Landroid/net/Uri;", "GetCreateControlFeedHandler")]
		public override global::Android.Net.Uri CreateControlFeed ()
		{
			if (id_createControlFeed == IntPtr.Zero)
				id_createControlFeed = JNIEnv.GetMethodID (class_ref, "createControlFeed", "()Landroid/net/Uri;");
			try {
				// TransferLocalRef hands the returned local reference to the Uri wrapper.
				return global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (JNIEnv.CallObjectMethod  (Handle, id_createControlFeed), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
		}

		static IntPtr id_getHotSpots;
		// Metadata.xml XPath method reference: path="/api/package[@name='zaldaria.osm']/interface[@name='IOsmService']/method[@name='getHotSpots' and count(parameter)=0]"
		[Register ("getHotSpots", "()[Lzaldaria/osm/OsmHotSpot;", "GetGetHotSpotsHandler")]
		public override global::Zaldaria.Osm.OsmHotSpot[] GetHotSpots ()
		{
			if (id_getHotSpots == IntPtr.Zero)
				id_getHotSpots = JNIEnv.GetMethodID (class_ref, "getHotSpots", "()[Lzaldaria/osm/OsmHotSpot;");
			try {
				// JNIEnv.GetArray turns the returned Java array into a managed array whose element
				// type is OsmHotSpot, and the cast relies on that element type.
				return (global::Zaldaria.Osm.OsmHotSpot[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod  (Handle, id_getHotSpots), JniHandleOwnership.TransferLocalRef, typeof (global::Zaldaria.Osm.OsmHotSpot));
			} finally {
			}
		}
	}

}
