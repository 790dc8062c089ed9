/*
 * Adds two writable static strings, urlStrings and dialog, to the update activity.
 */
using Android.Runtime;

namespace Net.Hockeyapp.Android
{
	partial class UpdateActivity
	{
		public static string EXTRA_URLSTRS = "urlStrings";
		public static string EXTRA_DIALOG = "dialog";
	}
}
