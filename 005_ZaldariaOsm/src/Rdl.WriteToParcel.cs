using System;
using Android.Runtime;

namespace Zaldaria.Osm {
	public partial class Rdl {

		/// <summary>
		/// writeToParcel of zaldaria/osm/Rdl, the method n_WriteToParcel_Landroid_os_Parcel_I hands
		/// Java's calls to. As with DescribeContents, only the exact bound type calls it virtually;
		/// a managed subclass calls the Java implementation nonvirtually.
		/// </summary>
		[Register ("writeToParcel", "(Landroid/os/Parcel;I)V", "GetWriteToParcel_Landroid_os_Parcel_IHandler")]
		public virtual void WriteToParcel (Android.OS.Parcel dest, Android.OS.ParcelableWriteFlags flags)
		{
			if (id_writeToParcel_Landroid_os_Parcel_I == IntPtr.Zero)
				id_writeToParcel_Landroid_os_Parcel_I = JNIEnv.GetMethodID (class_ref, "writeToParcel", "(Landroid/os/Parcel;I)V");
			JValue[] __args = new JValue [2];
			__args [0] = new JValue (dest);
			__args [1] = new JValue ((int) flags);

			if (GetType () == ThresholdType)
				JNIEnv.CallVoidMethod (Handle, id_writeToParcel_Landroid_os_Parcel_I, __args);
			else
				JNIEnv.CallNonvirtualVoidMethod (Handle, ThresholdClass, JNIEnv.GetMethodID (ThresholdClass, "writeToParcel", "(Landroid/os/Parcel;I)V"), __args);
		}
	}
}
