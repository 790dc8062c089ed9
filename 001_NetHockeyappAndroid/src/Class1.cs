namespace Net.Hockeyapp.Android
{
	using Java.Lang;
	using Android.App;
	using Android.Content;
	using Android.OS;
	using Android.Runtime;
	using Android.Views;
	using Android.Widget;
	using Java.Lang.Reflect;
	using Android.Content.Res;
}
