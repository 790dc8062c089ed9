/*
 * Forwards IOsmService calls to the Java stub object behind Handle, always in the same order.
 * First it gets the method ID. Then it converts string and array arguments into new Java local
 * references and packs every argument into a JValue array in the Java signature's order. It makes
 * the typed JNI call and converts the result. Finally, in a finally block, it copies arrays back
 * and deletes the locals it created. Uri, Messenger, Bundle, Intent and Rdl arguments go across as
 * their existing handles and are never released here.
 */
using System;
using Android.Runtime;

namespace Zaldaria.Osm
{
	/// <summary>
	/// The rest of the invoker over a Java IOsmService$Stub (Zaldaria.Osm.cs holds isLoggedIn,
	/// createControlFeed and getHotSpots): every other abstract method of OsmServiceStub, each a
	/// call through JNI on Handle with its method ID looked up once and cached.
	/// </summary>
	internal partial class OsmServiceStubInvoker {

		/// <summary>
		/// The ID is static, so the one found by the first call on any invoker serves all later
		/// calls; zero means it has not been looked up yet.
		/// </summary>
		static IntPtr id_addIdentitiesToFeed_Landroid_net_Uri_arrayJ;
		[Register ("addIdentitiesToFeed", "(Landroid/net/Uri;[J)Z", "GetAddIdentitiesToFeed_Landroid_net_Uri_arrayJHandler")]
		public override bool AddIdentitiesToFeed (global::Android.Net.Uri p0, long[] p1)
		{
			// GetMethodID finds the method on class_ref by name and JNI signature. The signature
			// string must equal the one in the Register attribute, or a different overload or no
			// method is found.
			if (id_addIdentitiesToFeed_Landroid_net_Uri_arrayJ == IntPtr.Zero)
				id_addIdentitiesToFeed_Landroid_net_Uri_arrayJ = JNIEnv.GetMethodID (class_ref, "addIdentitiesToFeed", "(Landroid/net/Uri;[J)Z");
			// The long[] is copied into a new Java array before the call, so the Java side works
			// on that copy and not on the managed array.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			bool __ret;
			try {
				// Slot order follows the Java parameter list: the Uri handle first, then the local
				// reference of the array copy, not the managed array.
				JValue[] __args = new JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				// The Java boolean comes back as a plain bool, so the result holds no reference
				// that needs releasing.
				__ret = JNIEnv.CallBooleanMethod (Handle, id_addIdentitiesToFeed_Landroid_net_Uri_arrayJ, __args);
			} finally {
				// This runs even when the call throws. The Java array's contents are copied back
				// into p1, so changes made on the Java side appear in the caller's array, and then
				// the local reference is freed. A null p1 skips both steps.
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
			}
			return __ret;
		}

		static IntPtr id_addRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String;
		[Register ("addRawIdentitiesToFeed", "(Landroid/net/Uri;[Ljava/lang/String;)Z", "GetAddRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String_Handler")]
		public override bool AddRawIdentitiesToFeed (global::Android.Net.Uri p0, string[] p1)
		{
			if (id_addRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String == IntPtr.Zero)
				id_addRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String = JNIEnv.GetMethodID (class_ref, "addRawIdentitiesToFeed", "(Landroid/net/Uri;[Ljava/lang/String;)Z");
			// Same flow as AddIdentitiesToFeed, but the copy is a Java String[] built from p1, and
			// CopyArray writes the Java strings back into p1 after the call.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			bool __ret;
			try {
				JValue[] __args = new JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				__ret = JNIEnv.CallBooleanMethod (Handle, id_addRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String, __args);
			} finally {
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
			}
			return __ret;
		}

		static IntPtr id_createControlFeedWithMembers_arrayJ;
		[Register ("createControlFeedWithMembers", "([J)Landroid/net/Uri;", "GetCreateControlFeedWithMembers_arrayJHandler")]
		public override global::Android.Net.Uri CreateControlFeedWithMembers (long[] p0)
		{
			if (id_createControlFeedWithMembers_arrayJ == IntPtr.Zero)
				id_createControlFeedWithMembers_arrayJ = JNIEnv.GetMethodID (class_ref, "createControlFeedWithMembers", "([J)Landroid/net/Uri;");
			// The member IDs travel as a new Java long[] in the only slot.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			global::Android.Net.Uri __ret;
			try {
				JValue[] __args = new JValue [1];
				__args [0] = new JValue (native_p0);
				// GetObject wraps the returned Uri with TransferLocalRef, so the wrapper takes
				// ownership of that local reference and this method frees nothing for the result.
				__ret = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (JNIEnv.CallObjectMethod (Handle, id_createControlFeedWithMembers_arrayJ, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}
			return __ret;
		}

		static IntPtr id_createFeed_Ljava_lang_String_Landroid_net_Uri_arrayJ;
		[Register ("createFeed", "(Ljava/lang/String;Landroid/net/Uri;[J)Landroid/net/Uri;", "GetCreateFeed_Ljava_lang_String_Landroid_net_Uri_arrayJHandler")]
		public override global::Android.Net.Uri CreateFeed (string p0, global::Android.Net.Uri p1, long[] p2)
		{
			if (id_createFeed_Ljava_lang_String_Landroid_net_Uri_arrayJ == IntPtr.Zero)
				id_createFeed_Ljava_lang_String_Landroid_net_Uri_arrayJ = JNIEnv.GetMethodID (class_ref, "createFeed", "(Ljava/lang/String;Landroid/net/Uri;[J)Landroid/net/Uri;");
			// p0 becomes a new Java String and p2 a new long[] before the try. The string
			// reference is deleted on every path, while the array is copied back and deleted only
			// when p2 is not null.
			IntPtr native_p0 = JNIEnv.NewString (p0);
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			global::Android.Net.Uri __ret;
			try {
				// Slots follow the signature (String, Uri, long[]). The JValue array carries no
				// type checks, so a swapped slot would pass the wrong kind of value to the Java
				// method.
				JValue[] __args = new JValue [3];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (p1);
				__args [2] = new JValue (native_p2);
				__ret = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (JNIEnv.CallObjectMethod (Handle, id_createFeed_Ljava_lang_String_Landroid_net_Uri_arrayJ, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				JNIEnv.DeleteLocalRef (native_p0);
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
			}
			return __ret;
		}

		static IntPtr id_createFeedWithMembers_arrayJ;
		[Register ("createFeedWithMembers", "([J)Landroid/net/Uri;", "GetCreateFeedWithMembers_arrayJHandler")]
		public override global::Android.Net.Uri CreateFeedWithMembers (long[] p0)
		{
			if (id_createFeedWithMembers_arrayJ == IntPtr.Zero)
				id_createFeedWithMembers_arrayJ = JNIEnv.GetMethodID (class_ref, "createFeedWithMembers", "([J)Landroid/net/Uri;");
			// Marshaling is identical to CreateControlFeedWithMembers; only the Java method that
			// is called differs.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			global::Android.Net.Uri __ret;
			try {
				JValue[] __args = new JValue [1];
				__args [0] = new JValue (native_p0);
				__ret = global::Java.Lang.Object.GetObject<global::Android.Net.Uri> (JNIEnv.CallObjectMethod (Handle, id_createFeedWithMembers_arrayJ, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}
			return __ret;
		}

		static IntPtr id_getLocalBlobPath_Landroid_net_Uri;
		[Register ("getLocalBlobPath", "(Landroid/net/Uri;)Ljava/lang/String;", "GetGetLocalBlobPath_Landroid_net_Uri_Handler")]
		public override string GetLocalBlobPath (global::Android.Net.Uri p0)
		{
			if (id_getLocalBlobPath_Landroid_net_Uri == IntPtr.Zero)
				id_getLocalBlobPath_Landroid_net_Uri = JNIEnv.GetMethodID (class_ref, "getLocalBlobPath", "(Landroid/net/Uri;)Ljava/lang/String;");
			// p0 is already a Java object, so nothing is allocated. GetString turns the returned
			// java.lang.String into a .NET string and takes over its local reference.
			string __ret;
			try {
				JValue[] __args = new JValue [1];
				__args [0] = new JValue (p0);
				__ret = JNIEnv.GetString (JNIEnv.CallObjectMethod (Handle, id_getLocalBlobPath_Landroid_net_Uri, __args), JniHandleOwnership.TransferLocalRef);
			} finally {
			}
			return __ret;
		}

		static IntPtr id_getLocalBlobPaths_arrayLandroid_net_Uri;
		[Register ("getLocalBlobPaths", "([Landroid/net/Uri;)[Ljava/lang/String;", "GetGetLocalBlobPaths_arrayLandroid_net_Uri_Handler")]
		public override string[] GetLocalBlobPaths (global::Android.Net.Uri[] p0)
		{
			if (id_getLocalBlobPaths_arrayLandroid_net_Uri == IntPtr.Zero)
				id_getLocalBlobPaths_arrayLandroid_net_Uri = JNIEnv.GetMethodID (class_ref, "getLocalBlobPaths", "([Landroid/net/Uri;)[Ljava/lang/String;");
			// p0 is copied into a Java Uri[]. The String[] reply is converted into a managed
			// string[] whose length is whatever the Java method returned. For example, three Uris
			// in and a two-element Java array out give a two-element string[], not three.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			string[] __ret;
			try {
				JValue[] __args = new JValue [1];
				__args [0] = new JValue (native_p0);
				__ret = (string[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod (Handle, id_getLocalBlobPaths_arrayLandroid_net_Uri, __args), JniHandleOwnership.TransferLocalRef, typeof (string));
			} finally {
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}
			return __ret;
		}

		static IntPtr id_getSyncLimit_Landroid_net_Uri;
		[Register ("getSyncLimit", "(Landroid/net/Uri;)J", "GetGetSyncLimit_Landroid_net_Uri_Handler")]
		public override long GetSyncLimit (global::Android.Net.Uri p0)
		{
			if (id_getSyncLimit_Landroid_net_Uri == IntPtr.Zero)
				id_getSyncLimit_Landroid_net_Uri = JNIEnv.GetMethodID (class_ref, "getSyncLimit", "(Landroid/net/Uri;)J");
			long __ret;
			try {
				JValue[] __args = new JValue [1];
				__args [0] = new JValue (p0);
				// CallLongMethod maps the Java long straight to a .NET long. No locals are
				// created, so there is nothing to release afterwards.
				__ret = JNIEnv.CallLongMethod (Handle, id_getSyncLimit_Landroid_net_Uri, __args);
			} finally {
			}
			return __ret;
		}

		static IntPtr id_isBlobAvailable_Landroid_net_Uri;
		[Register ("isBlobAvailable", "(Landroid/net/Uri;)Z", "GetIsBlobAvailable_Landroid_net_Uri_Handler")]
		public override bool IsBlobAvailable (global::Android.Net.Uri p0)
		{
			if (id_isBlobAvailable_Landroid_net_Uri == IntPtr.Zero)
				id_isBlobAvailable_Landroid_net_Uri = JNIEnv.GetMethodID (class_ref, "isBlobAvailable", "(Landroid/net/Uri;)Z");
			bool __ret;
			try {
				JValue[] __args = new JValue [1];
				__args [0] = new JValue (p0);
				// The single-Uri check returns the Java boolean as it comes.
				__ret = JNIEnv.CallBooleanMethod (Handle, id_isBlobAvailable_Landroid_net_Uri, __args);
			} finally {
			}
			return __ret;
		}

		static IntPtr id_isBlobAvailableMulti_arrayLandroid_net_Uri;
		[Register ("isBlobAvailableMulti", "([Landroid/net/Uri;)[Z", "GetIsBlobAvailableMulti_arrayLandroid_net_Uri_Handler")]
		public override bool[] IsBlobAvailableMulti (global::Android.Net.Uri[] p0)
		{
			if (id_isBlobAvailableMulti_arrayLandroid_net_Uri == IntPtr.Zero)
				id_isBlobAvailableMulti_arrayLandroid_net_Uri = JNIEnv.GetMethodID (class_ref, "isBlobAvailableMulti", "([Landroid/net/Uri;)[Z");
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			bool[] __ret;
			try {
				JValue[] __args = new JValue [1];
				__args [0] = new JValue (native_p0);
				// GetArray copies the returned boolean[] into a new bool[]. How its entries line
				// up with p0's Uris is decided by the Java method.
				__ret = (bool[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod (Handle, id_isBlobAvailableMulti_arrayLandroid_net_Uri, __args), JniHandleOwnership.TransferLocalRef, typeof (bool));
			} finally {
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}
			return __ret;
		}

		static IntPtr id_lookupIdentities_arrayLjava_lang_String_Z;
		[Register ("lookupIdentities", "([Ljava/lang/String;Z)[J", "GetLookupIdentities_arrayLjava_lang_String_ZHandler")]
		public override long[] LookupIdentities (string[] p0, bool p1)
		{
			if (id_lookupIdentities_arrayLjava_lang_String_Z == IntPtr.Zero)
				id_lookupIdentities_arrayLjava_lang_String_Z = JNIEnv.GetMethodID (class_ref, "lookupIdentities", "([Ljava/lang/String;Z)[J");
			// p0 goes across as a Java String[] in the first slot and p1 as a JNI boolean,
			// matching Z, in the second. The long[] reply becomes a new managed array, and p0 is
			// refreshed from its Java copy before that copy is freed.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			long[] __ret;
			try {
				JValue[] __args = new JValue [2];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (p1);
				__ret = (long[]) JNIEnv.GetArray (JNIEnv.CallObjectMethod (Handle, id_lookupIdentities_arrayLjava_lang_String_Z, __args), JniHandleOwnership.TransferLocalRef, typeof (long));
			} finally {
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
			}
			return __ret;
		}

		static IntPtr id_removeIdentitiesFromFeed_Landroid_net_Uri_arrayJ;
		[Register ("removeIdentitiesFromFeed", "(Landroid/net/Uri;[J)Z", "GetRemoveIdentitiesFromFeed_Landroid_net_Uri_arrayJHandler")]
		public override bool RemoveIdentitiesFromFeed (global::Android.Net.Uri p0, long[] p1)
		{
			if (id_removeIdentitiesFromFeed_Landroid_net_Uri_arrayJ == IntPtr.Zero)
				id_removeIdentitiesFromFeed_Landroid_net_Uri_arrayJ = JNIEnv.GetMethodID (class_ref, "removeIdentitiesFromFeed", "(Landroid/net/Uri;[J)Z");
			// Marshaling matches AddIdentitiesToFeed: the Uri goes by handle, and the long[] is
			// copied out, copied back into p1 and freed.
			IntPtr native_p1 = JNIEnv.NewArray (p1);
			bool __ret;
			try {
				JValue[] __args = new JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				__ret = JNIEnv.CallBooleanMethod (Handle, id_removeIdentitiesFromFeed_Landroid_net_Uri_arrayJ, __args);
			} finally {
				if (p1 != null) {
					JNIEnv.CopyArray (native_p1, p1);
					JNIEnv.DeleteLocalRef (native_p1);
				}
			}
			return __ret;
		}

		static IntPtr id_requestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle;
		[Register ("requestBlob", "(Landroid/net/Uri;Landroid/os/Messenger;Landroid/os/Bundle;)V", "GetRequestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle_Handler")]
		public override void RequestBlob (global::Android.Net.Uri p0, global::Android.OS.Messenger p1, global::Android.OS.Bundle p2)
		{
			if (id_requestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle == IntPtr.Zero)
				id_requestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle = JNIEnv.GetMethodID (class_ref, "requestBlob", "(Landroid/net/Uri;Landroid/os/Messenger;Landroid/os/Bundle;)V");
			// All three arguments are existing Java objects, so nothing is allocated and the void
			// call leaves nothing to clean up.
			try {
				JValue[] __args = new JValue [3];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				__args [2] = new JValue (p2);
				JNIEnv.CallVoidMethod (Handle, id_requestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle, __args);
			} finally {
			}
		}

		static IntPtr id_requestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle;
		[Register ("requestBlobs", "([Landroid/net/Uri;Landroid/os/Messenger;[Landroid/os/Bundle;)V", "GetRequestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle_Handler")]
		public override void RequestBlobs (global::Android.Net.Uri[] p0, global::Android.OS.Messenger p1, global::Android.OS.Bundle[] p2)
		{
			if (id_requestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle == IntPtr.Zero)
				id_requestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle = JNIEnv.GetMethodID (class_ref, "requestBlobs", "([Landroid/net/Uri;Landroid/os/Messenger;[Landroid/os/Bundle;)V");
			// Both arrays are built before the try. In the finally, each is copied back and freed
			// under its own null check, so a null p0 does not stop p2's cleanup, nor the other way
			// round.
			IntPtr native_p0 = JNIEnv.NewArray (p0);
			IntPtr native_p2 = JNIEnv.NewArray (p2);
			try {
				JValue[] __args = new JValue [3];
				__args [0] = new JValue (native_p0);
				__args [1] = new JValue (p1);
				__args [2] = new JValue (native_p2);
				JNIEnv.CallVoidMethod (Handle, id_requestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle, __args);
			} finally {
				if (p0 != null) {
					JNIEnv.CopyArray (native_p0, p0);
					JNIEnv.DeleteLocalRef (native_p0);
				}
				if (p2 != null) {
					JNIEnv.CopyArray (native_p2, p2);
					JNIEnv.DeleteLocalRef (native_p2);
				}
			}
		}

		static IntPtr id_requestSyncLimit_Landroid_net_Uri_J;
		[Register ("requestSyncLimit", "(Landroid/net/Uri;J)Z", "GetRequestSyncLimit_Landroid_net_Uri_JHandler")]
		public override bool RequestSyncLimit (global::Android.Net.Uri p0, long p1)
		{
			if (id_requestSyncLimit_Landroid_net_Uri_J == IntPtr.Zero)
				id_requestSyncLimit_Landroid_net_Uri_J = JNIEnv.GetMethodID (class_ref, "requestSyncLimit", "(Landroid/net/Uri;J)Z");
			bool __ret;
			try {
				JValue[] __args = new JValue [2];
				__args [0] = new JValue (p0);
				// p1 travels as a Java long, J in the signature, in the second slot.
				__args [1] = new JValue (p1);
				__ret = JNIEnv.CallBooleanMethod (Handle, id_requestSyncLimit_Landroid_net_Uri_J, __args);
			} finally {
			}
			return __ret;
		}

		static IntPtr id_sendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri;
		[Register ("sendAnimatedGif", "(Landroid/net/Uri;Landroid/net/Uri;)V", "GetSendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri_Handler")]
		public override void SendAnimatedGif (global::Android.Net.Uri p0, global::Android.Net.Uri p1)
		{
			if (id_sendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri == IntPtr.Zero)
				id_sendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri = JNIEnv.GetMethodID (class_ref, "sendAnimatedGif", "(Landroid/net/Uri;Landroid/net/Uri;)V");
			try {
				JValue[] __args = new JValue [2];
				// Both Uris pass as handles and the call returns nothing, so no conversion or
				// cleanup is needed.
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod (Handle, id_sendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri, __args);
			} finally {
			}
		}

		static IntPtr id_sendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent;
		[Register ("sendContentFromIntent", "(Landroid/net/Uri;Landroid/content/Intent;)V", "GetSendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent_Handler")]
		public override void SendContentFromIntent (global::Android.Net.Uri p0, global::Android.Content.Intent p1)
		{
			if (id_sendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent == IntPtr.Zero)
				id_sendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent = JNIEnv.GetMethodID (class_ref, "sendContentFromIntent", "(Landroid/net/Uri;Landroid/content/Intent;)V");
			try {
				JValue[] __args = new JValue [2];
				// The Intent passes by its handle, so the Java method receives that same Intent
				// object.
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod (Handle, id_sendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent, __args);
			} finally {
			}
		}

		static IntPtr id_sendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String;
		[Register ("sendObj", "(Landroid/net/Uri;Ljava/lang/String;Ljava/lang/String;)V", "GetSendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String_Handler")]
		public override void SendObj (global::Android.Net.Uri p0, string p1, string p2)
		{
			if (id_sendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String == IntPtr.Zero)
				id_sendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String = JNIEnv.GetMethodID (class_ref, "sendObj", "(Landroid/net/Uri;Ljava/lang/String;Ljava/lang/String;)V");
			// Both strings become new Java Strings before the try and are deleted in the finally
			// whatever the call does.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			IntPtr native_p2 = JNIEnv.NewString (p2);
			try {
				JValue[] __args = new JValue [3];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				__args [2] = new JValue (native_p2);
				JNIEnv.CallVoidMethod (Handle, id_sendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
				JNIEnv.DeleteLocalRef (native_p2);
			}
		}

		static IntPtr id_sendPicture_Landroid_net_Uri_Landroid_net_Uri;
		[Register ("sendPicture", "(Landroid/net/Uri;Landroid/net/Uri;)V", "GetSendPicture_Landroid_net_Uri_Landroid_net_Uri_Handler")]
		public override void SendPicture (global::Android.Net.Uri p0, global::Android.Net.Uri p1)
		{
			if (id_sendPicture_Landroid_net_Uri_Landroid_net_Uri == IntPtr.Zero)
				id_sendPicture_Landroid_net_Uri_Landroid_net_Uri = JNIEnv.GetMethodID (class_ref, "sendPicture", "(Landroid/net/Uri;Landroid/net/Uri;)V");
			try {
				JValue[] __args = new JValue [2];
				// Same two-Uri shape as SendAnimatedGif; only the Java method called differs.
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod (Handle, id_sendPicture_Landroid_net_Uri_Landroid_net_Uri, __args);
			} finally {
			}
		}

		static IntPtr id_sendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl;
		[Register ("sendRdl", "(Landroid/net/Uri;Lzaldaria/osm/Rdl;)V", "GetSendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl_Handler")]
		public override void SendRdl (global::Android.Net.Uri p0, global::Zaldaria.Osm.Rdl p1)
		{
			if (id_sendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl == IntPtr.Zero)
				id_sendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl = JNIEnv.GetMethodID (class_ref, "sendRdl", "(Landroid/net/Uri;Lzaldaria/osm/Rdl;)V");
			try {
				JValue[] __args = new JValue [2];
				// The Rdl argument passes by its Java handle, just like the Uri.
				__args [0] = new JValue (p0);
				__args [1] = new JValue (p1);
				JNIEnv.CallVoidMethod (Handle, id_sendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl, __args);
			} finally {
			}
		}

		static IntPtr id_sendText_Landroid_net_Uri_Ljava_lang_String;
		[Register ("sendText", "(Landroid/net/Uri;Ljava/lang/String;)V", "GetSendText_Landroid_net_Uri_Ljava_lang_String_Handler")]
		public override void SendText (global::Android.Net.Uri p0, string p1)
		{
			if (id_sendText_Landroid_net_Uri_Ljava_lang_String == IntPtr.Zero)
				id_sendText_Landroid_net_Uri_Ljava_lang_String = JNIEnv.GetMethodID (class_ref, "sendText", "(Landroid/net/Uri;Ljava/lang/String;)V");
			// Only p1 needs a Java String; it is released in the finally once the void call
			// returns or throws.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JValue[] __args = new JValue [2];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				JNIEnv.CallVoidMethod (Handle, id_sendText_Landroid_net_Uri_Ljava_lang_String, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}

		static IntPtr id_updateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri;
		[Register ("updateFeedDetails", "(Landroid/net/Uri;Ljava/lang/String;Landroid/net/Uri;)V", "GetUpdateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri_Handler")]
		public override void UpdateFeedDetails (global::Android.Net.Uri p0, string p1, global::Android.Net.Uri p2)
		{
			if (id_updateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri == IntPtr.Zero)
				id_updateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri = JNIEnv.GetMethodID (class_ref, "updateFeedDetails", "(Landroid/net/Uri;Ljava/lang/String;Landroid/net/Uri;)V");
			// The string sits in the middle slot, matching (Uri, String, Uri), and only that
			// string's reference is released afterwards.
			IntPtr native_p1 = JNIEnv.NewString (p1);
			try {
				JValue[] __args = new JValue [3];
				__args [0] = new JValue (p0);
				__args [1] = new JValue (native_p1);
				__args [2] = new JValue (p2);
				JNIEnv.CallVoidMethod (Handle, id_updateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri, __args);
			} finally {
				JNIEnv.DeleteLocalRef (native_p1);
			}
		}
	}
}
