/*
 * Contract for objects that expose the feed fragment they hold.
 */
namespace App.Droid
{
    public interface IFeedFragmentOwner
    {
        FeedFragment FeedFragment { get; }
    }
}
