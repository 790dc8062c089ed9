/*
 * A ViewModelFragment that adds no views, view models or behaviour beyond calling its base
 * OnCreate.
 */
using Android.OS;
using Android.Views;
using Core;

namespace App.Droid
{
    public class LocalLeaderboardsFragment : ViewModelFragment
    {
        public LocalLeaderboardsFragment()
        {

        }

        public override void OnCreate(Bundle savedInstanceState)
        {
            base.OnCreate(savedInstanceState);
        }

    } // end of class 
} // end of namespace app.droid
