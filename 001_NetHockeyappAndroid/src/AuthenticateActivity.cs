/*
 * Adds three fully qualified string constants, for email, token and request, to the authenticate
 * activity.
 */
namespace Net.Hockeyapp.Android
{
	using global::System;


	partial class AuthenticateActivity
	{
		public const string EMAIL = "net.hockeyapp.android.EMAIL";
		public const string TOKEN = "net.hockeyapp.android.TOKEN";
		public const string REQUEST = "net.hockeyapp.android.REQUEST";
	}
}
