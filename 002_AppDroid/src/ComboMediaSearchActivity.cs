/*
 * Shows three media search tabs, for images, GIFs and Imojis, in a ViewPager with a tab indicator.
 * The feed id and query from the starting intent go into an argument bundle that the private
 * PagerAdapter gives to each tab fragment. The activity itself is passed to each fragment as its
 * IMediaSearchParent, and the Home menu item finishes it.
 */
using Android.App;
using Android.Content;
using Android.Content.PM;
using Android.Views;
using System;
using Android.OS;
using Android.Support.V13.App;
using Android.Support.V4.View;
using DK.Ostebaronen.Droid.ViewPagerIndicator;
using Vernacular;
using Android;

namespace App.Droid
{
    [Activity(Exported = false, WindowSoftInputMode = SoftInput.AdjustPan, ConfigurationChanges = ConfigChanges.KeyboardHidden | ConfigChanges.Orientation | ConfigChanges.ScreenSize)]
    public class ComboMediaSearchActivity : BaseSherlockActivity, IMediaSearchParent
    {
        /// <summary>
        /// Builds fragments for positions 0 to 2; Count and both switch statements must stay in
        /// step when tabs are added or removed.
        /// </summary>
        private class PagerAdapter : FragmentPagerAdapter
        {
            private string _Text;
            private long _FeedId;
            private IMediaSearchParent _Parent;

            public PagerAdapter(Activity activity, string searchText, long feedId, IMediaSearchParent parent) 
                : base(activity.FragmentManager)
            {
                _Text = searchText;
                _FeedId = feedId;
                _Parent = parent;
            }

            public override int Count{ get{ return 3; } }

            public override Fragment GetItem(int position)
            {
                // Each fragment gets a new bundle with the feed id, the send confirmation texts
                // and the query; transparent is set to false.
                var args = new Bundle();
                args.PutLong("zaldaria.intent.extra.FEED_ID", _FeedId);
                args.PutBoolean("transparent", false);
                args.PutString("title", Catalog.GetString("Send Image"));
                args.PutString("text", Catalog.GetString("Send this image to chat?"));
                args.PutString("button", Catalog.GetString("Send"));
                args.PutString("query", _Text);

                switch (position)
                {
                    case 0:
                        return new ImageSearchFragment(_Parent){Arguments = args};
                    case 1:
                        return new GifSearchFragment(_Parent){ Arguments = args };
                    case 2:
                        return new ImojiSearchFragment(_Parent){ Arguments = args };
                }
                // Positions outside 0 to 2 get null here, while the title lookup throws for them.
                return null;
            }

            public override Java.Lang.ICharSequence GetPageTitleFormatted(int position)
            {
                switch (position)
                {
                    case 0:
                        var image = Catalog.GetString("Images", "Title of the tab that shows ImageSearch Utility.");
                        return new Java.Lang.String(image);
                    case 1:
                        var gif = Catalog.GetString("Gifs", "Title of the tab that shows GifSearch Utility,");
                        return new Java.Lang.String(gif);
                    case 2:
                        var defaultEmoji = Catalog.GetString("Imojis", "Title of the tab that shows ImojiSearch Utility.");
                        return new Java.Lang.String(defaultEmoji);
                }
                throw new InvalidProgramException("Invalid tab index for title");
            }
        }

        private ViewPager _ViewPager;
        private long _FeedId;
        private string _Text = string.Empty;

        public ComboMediaSearchActivity()
        {}

        public string Text
        {
            get{ return _Text; }
            set{ _Text = value; }
        }

        /// <summary>
        /// A fixed top offset of 60, reported through IMediaSearchParent.
        /// </summary>
        public int GetTopOffset()
        {
            return 60;
        }

        protected override void OnCreate(Bundle bundle)
        {
            base.OnCreate(bundle);

            Title = Catalog.GetString("Media Search");

            // A missing feed id extra defaults to 0, and a missing query leaves _Text null.
            _FeedId = Intent.GetLongExtra ("zaldaria.intent.extra.FEED_ID", 0);
            _Text = Intent.GetStringExtra ("query");
            SetContentView(Resource.Layout.ComboMediaSearchActivity);
            _ViewPager = FindViewById<ViewPager>(Resource.Id.pager);
            // The adapter takes the feed id and query read above, so those reads must come before
            // it is created.
            _ViewPager.Adapter = new PagerAdapter(this, _Text, _FeedId, this);
            // Two offscreen pages keep all three tab fragments alive at once, so switching tabs
            // does not recreate them.
            _ViewPager.OffscreenPageLimit = 2;

            var indicator = FindViewById<TabPageIndicator>(Resource.Id.titles);
            indicator.SetViewPager(_ViewPager);

            _FeedId = Intent.GetLongExtra ("zaldaria.intent.extra.FEED_ID", 0L);
            _Text = Intent.GetStringExtra ("query");
        }

        public override bool OnOptionsItemSelected(IMenuItem item)
        {
            switch (item.ItemId)
            {
                // The action bar Home button closes the activity.
                case global::Android.Resource.Id.Home:
                    Finish();
                    return true;
            }
            return base.OnOptionsItemSelected(item);
        }
    }
}
