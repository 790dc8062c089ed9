/*
 * Contract exposing the side-swipe gallery view model to its views.
 */
using Core;

namespace App.Droid
{
    public interface ISideSwipeGalleryHandler
    {
        SideSwipeGalleryViewModel ViewModel { get; }
    }
}
