/*
 * Defines six namespaced string constants on the feedback activity: initial text, email, name and
 * subject, plus the feedback URL and token.
 */
namespace Net.Hockeyapp.Android
{
	using global::System;


	partial class FeedbackActivity
	{
		public const string INTENT_TEXT = "net.hockeyapp.android.INITIAL_TEXT";
		public const string INTENT_EMAIL = "net.hockeyapp.android.INITIAL_EMAIL";
		public const string INTENT_NAME = "net.hockeyapp.android.INITIAL_NAME";
		public const string INTENT_SUBJECT = "net.hockeyapp.android.INITIAL_SUBJECT";
		public const string INTENT_URL = "net.hockeyapp.android.FEEDBACK_URL";
		public const string INTENT_TOKEN = "net.hockeyapp.android.FEEDBACK_TOKEN";
	}
}
