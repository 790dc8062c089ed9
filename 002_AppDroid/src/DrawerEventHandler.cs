/*
 * Delegate type for drawer events, taking a sender and drawer event arguments.
 */
namespace App.Droid
{
	public delegate void DrawerEventHandler(object sender, DrawerEventArgs e);
}
