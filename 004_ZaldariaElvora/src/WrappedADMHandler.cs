/*
 * Receives messaging intents on the IntentService worker thread and hands each one to one of four
 * abstract callbacks that a subclass implements. OnHandleIntent checks the action first. For
 * registration intents it then checks the extras in a fixed order of precedence. No state is kept
 * between intents.
 */
using System;
using Android.App;
using Android.Content;
using Android.Runtime;

namespace Zaldaria.Elvora {
	/// <summary>
	/// Binding of the Java class zaldaria/elvora/WrappedADMHandler: the service Amazon Device
	/// Messaging hands its intents to. A subclass overrides the four callbacks; OnHandleIntent
	/// sorts each intent to one of them (a message, or the outcome of a registration).
	/// </summary>
	[Register ("zaldaria/elvora/WrappedADMHandler", DoNotGenerateAcw=true)]
	public abstract class WrappedADMHandler : IntentService {

		/// <summary>
		/// Only these two actions lead to a callback; an intent with any other action is dropped
		/// without notice.
		/// </summary>
		const string ActionReceive = "com.amazon.device.messaging.intent.RECEIVE";
		const string ActionRegistration = "com.amazon.device.messaging.intent.REGISTRATION";
		const string ExtraRegistrationId = "registration_id";
		const string ExtraError = "error";
		const string ExtraUnregistered = "unregistered";

		internal static IntPtr java_class_handle;
		internal static IntPtr class_ref {
			get {
				return JNIEnv.FindClass ("zaldaria/elvora/WrappedADMHandler", ref java_class_handle);
			}
		}

		protected override IntPtr ThresholdClass {
			get { return class_ref; }
		}

		protected override Type ThresholdType {
			get { return typeof (WrappedADMHandler); }
		}

		protected WrappedADMHandler (IntPtr javaReference, JniHandleOwnership transfer) : base (javaReference, transfer)
		{
		}

		/// <summary>
		/// The name passed to the IntentService base becomes the name of its worker thread.
		/// </summary>
		[Register (".ctor", "()V", "")]
		protected WrappedADMHandler () : base ("WrappedADMHandler")
		{
		}

		[Register ("onMessage", "(Landroid/content/Intent;)V", "GetOnMessage_Landroid_content_Intent_Handler")]
		protected abstract void OnMessage (Intent p0);

		[Register ("onRegistered", "(Ljava/lang/String;)V", "GetOnRegistered_Ljava_lang_String_Handler")]
		protected abstract void OnRegistered (string p0);

		[Register ("onRegistrationError", "(Ljava/lang/String;)V", "GetOnRegistrationError_Ljava_lang_String_Handler")]
		protected abstract void OnRegistrationError (string p0);

		[Register ("onUnregistered", "(Ljava/lang/String;)V", "GetOnUnregistered_Ljava_lang_String_Handler")]
		protected abstract void OnUnregistered (string p0);

		protected override void OnHandleIntent (Intent intent)
		{
			if (intent == null)
				return;
			// A received message is passed whole, so the subclass reads the message's extras
			// itself.
			if (intent.Action == ActionReceive) {
				OnMessage (intent);
				return;
			}
			if (intent.Action != ActionRegistration)
				return;
			// The order of checks picks the callback: an error extra wins, then the presence of
			// unregistered, then registration_id. HasExtra counts the key even when its value is
			// null. An intent carrying both error and registration_id reaches OnRegistrationError
			// only. One with neither error nor unregistered reaches OnRegistered, which gets null
			// if registration_id is missing too.
			var error = intent.GetStringExtra (ExtraError);
			if (error != null)
				OnRegistrationError (error);
			else if (intent.HasExtra (ExtraUnregistered))
				OnUnregistered (intent.GetStringExtra (ExtraUnregistered));
			else
				OnRegistered (intent.GetStringExtra (ExtraRegistrationId));
		}
	}
}
