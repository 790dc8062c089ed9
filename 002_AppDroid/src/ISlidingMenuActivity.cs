/*
 * Contract for activities that expose their sliding menu instance.
 */
using Android.Runtime;

namespace App.Droid
{
    public interface ISlidingMenuActivity
    {
        Com.Jeremyfeinstein.Slidingmenu.Lib.SlidingMenu SlidingMenu { get; }
    }
}
