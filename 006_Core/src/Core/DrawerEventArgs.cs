using System;

namespace Core
{
    /// <summary>
    /// Event payload raised when the app drawer's open state changes (Core's DrawerEventHandler
    /// carries it; the app's App.Droid copies of both are the same types).
    /// </summary>
    public class DrawerEventArgs : EventArgs
    {
        /// <summary>
        /// True when the drawer opened, false when it closed.
        /// </summary>
        public Boolean Open;
    }
}
