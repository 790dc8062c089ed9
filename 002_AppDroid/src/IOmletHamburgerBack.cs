/*
 * Delegate and event contract for publishing hamburger button presses to listeners.
 */
namespace App.Droid
{
	public delegate void OmletHamburgerPressedHandler();

	public interface IOmletHamburgerBack
	{
		event OmletHamburgerPressedHandler OnOmletHamburgerPressedListener;
	}
}
