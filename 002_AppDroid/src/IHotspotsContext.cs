/*
 * Contract exposing a group hotspots view model to dependent views.
 */
using Core;

namespace App.Droid
{
    public interface IHotspotsContext
    {
        GroupHotspotsViewModel HotspotsViewModel { get; }
    }
}
