/*
 * Lets the user pick a feed and returns it to the calling activity as a feed Uri in an Ok result,
 * then closes. A BasicFeedListFragment fills the list area, and StartChat or StartGroupcast open a
 * creation screen for a new chat or hotspot. OnActivityResult looks up the feed that screen
 * created and passes its id to FeedSelected. FeedSelected re-reads the feed, sets the result and
 * finishes.
 */
using Android.App;
using Android.OS;
using Android.Content;
using Android.Runtime;
using Android.Widget;
using Core.Model;
using Core.App;

namespace App.Droid
{
	[Activity (Label = "@string/app_name", WindowSoftInputMode = Android.Views.SoftInput.StateUnchanged)]
	public class GroupPickerActivity: BaseSherlockActivity, BasicFeedListFragment.IFeedListHandler
	{
        /// <summary>
        /// The two request codes must differ, since OnActivityResult uses them alone to tell which
        /// creation screen returned.
        /// </summary>
        const int RequestCreateHotspot = 9;
        const int RequestCreateChat = 12;

        BasicFeedListFragment _FeedListFragment;

        public GroupPickerActivity()
            : base()
        {
        }

        protected override void OnCreate(Bundle bundle)
		{
			base.OnCreate(bundle);

            Title = Vernacular.Catalog.GetString("Choose a group");

            SetContentView(Resource.Layout.GroupPickerActivity);

            // Looking the fragment up by its tag first reuses the one the FragmentManager restored
            // after the activity was recreated, so a second copy is not stacked in the wrapper.
            _FeedListFragment = FragmentManager.FindFragmentByTag("feeds") as BasicFeedListFragment;
            if (_FeedListFragment == null)
            {
                _FeedListFragment = new BasicFeedListFragment();
                var args = new Bundle();

                _FeedListFragment.Arguments = args;

                FragmentManager.BeginTransaction()
                    .Add(Resource.Id.feed_list_wrapper, _FeedListFragment, "feeds")
                    .Commit();
            }
		}

        protected override void OnActivityResult(int requestCode, [GeneratedEnum] Result resultCode, Intent data)
        {
            if (requestCode == RequestCreateChat)
            {
                if (resultCode == Result.Ok)
                {
                    // A chat result Uri carries the new feed's numeric id as its last segment,
                    // while the hotspot branch below reads that segment as a string key instead.
                    var feedId = Android.Content.ContentUris.ParseId(data.Data);
                    // The lookup runs inside the storage lock. If no feed is found, a toast is
                    // shown and the picker stays open rather than returning a result.
                    var item = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
                    if (item != null)
                    {
                        FeedSelected(item.Id);
                    }
                    else
                    {
                        Toast.MakeText(this, Vernacular.Catalog.GetString("Error creating chat"), ToastLength.Short).Show();
                    }
                }
            }
            else if (requestCode == RequestCreateHotspot)
            {
                if (resultCode == Result.Ok)
                {
                    var feedIdentifier = data.Data.LastPathSegment;
                    var item = Core.App.Shared.Storage.Locked(sc => sc.GetObjectByKey<Feed>(feedIdentifier));
                    if (item != null)
                    {
                        FeedSelected(item.Id);
                    }
                    else
                    {
                        Toast.MakeText(this, Vernacular.Catalog.GetString("Error creating hotspot"), ToastLength.Short).Show();
                    }
                }
            }
            else
            {
                // Codes this activity did not issue go to the base class unchanged.
                base.OnActivityResult(requestCode, resultCode, data);
            }
        }

        public void StartChat()
        {
            var intent = new Intent(this, typeof(AddFeedMemberActivity));
            StartActivityForResult(intent, RequestCreateChat);
        }

        public void StartGroupcast()
        {
            var intent = new Intent(this, typeof(CreateHotspotActivity));
            StartActivityForResult(intent, RequestCreateHotspot);
        }

        /// <summary>
        /// Both creation paths end here, so a newly made chat or hotspot is returned exactly like a
        /// feed picked from the list.
        /// </summary>
        public void FeedSelected(long feedId)
        {
            var item = Core.App.Shared.Storage.Locked(sc => sc.GetObjectById<Feed>(feedId));
            var intent = new Intent();
            intent.SetData(OSMContentProvider.UriForFeed(item));
            SetResult(Result.Ok, intent);
            Finish();
        }
	}
}
