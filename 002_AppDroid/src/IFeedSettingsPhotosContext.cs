/*
 * Contract exposing the feed settings photos view model to dependent code.
 */
using Core;

namespace App.Droid
{
    internal interface IFeedSettingsPhotosContext
    {
        FeedSettingsPhotosViewModel ViewModel { get; }
    }

}
