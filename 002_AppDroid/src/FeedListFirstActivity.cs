using Android.App;

namespace App.Droid
{
	/// <summary>
	/// The screen the phone's home screen names for the first showing of the chat list (the
	/// "feedListFirstPreference" preference).
	/// </summary>
	[Activity(Label = "FeedListFirstActivity")]
	public class FeedListFirstActivity : Activity
	{
	}
}
