/*
 * Banner content that shows an inflated arcade layout with a localized title and description
 * instead of a downloaded image. A click records a game interaction and opens the home activity
 * with the "ShowGames" extra set.
 */
using Android.Content;
using Android.Widget;
using Core;

namespace App.Droid
{
    public class ArcadeBannerContentView : BannerContent
    {
        public ArcadeBannerContentView(Context context) : base(context)
        {
            Android.Views.View.Inflate(context, Resource.Layout.feedlist_arcade_banner, this);

            var bannerTitle = FindViewById<OutlineTextView>(Resource.Id.banner_title);
            bannerTitle.Text = BannerManagerViewModel.LocalizedBannerTitle;

            var bannerDescription = FindViewById<TextView>(Resource.Id.banner_description);
            bannerDescription.Text = BannerManagerViewModel.LocalizedBannerDesc;
        }

        public override void OnClick(FeedListFragment.IFeedListHandler feedListHandler)
        {
            GamesUtil.SetAnyGameInteractionToTrue();

            Clicked = true;
            var intent = new Intent(Context, OmletApp.GetHomeActivityType (Context));
            intent.PutExtra("ShowGames", true);
            Context.StartActivity(intent);
        }

        public override bool ShouldBeVisible()
        {
            // The banner is hidden once any game interaction has been recorded, including the one
            // its own click records, or once Clicked is set.
            return !GamesUtil.AnyGameInteraction && !Clicked;
        }
    }
}
