/*
 * Declares the managed side of the Java interface zaldaria/osm/IOsmService, which covers feeds,
 * identities, blobs, sync limits and sends of several kinds of content. Each member's Register
 * attribute gives the Java method name and its JNI signature. Signatures use the usual codes: Z
 * for boolean, J for long, V for void, L...; for object types and [ for arrays. The connector
 * string tells the binding which handler on IOsmServiceInvoker, in the OsmServiceBinding assembly,
 * dispatches Java calls to a managed implementation.
 */
using System;

using Android.Graphics;
using Android.OS;
using Android.Runtime;
using Java.Interop;
using Java.Lang;
using Android.Content;
using Android.Net;

namespace Zaldaria.Osm {
	/// <summary>
	/// The third Register argument names IOsmServiceInvoker as the type that wraps a Java object
	/// implementing zaldaria/osm/IOsmService when that object is handed to managed code.
	/// </summary>
	[Register("zaldaria/osm/IOsmService", "", "Zaldaria.Osm.IOsmServiceInvoker")]
	public interface IOsmService : IInterface {

		/// <summary>
		/// Only a getter is bound here, with isLoggedIn as ()Z. No Java setter is registered for
		/// this property.
		/// </summary>
		bool IsLoggedIn {
			[Register ("isLoggedIn", "()Z", "GetIsLoggedInHandler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")] get; 
		}

		/// <summary>
		/// In this signature, [J is a Java long array, matching long[]. The method takes an
		/// android.net.Uri plus that array and returns a Java boolean.
		/// </summary>
		[Register ("addIdentitiesToFeed", "(Landroid/net/Uri;[J)Z", "GetAddIdentitiesToFeed_Landroid_net_Uri_arrayJHandler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		bool AddIdentitiesToFeed (global::Android.Net.Uri p0, long[] p1);

		[Register ("addRawIdentitiesToFeed", "(Landroid/net/Uri;[Ljava/lang/String;)Z", "GetAddRawIdentitiesToFeed_Landroid_net_Uri_arrayLjava_lang_String_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		bool AddRawIdentitiesToFeed (global::Android.Net.Uri p0, string[] p1);

		/// <summary>
		/// A signature ending in )Landroid/net/Uri; returns an android.net.Uri, which surfaces here
		/// as Android.Net.Uri.
		/// </summary>
		[Register ("createControlFeed", "()Landroid/net/Uri;", "GetCreateControlFeedHandler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		global::Android.Net.Uri CreateControlFeed ();

		[Register ("createControlFeedWithMembers", "([J)Landroid/net/Uri;", "GetCreateControlFeedWithMembers_arrayJHandler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		global::Android.Net.Uri CreateControlFeedWithMembers (long[] p0);

		[Register ("createFeed", "(Ljava/lang/String;Landroid/net/Uri;[J)Landroid/net/Uri;", "GetCreateFeed_Ljava_lang_String_Landroid_net_Uri_arrayJHandler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		global::Android.Net.Uri CreateFeed (string p0, global::Android.Net.Uri p1, long[] p2);

		[Register ("createFeedWithMembers", "([J)Landroid/net/Uri;", "GetCreateFeedWithMembers_arrayJHandler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		global::Android.Net.Uri CreateFeedWithMembers (long[] p0);

		/// <summary>
		/// The return type [Lzaldaria/osm/OsmHotSpot; is a Java array of OsmHotSpot. That bound
		/// type must be registered as zaldaria/osm/OsmHotSpot for the result to marshal.
		/// </summary>
		[Register ("getHotSpots", "()[Lzaldaria/osm/OsmHotSpot;", "GetGetHotSpotsHandler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		global::Zaldaria.Osm.OsmHotSpot[] GetHotSpots ();

		[Register ("getLocalBlobPath", "(Landroid/net/Uri;)Ljava/lang/String;", "GetGetLocalBlobPath_Landroid_net_Uri_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		string GetLocalBlobPath (global::Android.Net.Uri p0);

		/// <summary>
		/// The method takes a Uri array and returns a Java String array, [Ljava/lang/String;,
		/// exposed as string[].
		/// </summary>
		[Register ("getLocalBlobPaths", "([Landroid/net/Uri;)[Ljava/lang/String;", "GetGetLocalBlobPaths_arrayLandroid_net_Uri_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		string[] GetLocalBlobPaths (global::Android.Net.Uri[] p0);

		/// <summary>
		/// The trailing J makes the return a Java long, exposed as C# long.
		/// </summary>
		[Register ("getSyncLimit", "(Landroid/net/Uri;)J", "GetGetSyncLimit_Landroid_net_Uri_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		long GetSyncLimit (global::Android.Net.Uri p0);

		[Register ("isBlobAvailable", "(Landroid/net/Uri;)Z", "GetIsBlobAvailable_Landroid_net_Uri_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		bool IsBlobAvailable (global::Android.Net.Uri p0);

		/// <summary>
		/// The return type [Z is a Java boolean array, exposed as bool[].
		/// </summary>
		[Register ("isBlobAvailableMulti", "([Landroid/net/Uri;)[Z", "GetIsBlobAvailableMulti_arrayLandroid_net_Uri_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		bool[] IsBlobAvailableMulti (global::Android.Net.Uri[] p0);

		[Register ("lookupIdentities", "([Ljava/lang/String;Z)[J", "GetLookupIdentities_arrayLjava_lang_String_ZHandler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		long[] LookupIdentities (string[] p0, bool p1);

		[Register ("removeIdentitiesFromFeed", "(Landroid/net/Uri;[J)Z", "GetRemoveIdentitiesFromFeed_Landroid_net_Uri_arrayJHandler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		bool RemoveIdentitiesFromFeed (global::Android.Net.Uri p0, long[] p1);

		/// <summary>
		/// The call passes an android.os.Messenger and a Bundle along with the Uri. It returns void
		/// (V), so no result comes back through the call itself.
		/// </summary>
		[Register ("requestBlob", "(Landroid/net/Uri;Landroid/os/Messenger;Landroid/os/Bundle;)V", "GetRequestBlob_Landroid_net_Uri_Landroid_os_Messenger_Landroid_os_Bundle_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		void RequestBlob (global::Android.Net.Uri p0, global::Android.OS.Messenger p1, global::Android.OS.Bundle p2);

		/// <summary>
		/// The Uri array and the Bundle array are separate JNI arguments. The signature alone does
		/// not tie their lengths together.
		/// </summary>
		[Register ("requestBlobs", "([Landroid/net/Uri;Landroid/os/Messenger;[Landroid/os/Bundle;)V", "GetRequestBlobs_arrayLandroid_net_Uri_Landroid_os_Messenger_arrayLandroid_os_Bundle_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		void RequestBlobs (global::Android.Net.Uri[] p0, global::Android.OS.Messenger p1, global::Android.OS.Bundle[] p2);

		[Register ("requestSyncLimit", "(Landroid/net/Uri;J)Z", "GetRequestSyncLimit_Landroid_net_Uri_JHandler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		bool RequestSyncLimit (global::Android.Net.Uri p0, long p1);

		[Register ("sendAnimatedGif", "(Landroid/net/Uri;Landroid/net/Uri;)V", "GetSendAnimatedGif_Landroid_net_Uri_Landroid_net_Uri_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		void SendAnimatedGif (global::Android.Net.Uri p0, global::Android.Net.Uri p1);

		[Register ("sendContentFromIntent", "(Landroid/net/Uri;Landroid/content/Intent;)V", "GetSendContentFromIntent_Landroid_net_Uri_Landroid_content_Intent_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		void SendContentFromIntent (global::Android.Net.Uri p0, global::Android.Content.Intent p1);

		/// <summary>
		/// Both string parameters map to java.lang.String. Because they share a type, callers that
		/// swap p1 and p2 still compile.
		/// </summary>
		[Register ("sendObj", "(Landroid/net/Uri;Ljava/lang/String;Ljava/lang/String;)V", "GetSendObj_Landroid_net_Uri_Ljava_lang_String_Ljava_lang_String_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		void SendObj (global::Android.Net.Uri p0, string p1, string p2);

		[Register ("sendPicture", "(Landroid/net/Uri;Landroid/net/Uri;)V", "GetSendPicture_Landroid_net_Uri_Landroid_net_Uri_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		void SendPicture (global::Android.Net.Uri p0, global::Android.Net.Uri p1);

		/// <summary>
		/// Rdl is a bound Java type (zaldaria/osm/Rdl); its Register name must match for this
		/// signature to resolve.
		/// </summary>
		[Register ("sendRdl", "(Landroid/net/Uri;Lzaldaria/osm/Rdl;)V", "GetSendRdl_Landroid_net_Uri_Lzaldaria_osm_Rdl_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		void SendRdl (global::Android.Net.Uri p0, global::Zaldaria.Osm.Rdl p1);

		/// <summary>
		/// Each connector follows the pattern handler name, colon, invoker type, comma, assembly
		/// name. Renaming IOsmServiceInvoker or the OsmServiceBinding assembly without updating
		/// every connector breaks Java-to-managed dispatch.
		/// </summary>
		[Register ("sendText", "(Landroid/net/Uri;Ljava/lang/String;)V", "GetSendText_Landroid_net_Uri_Ljava_lang_String_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		void SendText (global::Android.Net.Uri p0, string p1);

		[Register ("updateFeedDetails", "(Landroid/net/Uri;Ljava/lang/String;Landroid/net/Uri;)V", "GetUpdateFeedDetails_Landroid_net_Uri_Ljava_lang_String_Landroid_net_Uri_Handler:Zaldaria.Osm.IOsmServiceInvoker, OsmServiceBinding")]
		void UpdateFeedDetails (global::Android.Net.Uri p0, string p1, global::Android.Net.Uri p2);

	}
}
