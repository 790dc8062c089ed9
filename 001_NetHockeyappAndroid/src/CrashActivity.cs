/*
 * Adds one writable static string, crash_identifier, to the crash activity.
 */
namespace Net.Hockeyapp.Android
{
	using global::System;

	partial class CrashActivity
	{
		public static string CRASH_IDENTIFIER = "crash_identifier";
	}
}
