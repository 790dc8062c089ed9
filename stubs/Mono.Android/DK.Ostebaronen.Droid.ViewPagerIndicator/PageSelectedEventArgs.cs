// Stand-in for the ViewPagerIndicator binding's PageSelectedEventArgs: the page an indicator moved to.
using System;

namespace DK.Ostebaronen.Droid.ViewPagerIndicator
{
    public class PageSelectedEventArgs : EventArgs
    {
        public PageSelectedEventArgs(int position)
        {
            Position = position;
        }

        public int Position { get; }
    }
}
