/*
 * Contract for a view showing one feed post, which it receives with a cancellation token, bitmap
 * tracker and view recycler.
 */
using Android.Views;
using Core;
using App.Droid.FeedContentViews;
using System.Threading;

namespace App.Droid.FeedContentViews
{
    public interface IFeedPostView
    {
		FeedContentViewModel.FeedPost Post { get; }
		void SetPost(FeedContentViewModel.FeedPost post, CancellationToken cancel, OmletBitmapTracker tracker,ViewRecycler recycler);
		void RegisterDispose(OmletBitmapTracker tracker);
    }
}
