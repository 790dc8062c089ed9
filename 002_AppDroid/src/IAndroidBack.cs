/*
 * Delegate and event contract for publishing Android back presses to listeners.
 */
namespace App.Droid
{
	public delegate void AndroidBackPressedHandler();

	public interface IAndroidBack
	{
		event AndroidBackPressedHandler OnAndroidBackPressedListener;
	}
}
