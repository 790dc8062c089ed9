/*
 * Contract for objects that get a callback when they are recycled.
 */
namespace App.Droid.FeedContentViews
{
    public interface IRecyclable
    {
        void OnRecycle();
    }
}
