namespace Net.Hockeyapp.Android
{
	using Java.Lang;
}
