/*
 * Event arguments that carry one Boolean flag named Open.
 */
using System;

namespace App.Droid
{
    public class DrawerEventArgs : EventArgs
    {
        /// <summary>
        /// A public field that stays false unless the raiser sets it.
        /// </summary>
        public Boolean Open;
    }
}
