/*
 * Callbacks telling a panel fragment when it becomes or leaves the main panel.
 */
namespace App.Droid
{
    public interface IPanelFragment
    {
        void PanelDidBecomeMain();
        void PanelDidLeaveMain();
    }
}
