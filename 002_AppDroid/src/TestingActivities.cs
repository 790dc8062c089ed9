/*
 * Constant flag for testing activities; as a const, its value is fixed at build time.
 */
using Android.Content;

namespace App.Droid
{
	public static class TestingActivities
	{
		public const bool TestingEnabled = false;
	}
}
