/*
 * Exposes one writable static double that holds an Android version number.
 */
namespace Net.Hockeyapp.Android
{
	using global::System;

	public class Constants
	{
		public static double ANDROID_VERSION;
	}
}
