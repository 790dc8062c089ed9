/*
 * Contract for objects that handle a click on a given view.
 */
using Android.Views;
using Core;

namespace App.Droid.FeedContentViews
{
    public interface IClickable
    {
        void OnClick(View clicked);
    }
}
