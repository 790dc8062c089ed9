/*
 * Declares the managed side of the Java interface zaldaria/osm/IOobService. C# code can call it
 * through this interface, and Java can reach C# implementations of it. Each member's Register
 * attribute pairs a Java method name and JNI signature with a connector string, which names a
 * handler method on IOobServiceInvoker in the OsmServiceBinding assembly.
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
	[Register("zaldaria/osm/IOobService", "", "Zaldaria.Osm.IOobServiceInvoker")]
	public interface IOobService : IInterface {

		/// <summary>
		/// This one property binds two Java methods. The getter is getSmsParticipation with
		/// signature ()Z, taking nothing and returning a boolean. The setter is setSmsParticipation
		/// with (Z)V, taking a boolean and returning void.
		/// </summary>
		bool SmsParticipation {
			[Register ("getSmsParticipation", "()Z", "GetGetSmsParticipationHandler:Zaldaria.Osm.IOobServiceInvoker, OsmServiceBinding")] get; 
			[Register ("setSmsParticipation", "(Z)V", "GetSetSmsParticipation_ZHandler:Zaldaria.Osm.IOobServiceInvoker, OsmServiceBinding")] set;
		}

		[Register ("cancelAvailabilityChecks", "()V", "GetCancelAvailabilityChecksHandler:Zaldaria.Osm.IOobServiceInvoker, OsmServiceBinding")]
		void CancelAvailabilityChecks ();

		[Register ("isIdentityAvailableForSending", "(Ljava/lang/String;)Z", "GetIsIdentityAvailableForSending_Ljava_lang_String_Handler:Zaldaria.Osm.IOobServiceInvoker, OsmServiceBinding")]
		bool IsIdentityAvailableForSending (string p0);

		/// <summary>
		/// The signature is one String, a String array and a boolean in, with a Java int out. The
		/// C# parameter types and their order must match it exactly.
		/// </summary>
		[Register ("isMessagingAvailable", "(Ljava/lang/String;[Ljava/lang/String;Z)I", "GetIsMessagingAvailable_Ljava_lang_String_arrayLjava_lang_String_ZHandler:Zaldaria.Osm.IOobServiceInvoker, OsmServiceBinding")]
		int IsMessagingAvailable (string p0, string[] p1, bool p2);
		
		[Register ("markConversationRead", "(Ljava/lang/String;[Ljava/lang/String;J)V", "GetMarkConversationRead_Ljava_lang_String_arrayLjava_lang_String_JHandler:Zaldaria.Osm.IOobServiceInvoker, OsmServiceBinding")]
		void MarkConversationRead (string p0, string[] p1, long p2);

		[Register ("sendMessage", "(Ljava/lang/String;[Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;Ljava/lang/String;)Z", "GetSendMessage_Ljava_lang_String_arrayLjava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Ljava_lang_String_Handler:Zaldaria.Osm.IOobServiceInvoker, OsmServiceBinding")]
		bool SendMessage (string p0, string[] p1, string p2, string p3, string p4, string p5);
	}
}
