/*
 * Loads banner data through BannerManagerViewModel and, in a callback posted to the banner view,
 * installs a BannerContent and its click handler. When loading throws or returns no data, the
 * banner is left unchanged.
 */
using System;
using Android.Content;
using Core;

namespace App.Droid
{
    public class BannerManager
    {
        public BannerManager()
        {
        }

        public async static void LoadBannerContent(BannerView banner, Context context, Core.Html.IContextProvider contextProvider, FeedListFragment.IFeedListHandler feedListHandler)
        {
            BannerData bannerData = null;
            try
            {
                bannerData = await new BannerManagerViewModel().LoadBanner();
            }
            catch(Exception)
            {
                Logger.WriteLine ("Could not get banner data.");
            }

            // The content and its handler are set from a callback posted to the banner view.
            banner.Post(() =>
            {
                BannerContent content = null;

                if (bannerData != null)
                {
                    content = new BannerContent(context, contextProvider, bannerData);
                }

                if (content == null)
                    return;

                // The handler captures this content, so a click goes to the content installed by
                // this call.
                banner.Click += (s, e) => { content.OnClick(feedListHandler); };
                banner.Content = content;
            });
        }
    }
}
